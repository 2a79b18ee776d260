/*
 * Runs one adventure location on the farm: heroes are sent here to explore for a boosted, timed
 * duration, then loot is rolled, mastery points are added and the heroes are sent back to the
 * farmhouse. The component moves between Idle and Exploring; the end timestamp and a snapshot of
 * the boosts active at start are kept in fields, saved to the user blob and rebuilt by
 * RestoreFromBlobData. Awake registers for blob saving, creates the FarmSceneFastFinish helper
 * with FinishExploration as its completion callback and subscribes to global events. Start then
 * wires the helper's state and time queries, builds the entry cost and registers the ruin with
 * HeroManager. Static events let other systems react to taps, unlocks, rewards and mastery
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wellezo.Core.Util;

#pragma warning disable 612, 618

[RequireComponent (typeof (RuinViewModel))]
[RequireComponent (typeof (SVDataScript))]
public class RuinBehavior : SVTouchBehavior, IUserBlobCallbacks2, IArtScheduleCallbacks
{
	// Delegate for handling hero filtering based on ruin. Call RaiseFilterHeroes and pass
	// in the collection of hero ids to allow this service to filter the heroes based on
	// custom criteria.
	public System.Action<List<string>> HeroFilter;
	/// <summary>
	/// Answers from the list of heroes HeroManager currently holds at the location, so it reflects
	/// where heroes are now rather than any history of visits.
	/// </summary>
	public static bool IsPOIExploredByHero(string poiId, string heroId)
	{
		return HeroManager.Instance.GetHeroesAtLocation(poiId).Contains(heroId);
	}
	/// <summary>
	/// Static, so setting it silences LandExpansionCallback on every ruin at once.
	/// </summary>
	public static bool LandExpansionListenerDisabled;

    #region Unity boilerplate

	/// <summary>
	/// Scanned by InitializeUniqueSlots; each object whose first Unique-filtered FarmTendStart
	/// names a hero becomes that hero's reserved spot in UniquePositionDict.
	/// </summary>
	public GameObject[] Unique_FarmHand_Positions;
	/// <summary>
	/// Fallback spots in GetPositionForType for any hero whose type has no array or whose index
	/// falls past it; also hidden in visit mode and shown again when animations are restored.
	/// </summary>
	public GameObject[] FarmHand_Positions;
	public GameObject[] Dog_Positions;
	public GameObject[] Cat_Positions;
	public GameObject[] LimitedTime_Positions;
	public GameObject[] CollectibleAnimal_Positions;
	public GameObject DefaultTends;
	public GameObject DoneTends;
	public GameObject DooberTends;

	/// <summary>
	/// The four state visuals are switched by SwitchVisualState every frame; at most one is left
	/// active, and currentVisual remembers which one so the swap only happens on a change.
	/// </summary>
	public GameObject IdleVisual;
	public GameObject WorkingVisual;
	public GameObject DoneVisual;
	public GameObject DooberVisual;
	private GameObject currentVisual;
	public SVDialog TempPOIInfoPrefab;
	public Vector2 PanOffset = Vector2.zero;
	public float CameraDistance = 50.0f;
	public float FastFinishYOffset = 64f;

    public delegate void AdventureAwardCollectedHandler(string adventureId, Dictionary<string, int> items, int heroCount);
    public delegate void AdventureDooberedHandler(string adventureId);
    public delegate void AdventureUnlockHandler(string adventureId);
    public delegate void AdventureViewDialogHandler(string adventureId);
    /// <summary>
    /// The parameter is the ruin component itself, despite its name.
    /// </summary>
    public delegate void MasteryUpdatedHandler(RuinBehavior adventureId);
    public delegate void RuinBehaviorRegisteredHandler(string locationId);
    public delegate void RuinBehaviorTapHandler(RuinBehavior ruinBehaviorComponent);

    /// <summary>
    /// The filter edits the list in place rather than returning a new one; Start installs a
    /// visibility filter when none was assigned.
    /// </summary>
    public void RaiseFilterHeroes(List<string> heroes)
    {
        if (this.HeroFilter != null)
        {
            this.HeroFilter(heroes);
        }
    }
    /// <summary>
    /// Entry point for the expression language: CheckArgCount validates the two named arguments,
    /// the casts expect strings, and the bool result is returned boxed as object.
    /// </summary>
    public static object isPOIExploredByHero(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("isPOIExploredByHero", args, "poiId", "heroId");
        string poiId = (string) args[0];
        string heroId = (string) args[1];
        return IsPOIExploredByHero(poiId, heroId);
    }

    /// <summary>
    /// The static events below are shared by every ruin, so handlers must check which ruin or
    /// adventure id they receive.
    /// </summary>
    public static event Action<RuinBehavior> RuinBehaviorDestroyed; 
    public void RaiseRuinBehaviorDestroyed()
    {
        if (RuinBehaviorDestroyed != null)
        {
            RuinBehaviorDestroyed(this);
        }
    }

    /// <summary>
    /// Raised from OnTouch just before the ruin opens its UI.
    /// </summary>
    public static event RuinBehaviorTapHandler RuinBehaviorTap;
    public static void RuinBehaviorTapped(RuinBehavior ruinBehaviorComponent)
    {
        if (RuinBehaviorTap != null)
        {
            RuinBehaviorTap(ruinBehaviorComponent);
        }
    }
    /// <summary>
    /// Raised by RegisterRuin, and only outside visit mode.
    /// </summary>
    public static event RuinBehaviorRegisteredHandler RuinBehaviorRegistered;
    public static void RaiseRuinRegistered(string locationId)
    {
        if (RuinBehaviorRegistered != null)
        {
            RuinBehaviorRegistered(locationId);
        }
    }

    /// <summary>
    /// Raised by StartDoobering only when a doober window begins, not on every call within one.
    /// </summary>
    public static event AdventureDooberedHandler AdventureDoobered;
    public static void RaiseAdventureDoobered(string adventureId)
    {
        if (AdventureDoobered != null)
        {
            AdventureDoobered(adventureId);
        }
    }

    /// <summary>
    /// Raised by FinishExploration with the dropped items after any dooberOverride renames are
    /// applied to the currency grants, but the dictionary passed still holds the rolled keys.
    /// </summary>
    public static event AdventureAwardCollectedHandler AdventureAwardCollected;
    public static void RaiseAdventureAwardCollected(string adventureId, Dictionary<string, int> items, int heroCount)
    {
        if (AdventureAwardCollected != null)
        {
            AdventureAwardCollected(adventureId, items, heroCount);
        }
    }

    /// <summary>
    /// Raised the first time this ruin's intro flag is set, from either CheckAlreadyUnlocked or
    /// LandExpansionCallback.
    /// </summary>
    public static event AdventureUnlockHandler AdventureUnlock;
    public static void RaiseAdventureUnlock(string adventureId)
    {
        if (AdventureUnlock != null)
        {
            AdventureUnlock(adventureId);
        }
    }

    public static event AdventureViewDialogHandler AdventureViewDialog;
    public static void RaiseAdventureViewDialog(string adventureId)
    {
        if (AdventureViewDialog != null)
        {
            AdventureViewDialog(adventureId);
        }
    }

    /// <summary>
    /// Raised by UpdateMastery only when the level goes up.
    /// </summary>
    public static event MasteryUpdatedHandler MasteryUpdated;
    public static void RaiseMasteryUpdated(RuinBehavior adventureId)
    {
        if (MasteryUpdated != null)
        {
            MasteryUpdated(adventureId);
        }
    }

    #endregion

    #region Cached Data

    /// <summary>
    /// Lazily read from the sibling SVDataScript and cast to ProtoRuin; while Data is null nothing
    /// is cached and each read asks again, which is why Start and RestoreFromBlobData bail out on
    /// null.
    /// </summary>
    public ProtoRuin ProtoData
    {
        get
        {
            if (_protoData == null)
            {
                _protoData = (ProtoRuin) GetComponent<SVDataScript>().Data;
            }
            return _protoData;
        }
    }
    /// <summary>
    /// Returns the cached duration in seconds; reads only compute it the first time, and later
    /// refreshes come from the boost activated and expired handlers.
    /// </summary>
    public int TimeRequiredForCompletionSeconds()
    {
        if (!_cached)
        {
            CalculateTimeRequiredForCompletionSeconds();
        }

        return _cachedTimeRequiredToComplete;
    }
    /// <summary>
    /// While exploring, the duration is computed against the boosts snapshot taken when exploration
    /// began, so boosts that start or expire later do not change it; while idle it uses the boosts
    /// currently active.
    /// </summary>
    private void CalculateTimeRequiredForCompletionSeconds()
	{
		if (state == State.Exploring)
		{
			_cachedTimeRequiredToComplete = BoostManager.ApplyBoostOverride(boosts, ProtoData.timeRequiredForCompletionSeconds, BoostModifierType.Ruin_WaitTime, ProtoData.id);
		}
		else
		{
			_cachedTimeRequiredToComplete = BoostManager.ApplyBoost(ProtoData.timeRequiredForCompletionSeconds, BoostModifierType.Ruin_WaitTime, ProtoData.id);
		}
        _cached = true;
    }
    public bool IsPrizedAnimal
    {
        get { return ProtoData.ruinType == RuinType.PrizedAnimal; }
    }
    public bool IsFarmScene
    {
        get { return ProtoData.ruinType == RuinType.FarmScene; }
    }

    private ProtoRuin _protoData;

    /// <summary>
    /// Hold mastery values read from blobs that still carry them until OnEntitiesLoaded writes them
    /// into HeroManager.
    /// </summary>
    private bool _masteryOverride;
    private int _masteryOverrideLevel;
    private int _masteryOverridePoints;
    private int _cachedTimeRequiredToComplete;

    /// <summary>
    /// Mastery lives in HeroManager's per-ruin record, not in this component or its save blob; only
    /// this class can write it.
    /// </summary>
    public int MasteryPoints
    {
        get
        {
            return _heroManager.GetRuinMastery(ProtoData).MasteryPoints;
        }
        private set
        {
            _heroManager.GetRuinMastery(ProtoData).MasteryPoints = value;
        }
    }
    public int MasteryLevel
    {
        get
        {
            return _heroManager.GetRuinMastery(ProtoData).MasteryLevel;
        }
        private set
        {
            _heroManager.GetRuinMastery(ProtoData).MasteryLevel = value;
        }
    }
    /// <summary>
    /// Set in Start from the proto with a floor of 1.
    /// </summary>
    public int NumHeroSlots { get; private set; }    
    /// <summary>
    /// Built in Start from the three entry cost slots and null before that.
    /// </summary>
    Dictionary<string, int> _entryCost;

    private FarmSceneFastFinish _fastFinish;
    /// <summary>
    /// Read from the fast-finish helper and passed into the loot roll in FinishExploration; cleared
    /// when exploration starts and ends.
    /// </summary>
    public float poiSkip
    {
        get
        {
            return _fastFinish.GetPoiSkip();
        }
    }


    private bool _cached = false;
    #endregion
    #region State
    public AnimationDelegateController AnimationDelegateController;
    /// <summary>
    /// True when the component woke up in visit mode; such ruins were never registered with
    /// HeroManager, so OnDestroy does not unregister them.
    /// </summary>
    private bool createdDuringVisit = false;

    private enum State
    {
        Idle,
        Exploring
    }
    /// <summary>
    /// Backing field; assign through the state property so the fader stays in step.
    /// </summary>
    private State _state;
    /// <summary>
    /// Unix time in seconds when the current exploration ends; saved as endTime, read by the
    /// fast-finish helper and pulled to now by PerformFastFinish.
    /// </summary>
    private long _explorationCompletionTimestamp;

    /// <summary>
    /// Per-ruin inventory flag key; a value above 0 means the unlock has fired, and
    /// GetUnlockedRuinEntities requires it before listing the ruin.
    /// </summary>
    private string INTRO_FLAG
    {
        get 
        {
            return ProtoData.id + "_intro_seen";
        }
    }

    public bool IntroSeen
    {
        get
        {
            return (InventoryHelper.GetFlag(INTRO_FLAG) > 0);
        }
    }

    private HeroManager _heroManager;
    private bool _registered = false;
    /// <summary>
    /// Every assignment also fades the ruin's GeoFader while exploring and unfades it when idle.
    /// </summary>
    private State state
    {
        get 
        {
            return _state;
        }
        set
        {
            _state = value;
            SetFader(IsExploring);
        }
    }
    /// <summary>
    /// Does nothing when the object has no GeoFader.
    /// </summary>
    public void SetFader(bool faded)
    {
        GeoFader fader = GetComponent<GeoFader>();
        if(fader != null)
        {
            fader.isFaded = faded;
        }
    }
    /// <summary>
    /// 0 means not computed yet; see levelUnlock.
    /// </summary>
    private int _levelUnlock;
    /// <summary>
    /// While exploring, holds the boosts that were active at the start; saved by id under pbids and
    /// restored without their second constructor argument.
    /// </summary>
    private List<Boost> _boosts = new List<Boost>(0);
    public List<Boost> boosts
    {
        get { return _boosts; }
    }
    #endregion

    #region Loot
    
	/// <summary>
	/// Uses the highest defined mastery level at or below the requested one, and returns its loot
	/// table id only when that table exists in the database; null lets callers fall back to the
	/// ruin's own table.
	/// </summary>
	public string GetMasteryLootTableId(int masteryLevel)
	{
        ProtoMasteryLevel masteryLevelData = GetMasteryForLevel(masteryLevel);
		if (masteryLevelData != null && !String.IsNullOrEmpty(masteryLevelData.lootTableId))
		{
			ProtoLootTable masteryLootTable = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(masteryLevelData.lootTableId);
			if (masteryLootTable != null)
			{
				return masteryLevelData.lootTableId;
			}
		}
		return null;
	}
  
	// Call the following on a RuinBehavior to get a string id for the location's loot table.
	public string LootTableId
	{
		get
		{
			// Prized animals prefer the mastery table: with mastery entries for levels 1, 2 and 5
			// and a current level of 3, the level 2 entry's table is used if it exists.
			if (IsPrizedAnimal)
			{
				string masteryLootTableId = GetMasteryLootTableId(MasteryLevel);
				if (masteryLootTableId != null)
				{
					return masteryLootTableId;
				}
			}
			return ProtoData.lootTableId;
		}
	}

    /// <summary>
    /// Memo for GetRewardXP: the args and result of the last xp query.
    /// </summary>
    public LootArgs lastXPLootArgs;
    public bool initializedLastXP;
    public int lastXP;
    #endregion

    #region Setup
    
	/// <summary>
	/// Registers for user blob save and restore first, then caches HeroManager and creates the
	/// fast-finish helper. ProtoData must already be available here because the view model is
	/// initialized with it. Every subscription made here is removed in OnDestroy.
	/// </summary>
	public void Awake()
	{
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
		
		if (Dog_Positions != null && Dog_Positions.Length > 0)
		{
			CheckCount("Dog_Positions", Dog_Positions.Length);
		}
		if (Cat_Positions != null && Cat_Positions.Length > 0)
		{
			CheckCount("Cat_Positions", Cat_Positions.Length);
		}
		if (LimitedTime_Positions != null && LimitedTime_Positions.Length > 0)
		{
			CheckCount("LimitedTime_Positions", LimitedTime_Positions.Length);
		}
		_heroManager = HeroManager.Instance;

		// The helper gets FinishExploration as its completion callback, but its IsIdle and GetTime
		// queries are only installed in Start, so it should not be queried before then.
		_fastFinish = gameObject.AddComponent<FarmSceneFastFinish>();
		_fastFinish.Setup( this, transform, FinishExploration );

		if (SVGameManager.VisitMode)
			createdDuringVisit = true;

		SVGameManager.VisitModeChanged += new SVGameManager.VisitModeHandler(OnVisitModeChanged);
                SVEntitiesManager.RestoringAnimationsFromVisit += new System.Action(OnRestoringAnimationsFromVisit);
                SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;

        // Monitor to make sure we have up to date boosts.
        BoostManager.OnBoostActivated += OnBoostActivated;
        BoostManager.OnBoostExpired += OnBoostExpired;
	
		AnimationDelegateController = gameObject.GetComponent<AnimationDelegateController>();

		RuinViewModel viewModel = GetComponent<RuinViewModel>();
		viewModel.Initialize(null, ProtoData);
	}
    /// <summary>
    /// Both boost handlers recompute the cached duration; while exploring this has no effect on the
    /// result because the snapshot, not the active list, is used.
    /// </summary>
    private void OnBoostActivated(Boost boost)
    {
        CalculateTimeRequiredForCompletionSeconds();
    }
    private void OnBoostExpired(Boost boost)
    {
        CalculateTimeRequiredForCompletionSeconds();
    }

    /// <summary>
    /// Unsubscribes itself so it runs once. Mastery read from an older blob is applied only now,
    /// after the entities have loaded, and then the unlock check runs.
    /// </summary>
    private void OnEntitiesLoaded()
    {
        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;

	    if (_masteryOverride)
	    {
	        MasteryLevel = _masteryOverrideLevel;
	        MasteryPoints = _masteryOverridePoints;
	        _masteryOverride = false;
	    }
	    CheckAlreadyUnlocked();
    }

    /// <summary>
    /// Guarded so repeated calls do nothing; in visit mode the ruin is marked registered without
    /// telling HeroManager or raising the event.
    /// </summary>
    private void RegisterRuin()
	{
		if(_registered)
			return;
		
		_registered = true;
		if (!SVGameManager.VisitMode)
		{
			_heroManager.RegisterRuin(ProtoData.id, this);
			RaiseRuinRegistered(ProtoData.id);
		}
	}

	private void CheckCount(string arrayName, int arrayLength)
	{
		if (FarmHand_Positions != null && FarmHand_Positions.Length > 0 && FarmHand_Positions.Length != arrayLength)
		{
		}
	}
	
	/// <summary>
	/// Precedence is: the hero's reserved unique spot, then the array for its type, then the farm
	/// hand array at the same index. For example a Dog at index 2 with two Dog_Positions falls
	/// through to FarmHand_Positions[2]. Returns null when the index is past every array that
	/// applies.
	/// </summary>
	public GameObject GetPositionForType(HeroType type, int index, ProtoHero hero = null)
	{
        if(hero != null)
        {
            GameObject gameobject = GetUniqueLocationForHero(hero.id);
            if(gameobject != null)
            {
                return gameobject;
            }
        }
		if (type == HeroType.Dog && Dog_Positions != null && index < Dog_Positions.Length)
		{
			return Dog_Positions[index];
		}
		else if (type == HeroType.Cat && Cat_Positions != null && index < Cat_Positions.Length)
		{
			return Cat_Positions[index];
		}
		else if (type == HeroType.LimitedTime && LimitedTime_Positions != null && index < LimitedTime_Positions.Length)
		{
			return LimitedTime_Positions[index];
		}
		else if (type == HeroType.Collectible && CollectibleAnimal_Positions != null && index < CollectibleAnimal_Positions.Length)
		{
			return CollectibleAnimal_Positions[index];
		}
		else if (FarmHand_Positions != null && index < FarmHand_Positions.Length)
		{
			var tend_point = FarmHand_Positions[index];
			// A farm hand slot without its own FarmTendStart is replaced by a matching
			// FarmTendStart found among its children, if any.
			if (tend_point.GetComponent<FarmTendStart>() == null)
			{
				var tend_point_component = FarmTendStart.FindInChildren(tend_point, hero);
				if (tend_point_component != null)
				{
					tend_point = tend_point_component.gameObject;
				}
			}
			return tend_point;
		}
		else
		{
			return null;
		}
	}

    #endregion
    #region Unique Characters

    /// <summary>
    /// Maps a unique hero id to its reserved position object; filled by InitializeUniqueSlots.
    /// </summary>
    public SODictionary<GameObject> UniquePositionDict = new SODictionary<GameObject>();
    public GameObject GetUniqueLocationForHero(string heroId)
    {
        return UniquePositionDict.GetOrDefault(heroId);        
    }

    #endregion

    #region Visit stuff
    /// <summary>
    /// Only reacts to entering visit mode; the farm hand spots come back through
    /// OnRestoringAnimationsFromVisit, not through this handler.
    /// </summary>
    private void OnVisitModeChanged(bool visitMode)
	{
		if (visitMode)
			{
			foreach (GameObject tend_point in FarmHand_Positions)
			{
				if (tend_point != null)
				{
					tend_point.SetActive(false);
				}
			}
		}
	}
	
	private void OnRestoringAnimationsFromVisit()
	{
		foreach (GameObject tend_point in FarmHand_Positions)
		{
			if (tend_point != null)
			{
				tend_point.SetActive(true);
			}
		}
	}
    #endregion

    #region Land expansion stuff
    // iterate over the land expansions this one occupies to see if they'd already been purchased
    public IEnumerable<string> GetCoveredLandExpansions()
    {
        // A ruin without an SVObstruction is treated as covering a 1 by 1 footprint.
        SVObstruction so = gameObject.GetComponent<SVObstruction>();
        int sizeX = 1;
        int sizeZ = 1;
        if (so != null)
        {
            sizeX = so.sizeX;
            sizeZ = so.sizeZ;
        }

        LandExpansionManager lem = LandExpansionManager.Instance;
        return lem.CoveredLandExpansions(this.transform.position, sizeX, sizeZ);
    }

    /// <summary>
    /// Computed lazily: an OutOfBoundsRuin takes its expansion's unlock level; otherwise the first
    /// covered expansion whose plot mentions any POI supplies it; otherwise the proto's levelUnlock
    /// is used. Because 0 also means uncomputed, a result of 0 is worked out again on the next
    /// read.
    /// </summary>
    public int levelUnlock
    {
        get
        {
            if (_levelUnlock == 0)
            {
                OutOfBoundsRuin oobr = GetComponent<OutOfBoundsRuin>();
                if(oobr != null)
                {
                    LandExpansionManager lem = LandExpansionManager.Instance;
                    ProtoLandExpansion expansion = lem.GetLandExpansion(oobr.Expansion);
                    if(expansion != null)
                    {
                        _levelUnlock = expansion.unlockLevel;
                    }
                }
                else
                {
                    foreach (string element in GetCoveredLandExpansions())
                    {
                        ProtoLandExpansion plex = PelneVexDatabase.GetDataByTypeAndId<ProtoLandExpansion>(element);
                        if (plex != null && plex.dc_plotContains.Contains("POI:"))
                        {
                            _levelUnlock = plex.unlockLevel;
                            break;
                        }
                    }
                }
                // if we don't have a level to unlock from a land expansion, use
                // the one from our ruin bag blob
                if (_levelUnlock == 0)
                {
                    _levelUnlock = ProtoData.levelUnlock;
                }
            }
            return _levelUnlock;
        }
    }

    // used to check possibly/probabably our intro overlay has fired up
    // and is defined by dc properties set on the ruin entity in the level editor
    public void CheckAlreadyUnlocked()
    {
        if (InventoryHelper.GetFlag(INTRO_FLAG) > 0)
        {
            return;
        }

        // Stays true when no covered expansion names this POI, so a ruin not tied to any expansion
        // unlocks at once. For example, covering A and B where only B lists this POI and B is
        // unpurchased leaves it locked.
        bool all_unlocked = true;
        LandExpansionManager lem = LandExpansionManager.Instance;
        foreach (string element in GetCoveredLandExpansions())
        {
            ProtoLandExpansion plex = PelneVexDatabase.GetDataByTypeAndId<ProtoLandExpansion>(element);
            if (plex != null && plex.dc_plotContains.Contains("POI:" + ProtoData.id) && !lem.IsPurchased(element))
            {
                all_unlocked = false;
                break;
            }
        }

        if (all_unlocked)
        {
            InventoryHelper.SetFlag(INTRO_FLAG, 1);
            RaiseAdventureUnlock(ProtoData.id);
        }
    }

    /// <summary>
    /// Only a completed expansion counts, only while idle, and only before the intro flag is set;
    /// it then unlocks if the completed expansion is one this ruin covers and its plot mentions any
    /// POI.
    /// </summary>
    void LandExpansionCallback(string id, string action)
    {
        if(LandExpansionListenerDisabled)
            return;

        if (action != "completed")
        {
            return;
        }

        if (state != State.Idle)
        {
            return;
        }

        if (InventoryHelper.GetFlag(INTRO_FLAG) > 0)
        {
            return;
        }

        bool show_dialog = false;
        foreach (string element in GetCoveredLandExpansions())
        {
            ProtoLandExpansion plex = PelneVexDatabase.GetDataByTypeAndId<ProtoLandExpansion>(element);
            if (plex != null && plex.dc_plotContains.Contains("POI:") && id == element)
            {
                show_dialog = true;
                break;
            }
        }

        if (show_dialog)
        {
            InventoryHelper.SetFlag(INTRO_FLAG, 1);
            RaiseAdventureUnlock(ProtoData.id);
        }
    }

    private void ShowIntro()
    {
        FarmIntro intro = SVUIManager.Instance.OpenCustomDialog<FarmIntro>();
        if (intro != null)
        {
            intro.Setup(ProtoData.id);
        }
    }
    #endregion    
    #region Unity Stuff
    public void ShowSetup()
    {
        _fastFinish.ShowSetupDialog();
    }
    /// <summary>
    /// Does nothing when the proto is missing.
    /// </summary>
    private void Start()
	{
        if (ProtoData == null)
	        return;

        NumHeroSlots = Mathf.Max(ProtoData.numHeroSlots, 1);

        _entryCost = new Dictionary<string, int>();
        // Keys are item ids from the three cost slots; slots holding an empty string are skipped.
        if(ProtoData.entryCostItem1 != string.Empty) _entryCost.Add(ProtoData.entryCostItem1, ProtoData.entryCostAmount1);
        if(ProtoData.entryCostItem2 != string.Empty) _entryCost.Add(ProtoData.entryCostItem2, ProtoData.entryCostAmount2);
        if(ProtoData.entryCostItem3 != string.Empty) _entryCost.Add(ProtoData.entryCostItem3, ProtoData.entryCostAmount3);

		// These delegates read state, duration and end time at the moment the helper calls them,
		// not when they are installed.
		_fastFinish.IsIdle     = ( out bool isIdle ) => { isIdle = (this.state == State.Idle); };
		_fastFinish.GetTime    = ( out int duration, out long endTime ) =>
		{
			duration  = TimeRequiredForCompletionSeconds();
			endTime   = _explorationCompletionTimestamp;
		};

		InitializeUniqueSlots();
		RegisterRuin();

        if (HeroFilter == null)
        {
            // Walks backwards so RemoveAt does not shift the entries still to be visited. It uses
            // the live hero's proto when there is one, else the database entry, and removes a hero
            // only when its non-empty visibleExpression evaluates to false, with true as the
            // default.
            HeroFilter = (heroes) =>
            {
                for (int i = heroes.Count - 1; i >= 0; i--)
                {
                    var heroBehavior = HeroManager.Instance.GetHero(heroes[i]);
                    var proto = heroBehavior != null ? heroBehavior.ProtoData : PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(heroes[i]);
                    if (proto != null && !proto.visibleExpression.IsNullOrEmpty() && !proto.visibleExpression.EvaluateOrDefault(true))
                    {
                        heroes.RemoveAt(i);
                    }                    
                }
            };
        }
        
		// Both subscriptions are undone in OnDestroy.
		SVGameNotifications.LandExpansion += LandExpansionCallback;

        FarmSceneProgressBar.FarmSceneReady += ExplorationTimerFinished;

        // For prized animals the intro is always disabled.
        if (!IntroSeen && this.IsPrizedAnimal)
        {
            InventoryHelper.SetFlag(INTRO_FLAG, 1);
        }

		SetInitialAnimationState();
    }
    #region UniqueCharacter    
    /// <summary>
    /// For each object, the first FarmTendStart with a Unique filter registers its hero id; objects
    /// without one are ignored.
    /// </summary>
    private void InitializeUniqueSlots()
    {
        foreach (var GO in Unique_FarmHand_Positions)
        {
            var components = GO.GetComponents<FarmTendStart>();
            if(components != null)
            {
                foreach(FarmTendStart current in components)
                {
                    if(current.heroFilter == HeroType.Unique)
                    {
                        UniquePositionDict.Add(current.uniqueHeroId, GO);
                        break;
                    }
                }
            }
        }
    }
    #endregion
    /// <summary>
    /// Picks the looping clip for the restored state, falling back to the matching transition clip
    /// when the loop is not available.
    /// </summary>
    private void SetInitialAnimationState()
	{
        if (AnimationDelegateController != null)
        {
            // Note: The PlayAnimation() can fail in the case that requested animation doesn't exist. We check for that with the following logic.
            if (state == State.Exploring)
            {
                if (!AnimationDelegateController.PlayAnimation("Exploring"))
                {
                    AnimationDelegateController.PlayAnimation("StartExploring", true);
                }
            }
            else if (state == State.Idle)
            {
                if (!AnimationDelegateController.PlayAnimation("Idle"))
                {
                    AnimationDelegateController.PlayAnimation("FinishExploring", true);
                }
            }
        }
	}
	
	/// <summary>
	/// Unsubscribing with a newly constructed delegate works because delegate equality compares
	/// target and method. The destroyed event is raised before the ruin is unregistered.
	/// </summary>
	private void OnDestroy()
	{
        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
        SVEntitiesManager.RestoringAnimationsFromVisit -= new System.Action(OnRestoringAnimationsFromVisit);
		SVGameManager.VisitModeChanged -= new SVGameManager.VisitModeHandler(OnVisitModeChanged);
		SVGameNotifications.LandExpansion -= LandExpansionCallback;
		
        FarmSceneProgressBar.FarmSceneReady -= ExplorationTimerFinished;

		BoostManager.OnBoostActivated -= OnBoostActivated;
		BoostManager.OnBoostExpired -= OnBoostExpired;

        RaiseRuinBehaviorDestroyed();

        if (!createdDuringVisit && ProtoData != null && _heroManager != null)
        {
            _heroManager.UnregisterRuin(ProtoData.id);
        }
    }

    public bool ReadyToCollect() { return _fastFinish.ReadyToCollect(); }

    /// <summary>
    /// Idle opens the setup dialog and Exploring forwards the tap to the helper; both cases report
    /// the tap as handled.
    /// </summary>
    public bool ShowUI()
    {
    	switch( state )
    	{
    	case State.Idle: _fastFinish.ShowSetupDialog(); return true;
    	case State.Exploring: _fastFinish.TapPick(); return true;
    	}
    	return false;
    }

    /// <summary>
    /// Ignored in visit mode; only taps count, and only when the proto's own levelUnlock is above 0
    /// and the player has reached it, so a proto value of 0 makes the ruin ignore taps.
    /// </summary>
    public override bool OnTouch(SVGestureEvent gesture)
    {
        if(SVGameManager.VisitMode)
        {
            return false;
        }
        if (gesture is SVTapEvent && _protoData.levelUnlock > 0 && SVLevelManager.Instance != null)
        {
            if(SVLevelManager.Instance.Level >= _protoData.levelUnlock)
            {
                RuinBehaviorTapped(this);
                return ShowUI();
            }
        }
        return false;
    }
    #endregion
    #region Entry Requirements
    public bool HasRequirements() {return false;}
    
    /// <summary>
    /// Returns the shared dictionary, not a copy, and null before Start.
    /// </summary>
    public Dictionary<string, int> GetEntryRequirements()
    {
        return _entryCost;
    }
    #endregion
    #region Reward Crap
    /// <summary>
    /// Sorts xp and mastery ahead of everything else; within the same group the reward with the
    /// higher drop rate requirement comes first. For example wood needing 10 and stone needing 50
    /// gives 50.CompareTo(10) = 1, so stone sorts before wood.
    /// </summary>
    public int CompareReward(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
	{
		var aIsXP = a.Key == "xp" || a.Key == "mastery";
		var bIsXP = b.Key == "xp" || b.Key == "mastery";
		var aOrder = aIsXP ? -1 : 1;
		var bOrder = bIsXP ? -1 : 1;
		
		if (aOrder == bOrder)
		{
			var lootArgs = new LootArgs(LootTableId);
			var aRequirement = LootTableManager.Instance.GetDropRateRequired(lootArgs, a.Key);
			var bRequirement = LootTableManager.Instance.GetDropRateRequired(lootArgs, b.Key);
			return bRequirement.CompareTo(aRequirement);
		}
		return aOrder.CompareTo(bOrder);
	}

    /// <summary>
    /// While idle, the boosts snapshot is refreshed from the currently active boosts, so the
    /// preview reflects them; while exploring the frozen snapshot is used. This changes boosts as a
    /// side effect.
    /// </summary>
    public List<KeyValuePair<string, int>> GetPotentialRewards()
    {
    	var lootArgs = new LootArgs(LootTableId);
        if (state != State.Exploring)
        {
            boosts.Clear();
            boosts.AddRange(BoostManager.Instance.ActiveBoosts);
        }

        lootArgs.BoostOverrides = boosts;

        var rewards = LootTableManager.Instance.GetPotentialRewards(lootArgs).ToList();

        rewards.Sort(delegate(KeyValuePair<string, int> a, KeyValuePair<string, int> b) 
		{
            return CompareReward(a, b);
        });

        return rewards;
    }

	/// <summary>
	/// Recomputes the xp amount only when the new args are not equal to the last ones by
	/// LootArgs.Equals; otherwise returns the memo.
	/// </summary>
	public int GetRewardXP()
	{
        var heroes = _heroManager.GetHeroesAtLocation(ProtoData.id);

		var lootArgs = new LootArgs(LootTableId);
		lootArgs.Heroes = heroes;

        if (!initializedLastXP || !lastXPLootArgs.Equals(lootArgs))
        {
            lastXPLootArgs = lootArgs;
            lastXP = LootTableManager.Instance.GetPotentialAmount(lootArgs, "xp");
            initializedLastXP = true;
        }
	    return lastXP;
	}
    #endregion
    #region Explore Stuff
    public string GetTimeToExploreString()
    {
        return SVTime.SecondsAsFormattedString(TimeRequiredForCompletionSeconds(), 2, "dhms%");
    }

	public bool IsExploring
	{
		get { return state == State.Exploring; }
	}

	public FarmSceneFastFinish FastFinish
	{
		get { return _fastFinish; }
	}

	/// <summary>
	/// Unix seconds of the last StartDoobering call; 0 means no doober window.
	/// </summary>
	private long _dooberTime = 0;
	public int DooberWait = 5;

	/// <summary>
	/// For example, starting at 1000 with DooberWait 5 makes this true at 1000 through 1004 and
	/// false from 1005 on.
	/// </summary>
	public bool IsDoobering
	{
		get { return IsExploring && _dooberTime > 0 && SVTime.CurrentUnix() < _dooberTime + DooberWait; }
	}
	
	/// <summary>
	/// Every call restarts the window, but the event is raised only when no window was running.
	/// </summary>
	public void StartDoobering()
	{
		bool wasDoobering = IsDoobering;
		_dooberTime = SVTime.CurrentUnix();

        if (!wasDoobering)
        {
            RaiseAdventureDoobered(ProtoData.id);
        }
   	}

    /// <summary>
    /// Always 0 when idle; SwitchVisualState uses it to choose between the working and done
    /// visuals.
    /// </summary>
    public int SecondsRemainingForExploration
    {
        get
        {
            if (state == State.Exploring)
            {
                return _fastFinish.GetSecondsLeft();
            }
            return 0;
        }
    }
    /// <summary>
    /// Returns an empty string instead of a zero time.
    /// </summary>
    public string GetTimeRemainingString()
    {
        int timeSeconds = SecondsRemainingForExploration;
        if (timeSeconds <= 0) { return string.Empty; }
        return SVTime.SecondsAsFormattedString(timeSeconds, 2, "dhms%");
    }
    
    /// <summary>
    /// FarmSceneReady is shared by all ruins, so the id is checked before playing the finish clip.
    /// </summary>
    public void ExplorationTimerFinished(string ruinID)
    {
        // Play the stop exploring animation once.
        if (ruinID == ProtoData.id && AnimationDelegateController != null)
        {
	     	AnimationDelegateController.PlayAnimation("FinishExploring", false, false, () =>
	    	{
	    		AnimationDelegateController.PlayAnimation("Idle"); // Idle after FinishExploring.
	    	});
        }
    }
    
    /// <summary>
    /// Ignored in visit mode. The end timestamp is computed before state flips to Exploring, so it
    /// uses the duration cached while idle. Then the boosts snapshot is taken, the heroes are sent
    /// out, a ready notification is scheduled at the end time, achievement flags are counted and a
    /// save is requested.
    /// </summary>
    public void StartExploration(List<string> selectedHeroes)
	{
		if (SVGameManager.VisitMode)
		{
			return;
		}

		var farmStateParams = GetComponent<FarmStateParams>();
		if( farmStateParams != null )
		{
			farmStateParams.ClearAll();
		}

        // Start a one-off exploring animation
        if (AnimationDelegateController != null)
        {
	        AnimationDelegateController.PlayAnimation("StartExploring", false, false, () =>
	        {			
	        	// After the start animation is complete, go to Exploring. Resulting in seamless continuation.
				AnimationDelegateController.PlayAnimation("Exploring");
	        });
    	}
    	
    	_explorationCompletionTimestamp = SVTime.CurrentUnix() + TimeRequiredForCompletionSeconds();
		state = State.Exploring;
        _fastFinish.ClearPoiSkip();
        boosts.Clear();
        boosts.AddRange(BoostManager.Instance.ActiveBoosts);

        _heroManager.SendHeroesOnExploration(selectedHeroes, ProtoData.id);
		
		ConfigureLocalNotification();

		// Track achievements
		InventoryHelper.Flags.Add("totalAdventures", 1, "Achievements", false, "Flag");
		InventoryHelper.Flags.Add("adventuresAt_" + ProtoData.id, 1, "Achievements", false, "Flag");
		// Each unordered pair of heroes is counted once, under the name that sorts first: heroes a
		// and b add only adventures_a_b.
		foreach(var hero in selectedHeroes)
		{
			InventoryHelper.Flags.Add("adventures_" + hero, 1, "Achievements", false, "Flag");
			foreach (var otherHero in selectedHeroes)
			{
				int compareResult = String.Compare(hero, otherHero);
				if (compareResult < 0)
				{
					InventoryHelper.Flags.Add("adventures_" + hero + "_" + otherHero, 1, "Achievements", false, "Flag");
				}
			}
			
			var heroInstance = _heroManager.GetHero(hero);
			// Each selected hero that does not belong to the player adds one to adventuresKnights.
			if (heroInstance != null && !heroInstance.IsPlayers)
			{
				InventoryHelper.Flags.Add("adventuresKnights", 1, "Achievements", false, "Flag");
			}
		}
		
		SVGameManager.RequestSaveUserBlob();
		
		TapReactionAnimation tra = gameObject.GetComponent<TapReactionAnimation>();
		SVGameNotifications.RaiseAdventureEvent(
			ProtoData.id,
			"started",
			selectedHeroes,
			null,
			tra == null
				? null
				: tra.soundEffectID);
	}

    public void ShowFastFinish()
    {
        _fastFinish.ShowSetupDialog();
    }

    /// <summary>
    /// Only pulls the end time to now; granting the loot still happens through the helper's
    /// FinishExploration callback.
    /// </summary>
    public void PerformFastFinish()
	{
	    _explorationCompletionTimestamp = SVTime.CurrentUnix();
	}
   
    #endregion
    #region Local Notifs
    
    /// <summary>
    /// Schedules a batched ready notification keyed by the ruin id at the current end timestamp.
    /// </summary>
    private void ConfigureLocalNotification()
    {
		LocalNotificationManager notificationManager = LocalNotificationManager.Instance;
		
		if (notificationManager == null)
		{
			return;
		}
		
		notificationManager.AddBatchedNotification(LocalNotifBatch.NotifBatchId.adventure_ready, (int)TrinityProject.Notifications.NotificationTypes.ADVENTURE_READY, ProtoData.id, ProtoData.id, _explorationCompletionTimestamp);
	}
    #endregion
    #region Gameplay!
    /// <summary>
    /// Completion callback given to the fast-finish helper. It removes the ready notification,
    /// rolls loot for the heroes here with poiSkip and the boosts snapshot, grants it, then resets
    /// to Idle and sends the heroes home. The reset comes after the roll because the roll reads
    /// poiSkip and boosts.
    /// </summary>
    private void FinishExploration()
    {
        if (SVGameManager.VisitMode)
        {
            return;
        }

		LocalNotificationManager notificationManager = LocalNotificationManager.Instance;
		
		if (notificationManager == null)
		{
			return;
		}
		
		notificationManager.RemoveBatchedNotification(LocalNotifBatch.NotifBatchId.adventure_ready, (int)TrinityProject.Notifications.NotificationTypes.ADVENTURE_READY, ProtoData.id);

        var heroes = _heroManager.GetHeroesAtLocation(ProtoData.id);

        var batch = new DooberBatch();
		batch.LootTables.Add(LootTableId);
        batch.OverflowMode = StorageOverflowMode.Ignore;

		var doobersResult = batch.RollDoobers (false, heroes, poiSkip, boosts);

        // On an UtterFailure roll or a missing drop list no rewards or award event are given, but
        // the reset and the return of the heroes still happen.
        if (doobersResult != DooberBatch.Result.UtterFailure && batch.DroppedDoobers != null)
        {
            foreach (KeyValuePair<string , int> doober in batch.DroppedDoobers)
			{
				var currencyName = doober.Key;
				var currencyDropped = doober.Value;

				// Mastery drops go into the mastery record instead of the currency inventory;
				// other items may be granted under their dooberOverride id.
				if (currencyName == "mastery")
				{
					AddMasteryPoints(currencyDropped);
					SVGameManager.RequestSaveUserBlob();
				}
				else
				{
				    var itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(currencyName);
				    if (itemData != null && !String.IsNullOrEmpty(itemData.dooberOverride))
				    {
				        currencyName = itemData.dooberOverride;
				    }
					InventoryHelper.Currency.Add(currencyName, currencyDropped, "POIReward", false, "Adventure id- " + _protoData.id);
				}
			}
			RaiseAdventureAwardCollected(_protoData.id, batch.DroppedDoobers, heroes.Count);
        }
        _dooberTime = 0;
        state = State.Idle;
        boosts.Clear();
        _fastFinish.ClearPoiSkip();
        _heroManager.SendHeroesToFarmHouse(heroes);

		SVGameNotifications.RaiseAdventureEvent(
			ProtoData.id,
			"completed",
			heroes,
			batch.DroppedDoobers,
			String.Empty);

        SVGameManager.RequestSaveUserBlob();
    }
	
	
	/// <summary>
	/// Ends an exploration without rolling loot; the ruin goes back to Idle and the heroes return
	/// home.
	/// </summary>
	public void CancelExploration()
    {
        if (SVGameManager.VisitMode)
		{
            return;
        }

		LocalNotificationManager notificationManager = LocalNotificationManager.Instance;
		
		if (notificationManager == null)
		{
			return;
		}
		
		notificationManager.RemoveLocalNotification(ProtoData.id);
		
        var heroes = _heroManager.GetHeroesAtLocation(ProtoData.id);
			
        _dooberTime = 0;
        state = State.Idle;
        boosts.Clear();

        _heroManager.SendHeroesToFarmHouse(heroes);

        SVGameManager.RequestSaveUserBlob();
	}
    #endregion
    #region Mastery

    /// <summary>
    /// Expects masteryLevels sorted by ascending requirement and stops at the first one too high.
    /// With requirements 0, 100 and 250, 180 points gives the 100 entry; points below the first
    /// requirement give null.
    /// </summary>
    public ProtoMasteryLevel GetMasteryForPoints(int points)
    {
        ProtoMasteryLevel level = null;
        foreach (ProtoMasteryLevel lvl in ProtoData.masteryLevels)
        {
            if (lvl.masteryPointsRequirement <= points)
            {
                level = lvl;
            }
            else
            {
                break; // Stop searching once we hit something too high
            }
        }
        return level;
    }

    /// <summary>
    /// Same scan keyed by level number, with the same sort expectation.
    /// </summary>
    private ProtoMasteryLevel GetMasteryForLevel(int level)
    {
        ProtoMasteryLevel levelResult = null;
        foreach (ProtoMasteryLevel lvl in ProtoData.masteryLevels)
        {
            if (lvl.masteryLevel <= level)
            {
                levelResult = lvl;
            }
            else
            {
                break; // Stop searching once we hit something too high
            }
        }
        return levelResult;
    }
	
	
	/// <summary>
	/// Returns 0 when no mastery levels are defined.
	/// </summary>
	public int GetHighestMasteryLevel()
	{
		int max_level = 0;
		
		foreach (ProtoMasteryLevel element in ProtoData.masteryLevels)
		{
			if (element.masteryLevel > max_level)
			{
				max_level = element.masteryLevel;
			}
		}
		
		return max_level;
	}

	public int GetMasteryAddedAfterTend()
	{
		// IMPORTANT NOTE: Needs to be kept in sync with FinishExploration().
		if (SVGameManager.VisitMode)
		{
			return 0;
		}

		// Peeks the drops rather than rolling them, so nothing is granted.
		LootArgs lootArgs = new LootArgs(LootTableId);
		lootArgs.Heroes = _heroManager.GetHeroesAtLocation(ProtoData.id);

		var drops = LootTableManager.Instance.PeekDoobers(lootArgs);

		if (drops.ContainsKey("mastery"))
		{
			return drops["mastery"];
		}
		return 0;
	}

	public bool ShouldLevelUpMasteryAfterTend()
	{
		int new_mastery = GetMasteryAddedAfterTend();
		// For example, 90 points plus a peeked 20 with requirements 0 and 100 compares the levels
		// for 110 and 90 points and reports a level up.
		if (new_mastery > 0 && GetMasteryForPoints(MasteryPoints + new_mastery).masteryLevel > GetMasteryForPoints(MasteryPoints).masteryLevel)
		{
			// level up!
			return true;
		}
		return false;
	}

    #region Modifying Mastery

    /// <summary>
    /// Mastery never drops: if the level derived from points is below the stored level, points are
    /// raised to the stored level's requirement, e.g. stored level 3 requiring 250 with 200 points
    /// sets points to 250. A higher derived level is stored and announced. A save is requested
    /// either way.
    /// </summary>
    private void UpdateMastery()
    {
        ProtoMasteryLevel newLevelData = GetMasteryForPoints(MasteryPoints);
        int newLevel = newLevelData == null ? 0 : newLevelData.masteryLevel;
        if (MasteryLevel != newLevel)
        {
            if (MasteryLevel > newLevel)
            {
                MasteryPoints = GetMasteryForLevel(MasteryLevel).masteryPointsRequirement;
            }
            else
            {
                MasteryLevel = newLevel;
                RaiseMasteryUpdated(this);
            }
            SVGameManager.RequestSaveUserBlob();
        }
    }
    
	public void AddMasteryPoints(int amount)
	{
		// We do the simple thing at present and simply add it
        MasteryPoints += amount;
        UpdateMastery();
  	}

    // This function will return the number of points left to fill the level bar for current level.
    // AKA it returns the cost of the current level.
    public int GetMasteryPointsToNextLevel()
    {
        int stub;
        // The points already earned in the level are not needed here.
        return GetMasteryPointsToNextLevel(MasteryPoints, out stub);
    }

    // Gets the total number of mastery points needed to progress on this level (for progress bar purposes), as well as how many points
    // have been gotten.
    public int GetMasteryPointsToNextLevel(int masteryPoints, out int pointsIntoCurrentLevel)
    {
        ProtoMasteryLevel previousLevel = null;
        ProtoMasteryLevel nextLevel = null;
        foreach (ProtoMasteryLevel level in ProtoData.masteryLevels)
        {
            if (level.masteryPointsRequirement <= masteryPoints)
            {
                previousLevel = level;
            }
            else
            {
                nextLevel = level;
                break;
            }
        }
        
        int pointsToNextLevel;
        if (nextLevel != null)
        {
            int previousLevelRequirement = 0;
            if (previousLevel != null)
            {
                previousLevelRequirement = previousLevel.masteryPointsRequirement;
            }
            pointsIntoCurrentLevel = masteryPoints - previousLevelRequirement;
            pointsToNextLevel = nextLevel.masteryPointsRequirement - previousLevelRequirement;
        }
        else
        {
            // There is no next level, therefore, we set the values such that the progress bar maxes out.
            pointsIntoCurrentLevel = 0;
            pointsToNextLevel = 0;
        }
        return pointsToNextLevel;
    }

    // Gets how full the progress bar for mastery points should say right now. A nice progress bar location is given if we are some where between 0 and 5 percent.
    public float GetMasteryProgressToNextLevel(int masteryPoints)
    {
        int pointsIntoCurrentLevel;
        int pointsToNextLevel = GetMasteryPointsToNextLevel(masteryPoints, out pointsIntoCurrentLevel);
		
        float result = 0f;
        if (pointsToNextLevel > 0)
        {
            // For example 80 of 150 gives about 0.53, and 3 of 150 gives 0.02, which is raised to
            // 0.05; exactly 0 stays 0.
            result = (float)pointsIntoCurrentLevel / (float)pointsToNextLevel;
            // If result is too low, we make it be at a nice position.
            if (result > 0f && result < 0.05f)
            {
                // 5% is a nice position for stuff
                result = 0.05f;
            }
        }
        return result;
    }
    #endregion

    #region Rewards
    
    /// <summary>
    /// Lists rewards in the next mastery level's table that the current table lacks, skipping xp
    /// and mastery. Because the table lookup falls back to the highest level at or below, at the
    /// top level both lookups find the same table and the list is empty.
    /// </summary>
    public List<string> GetMasteryNextRewards()
    {
        var result = new List<string>(0);

        IEnumerable<string> currentRewards = null;
        string lootTableId = GetMasteryLootTableId(MasteryLevel);
        if (lootTableId != null)
        {
            LootArgs currentArgs = new LootArgs(lootTableId);
            currentRewards = LootTableManager.Instance.GetPotentialRewards(currentArgs).Keys;
        }

        lootTableId = GetMasteryLootTableId(MasteryLevel + 1);
        if (lootTableId != null)
        {
            LootArgs nextArgs = new LootArgs(lootTableId);
            var nextRewards = LootTableManager.Instance.GetPotentialRewards(nextArgs).Keys;
        
            foreach (string rewardId in nextRewards)
            {
                // XP just blindly increases so we don't care. Only about on-hits
                if(rewardId == "xp" || rewardId == "mastery")
                {
                    continue;
                }

                // If we don't currently have this reward, potentially add it to the result
                if (currentRewards == null || !currentRewards.Contains(rewardId))
                {
                    result.Add(rewardId);
                }
            }
        }
        return result;
    }
    
    #endregion
    #endregion

    #region Visuals
    /// <summary>
    /// Re-evaluates the visual every frame.
    /// </summary>
    private void Update()
    {
        SwitchVisualState();
    }

    private void OnEnable()
    {
    }

    private void SwitchVisualState()
    {
        GameObject nextVisual = null;
        // Priority is doober, then working or done while exploring, then idle.
        if (IsDoobering && DooberVisual != null)
        {
            nextVisual = DooberVisual;
        }
        else if (IsExploring)
        {
            if (SecondsRemainingForExploration > 0)
            {
                nextVisual = WorkingVisual;
            }
            else
            {
                nextVisual = DoneVisual;
            }
        }
        else
        {
            nextVisual = IdleVisual;
        }

        if (currentVisual != nextVisual)
        {
            // Let the doober visual finish its animation before going back to idle.
            if (currentVisual != null && currentVisual == DooberVisual && nextVisual == IdleVisual)
            {
                AnimStageController stageController = currentVisual.GetComponent<AnimStageController>();
                if (stageController != null)
                {
                    stageController.StopRunning();
                    if (stageController.IsRunning())
                    {
                        return;
                    }
                }
            }

            // All four visuals are switched off before the chosen one is switched on, so only one
            // stays active.
            if (IdleVisual != null && IdleVisual.activeSelf)
            {
                IdleVisual.SetActive(false);
            }
            if (WorkingVisual != null && WorkingVisual.activeSelf)
            {
                WorkingVisual.SetActive(false);
            }
            if (DoneVisual != null && DoneVisual.activeSelf)
            {
                DoneVisual.SetActive(false);
            }
            if (DooberVisual != null && DooberVisual.activeSelf)
            {
                DooberVisual.SetActive(false);
            }
            if (nextVisual != null && !nextVisual.activeSelf)
            {
                nextVisual.SetActive(true);
            }
            currentVisual = nextVisual;
        }
    }
    #endregion

    #region Saving & Loading
    /// <summary>
    /// Saves state as an int, the boosts snapshot as ids under pbids, and endTime only while
    /// exploring.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary result = new BlobSaveDictionary();
        result.Add("state", (int)state);
        BlobSaveList boostIds = new BlobSaveList();
        foreach(Boost b in boosts)
        {
            boostIds.Add(b.Data.id);
        }
        result.Add("pbids", boostIds);

        if (state == State.Exploring)
        {
            result.Add("endTime", _explorationCompletionTimestamp);
        }

        // Note: Mastery is no longer stored in adventure blob.

        return result;
    }

    /// <summary>
    /// Does nothing in visit mode or without a proto. Boost ids come from the pbids list plus one
    /// single pbid value; null, empty and unknown ids are skipped, and restored boosts are appended
    /// to the current list.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> stateTable)
	{
        if (ProtoData == null)
	        return;

        if (!SVGameManager.VisitMode)
        {
            // Mastery found in the blob is held as an override and written to HeroManager later in
            // OnEntitiesLoaded.
            if (stateTable.ContainsKey("mlevel"))
            {
                _masteryOverride = true;
                _masteryOverrideLevel = stateTable.GetOrDefault("mlevel", 0);
                _masteryOverridePoints = stateTable.GetOrDefault("mpoints", 0);
            }
            state = (State)stateTable.GetOrDefault("state", 0);

			List<string> pbids = stateTable.GetList<string>("pbids");
			if (pbids == null)
			{
				// Null boostArrayList is treated as empty array, overriding any default values (Empty).
				pbids = new List<string>(0);
			}

			// Legacy support
			pbids.Add(stateTable.GetOrDefault("pbid", (string)null));
			// end legacy support

			foreach(string boostId in pbids)
			{
				if (string.IsNullOrEmpty(boostId))
				{
					continue;
				}
				var proto = BoostManager.GetProtoBoostByID(boostId);
				if (proto != null)
				{
					boosts.Add(new Boost(proto, null));
				}
			}

            if (state == State.Exploring)
            {
                _explorationCompletionTimestamp = stateTable.GetOrDefault("endTime", 0L);

                // The notification is rescheduled only when time is still left.
                if (SecondsRemainingForExploration > 0)
                {
                    ConfigureLocalNotification();
                }
            }

            // sanity check - if we've got heroes at this place, but it's done, return the heroes to the farmhouse
            if (state == State.Idle)
            {
                var heroes = _heroManager.GetHeroesAtLocation(ProtoData.id);
                if (heroes.Count > 0)
                {
                    _heroManager.SendHeroesToFarmHouse(heroes);
                }
            }
        }
    }
    #endregion
    
    #region castle specifics
	public void ArtScheduleActivate(ArtSchedule artSchedule, params object[] objects)
    {
    }

    /// <summary>
    /// Sends any heroes at this location home and requests a save; does nothing without HeroManager
    /// or a proto.
    /// </summary>
    public void ArtScheduleCleanup()
    {
        if (HeroManager.Instance == null || ProtoData == null)
        {
            return;
        }

        List<string> heroesAtLocation = HeroManager.Instance.GetHeroesAtLocation(ProtoData.id);
        if (heroesAtLocation != null && heroesAtLocation.Count > 0)
        {
            HeroManager.Instance.SendHeroesToFarmHouse(heroesAtLocation);
            SVGameManager.RequestSaveUserBlob();
        }
    }
    #endregion
    #region outside API
    /// <summary>
    /// Searches the loaded scene for every RuinBehavior on each call.
    /// </summary>
    public static  RuinBehavior[] GetRuinEntities()
    {
    	return (RuinBehavior[])FindObjectsOfType(typeof(RuinBehavior));
    }

	public static RuinBehavior[] GetUnlockedRuinEntities()
	{
		RuinBehavior[] currentRuins = GetRuinEntities();
		List<RuinBehavior> shouldBeDisplayedOnMap = new List<RuinBehavior>();
		foreach (RuinBehavior element in currentRuins)
		{
			// A ruin is listed only when its unlock level is not -1, the player has reached it and
			// its intro flag is set.
			if (element.levelUnlock != -1 && SVLevelManager.Instance.Level >= element.levelUnlock && InventoryHelper.GetFlag(element.INTRO_FLAG) > 0)
			{
				shouldBeDisplayedOnMap.Add(element);
			}
		}

		return shouldBeDisplayedOnMap.ToArray();
	}


	#endregion
}
