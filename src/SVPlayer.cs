/// <summary>
/// Player singleton that finds SVInventory components by name on the GameObject called Player and
/// caches them. Instance is set in the constructor and cleared in OnDestroy. Awake registers
/// GetPlayerLevel as a ProtoExpression function. GetInventories returns only inventories already
/// found through GetInventory, which is what SVInventory.RemoveAllExpiredItems scans.
/// </summary>
public sealed class SVPlayer : UnityEngine.MonoBehaviour
{
    public static SVPlayer Instance;

    UnityEngine.GameObject _playerGameObject;

    System.Collections.Generic.Dictionary<string, SVInventory> _inventoryList = new System.Collections.Generic.Dictionary<string, SVInventory>();
   
    public SVPlayer() : base()
    {
        if (GetType() == typeof(SVPlayer))
        {
            Instance = this;
        }
    }

    // Use this for initialization
    void Awake()
    {
        ProtoExpressionInit();
    }

    void OnDestroy()
    {
        Instance = null;
    }
    
    [ProtoExpressionMethodTableSetup]
    static void ProtoExpressionInit()
    {
        ProtoExpression.RegisterFunction("GetPlayerLevel", null, GetPlayerLevel);
    }

    void Start()
    {
        int testInt = (int)PelneVexDatabase.GetSetting("testInt");
        float testFloat = (float)PelneVexDatabase.GetSetting("testFloat");
        string testString = (string)PelneVexDatabase.GetSetting("testString");
        if (testInt == 127 && testFloat == 0.56f && testString != "Once upon a time")
        {
        }
    }

    /// <summary>
    /// A name with no matching component is not cached, so every later call searches again and
    /// returns null.
    /// </summary>
    public SVInventory GetInventory(string name)
    {
        if (!_inventoryList.ContainsKey(name))
        {
            UnityEngine.GameObject gameObject = GetPlayerGameObject();
            SVInventory[] components = gameObject.GetComponents<SVInventory>();
            foreach (SVInventory inv in components)
            {
                if (inv.GetName() == name)
                {
                    _inventoryList[name] = inv;
                    break;
                }
            }
        }

        if (_inventoryList.ContainsKey(name))
        {
            return _inventoryList[name];
        }

        return null;
    }

    public System.Collections.Generic.Dictionary<string, SVInventory>.ValueCollection GetInventories()
    {
        return _inventoryList.Values;
    }

    /// <summary>
    /// The player object is cached after the first successful find, and a null result is retried on
    /// the next call.
    /// </summary>
    UnityEngine.GameObject GetPlayerGameObject()
    {
        if(_playerGameObject == null)
        {
            _playerGameObject = UnityEngine.GameObject.Find("Player");
        }

        return _playerGameObject;
    }

    /// <summary>
    /// Ignores the evaluation context and returns 0 until an SVLevelManager exists.
    /// </summary>
    public static object GetPlayerLevel(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("GetPlayerLevel", args);

        SVLevelManager playerLevel = SVLevelManager.Instance;

        if (playerLevel == null)
        {
            return 0;
        }
        return playerLevel.Level;
    }
}
