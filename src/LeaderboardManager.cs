/*
 * Owns the configured leaderboards, runs their timed updates, and saves manager state plus each
 * leaderboard's data in the user blob. Awake builds one leaderboard per proto and hooks game
 * events. When added entities finish loading, unlocked leaderboards are initialized with the
 * last-seen time and queued in a heap keyed by next update time, while locked ones wait until a
 * level-up or experiment change lets CheckUnlocks start them. Update pops due entries and
 * re-queues them, parking them as inactive on a negative time until ScheduleUpdateForLeaderboard
 * revives them. Static helpers expose lock, league and diamond-week state to game code and
 * expressions.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Wellezo.Core.Util;
using Wellezo.Dravalin;


public sealed class LeaderboardManager : MonoBehaviour, IUserBlobCallbacks2
{
    /// <summary>
    /// Assigned by the constructor; the static helpers below treat null as no manager and return
    /// defaults.
    /// </summary>
    public static LeaderboardManager Instance;
    public const string DEBUG_KEY = "Leaderboards";

    /// <summary>
    /// Leaderboards keyed by proto id; only Awake adds entries and OnDestroy clears them.
    /// </summary>
    private SODictionary<AbstractLeaderboard> _leaderboards;
    private bool _initialized = false;
    private bool _shouldCheckUnlocks = false;

    /// <summary>
    /// Leaderboards ordered by next update time in SVTime.CurrentUnix units; a leaderboard moves
    /// between this heap, _inactiveLeaderboards and _lockedLeaderboards rather than sitting in two
    /// of them.
    /// </summary>
    private BHeap<AbstractLeaderboard> _leaderboardUpdates;
    
    /// <summary>
    /// -1 until restored from the blob; passed to each leaderboard's Initialize, and replaced by
    /// the current time when saving after initialization.
    /// </summary>
    private long _lastSeenTimestamp = -1;
    private HashSet<string> _inactiveLeaderboards = new HashSet<string>();
    private HashSet<string> _lockedLeaderboards = new HashSet<string>();

    /// <summary>
    /// NotInBlob is the value when saved data has no lock entry; UpdateLeaderboardLockState turns
    /// it into Locked or Unlocked the first time it runs.
    /// </summary>
    private enum LeaderboardLockState
    {
        NotInBlob,
        Locked,
        Unlocked
    }

    private LeaderboardLockState _leaderboardLockState = LeaderboardLockState.NotInBlob;
    private bool _leaguesEnabled = false;
    private string _maxLeagueId = null;
    private int _weeksDiamond = 0;

    private const string kLeaderboardsUnlockedKey = "lu";
    private const string kLeaguesEnabledKey = "le";
    private const string kLeaderboardSaveKey = "l";
    private const string kLastSeenSaveKey = "t";
    private const string kMaxLeagueEnabledKey = "ml";
    private const string kWeeksDiamondEnabledKey = "wd";
    public const string leagueQuestId    = "FTUE_LeagueIntro_WeeklyChallenge_1";

    public LeaderboardManager()
    {
        // Assigns the singleton only when the runtime type is exactly this class.
        if (GetType() == typeof(LeaderboardManager))
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Raised once, after the first load completes and the unlocked leaderboards are queued.
    /// </summary>
    public static event System.Action OnLeaderboardsInitialized;
    private void RaiseLeaderboardsInitialized()
    {
        if (OnLeaderboardsInitialized != null)
            OnLeaderboardsInitialized();
    }

    /// <summary>
    /// These static Raise methods let leaderboards fire events themselves; each passes the
    /// leaderboard id first, then the leaderboard.
    /// </summary>
    public static event System.Action<string, AbstractLeaderboard> OnLeaderboardUnlocked;
    public static void RaiseLeaderboardUnlocked(AbstractLeaderboard leaderboard)
    {
        if (OnLeaderboardUnlocked != null)
            OnLeaderboardUnlocked(leaderboard.Id, leaderboard);
    }

    public static event System.Action<string, AbstractLeaderboard> OnLeaderboardStarted;
    public static void RaiseLeaderboardStarted(AbstractLeaderboard leaderboard)
    {
        if (OnLeaderboardStarted != null)
            OnLeaderboardStarted(leaderboard.Id, leaderboard);
    }

    public static event System.Action<string, AbstractLeaderboard> OnLeaderboardScoresUpdated;
    public static void RaiseLeaderboardUpdated(AbstractLeaderboard leaderboard)
    {
        if (OnLeaderboardScoresUpdated != null)
            OnLeaderboardScoresUpdated(leaderboard.Id, leaderboard);
    }

    public static event System.Action<string, AbstractLeaderboard> OnLeaderboardEnded;
    public static void RaiseLeaderboardEnded(AbstractLeaderboard leaderboard)
    {
        if (OnLeaderboardEnded != null)
            OnLeaderboardEnded(leaderboard.Id, leaderboard);
    }
    
    
    public bool IsInitialized { get { return _initialized; } }

    #region Monobehaviour methods

    public void Awake()
    {
        ProtoExpressionInit();

        SVGameManager.Instance.RegisterComponentForUserBlob(this);
        
        SODictionary<ProtoAbstractLeaderboard> leaderboardsData = PelneVexDatabase.GetSODictionaryByType<ProtoAbstractLeaderboard>(true);
        _leaderboardUpdates = new BHeap<AbstractLeaderboard>(leaderboardsData.Count);
        _leaderboards = new SODictionary<AbstractLeaderboard>();
        foreach (ProtoAbstractLeaderboard v in leaderboardsData.Values)
        {
            // Protos that are neither faux periodic nor real give null and get no leaderboard.
            AbstractLeaderboard leaderboard = ConstructLeaderboardWithData(v);
            if (leaderboard != null)
            {
                _leaderboards.Add(v.id, leaderboard);
            }
        }

        // Initialization waits for this event; level-ups and experiment overrides only flag an
        // unlock check.
        SVEntityChunkManager.LoadAddedEntitiesComplete += SVEntityChunkManager_LoadAddedEntitiesComplete;
        SVLevelManager.LevelUp += SVLevelManager_LevelUp;
        SVExperimentManagerBase.OnNewExperimentOverrides += EosManager_OnNewExperimentOverrides;
    }

    private void Update()
    {
        if (_initialized)
        {
            // Updates need both initialization and a live server session; without a session, due
            // entries simply stay in the heap.
            if (_leaderboards != null && Legacy.Wellezo.Dravalin.DapiClientV2.Singleton.CurrentSessionObject != null)
            {
                long curTime = SVTime.CurrentUnix();
                // Arbitrary upper limit to how many back-to-back updates to process before coming up for air
                for (int updates = _leaderboards.Count; _leaderboardUpdates.Count > 0 && _leaderboardUpdates.TopPriority() < curTime && updates > 0; updates--)
                {
                    // At most one pop per leaderboard count runs each frame, and only for entries
                    // strictly before now; e.g. with 3 leaderboards overdue and one re-queuing
                    // itself at a past time, no more than 3 Update calls run this frame.
                    AbstractLeaderboard leaderboard = _leaderboardUpdates.Pop();
                    if (leaderboard != null)
                    {
                        // A non-negative return is the next update time; a negative one parks the
                        // leaderboard as inactive until ScheduleUpdateForLeaderboard queues it
                        // again.
                        long nextUpdate = leaderboard.Update();
                        if (nextUpdate >= 0)
                        {
                            _leaderboardUpdates.Push(nextUpdate, leaderboard);
                        }
                        else
                        {
                            _inactiveLeaderboards.Add(leaderboard.Id);
                        }
                    }
                }

                if (_shouldCheckUnlocks)
                {
                    // Unlock checks run here rather than in the event handlers, so they happen
                    // only after initialization and while a session exists.
                    CheckUnlocks();
                }
            }
        }
    }

    private void OnDestroy()
    {
        foreach (AbstractLeaderboard leaderboard in _leaderboards.Values)
        {
            var realLeaderboard = leaderboard as RealLeaderboard;
            if (realLeaderboard != null)
            {
                // Real leaderboards are disposed before the dictionary is cleared, and the
                // handlers below are unhooked so this destroyed instance stops receiving static
                // events.
                realLeaderboard.Dispose(); // remove diag hooks.
            }
        }
        _leaderboards.Clear();

        SVEntityChunkManager.LoadAddedEntitiesComplete -= SVEntityChunkManager_LoadAddedEntitiesComplete;
        SVLevelManager.LevelUp -= SVLevelManager_LevelUp;
        SVExperimentManagerBase.OnNewExperimentOverrides -= EosManager_OnNewExperimentOverrides;
    }
    #endregion

    #region Event handlers

    private void SVEntityChunkManager_LoadAddedEntitiesComplete()
    {
        // Unsubscribing first makes this initialization run once even if the event fires again.
        SVEntityChunkManager.LoadAddedEntitiesComplete -= SVEntityChunkManager_LoadAddedEntitiesComplete;
        // The lock state is settled before any IsUnlocked check below.
        UpdateLeaderboardLockState();
        _initialized = true;

        foreach (AbstractLeaderboard leaderboard in _leaderboards.Values)
        {
            if (leaderboard.IsUnlocked)
            {
                leaderboard.Initialize(_lastSeenTimestamp);
                // Priority 0 is already in the past, so each unlocked leaderboard gets its first
                // Update on the next frame with a session.
                _leaderboardUpdates.Push(0, leaderboard);
            }
            else
            {
                _lockedLeaderboards.Add(leaderboard.Id);
            }
        }

        RaiseLeaderboardsInitialized();

        // Cheat checks run in a coroutine that polls once a second until the startup analysis
        // completes, then checks each real leaderboard.
        StartCoroutine(CheckForCheaters());
    }

    private IEnumerator CheckForCheaters()
    {
        // Wait for the cheat checker to finish
        while (!BehaviorAnalyzer.Instance.StartupCheckCompleted)
        {
            yield return new WaitForSeconds(1);
        }

        foreach (AbstractLeaderboard leaderboard in _leaderboards.Values)
        {
            RealLeaderboard realLeaderboard = leaderboard as RealLeaderboard;
            if (realLeaderboard != null)
            {
               realLeaderboard.CheckForCheaters();
            }    
        }
    }


    private void SVLevelManager_LevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
    {
        // The global lock state is re-evaluated now; the per-leaderboard unlock check is deferred
        // to Update.
        _shouldCheckUnlocks = true;
        UpdateLeaderboardLockState();
    }

    private void EosManager_OnNewExperimentOverrides()
    {
        // Only the per-leaderboard unlock check is flagged here; the global lock state is not
        // re-evaluated.
        _shouldCheckUnlocks = true;
    }

    #endregion

    private void CheckUnlocks()
    {
        // Candidates are collected first because removing from _lockedLeaderboards while
        // enumerating it would throw.
        List<AbstractLeaderboard> leaderboardsToUnlock = new List<AbstractLeaderboard>();
        foreach (string leaderboardName in _lockedLeaderboards)
        {
            if (_leaderboards[leaderboardName].IsUnlocked)
            {
                leaderboardsToUnlock.Add(_leaderboards[leaderboardName]);
            }
        }

        foreach (AbstractLeaderboard leaderboard in leaderboardsToUnlock)
        {
            // Newly unlocked leaderboards start the same way as at initialization: Initialize with
            // the last-seen time, then queue at 0 for an immediate update.
            leaderboard.Initialize(_lastSeenTimestamp);
            _leaderboardUpdates.Push(0, leaderboard);
            _lockedLeaderboards.Remove(leaderboard.Id);
            RaiseLeaderboardUnlocked(leaderboard);
        }

        leaderboardsToUnlock.Clear();

        _shouldCheckUnlocks = false;
    }

    public AbstractLeaderboard GetLeaderboardById(string id)
    {
        AbstractLeaderboard leaderboard = null;
        // Returns null before initialization even though leaderboards exist from Awake onward, and
        // also for a null or unknown id.
        if (_initialized && _leaderboards != null)
        {
            if (id != null)
            {
                leaderboard = _leaderboards.GetOrDefault(id, null);
            }
        }

        return leaderboard;
    }

    public void ScheduleUpdateForLeaderboard(string id, long time)
    {
        // Only leaderboards parked by a negative Update return can be scheduled; ids already
        // queued or still locked are ignored, which keeps a leaderboard from entering the heap
        // twice.
        if (_inactiveLeaderboards.Contains(id))
        {
            AbstractLeaderboard leaderboard = GetLeaderboardById(id);
            if (leaderboard != null)
            {
                _leaderboardUpdates.Push(time, leaderboard);
                _inactiveLeaderboards.Remove(id);
            }
        }
    }

    #region some static creators

    public static AbstractLeaderboard ConstructLeaderboardWithData(ProtoAbstractLeaderboard leaderboardData)
    {
        if (leaderboardData is ProtoFauxPeriodicLeaderboard)
            return new FauxLeaderboard(leaderboardData as ProtoFauxPeriodicLeaderboard);

        if (leaderboardData is ProtoRealLeaderboard)
            return new RealLeaderboard(leaderboardData as ProtoRealLeaderboard);

        return null;
    }
    
    #endregion

    public static object GetEndtimeOfPeriodicLeaderboard(ProtoExpressionEvalContext evalContext, object[] args)
    {
        // Returns 0 when there is no manager, no such leaderboard, or the leaderboard is not
        // periodic; otherwise its next end timestamp.
        if (null == Instance)
        {
            return 0;
        }

        ProtoExpression.CheckArgCount("GetEndtimeOfPeriodicLeaderboard", args, "id");
        string id = Convert.ToString(args[0]);
        var lb = Instance.GetLeaderboardById(id);
        if (lb != null)
        {
            var periodicLb = lb as PeriodicLeaderboard;
            if (periodicLb != null)
            {
                return periodicLb.NextEndTimestamp;
            }
        }
        return 0;
    }

    #region IUserBlobCallbacks2 methods

    public BlobSaveDictionary GetBlobDataToSave()
    {
        // NOTE:  The lateSeenTimestamp is set to -1 when at the beginning of the session (until leaderboards are
        //        initialized).  So, for initialized sessions, it should never be -1 when this method is called since
        //        SVGameManager would call GetBlobDataToSave after SVGameManager_SessionComplete.  The only places 
        //        GetBlobDataToSave is called before initialization is this class when the leaderboard lock state is 
        //        being read from the blob.  In this case, if ever called, sending -1 is fine because the 
        //        _lastSeenTimestamp is already -1 (need to check client/server time anyway, so OK to lose value).
        BlobSaveDictionary data = new BlobSaveDictionary();
        data.Add(kLeaderboardsUnlockedKey, (int)_leaderboardLockState);
        data.Add(kLeaguesEnabledKey, _leaguesEnabled);
        // After initialization the current time is saved; before it, the restored or initial value
        // is written back unchanged.
        data.Add(kLastSeenSaveKey, (_initialized ? SVTime.CurrentUnix() : _lastSeenTimestamp));
        data.Add(kMaxLeagueEnabledKey, _maxLeagueId);
        data.Add(kWeeksDiamondEnabledKey, _weeksDiamond);

        BlobSaveDictionary leaderboardsData = new BlobSaveDictionary();
        
        foreach (AbstractLeaderboard leaderboard in _leaderboards.Values)
        {
            // Each leaderboard's data is nested under its id, which RestoreFromBlobData uses to
            // find it again.
            leaderboardsData.Add(leaderboard.Id, leaderboard.GetBlobDataToSave());
        }
        data.Add(kLeaderboardSaveKey, leaderboardsData);

        return data;
    }

    public void RestoreFromBlobData(Dictionary<string, object> ht)
    {
        // Load LeaderboardsUnlocked
        _leaderboardLockState = (LeaderboardLockState)ht.GetOrDefault(kLeaderboardsUnlockedKey, (int)LeaderboardLockState.NotInBlob);
        // Missing keys fall back to defaults: leagues disabled and last-seen -1, while max league
        // and diamond weeks keep their in-memory values.
        _leaguesEnabled = ht.GetOrDefault(kLeaguesEnabledKey, false);
        _lastSeenTimestamp = ht.GetOrDefault(kLastSeenSaveKey, -1L);
        _maxLeagueId = ht.GetOrDefault(kMaxLeagueEnabledKey, _maxLeagueId);
        _weeksDiamond = ht.GetOrDefault(kWeeksDiamondEnabledKey, _weeksDiamond);

        Dictionary<string, object> leaderboardsData = ht.GetDictionary<string, object>(kLeaderboardSaveKey);
        // Saved entries whose id has no configured leaderboard are ignored, and leaderboards
        // without an entry keep their current state.
        if (leaderboardsData != null && leaderboardsData.Count > 0)
        {
            foreach (AbstractLeaderboard leaderboard in _leaderboards.Values)
            {
                Dictionary<string, object> thisData = leaderboardsData.GetDictionary<string, object>(leaderboard.Id);
                if (thisData != null)
                {
                    leaderboard.RestoreFromBlobData(thisData);
                }
            }
        }
    }

    #endregion

    #region ProtoExpression functions

    [ProtoExpressionMethodTableSetup]
    static void ProtoExpressionInit()
    {
        // These names are what expressions call; each function checks its argument count before
        // reading args.
        ProtoExpression.RegisterFunction("getLeaderboardResultRank", "'leaderboardId'", getLeaderboardResultRank);
        ProtoExpression.RegisterFunction("getLeaderboardMatchmakingScore", "'leaderboardId'", getLeaderboardMatchmakingScore);
        ProtoExpression.RegisterFunction("getWRREngagementScore", null, getWRREngagementScore);
        ProtoExpression.RegisterFunction("areLeaguesEnabled", null, areLeaguesEnabled_function);
        ProtoExpression.RegisterFunction("getLeagueId", null, getLeagueId_function);
        ProtoExpression.RegisterFunction("getLeagueCategory", null, getLeagueCategory_function);
    }

    /// <summary>
    /// This function returns the rank of the user from the last leaderboard result.
    /// 
    /// It takes one argument of the type name of leaderboard "id"
    /// (ie. "weeklyEventTutorial" and "snoutMastery").
    /// 
    /// Note that the name used is the type, and not the leaderboard
    /// name set on the server.
    /// </summary>
    public static object getLeaderboardResultRank(ProtoExpressionEvalContext evalContext, object[] args)
    {
        // Gives -1 for an empty or non-string id, a missing manager, or a leaderboard that is not
        // real, including every call before initialization.
        ProtoExpression.CheckArgCount("getLeaderboardResultRank", args, "leaderboardId");
        string leaderboardId = args[0] as string;
        if (string.IsNullOrEmpty(leaderboardId))
        {
            return -1;
        }

        var lbManager = LeaderboardManager.Instance;
        if (lbManager != null)
        {
            AbstractLeaderboard lb = lbManager.GetLeaderboardById(leaderboardId);
            if (lb is RealLeaderboard)
            {
                return (lb as RealLeaderboard).GetLastResultRank();
            }
        }
        return -1;
    }

    /// <summary>
    /// Return the matchmaking score for the given leaderboard Id
    /// </summary>
    public static object getLeaderboardMatchmakingScore(ProtoExpressionEvalContext evalContext, object[] args)
    {
        // Uses the same -1 fallbacks as getLeaderboardResultRank.
        ProtoExpression.CheckArgCount("getLeaderboardMatchmakingScore", args, "leaderboardId");
        string leaderboardId = args[0] as string;
        if (string.IsNullOrEmpty(leaderboardId))
        {
            return -1;
        }

        var lbManager = LeaderboardManager.Instance;
        if (lbManager != null)
        {
            AbstractLeaderboard lb = lbManager.GetLeaderboardById(leaderboardId);
            if (lb is RealLeaderboard)
            {
                return (lb as RealLeaderboard).GetMatchmakingScore();
            }
        }

        return -1;
    }

    /// <summary>
    /// Return the previous week's engagement score from the EngagementTracker (which persists via blob.)
    /// </summary>
    public static object getWRREngagementScore(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("getWRREngagementScore", args);
        // For a fractional average the cast truncates toward zero, e.g. 7.9 becomes 7.
        return (int) EngagementTracker.Instance.WeeklyChallengeRollingAverage.PreviousAverage;
    }

    /// <summary>
    /// Requirement 4.4
    /// </summary>
    public static object areLeaguesEnabled_function(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("areLeaguesEnabled", args);
        return areLeaguesEnabled;
    }

    /// <summary>
    /// Requirement 4.8
    /// </summary>
    public static object getLeagueId_function(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("getLeagueId", args);
        // Null when there is no weekly challenge context, tournament or leaderboard, when leagues
        // are disabled, or when the league is not a real league.
        ProtoLeague league = GetCurrentLeague();

        ProtoRealLeague realLeague = league as ProtoRealLeague;
        if (realLeague != null)
        {
            return realLeague.id;
        }

        return null;
    }

    /// <summary>
    /// Requirement 4.8
    /// </summary>
    public static object getLeagueCategory_function(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("getLeagueCategory", args);
        ProtoLeague league = GetCurrentLeague();

        ProtoRealLeague realLeague = league as ProtoRealLeague;
        if (realLeague != null)
        {
            // The category is returned as an invariant string rather than its own type.
            return WellezoConvert.ToStringInvariant(realLeague.leagueCategory);
        }

        return null;
    }

    #endregion

    #region League Helper functions

    /// <summary>
    /// Sets when leaderboards are ready to be used at all.
    /// </summary>
    private void UpdateLeaderboardLockState()
    {
        // both leagues and Event Leaderboards must be setup for any to function 
        // anywhere in the game.

        if (_leaderboardLockState == LeaderboardLockState.NotInBlob)
        {
            // Initial set so that existing players get their leaderboards
            // added to their state immediately, since they have been 
            // unlocked since inception, while new players must reach the 
            // required level.
            if (SVLevelManager.Instance.Level >= 9)
            {
                // A save with no lock entry is resolved once: level 9 or above unlocks at once,
                // anything lower becomes Locked and then uses the configured unlock level below.
                _leaderboardLockState = LeaderboardLockState.Unlocked;
            }
            else
            {
                _leaderboardLockState = LeaderboardLockState.Locked;
            }
        }

        if (_leaderboardLockState != LeaderboardLockState.Unlocked)
        {
            // While locked, the Leaderboard_UnlockLevel setting decides; e.g. with the setting at
            // 12, a level 11 player stays Locked and reaching level 12 unlocks and re-evaluates
            // leagues.
            int leaderboardUnlockLevel = (int)PelneVexDatabase.GetSetting("Leaderboard_UnlockLevel");
            if (SVLevelManager.Instance.Level >= leaderboardUnlockLevel)
            {
                _leaderboardLockState = LeaderboardLockState.Unlocked;

                // check to see if we should turn on the leagues
                UpdateLeaguesEnabled();
            }
        }
    }

    public static bool areLeaderboardsUnlocked
    {
        get
        {
            // Requires the global on/off setting, a manager instance and the Unlocked state, with
            // the setting evaluated first on each read.
            return PelneVexDatabase.GetSetting("Leaderboard_OnOff").expressionValue.EvaluateOrDefault(false) && Instance != null && Instance._leaderboardLockState == LeaderboardLockState.Unlocked;
        }
    }

    public static bool areLeaguesUnlocked
    {
        get
        {
            bool force = true;
            // Comparing with true simply returns the setting's value, or false when it has no
            // value to evaluate.
            return PelneVexDatabase.GetSetting("Leaderboard_LeaguesOnOff").expressionValue.EvaluateOrDefault(false) == force;
        }
    }

    public static bool areLeaguesEnabled
    {
        get
        {
            // _leaguesEnabled changes only through UpdateLeaguesEnabled or a blob restore, and is
            // gated here by the global on/off setting.
            return PelneVexDatabase.GetSetting("Leaderboard_OnOff").expressionValue.EvaluateOrDefault(false) && Instance != null && Instance._leaguesEnabled;
        }
    }

    public static bool IsLeagueFTUEActive
    {
        get
        {
            if (areLeaguesEnabled)
            {
                // The league FTUE counts as active while leagues are enabled and the quest exists
                // but is not complete; a missing quest counts as inactive.
                var ftue = SVQuestManager.Instance.GetQuest(leagueQuestId);
                if (ftue != null && ftue.runtimeState != ProtoQuestState.Complete)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public void UpdateLeaguesEnabled()
    {
        bool temp = areLeaguesUnlocked;
        if (temp != _leaguesEnabled)
        {
            _leaguesEnabled = temp;
            // A save is requested only when the value changes, so calls that change nothing do not
            // trigger blob saves.
            SVGameManager.RequestSaveUserBlob();
        }
    }

    public static ProtoLeague GetCurrentLeague()
    {
        var activeEvent = WeeklyChallengeEventV2Manager.GetCurrentContext();
        if (activeEvent != null && activeEvent.Tournament != null && activeEvent.Tournament.Leaderboard != null && LeaderboardManager.areLeaguesEnabled)
        {
            // Each link is checked for null, and leagues must be enabled, before the current
            // league is read.
            return activeEvent.Tournament.Leaderboard.CurrentLeague;
        }
        return null;
    }

    public static bool InDiamondLeague()
    {
        ProtoRealLeague realLeague = GetCurrentLeague() as ProtoRealLeague;
        if (realLeague != null && realLeague.IsDiamondLeague())
            return true;

        return false;
    }
        
    public static ProtoLeague GetMaxLeague()
    {
        LeaderboardManager inst = Instance;
        // An empty stored id returns null with no fallback; the current league is used only when a
        // stored id names no known league.
        if (inst != null && !string.IsNullOrEmpty(inst._maxLeagueId))
        {
            ProtoLeague league = PelneVexDatabase.GetDataByTypeAndId<ProtoLeague>(inst._maxLeagueId);
            if (league != null)
            {
                return league;
            }
            
            league = GetCurrentLeague();
            if (league != null)
            {
                return league;
            }
        }
        return null;
    }

    public static void SetMaxLeague(ProtoLeague league)
    {
        LeaderboardManager inst = Instance;
        if (inst != null)
        {
            // Only memory is updated; the new id is written the next time GetBlobDataToSave runs.
            inst._maxLeagueId = league.id;
        }
    }

    public static int GetWeeksDiamond()
    {
        LeaderboardManager inst = Instance;
        if (inst != null)
        {
            return inst._weeksDiamond;
        }
        return 0;
    }

    public static void IncrementWeeksDiamond()
    {
        LeaderboardManager inst = Instance;
        if (inst != null)
        {
            // Memory only, like SetMaxLeague; the count reaches the blob at the next
            // GetBlobDataToSave.
            inst._weeksDiamond++;
        }
    }

    #endregion
}
