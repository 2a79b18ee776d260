/*
 * View-model for one mill recipe slot. It exposes bindable strings for crop count, grow times,
 * unlock level and tooltip text, and it shows the lock state. Changes to the inventory of the
 * recipe's first cost item refresh CropCount and the count label's color. Start subscribes to
 * resource changes and OnDestroy unsubscribes. The handler reads _protoRecipe, so Setup must have
 * run before any change arrives.
 */
using UnityEngine;
using System.Collections.Generic;

public class MillRecipeCell : ViewModelBase
{    
    public MillRecipeTool _cellModel;
    public GameObject LockIcon;
    public GameObject CropCountObject;

    public ProtoMillRecipe _protoRecipe;

    /// <summary>
    /// This is the required amount of the first cost, not the stored count. Every recipe is assumed
    /// to have at least one cost.
    /// </summary>
    public int CropCount
    {
        get
        {
            return _protoRecipe.costs[0].Value;
        }
    }

    public string CropCountLabel
    {
        get
        {
            // Shows the stored count over the required count, for example "3/5".
            return FarmStorageManager.Instance.GetItemCount(_protoRecipe.costs[0].Key).ToString() + "/" + _protoRecipe.costs[0].Value.ToString();
        }
    }

    public string GrowTime
    {
        get
        {
            // Applies any grow-time boost for the loot item before formatting to two units.
            int boostedSeconds = BoostManager.ApplyBoost(_protoRecipe.waitTime, BoostModifierType.GrowTime, _protoRecipe.lootItem);
            return SVTime.SecondsAsFormattedString(boostedSeconds, 2, "dhms%");
        }
    }

    public string UnboostedGrowTime
    {
        get
        {
            return SVTime.SecondsAsFormattedString(_protoRecipe.waitTime, 2, "dhms%");
        }
    }

    public string UnlockLevel
    {
        get
        {
            return _protoRecipe.levelUnlock.ToString();
        }
    }

    public string CropName
    {
        get
        {
            // Looks up the loot item's amount among the loot table's potential rewards, using 0
            // when it is absent.
            Dictionary<string, int> random = LootTableManager.Instance.GetPotentialRewards(new LootArgs(_protoRecipe.lootTableId));
            int amount = 0;
            random.TryGetValue(_protoRecipe.lootItem, out amount);
            var item = ItemManager.Instance.GetItem(_protoRecipe.lootItem);
            bool isEventBoostActive = BoostManager.GetActiveDropBoostByItemId(_protoRecipe.lootItem) != null;

            Dictionary<string, object> tokens = new Dictionary<string, object>();
            tokens["lootname"] = item.GetItemNameToken(amount);
            tokens["lootcount"] = amount;
			
			// When an item-specific AnimalFeed_Tooltip_ key exists, its text replaces the loot
			// name token.
			if( Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.Exists(ZString.Dialogs, "AnimalFeed_Tooltip_" + _protoRecipe.lootItem))
			{
				tokens["lootname"] = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2(ZString.Dialogs, "AnimalFeed_Tooltip_" + _protoRecipe.lootItem);
			}

			// An active drop boost for the loot item switches to the event variant of the tooltip.
			if (isEventBoostActive)
            {
				return Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T(ZString.Dialogs, "AnimalFeed_Tooltip_Event", tokens);
            }
            else
            {
				return Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T(ZString.Dialogs, "AnimalFeed_Tooltip", tokens);
            }
        }
    }

    public string CropLocKey
    {
        get
        {
            if (_protoRecipe.levelUnlock <= SVLevelManager.Instance.Level)
            {
                return "Crop_Tool_Tip";
            }
            else
            {
                return "Crop_Tool_Tip_Locked";
            }
        }
    }

    public bool IsAffectedByTimeBoost
    {
        get
        {
            // True only when a boost targets this mill, the formatted boosted time differs from
            // the unboosted one, and the recipe is unlocked. Because formatted strings are
            // compared, a boost too small to change the two-unit display counts as unaffected.
            return IsBoosted && GrowTime != UnboostedGrowTime && !(_protoRecipe.levelUnlock > SVLevelManager.Instance.Level);
        }
    }
    private Color _defaultLabelColor = Color.black;
	
	private HashSet<GameObject> _mapObjects;
    private ProtoMill _mill;

    /// <summary>
    /// Caches the label's starting color so UpdateCropLabelColor can restore it after showing red.
    /// </summary>
    void Awake()
    {
        UILabel label = this.CropCountObject.gameObject.GetComponentInChildren<UILabel>();
        if ( null != label )
        {
            _defaultLabelColor = label.color;
        }
    }
    
    void Start()
    {
        TormeVexNotifications.ResourceChanged += new TormeVexNotifications.ResourceChangedHandler(HandleResourceChanged);                
    }

    /// <summary>
    /// Removing a newly constructed delegate works because delegates compare equal by target and
    /// method.
    /// </summary>
    void OnDestroy()
    {
        TormeVexNotifications.ResourceChanged -= new TormeVexNotifications.ResourceChangedHandler(HandleResourceChanged);
        base.OnDestroy();
    }

    /// <summary>
    /// Only changes to the first cost's item matter; they re-notify CropCount bindings and recolor
    /// the label.
    /// </summary>
    void HandleResourceChanged( string inventoryName, string itemName, int amount, int delta, bool updateHud = true )
    {
        if (itemName == _protoRecipe.costs[0].Key)
        {
            NotifyPropertyChanged("CropCount");
            UpdateCropLabelColor( CropCount );
        }
    }

    public void SetScrollTarget(GameObject scrollTarget)
    {
        _cellModel.SetScrollTarget(scrollTarget);
    }

	public void Setup(ProtoMillRecipe recipe, HashSet<GameObject> mapObjects, GameObject _targetObject, Transform _parent, bool forceDrawArrow, ProtoMill mill)
    {
        _mapObjects = mapObjects;
        _protoRecipe = recipe;
        _mill = mill;

        if (_cellModel != null)
        {
            _cellModel.Setup(recipe, this, _parent, _mapObjects, _targetObject, forceDrawArrow );
        }

        //set the lock UI state
        if (recipe.levelUnlock <= SVLevelManager.Instance.Level)
        {
            LockIcon.SetActive(false);
            UpdateCropLabelColor(CropCount);

            if (CropCount < _protoRecipe.costs[0].Value)
            {
                _cellModel.locked = true;
            }
        }
        else
        {
            // Recipes above the player's level show the lock icon, hide the count and lock the
            // tool.
            LockIcon.SetActive(true);
            CropCountObject.SetActive(false);
            _cellModel.locked = true;
        }

        _cellModel.OnDragEvent += OnDrag;
        
        Initialize();
    }

    /// <summary>
    /// Hides the crop count while dragging and shows it again when the drag ends.
    /// </summary>
    void OnDrag(bool started)
    {
        CropCountObject.SetActive(!started);
    }

    /// <summary>
    /// The label turns red when storage holds less than the first cost's required amount, and
    /// otherwise returns to the cached color.
    /// </summary>
    private void UpdateCropLabelColor( int count )
    {
        int storageCount = FarmStorageManager.Instance.GetItemCount( _protoRecipe.costs[0].Key );
        UILabel label = this.CropCountObject.gameObject.GetComponentInChildren<UILabel>();
        if ( null != label )
        {
            if ( storageCount < _protoRecipe.costs[0].Value )
            {
                label.color = Color.red;
            }
            else
            {
                label.color = _defaultLabelColor;
            }
        }
    }

    /// <summary>
    /// Scans the active boosts and returns true at the first one whose config targets this mill's
    /// id. It needs _mill, which Setup assigns.
    /// </summary>
    public bool IsBoosted
    {
        get
        {
            var activeBoosts = BoostManager.Instance.ActiveBoosts;

            foreach (Boost boost in activeBoosts)
            {
                BoostConfig config = DynamicBoostManager.Instance.GetConfigFromId(boost.id);
                if (config != null)
                {
                    if (DataHelpers.DoesTarget(config.Data, _mill.id))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

}
