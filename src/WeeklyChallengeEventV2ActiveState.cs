/*
 * Runs the live week of the weekly challenge. On entry it schedules the start and almost-over
 * local notifications and defers progress checks until leaderboards are initialized. It then
 * subscribes to a three-second poll and to resource and leaderboard events. The poll advances a
 * saved clock that never moves backwards. Once the end time has passed and the tournament's final
 * scores and payout are ready with no dialog open, it counts the completion and triggers the end
 * of the challenge. Exit removes every subscription.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;
using QuestEventType = SVQuestEventType;

public class WeeklyChallengeEventV2ActiveState : EventV2State<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    /// <summary>
    /// True from entry until leaderboards report initialized; while set, the poll neither ends the
    /// challenge nor touches the tournament, and IsTimeForRewarding returns false.
    /// </summary>
    private bool _isWaitingForLeaderboard = false;
    
    private const string kNotifStart = "WRR_Start";
    private const string kNotifAlmostEnd = "WRR_Almost_Over";
    /// <summary>
    /// Hours before the end timestamp at which the almost-over notification fires.
    /// </summary>
    private const int kHoursUntilOver = 24;
    
    public override bool IsActiveForMeState { get { return true; } }
    public override bool IsActiveForAllState { get { return true; } }
    
    protected override void DoEnteringFromStorage()
    {
        DoEnteringInternal();
    }
    
    protected override void DoEntering()
    {
        DoEnteringInternal();
        // Only a fresh entry records the start milestone; restoring from storage does not.
        StatManager.Instance.TrackMilestone("WPC_Start", "1");
    }
    
    private void DoEnteringInternal()
    {
        //Set start unix timestamp if necessary
        if (_context.ChallengeStartTimestamp == -1)
        {
            // A start timestamp of -1 means this week is not set up yet, so thresholds are stored
            // and reported only in that case.
            _context.SetRewardThresholdSaveData();
            StatsForTierPointThresholds();
        }
        
        // Scheduled now from the saved end time, and again once leaderboards initialize.
        ScheduleNotifications();
        
        //Check whether leaderboards are initialized
        if (LeaderboardManager.Instance != null && LeaderboardManager.Instance.IsInitialized)
            LeaderboardManager_OnLeaderboardsInitialized();
        else
        {
            // The first progress check is deferred to the initialization callback, which also
            // clears this flag.
            _isWaitingForLeaderboard = true;
            LeaderboardManager.OnLeaderboardsInitialized += LeaderboardManager_OnLeaderboardsInitialized;
        }
        SVGameNotifications.PeriodicUpdate3Sec += CheckChallengeProgress;
        TormeVexNotifications.ResourceChanged += TormeVexNotifications_ResourceChanged;
        LeaderboardManager.OnLeaderboardScoresUpdated += LeaderboardManager_OnLeaderboardUpdated;
        LeaderboardManager.OnLeaderboardUnlocked += LeaderboardManager_OnLeaderboardUpdated;
        LeaderboardManager.OnLeaderboardStarted += LeaderboardManager_OnLeaderboardStarted;
    }
    
    private void ScheduleNotifications()
    {
        // Both notifications are removed before being set, so each call begins with neither of
        // them pending.
        LocalNotificationManager.Instance.RemoveLocalNotification(kNotifAlmostEnd);
        LocalNotificationManager.Instance.RemoveLocalNotification(kNotifStart);
        
        string title = ZLoc.T("App", kNotifStart);
        LocalNotif localNotif = new LocalNotif(kNotifStart, 2, title, _context.ChallengeEndTimestamp, "timer_feature_ready", "weekly_challenge");
        LocalNotificationManager.Instance.SetLocalNotification(localNotif);

        // Example: an end timestamp of 1,000,000 gives 1,000,000 - 60*60*24 = 913,600, exactly one
        // day earlier.
        long inTwentyFourHours = _context.ChallengeEndTimestamp - (60 * 60 * kHoursUntilOver);
        title = ZLoc.T("App", kNotifAlmostEnd);
        localNotif = new LocalNotif(kNotifAlmostEnd, 2, title, inTwentyFourHours, "timer_expiring", "weekly_challenge");
        LocalNotificationManager.Instance.SetLocalNotification(localNotif);
    }
    
    //Track the point thresholds for the week to use in calculating bell curve
    private void StatsForTierPointThresholds()
    {
        int[] thresholds = _context.GetRewardThresholdFromSaveData;
        if (thresholds != null)
        {
            // Each value is followed by a semicolon, e.g. thresholds {100, 250, 500} give
            // "100;250;500;".
            string thresholdsAsString = string.Empty;
            for (int i = 0; i < thresholds.Length; i++)
                thresholdsAsString += thresholds[i].ToString() + ";";
            StatManager.Instance.TrackCount("game_actions", "wpc", "tier_points", thresholdsAsString, 1);
        }
    }

    private void OnQuestEvent(string questId, QuestEventType type)
    {
    }

    private void CheckChallengeProgress()
    {
        // The saved last timestamp is a high-water mark: if the current time is earlier, the saved
        // value is used instead. Example: saved 5,000 and current 4,900 leave currUnix at 5,000.
        long currUnix = SVTime.CurrentUnixWithFeatureOffset(WeeklyChallengeEventV2Manager.FEATURE_TIME);
        if (_context.ChallengeLastTimestamp < currUnix)
            _context.ChallengeLastTimestamp = currUnix;
        else
            currUnix = _context.ChallengeLastTimestamp;

        if (!_isWaitingForLeaderboard)
        {
            if (currUnix > _context.ChallengeEndTimestamp)
            {
                if (ReadyForRewardFlow()) //Don't expire challenge until leaderboard final scores are available
                {
                    // The count is incremented before tracking, so the stat name carries the new
                    // count, e.g. the third completion tracks wpc_completed_3.
                    _context.TotalCompletions = _context.TotalCompletions + 1;
                    StatManager.Instance.TrackCount("game_stats", "wpc_completion", "wpc_completed_" + _context.TotalCompletions, 1);
                    _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.EndChallenge);
                }
            }

            // Tournament upkeep runs on every poll once leaderboards are ready, whether or not the
            // week has ended.
            if (_context.Tournament != null)
            {
                _context.Tournament.TryScheduleNotifications();
                _context.Tournament.CheckInitialize();
            }
        }
    }

    private bool ReadyForRewardFlow()
    {
        // True only when a tournament with a leaderboard needs payout, its final scores are
        // present and no dialog is open. Missing final scores are requested and false is returned,
        // so a later poll retries. Without a tournament that needs payout it returns false.
        if (_context.Tournament != null && _context.Tournament.Leaderboard != null && _context.Tournament.NeedsPayout)
        {
            if (_context.Tournament.NeedFinalScores())
            {
                _context.Tournament.GetFinalScores();
                return false;
            }
            else if (SVUIManager.Instance.AnyOpenDialogs())
                return false;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same high-water clock as the poll and stores the newer time. It compares only
    /// against the end time and does not check final scores or open dialogs.
    /// </summary>
    public bool IsTimeForRewarding()
    {
        long currUnix = SVTime.CurrentUnixWithFeatureOffset(WeeklyChallengeEventV2Manager.FEATURE_TIME);
        if (_context.ChallengeLastTimestamp < currUnix)
            _context.ChallengeLastTimestamp = currUnix;
        else
            currUnix = _context.ChallengeLastTimestamp;

        if (!_isWaitingForLeaderboard && currUnix > _context.ChallengeEndTimestamp)
            return true;

        return false;
    }
    
    //Resource changed listener that handles updating leaderboard
    private void TormeVexNotifications_ResourceChanged (string inventoryName, string itemName, int amount, int delta, bool updateHud=true)
    {
        // Each resource change sets the tournament score from the context's current event points
        // rather than adding the delta.
        if (_context.Tournament != null && _context.Tournament.IsActive)
            _context.Tournament.CurrentScore = _context.getCurrentEventPoints();
    }

    private void LeaderboardManager_OnLeaderboardUpdated(string id, AbstractLeaderboard leaderboard)
    {
        // Only events for this week's tournament leaderboard reschedule; other leaderboards are
        // ignored.
        if (_context.Tournament != null && _context.Tournament.Leaderboard == leaderboard)
            _context.Tournament.ScheduleNotifications();
    }

    private void LeaderboardManager_OnLeaderboardStarted(string id, AbstractLeaderboard leaderboard)
    {
        if (_context.Tournament != null && _context.Tournament.Leaderboard == leaderboard)
        {
            ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "WeeklyChallenge_GEM_Info_Tournament_Started"), 2);
        }
    }
    
    private void LeaderboardManager_OnLeaderboardsInitialized()
    {
        // Unsubscribes itself so it runs once. It is also called directly from entry when
        // leaderboards are already ready.
        LeaderboardManager.OnLeaderboardsInitialized -= LeaderboardManager_OnLeaderboardsInitialized;
        _isWaitingForLeaderboard = false;
        
        ScheduleNotifications();
        CheckChallengeProgress();
    }

    /// <summary>
    /// Removes every handler added on entry, including an initialization handler that may still be
    /// pending.
    /// </summary>
    protected override void DoExiting()
    {
        SVGameNotifications.PeriodicUpdate3Sec -= CheckChallengeProgress;
        TormeVexNotifications.ResourceChanged -= TormeVexNotifications_ResourceChanged;
        LeaderboardManager.OnLeaderboardsInitialized -= LeaderboardManager_OnLeaderboardsInitialized;
        LeaderboardManager.OnLeaderboardScoresUpdated -= LeaderboardManager_OnLeaderboardUpdated;
        LeaderboardManager.OnLeaderboardUnlocked -= LeaderboardManager_OnLeaderboardUpdated;
        LeaderboardManager.OnLeaderboardStarted -= LeaderboardManager_OnLeaderboardStarted;
    }
}
