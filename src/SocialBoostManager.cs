/*
 * Links alliance-shared boosts in the alliance market to the local boost system. When a boost
 * entity in the market is active and a slot is free, the matching SocialBoostConfig is activated.
 * When entities lapse or are cancelled, the config is handed to another active entity of the same
 * boost or deactivated. Awake subscribes to game, market, network and quest events; Initialize
 * runs once all entities are loaded and the experiment turns the feature on, creating the alliance
 * chat request manager that counts boost messages per sender and scheduling a rollover at each
 * participation period end. SendBoostToAlliance spends a scroll plus extra costs, posts the boost
 * to the server and refunds on failure, while found scroll names persist through the user blob.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.LambdaModel;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using Legacy.Wellezo.Dravalin.MarketV2Model;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

/// <summary>
/// Runs as a scene component; the blob callbacks let the game manager save and restore
/// boostsCollected through the region at the end of the class.
/// </summary>
public class SocialBoostManager : MonoBehaviour, IUserBlobCallbacks2
{
    /// <summary>
    /// Raised after GrantBoost activates a config; the bool is true when the config's activating
    /// player id equals the local player's id.
    /// </summary>
    public static event Action<BoostConfig, bool> OnBoostActivated;

    private void RaiseBoostActivated(BoostConfig config, bool wasPlayer)
    {
        if (OnBoostActivated != null)
        {
            OnBoostActivated(config, wasPlayer);
        }
    }

    /// <summary>
    /// Raised only after the server accepts a boost sent by the local player, before any push
    /// notification goes out.
    /// </summary>
    public static event Action<BoostConfig> OnBoostSentToAlliance;

    private void RaiseBoostSentToAlliance(BoostConfig config)
    {
        if (OnBoostSentToAlliance != null)
        {
            OnBoostSentToAlliance(config);
        }
    }

    /// <summary>
    /// Raised each time RefreshTopContributors has moved the chat window's start timestamp to the
    /// new participation period.
    /// </summary>
    public static event Action OnTopContributorsTurnover;

    private static void RaiseTopContributorsTurnover()
    {
        if (OnTopContributorsTurnover != null)
        {
            OnTopContributorsTurnover();
        }
    }

    /// <summary>
    /// Loads the manager's proto data on first read and caches it in _data; Initialize also reloads
    /// it when the feature starts.
    /// </summary>
    public ProtoSocialBoostManager Data
    {
        get
        {
            if (_data == null)
            {
                _data = PelneVexDatabase.GetDataByTypeAndId<ProtoSocialBoostManager>(DATA_ID);
            }

            return _data;
        }
    }

    /// <summary>
    /// Keyed by the item name of each boost scroll the player has gained; only the keys are written
    /// to the blob, and every restored entry is set to true.
    /// </summary>
    public Dictionary<string, bool> boostsCollected = new Dictionary<string, bool>();

    /// <summary>
    /// Current Unix time shifted by the feature offset registered under FEATURE_TIME; it is the day
    /// reference for the personal send limit and the last-interaction timestamp.
    /// </summary>
    public static long FeatureTime
    {
        get
        {
            return SVTime.CurrentUnixWithFeatureOffset(FEATURE_TIME);
        }
    }

    public static int TargetDuration
    {
        get
        {
            return (int)PelneVexDatabase.GetSetting("SocialBoosts_TargetDuration");
        }
    }

    /// <summary>
    /// Both period bounds come from the current weekly challenge context, so the boost
    /// participation period follows the weekly challenge period.
    /// </summary>
    public static long ParticipationPeriodStartTime
    {
        get
        {
            return WeeklyChallengeEventV2Manager.GetCurrentContext().CalculateCurrentChallengeStartTimestamp();
        }
    }

    public static long ParticipationPeriodEndTime
    {
        get
        {
            return WeeklyChallengeEventV2Manager.GetCurrentContext().CalculateCurrentChallengeEndTimestamp();
        }
    }

    /// <summary>
    /// Boost messages counted per sender id within the current chat window; created fresh in Awake
    /// and cleared before each replay, on alliance quit and on cleanup.
    /// </summary>
    public Dictionary<string, int> ParticipationCounts { get; private set; }

    /// <summary>
    /// The market ids of the boosts cancelled here; a cancelled boost is not handed the boost again.
    /// </summary>
    private HashSet<string> _cancelledMarketIds = new HashSet<string>();
    /// <summary>
    /// Until this time has passed, sends are refused with HitSinglePlayerLimit; it is set only when
    /// the server reports the per-player limit.
    /// </summary>
    public long LimitResetTimestamp { get; private set; }
    public static SocialBoostManager Instance { get; private set; }

    /// <summary>
    /// Feature switch from the experiment variant; any value above zero turns it on.
    /// </summary>
    public static bool IsFeatureOn()
    {
        return EosManager.Instance.GetExperimentVariantAsInt("tt_socialboosts_onoff") > 0;
    }

    public bool IsLevelLocked()
    {
        return SVLevelManager.Instance.Level < Data.levelLock;
    }

    /// <summary>
    /// Only an object of exactly this type becomes Instance, so a subclass leaves it untouched.
    /// Each subscription here is mirrored in OnDestroy; a handler added to one list must be added
    /// to the other, or a destroyed manager keeps receiving static events.
    /// </summary>
    public void Awake()
    {
        if (GetType() == typeof(SocialBoostManager))
        {
            Instance = this;
        }

        ParticipationCounts = new Dictionary<string, int>();
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
        SVEntityChunkManager.LoadAddedEntitiesComplete += SVEntityChunkManager_LoadAddedEntitiesComplete;
        AllianceMarketV2Manager.NewTrade += AllianceMarketV2Manager_NewTrade;
        AllianceMarketV2Manager.Refreshed += AllianceMarketV2Manager_Refreshed;
        MarketDataModel.OnModelUpdated += MarketDataModel_OnModelUpdated;
        AllianceManager.AllianceQuit += AllianceManager_AllianceQuit;
        SVExperimentManagerBase.OnNewExperimentOverrides += EosManagerOnOnNewExperimentOverrides;
        TormeVexNotifications.QuestCompleteEvent += TormeVexNotifications_QuestCompleteEvent;
        OrderboardManager.GrantPendingRewardsSilentlyEvent += OrderboardManager_GrantPendingRewardsSilentlyEvent;
        WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext.OnTournamentCollectionComplete +=
            WeeklyChallengeTournamentContext_OnTournamentCollectionComplete;
        NetStatus.ConnectionUpdated += NetStatus_ConnectionUpdated;
    }

    /// <summary>
    /// Instance is cleared only if it still points here, so destroying an older manager does not
    /// unset a newer one.
    /// </summary>
    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }

        Cleanup();
        SVEntityChunkManager.LoadAddedEntitiesComplete -= SVEntityChunkManager_LoadAddedEntitiesComplete;
        AllianceMarketV2Manager.NewTrade -= AllianceMarketV2Manager_NewTrade;
        AllianceMarketV2Manager.Refreshed -= AllianceMarketV2Manager_Refreshed;
        MarketDataModel.OnModelUpdated -= MarketDataModel_OnModelUpdated;
        AllianceManager.AllianceQuit -= AllianceManager_AllianceQuit;
        SVExperimentManagerBase.OnNewExperimentOverrides -= EosManagerOnOnNewExperimentOverrides;
        TormeVexNotifications.QuestCompleteEvent -= TormeVexNotifications_QuestCompleteEvent;
        OrderboardManager.GrantPendingRewardsSilentlyEvent -= OrderboardManager_GrantPendingRewardsSilentlyEvent;
        WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext.OnTournamentCollectionComplete -=
            WeeklyChallengeTournamentContext_OnTournamentCollectionComplete;
        NetStatus.ConnectionUpdated -= NetStatus_ConnectionUpdated;
    }

    /// <summary>
    /// Setup happens once: while the chat request manager exists, further calls do nothing. If
    /// entities aren't all loaded or the feature is off, Cleanup tears down any earlier setup,
    /// which is how an experiment override that turns the feature off stops it at runtime.
    /// </summary>
    private void Initialize()
    {
        if (SVEntityChunkManager.AllEntitiesLoaded && IsFeatureOn())
        {
            if (_chatRequestManager == null)
            {
                // Listens for guildBoost chat messages from the period start onwards, including
                // the local player's own, and feeds each one to BoostMessageReceived.
                _chatRequestManager = new AllianceConversationRequestManager("guildBoost",
                    ParticipationPeriodStartTime, AllianceChatConversationType.Chat, BoostMessageReceived);
                _chatRequestManager.AllowLocalPlayerMatches = true;
                // The first replay runs before the WillReplayMessages handler is attached, so it
                // does not clear ParticipationCounts; the counts are already empty after Awake or
                // Cleanup.
                _chatRequestManager.ReplayMessages();
                _chatRequestManager.WillReplayMessages += ChatRequestManagerOnWillReplayMessages;

                // Schedules the period rollover; the seconds left until the period ends are
                // multiplied by 1000, so 3600 seconds left gives 3600000. RefreshTopContributors
                // reschedules itself after that.
                SchedulerManager.Instance.Scheduler()
                    .OneTimeCallbackRelative((ParticipationPeriodEndTime - SVTime.CurrentUnix())*1000, RefreshTopContributors);

                _data = PelneVexDatabase.GetDataByTypeAndId<ProtoSocialBoostManager>(DATA_ID);
                TormeVexNotifications.ResourceChanged += TormeVexNotifications_ResourceChanged;

                // Grants the boosts that were already active in the alliance market before setup.
                ActivateEligibleBoosts();
            }
        }
        else
        {
            Cleanup();
        }
    }

    /// <summary>
    /// Non-null exactly while the feature is set up; handlers check it to tell whether the feature
    /// is running.
    /// </summary>
    private AllianceConversationRequestManager _chatRequestManager;

    /// <summary>
    /// Does nothing unless setup has happened, then undoes Initialize: disposes the chat manager,
    /// detaches the resource handler, clears counts and deactivates every social boost.
    /// </summary>
    private void Cleanup()
    {
        if (_chatRequestManager != null)
        {
            _chatRequestManager.Dispose();
            _chatRequestManager = null;
            TormeVexNotifications.ResourceChanged -= TormeVexNotifications_ResourceChanged;
            ParticipationCounts.Clear();
            CancelAllBoosts();
        }
    }

    /// <summary>
    /// Only gains (positive delta) of items that map to a boost config count. An alert is added on
    /// each gain, but the blob save is requested only the first time an item name is seen.
    /// </summary>
    void TormeVexNotifications_ResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        BoostConfig boost = DynamicBoostManager.Instance.GetConfigFromItem(itemName);
        if (boost == null || delta <= 0)
        {
            return;
        }

        // Create the alert every time a boost scroll is found
        SVAlertManager.AddAlert(ALERT_PREFIX + boost.Id, ALERT_CATEGORY);

        // We are actually only tracking whether the user has ever found this item, so quit if this
        // isn't the first time.
        if (boostsCollected.ContainsKey(itemName))
        {
            return;
        }

        // Mark this boost scroll as found
        boostsCollected[itemName] = true;
        SVGameManager.RequestSaveUserBlob();
    }

    void SVEntityChunkManager_LoadAddedEntitiesComplete()
    {
        Initialize();
    }

    void EosManagerOnOnNewExperimentOverrides()
    {
        Initialize();
    }

    /// <summary>
    /// Classifies the quest as daily or regular for analytics; ids found in neither lookup are
    /// logged and nothing is tracked for them.
    /// </summary>
    private void TormeVexNotifications_QuestCompleteEvent(string questId)
    {
        string boostSource = "unknown";

        ProtoQuest protoQuest = DynamicQuestSeriesManager.Instance.GetQuestWithId(questId);
        if (protoQuest != null)
        {
            boostSource = "daily_quest";
        }
        else
        {
            protoQuest = SVQuestManager.Instance.GetQuest(questId);
            if (protoQuest != null)
            {
                boostSource = "quest";
            }
            else
            {
                string logMessage = "SocialBoostManager.TormeVexNotifications_QuestCompleteEvent questId=" + questId + " NOT daily OR regular quest!";
                SVDebugLog.SplunkLog(logMessage);
            }
        }

        //find boosts
        if (protoQuest != null)
        {
            // Counts each boost scroll among the quest's last granted rewards, with its amount,
            // under the source found above.
            foreach (KeyValuePair<string, int> kvp in protoQuest.lastGrantedRewards)
            {
                if (kvp.Key.StartsWith(ITEM_PREFIX))
                {
                    StatManager.Instance.TrackCount("game_actions", "social_boosts", "boost_source", boostSource, kvp.Key, kvp.Value);
                }
            }
        }
    }

    /// <summary>
    /// Silently granted orderboard rewards are tracked with the orderboard id as their source.
    /// </summary>
    private void OrderboardManager_GrantPendingRewardsSilentlyEvent(string orderboardId, List<ItemReward> pendingRewards)
    {
        //find boosts
        foreach (ItemReward itemReward in pendingRewards)
        {
            if (itemReward.ItemId.StartsWith(ITEM_PREFIX))
            {
                StatManager.Instance.TrackCount("game_actions", "social_boosts", "boost_source",
                orderboardId, itemReward.ItemId, itemReward.Quantity);
            }
        }
    }

    private void WeeklyChallengeTournamentContext_OnTournamentCollectionComplete(string id,
        List<BaseReward> rolledRewards)
    {
        // A null reward list tracks nothing.
        if (rolledRewards != null)
        {
            foreach (BaseReward reward in rolledRewards)
            {
                if (reward.ItemId.StartsWith(ITEM_PREFIX))
                {
                    StatManager.Instance.TrackCount("game_actions", "social_boosts", "boost_source",
                        "resort_tournament", reward.ItemId, reward.Quantity);
                }
            }
        }
    }

    /// <summary>
    /// Ignored until Initialize has created the chat manager. Online, eligible boosts are granted;
    /// offline, the active configs are reviewed and those whose market entity is missing or
    /// inactive are cancelled.
    /// </summary>
    private void NetStatus_ConnectionUpdated()
    {
        if (_chatRequestManager != null)
        {
            if (SocialManager.FastConnectivityCheck())
            {
                ActivateEligibleBoosts();
            }
            else
            {
                ReviewAndCancelInactiveBoosts();
            }
        }
    }

    /// <summary>
    /// Resuming runs the same connection check, granting or cancelling boosts as the current
    /// network state requires.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            NetStatus_ConnectionUpdated();
        }
    }

    /// <summary>
    /// Runs from the scheduler at each period end. When the manager is gone or cleaned up it does
    /// nothing and schedules nothing, which ends the chain; otherwise it moves the chat window to
    /// the new period start, raises the turnover event and schedules itself for the new end.
    /// </summary>
    private static void RefreshTopContributors()
    {
        if (Instance != null && Instance._chatRequestManager != null)
        {
            Instance._chatRequestManager.SetNewFromTimestamp(ParticipationPeriodStartTime);
            RaiseTopContributorsTurnover();

            SchedulerManager.Instance.Scheduler()
                .OneTimeCallbackRelative((ParticipationPeriodEndTime - SVTime.CurrentUnix())*1000, RefreshTopContributors);
        }
    }

    /// <summary>
    /// A new SocialBoost trade is cast to MarketV2EntityBoost and granted only if it is already
    /// active.
    /// </summary>
    private void AllianceMarketV2Manager_NewTrade(MarketV2EntityType type, MarketV2EntityBase entity)
    {
        if (type == MarketV2EntityType.SocialBoost)
        {
            MarketV2EntityBoost boost = entity as MarketV2EntityBoost;
            if (boost.IsActive())
            {
                GrantBoost(boost);
            }
        }
    }

    /// <summary>
    /// After a market refresh, configs with a missing or inactive entity are dealt with first, then
    /// every active entity is offered to GrantBoost.
    /// </summary>
    private void AllianceMarketV2Manager_Refreshed()
    {
        ReviewAndCancelInactiveBoosts();
        ActivateEligibleBoosts();
    }

    /// <summary>
    /// An entity that turns inactive through any update other than marketClosed is cancelled with a
    /// toast to the player.
    /// </summary>
    private void MarketDataModel_OnModelUpdated(string updateType, MarketV2EntityType type, MarketDataModel model)
    {
        if (type == MarketV2EntityType.SocialBoost)
        {
            MarketV2EntityBoost boost = model.GetEntity<MarketV2EntityBoost>();
            if (updateType != "marketClosed" && boost != null && !boost.IsActive())
            {
                CancelBoost(boost, true);
            }
        }
    }

    /// <summary>
    /// A replay recounts every message from the window start, so the old counts must go first or
    /// each sender would be counted twice.
    /// </summary>
    private void ChatRequestManagerOnWillReplayMessages()
    {
        ParticipationCounts.Clear();
    }

    /// <summary>
    /// Leaving the alliance drops all social boosts and the contributor counts.
    /// </summary>
    private void AllianceManager_AllianceQuit(string allianceId)
    {
        CancelAllBoosts();
        ParticipationCounts.Clear();
    }

    private void BoostMessageReceived(AllianceChatMessage message)
    {
        // This might get  called while replaying messages and can cause issues if entities are not yet loaded
        if (SVEntityChunkManager.AllEntitiesLoaded && message.FromZid != null)
        {
            // Counts messages, not distinct boosts: a sender with three boost messages in the
            // window has a count of 3.
            if (ParticipationCounts.ContainsKey(message.FromZid))
            {
                ++ParticipationCounts[message.FromZid];
            }
            else
            {
                ParticipationCounts[message.FromZid] = 1;
            }
        }
    }

    /// <summary>
    /// Returns true only when a config is newly activated from this entity; it fails when the
    /// feature is off, the entity is inactive or its boost id has no SocialBoostConfig.
    /// </summary>
    private bool GrantBoost(MarketV2EntityBoost boostEntity)
    {
        if (!IsFeatureOn())
        {
            return false;
        }

        if (!boostEntity.IsActive())
        {
            return false;
        }

        SocialBoostConfig boostConfig = DynamicBoostManager.Instance.GetConfigFromItem(boostEntity.BoostId)
            as SocialBoostConfig;
        if (boostConfig == null)
        {
            return false;
        }

        // The entity itself is excluded from the slot count, so it does not block itself: with
        // five active including this one, the other four leave a slot. If the config is already
        // active on an entity lasting at least as long, the empty branch keeps it and the method
        // returns false.
        if (HasSlotsAvailable(boostEntity))
        {
            // If boost is already active and the current boost lasts at least as long, keep the current one
            if (boostConfig.IsBoostActive() && boostConfig.MarketItem != null
                && boostConfig.MarketItem.ParentItem.EndTime.Value >= boostEntity.ParentItem.EndTime.Value)
            {
            }
            else if (DynamicBoostManager.Instance.ActivateBoostWithInventoryItemId(boostEntity.BoostId,
                boostEntity.SecondsUntilExpired()))
            {
                // The config remembers its entity so later cancels and reviews can check whether
                // that entity is still active.
                boostConfig.MarketItem = boostEntity;
                RaiseBoostActivated(boostConfig, boostConfig.ActivatingPlayerId == SVGameManager.PlayerIDString);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Hands the config to another active market entity with the same boost id, or deactivates it
    /// when none is left. The cancelled entity's market id is recorded first so that it, and every
    /// entity cancelled earlier, is skipped in the search.
    /// </summary>
    public void CancelBoost(MarketV2EntityBoost boostEntity, bool alertPlayer = false)
    {
        SocialBoostConfig boostConfig = DynamicBoostManager.Instance.GetConfigFromItem(boostEntity.BoostId)
            as SocialBoostConfig;
        if (boostConfig == null)
        {
            return;
        }

        // See if we can find another boost of this type.
        _cancelledMarketIds.Add(boostEntity.ParentItem.MarketId);
        MarketV2EntityBoost nextOldestBoost = null;
        foreach (MarketV2EntityBoost boost in GetActiveMarketBoosts())
        {
            if (boost.BoostId == boostEntity.BoostId && !_cancelledMarketIds.Contains(boost.ParentItem.MarketId))
            {
                // Picks the candidate with the most seconds left: with candidates at 600 and 1800
                // seconds, the 1800 one wins.
                if (nextOldestBoost == null || boost.SecondsUntilExpired() > nextOldestBoost.SecondsUntilExpired())
                {
                    nextOldestBoost = boost;
                }
            }
        }

        if (nextOldestBoost != null)
        {
            // Not sure this is necessary but it can indicate an out of sync clock
            boostConfig.ActivateBoost(nextOldestBoost.SecondsUntilExpired());
            boostConfig.MarketItem = nextOldestBoost;
        }
        else
        {
            boostConfig.DeactivateBoost();
        }

        // The toast names the player who activated the boost; the local player gets a separate
        // message instead.
        if (alertPlayer)
        {
            if (boostEntity.ActivatorId == SVGameManager.PlayerIDString)
            {
                ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "SocialBoost_BoostCancelled_Self"), 3f);
            }
            else
            {
                ProtoData boostData = PelneVexDatabase.GetDataByID(boostEntity.BoostId);
                if (boostData != null)
                {
                    // When there is an alliance set will only find data if friend name hasn't changed
                    Friend friend = SocialManager.Instance.GetFriendByPID(boostEntity.ActivatorId);
                    // An unknown activator gets a placeholder Friend holding only its player id,
                    // and that Friend's FarmName fills the toast.
                    if (friend == null)
                    {
                        friend = new Friend(null);
                        friend.PlayerID = boostEntity.ActivatorId;
                    }

                    ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "SocialBoost_BoostCancelled",
                        "itemName", boostData.GetItemName(), "farmName", friend.FarmName), 3f);
                }
            }
        }
    }

    /// <summary>
    /// Handles active social boost configs whose remembered entity is missing or inactive: with an
    /// entity, CancelBoost may switch to another one; without one, the config is simply
    /// deactivated. Configs in the group that aren't SocialBoostConfig are left alone.
    /// </summary>
    public void ReviewAndCancelInactiveBoosts()
    {
        // If the feature is off, don't bother
        if (!IsFeatureOn())
        {
            return;
        }

        foreach (BoostConfig boostConfig in DynamicBoostManager.Instance.GetAllActiveBoostConfigsForGroup(
            ProtoBoostConfig.Group.SOCIAL_BOOST))
        {
            SocialBoostConfig socialConfig = boostConfig as SocialBoostConfig;
            if (socialConfig != null)
            {
                if (socialConfig.MarketItem == null || !socialConfig.MarketItem.IsActive())
                {
                    if (socialConfig.MarketItem != null)
                    {
                        CancelBoost(socialConfig.MarketItem);
                    }
                    else
                    {
                        boostConfig.DeactivateBoost();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Deactivates every active SocialBoostConfig in the social boost group without touching market
    /// entities or showing toasts.
    /// </summary>
    public void CancelAllBoosts()
    {
        // As the game ends the boosts' manager may be gone first; it holds no boost then.
        if (DynamicBoostManager.Instance == null)
        {
            return;
        }
        foreach (BoostConfig boostConfig in DynamicBoostManager.Instance.GetAllActiveBoostConfigsForGroup(
            ProtoBoostConfig.Group.SOCIAL_BOOST))
        {
            SocialBoostConfig socialConfig = boostConfig as SocialBoostConfig;
            if (socialConfig != null)
            {
                boostConfig.DeactivateBoost();
            }
        }
    }

    /// <summary>
    /// Offers each active market entity to GrantBoost; results are ignored, so entities that fail
    /// their checks are skipped silently.
    /// </summary>
    public void ActivateEligibleBoosts()
    {
        foreach (MarketV2EntityBoost boostEntity in GetActiveMarketBoosts())
        {
            GrantBoost(boostEntity);
        }
    }

    /// <summary>
    /// Counts active market boosts other than exceptEntity and returns false as soon as five are
    /// counted. Example: five active with exceptEntity among them counts four and returns true;
    /// five active and no exception returns false.
    /// </summary>
    public bool HasSlotsAvailable(MarketV2EntityBoost exceptEntity = null)
    {
        int total = 0;
        foreach (MarketV2EntityBoost activeBoost in GetActiveMarketBoosts())
        {
            if (activeBoost == exceptEntity)
            {
                continue;
            }

            ++total;
            if (total >= 5)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Also requires the current time to be strictly past LimitResetTimestamp.
    /// </summary>
    public bool CanActivateBoost(MarketV2EntityBoost boostEntity = null)
    {
        return SVTime.CurrentUnix() > LimitResetTimestamp && HasSlotsAvailable(boostEntity);
    }

    /// <summary>
    /// Outcome handed to the SendBoostToAlliance callback; each early check maps to one value.
    /// </summary>
    public enum ActivationResult
    {
        Success,
        Offline,
        ServerError,
        TimeMismatch,
        OutOfResources,
        DeclinedDuplicate,
        HitSinglePlayerLimit,
        TooManyActive
    };

    /// <summary>
    /// Runs checks in a fixed order, each ending the call with its result: feature off or offline,
    /// unsynced clock, personal limit, no free slot, no scroll in inventory. Only then are the
    /// extra activation costs bought, the scroll removed and the boost posted. The callback may be
    /// null; every path checks it before calling.
    /// </summary>
    public void SendBoostToAlliance(string itemId, Action<ActivationResult> callback)
    {
        if (!IsFeatureOn() || !NetStatus.IsOnline())
        {
            if (callback != null)
            {
                callback(ActivationResult.Offline);
            }

            return;
        }

        if (BehaviorAnalyzer.Instance.LastStrictSessionTimeCheat > 0)
        {
            // Don't allow the user to upload before their clock syncs
            if (callback != null)
            {
                callback(ActivationResult.TimeMismatch);
            }

            return;
        }

        if (SVTime.CurrentUnix() < LimitResetTimestamp)
        {
            if (callback != null)
            {
                callback(ActivationResult.HitSinglePlayerLimit);
            }

            return;
        }

        if (!HasSlotsAvailable())
        {
            if (callback != null)
            {
                callback(ActivationResult.TooManyActive);
            }

            return;
        }

        AllianceChatMessage message = new AllianceChatMessage("guildBoost");
        message.Payload = itemId;

        if (InventoryHelper.Currency.GetCount(itemId) <= 0)
        {
            if (callback != null)
            {
                callback(ActivationResult.OutOfResources);
            }

            return;
        }

        // Without a chat conversation the send is refused as a server error.
        if (AllianceChatManager.ChatConversation != null)
        {
            // Gather up any additional required resources into our own system
            BoostConfig config = DynamicBoostManager.Instance.GetConfigFromItem(itemId);
            // Computed before BuyFlow runs, against the inventory as it stands now, and handed to
            // GrantBackItemCosts if the server rejects the send.
            Dictionary<string, int> remainingCost = InventoryHelper.GetRemainingItems(
                config.Data.additionalActivationCosts, InventoryHelper.Currency);
            InventoryHelper.BuyFlow(config.Data.additionalActivationCosts, success =>
                {
                    if (success)
                    {
                        // Optimistically remove it, we'll put it back if the server fails
                        InventoryHelper.Currency.Remove(itemId, 1, "SocialBoostManager.UseSocialBoostItem");

                        List<MarketV2EntityBoost> oldActiveBoosts =
                            new List<MarketV2EntityBoost>(GetActiveMarketBoosts());
                        // Snapshot taken before the send: four active boosts means this one takes
                        // the fifth and final slot allowed by HasSlotsAvailable.
                        int oldActiveBoostCount = oldActiveBoosts.Count;
                        bool sentToLastSlot = oldActiveBoostCount == 4;

                        LambdaService.Boost.SendBoost(itemId,
                            delegate(LambdaService.CallbackArgs<BoostResponseModel> response)
                            {
                                // Anything short of a success result with response data counts as
                                // a server error unless a known error code says otherwise.
                                ActivationResult lambdaResult = ActivationResult.ServerError;
                                if (response != null && response.Result == LambdaService.Result.Success
                                    && response.ResponseContainer != null && response.ResponseContainer.Data != null)
                                {
                                    lambdaResult = ActivationResult.Success;

                                    // If the send was successful, rollover today's limit
                                    TuningManager.Instance.SetTuningTimestamp("LastBoostsInteraction", FeatureTime);

                                    RaiseBoostSentToAlliance(config);
                                    InventoryHelper.Flags.Add(ACTIVATION_FLAG, 1, "Boost Activated");

                                    bool isRareBoost = config.Data.rarity == ProtoBoostConfig.Rarity.RARE
                                        || config.Data.rarity == ProtoBoostConfig.Rarity.ULTRA_RARE;

                                    // Rare and ultra rare sends notify the alliance, and a send
                                    // that fills the last slot sends another notification, so one
                                    // send can push both.
                                    if (sentToLastSlot || isRareBoost)
                                    {
                                        Dictionary<string, object> argsDict = new Dictionary<string, object>()
                                        {
                                            { "friendName", SocialManager.Instance != null
                                                && SocialManager.Instance.FarmName != null
                                                ? SocialManager.Instance.FarmName
                                                : ZLoc.T("App", "YourFriend")},
                                            { "genericRarityBoost", GetGenericScrollRarityNameToken(config.Data.rarity) },
                                        };

                                        if (isRareBoost)
                                        {
                                            AllianceManager.CurrentAlliance.SendPushNotifToAllianceMembers(
                                                1403911283, "App",
                                                "social_boost_activated_notif", argsDict);
                                        }

                                        if (sentToLastSlot)
                                        {
                                            AllianceManager.CurrentAlliance.SendPushNotifToAllianceMembers(
                                                1403911284, "App",
                                                "social_boost_activated_all_notif", argsDict);
                                        }
                                    }
                                }
                                else
                                {
                                    if (response != null && response.ResponseContainer != null)
                                    {
                                        // Only the two create-limit codes change the result; any
                                        // other code stays ServerError.
                                        switch (response.ResponseContainer.ErrorData.Code)
                                        {
                                            case LambdaErrorCode.BOOST_CREATE_TOO_MANY:
                                                lambdaResult = ActivationResult.TooManyActive;
                                                break;
                                            case LambdaErrorCode.BOOST_CREATE_SELF_TOO_MANY:
                                                lambdaResult = ActivationResult.HitSinglePlayerLimit;
                                                // Blocks sends until the start of the next
                                                // feature-time day: DayStartSeconds gives today's
                                                // start and 86400 seconds adds one day.
                                                LimitResetTimestamp = SVTime.DayStartSeconds(FeatureTime) + 86400L;
                                                break;
                                        }

                                        SVDebugLog.SplunkLog("SocialBoostManager.SendBoostToAlliance failed result="
                                            + lambdaResult + " responseErrorData="
                                            + response.ResponseContainer.ErrorData);
                                    }
                                    else
                                    {
                                        SVDebugLog.SplunkLog("SocialBoostManager.SendBoostToAlliance failed result="
                                            + lambdaResult + " NULL response or ResponseContainer");
                                    }

                                    // Undoes the optimistic scroll removal and gives back the
                                    // extra costs on every failed response.
                                    InventoryHelper.Currency.Add(itemId, 1, "Failed to post boost");
                                    InventoryHelper.GrantBackItemCosts(config.Data.additionalActivationCosts,
                                        remainingCost, "Failed to post boost");
                                }

                                if (callback != null)
                                {
                                    callback(lambdaResult);
                                }
                            });
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(ActivationResult.OutOfResources);
                        }
                    }
                }, "social_boost", itemId);
        }
        else
        {
            if (callback != null)
            {
                callback(ActivationResult.ServerError);
            }
        }
    }

    /// <summary>
    /// Lazy: each call re-reads the market and filters by IsActive while enumerating, so callers
    /// that need a stable count copy the result into a list first.
    /// </summary>
    public IEnumerable<MarketV2EntityBoost> GetActiveMarketBoosts()
    {
        foreach (MarketV2EntityBoost boostEntity in AllianceMarketV2Manager.Instance.GetEntities<MarketV2EntityBoost>(
            MarketV2EntityType.SocialBoost))
        {
            if (boostEntity.IsActive())
            {
                yield return boostEntity;
            }
        }
    }

    /// <summary>
    /// Reports scroll holdings by rarity and the number of active market boosts, tagged with the
    /// session state and today's session count.
    /// </summary>
    public void TrackSessionStats(StatManager.SessionTrackState sessionState)
    {
        string sessionStateString = sessionState.ToStringInvariant();
        string sessionCountTodayString = StatManager.Instance.SessionCountToday.ToStringInvariant();

        // get these once so they are a consistent count
        Dictionary<BoostConfig, int> boostConfigCounts = new Dictionary<BoostConfig, int>();
        foreach (BoostConfig boostConfig in DynamicBoostManager.Instance.GetAllBoostConfigsForGroup(
            ProtoBoostConfig.Group.SOCIAL_BOOST))
        {
            int count = InventoryHelper.Currency.GetCount(boostConfig.Data.item);
            if (count > 0)
            {
                boostConfigCounts[boostConfig] = count;
            }
        }

        // num_common_boosts
        int numCommonBoosts = 0;
        foreach (KeyValuePair<BoostConfig, int> boostConfigCount in boostConfigCounts)
        {
            if (boostConfigCount.Key.Data.rarity == ProtoBoostConfig.Rarity.COMMON)
            {
                numCommonBoosts += boostConfigCount.Value;
            }
        }
        StatManager.Instance.TrackCount("game_stats", "num_common_boosts", sessionStateString, 
            "_", "_", sessionCountTodayString, numCommonBoosts);

        // num_uncommon_boosts
        int numUncommonBoosts = 0;
        foreach (KeyValuePair<BoostConfig, int> boostConfigCount in boostConfigCounts)
        {
            if (boostConfigCount.Key.Data.rarity == ProtoBoostConfig.Rarity.UNCOMMON)
            {
                numUncommonBoosts += boostConfigCount.Value;
            }
        }
        StatManager.Instance.TrackCount("game_stats", "num_uncommon_boosts", sessionStateString,
            "_", "_", sessionCountTodayString, numUncommonBoosts);

        // num_rare_boosts
        int numRareBoosts = 0;
        foreach (KeyValuePair<BoostConfig, int> boostConfigCount in boostConfigCounts)
        {
            if (boostConfigCount.Key.Data.rarity == ProtoBoostConfig.Rarity.RARE)
            {
                numRareBoosts += boostConfigCount.Value;
            }
        }
        StatManager.Instance.TrackCount("game_stats", "num_rare_boosts", sessionStateString,
            "_", "_", sessionCountTodayString, numRareBoosts);

        // num_ultra_rare_boosts
        int numUltraRareBoosts = 0;
        foreach (KeyValuePair<BoostConfig, int> boostConfigCount in boostConfigCounts)
        {
            if (boostConfigCount.Key.Data.rarity == ProtoBoostConfig.Rarity.ULTRA_RARE)
            {
                numUltraRareBoosts += boostConfigCount.Value;
            }
        }
        // Ultra rare holdings are reported under the num_epic_boosts stat name.
        StatManager.Instance.TrackCount("game_stats", "num_epic_boosts", sessionStateString,
            "_", "_", sessionCountTodayString, numUltraRareBoosts);

        // num_boosts_active
        List<MarketV2EntityBoost> activeBoosts = new List<MarketV2EntityBoost>(GetActiveMarketBoosts());
        int activeBoostCount = activeBoosts.Count;
        StatManager.Instance.TrackCount("game_stats", "num_boosts_active", sessionStateString,
            "_", "_", sessionCountTodayString, activeBoostCount);
    }

    /// <summary>
    /// Any rarity outside these four gives an empty key.
    /// </summary>
    public static string GetRarityKey(ProtoBoostConfig.Rarity rarity)
    {
        switch (rarity)
        {
            case ProtoBoostConfig.Rarity.COMMON:
                return "SocialBoost_Rarity_Common";
            case ProtoBoostConfig.Rarity.UNCOMMON:
                return "SocialBoost_Rarity_Uncommon";
            case ProtoBoostConfig.Rarity.RARE:
                return "SocialBoost_Rarity_Rare";
            case ProtoBoostConfig.Rarity.ULTRA_RARE:
                return "SocialBoost_Rarity_Ultra_Rare";
        }

        return string.Empty;
    }

    /// <summary>
    /// Localizes the rarity key from the Dialogs table.
    /// </summary>
    public static string GetRarityName(ProtoBoostConfig.Rarity rarity)
    {
        return ZLoc.T2("Dialogs", SocialBoostManager.GetRarityKey(rarity));
    }

    public static string GetGenericScrollRarityKey(ProtoBoostConfig.Rarity rarity)
    {
        switch (rarity)
        {
            case ProtoBoostConfig.Rarity.COMMON:
                return "BoostScroll_Common_name";
            case ProtoBoostConfig.Rarity.UNCOMMON:
                return "BoostScroll_Uncommon_name";
            case ProtoBoostConfig.Rarity.RARE:
                return "BoostScroll_Rare_name";
            case ProtoBoostConfig.Rarity.ULTRA_RARE:
                return "BoostScroll_Ultra_Rare_name";
        }

        return string.Empty;
    }

    /// <summary>
    /// Token from the Item table, used as the generic scroll name argument in the push
    /// notifications.
    /// </summary>
    public static ILocalizerToken GetGenericScrollRarityNameToken(ProtoBoostConfig.Rarity rarity)
    {
        return ZLoc.TK("Item", SocialBoostManager.GetGenericScrollRarityKey(rarity));
    }

    /// <summary>
    /// Seconds left on a buy offer's cooldown, or zero when it has none or no buy is stored. The
    /// result is clamped to 0 to cooldown: with a 3600 cooldown and a buy 1000 seconds ago it
    /// returns 2600; if the clock reads 100 seconds before the buy, 3700 is cut to 3600.
    /// </summary>
    public int GetBuyCooldownRemaining(SocialBoostBuyOffer buyOffer)
    {
        if (buyOffer.cooldown <= 0)
        {
            return 0;
        }

        long buyTimestamp = TuningManager.Instance.GetTuningTimestamp(_tuningBuyTimestampPrefix + buyOffer.item);
        if (buyTimestamp <= 0)
        {
            return 0;
        }

        long serverTime = NetStatus.GetServerAuthoritativeTime(FEATURE_TIME);
        long timeSinceBuy = serverTime - buyTimestamp;

        // Account for offline and incorrect local time possibilities
        long remaining = (long)buyOffer.cooldown - timeSinceBuy;
        if (remaining < 0)
        {
            remaining = 0;
        }
        else if (remaining > buyOffer.cooldown)
        {
            remaining = buyOffer.cooldown;
        }

        return (int)remaining;
    }

    /// <summary>
    /// Stores the server time of the buy under the prefix plus the offer item; offers without a
    /// cooldown store nothing.
    /// </summary>
    public void StartBuyCooldown(SocialBoostBuyOffer buyOffer)
    {
        if (buyOffer.cooldown <= 0)
        {
            return;
        }

        TuningManager.Instance.SetTuningTimestamp(_tuningBuyTimestampPrefix + buyOffer.item, NetStatus.ServerTime);
    }

    public void ResetBuyCooldown(SocialBoostBuyOffer buyOffer)
    {
        TuningManager.Instance.RemoveTuningTimestamp(_tuningBuyTimestampPrefix + buyOffer.item);
    }

    private ProtoSocialBoostManager _data;
    private const string _tuningBuyTimestampPrefix = "SOCIAL_MANAGER_BUY_";

    #region IUserBlobCallbacks implementation

    public const string DATA_ID = "Social_Boost_Manager";
    public const string ALERT_CATEGORY = "SocialBoostNewItem";
    public const string ALERT_PREFIX = "New_";
    public const string ACTIVATION_FLAG = "SocialBoostsActivated";
    public const string FEATURE_TIME = "socialBoosts";
    private const string BOOSTS_COLLECTED_KEY = "boostsCollected";
    public const string ITEM_PREFIX = "BoostScroll";

    /// <summary>
    /// Returns null when nothing has been collected; otherwise saves only the item names as a list
    /// under BOOSTS_COLLECTED_KEY.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        if (boostsCollected == null || boostsCollected.Keys.Count <= 0)
        {
            return null;
        }

        BlobSaveDictionary blobData = new BlobSaveDictionary();
        blobData.Add(BOOSTS_COLLECTED_KEY, new BlobSaveList(boostsCollected.Keys.GetEnumerator()));
        return blobData;
    }

    /// <summary>
    /// Replaces the current set with the saved names, each marked true; a missing list leaves the
    /// set empty.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> blobData)
    {
        boostsCollected.Clear();

        List<string> boostsList = WellezoUtil.GetList<string>(blobData, BOOSTS_COLLECTED_KEY);
        if (boostsList != null)
        {
            foreach (string boostId in boostsList)
            {
                boostsCollected[boostId] = true;
            }
        }
    }

    #endregion
}
