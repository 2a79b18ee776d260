using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Wellezo.Core.Util;

using Legacy.Wellezo.Dravalin.ZLocalization;

public sealed class LandExpansionManager : MonoBehaviour, IGestureListener, IUserBlobCallbacks2, IExpansionManager
{
	public delegate void ViewAdjacentWarnHandler(ProtoLandExpansion expansion);
	public static event ViewAdjacentWarnHandler OnViewAdjacentWarn;
    public static void RaiseViewAdjacentWarn(ProtoLandExpansion expansion)
    {
        if (OnViewAdjacentWarn != null)
        {
            OnViewAdjacentWarn(expansion);
        }
    }
    
    
	public delegate void DooberSpawnHandler(ProtoLandExpansion expansion, Dictionary<string, int> doobers);
	public static event DooberSpawnHandler OnDoobersSpawned;
    public static void RaiseDoobersSpawned(ProtoLandExpansion expansion, Dictionary<string, int> doobers)
    {
        if (OnDoobersSpawned != null)
        {
            OnDoobersSpawned(expansion, doobers);
        }
    }
    
    public delegate void CoinExpansionPurchasedHandler(ProtoLandExpansion expansion, int coinPurchasePrice);
	public static event CoinExpansionPurchasedHandler OnExpansionPurchased;
    public static void RaiseExpansionPurchased(ProtoLandExpansion expansion, int coinPurchasePrice)
    {
        if (OnExpansionPurchased != null)
        {
            OnExpansionPurchased(expansion, coinPurchasePrice);
        }
    }

    public const string FIRST_EXPANSION_UNLOCK_LEVEL_SETTING_KEY = "FirstExpansionUnlockLevel";

    private SODictionary<ProtoLandExpansion> _expansionData;
    private const string SKIP_EXPANSION_TAG = "SkipExpansion";
    
    private HashSet<string> _loaded = new HashSet<string>();
    
    private HashSet<string> _purchased = new HashSet<string>();
    private HashSet<string> _levelUnlocked = new HashSet<string>();
    private HashSet<string> main_purchased = null;
    private HashSet<string> main_levelUnlocked = null;
    private HashSet<string> visit_purchased = new HashSet<string>();
    private HashSet<string> visit_levelUnlocked = new HashSet<string>();

	public GameObject DepolluteParticleSystemPrefab = null;
	public GameObject GloomPrefab = null;
	public GameObject TapEffectPrefab_Grass = null;
	public GameObject TapEffectPrefab_Sand = null;
	public GameObject TapEffectPrefab_Water = null;
	public SVToaster ToasterPrefab = null;

	private SVToaster _toaster = null;
    public bool Enabled = false;

    //World boundaries in x and z
    public static int WORLD_MIN_EDGE_X = 0;
    public static int WORLD_MIN_EDGE_Y = 0;
    public static int WORLD_MAX_EDGE_X = 0;
    public static int WORLD_MAX_EDGE_Y = 0;

    static public int _cellsPerTile { get { return (int)PelneVexDatabase.GetSetting("tilesPerExpansion"); } }

   
    static private float _tileSize { get { return (float)PelneVexDatabase.GetSetting("tileSize"); } }

    private GameObject _anchorParticle;

    // Client game logic assumes that only one instance of this class exists.
    public static LandExpansionManager Instance = null;

    private SVPlayer _player = null;


    /// <summary>
    /// Only an exact LandExpansionManager registers itself as Instance. A derived type constructed
    /// here leaves Instance as it was.
    /// </summary>
    public LandExpansionManager()
    {
        if (GetType() == typeof(LandExpansionManager))
        {
            Instance = this;
        }
    }

    
    /// <summary>
    /// Registers relevant event receivers and notifications.
    /// </summary>
    public void Awake()
    {
		//keep track of which hashset is right when it changes
		main_purchased = _purchased;
		main_levelUnlocked = _levelUnlocked;
		//use the user blob stuff to maintain it
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		SVGameManager.VisitModeChanging += OnVisitModeChanging;
		SVGameManager.LandExpansionVisitBlobRestore += OnLandExpansionVisitBlobRestore;
    }

    /// <summary>
    /// Queries and purchases all go through _purchased and _levelUnlocked. Swapping the references
    /// here, rather than copying contents, makes every query answer for the visited world while
    /// visiting and for the player's own world afterwards.
    /// </summary>
    private void OnVisitModeChanging(bool visitMode)
    {
		if (visitMode)
		{
			//when changing to visit, point to the relevant hashsets with visit data
			_purchased = visit_purchased;
			_levelUnlocked = visit_levelUnlocked;
		}
		else
		{
			//when changing to not visit, point to the main hashsets
			_purchased = main_purchased;
			_levelUnlocked = main_levelUnlocked;
		}
    }

    /// <summary>
    /// Fills only the visit sets, so the player's own sets are untouched while visiting. Missing
    /// lists leave the visit sets empty.
    /// </summary>
    private void OnLandExpansionVisitBlobRestore(Dictionary<string, object> dict)
    {
		//get the purchased and level unlocked list and copy into lands purchased/unlocked; map
		List<string> purchased = WellezoUtil.GetList<string>(dict, "purchased");
		List<string> levelUnlocked = WellezoUtil.GetList<string>(dict, "levelUnlocked");
		
		// Cleared in place rather than replaced, so that while visit mode is active _purchased
		// keeps pointing at these same objects.
		visit_purchased.Clear();
		visit_levelUnlocked.Clear();
		
		if (purchased != null)
		{
			foreach (string id in purchased)
			{
				visit_purchased.Add(id);
			}
		}
		
		if (levelUnlocked != null)
		{
			foreach (string id in levelUnlocked)
			{
				visit_levelUnlocked.Add(id);
			}
		}
    }

    /// <summary>
    /// Registers relevant event receivers and notifications.
    /// </summary>
    private void Start()
    {
        TormeVexNotifications.GameDidLoad += OnGameDidLoad;
        TormeVexNotifications.UIFrozen += OnUIFrozen;
        TormeVexNotifications.EntityOverlapsExpansion += HandleEntityInExpansion;

        _anchorParticle = new GameObject();
        _anchorParticle.name = "landExpansionParticleAnchor";
        _anchorParticle.transform.parent = transform;
        _anchorParticle.transform.localPosition = Vector3.zero;

        // Cached once here so later per-frame code reads the field instead of going through
        // SVPlayer.Instance each time.
        _player = SVPlayer.Instance; // create local reference to avoid slowdown from Instance trigger
        
        SVObstructionManager.Instance.RegisterExpansionManager(this);        
    }


    /// <summary>
    /// Unregisters event receivers and notifications.
    /// </summary>
    private void OnDestroy()
    {
        TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
        TormeVexNotifications.UIFrozen -= OnUIFrozen;
        TormeVexNotifications.EntityOverlapsExpansion -= HandleEntityInExpansion;
		SVGameManager.VisitModeChanging -= OnVisitModeChanging;
		SVGameManager.LandExpansionVisitBlobRestore -= OnLandExpansionVisitBlobRestore;
		
        // Cleared so static helpers such as UnlockRelatedExpansions and isExpansionPurchased
        // return early once this object is gone.
        Instance = null;
    }


    /// <summary>
    /// Marks every loaded plot whose hero equals id as purchased and performs it, skipping plots
    /// already purchased. A null or empty id, or no live Instance, does nothing.
    /// </summary>
    static public void UnlockRelatedExpansions(string id)
    {
        LandExpansionManager LE_mgr = LandExpansionManager.Instance;
        if (LE_mgr == null)
            return;

        if (string.IsNullOrEmpty(id))
            return;

        foreach (string key in LE_mgr._loaded)
        {
            ProtoLandExpansion expansion = LE_mgr.GetLandExpansion(key);
            if (expansion == null)
                continue;

            if (expansion.hero != id)
                continue;

            if (LE_mgr.IsPurchased(expansion.id))
                continue;
		
            LE_mgr._purchased.Add(expansion.id);
			// A save is requested for each plot unlocked, not once per call.
			SVGameManager.RequestSaveUserBlob();
			//this is a side-effect of the purchase
			LE_mgr.PerformExpansion(expansion, true);
			
        }
    }

    /// <summary>
    /// Order matters. Obstruction building reads _loaded and the plot positions, which
    /// LoadLandExpansionInfo sets up.
    /// </summary>
    void OnGameDidLoad()
    {
        // populate the dictionary
        LoadLandExpansionInfo();

        // build the obstruction data based on existing landexpansions
        AddObstructionForAllExpansions();

        if (null != GloomPrefab)
        {
            Instantiate(GloomPrefab);
        }
    }

    void OnUIFrozen(bool frozen)
    {
        if (frozen)
        {
            SVGameNotifications.RaiseLandExpansionHighlight(null);
            SVToaster.DismissToaster(_toaster);
        }
    }


    /// <summary>
    /// Always saves the main sets, so visit data never reaches the player's blob, even if a save is
    /// requested while visiting.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary blob = new BlobSaveDictionary();
        blob.Add("purchased", new BlobSaveList(main_purchased.GetEnumerator(), true));
        blob.Add("levelUnlocked", new BlobSaveList(main_levelUnlocked.GetEnumerator(), true));

        return blob;
    }


    /// <summary>
    /// Clears and refills in place. The Awake aliases and, outside visit mode, _purchased and
    /// _levelUnlocked must keep referring to these same set objects. Replacing them would break
    /// that link. Missing lists restore as empty.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> dict)
    {
        List<string> purchased = WellezoUtil.GetList<string>(dict, "purchased");
        List<string> levelUnlocked = WellezoUtil.GetList<string>(dict, "levelUnlocked");

        main_purchased.Clear();
        main_levelUnlocked.Clear();

        if (purchased != null)
        {
            foreach (string id in purchased)
            {
                main_purchased.Add(id);
            }
        }

        if (levelUnlocked != null)
        {
            foreach (string id in levelUnlocked)
            {
                main_levelUnlocked.Add(id);
            }
        }
    }

    #region Queries and Utilities

    /// <summary>
    /// Loads land expansion data.
    /// </summary>
    private void LoadLandExpansionInfo()
    {
        // Rebuilds _loaded from the proto dictionary on each call. Each key has the form "x,y" and
        // becomes the plot's id and grid coordinates.
        _expansionData = PelneVexDatabase.GetSODictionaryByType<ProtoLandExpansion>(true);
        _loaded = new System.Collections.Generic.HashSet<string>();

        // Sentinels for the min/max scan. With no plots at all, the edges end up as 100000 *
        // _cellsPerTile for the minimum and -99999 * _cellsPerTile for the maximum.
        int mnx = 100000;
        int mxx = -100000;
        int mny = 100000;
        int mxy = -100000;

        foreach (KeyValuePair<string, object> item in _expansionData)
        {
            // setting the item id is not optional, it must be populated
            string key = item.Key;
            ProtoLandExpansion protoLandExpansion = item.Value as ProtoLandExpansion;
            int x;
            int y;
            DecodeKey(key, out x, out y);

            protoLandExpansion.x = x;
            protoLandExpansion.y = y;
            // The centre of the plot in world units. With tileSize 1 and 8 cells per plot, plot x
            // = 2 has its centre at (2 + 0.5) * 8 = 20.
            protoLandExpansion.position = new Vector3((x + 0.5f) * _tileSize * _cellsPerTile, 0, (y + 0.5f) * _tileSize * _cellsPerTile);

            mnx = Mathf.Min(mnx, x);
            mxx = Mathf.Max(mxx, x);
            mny = Mathf.Min(mny, y);
            mxy = Mathf.Max(mxy, y);

            protoLandExpansion.id = key;
            _loaded.Add(key);
        }
        // The edges are in obstruction cells, and the max is exclusive. With 8 cells per plot,
        // plots x = -1..3 give X from -8 to (3 + 1) * 8 = 32.
        WORLD_MIN_EDGE_X = mnx * _cellsPerTile;
        WORLD_MIN_EDGE_Y = mny * _cellsPerTile;
        WORLD_MAX_EDGE_X = (mxx + 1) * _cellsPerTile;
        WORLD_MAX_EDGE_Y = (mxy + 1) * _cellsPerTile;

        SVGameNotifications.RaiseLandExpansion(string.Empty, "loaded");
    }


    /// <summary>
    /// Builds the "x,y" id used for every plot lookup, for example (3, -2) gives "3,-2". DecodeKey
    /// is the inverse.
    /// </summary>
    static public string BuildKey(int x, int y)
    {
        return string.Empty + x + "," + y;
    }


    /// <summary>
    /// Expects exactly the BuildKey format. A part that does not parse leaves that coordinate at 0.
    /// A key with no comma throws on a[1].
    /// </summary>
    static public void DecodeKey(string key, out int x, out int y)
    {
        string[] a = key.Split(',');

        int.TryParse(a[0], out x);
        int.TryParse(a[1], out y);
    }


    /// <summary>
    /// Floors instead of truncating, so negative cells map to the correct plot. With 8 cells per
    /// plot, cell -1 gives -1/8 floored to -1 (not 0), and cell 15 gives plot 1.
    /// </summary>
    static public int ObstructionToExpansionX(int x)
    {
        return (int)Math.Floor(x / (float)_cellsPerTile);
    }


    static public int ObstructionToExpansionZ(int z)
    {
        return (int)Math.Floor(z / (float)_cellsPerTile);
    }


    public string GetId(Vector3 worldPoint)
    {
        int obstructionX = SVObstructionManager.IsoToObstructionX(worldPoint.x);
        int obstructionZ = SVObstructionManager.IsoToObstructionZ(worldPoint.z);

        obstructionX = ObstructionToExpansionX(obstructionX);
        obstructionZ = ObstructionToExpansionZ(obstructionZ);

        return BuildKey(obstructionX, obstructionZ);
    }

    /// <summary>
    /// Yields the id of every plot grid square that a w by h footprint touches, whether or not a
    /// plot exists there.
    /// </summary>
    public IEnumerable<string> CoveredLandExpansions(Vector3 center, int w, int h)
    {
        int startX;
        int startZ;

        SVObstructionManager.GetStartObstruction(center, w, h, out startX, out startZ);
        // The stop cells are inclusive. For example, start 6 with w 4 covers cells 6..9, which
        // maps to plots 0..1 when there are 8 cells per plot.
        int stopX = startX + w - 1;
        int stopZ = startZ + h - 1;

        startX = ObstructionToExpansionX(startX);
        startZ = ObstructionToExpansionZ(startZ);

        stopX = ObstructionToExpansionX(stopX);
        stopZ = ObstructionToExpansionZ(stopZ);

        for (int x = startX; x <= stopX; x++)
        {
            for (int z = startZ; z <= stopZ; z++)
            {
                yield return BuildKey(x, z);
            }
        }
    }

    public IEnumerable<string> CoveredLandExpansions(GameObject go)
    {
        // Objects without an SVObstruction, or with a zero size, are treated as 1x1.
        int sx = 1;
        int sz = 1;

        SVObstruction svobs = go.GetComponent<SVObstruction>();
        if (svobs != null)
        {
            sx = Mathf.Max(1, svobs.sizeX);
            sz = Mathf.Max(1, svobs.sizeZ);
        }

        return CoveredLandExpansions(go.transform.position, sx, sz);
    }

    public ProtoLandExpansion GetLandExpansion(int x, int y)
    {
        string key = BuildKey(x, y);

        return GetLandExpansion(key);
    }


    public ProtoLandExpansion GetLandExpansion(string key)
    {
        ProtoLandExpansion expansion = null;

        // Only ids seen by LoadLandExpansionInfo are returned. Before the game loads, or for
        // unknown keys, this gives null.
        if (_expansionData != null && _loaded.Contains(key))
        {
            expansion = _expansionData[key];
        }

        return expansion;
    }


    public bool IsPurchased(int x, int y)
    {
        string key = BuildKey(x, y);

        return IsPurchased(key);
    }


    /// <summary>
    /// Check whether an expansion or ruin was purchased.
    /// </summary>
    /// <param name="id">Expansion proto id, format "x,y" - OR - Hero prototype id for ruins with expansions.</param>
    /// <returns>True if the expansion/ruin is purchased, false if not.</returns>
    public bool IsPurchased(string id)
    {
        //if we've already purchased it, return purchased nao
        if (_purchased.Contains(id))
            return true;

        //if it is an expansion directly, just send it through
        ProtoLandExpansion expansion = GetLandExpansion(id);
        if (expansion == null)
        {
            //It's possible we're actually looking for a Workshop.  If we are,
            //find the relevant expansion and then check if it was purchased.
            foreach (string expansionKey in _loaded)
            {
                expansion = GetLandExpansion(expansionKey);
                if (expansion == null)
                {
    				continue;
				}
					
                if (expansion.hero == id ||
						(expansion.dc_plotContains == "POI:" + id))
                {
    				if (IsPurchased(expansion.id))
    				{
    					return true;
    				}
                }
            }
			
            //no workshops were found at the location, or locked expansions
            return false;
        }

        // A plot whose hero field holds "purchased" counts as owned without being in _purchased.
        if (expansion.hero == "purchased")
        {
            return true;
        }

        return false;
    }


    public bool HasPurchasedAny()
    {
        return _purchased.Count > 0;
    }

    public int PurchasedExpansionCount()
    {
        //this is a hack, this is all initial setup hetero populated expansions
        //we could make this fail if an expansion is passed in for clarity, but I think 
        //6 should be the most number of these things we ever have in a5box
        return _purchased.Count - 6;
    }

    public bool IsPlayable(string id)
    {
        ProtoLandExpansion expansion = GetLandExpansion(id);
        return (expansion != null);
    }

    public bool IsPlayable(int x, int y)
    {
        string key = BuildKey(x, y);
        return IsPlayable(key);
    }


    public bool IsExpansion(int x, int z)
    {
        x = ObstructionToExpansionX(x);
        z = ObstructionToExpansionZ(z);

        string id = LandExpansionManager.BuildKey(x, z);

        return PelneVexDatabase.GetDataByTypeAndId<ProtoLandExpansion>(id) != null;
    }

    /// <summary>
    /// False for null or already owned plots. When enforceAdjacency is set, one of the four edge
    /// neighbours (not the diagonals) must be owned.
    /// </summary>
    public bool IsExpansionPossible(ProtoLandExpansion expansion)
    {
        if (expansion == null)
        {
            return false;
        }

        // if active in the game world, then impossible
        if (IsPurchased(expansion.x, expansion.y))
        {
            return false;
        }

        // expansion not required to be adjactent
        if (!expansion.enforceAdjacency)
            return true;

        // one of the surrounding landexpansions must be active otherwise this is impossible
        if (IsPurchased(expansion.x - 1, expansion.y))
        {
            return true;
        }
        if (IsPurchased(expansion.x + 1, expansion.y))
        {
            return true;
        }
        if (IsPurchased(expansion.x, expansion.y - 1))
        {
            return true;
        }
        if (IsPurchased(expansion.x, expansion.y + 1))
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Returns whether an expansion (or ruin) can never be unlocked through purchase.
    /// </summary>
    /// <param name="expansion">The land expansion/ruin being tested for hard-locking.</param>
    /// <returns>true, if the expansion (or ruin) is in hard-locked state.</returns>
    public bool IsHardLocked(ProtoLandExpansion expansion)
    {
        // A negative unlockLevel marks a plot that buying can never open.
        return (expansion.unlockLevel < 0);
    }

    public List<ProtoLandExpansion> GetPossibleExpansions()
    {
        List<ProtoLandExpansion> results = new List<ProtoLandExpansion>(0);

        foreach (string key in _loaded)
        {
            ProtoLandExpansion expansion = GetLandExpansion(key);
            if (expansion == null)
                continue;

            if (IsExpansionPossible(expansion))
            {
                results.Add(expansion);
            }
        }

        return results;
    }
    #endregion


    private void SpawnDoobers(ProtoLandExpansion expansion)
    {
        //  Possibly spawn some doobers
        if (!string.IsNullOrEmpty(expansion.buildItem))
        {
            SVUIManager.Instance.CreateDooberForResource(expansion.buildItem, expansion.buildAmount, expansion.position, 0.0f);
        }


        if (!string.IsNullOrEmpty(expansion.lootTableId))
        {
            LootArgs lootSource = new LootArgs(expansion.lootTableId);

            Dictionary<string, int> result = LootTableManager.Instance.SpawnDoobersAt(lootSource, expansion.position, 0.0f);

            // broadcast what doobers were spawned for tutorial code
            RaiseDoobersSpawned(expansion, result);
        }
    }


    /// <summary>
    /// Charges only unlockCoins in the soft currency, not the full cost requirements that
    /// CompleteExpansion deducts.
    /// </summary>
    public void CompleteExpansionPOI(ProtoLandExpansion expansion)
    {
        if (CanExpand(expansion))
        {
            InventoryHelper.Currency.Remove((string)PelneVexDatabase.GetSetting("SoftCostCurrency"), expansion.unlockCoins, "LandExpansion", expansion.GetItemName());

            FinishExpansionPurchase(expansion); //the rest finish expansion purchasing
        }
    }

    public void CompleteExpansion(ProtoLandExpansion expansion)
    {
        if (CanExpand(expansion))
        {
            //deduct requirements
            int cash = 0;
            string hardCostCurrency = GameProtoDatabase.GetHardCostCurrencyName();
            Dictionary<string, int> costsDict = new Dictionary<string, int>();

            // cash receives any hard currency spent to cover missing resources. Only that amount
            // is tracked as economy outflow.
            bool success = InventoryHelper.DeductRequirements(expansion.GetCostRequirements().ToList(), InventoryHelper.Currency, ref cash, costsDict, expansion.id);

            if (success)
            {
                if (cash > 0)
                    StatManager.Instance.TrackEconomy(-cash, hardCostCurrency, "outflow", "buythrough_resources", "landexpansion", expansion.id, string.Empty);

                FinishExpansionPurchase(expansion);
            }
        }
    }

    /// <summary>
    /// Refuses, with a log entry, unless dc_plotContains names a CritterHabitat and hero resolves
    /// to a habitat proto. Unlike CompleteExpansion, it does not track hard currency spent.
    /// </summary>
    public void CompleteExpansionHabitat(ProtoLandExpansion expansion)
    {
        ProtoCritterHabitat habitat = null;
        if (!string.IsNullOrEmpty(expansion.dc_plotContains) && expansion.dc_plotContains.Contains("CritterHabitat"))
        {
            habitat = PelneVexDatabase.GetDataByTypeAndId<ProtoCritterHabitat>(expansion.hero);
        }
            
        if (habitat == null)
        {
            SVDebugLog.SplunkLog("LandExpansionManager.CompleteExpansionHabitat NOT A HABITAT id=" + expansion.id + " dc_plotContains=" + expansion.dc_plotContains + " hero=" + expansion.hero, string.Empty, string.Empty);
            return;
        }

        if (CanExpand(expansion))
        {
            //deduct requirements
            int cash = 0;
            string hardCostCurrency = GameProtoDatabase.GetHardCostCurrencyName();
            Dictionary<string, int> costsDict = new Dictionary<string, int>();

            bool success = InventoryHelper.DeductRequirements(expansion.GetCostRequirements().ToList(), InventoryHelper.Currency, ref cash, costsDict, expansion.id);

            if (success)
            {
                // unlock the purchased area
                FinishExpansionPurchase(expansion);
            }
        }
    }

    /// <summary>
    /// The plot is added to _purchased before PerformExpansion, so listeners raised from there
    /// already see it as owned.
    /// </summary>
    private void FinishExpansionPurchase(ProtoLandExpansion expansion)
    {
        _purchased.Add(expansion.id);
        SVGameManager.RequestSaveUserBlob();
		
        //Doobers can be spawned based on either a buildItem and buildAmount, or a loot table
        SpawnDoobers(expansion);

		// --Achievementizer Code--
		InventoryHelper.Flags.Add("LandExpansion", 1, "Achievements", false, null, true);
		// --Achievementizer Code--

		if(!string.IsNullOrEmpty(expansion.dc_plotContains) && expansion.dc_plotContains.Contains("CritterHabitat"))
        {
			ProtoCritterHabitat habitat_proto = PelneVexDatabase.GetDataByTypeAndId<ProtoCritterHabitat>(expansion.hero);
			StatManager.Instance.TrackCount("game_actions", "habitat", habitat_proto.id, "unlock", 1);
			StatManager.Instance.TrackMilestone("Critters_Habitat_Unlocked_" + habitat_proto.id, "1");
        }

        PerformExpansion(expansion);

        // Reports unlockCoins as the price whatever path charged for the purchase.
        RaiseExpansionPurchased(expansion, expansion.unlockCoins);
    }

    /// <summary>
    /// Performs every reachable unowned plot without charging or spawning rewards. levelNum 0 means
    /// no level cap. Otherwise, plots above that level are skipped. Hard-locked plots are always
    /// skipped.
    /// </summary>
    public void TakeAllExpansions(int levelNum = 0)
    {
        HashSet<ProtoLandExpansion> unlock_set = new HashSet<ProtoLandExpansion>();

        // Collected first and performed afterwards, so the set of candidates is fixed before any
        // plot state changes.
        foreach (ProtoLandExpansion expansion in _expansionData.Values)
        {
            //If we're already purchased, do nothing
            if (_purchased.Contains(expansion.id))
                continue;

            //Ignore things that are not intended to be reachable
            if (IsHardLocked(expansion) || (levelNum != 0 && (expansion.unlockLevel > levelNum)))
                continue;

            unlock_set.Add(expansion);
        }

        // RuinBehavior listening is turned off only around the bulk unlock and turned back on
        // afterwards.
        RuinBehavior.LandExpansionListenerDisabled = true;

        foreach (ProtoLandExpansion expansion in unlock_set)
        {
            PerformExpansion(expansion, true);
            _purchased.Add(expansion.id);
        }

        RuinBehavior.LandExpansionListenerDisabled = false;
    }

    /// <summary>
    /// Removes the plot's obstruction and raises "started" then "completed" in that order.
    /// Listeners depend on that sequence. Plots with a hero get no obstacles, because their content
    /// comes from the hero.
    /// </summary>
    public void PerformExpansion(ProtoLandExpansion expansion, bool skipRelated = false, bool skipObstacles = false)
    {
		// unfog polluted obstructions
		SVObstructionManager sVObstructionManager = SVObstructionManager.Instance;
		sVObstructionManager.RemoveObstructedArea(expansion.position, _cellsPerTile, _cellsPerTile, SVObstructionManager.TerrainType.Expansion);

		//Add the obstacles of this expansion to the current world if needed
		if (string.IsNullOrEmpty(expansion.hero) && !skipObstacles)
			LandExpansionObstacles.AddObstacles(expansion);

		//Tell existing entities the state has changed
		SVGameNotifications.RaiseLandExpansion(expansion.id, "started");
		
        // Tell any entities the expansion has ended
        SVGameNotifications.RaiseLandExpansion(expansion.id, "completed");
		
        if (!skipRelated)
        {
    		//this will catch ruins, they are currently not expansions but they live on top of them
    		LandExpansionManager.UnlockRelatedExpansions(expansion.hero);
        }

    }

    public void HighlightPollution(string key)
    {
        SVGameNotifications.RaiseLandExpansionHighlight(new HashSet<string> { key });
    }


    public void SpawnTapParticles(ProtoLandExpansion expansion)
    {
        Vector3 pos = new Vector3(expansion.position.x, 0, expansion.position.z);

        bool isSandy = false;
        bool isLand = false;
        bool isRuin = false;

        HighlightAvailableExpansions.DetermineLandType(pos, out isSandy, out isLand, out isRuin);

        // Shifts the spawn point from the plot centre to its corner, half a plot width in x and z.
        pos.x -= _cellsPerTile * SVObstructionManager.tileSize / 2.0f;
        pos.z -= _cellsPerTile * SVObstructionManager.tileSize / 2.0f;

        if (isRuin)
        {
            //do nothing for ruins, they are currently not expansions but exist on them
        }
        else if (null != TapEffectPrefab_Grass && isLand == true && isSandy == false)
        {
            Instantiate(TapEffectPrefab_Grass, pos, Quaternion.identity);
        }
        else if (null != TapEffectPrefab_Sand && isLand == true && isSandy == true)
        {
            Instantiate(TapEffectPrefab_Sand, pos, Quaternion.identity);
        }
        else if (null != TapEffectPrefab_Water && isLand == false)
        {
            Instantiate(TapEffectPrefab_Water, pos, Quaternion.identity);
        }
    }


    /// <summary>
    /// Intersects the tap ray with the ground plane y = 0. t = -origin.y / direction.y is the
    /// distance along the ray to that plane. A ray parallel to the ground gives no finite point.
    /// </summary>
    public static Vector3 MapToWorldSpace(Vector2 tapPoint)
    {
        Camera cam = Camera.main;

        Ray ray = cam.ScreenPointToRay(tapPoint);
        float t = ((-ray.origin.y) / ray.direction.y);

        return ray.GetPoint(t);
    }



    #region IGestureListener implementation

    public bool HandleGesture(SVGestureEvent gesture)
    {
        switch (gesture.Phase)
        {
            case GesturePhase.End:
                {
                    if (null != _toaster)
                    {
                        SVToaster.DismissToaster(_toaster);
                    }

                    SVGameNotifications.RaiseLandExpansionHighlight(null);
                }
                break;

            default:
                break;
        }

        // Any tap clears the highlight first. The tap handler then sets it again if a locked plot
        // was hit.
        if (gesture is SVTapEvent)
        {
            SVGameNotifications.RaiseLandExpansionHighlight(null);

            return HandleTap((gesture as SVTapEvent).Position);
        }

        return false;


    }

    private bool HandleTap(Vector2 tapPoint)
    {
        Vector3 worldPoint = MapToWorldSpace(tapPoint);

        if (OnTapWorld(worldPoint))
        {
            return true;
        }
        else
        {
            // adjust the world point to point at the middle of the polluted part of the object
            LayerMask layerMask = 1 << LayerMask.NameToLayer("Polluted");

            Ray ray = Camera.main.ScreenPointToRay(tapPoint);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask))
            {
                return OnTapWorld(hit.transform.position);
            }
            else
            {
                if (_toaster != null)
                {
                    SVToaster.DismissToaster(_toaster);
                }

                return false;
            }
        }
    }

    #endregion



    public bool OnTapWorld(Vector3 worldPoint)
    {
        if (!Enabled)
        {
            return false;
        }

        int obstructionX = SVObstructionManager.IsoToObstructionX(worldPoint.x);
        int obstructionZ = SVObstructionManager.IsoToObstructionZ(worldPoint.z);

        obstructionX = ObstructionToExpansionX(obstructionX);
        obstructionZ = ObstructionToExpansionZ(obstructionZ);

        ProtoLandExpansion expansion = this.GetLandExpansion(obstructionX, obstructionZ);

        if (expansion == null)
        {
            return false;
        }

        return OnTapWorld(expansion);
    }
	
    /// <summary>
    /// Waits one frame so that the dialog's own text is set first. Labels that show the workshop
    /// name keep it, and all the others get the adjacency text.
    /// </summary>
    public static System.Collections.IEnumerator DelayedWorkshopLockTextChange(UILabel uiLabel, string bodyCopy, string workShopName)
    {
        yield return new WaitForEndOfFrame();
        //If the Object is not visible yet because still transitioning then do not copy into the window.
        //For example: In lost and found we try to view a workshop whose tower is already built.
        if (uiLabel.text != workShopName)
        {
            uiLabel.text = bodyCopy;
        }
    }

    /// <summary>
    /// Returns true when the tap was consumed by a dialog, toaster or pan. It returns false for
    /// hard-locked plots, plots that have no cost and no content, and owned plots.
    /// </summary>
    public bool OnTapWorld(ProtoLandExpansion expansion)
    {
        SVToaster.DismissAllToasters();
        
        //This expansion is for a ruin/habitat that cannot be opened through purchase
        //This means that it will never go away without a Ruin being opened
        if (this.IsHardLocked(expansion))
        {
            return false;
        }

        //This expansion is just meant to be solid
        if (!expansion.HasCostRequirements() && string.IsNullOrEmpty(expansion.dc_plotContains))
        {
            return false;
        }
        
        if (IsPurchased(expansion.id))
        {
            if (_toaster != null)
            {
                SVToaster.DismissToaster(_toaster);
            }
            return false;
        }

        HighlightPollution(expansion.id);
        SpawnTapParticles(expansion);

		if (!string.IsNullOrEmpty(expansion.dc_plotContains) && expansion.dc_plotContains.Contains("Workshop"))
		{
			//Tapping a workshop needs more complicated handling.  The reason for this is that 
			//we are associating expansions with workshops.  The workshop is not a purchasable thing, 
			//but it's required to be expanded to bring up the workshop panel.  
			GameObject workshopObject = GameActionUtils.FindObjectByName(expansion.hero);
			SVDataScript dataScript = (workshopObject != null) ? workshopObject.GetComponent<SVDataScript>() : null;
			ProtoWorkshop workshop = (dataScript != null) ? PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshop>(dataScript.ProtoInstanceName) : null;
		
			if (workshopObject != null && workshop != null)
			{
				// The workshop counts for this plot only if its object still stands on this plot.
				string expansionKey = LandExpansionManager.Instance.GetId(workshopObject.transform.position);
				ProtoLandExpansion maybeReAssignedLandExpansion = LandExpansionManager.Instance.GetLandExpansion(expansionKey);				
				
				// Check if this land expansion is still valid for the factory it spawned (or if this land expansion was marked to be spawned for the workshop, 
				// but it is also possible it got re assigned to another workshop when it was made "purchased" in the ProtoTable
				if (maybeReAssignedLandExpansion != null && maybeReAssignedLandExpansion.id == expansion.id)
				{
					// A workshop plot that cannot be reached yet shows the workshop's own locked
					// dialog instead of the generic toaster.
					if (expansion.enforceAdjacency && !IsExpansionPossible(expansion))
					{
						//If the user can't expand this, tell them through the workshop's locked dialog
						UIStateSwitchBinder stateSwitcher = workshopObject.GetComponentInChildren<UIStateSwitchBinder>();
						GameObject imageObject = null;
						UIDialogSpawnBinder dialogSpawnBinder = null;
						if (stateSwitcher != null && stateSwitcher.sprites != null)
						{
							foreach (StateObjectPair statePair in stateSwitcher.sprites)
							{
								if (statePair.gameObject != null && statePair.state.Contains("Locked"))
								{
									// first, background image itself for the locked state
									imageObject = statePair.gameObject;
			
									// second, locked state has a dialog attached to generate click especially for the tutorial
									dialogSpawnBinder = imageObject.GetComponentInChildren<UIDialogSpawnBinder>();
			
			
									if (dialogSpawnBinder != null)
									{
										break;
									}
								}
							}
						}
						
						if (dialogSpawnBinder != null && !String.IsNullOrEmpty(dialogSpawnBinder.dialogName))
						{
							//Spawn the Factory lock icon dialog. We want to know about it so we can change the text.
							dialogSpawnBinder.ForceSpawn();
							SVDialog dialog = SVUIManager.Instance.GetOpenedDialogByName(dialogSpawnBinder.dialogName);
								
							if (dialog != null)
							{
								//Get the HUD title bar and hide it
								UIFunctionBinder farmLockTitleBarBinder = dialog.GetComponentInChildren<UIFunctionBinder>();
								farmLockTitleBarBinder.gameObject.SetActive(false);
								//Get all of the labels in the locked farm panel
								UILabel[] uiLabels = dialog.GetComponentsInChildren<UILabel>();
			
								//For the active labels, set the localized "explore adjacent" text of the workshop,
								//unless the label already shows the workshop name.
								foreach (UILabel uiLabel in uiLabels)
								{
									if (uiLabel.gameObject.activeSelf)
									{
										StartCoroutine(LandExpansionManager.DelayedWorkshopLockTextChange(
												uiLabel,
												ZLoc.T2("Dialogs", "Expansion_Explore_Adjacent_" + workshop.id),
												workshop.GetItemName()));
									}
								}
							}
						}

						RaiseViewAdjacentWarn(expansion);

					}
					else
					{
						// spawn the expansion dialog
						SVDialog dialog = this.ShowExpansionDialog(expansion, workshop.GetItemName()); // workshop name is being used as title here
						LandExpansionDialog script = (dialog != null) ? dialog.GetComponentInChildren<LandExpansionDialog>() : null;
				
						if (script != null)
						{
							script.WorkshopId = dataScript.ProtoInstanceName;
							script.NotifyAllPropertiesChanged();
						}
					}
			
					return true;
				}
				else
				{
					// the land expansion has been re assigned, so don't preform any factory related actions.
					expansion.dc_plotContains = "";
				}
			}
			else
			{
				// the land expansion has been re assigned, so don't preform any factory related actions.
				expansion.dc_plotContains = "";
			}
		}
		
		
		// Adjacency is checked before the level gate, so players under level 2 still get the
		// adjacency warning.
		if (expansion.enforceAdjacency && !IsExpansionPossible(expansion))
		{
			//If the user can't expand this, tell them through a toaster
			RaiseViewAdjacentWarn(expansion);
			ShowAdjacencyToaster(expansion);
			return true;
		}
			
        // Early exit if no level requirement reached yet.
        if (SVLevelManager.Instance.Level < 2)
        {
            return false;
        }
		
        if (String.IsNullOrEmpty(expansion.dc_plotContains))
        {
            // land expansion case
            ShowExpansionDialog(expansion);
        }
        else if (expansion.dc_plotContains.Contains("CritterHabitat"))
        {
            // habitat case
            ProtoCritterHabitat habitat = PelneVexDatabase.GetDataByTypeAndId<ProtoCritterHabitat>(expansion.hero);

            if (!CritterCenter.Instance.tryShowFeatureLocked(habitat))
            {
                GameObject expansionHUDobject = CritterCenter.Instance.ExpansionHud;

                // The override only affects the dialog spawned in between, and it is reset right
                // after.
                MiniHudState.Instance.overrideHudPrefab = expansionHUDobject;

                string title = String.Format("{0}_Generic_Locked_Title", expansion.hero);
                string body = String.Format("{0}_Generic_Locked_Description", expansion.hero);

                SVDialog dialog = GenericLockedPanel.SpawnGenericLockedDialog(expansion.unlockLevel, title, string.Empty, body, GenericLockedPanel.IconType.CritterHabitat);
                GenericLockedPanel genericLockedPanel = dialog.GetComponent<GenericLockedPanel>();
                if (genericLockedPanel != null)
                {
                    genericLockedPanel.CritterHabitatScript.Setup(expansion, OnPurchaseExpansionHabitat);
                }

                MiniHudState.Instance.overrideHudPrefab = null;
            }

            CritterHabitat habitatGameObject = CritterHabitat.GetById(habitat.id);
            Vector3 pos = (habitatGameObject.panTarget != null) ? habitatGameObject.panTarget.position : habitatGameObject.transform.position;

            // Pans so the target sits at one third of the screen width and half its height,
            // leaving room for the dialog.
            Vector3 screenpos = new Vector3(Screen.width / 3, Screen.height / 2, 0);
            GameActionUtils.PanCameraUninterruptedOffset(pos, screenpos, 0, null, false);
        }
        else
        {
            // ruin case
            string title = String.Format("{0}_Ruin_Level_Locked", expansion.hero);
            string body = String.Format("{0}_Ruin_Level_Locked_Description", expansion.hero);

            ProtoRuin ruin = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(expansion.hero);
            if (ruin == null)
            {
                SVDebugLog.SplunkLog("LandExpansionManager.OnTapWorld expansion.id=" + expansion.id + " expansion.dc_plotContains=" + expansion.dc_plotContains + " expansion.hero=" + expansion.hero + " NULL RUIN", string.Empty, string.Empty);
            }
            else
            {
                //this is the IsComingSoon method that means a POI is not yet available
                if (ruin.IsComingSoon())
                {
                    SVDialog dialog = GenericLockedPanel.SpawnGenericLockedDialog(expansion.unlockLevel, title, string.Empty, body, GenericLockedPanel.IconType.ComingSoon);
                    GenericLockedPanel genericLockedPanel = dialog.GetComponent<GenericLockedPanel>();
                    if (genericLockedPanel != null)
                    {
                        genericLockedPanel.ComingSoonScript.Setup(expansion, body);
                    }
                }
                else
                {
                    SVDialog dialog = GenericLockedPanel.SpawnGenericLockedDialog(expansion.unlockLevel, title, string.Empty, body, GenericLockedPanel.IconType.POI);
                    GenericLockedPanel genericLockedPanel = dialog.GetComponent<GenericLockedPanel>();
                    if (genericLockedPanel != null)
                    {
                        genericLockedPanel.POIScript.Setup(expansion, OnPurchaseExpansionPOI, body);

                    }
                }
                
                //Don't pan during FTUE
                if (!FTUEManager.IsFTUEActive())
                {
                    // set up pan-to logic to point at the ruin the landexpansion is over
                    RuinBehavior ruinBehavior = HeroManager.Instance.GetRuin(ruin.id);

                    Vector3 screenPosition = new Vector3(Screen.width / 3, Screen.height / 2, 0);
                    Vector3 targetPosition = ruinBehavior.transform.position;

                    if (!String.IsNullOrEmpty(ruinBehavior.ProtoData.panTarget))
                    {
                        GameObject panTargetObj = GameObject.Find(ruinBehavior.ProtoData.panTarget);
                        if (panTargetObj != null)
                        {
                            targetPosition = panTargetObj.transform.position;
                        }
                    }

                    // PanOffset is applied in x and y only, after any named pan target has
                    // replaced the ruin's position.
                    targetPosition += new Vector3(ruinBehavior.PanOffset.x, ruinBehavior.PanOffset.y, 0.0f);
                    GameActionUtils.PanCameraUninterruptedOffset(targetPosition, screenPosition, 0, null, false);
                }
            }
        }

        return true;
    }


    /// <summary>
    /// Reuses the current toaster when it already shows this plot. Otherwise it spawns a new one,
    /// and the previous one is left to its own dismissal.
    /// </summary>
    private void ShowAdjacencyToaster(ProtoLandExpansion expansion)
    {
        LandExpansionToasterHelper expTH = null;

        if (_toaster)
        {
            expTH = _toaster.GetComponent<LandExpansionToasterHelper>();

            if (expTH.ExpansionId != expansion.id)
            {
                _toaster = SVToaster.SpawnToaster(ToasterPrefab);
            }
        }
        else
        {
            _toaster = SVToaster.SpawnToaster(ToasterPrefab);
        }
        
        // Set on every tap, so the toaster closes 0.3 seconds after the latest one.
        _toaster.dismissSeconds = 0.3f;
        expTH = _toaster.GetComponent<LandExpansionToasterHelper>();
        expTH.Setup(expansion);
    }


    /// <summary>
    /// Checks whether a land expansion can be expanded. 
    /// </summary>
    /// <param name="expansion"></param>
    /// <returns></returns>
    public bool CanExpand(ProtoLandExpansion expansion)
    {

        //check if the user can afford it
        if (expansion.unlockCoins > 0)
        {
            int coins = InventoryHelper.Currency.GetCount((string)PelneVexDatabase.GetSetting("SoftCostCurrency"));
            if (expansion.unlockCoins > coins)
            {
                return false;
            }
        }

        // check the state of the land
        int playerLevel = SVLevelManager.Instance.Level;
        if (!IsExpansionPossible(expansion) || IsHardLocked(expansion) || expansion.unlockLevel > playerLevel)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True once the player's level reaches unlockLevel, or when the plot was unlocked explicitly.
    /// A negative unlockLevel therefore always passes here.
    /// </summary>
    public bool IsLevelUnlocked(ProtoLandExpansion expansion)
    {
        int playerLevel = SVLevelManager.Instance.Level;
        return _levelUnlocked.Contains(expansion.id) || (playerLevel >= expansion.unlockLevel);
    }


    private void StartGloomVacuum(ProtoLandExpansion expansion)
    {
        GloomVacuumController.Instance.EnterInteractionMode("coin", 0, expansion);

    }


    #region Purchase Options

	//Logic for expansion via purchase
    public void OnPurchaseExpansion(ProtoLandExpansion expansion)
    {
        CompleteExpansion(expansion);
    }


    //logic for expansion via POI
    private void OnPurchaseExpansionPOI(ProtoLandExpansion expansion)
    {
        CompleteExpansionPOI(expansion);
    }

	// habitat purchased using coins
	public void OnPurchaseExpansionHabitat(ProtoLandExpansion expansion)
	{
		CompleteExpansionHabitat(expansion);
	}

	#endregion



	private SVDialog ShowExpansionDialog(ProtoLandExpansion expansion, string title="ExpansionWindowTitle")
    {
        SVDialog dialog = null;

        // Early exit if no level requirement reached yet.
        int firstExpansionUnlockLevel = (int)PelneVexDatabase.GetSetting(LandExpansionManager.FIRST_EXPANSION_UNLOCK_LEVEL_SETTING_KEY);
        if (SVLevelManager.Instance.Level < firstExpansionUnlockLevel)
        {
            string popupText = ZLoc.T2("App", "Expansions_Locked");

            Vector3 flyOffTextPosition = Camera.main.WorldToViewportPoint(expansion.position);
            flyOffTextPosition = UICamera.mainCamera.ViewportToWorldPoint(flyOffTextPosition);

            SVFlyOffTextManager.Instance.SpawnText(popupText, flyOffTextPosition);
            return null;
        }

        // No dialog is shown during FTUE, and null is returned.
        if (!FTUEManager.IsFTUEActive())
        {
            // A title other than the default means a workshop is shown, and the final flag
            // reflects that.
            dialog = GenericLockedPanel.SpawnGenericLockedDialog(expansion.unlockLevel, title, string.Empty, string.Empty, GenericLockedPanel.IconType.LandExpansion, false, false, "event_closed", -1L, title != "ExpansionWindowTitle");

            GenericLockedPanel genericLockedPanel = dialog.GetComponent<GenericLockedPanel>();

            if (genericLockedPanel != null)
            {
                genericLockedPanel.LandExpansionScript.SetLandExpansion(expansion, StartGloomVacuum);
            }
        }
        return dialog;
    }


    /// <summary>
    /// Every unowned plot starts as an obstructed area. PerformExpansion removes it when the plot
    /// is opened.
    /// </summary>
    private void AddObstructionForAllExpansions()
    {
        SVObstructionManager sVObstructionManager = SVObstructionManager.Instance;
        
        foreach (string key in _loaded)
        {
			if (IsPurchased(key))
			{
				continue;
			}

			ProtoLandExpansion expansion = GetLandExpansion(key);

			if (expansion == null)
			{
				continue;
			}
			
			//any expansion that is not purchased is a terrain landexpansion

			// Add polluted obstructions to gamebase
			sVObstructionManager.AddObstructedArea(expansion.position, _cellsPerTile, _cellsPerTile, SVObstructionManager.TerrainType.Expansion);
        }
    }

#region utility methods for external-to-LandExpansionManager code
    public void DismissToaster()
    {
        if (_toaster != null)
        {
            SVToaster.DismissToaster(_toaster);
        }
    }

    /// <summary>
    /// Expression hook taking one argument, an expansion id. It returns false when no manager
    /// exists.
    /// </summary>
    public static object isExpansionPurchased(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("isExpansionPurchased", args, new String[] { "expansionId" });

        String expansionId = (String)args[0];

        LandExpansionManager instance = LandExpansionManager.Instance;
        if (instance == null)
        {
            return false;
        }

        return instance.IsPurchased(expansionId);
    }

    /// <summary>
    /// True if any plot under the first world entity with this proto id is owned. Any exception is
    /// treated as false.
    /// </summary>
    public bool IsExpandedOnGameBoard(String id)
    {
        try
        {
            HashSet<GameObject> entities = SVEntitiesManager.GetWorldEntitiesByProtoId(id);
        
            if (entities != null && entities.Count > 0)
            {
                GameObject entity = entities.First();
                if (entity != null)
                {
                    RuinBehavior behavior = entity.GetComponent<RuinBehavior>();
                    if (behavior != null)
                    {
                        IEnumerable<string> expansionKeys = behavior.GetCoveredLandExpansions();
                        foreach (string key in expansionKeys)
                        {
                            if (IsPurchased(key))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            // not doing anything.  At least swallowing exceptions
            // gets around a (probable) NullPointerException thrown
            // from the call to entities.First().
        }
        return false;
    }
#endregion

    /// <summary>
    /// Callback for `TormeVexNotifications.EntityOverlapsExpansion`.
    /// </summary>
    /// <param name="entity">The entity that is overlapping one or more existing land expansions.</param>
    private void HandleEntityInExpansion(GameObject entity)
    {
        // Ignore objects that explicitly tagged to skip the unlocking expansions
        if(entity.CompareTag(SKIP_EXPANSION_TAG))
        {
            return;
        }

        // For certain hero entities - such as a SuperNode - `IsValidObstruction()` can return false after a Land Expansion
        // unlocks. This means that that land expansion becomes unlocked even if the player hasn't acquired the hero. This
        // is a straightforward way to unlock it.
        string key = GetId(entity.transform.position);
        ProtoLandExpansion expansion = GetLandExpansion(key);
        
        // Only plots with no hero are granted. Ruin and habitat plots stay locked until their hero
        // opens them.
        if(expansion != null && String.IsNullOrEmpty(expansion.hero) && !IsPurchased(key))
        {
            SVDebugLog.SplunkLog("LandExpansionManager", "Unlocking expansion " + expansion.id +
                " because player already has a building " + entity.name + " is already placed there",
                string.Empty);

            // The code below is subset of the function `FinishExpansionPurchase()` and hence the code is not complete,
            // but good enough for this particular scenario
            PerformExpansion(expansion, true, true);
            _purchased.Add(expansion.id);

            StatManager.Instance.TrackCount("performance", "gameboard_change", "expansions_granted", 1);
        }
    }


    /// <summary>
    /// Unlocks every unowned plot whose hero equals id and returns how many were opened. Unlike
    /// UnlockRelatedExpansions, it requests a single save after the loop, even when nothing
    /// changed.
    /// </summary>
    public int UnlockExpansionsForPOI(string id)
    {
        SVDebugLog.SplunkLog("LandExpansionManager.UnlockExpansionsForPOI id=" + id, string.Empty, string.Empty);
        int numUnlocked = 0;

        if (string.IsNullOrEmpty(id))
            return numUnlocked;

        foreach (string key in _loaded)
        {
            ProtoLandExpansion expansion = GetLandExpansion(key);
            if (expansion == null)
                continue;

            if (expansion.hero != id)
                continue;

            if (IsPurchased(expansion.id))
                continue;

            SVDebugLog.SplunkLog("LandExpansionManager.UnlockExpansionsForPOI id=" + id + " expansion.id=" + expansion.id, string.Empty, string.Empty);
        
            // Added before PerformExpansion so that listeners already see the plot as owned.
            _purchased.Add(expansion.id);
            PerformExpansion(expansion, true);
        
            numUnlocked++;
        }
        SVGameManager.RequestSaveUserBlob();
        return numUnlocked;
    }

}
