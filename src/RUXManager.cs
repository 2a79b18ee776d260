using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Linq;

/// <summary>
/// Singleton that sorts the player into a RUX state once per game load, runs the daily drip rewards
/// and RUX quest counters, and seeds the gameboard. Its counters and timestamps persist through the
/// user blob.
/// </summary>
public class RUXManager : MonoBehaviour, IUserBlobCallbacks2
{    
    public enum RUXState
    {
        /// <summary>
        /// Each entry state has its own timestamp field; a nonzero timestamp is what keeps the user
        /// in that state across sessions.
        /// </summary>
        Lapsed = 0,                 // will be assigned if we have no RUX state and the user has exceeded the experimental lapsed timing
        LikelyToLapse = 1,          // Assigned if the user matches the likely to lapse expression
        NotLapsedButEligible = 2,   // Assigned if the user is not lapsed but matches the eligibility expression
        NotLapsed = 3               // Default state
    }
        
    // Single-ton instance for global access to the manager
    private static RUXManager _instance;

    /// <summary>
    /// RUX State for this user
    /// </summary>
    private RUXState _ruxState = RUXState.NotLapsed; // Default rux state to "NotLapsed"
    
    private const string RUX_ONOFF_EXPERIMENT_NAME = "tt_rux_onoff";

    private const int SECONDS_IN_DAY = 24 * 60 * 60;
    
    private const string RUX_LTL_EXPERIMENT_NAME = "tt_rux_ltl";

    #region Blob Save Keys

    /// <summary>
    /// Unix seconds when the user entered each state; 0 means not in that state. At most one is set
    /// after UpdateRUXState.
    /// </summary>
    private long _ltlTimestamp = 0;
    private long _lapTimestamp = 0;
    private long _notTimestamp = 0;
    /// <summary>
    /// One entry per collected reward, oldest first. The last entry drives the 24 hour cooldown,
    /// and the count is the next reward's zero-based day index.
    /// </summary>
    private List<long> _logInTimeStamps = new List<long>(0); // The timestamp of the login for each day
    private int _numRUXQuestsCompleted = 0;
    private int _numTimesStartedDailyDripComponent = 0;
    private int _numTimesCompletedDailyDripComponent = 0;
    private int _numTimesStartedQuestComponent = 0;
    private int _numTimesCompletedQuestComponent = 0;

    #endregion
            
    private const string RUX_QUEST_FTUE_NAME = "FTUE_RUX";
    private const string RUX_DRIP_FTUE_NAME = "FTUE_RUX_2";

    public static event System.Action RUXInitialized;

    private bool _initialized = false; // If rux states got initialized
    private bool _newRUXFlow = false; // New flag triggered if just entered into any of the states of 0/1/2
    private bool _shouldUseRUXOrderSchema = false;

    private const int CROP_PRIORITIZE_THRESHOLD = 3;

    // Track RUX quests
    private const string RUX_PREFIX = "DQST_RUX";
    private const string RUX_QUEST_EVENTID = "rux_quest_ftue_event";

    #region Public Static Properties

    /// <summary>
    /// Singleton RUXManager instance
    /// </summary>
    public static RUXManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Returns if manager has been initialized
    /// </summary>
    public static bool IsInitialized
    {
        get
        {
            return Instance != null && Instance._initialized;
        }
    }

    public static bool IsInRUXFlow
    {
        get
        {
            return IsInitialized && Instance.CurrentRUXState != RUXManager.RUXState.NotLapsed;
        }
    }

    /// <summary>
    /// Returns true if RUX_ONOFF_EXPERIMENT is on and value greater or equal to 1
    /// </summary>
    public static bool IsFeatureExperimentOn
    {
        get
        {
            return EosManager.Instance != null && EosManager.Instance.GetExperimentVariantAsInt(RUX_ONOFF_EXPERIMENT_NAME) >= 1;
        }
    }
    #endregion

    #region Public Properties

    private static int RUXNumDailyDripDays
    {
        get
        {
            return (int)PelneVexDatabase.GetSetting("RUXDailyDripTotalDays");
        }
    }

    private static int RUXNumQuestUntilReactivate
    {
        get
        {
            return (int)PelneVexDatabase.GetSetting("RUXNumQuestUntilReactivate");
        }
    }

    public static bool RUXIsQuestComponentEnabled
    {
        get
        {
            return (int)PelneVexDatabase.GetSetting("RUXQuestComponentEnabled") > 0;
        }
    }

    private static int RUXNumMaxCanStartQuestExperience
    {
        get
        {
            return (int)PelneVexDatabase.GetSetting("RUXNumMaxCanStartQuestExperience");
        }
    }

    public static bool RUXIsDailyDripComponentEnabled
    {
        get
        {
            return (int)PelneVexDatabase.GetSetting("RUXDailyDripComponentEnabled") > 0;
        }
    }

    private static int RUXNumMaxCanStartDailyDripExperience
    {
        get
        {
            return (int)PelneVexDatabase.GetSetting("RUXNumMaxCanStartDailyDripExperience");
        }
    }

    private static float RUXOrderboardReplacementRatio
    {
        get
        {
            return (float)PelneVexDatabase.GetSetting("RUXOrderboardReplacementRatio");
        }
    }

    /// <summary>
    /// Returns the current RUX State / Phase
    /// </summary>
    public RUXState CurrentRUXState
    {
        get
        {
            return _ruxState;
        }
    }

    /// <summary>
    /// Number of times displayed daily drip components
    /// </summary>
    public int NumTimesExperiencedDailyDrip
    {
        get
        {
            return _numTimesStartedDailyDripComponent;
        }
    }

    /// <summary>
    /// Times of times displayed quest components (starting 2nd MOTD)
    /// </summary>
    public int NumTimesExperiencedQuest
    {
        get
        {
            return _numTimesStartedQuestComponent;
        }
    }

    public static string RUXQuestId
    {
        get
        {
            return (string)PelneVexDatabase.GetSetting("RUXQuestID");
        }
    }

    /// <summary>
    /// Get the amount of time until next reward player are allowed to collect
    /// </summary>
    /// <returns> Time in seconds before player can collect next reward </returns>
    public int TimeUntilNextDailyDrip
    {
        get
        {
            // Counts down from the last collection. With no collection yet it is 0. It goes
            // negative once more than a day has passed, e.g. last at 1000 and now 90000 gives
            // 86400 - 89000 = -2600.
            return _logInTimeStamps.Count > 0 ? SECONDS_IN_DAY - (int)(SVTime.CurrentUnix() - _logInTimeStamps[_logInTimeStamps.Count - 1]) : 0;
        }
    }

    /// <summary>
    /// Get the amount of time until the Daily Drip rewards ends
    /// </summary>
    /// <returns> Time in seconds before player can no longer collect because the daily drip ended</returns>
    public int TimeUntilDailyDripEnds
    {
        get
        {
            long dripEndTimestamp = RUXTimestamp;
            // With a 5 day setting and entry 2 days ago this gives 432000 - 172800 = 259200. In
            // NotLapsed RUXTimestamp is 0, so the result is 0.
            return dripEndTimestamp > 0 ? RUXNumDailyDripDays * SECONDS_IN_DAY - (int)(SVTime.CurrentUnix() - dripEndTimestamp) : 0;
        }
    }

    /// <summary>
    /// How many rewards has the user collected?
    /// </summary>
    public int NumRewardsCollected
    {
        get
        {
            return _logInTimeStamps.Count;
        }
    }

    /// <summary>
    /// Denotes whether the user is allowed to collect their next daily drip reward
    /// </summary>
    public bool CanCollectDailyDrip
    {
        get
        {
            // Both the 24 hour cooldown and the cap of NumDailyDrips collections must hold; an
            // empty list passes the cooldown.
            return (_logInTimeStamps.Count == 0 || SVTime.CurrentUnix() - _logInTimeStamps[_logInTimeStamps.Count -1] >= SECONDS_IN_DAY) && NumRewardsCollected < NumDailyDrips;
        }
    }

    /// <summary>
    /// Denotes the number of days left user can still log in. User will enter into regular flow once the daily drip has ended
    /// </summary>
    public int NumRUXDaysRemaining
    {
        get
        {
            // Integer division truncates, so 1.5 days left reads as 1.
            return TimeUntilDailyDripEnds / SECONDS_IN_DAY;
        }
    }

    /// <summary>
    /// Number of days since the user entered the current RUX state
    /// </summary>
    public int CurrentRUXDay
    {
        get
        {
            int day = -1;
            long now = SVTime.CurrentUnix();

            switch (CurrentRUXState)
            {
                case RUXState.Lapsed:
                    // Ceiling makes the entry moment day 0 and any later time within the first 24
                    // hours day 1. NotLapsed returns -1.
                    day = Mathf.CeilToInt((now - _lapTimestamp)/((float) SECONDS_IN_DAY));
                    break;
                case RUXState.LikelyToLapse:
                    day = Mathf.CeilToInt((now - _ltlTimestamp) / ((float) SECONDS_IN_DAY));
                    break;
                case RUXState.NotLapsedButEligible:
                    day = Mathf.CeilToInt((now - _notTimestamp)/((float) SECONDS_IN_DAY));
                    break;
            }
            return day;
        }
    }

    /// <summary>
    /// How many times has the user entered the daily drip flow
    /// </summary>
    public int CurrentDailyDripFlow
    {
        get
        {
            int numFlows = _numTimesStartedDailyDripComponent;
            // Verify if user hasn't collect a reward for the day but entered the flow
            if (_logInTimeStamps.Count == 0)
            {
                // Counts the flow that has been entered but whose first reward, which increments
                // the started counter, has not been collected yet.
                numFlows += 1;
            }
            return numFlows;
        }
    }

    /// <summary>
    /// How many times user can collect the daily drip rewards
    /// </summary>
    public int NumDailyDrips { get { return 5; } }

    /// <summary>
    /// Gets the timestamp of when the user entered RUX Manager's entry state
    /// </summary>
    private long RUXTimestamp
    {
        get
        {
            long timestamp = 0;
            if (CurrentRUXState == RUXState.Lapsed)
            {
                timestamp = _lapTimestamp;
            }
            else if (CurrentRUXState == RUXState.LikelyToLapse)
            {
                timestamp = _ltlTimestamp;
            }
            else if (CurrentRUXState == RUXState.NotLapsedButEligible)
            {
                timestamp = _notTimestamp;
            }
            return timestamp;
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Constructor could get called if scene loads multiple times before the singleton is cleaned up, only set if instance is null
    /// </summary>
    public RUXManager()
    {
        // The type check keeps a subclass from claiming the singleton. Only the first instance is
        // kept, so a duplicate created before OnDestroy clears _instance is ignored.
        if (GetType() == typeof(RUXManager) && _instance == null)
        {
            _instance = this;
        }
    }

    /// <summary>
    /// Raises the RUX Initialized event
    /// </summary>
    public static void RaiseRUXInitialized()
    {
        if (RUXManager.RUXInitialized != null)
        {
            RUXManager.RUXInitialized();
        }
    }

    public void Awake()
    {
        // Registration happens in Awake so RestoreFromBlobData can fill the saved fields before
        // Start and before UpdateRUXState reads them.
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
    }

    void Start()
    {
        TormeVexNotifications.QuestCompleteEvent += TormeVexNotifications_QuestCompleteEvent;
        TormeVexNotifications.GameDidLoad += TormeVexNotifications_GameDidLoadEvent;
        SVEntityChunkManager.LoadAddedEntitiesComplete += SVEntityChunkManager_LoadAddedEntitiesComplete;
        QuestHooks.GenericEvent += QuestHooks_GenericEvent;
    }

    void OnDestroy()
    {
        TormeVexNotifications.QuestCompleteEvent -= TormeVexNotifications_QuestCompleteEvent;
        TormeVexNotifications.GameDidLoad -= TormeVexNotifications_GameDidLoadEvent;
        SVEntityChunkManager.LoadAddedEntitiesComplete -= SVEntityChunkManager_LoadAddedEntitiesComplete;
        QuestHooks.GenericEvent -= QuestHooks_GenericEvent;
        // Singleton GC
        _instance = null;
    }

    /// <summary>
    /// Check the lapsed expression evaluation value
    /// </summary>
    private bool CheckLapsedExpression()
    {
        ProtoSetting setting = PelneVexDatabase.GetSetting("RUXLapsedExpression");
        if (setting == null)
        {
            return false;
        }
        else
        {
            return setting.expressionValue.EvaluateOrDefault(false);
        }
    }

    private bool CheckLikelyToLapseExpression()
    {
        // Get the "RUXLikelyToLapseExpression" setting from DB
        ProtoSetting setting = PelneVexDatabase.GetSetting("RUXLikelyToLapseExpression");
        if (setting == null)
        {
            return false;
        }
        else
        {
            return setting.expressionValue.EvaluateOrDefault(false);
        }
    }

    // Function that will evaluate player and set the state if they are an observable group
    // This is for control group
    private bool CheckNonLapsedButEligibleExpression()
    {
        ProtoSetting setting = PelneVexDatabase.GetSetting("RUXNormalPlayerEligibleExpression");
        if (setting == null)
        {
            return false;
        }
        else
        {
            return setting.expressionValue.EvaluateOrDefault(false);
        }
    }

    /// <summary>
    /// Updates the RUX state that is currently saved.
    /// This sets the state and initializes all different components of the feature.
    /// </summary>
    private void UpdateRUXState()
    {
        // Saved timestamps are checked first in ltl, lapsed, not-eligible order; only the first
        // nonzero one is considered. A flow older than RUXNumDailyDripDays is closed: both
        // completed counters catch up to their started counters, which uses up one experience, and
        // the FTUEs reset so a later flow can show them again.
        long now = SVTime.CurrentUnix();
        RUXState sqlState = RUXState.NotLapsed;   
        if (_ltlTimestamp > 0) 
        {
        	if (now - _ltlTimestamp <= RUXNumDailyDripDays * SECONDS_IN_DAY) 
        	{
        		sqlState = RUXState.LikelyToLapse;
        	} 
        	else 
        	{
        		// user's ltl flow has ended before ever logging in, just reset
        		_numTimesCompletedDailyDripComponent = _numTimesStartedDailyDripComponent;
        		_numTimesCompletedQuestComponent = _numTimesStartedQuestComponent;
        		_ltlTimestamp = 0;
        		EosManager.Instance.QueueExperimentEvent(RUX_LTL_EXPERIMENT_NAME, EosEventType.Result);
        		ResetFTUES();
        	}
        } 
        else if (_lapTimestamp > 0) 
        {
        	if (now - _lapTimestamp <= RUXNumDailyDripDays * SECONDS_IN_DAY)
        	{
        		sqlState = RUXState.Lapsed;
        	}
        	else 
        	{
        		// user's lapse flow has ended before ever logging in, just reset
        		_numTimesCompletedDailyDripComponent = _numTimesStartedDailyDripComponent;
        		_numTimesCompletedQuestComponent = _numTimesStartedQuestComponent;
        		_lapTimestamp = 0;
        		ResetFTUES();
        	}
        } 
        else if (_notTimestamp > 0) 
        {
        	if (now - _notTimestamp <= RUXNumDailyDripDays * SECONDS_IN_DAY)
        	{
        		sqlState = RUXState.NotLapsedButEligible;
        	}
        	else 
        	{
        		// user's not but eligible flow has ended before ever logging in, just reset
        		_numTimesCompletedDailyDripComponent = _numTimesStartedDailyDripComponent;
        		_numTimesCompletedQuestComponent = _numTimesStartedQuestComponent;
        		_notTimestamp = 0;
        		ResetFTUES();
        	}
        }

        // Fresh expressions are evaluated only when no saved flow is still active, so a running
        // flow is never overridden. Likely-to-lapse wins over lapsed, which wins over eligible.
        _ruxState = sqlState;
        // Always let path that's going to happen to take the precedence and lock that state in
        if (_ruxState == RUXManager.RUXState.NotLapsed) 
        {
            // Check if player is likely to lapse space, if not then default to lapsed or normal player
            if (CheckLikelyToLapseExpression()) 
            {
                _ruxState = RUXState.LikelyToLapse;
                _ltlTimestamp = now;
                // These are safeguards to ensure that the user is only able to experience RUX flow once.
                _logInTimeStamps = new List<long>(0);
                _numRUXQuestsCompleted = 0;
                _newRUXFlow = true;
                
                EosManager.Instance.QueueExperimentEvent(RUX_LTL_EXPERIMENT_NAME, EosEventType.View);
            } 
            else if (CheckLapsedExpression()) 
            {
                // Player fetched is Lapsed if goes through experimental property
                _ruxState = RUXState.Lapsed;
                
                _lapTimestamp = now;
                _logInTimeStamps = new List<long>(0);
                _numRUXQuestsCompleted = 0;
                _newRUXFlow = true;
            } 
            else if (CheckNonLapsedButEligibleExpression()) 
            {
                _ruxState = RUXState.NotLapsedButEligible;
                _notTimestamp = now;
                _logInTimeStamps = new List<long>(0);
                _numRUXQuestsCompleted = 0;
                _newRUXFlow = true;
            }
        }

        // This must be set before TryUpdateGameboard, which returns early while uninitialized, and
        // before listeners of RUXInitialized query IsInitialized.
        _initialized = true;
        TryUpdateGameboard();
        RaiseRUXInitialized();
    }

    private void ResetFTUES()
    {
        ProtoQuest ftue = PelneVexDatabase.GetDataByTypeAndId<ProtoQuest>(RUX_DRIP_FTUE_NAME);
        if (ftue != null)
        {
            SVQuestManager.Instance.ResetQuest(ftue);
        }
        
        ftue = PelneVexDatabase.GetDataByTypeAndId<ProtoQuest>(RUX_QUEST_FTUE_NAME);
        if (ftue != null)
        {
            SVQuestManager.Instance.ResetQuest(ftue);
        }
    }
    
    /// <summary>
    /// Check if we are in RUX flow, if so flood the player gameboard
    /// </summary>
    private void UpdateGameboard()
    {
        UpdateOrderboards();
        ReadyMills();
        ReadyCrops();
    }

    private void ReadyMills()
    {
        MillStage[] mills = SVEntitiesManager.Instance.gameObject.GetComponentsInChildren<MillStage>();
        foreach (MillStage mill in mills)
        {
            MillStage millComponent = mill.GetComponent<MillStage>();
            if (millComponent != null)
            {
                millComponent.ReadyForRUX();
            }
        }
    }

    private void ReadyCrops()
    {
        List<ProtoCrop> unlockedCrops = new List<ProtoCrop>(0);
        List<ProtoCrop> cropsMissingSet = new List<ProtoCrop>(0);
        List<ProtoCrop> obtainedAll = PelneVexDatabase.GetDataByType<ProtoCrop>().Values.ToList();
        // Crops are sorted by unlock level so the gameboard candidates are in a stable order
        // before the shuffle.
        obtainedAll = obtainedAll.OrderBy(x => x.levelUnlock).ToList();
        foreach(ProtoCrop protoCrop in obtainedAll)
        {
            if (protoCrop.IsUnlocked())
            {
                unlockedCrops.Add(protoCrop);
                if (InventoryHelper.Currency.GetCount(protoCrop.id) < CROP_PRIORITIZE_THRESHOLD)
                {
                    cropsMissingSet.Add(protoCrop);
                }
            }
        }
        // Empty plots take the scarce crops first, each at most once, in random order. After those
        // run out they take random unlocked crops; if no crop is unlocked, Random.Range(0, 0)
        // returns 0 and the index lookup throws.
        Shuffle.InPlaceShuffle(cropsMissingSet);
        GenericCropStage[] crops = SVEntitiesManager.Instance.gameObject.GetComponentsInChildren<GenericCropStage>();
        foreach (GenericCropStage crop in crops)
        {
            if (crop == null)
            {
                continue;
            }
            if (crop.CurrentState == GenericCropState.Idle)
            {
                ProtoCrop currentCrop = null;
                if (cropsMissingSet.Count > 0)
                {
                    currentCrop = cropsMissingSet[cropsMissingSet.Count - 1];
                    cropsMissingSet.RemoveAt(cropsMissingSet.Count - 1);
                }
                else
                {
                    currentCrop = unlockedCrops[UnityEngine.Random.Range(0, unlockedCrops.Count)];
                }
                crop.ReadyForRUX(currentCrop);
            }
            else
            {
                crop.ReadyForRUX(null);
            }
        }
    }

    /// <summary>
    /// Initiate the RUX Order schema or regular order schema for each orderboard
    /// </summary>
    private void UpdateOrderboards()
    {
        // Find all orderboards and initialize the schedule logic
        Dictionary<string, ProtoOrderboard> protoOrderboards = PelneVexDatabase.GetDataByType<ProtoOrderboard>();
        // The flag is true only during this loop, so ShouldUseRUXOrderSchemaForOrderIndex returns
        // false for order refills outside the RUX replacement.
        _shouldUseRUXOrderSchema = true;
        foreach (KeyValuePair<string, ProtoOrderboard> kvp in protoOrderboards)
        {
            // Only care about boards when unlocked
            if (kvp.Value.isUnlockedExpression.EvaluateOrDefault(false))
            {
                UpdateOrderboard(kvp.Key);
            }
        }
        _shouldUseRUXOrderSchema = false;
    }

    /// <summary>
    /// Update given orderboardid to use RUX schema if possible
    /// </summary>
    /// <param name="orderboardId"> id of the orderboard</param>
    private void UpdateOrderboard(string orderboardId)
    {
        AbstractOrderboard orderboard = OrderboardManager.Instance.GetOrderboard(orderboardId);
        if (orderboard == null)
        {
            // Nothing to do if there's no instance of the board
            return;
        }

        orderboard.RUXReplaceOrders();
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Player requested a daily drip reward
    /// </summary>
    public Dictionary<string, int> ConfirmDailyDripRewardCollect()
    {
        long now = SVTime.CurrentUnix();
        Dictionary<string, int> dictionary = new Dictionary<string, int>();
        // The same cooldown as CanCollectDailyDrip, but without the NumDailyDrips cap. When the
        // cooldown fails it returns an empty dictionary and grants nothing.
        if (_logInTimeStamps.Count == 0 || now - _logInTimeStamps[_logInTimeStamps.Count - 1] >= SECONDS_IN_DAY)
        {
            int dayIndex = _logInTimeStamps.Count;
            dictionary = LootTableManager.Instance.RollDoobers(GetDailyDripLootTableId(dayIndex));
            foreach(KeyValuePair<string, int> loot in dictionary)
            {
                ProtoInventoryItem proto = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(loot.Key);
                if (proto != null)
                {
                    // Entries with no matching inventory proto are still returned to the caller
                    // but are not added to inventory.
                    InventoryHelper.Currency.Add(proto.id, loot.Value, "RUX_DailyDrip_Day_" + (dayIndex + 1));
                }
            }

            _logInTimeStamps.Add(now);

            if (dayIndex == 0)
            {
                // Only the first collection of a flow counts as starting the daily drip
                // experience.
                _numTimesStartedDailyDripComponent += 1;
            }
        }

        return dictionary;
    }

    /// <summary>
    /// Builds a level-banded table id, e.g. level 12 and day index 0 give
    /// "RUX_level_10_to_15_day1".
    /// </summary>
    public string GetDailyDripLootTableId(int day)
    {
        StringBuilder sb = new StringBuilder(22);
        sb.Append("RUX_level_");
        int level = SVLevelManager.Instance.Level;
        if (level <= 9)
        {
            sb.Append("1_to_9");
        }
        else if (level <= 15)
        {
            sb.Append("10_to_15");
        }
        else if (level <= 24)
        {
            sb.Append("16_to_24");
        }
        else
        {
            sb.Append("25_to_99");
        }
        sb.Append("_day");
        sb.Append(day + 1);
        return sb.ToString();
    }

    /// <summary>
    /// Get the schema instance associated to the orderboard id
    /// </summary>
    /// <param name="orderboardId">orderboard id</param>
    /// <returns> instance of ProtoOrderSchema </returns>
    public ProtoOrderSchema GetOrderboardSchema(string orderboardId)
    {
        return PelneVexDatabase.GetDataByTypeAndId<ProtoOrderSchema>("Schema_" + orderboardId + "_RUX");
    }

    public bool ShouldUseRUXOrderSchemaForOrderIndex(int currentIndex, int numOrders)
    {
        if (numOrders < 1)
        {
            return false;
        }
        if (_shouldUseRUXOrderSchema && IsInitialized)
        {
            // The first orders up to the ratio are replaced. With 4 orders and ratio 0.5, indexes
            // 0 and 1 (0.25, 0.5) pass, and 2 (0.75) does not.
            return (currentIndex + 1) / (float)numOrders <= RUXOrderboardReplacementRatio;
        }
        return false;
    }

    #region Expression Functions

    /// <summary>
    /// Check if Daily Drip Rewards can be requested
    /// </summary>
    public bool ShouldShowDailyDrip()
    {
        return RUXIsDailyDripComponentEnabled
            && RUXNumMaxCanStartDailyDripExperience > 0
            && _numTimesCompletedDailyDripComponent < RUXNumMaxCanStartDailyDripExperience
            && _logInTimeStamps.Count < NumDailyDrips
            && CurrentRUXState != RUXState.NotLapsed;
    }

    /// <summary>
    /// Check if Quest Flow should be executed
    /// </summary>
    public bool ShouldShowQuestFlow()
    {
        return RUXIsQuestComponentEnabled 
            && RUXNumMaxCanStartQuestExperience > 0
            && _numTimesCompletedQuestComponent < RUXNumMaxCanStartQuestExperience 
            && _numRUXQuestsCompleted < RUXNumQuestUntilReactivate
            && CurrentRUXState != RUXState.NotLapsed;
    }

    public bool ShouldReadyGameboard()
    {
        return RUXIsQuestComponentEnabled
            && RUXNumMaxCanStartQuestExperience > 0
            && _numTimesCompletedQuestComponent < RUXNumMaxCanStartQuestExperience
            && CurrentRUXState != RUXState.NotLapsed;
    }

    /// <summary>
    /// Denotes whether the quest feature can be started for the current RUX state
    /// </summary>
    private bool CanStartQuestFlow()
    {
        return RUXIsQuestComponentEnabled
            && _numTimesStartedQuestComponent < RUXNumMaxCanStartQuestExperience
            && CurrentRUXState != RUXState.NotLapsed;
    }
    #endregion

    #endregion

    /// <summary>
    /// Listens to quest for quest with RUX prefix quest complete        
    /// Too far to wait until v2 to get notificaitons from quest manager so opt for this route
    /// </summary>
    /// <param name="questId">Quest Id associated to the quest completed event</param>
    private void TormeVexNotifications_QuestCompleteEvent(string questId)
    {
        // Check if prefix is RUX, denote as a successful to quest
        if (questId.Length > RUX_PREFIX.Length && RUX_PREFIX == questId.Substring(0, RUX_PREFIX.Length))
        {
            _numRUXQuestsCompleted++;
        }
    }

    /// <summary>
    /// Update the RUX state after waiting for all the missions, daily drip, MOTDs and quests to be loaded/initialized 
    /// </summary>
    private void TormeVexNotifications_GameDidLoadEvent()
    {
        // hack to get around eos not being initialized before we check
        StartCoroutine(GetRUXState());
    }

    private System.Collections.IEnumerator GetRUXState()
    {
        // Waiting a frame delays the state check until the remote experiment manager has a chance
        // to initialize after game load.
        yield return new UnityEngine.WaitForEndOfFrame();
        UpdateRUXState();
    }

    private void SVEntityChunkManager_LoadAddedEntitiesComplete()
    {
        TryUpdateGameboard();
    }

    private bool _didGameboardUpdate = false;
    /// <summary>
    /// This runs after state initialization or after entity chunks load, whichever gets here first
    /// once initialized; _didGameboardUpdate limits it to one run per instance.
    /// </summary>
    private void TryUpdateGameboard()
    {
        if (_initialized && !_didGameboardUpdate)
        {
            long now = SVTime.CurrentUnix();
            if (CurrentRUXState != RUXState.NotLapsed)
            {
                // A new flow, or a day passed since the last collection, triggers a reopen. The
                // MOTD opens only if a reward has already been collected, so the first day's
                // dialog comes from elsewhere.
                if (_newRUXFlow || (_logInTimeStamps.Count > 0 && now - _logInTimeStamps[_logInTimeStamps.Count - 1] >= SECONDS_IN_DAY))
                {
                    // open daily drip dialog
                    if (_logInTimeStamps.Count > 0 && ShouldShowDailyDrip())
                    {
                        ProtoMotd motd = PelneVexDatabase.GetDataByTypeAndId<ProtoMotd>("MOTD_RUX");
                        if (motd != null)
                        {
                            MotdMainDialog.OpenCustomMotd(motd, false, false, false);
                        }
                    }

                    int motdIterations = RUXIsDailyDripComponentEnabled ? NumDailyDrips : 0;
                    if (ShouldReadyGameboard())
                    {
                        UpdateGameboard();
                        // Once the drip is finished or disabled (0 iterations), the timestamp is
                        // appended so the next day gate still measures from this session.
                        if (_logInTimeStamps.Count >= motdIterations)
                        {
                            _logInTimeStamps.Add(now);
                        }
                    }
                }
            }
            _didGameboardUpdate = true;
        }
    }

    private void QuestHooks_GenericEvent(string eventId, string[] allParams)
    {
        if (eventId == RUX_QUEST_EVENTID)
        {
            // Each RUX quest FTUE event counts as starting the quest component, which
            // CanStartQuestFlow caps.
            _numTimesStartedQuestComponent++;
        }
    }

    #region Expression Functions

    /// <summary>
    /// Returns if player is valid for running quests
    /// </summary>
    /// <param name="evalContext"> instance of the eval context to evaluate</param>
    /// <param name="args"> list of additional arguments passed along from the expression caller</param>
    /// <returns> True or False if player can still start new quest </returns>
    public static object CanShowRUXQuests(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("CanShowRUXQuests", args);
        if (Instance == null)
        {
            return false;
        }
        if (!IsFeatureExperimentOn)
        {
            return false;
        }

        return Instance.CanStartQuestFlow();
    }

    public static object ShouldShowRUXQuests(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("ShouldShowRUXQuests", args);
        if (Instance == null)
        {
            return false;
        }
        if (!IsFeatureExperimentOn)
        {
            return false;
        }
        return Instance.ShouldShowQuestFlow();
    }

    public static object CanShowRUXDailyDrip(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("CanShowRUXDailyDrip", args);
        if (Instance == null)
        {
            return false;
        }
        if (!IsFeatureExperimentOn)
        {
            return false;
        }
        // Unlike ShouldShowDailyDrip this checks started rather than completed experiences, and
        // ignores the per-flow reward count.
        return RUXIsDailyDripComponentEnabled
               && Instance._numTimesStartedDailyDripComponent < RUXNumMaxCanStartDailyDripExperience
               && Instance.CurrentRUXState != RUXState.NotLapsed;
    }

    public static object ShouldShowRUXDailyDrip(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("ShouldShowRUXDailyDrip", args);
        if(Instance == null)
        {
            return false;
        }
        if (!IsFeatureExperimentOn)
        {
            return false;
        }
        return Instance.ShouldShowDailyDrip();
    }
    #endregion

    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary result = new BlobSaveDictionary
        {
            { LIKELY_TO_LAPSE_TIMESTAMP_KEY, _ltlTimestamp },
            { LAPSED_TIMESTAMP_KEY, _lapTimestamp },
            { NOT_LAPSED_BUT_ELIGBILE_KEY, _notTimestamp },
            { LOGIN_TIMESTAMPS_KEY, new BlobSaveList(_logInTimeStamps.GetEnumerator(), true) },
            { RUX_QUEST_COMPLETED_KEY, _numRUXQuestsCompleted},
            { NUM_RUX_DAILY_DRIP_STARTED, _numTimesStartedDailyDripComponent},
            { NUM_RUX_DAILY_DRIP_COMPLETED, _numTimesCompletedDailyDripComponent},
            { NUM_RUX_QUEST_STARTED, _numTimesStartedQuestComponent},
            { NUM_RUX_QUEST_COMPLETED, _numTimesCompletedQuestComponent}
        };

        return result;
    }

    private const string LIKELY_TO_LAPSE_TIMESTAMP_KEY = "ltl";
    private const string LAPSED_TIMESTAMP_KEY = "lap";
    private const string NOT_LAPSED_BUT_ELIGBILE_KEY = "not";
    private const string LOGIN_TIMESTAMPS_KEY = "lits";
    private const string RUX_QUEST_COMPLETED_KEY = "rqc";
    private const string NUM_RUX_DAILY_DRIP_STARTED = "nds";
    private const string NUM_RUX_DAILY_DRIP_COMPLETED = "ndc";
    private const string NUM_RUX_QUEST_STARTED = "nqs";
    private const string NUM_RUX_QUEST_COMPLETED = "nqc";

    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        _ltlTimestamp = membersAndValues.GetOrDefault(LIKELY_TO_LAPSE_TIMESTAMP_KEY, _ltlTimestamp);
        _lapTimestamp = membersAndValues.GetOrDefault(LAPSED_TIMESTAMP_KEY, _lapTimestamp);
        _notTimestamp = membersAndValues.GetOrDefault(NOT_LAPSED_BUT_ELIGBILE_KEY, _notTimestamp);
        // GetList returning null keeps the current list, so an old blob without this key restores
        // as empty rather than null.
        _logInTimeStamps = membersAndValues.GetList<long>(LOGIN_TIMESTAMPS_KEY) ?? _logInTimeStamps;
        _numRUXQuestsCompleted = membersAndValues.GetOrDefault(RUX_QUEST_COMPLETED_KEY, _numRUXQuestsCompleted);
        _numTimesStartedDailyDripComponent = membersAndValues.GetOrDefault(NUM_RUX_DAILY_DRIP_STARTED, _numTimesStartedDailyDripComponent);
        _numTimesCompletedDailyDripComponent = membersAndValues.GetOrDefault(NUM_RUX_DAILY_DRIP_COMPLETED, _numTimesCompletedDailyDripComponent);
        _numTimesStartedQuestComponent = membersAndValues.GetOrDefault(NUM_RUX_QUEST_STARTED, _numTimesStartedQuestComponent);
        _numTimesCompletedQuestComponent = membersAndValues.GetOrDefault(NUM_RUX_QUEST_COMPLETED, _numTimesCompletedQuestComponent);
    }
}
