/*
 * Turns game events into quest-task progress and answers history queries that report how far the
 * player already got in each task type. The QuestHooks component subscribes only to
 * TormeVexNotifications.QuestHooks in Awake. When that notification fires, QuestHooksCallback
 * caches SVQuestManager.Instance, registers one history callback per task type, and subscribes a
 * handler to each game event. Every handler asks the manager for the tasks of one QuestTaskType,
 * filters them by subtype, param and param2, where an empty task field acts as a wildcard, and
 * calls AddProgress with 1 or an amount. OnDestroy removes these subscriptions again.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System;
using UnityEngine;

/// <summary>
/// Handlers are instance methods that share the cached quest manager, so they must not run before
/// QuestHooksCallback has stored a non-null manager.
/// </summary>
public class QuestHooks : MonoBehaviour
{
    /// <summary>
    /// Set in QuestHooksCallback. Handlers use it without a null check. That works because they are
    /// only subscribed after this field has been checked to be non-null.
    /// </summary>
    private SVQuestManager _questManager = null;

    #region Event System

    /// <summary>
    /// Calls to this method are dropped unless the DIAG symbol is defined, and its body is empty,
    /// so it does nothing in either case.
    /// </summary>
    [Conditional("DIAG")]
    static void Diag(string formatStr, params object[] args)
    {
    }


    /// <summary>
    /// Signature for free-form quest events. The event id is matched against a task's param, and
    /// allParams carries optional extra values.
    /// </summary>
    public delegate void GenericQuestEvent(string eventId, string[] allParams);
    public static event GenericQuestEvent GenericEvent;
    /// <summary>
    /// Static entry point for any code that wants to advance GenericEvent tasks by id alone.
    /// allParams defaults to null, and GenericEventAction does not read it.
    /// </summary>
    public static void RaiseGenericQuestEvent(string eventId, string[] allParams = null)
    {
        // Invoking an event that has no subscribers would throw a NullReferenceException, so an
        // event raised with no listener is silently dropped.
        if (GenericEvent != null)
        {
            GenericEvent(eventId, allParams);
        }
    }

    #endregion Event System

    /// <summary>
    /// All other wiring waits for QuestHooksCallback, because it needs SVQuestManager.Instance to
    /// be available.
    /// </summary>
    private void Awake()
    {
        TormeVexNotifications.QuestHooks += QuestHooksCallback;
    }

    private void QuestHooksCallback()
    {
        // Cached once per notification, and every handler below dereferences it.
        _questManager = SVQuestManager.Instance;

        // With no manager, nothing is registered or subscribed. The QuestHooks subscription stays
        // in place, so a later notification tries again.
        if (_questManager == null)
        {
            return;
        }

#region Register History Callbacks
        // Each history callback gets the task's subtype and param and returns a count read from
        // current game state, not from stored quest progress.
        _questManager.RegisterHistoryCallback(QuestTaskType.LandExpansion, GetLandExpansionHistory);
        _questManager.RegisterHistoryCallback(QuestTaskType.BuildingConstructionComplete, GetBuildingConstructionCompleteHistory);
        _questManager.RegisterHistoryCallback(QuestTaskType.MarketBuy, GetMarketBuyHistory);
        _questManager.RegisterHistoryCallback(QuestTaskType.FreeHero, GetFreeHeroHistory);
        _questManager.RegisterHistoryCallback(QuestTaskType.Mastery, GetMasteryHistory);
        _questManager.RegisterHistoryCallback(QuestTaskType.JoinAlliance, GetJoinAllianceHistory);
        _questManager.RegisterHistoryCallback(QuestTaskType.UIOpenDialog, GetAllianceUIOpenHistory);
        _questManager.RegisterHistoryCallback(QuestTaskType.EventPointsAdded, GetCoopEventPointsAddedHistory);
        _questManager.RegisterHistoryCallback(QuestTaskType.BoostActivated, GetBoostActivatedHistory);
        _questManager.RegisterHistoryCallback(QuestTaskType.QuestProgress, GetQuestProgressHistory);
        _questManager.RegisterHistoryCallback(QuestTaskType.RuinExplore, GetRuinExploreProgressHistory);
        _questManager.RegisterHistoryCallback(QuestTaskType.ClearDebris, GetClearDebrisHistory);

#endregion

#region Hook Leaf System Events

        // From here on each subscription routes a game event to the handler that advances the
        // matching task type.
        SVGameNotifications.StartTreasureHunting += StartTreasureHuntingCallback;
        SVGameNotifications.BuildingConstructionComplete += BuildingConstructionCompleteCallback;
        SVGameNotifications.ClearDebris += ClearDebrisCallback;
        SVGameNotifications.ClearingPartUsed += ClearingPartUsedCallback;
        SVGameNotifications.EntityTend += EntityTendCallback;
        SVGameNotifications.EntityUpgrade += EntityUpgradeCallback;
        SVGameNotifications.StorageUpgrade += StorageUpgradeCallback;
        SVGameNotifications.LandExpansion += LandExpansionCallback;
        SVGameNotifications.MarketBuyComplete += MarketBuyCallback;
        SVGameNotifications.MarketSell += MarketSellCallback;
        SVGameNotifications.MarketOpen += MarketOpenCallback;
        SVGameNotifications.AdventureEvent += AdventureEventCallback;

        TormeVexNotifications.FTUEComplete += FTUECompleteEventCallback;

        SVGameNotifications.UnlockHero += FreeHeroCallback;

        PlayAnimationAction.AnimationComplete += AnimationCompleteAction;

        // Taps from MillStage and from ObjectToolInteractStage both feed the same BuildingInteract
        // "started" handler.
        MillStage.ObjectToolCompleteTap += BuildingInteractStartCallback;
        ObjectToolInteractStage.ObjectToolCompleteTap += BuildingInteractStartCallback;
        MillStage.Collect += BuildingInteractCompleteCallback;

        CraftingManager.CraftingJobAdded += CraftingJobAddedCallback;
        CraftingManager.CraftingJobStarted += CraftingJobStartedCallback;
        CraftingManager.CraftingJobCollected += CraftingJobDoneCallback;

        // The class listens to its own static GenericEvent, so RaiseGenericQuestEvent from
        // anywhere ends up in GenericEventAction.
        GenericEvent += GenericEventAction;

        // Crop Planting
        GenericCropStage.ObjectWaitStarted += CropStartedAction;
        GenericCropStage.ObjectCollected += CropCompletedAction;

        // Mill Evnets
        MillStage.ObjectWaitStarted += MillStartedAction;
        MillStage.ObjectCollected += MillCompletedAction;

        // Critter Habitat
        CritterHabitat.Started += CritterHabitatStartedAction;
        CritterHabitat.Collected += CritterHabitatCollectedAction;

        // Friend interaction
        SendSocialGiftsPanel.OnGiftSent += GiftSentCallback;
        // Gifts sent through either the social panel or the Facebook manager count toward the same
        // tasks.
        FacebookGiftingManager.OnGiftSent += GiftSentCallback;
        FacebookGiftingManager.OnGiftRequestSent += GiftRequestSentCallback;

        NeighborVisitManager.OnVisitFriend += VisitFriendCallback;
        NeighborVisitManager.OnUseFriendshipFertilizer += FriendshipFertilizerCallback;

        // Alliance
        AllianceManager.AllianceJoin += AllianceJoinCallback;
        AllianceManager.AllianceCreate += AllianceCreateCallback;
        AllianceManager.AllianceRequestHero += RequestFarmHandCallback;

        BackFortyManager.OnBackFortyWaterSent += BackFortyWaterSentCallback;

        RuinBehavior.MasteryUpdated += HandleMasteryUpdated;
        TreasureChestController.OnRewardsApplied += TreasureRewardsAppliedHandler;

        SocialManager.SocialEvent += HandleSocialEvent;

        SVGameNotifications.TradingBuyItem += TradingBuyCallback;
        SVGameNotifications.TradingSellItem += TradingSellCallback;

        // Boosts
        BoostManager.OnBoostActivated += HandleOnBoostActivated;

        // Coop Events
        EventV2MerchantComponent.OnEventPointsAdded += HandleOnCoopEventPointsAdded;

        // Quests
        TormeVexNotifications.QuestEvent += HandleQuestEvent;

        // Connect 4
        Connect4OfferSet.Connect4Solved += HandleConnect4Complete;
        Connect4Offer.OfferUpdated += HandleConnect4OfferComplete;

        // Game of Chance 
        GameOfChanceModel.RewardGranted += HandleGameofChanceRewardGranted;
        GameOfChanceManager.GamePlayed += HandleGameofChancePlayed;

        // Social Boosts
        SocialBoostManager.OnBoostSentToAlliance += SocialBoostManager_OnBoostSentToAlliance;

#endregion
    }

    /// <summary>
    /// Mirrors the subscriptions made in QuestHooksCallback. Removing a delegate that was never
    /// added is a no-op in C#, so this is harmless when QuestHooksCallback never got a manager.
    /// </summary>
    private void OnDestroy()
    {
        TormeVexNotifications.QuestHooks -= QuestHooksCallback;

        SVGameNotifications.StartTreasureHunting -= StartTreasureHuntingCallback;
        SVGameNotifications.BuildingConstructionComplete -= BuildingConstructionCompleteCallback;
        SVGameNotifications.ClearDebris -= ClearDebrisCallback;
        SVGameNotifications.ClearingPartUsed -= ClearingPartUsedCallback;
        SVGameNotifications.EntityTend -= EntityTendCallback;
        SVGameNotifications.EntityUpgrade -= EntityUpgradeCallback;
        SVGameNotifications.StorageUpgrade -= StorageUpgradeCallback;
        SVGameNotifications.LandExpansion -= LandExpansionCallback;
        SVGameNotifications.MarketBuyComplete -= MarketBuyCallback;
        SVGameNotifications.MarketSell -= MarketSellCallback;
        SVGameNotifications.MarketOpen -= MarketOpenCallback;
        SVGameNotifications.AdventureEvent -= AdventureEventCallback;

        TormeVexNotifications.FTUEComplete -= FTUECompleteEventCallback;

        SVGameNotifications.UnlockHero -= FreeHeroCallback;

        PlayAnimationAction.AnimationComplete -= AnimationCompleteAction;

        MillStage.ObjectToolCompleteTap -= BuildingInteractStartCallback;
        ObjectToolInteractStage.ObjectToolCompleteTap -= BuildingInteractStartCallback;
        MillStage.Collect -= BuildingInteractCompleteCallback;
        
        CraftingManager.CraftingJobAdded -= CraftingJobAddedCallback;
        CraftingManager.CraftingJobStarted -= CraftingJobStartedCallback;
        CraftingManager.CraftingJobCollected -= CraftingJobDoneCallback;

        GenericEvent -= GenericEventAction;

        // Crop Planting
        GenericCropStage.ObjectWaitStarted -= CropStartedAction;
        GenericCropStage.ObjectCollected -= CropCompletedAction;

        // Mill Evnets
        MillStage.ObjectWaitStarted -= MillStartedAction;
        MillStage.ObjectCollected -= MillCompletedAction;

        // Critter Habitat
        CritterHabitat.Started -= CritterHabitatStartedAction;
        CritterHabitat.Collected -= CritterHabitatCollectedAction;

        // Friend interaction
        SendSocialGiftsPanel.OnGiftSent -= GiftSentCallback;
        FacebookGiftingManager.OnGiftSent -= GiftSentCallback;
        FacebookGiftingManager.OnGiftRequestSent -= GiftRequestSentCallback;

        NeighborVisitManager.OnVisitFriend -= VisitFriendCallback;
        NeighborVisitManager.OnUseFriendshipFertilizer -= FriendshipFertilizerCallback;

        // Alliance
        AllianceManager.AllianceJoin -= AllianceJoinCallback;
        AllianceManager.AllianceCreate -= AllianceCreateCallback;
        AllianceManager.AllianceRequestHero -= RequestFarmHandCallback;

        BackFortyManager.OnBackFortyWaterSent -= BackFortyWaterSentCallback;

        RuinBehavior.MasteryUpdated -= HandleMasteryUpdated;
        TreasureChestController.OnRewardsApplied -= TreasureRewardsAppliedHandler;

        SocialManager.SocialEvent -= HandleSocialEvent;

        SVGameNotifications.TradingBuyItem -= TradingBuyCallback;
        SVGameNotifications.TradingSellItem -= TradingSellCallback;

        // Boosts
        BoostManager.OnBoostActivated -= HandleOnBoostActivated;

        // Coop Events
        EventV2MerchantComponent.OnEventPointsAdded -= HandleOnCoopEventPointsAdded;

        // Quests
        TormeVexNotifications.QuestEvent -= HandleQuestEvent;

        // Connect 4
        Connect4OfferSet.Connect4Solved -= HandleConnect4Complete;
        Connect4Offer.OfferUpdated -= HandleConnect4OfferComplete;

        // Game of Chance 
        GameOfChanceModel.RewardGranted -= HandleGameofChanceRewardGranted;
        GameOfChanceManager.GamePlayed -= HandleGameofChancePlayed;

        // Social Boosts
        SocialBoostManager.OnBoostSentToAlliance -= SocialBoostManager_OnBoostSentToAlliance;
    }

    /// <summary>
    /// Treats an empty task field as "match anything". For example, param "" matches "wheat", param
    /// "wheat" matches "wheat", and "corn" does not. The comparison is case-sensitive.
    /// </summary>
    bool NullOrMatch(string param, string matchTo)
    {
        return (string.IsNullOrEmpty(param) || matchTo == param);
    }

    /// <summary>
    /// True when the task field is empty or differs from the value. It is the exclusion counterpart
    /// of NullOrMatch.
    /// </summary>
    bool NullOrNotMatch(string param, string matchTo)
    {
        return (string.IsNullOrEmpty(param) || matchTo != param);
    }

    /// <summary>
    /// Like NullOrMatch, but it also accepts a param that names the group of the item. matchTo is
    /// looked up as an IProtoMarketItem, and its groupName is compared with param. For example,
    /// param "fences" matches an item id whose market data has groupName "fences".
    /// </summary>
    bool NullOrMatchIdOrGroupName(string param, string matchTo)
    {
        if (string.IsNullOrEmpty(param) || param == matchTo)
        {
            return true;
        }

        IProtoMarketItem protoMarketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(matchTo);
        if (protoMarketItem != null && protoMarketItem.groupName == param)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// subtype is not used. An empty resource asks how many expansions have been bought, and 0 is
    /// returned if none have. A specific resource asks whether that expansion is bought, giving 1
    /// or 0.
    /// </summary>
    private int GetLandExpansionHistory(string subtype, string resource)
    {
        LandExpansionManager manager = LandExpansionManager.Instance;

        if (manager == null)
        {
            return 0;
        }

        if (resource == null || resource == string.Empty)
        {
            bool hasPurchasedAny = manager.HasPurchasedAny();
            return hasPurchasedAny ? manager.PurchasedExpansionCount() : 0;
        }

        bool purchased = manager.IsPurchased(resource);
        return purchased ? 1 : 0;
    }

    /// <summary>
    /// subtype is not used. The count is the number of placed world entities with proto id param,
    /// so it reflects what is on the map now.
    /// </summary>
    private int GetMarketBuyHistory(string subtype, string param)
    {
        // param is the protoId of the item
        HashSet<GameObject> entities = SVEntitiesManager.GetWorldEntitiesByProtoId(param);
        return entities.Count;
    }

    /// <summary>
    /// Counts placed entities that are finished buildings. An entity counts when it has no
    /// MultiStageBuilding in its children or its MultiStageBuilding is Complete. For example, two
    /// finished mills and one still under construction give 2.
    /// </summary>
    private int GetBuildingConstructionCompleteHistory(string subtype, string param)
    {
        // param is the protoId of the item or the item's groupName
        int ret = 0;
        HashSet<GameObject> entities = SVEntitiesManager.GetWorldEntitiesByProtoId(param);
        foreach (GameObject go in entities)
        {
            MultiStageBuilding msb = go.GetComponentInChildren<MultiStageBuilding>();
            if (null == msb || msb.Complete)
            {
                ret++;
            }
        }

        // Also count by GroupName
        HashSet<GameObject> entitiesByGroup = SVEntitiesManager.GetWorldEntitiesByGroupName(param);
        foreach (GameObject go in entitiesByGroup)
        {
            MultiStageBuilding msb = go.GetComponentInChildren<MultiStageBuilding>();
            if (null == msb || msb.Complete)
            {
                ret++;
            }
        }

        return ret;
    }

    /// <summary>
    /// 1 if the hero with id param is present in HeroManager, otherwise 0.
    /// </summary>
    private int GetFreeHeroHistory(string subtype, string param)
    {
        HeroBehavior hero = HeroManager.Instance.GetHero(param);
        if (hero != null)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// subtype holds the required mastery level as an integer. int.Parse throws a FormatException
    /// if it is not numeric. The result is 1 or 0 and never a count.
    /// </summary>
    private int GetMasteryHistory(string subtype, string param)
    {
        int masteryLevel = int.Parse(subtype);

        // An empty param means any ruin of type PrizedAnimal whose mastery level reaches the
        // required one. The first such ruin found is enough to return 1.
        if (string.IsNullOrEmpty(param))
        {
            // Any mysteries which are prized animal types
            Dictionary<string, ProtoRuin> protoRuins = PelneVexDatabase.GetDataByType<ProtoRuin>();
            foreach (KeyValuePair<string, ProtoRuin> pair in protoRuins)
            {
                if (pair.Value.ruinType == RuinType.PrizedAnimal)
                {
                    RuinBehavior ruin = HeroManager.Instance.GetRuin(pair.Key);
                    if (ruin != null && ruin.MasteryLevel >= masteryLevel)
                    {
                        return 1;
                    }
                }
            }
        }
        else
        {
            // A specific param names the ruin whose mastery level is compared.
            RuinBehavior ruin = HeroManager.Instance.GetRuin(param);
            if (ruin != null && ruin.MasteryLevel >= masteryLevel)
            {
                return 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// 1 while the player is in an alliance, otherwise 0. subtype and param are not used.
    /// </summary>
    private int GetJoinAllianceHistory(string subtype, string param)
    {
        return AllianceManager.InAlliance ? 1 : 0;
    }

    /// <summary>
    /// Registered for UIOpenDialog tasks. It reports 1 only when the "SeenAllianceIntro" flag
    /// equals exactly 1.
    /// </summary>
    private int GetAllianceUIOpenHistory(string subtype, string param)
    {
        return (InventoryHelper.GetFlag("SeenAllianceIntro") == 1) ? 1 : 0;
    }

    /// <summary>
    /// Reads the merchant point total of the first active event manager for this player. The result
    /// is 0 when no event is active, when it is not a coop event, or when its context or merchant
    /// component is missing.
    /// </summary>
    private int GetCoopEventPointsAddedHistory(string subtype, string param)
    {
        EventTypeV2Manager eventManager = EventV2Manager.Instance.GetFirstActiveForMeEventManager();
        if (eventManager == null)
        {
            return 0;
        }
        if (eventManager is CoopEventV2Manager)
        {
            CoopEventV2Manager coopEventManager = eventManager as CoopEventV2Manager;
            if (coopEventManager != null)
            {
                CoopEventV2Manager.EventContext context = coopEventManager.GetContext();
                if (context != null && context.EventV2MerchantComponent != null)
                {
                    return context.EventV2MerchantComponent.TotalPoints;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns how many boosts of that type have been used, as reported by BoostManager.
    /// </summary>
    private int GetBoostActivatedHistory(string subtype, string param)
    {
        // subtype = Boost type
        return BoostManager.GetUsedBoostCount(subtype);
    }

    /// <summary>
    /// Sums runtimeProgress over all tasks of the quest with id param. For example, tasks at 3 and
    /// 2 give 5. An unknown quest gives 0.
    /// </summary>
    private int GetQuestProgressHistory(string subtype, string param)
    {
        ProtoQuest quest = SVQuestManager.Instance.GetQuest(param);

        if (quest != null)
        {
            var retVal = 0;

            foreach (var task in quest.tasks)
            {
                retVal += task.runtimeProgress;
            }

            return retVal;
        }

        return 0;
    }

    /// <summary>
    /// Counts adventures from flag counters: per ruin when param is set, over all ruins otherwise.
    /// For subtype "completed", explorations still running are subtracted so that only finished
    /// ones count.
    /// </summary>
    private int GetRuinExploreProgressHistory(string subtype, string param)
    {
        int retval = 0;

        if (!string.IsNullOrEmpty(param))
        {
            retval = InventoryHelper.Flags.GetCount("adventuresAt_" + param);

            if (retval > 0 && subtype == "completed")
            {
                RuinBehavior ruin = HeroManager.Instance.GetRuin(param);
                // As we have to check to make sure that they are done so do
                // a subtraction
                if (ruin != null && ruin.IsExploring)
                {
                    retval--;
                }
            }
        }
        else
        {
            // For example, totalAdventures is 5 and two unlocked ruins are exploring right now, so
            // "completed" reports 3.
            retval = InventoryHelper.Flags.GetCount("totalAdventures");

            if (retval > 0 && subtype == "completed")
            {
                RuinBehavior[] ruins = RuinBehavior.GetUnlockedRuinEntities();

                foreach (RuinBehavior ruin in ruins)
                {
                    // As we have to check to make sure that they are done so do
                    // a subtraction
                    if (ruin.IsExploring)
                    {
                        retval--;
                    }
                }
            }
        }

        return retval;
    }
    
    /// <summary>
    /// Reads the "Num_Cleared_" flag counter for the debris id in param. subtype is not used.
    /// </summary>
    private int GetClearDebrisHistory(string subtype, string param)
    {
        return InventoryHelper.Flags.GetCount("Num_Cleared_" + param);
    }

    /// <summary>
    /// Adds 1 to each construction task whose param is empty, equals the built item id, or names
    /// its group.
    /// </summary>
    private void BuildingConstructionCompleteCallback(string itemId)
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.BuildingConstructionComplete);

        foreach (var task in tasksByNotificationType)
        {
            if (!NullOrMatchIdOrGroupName(task.param, itemId))
            {
                continue;
            }

            _questManager.AddProgress(task);
        }
    }

    /// <summary>
    /// Runs in two phases. First, tasks of taskType are matched against the cleared item. Then, if
    /// itemId is an obstacle, ItemUsed "clear" tasks are credited with the amount of the clearing
    /// part that was used.
    /// </summary>
    private void CommonClearDebris(QuestTaskType taskType, string itemId, string partId)
    {
        var tasksByNotificationType = _questManager.GetTasksByNotificationType(taskType);

        foreach (var task in tasksByNotificationType)
        {
            // Tasks with an empty param are skipped here. Unlike NullOrMatch, an empty param is
            // not a wildcard in this method.
            if (!string.IsNullOrEmpty(task.param))
            {
                bool matched = false;
                // "any", in any letter case, matches every item.
                if (task.param.ToLower().Equals("any"))
                {
                    matched = true;
                }
                else
                {
                    // The comma list is not trimmed. "rock_small,rock_big" matches "rock_big", but
                    // "rock_small, rock_big" does not, because that entry keeps its leading space.
                    var taskParams = task.param.Split(',');
                    if (taskParams.Contains(itemId))
                    {
                        matched = true;
                    }
                }

                if (matched)
                {
                    _questManager.AddProgress(task);
                }
            }
        }

        // Items that are not obstacles stop here, so they only advance the tasks of the first
        // phase.
        ProtoObstacles obstacle = PelneVexDatabase.GetDataByTypeAndId<ProtoObstacles>(itemId);
        if (obstacle == null)
        {
            return;
        }

        // ItemUsed tasks with subtype empty or "clear" and a param equal to the part id receive
        // that part's costAmount as progress.
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.ItemUsed))
        {
            if (!NullOrMatch(task.subtype, "clear"))
            {
                continue;
            }

            ProtoObstacleClearingPart obstacleCP = null;

            if (obstacle.clearingParts != null)
            {
                // The first clearing part whose costItem equals partId supplies the amount.
                foreach (var part in obstacle.clearingParts)
                {
                    if (part.costItem == partId)
                    {
                        obstacleCP = part;
                        break;
                    }
                }
            }


            if (task.param == partId)
            {
                _questManager.AddProgress(task, obstacleCP.costAmount);
            }
        }
    }

    /// <summary>
    /// Feeds ClearDebris tasks, and through the shared method also ItemUsed "clear" tasks.
    /// </summary>
    private void ClearDebrisCallback(string itemId, string partId)
    {
        CommonClearDebris(QuestTaskType.ClearDebris, itemId, partId);
    }

    /// <summary>
    /// Same logic as ClearDebrisCallback, but the first phase targets ClearingPartUsed tasks.
    /// </summary>
    private void ClearingPartUsedCallback(string itemId, string partId)
    {
        CommonClearDebris(QuestTaskType.ClearingPartUsed, itemId, partId);
    }

    /// <summary>
    /// Adds 1 per tend to each task whose param is empty, equals the item id, or names its group.
    /// </summary>
    private void EntityTendCallback(string itemId)
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.EntityTend);

        foreach (var task in tasksByNotificationType)
        {
            if (!NullOrMatchIdOrGroupName(task.param, itemId))
            {
                continue;
            }

            _questManager.AddProgress(task);
        }
    }

    /// <summary>
    /// Adds 1 per upgrade, using the same id-or-group matching as tending.
    /// </summary>
    private void EntityUpgradeCallback(string itemId)
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.EntityUpgrade);

        foreach (var task in tasksByNotificationType)
        {
            if (!NullOrMatchIdOrGroupName(task.param, itemId))
            {
                continue;
            }

            _questManager.AddProgress(task);
        }
    }

    /// <summary>
    /// Storage upgrades count as EntityUpgrade tasks. The storage enum name is used as the item id,
    /// so a task param can name the storage type.
    /// </summary>
    private void StorageUpgradeCallback(FarmStorageType type)
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.EntityUpgrade);

        foreach (var task in tasksByNotificationType)
        {
            if (!NullOrMatchIdOrGroupName(task.param, type.ToString()))
            {
                continue;
            }

            _questManager.AddProgress(task);
        }

        // These are the costs of the level just reached. For example, costs of ("nails", 5) credit
        // 5 to an ItemUsed task with subtype "upgradeStorage" and param "nails".
        KeyValuePair<string, int>[] costs = FarmStorageManager.Instance.PreviousLevelUpRequirements(type);

        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.ItemUsed))
        {
            if (!NullOrMatch(task.subtype, "upgradeStorage"))
            {
                continue;
            }

            foreach (var cost in costs)
            {
                if (task.param == cost.Key)
                {
                    _questManager.AddProgress(task, cost.Value);
                }
            }
        }

    }

    /// <summary>
    /// subtype selects the expansion event id and param selects the expansion id, each acting as a
    /// wildcard when empty.
    /// </summary>
    private void LandExpansionCallback(string id, string eventId)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.LandExpansion))
        {
            if (!NullOrMatch(task.subtype, eventId))
            {
                continue;
            }

            if (!NullOrMatch(task.param, id))
            {
                continue;
            }

            _questManager.AddProgress(task);
        }

        // Resources are counted as spent only on "started", so the cost is credited once per
        // expansion and not again on later events.
        if (eventId == "started")
        {
            ProtoLandExpansion expansion = PelneVexDatabase.GetDataByTypeAndId<ProtoLandExpansion>(id);

            if (expansion != null)
            {
                foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.ItemUsed))
                {
                    if (!NullOrMatch(task.subtype, "expand"))
                    {
                        continue;
                    }

                    // Each cost whose key equals the task param adds its value. For example, a
                    // wood cost of 20 adds 20 to a task with param "wood".
                    foreach (var cost in expansion.GetCostRequirements())
                    {
                        if (task.param == cost.Key)
                        {
                            _questManager.AddProgress(task, cost.Value);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the sold amount to each SeafarerSell task that matches the item by id or group.
    /// </summary>
    private void SeafarerDialogSeafarerSellItemCallback(string itemId, int amount)
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.SeafarerSell);

        foreach (var task in tasksByNotificationType)
        {
            if (!NullOrMatchIdOrGroupName(task.param, itemId))
            {
                continue;
            }

            _questManager.AddProgress(task, amount);
        }
    }

    /// <summary>
    /// Adds 1 per purchase. The tab and the allianceOnly flag do not affect matching.
    /// </summary>
    private void TradingBuyCallback(string tab, string itemId, bool allianceOnly)
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.TradingBuy);

        foreach (var task in tasksByNotificationType)
        {
            if (!NullOrMatchIdOrGroupName(task.param, itemId))
            {
                continue;
            }

            _questManager.AddProgress(task);
        }
    }

    /// <summary>
    /// Adds the sold amount to each matching TradingSell task. allianceOnly does not affect
    /// matching.
    /// </summary>
    private void TradingSellCallback(string itemId, int amount, bool allianceOnly)
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.TradingSell);

        foreach (var task in tasksByNotificationType)
        {
            if (!NullOrMatchIdOrGroupName(task.param, itemId))
            {
                continue;
            }

            _questManager.AddProgress(task, amount);
        }
    }
    /// <summary>
    /// The task subtype decides how a purchase is matched. "spend" counts currency, "list" accepts
    /// any of several items, "type" tests the item's class, and anything else matches a single id
    /// or group.
    /// </summary>
    private void MarketBuyCallback(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted, bool wasStored)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.MarketBuy))
        {
            if (task.subtype == "spend")
            {
                // For "spend", param names the currency key. An empty param, or a purchase without
                // market data, adds nothing.
                if (string.IsNullOrEmpty(task.param))
                {
                    continue;
                }

                if (buyableItem == null)
                {
                    continue;
                }

                var costs = buyableItem.purchaseCosts;
                // If no cost has that key, the default pair comes back with a null Key. For
                // example, param "coins" with a coins cost of 200 adds 200.
                var cost = costs.FirstOrDefault(x => x.Key == task.param);

                if (cost.Key == null)
                {
                    continue;
                }

                _questManager.AddProgress(task, cost.Value);
            }
            else if (task.subtype == "list")
            {
                // Each comma entry is checked by id or group. The break stops after the first
                // match, so one purchase adds at most 1 to a task. An empty entry, such as after a
                // trailing comma, matches any item.
                var paramArray = task.param.Split(',');

                foreach (var param in paramArray)
                {
                    if (!NullOrMatchIdOrGroupName(param, itemId))
                    {
                        continue;
                    }

                    _questManager.AddProgress(task);

                    break;
                }
            }
            else if (task.subtype == "type")
            {
                // Passes the market data and the param to
                // SVClassHelper.IsOfTypeRepresentedByString, and adds 1 when that returns true.
                if (SVClassHelper.IsOfTypeRepresentedByString(buyableItem, task.param))
                {
                    _questManager.AddProgress(task);
                }
            }
            else
            {
                if (!NullOrMatchIdOrGroupName(task.param, itemId))
                {
                    continue;
                }

                _questManager.AddProgress(task);
            }
        }
    }

    /// <summary>
    /// A single sale feeds two task types. For example, selling 10 eggs adds 10 to MarketSell tasks
    /// and 1 to MarketSellOffers tasks.
    /// </summary>
    private void MarketSellCallback(string itemId, int amount, string merchantId)
    {
        CheckMarketSellProgress(_questManager.GetTasksByNotificationType(QuestTaskType.MarketSell).ToList(),
                                itemId, amount, merchantId);

        CheckMarketSellProgress(_questManager.GetTasksByNotificationType(QuestTaskType.MarketSellOffers).ToList(),
                                itemId, 1, merchantId);
    }

    /// <summary>
    /// Both filters must pass: param against the item and param2 against the merchant, each by id
    /// or group, with empty meaning any.
    /// </summary>
    private void CheckMarketSellProgress(List<ProtoQuestTask> taskList, string itemId, int amount, string merchantId)
    {
        if (taskList == null)
            return;

        for (int i = taskList.Count - 1; i >= 0; i--)
        {
            if (!NullOrMatchIdOrGroupName(taskList[i].param, itemId))
            {
                continue;
            }

            if (!NullOrMatchIdOrGroupName(taskList[i].param2, merchantId))
            {
                continue;
            }

            _questManager.AddProgress(taskList[i], amount);
        }
    }

    #region InteractCallBacks

    /// <summary>
    /// Planting adds 1 to CropStartedEvent tasks for that crop. It then credits ItemUsed "plant"
    /// tasks whose param equals the crop's costType with the crop's costAmount.
    /// </summary>
    private void CropStartedAction(GenericCropStage stage, string itemId)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.CropStartedEvent))
        {
            if (NullOrMatch(task.param, itemId))
            {
                _questManager.AddProgress(task);
            }
        }

        // itemId is expected to name a ProtoCrop, because its cost fields are read below.
        ProtoCrop proto = PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>(itemId);

        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.ItemUsed))
        {
            if (!NullOrMatch(task.subtype, "plant"))
            {
                continue;
            }

            if (task.param == proto.costType)
            {
                _questManager.AddProgress(task, proto.costAmount);
            }
        }
    }

    /// <summary>
    /// Adds 1 per harvest to each CropCompletedEvent task whose param is empty or equals the crop
    /// id.
    /// </summary>
    private void CropCompletedAction(GenericCropStage stage, string itemId)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.CropCompletedEvent))
        {
            if (NullOrMatch(task.param, itemId))
            {
                _questManager.AddProgress(task);
            }
        }
    }

    /// <summary>
    /// Nothing is counted when the stage has no active recipe. An empty param matches any mill.
    /// Otherwise the comma list can name either the mill group or the recipe's loot table id.
    /// </summary>
    private void MillStartedAction(MillStage stage, string itemId)
    {
        ProtoMillRecipe protoRecipe = stage.getActiveRecipe();
        if (protoRecipe == null)
        {
            return;
        }

        string millGroupName = stage.getGroupName();

        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.MillStartedEvent))
        {
            if (string.IsNullOrEmpty(task.param))
            {
                _questManager.AddProgress(task);
            }
            else
            {
                var taskParams = task.param.Split(',');
                if (taskParams.Contains(millGroupName) || (taskParams.Contains(protoRecipe.lootTableId)))
                {
                    _questManager.AddProgress(task);
                }
            }
        }

        ProtoMill proto = PelneVexDatabase.GetDataByTypeAndId<ProtoMill>(itemId);

        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.ItemUsed))
        {
            if (!NullOrMatch(task.subtype, "feed"))
            {
                continue;
            }

            // Only the first cost of the recipe is credited. For example, a recipe costing wheat 3
            // and water 1 adds 3 to a "feed" task with param "wheat" and nothing to one with param
            // "water".
            if (task.param == protoRecipe.costs[0].Key)
            {
                _questManager.AddProgress(task, protoRecipe.costs[0].Value);
            }
        }
    }

    /// <summary>
    /// Uses the same matching as MillStartedAction, but reads the loot table id from the stage
    /// instead of the active recipe.
    /// </summary>
    private void MillCompletedAction(MillStage stage, string itemId)
    {
        string loottableId = stage.getLootTableId();
        string millGroupName = stage.getGroupName();

        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.MillCompletedEvent))
        {
            if (string.IsNullOrEmpty(task.param))
            {
                _questManager.AddProgress(task);
            }
            else
            {
                var taskParams = task.param.Split(',');
                if (taskParams.Contains(millGroupName) || taskParams.Contains(loottableId))
                {
                    _questManager.AddProgress(task);
                }
            }
        }
    }

    /// <summary>
    /// Counts a habitat start. param must match the habitat's data id and param2 must match the
    /// critter, each acting as a wildcard when empty.
    /// </summary>
    private void CritterHabitatStartedAction(CritterHabitat habitat, string critterId)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.CritterHabitatStartedEvent))
        {
            // itemId from entity must match the task param 1 (optional)
            // critterId from entity must match the task param 2 (optional)
            if (NullOrMatch(task.param, habitat.Data.id) && NullOrMatch(task.param2, critterId))
            {
                _questManager.AddProgress(task);
            }
        }
    }

    private void CritterHabitatCollectedAction(CritterHabitat habitat, string critterId)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.CritterHabitatCollectedEvent))
        {
            // habitatId from entity must match the task param 1 (optional)
            // critterId from entity must match the task param 2 (optional)
            if (NullOrMatch(task.param, habitat.Data.id) && NullOrMatch(task.param2, critterId))
            {
                _questManager.AddProgress(task);
            }
        }
    }

    /// <summary>
    /// Only the event id is compared with the task param. allParams is ignored.
    /// </summary>
    private void GenericEventAction(string eventId, string[] allParams)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.GenericEvent))
        {
            if (NullOrMatch(task.param, eventId))
            {
                _questManager.AddProgress(task);
            }
        }
    }

    /// <summary>
    /// Advances GenericEvent tasks by event id in the same way as GenericEventAction. itemId is not
    /// compared.
    /// </summary>
    private void MillEventAction(string eventId, string itemId)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.GenericEvent))
        {
            if (NullOrMatch(task.param, eventId))
            {
                _questManager.AddProgress(task);
            }
        }
    }

    /// <summary>
    /// Adds 1 to each AnimationComplete task whose param is empty or equals the animation id.
    /// </summary>
    private void AnimationCompleteAction(string animationId)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.AnimationComplete))
        {
            if (NullOrMatch(task.param, animationId))
            {
                _questManager.AddProgress(task);
            }
        }
    }

    /// <summary>
    /// Compares the category and the task param ignoring case. Here an empty param is not a
    /// wildcard and matches only an empty category id.
    /// </summary>
    private void MarketOpenCallback(string categoryId, int categoryItemCount)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.MarketOpen))
        {
            if (WellezoConvert.ToStringInvariant(categoryId).ToLowerInvariant() != task.param.ToLowerInvariant())
            {
                continue;
            }

            _questManager.AddProgress(task);
        }
    }

    /// <summary>
    /// Advances RuinExplore tasks whose subtype matches the event and whose param matches the ruin.
    /// param2 can additionally require particular heroes. Afterwards, ItemUsed "explore" tasks are
    /// credited with the ruin's entry costs.
    /// </summary>
    private void AdventureEventCallback(string itemId, string eventId, List<string> heroes, Dictionary<string, int> rewards, string soundID)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.RuinExplore))
        {
            if (!NullOrMatch(task.subtype, eventId))
            {
                continue;
            }

            if (!NullOrMatch(task.param, itemId))
            {
                continue;
            }

            // Specific Hero types may be specified in the param2
            List<string> specificHeroes = new List<string>();
            if (!string.IsNullOrEmpty(task.param2))
            {
                // Entries are split on commas and trimmed, and empty entries are dropped. For
                // example, " pet , hero_a ," becomes ["pet", "hero_a"].
                string[] heroStrings = task.param2.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var hero in heroStrings)
                {
                    string value = hero.Trim();
                    if (value != string.Empty)
                    {
                        specificHeroes.Add(value);
                    }
                }
            }

            // Check param2 to see if we need a specific hero/type in the explore
            if (specificHeroes.Count > 0)
            {
                // Convert heroes back to ids
                List<ProtoHero> heroesExploring = new List<ProtoHero>();
                //special case for count, check if enough heroes are exploring
                if (specificHeroes[0] == "count")
                {
                    if (int.Parse(specificHeroes[1]) > heroes.Count)
                    {
                        continue;
                    }
                }
                else
                {
                    // Heroes without ProtoHero data are left out, so they cannot satisfy any
                    // requirement.
                    foreach (var hero in heroes)
                    {
                        ProtoHero protoHero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(hero);
                        if (protoHero != null)
                        {
                            heroesExploring.Add(protoHero);
                        }
                    }

                    // Remove the heroes specified by id
                    for (int i = heroesExploring.Count - 1; i >= 0; i--)
                    {
                        ProtoHero hero = heroesExploring[i];
                        if (specificHeroes.Contains(hero.id))
                        {
                            heroesExploring.RemoveAt(i);
                            specificHeroes.Remove(hero.id);
                        }
                    }

                    // Remove specific types specified
                    for (int i = heroesExploring.Count - 1; i >= 0; i--)
                    {
                        ProtoHero hero = heroesExploring[i];
                        if (hero.IsPet && specificHeroes.Contains("pet"))
                        {
                            heroesExploring.RemoveAt(i);
                            specificHeroes.Remove("pet");
                        }
                        else if (hero.heroType == HeroType.Knight && specificHeroes.Contains("knight"))
                        {
                            heroesExploring.RemoveAt(i);
                            specificHeroes.Remove("knight");
                        }
                        // Any major or minor hero
                        else if (hero.heroType == HeroType.Major || hero.heroType == HeroType.Knight)
                        {
                            if (specificHeroes.Contains("hero"))
                            {
                                heroesExploring.RemoveAt(i);
                                specificHeroes.Remove("hero");
                            }
                        }
                    }

                    // Check to see if all were found
                    if (specificHeroes.Count > 0)
                    {
                        continue;
                    }
                }
            }

            _questManager.AddProgress(task);
        }

        ProtoRuin proto = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(itemId);

        // Each of the ruin's three entry costs whose item equals the task param adds its amount,
        // so two slots with the same item both add.
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.ItemUsed))
        {
            if (!NullOrMatch(task.subtype, "explore"))
            {
                continue;
            }

            if (task.param == proto.entryCostItem1)
            {
                _questManager.AddProgress(task, proto.entryCostAmount1);
            }

            if (task.param == proto.entryCostItem2)
            {
                _questManager.AddProgress(task, proto.entryCostAmount2);
            }

            if (task.param == proto.entryCostItem3)
            {
                _questManager.AddProgress(task, proto.entryCostAmount3);
            }
        }
    }

    /// <summary>
    /// Every FTUEComplete task gets 1. The id is not compared.
    /// </summary>
    private void FTUECompleteEventCallback(string id)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.FTUEComplete))
        {
            _questManager.AddProgress(task);
        }
    }

    /// <summary>
    /// Adds 1 to FreeHero tasks whose param is empty or equals the unlocked hero's id. total is not
    /// used.
    /// </summary>
    private void FreeHeroCallback(ProtoHero hero, int total)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.FreeHero))
        {
            if (NullOrMatch(task.param, hero.id))
            {
                _questManager.AddProgress(task);
            }
        }
    }

    /// <summary>
    /// The loot item of the chosen recipe stands in as the item id for "started" BuildingInteract
    /// tasks. recipeIndex has to be a valid index into recipeList.
    /// </summary>
    private void BuildingInteractStartCallback(ProtoMill interactData, int recipeIndex)
    {
        if (interactData == null)
        {
            return;
        }

        ProtoMillRecipe recipe = interactData.recipeList[recipeIndex];
        if (recipe == null || string.IsNullOrEmpty(recipe.lootItem))
        {
            return;
        }

        string itemId = recipe.lootItem;
        string subtype = ("started");

        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.BuildingInteract))
        {
            if (!NullOrMatch(task.subtype, subtype))
            {
                continue;
            }

            if (!NullOrMatch(task.param, itemId))
            {
                continue;
            }

            _questManager.AddProgress(task);
        }
    }

    /// <summary>
    /// On collection, the item id from the event is matched against "completed" BuildingInteract
    /// tasks. lootItems is not used.
    /// </summary>
    private void BuildingInteractCompleteCallback(string itemId, Dictionary<string, int> lootItems)
    {
        if (string.IsNullOrEmpty(itemId))
        {
            return;
        }

        string subtype = ("completed");

        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.BuildingInteract))
        {
            if (!NullOrMatch(task.subtype, subtype))
            {
                continue;
            }

            if (!NullOrMatch(task.param, itemId))
            {
                continue;
            }

            _questManager.AddProgress(task);
        }
    }

    /// <summary>
    /// Shared by the three crafting events. subtype must match the phase, param the reward and
    /// param2 the workshop, and any of them may be empty to match all.
    /// </summary>
    private void CraftingCallback(string diag, CraftingJob job, string eventId)
    {
        string itemId = job.RewardName;
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.Crafting))
        {
            if (!NullOrMatch(task.subtype, eventId))
            {
                continue;
            }

            if (!NullOrMatch(task.param, itemId))
            {
                continue;
            }

            if (!NullOrMatch(task.param2, job.WorkshopName))
            {
                continue;
            }
            _questManager.AddProgress(task);
        }
    }

    /// <summary>
    /// Adding a job also counts its ingredients. Each purchaseCosts entry of the reward item that
    /// equals an ItemUsed "craft" task's param adds its value; for example, planks 4 adds 4.
    /// </summary>
    private void CraftingJobAddedCallback(CraftingJob job)
    {
        CraftingCallback("CraftingJobAddedCallback", job, "added");

        ProtoInventoryItem recipeItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(job.RewardName);

        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.ItemUsed))
        {
            if (!NullOrMatch(task.subtype, "craft"))
            {
                continue;
            }

            foreach (var cost in recipeItem.purchaseCosts)
            {
                if (task.param == cost.Key)
                {
                    _questManager.AddProgress(task, cost.Value);
                }
            }
        }
    }

    /// <summary>
    /// Same crafting match as for added jobs, with phase "started".
    /// </summary>
    private void CraftingJobStartedCallback(CraftingJob job)
    {
        CraftingCallback("CraftingJobAddedCallback", job, "started");
    }

    /// <summary>
    /// Same crafting match as for added jobs, with phase "done".
    /// </summary>
    private void CraftingJobDoneCallback(CraftingJob job)
    {
        CraftingCallback("CraftingJobAddedCallback", job, "done");
    }

    #endregion // InteractCallbacks

    #region FriendsInquiryCallbacks

    /// <summary>
    /// Only "gift" and "speedseed" sends count. numSent is added to every SendSpeedSeed task
    /// without any param check.
    /// </summary>
    private void GiftSentCallback(string giftType, int numSent)
    {
        if (giftType == "gift" || giftType == "speedseed")
        {
            List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.SendSpeedSeed);

            foreach (ProtoQuestTask task in tasksByNotificationType)
            {
                _questManager.AddProgress(task, numSent);
            }
        }
    }

    #endregion // FriendsInquiryCallbacks

    #region Friends Callbacks

    /// <summary>
    /// Adds numSent to every AskForSpeedSeed task for any gift type.
    /// </summary>
    private void GiftRequestSentCallback(string giftType, int numSent)
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.AskForSpeedSeed);

        foreach (ProtoQuestTask task in tasksByNotificationType)
        {
            _questManager.AddProgress(task, numSent);
        }
    }

    #endregion // Freinds Callbacks

    #region Social Callbacks

    /// <summary>
    /// Adds 1 to every VisitFriend task, whichever friend was visited.
    /// </summary>
    private void VisitFriendCallback(string playerId)
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.VisitFriend);

        foreach (ProtoQuestTask task in tasksByNotificationType)
        {
            _questManager.AddProgress(task);
        }
    }

    /// <summary>
    /// Adds 1 to every UseFriendshipFertilizer task.
    /// </summary>
    private void FriendshipFertilizerCallback()
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.UseFriendshipFertilizer);

        foreach (ProtoQuestTask task in tasksByNotificationType)
        {
            _questManager.AddProgress(task);
        }
    }

    #endregion // Social Callbacks

    #region Backyard Callbacks

    /// <summary>
    /// Credits the same UseFriendshipFertilizer tasks as FriendshipFertilizerCallback, so sending
    /// water advances them too.
    /// </summary>
    private void BackFortyWaterSentCallback()
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.UseFriendshipFertilizer);

        foreach (ProtoQuestTask task in tasksByNotificationType)
        {
            _questManager.AddProgress(task);
        }
    }
    #endregion // Backyard Callbacks

    #region Alliance Callbacks

    /// <summary>
    /// Adds 1 to every JoinAlliance task. The alliance id and the owner flag are ignored.
    /// </summary>
    private void AllianceJoinCallback(string allianceId, bool isOwner)
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.JoinAlliance);

        foreach (ProtoQuestTask task in tasksByNotificationType)
        {
            _questManager.AddProgress(task);
        }
    }

    /// <summary>
    /// The mastery level is derived from the ruin's current points. For example, with subtype "3",
    /// a ruin at level 4 adds 1, and so does every later update while the level stays at 3 or more.
    /// </summary>
    private void HandleMasteryUpdated(RuinBehavior ruinBehavior)
    {
        int masteryPoints = ruinBehavior.MasteryPoints;
        int masteryLevel = ruinBehavior.GetMasteryForPoints(masteryPoints).masteryLevel;

        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.Mastery))
        {
            // Check to see if the quest specifies a type of Mastery
            if (!NullOrMatch(task.param, ruinBehavior.ProtoData.id))
            {
                continue;
            }

            // Only count if the completed level is less than or equal to the current task level
            if (int.Parse(task.subtype) > masteryLevel)
            {
                continue;
            }

            _questManager.AddProgress(task);
        }
    }

    /// <summary>
    /// Creating an alliance also advances JoinAlliance tasks, so creating and joining count the
    /// same.
    /// </summary>
    private void AllianceCreateCallback(bool autoAccept, int maxLevel, string language)
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.JoinAlliance);

        foreach (ProtoQuestTask task in tasksByNotificationType)
        {
            _questManager.AddProgress(task);
        }
    }

    /// <summary>
    /// Adds 1 to every RequestFarmHand task.
    /// </summary>
    private void RequestFarmHandCallback()
    {
        var tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.RequestFarmHand);

        foreach (var task in tasksByNotificationType)
        {
            _questManager.AddProgress(task);
        }
    }

    #endregion // Alliance Callbacks

    #region General Notifications

    /// <summary>
    /// Adds 1 to each SocialEvent task whose param is empty or equals the event id.
    /// </summary>
    private void HandleSocialEvent(string eventId)
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.SocialEvent);

        foreach (var task in tasksByNotificationType)
        {
            if (!NullOrMatch(task.param, eventId))
            {
                continue;
            }
            _questManager.AddProgress(task);
        }
    }

    /// <summary>
    /// Adds 1 per opened chest to every TreasureChestOpened task. The rewards and the map chunk are
    /// ignored.
    /// </summary>
    private void TreasureRewardsAppliedHandler(Dictionary<string, int> rewardMap, string mapChunkName)
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.TreasureChestOpened);

        foreach (var task in tasksByNotificationType)
        {
            _questManager.AddProgress(task);
        }
    }

    #endregion // General Notifications

    #region Boosts

    /// <summary>
    /// subtype filters by the boost's type id and param by the boost's own id, each acting as a
    /// wildcard when empty.
    /// </summary>
    void HandleOnBoostActivated(Boost boost)
    {
        // Quest List
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.BoostActivated))
        {
            if (!NullOrMatch(task.subtype, boost.Data.GetTypeId()))
            {
                continue;
            }

            if (!NullOrMatch(task.param, boost.Data.id))
            {
                continue;
            }

            _questManager.AddProgress(task);
        }
    }

    #endregion // Boosts

    #region Coop Events

    /// <summary>
    /// param2 sets a minimum for a single addition, not for the total. If param2 does not parse,
    /// the minimum stays 0. For example, with "50", adding 40 points adds nothing and adding 60
    /// adds 1.
    /// </summary>
    void HandleOnCoopEventPointsAdded(string eventID, int totalPoints, int addedPoints)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.EventPointsAdded))
        {
            if (!NullOrMatch(task.param, eventID))
            {
                continue;
            }
            int points = 0;
            int.TryParse(task.param2, out points);

            if (addedPoints >= points)
            {
                _questManager.AddProgress(task);
            }
        }
    }

    #endregion // Coop Events

    #region Quests

    /// <summary>
    /// Raises QuestProgress tasks to the watched quest's total by adding only the difference, and
    /// only on PROGRESS events. For example, a total of 7 with a task at 4 adds 3. A task already
    /// at 9 is left alone, since this handler never lowers progress.
    /// </summary>
    void HandleQuestEvent(string questId, SVQuestEventType eventType)
    {
        int totalProgress = SVQuestManager.Instance.GetTotalTaskProgress(questId);

        // Quest List
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.QuestProgress))
        {
            if (!NullOrMatch(task.param, questId))
            {
                continue;
            }

            if (eventType != SVQuestEventType.PROGRESS)
            {
                continue;
            }

            int currentProgress = task.runtimeProgress;
            if ( currentProgress < totalProgress )
            {
                _questManager.AddProgress(task,totalProgress - currentProgress);
            }
        }
    }

    #endregion // Quests

    /// <summary>
    /// Adds 1 to each TreasureHunt task whose param is empty or equals the tool used.
    /// </summary>
    void StartTreasureHuntingCallback(string toolName)
    {
        foreach (var task in _questManager.GetTasksByNotificationType(QuestTaskType.TreasureHunt))
        {
            if (!NullOrMatch(task.param, toolName))
            {
                continue;
            }

            _questManager.AddProgress(task);
        }
    }

    #region Connect4
    /// <summary>
    /// Adds 1 to every Connect4Complete task for each solved set.
    /// </summary>
    void HandleConnect4Complete(Connect4OfferSet set)
    {
        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.Connect4Complete);

        foreach (ProtoQuestTask task in tasksByNotificationType)
        {
            _questManager.AddProgress(task);
        }

    }

    /// <summary>
    /// OfferUpdated fires for any change to an offer, so only updates that leave the offer Complete
    /// are counted.
    /// </summary>
    void HandleConnect4OfferComplete(Connect4Offer offer)
    {
        if (offer == null || offer.State != Connect4OfferState.Complete)
        {
            return;
        }

        List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.Connect4OfferComplete);

        foreach (ProtoQuestTask task in tasksByNotificationType)
        {
            _questManager.AddProgress(task);
        }

    }
    #endregion // Connect 4

    #region Game of Chance
    /// <summary>
    /// Premium tasks count games that can use credits, and free tasks count the others.
    /// GameOfChancePlayed tasks count both kinds. An empty id or an unknown game adds nothing.
    /// </summary>
    void HandleGameofChancePlayed(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return;
        }

        ProtoGameOfChance protoGameOfChance = PelneVexDatabase.GetDataByTypeAndId<ProtoGameOfChance>(id);
        if (protoGameOfChance != null)
        {
            if (protoGameOfChance.canUseCredits)
            {
                List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.GameOfChancePremiumPlayed);
                foreach (ProtoQuestTask task in tasksByNotificationType)
                {
                    _questManager.AddProgress(task, 1);
                }
            }
            else
            {
                List<ProtoQuestTask> tasksByNotificationType = _questManager.GetTasksByNotificationType(QuestTaskType.GameOfChanceFreePlayed);
                foreach (ProtoQuestTask task in tasksByNotificationType)
                {
                    _questManager.AddProgress(task, 1);
                }
            }

            List<ProtoQuestTask> anyGameTasks = _questManager.GetTasksByNotificationType(QuestTaskType.GameOfChancePlayed);
            foreach (ProtoQuestTask task in anyGameTasks)
            {
                _questManager.AddProgress(task, 1);
            }
        }
    }

    /// <summary>
    /// Adds 1 per granted reward to every GameOfChanceRewardGranted task. The reward index is not
    /// used.
    /// </summary>
    void HandleGameofChanceRewardGranted(int index, GameOfChanceModel.Reward reward)
    {
        if (reward == null)
        {
            return;
        }

        var tasks = _questManager.GetTasksByNotificationType(QuestTaskType.GameOfChanceRewardGranted);
        foreach (ProtoQuestTask task in tasks)
        {
            _questManager.AddProgress(task, 1);
        }
    }
    #endregion // Game of Chance

    #region Social Boost
    /// <summary>
    /// subtype filters by the boost's group type as an invariant string, and param filters by the
    /// config id. A null config is ignored.
    /// </summary>
    void SocialBoostManager_OnBoostSentToAlliance(BoostConfig config)
    {
        if (config != null)
        {
            var tasks = _questManager.GetTasksByNotificationType(QuestTaskType.SocialBoostUsed);
            foreach (var task in tasks)
            {
                if (!NullOrMatch(task.subtype, WellezoConvert.ToStringInvariant(config.Data.groupType)))
                {
                    continue;
                }

                if (!NullOrMatch(task.param, config.Id))
                {
                    continue;
                }

                _questManager.AddProgress(task);
            }
        }
    }
    #endregion
}
