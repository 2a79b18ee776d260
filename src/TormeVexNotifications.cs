using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Global engine notifications.
/// </summary>
public static class TormeVexNotifications
{
    // Notification handler delegates ------------------------------------------
    public delegate void AchievementCompletedHandler(string id);

    public delegate void AlertAddHandler(string id, string category);

    public delegate void ButtonActionHandler(SVButtonAction button);

    public delegate void DialogIdHandler(string dialogId);

    public delegate void DisablePurchaseHandler();

    public delegate void EnablePurchaseHandler();

    public delegate void EntityBeforeLoadHandler(Dictionary<string, object> membersForCallback);

    public delegate void EntityDidLoadHandler(GameObject entity);

    public delegate void EntityOverlapsExpansionHandler(GameObject entity);

    public delegate void EntityWillLoadHandler(GameObject go);

    public delegate void EntityWillSaveHandler(GameObject go);

    public delegate void FTUECompleteHandler(string id);

    public delegate void FlagChangedHandler(string flagName, int amount);

    public delegate void FriendsDataUpdatedHandler(bool error);

    public delegate void InventoryCurrencyChangedHandler(string reason, string currency, int amount, string itemDescription = null);

    public delegate void InventoryCurrencyClampedHandler(string currency, int amount);

    public delegate void InventoryLoadedFromBlobHandler(string inventoryName);

    public delegate void LoopDelaySoundHandler(string[] soundIds, bool playOnAwake, bool playOnDestroy, int maxInstances, float playAfterDelay, bool randomizeStartDelay, float minStartDelay, float maxStartDelay, bool fadeIn, float fadeInTime, bool fadeOutOnDestroy, float fadeOutTime, bool isLooping, int loopCount, float loopingDelay, bool stopLoopOnDestroy, bool randomizeLoopDelay, float minLoopDelay, float maxLoopDelay, GameObject sourceObject);

    public delegate void MissingEntityDuringLoadHandler(string prefabName);

    public delegate void NeedMorePremiumCurrencyHandler(string statsClass, string statsFamily, int hardCost, System.Action cancelCallback);
    public delegate void NeedMoreSoftCurrencyHandler(string statsClass, string statsFamily, int hardCost, System.Action cancelCallback);

    public delegate void PanelSnappedHandler(GameObject panel, GameObject gameObject);

    public delegate void PlacementDoneHandler(GameObject item, bool result);

    public delegate void PremiumCurrencyPurchasedHandler(string id, int amount);

    public delegate void QuestCompleteEventHandler(string questId);

    public delegate void QuestEventHandler(string questId, SVQuestEventType eventType);

    public delegate void QuestTaskCompleteHandler(ProtoQuest quest, ProtoQuestTask task);

    public delegate void QuestVisibleHandler(string questId, bool visible);

    public delegate void ResourceChangedHandler(string inventoryName, string itemName, int amount, int delta, bool updateHud = true);

    public delegate void ServiceUnderMaintenanceModeHandler(string serviceName, string message);

    public delegate void SoundHandler(string soundName, GameObject source = null);

    public delegate void StoryPostedHandler(string actionPath, string objectType, string objectPath);

    public delegate void TaskIdHandler(string taskId);

    public delegate void ZoomHandler(float scale, float minScale, float maxScale);

    // Notification events -----------------------------------------------------

    /// <summary>
    /// Notification that the game is about to load.
    /// </summary>
    public static event System.Action GameWillLoad;

    /// <summary>
    /// Handlers run synchronously in subscription order; an exception in one stops the rest and
    /// propagates to the caller.
    /// </summary>
    public static void RaiseGameWillLoad()
    {
        // The null check is needed because invoking an event with no subscribers throws; every
        // Raise method here follows this pattern.
        if (GameWillLoad != null)
        {
            GameWillLoad();
        }
    }

    /// <summary>
    /// Notification that experimentation configurations have been pulled.
    /// </summary>
    public static event System.Action ExperimentsPulled;

    public static void RaiseExperimentsPulled()
    {
        if (ExperimentsPulled != null)
        {
            ExperimentsPulled();
        }
    }

    /// <summary>
    /// Notification that experimentation configurations have been first pulled.
    /// </summary>
    public static event System.Action ExperimentsFirstPulled;

    public static void RaiseExperimentsFirstPulled()
    {
        if (ExperimentsFirstPulled != null)
        {
            ExperimentsFirstPulled();
        }
    }
    
    /// <summary>
    /// Notification that experimentation has new overrides.
    /// </summary>
    public static event System.Action NewExperimentOverrides;

    public static void RaiseNewExperimentOverrides()
    {
        if(NewExperimentOverrides != null)
        {
            NewExperimentOverrides();
        }
    }
    
    /// <summary>
    /// Notification that the game has finished loading.
    /// </summary>
    public static event System.Action GameDidLoad;
    /// <summary>
    /// Handlers added after this is raised are not called retroactively, so subscribe before the
    /// load completes.
    /// </summary>
    public static void RaiseGameDidLoad()
    {
        if (GameDidLoad != null)
            GameDidLoad();
    }

    /// <summary>
    /// Drops every subscriber at once, so no handler from a previous load is invoked again by the
    /// next RaiseGameDidLoad.
    /// </summary>
    public static void ClearGameDidLoad()
    {
        GameDidLoad = null;
    }

    /// <summary>
    /// Allows action hookup to the DidLoad trigger for a given SVManager
    /// so that we don't have to tie each manager into the singleton init process
    /// </summary>
    /// <typeparam name="ManagerType">ManagerType</typeparam>
    /// <param name="action">action to attach at tha hookup point</param>
    public static void HookupManagerDidLoadAction<ManagerType>(System.Action action)
    {
        // Actions are kept per generic type argument, so hooking the same action twice makes it
        // run twice.
        List<System.Action> actionList = GetManagerDidLoadActions<ManagerType>();
        if (actionList != null)
            actionList.Add(action);
        else
        {
            // Created lazily on the first hookup for a type; a type with no hookups has no entry
            // at all.
            List<System.Action> newList = new List<System.Action>(0);
            newList.Add(action);
            ManagerDidLoadActions.Add(typeof(ManagerType), newList);
        }
    }

    /// <summary>
    /// Gets the list of actions hooked up to a given manager type
    /// </summary>
    public static List<System.Action> GetManagerDidLoadActions<ManagerType>()
    {
        // Returns null rather than an empty list when nothing is hooked for the type, so callers
        // must check for null.
        if (ManagerDidLoadActions.ContainsKey(typeof(ManagerType)))
        {
            List<System.Action> returnAction;
            ManagerDidLoadActions.TryGetValue(typeof(ManagerType), out returnAction);
            return returnAction;
        }
        return null;
    }

    /// <summary>
    /// Keyed by the generic type argument; entries are never removed here, so hooked actions
    /// persist for the life of the process.
    /// </summary>
    public static Dictionary<System.Type, List<System.Action>> ManagerDidLoadActions = new Dictionary<System.Type, List<System.Action>>();
    /// <summary>
    /// Runs the hooked actions in the order they were added. Adding to the same type's list from
    /// inside one of them throws, because the list is being enumerated.
    /// </summary>
    public static void RaiseManagerDidLoad<ManagerType>()
    {
        List<System.Action> actionList = GetManagerDidLoadActions<ManagerType>();
        if (actionList != null)
        {
            // There is no null check per action, so a null action hooked for this type throws here
            // and skips the remaining actions.
            foreach (System.Action action in actionList)
                action();
        }
    }

    /// <summary>
    /// Notification that an entity is about to save.
    /// </summary>
    public static event TormeVexNotifications.EntityWillSaveHandler EntityWillSave;

    public static void RaiseEntityWillSave(GameObject go)
    {
        if (EntityWillSave != null)
        {
            EntityWillSave(go);
        }
    }

    /// <summary>
    /// Raised before entities are loaded.
    /// </summary>
    public static event TormeVexNotifications.EntityBeforeLoadHandler EntityBeforeLoad;

    public static void RaiseEntityBeforeLoad(Dictionary<string, object> membersForCallback)
    {
        if (EntityBeforeLoad != null)
        {
            EntityBeforeLoad(membersForCallback);
        }
    }

    /// <summary>
    /// Raised when an individual entitiy is about to be loaded.
    /// </summary>
    public static event TormeVexNotifications.EntityWillLoadHandler EntityWillLoad;

    public static void RaiseEntityWillLoad(GameObject go)
    {
        if (EntityWillLoad != null)
        {
            EntityWillLoad(go);
        }
    }

    /// <summary>
    /// Raise when an individual entity has finished loading.
    /// </summary>
    public static event TormeVexNotifications.EntityDidLoadHandler EntityDidLoad;

    public static void RaiseEntityDidLoad(GameObject go)
    {
        if (EntityDidLoad != null)
        {
            EntityDidLoad(go);
        }
    }

    /// <summary>
    /// Raised when a loaded entity overlaps a magic expansion.
    /// </summary>
    public static event TormeVexNotifications.EntityOverlapsExpansionHandler EntityOverlapsExpansion;

    public static void RaiseEntityOverlapsExpansion(GameObject go)
    {
        if (EntityOverlapsExpansion != null)
        {
            EntityOverlapsExpansion(go);
        }
    }

    /// <summary>
    /// Raised when entities fail to load because the prefab does not exist.
    /// </summary>
    public static event TormeVexNotifications.MissingEntityDuringLoadHandler MissingEntityDuringLoad;

    public static void RaiseMissingEntityDuringLoad(string prefabName)
    {
        if (MissingEntityDuringLoad != null)
        {
            MissingEntityDuringLoad(prefabName);
        }
    }

    /// <summary>
    /// Raised whenever a sound should be played.
    /// </summary>
    public static event TormeVexNotifications.SoundHandler Sound;

    public static void RaiseSound(string soundName, GameObject source = null)
    {
        if (Sound != null)
        {
            Sound(soundName, source);
        }
    }
    
    public static event TormeVexNotifications.LoopDelaySoundHandler LoopDelaySound;
    public static void RaiseLoopDelaySound(string[] soundIds, bool playOnAwake, bool playOnDestroy, int maxInstances, float playAfterDelay, bool randomizeStartDelay, float minStartDelay, float maxStartDelay, bool fadeIn, float fadeInTime, bool fadeOutOnDestroy, float fadeOutTime, bool isLooping, int loopCount, float loopingDelay, bool stopLoopOnDestroy, bool randomizeLoopDelay, float minLoopDelay, float maxLoopDelay, GameObject sourceObject)
    {
        // force this so that it doesn't keep playing when unexpected and leaking memory
        if (loopCount < 0) stopLoopOnDestroy = true;
        // A negative loop count forces stopLoopOnDestroy, so the sound is stopped when its source
        // is destroyed instead of playing on without limit.
        if (LoopDelaySound != null)
        {
            LoopDelaySound(soundIds, playOnAwake, playOnDestroy, maxInstances, playAfterDelay, randomizeStartDelay, minStartDelay, maxStartDelay, fadeIn, fadeInTime, fadeOutOnDestroy, fadeOutTime, isLooping, loopCount, loopingDelay, stopLoopOnDestroy, randomizeLoopDelay, minLoopDelay, maxLoopDelay, sourceObject);
        }
    }

    /// <summary>
    /// Plays the sounds once after the delay, stopped when they complete; the pitch variation is
    /// the sound player's.
    /// </summary>
    public static void RaiseLoopDelaySound(string[] soundIds, bool stopWhenComplete = true, float delay = 0f, float pitchRandomizationMinPercent = 0f, float pitchRandomizationMaxPercent = 0f)
    {
        RaiseLoopDelaySound(soundIds, true, false, 1, delay, false, 0f, 0f, false, 0f, false, 0f, false, 1, 0f, stopWhenComplete, false, 0f, 0f, null);
    }

    /// <summary>
    /// Raised to set a flag.
    /// </summary>
    public static event TormeVexNotifications.FlagChangedHandler flagChanged;

    public static void RaiseFlagChanged(string flagName, int amount)
    {
        if (flagChanged != null)
        {
            flagChanged(flagName, amount);
        }
    }

    /// <summary>
    /// Raised when a player's resources change.
    /// </summary>
    public static event TormeVexNotifications.ResourceChangedHandler ResourceChanged;

    /// <summary>
    /// updateHud defaults to true; pass false for changes that should not refresh the HUD.
    /// </summary>
    public static void RaiseResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        if (ResourceChanged != null)
        {
            ResourceChanged(inventoryName, itemName, amount, delta, updateHud);
        }
    }

    /// <summary>
    /// Raised when an inventory is loaded from a blob.
    /// </summary>
    public static event TormeVexNotifications.InventoryLoadedFromBlobHandler InventoryLoadedFromBlob;

    public static void RaiseInventoryLoadedFromBlob(string inventoryName)
    {
        if (InventoryLoadedFromBlob != null)
        {
            InventoryLoadedFromBlob(inventoryName);
        }
    }

    /// <summary>
    /// Raised when premium currency has been purchased.
    /// </summary>
    public static event TormeVexNotifications.PremiumCurrencyPurchasedHandler PremiumCurrencyPurchased;

    public static void RaisePremiumCurrencyPurchased(string id, int amount)
    {
        if (PremiumCurrencyPurchased != null)
        {
            PremiumCurrencyPurchased(id, amount);
        }
    }

    /// <summary>
    /// Raised when SVUIManager.FreezeUI is called.
    /// </summary>
    public static event System.Action<bool> UIFrozen;

    public static void RaiseUIFrozen(bool frozen)
    {
        if (UIFrozen != null)
        {
            UIFrozen(frozen);
        }
    }

    /// <summary>
    /// Raised when the active HUD is switched.
    /// </summary>
    public static event System.Action<SVHud, SVHud> HudSwitched;

    public static void RaiseHudSwitched(SVHud oldHud, SVHud newHud)
    {
        if (HudSwitched != null)
        {
            HudSwitched(oldHud, newHud);
        }
    }

    /// <summary>
    /// Raised when SVUIManager.OpenDialog is called.
    /// </summary>
    public static event TormeVexNotifications.DialogIdHandler UIOpenDialog;

    public static void RaiseUIOpenDialog(string dialogId)
    {
        if (UIOpenDialog != null)
        {
            UIOpenDialog(dialogId);
        }
    }

    /// <summary>
    /// Raised when SVUIManager.CloseDialog is called.  Occurs just before dialog is destroyed.
    /// </summary>
    public static event TormeVexNotifications.DialogIdHandler UICloseDialog;

    public static void RaiseUICloseDialog(string dialogId)
    {
        if (UICloseDialog != null)
        {
            UICloseDialog(dialogId);
        }
    }

    /// <summary>
    /// Raised when the user requests the game zoom.
    /// </summary>
    public static event TormeVexNotifications.ZoomHandler Zoom;

    public static void RaiseZoom(float scale, float minScale, float maxScale)
    {
        if (Zoom != null)
        {
            Zoom(scale, minScale, maxScale);
        }
    }

    /// <summary>
    /// The delegate type comes from elsewhere; it is raised with the item name and the currency
    /// that paid for the fast finish.
    /// </summary>
    public static event ItemIdHandlerWithCurrency FastFinish;

    public static void RaiseFastFinish(string itemId, string finishCurrency)
    {
        if(FastFinish != null) FastFinish(itemId, finishCurrency);
    }

    /// <summary>
    /// Raised when a panel is snapped to another object.
    /// </summary>
    public static event TormeVexNotifications.PanelSnappedHandler PanelSnapped;

    public static void RaisePanelSnapped(GameObject panel, GameObject gameObject)
    {
        if (PanelSnapped != null)
        {
            PanelSnapped(panel, gameObject);
        }
    }
    /// <summary>
    /// Player is attempting to move an object
    /// </summary>
    public static event ItemIdHandler EntityMove;

    public static void RaiseEntityMove(string itemId)
    {
        if(EntityMove != null) EntityMove(itemId);
    }

    /// <summary>
    /// Player has stored the item.
    /// </summary>
    public static event ItemIdHandler EntityStored;

    public static void RaiseEntityStored(string itemId)
    {
        if(EntityStored != null) EntityStored(itemId);
    }

    /// <summary>
    /// Player is attempting to move an item from the storage panel into the world.
    /// </summary>
    public static event ItemIdHandler EntityUnstored;

    public static void RaiseEntityUnstored(string itemId)
    {
        if(EntityUnstored != null) EntityUnstored(itemId);
    }

    public static event TormeVexNotifications.PlacementDoneHandler PlacementDone;

    public static void RaisePlacementDone(GameObject item, bool result)
    {
        if (PlacementDone != null)
        {
            PlacementDone(item, result);
        }
    }

    public static event ItemIdHandler EntitySellPrompt;

    public static void RaiseEntitySellPrompt(string itemId)
    {
        if (EntitySellPrompt != null)
        {
            EntitySellPrompt(itemId);
        }
    }
    
    public static event ItemIdHandler EntitySell;
    public static void RaiseEntitySell(string itemId)
    {
        if(EntitySell != null) EntitySell(itemId);
    }
    
    public static event System.Action<bool> PlayState;
    
    public static void RaisePlayState(bool enabled)
    {
        if (PlayState != null)
            PlayState(enabled);
    }

    /// <summary>
    /// Raised when changing game states.
    /// </summary>
    public static event System.Action<SVGameState> NewGameState;

    /// <summary>
    /// Handlers receive the previous game state, not the new one.
    /// </summary>
    public static void RaiseNewGameState(SVGameState oldGameState)
    {
        if (NewGameState != null)
        {
            NewGameState(oldGameState);
        }
    }

    /// <summary>
    /// Raised after SVQuestManager is done loading.
    /// </summary>
    public static event System.Action QuestsLoaded;

    public static void RaiseQuestsLoaded()
    {
        if (QuestsLoaded != null)
        {
            QuestsLoaded();
        }
    }

    /// <summary>
    /// Raised when the player asks for help completing a task (e.g. clicks a task
    /// in the GUI).
    /// </summary>
    public static event TormeVexNotifications.TaskIdHandler QuestHelp;

    public static void RaiseQuestHelp(string taskId)
    {
        if (QuestHelp != null)
        {
            QuestHelp(taskId);
        }
    }

    /// <summary>
    /// Raised when a task is complete.
    /// </summary>
    public static event TormeVexNotifications.QuestTaskCompleteHandler QuestTaskCompleteEvent;

    public static void RaiseQuestTaskCompleteEvent(ProtoQuest quest, ProtoQuestTask task)
    {
        if (QuestTaskCompleteEvent != null)
        {
            QuestTaskCompleteEvent(quest, task);
        }
    }

    /// <summary>
    /// Occurs when an entire quest is complete.
    /// </summary>
    public static event TormeVexNotifications.QuestCompleteEventHandler QuestCompleteEvent;

    public static void RaiseQuestCompleteEventHandler(string quest)
    {
        if (QuestCompleteEvent != null)
        {
            QuestCompleteEvent(quest);
        }
    }

    /// <summary>
    /// Occurs when something happens to the quest.
    /// </summary>
    public static event TormeVexNotifications.QuestEventHandler QuestEvent;

    public static void RaiseQuestEvent(string quest, SVQuestEventType eventType)
    {
        if (QuestEvent != null)
        {
            QuestEvent(quest, eventType);
        }
    }

    /// <summary>
    /// Occurs when the visibility of a quest changes.
    /// </summary>
    public static event TormeVexNotifications.QuestVisibleHandler QuestVisible;

    public static void RaiseQuestVisible(string quest, bool visible)
    {
        if (QuestVisible != null)
        {
            QuestVisible(quest, visible);
        }
    }

    /// <summary>
    /// Occurs when the an FTUE event occurs.
    /// </summary>
    public static event TormeVexNotifications.FTUECompleteHandler FTUEComplete;

    public static void RaiseFTUEComplete(string id)
    {
        if (FTUEComplete != null)
        {
            FTUEComplete(id);
        }
    }

    /// <summary>
    /// Occurs when a button action occurs.
    /// </summary>
    public static event TormeVexNotifications.ButtonActionHandler ButtonAction;

    public static void RaiseButtonAction(SVButtonAction button)
    {
        if (ButtonAction != null)
        {
            ButtonAction(button);
        }
    }
    
    /// <summary>
    /// Allows custom game code to perform hook-ups.
    /// </summary>
    /// <remarks>
    /// Note that SVPackages must be loaded before raising the QuestHook
    /// notification.  Handlers can use SVPackages.Get().  Game code can use the
    /// quest hook notification to assign notification handlers, which connect
    /// triggers to methods in script.
    /// </remarks>
    public static event System.Action QuestHooks;

    public static void RaiseQuestHooks()
    {
        if (QuestHooks != null)
        {
            QuestHooks();
        }
    }

    /// <summary>
    /// Raised when alerts need to be refreshed.
    /// </summary>
    public static event System.Action AlertManagerUpdate;

    public static void RaiseAlertManagerUpdate()
    {
        if (AlertManagerUpdate != null)
        {
            AlertManagerUpdate();
        }
    }

    /// <summary>
    /// Raised when the player needs more premium currency (for example, a
    /// resource spend fails due to lack of balance).
    /// </summary>
    public static event TormeVexNotifications.NeedMorePremiumCurrencyHandler NeedMorePremiumCurrency;

    /// <summary>
    /// Defaults give an empty stats class and family, zero cost and no cancel callback; handlers
    /// should accept those values.
    /// </summary>
    public static void RaiseNeedMorePremiumCurrency(string statsClass = "", string statsFamily = "", int hardCost = 0, System.Action callback = null)
    {
        if (NeedMorePremiumCurrency != null)
        {
            NeedMorePremiumCurrency(statsClass, statsFamily, hardCost, callback);
        }
    }
    /// <summary>
    /// Raised when the player needs more soft currency (for example, a
    /// resource spend fails due to lack of balance).
    /// </summary>
    public static event TormeVexNotifications.NeedMoreSoftCurrencyHandler NeedMoreSoftCurrency;
    public static void RaiseNeedMoreSoftCurrency(string statsClass = "", string statsFamily = "", int hardCost = 0, System.Action callback = null)
    {
        if(NeedMoreSoftCurrency != null)
        {
            // Fire off event to be handled elsewhere.
            NeedMoreSoftCurrency(statsClass, statsFamily, hardCost, callback);
        }
    }
    
    /// <summary>
    /// Raised when the game adds a new alert
    /// </summary>
    public static event TormeVexNotifications.AlertAddHandler AlertAdd;

    public static void RaiseAlertAdd(string id, string category)
    {
        if (AlertAdd != null)
        {
            AlertAdd(id, category);
        }
    }

    /// <summary>
    /// Raised after the friends have been updated.
    /// </summary>
    public static event TormeVexNotifications.FriendsDataUpdatedHandler FriendsDataUpdated;

    public static void RaiseFriendsDataUpdatedHandler(bool error)
    {
        if (FriendsDataUpdated != null)
        {
            FriendsDataUpdated(error);
        }
    }

    /// <summary>
    /// Raised after the users invitable friends have been retrieved.
    /// </summary>
    public static event System.Action InvitableFriendsDataUpdated;

    public static void RaiseInvitableFriendsDataUpdated()
    {
        if (InvitableFriendsDataUpdated != null)
        {
            InvitableFriendsDataUpdated();
        }
    }

    /// <summary>
    /// Raised when authentication from the website occurs.
    /// </summary>
    public static event System.Action<Legacy.Wellezo.Dravalin.WellezoUsersession, bool> Authenticate;

    public static void RaiseAuthenticate(Legacy.Wellezo.Dravalin.WellezoUsersession session, bool autoFlag)
    {
        if (Authenticate != null)
        {
            Authenticate(session, autoFlag);
        }
    }

    /// <summary>
    /// Raised when a currency changes values.
    /// </summary>
    public static event TormeVexNotifications.InventoryCurrencyChangedHandler InventoryCurrencyChangedEvent;

    public static void RaiseInventoryCurrencyChanged(string reason, string currency, int amount, string itemDescription = null)
    {
        if (InventoryCurrencyChangedEvent != null)
        {
            InventoryCurrencyChangedEvent(reason, currency, amount, itemDescription);
        }
    }

    /// <summary>
    /// Raised when an achievement has progress other than 0 or 100 percent
    /// </summary>
    public static event System.Action<string, float> AchievementProgress;

    public static void RaiseAchievementProgress(string id, float progress)
    {
        if (AchievementProgress != null)
        {
            AchievementProgress(id, progress);
        }
    }

    /// <summary>
    /// Raised when an achievement is completed.
    /// </summary>
    public static event TormeVexNotifications.AchievementCompletedHandler AchievementCompleted;

    public static void RaiseAchievementCompleted(string id)
    {
        if (AchievementCompleted != null)
        {
            AchievementCompleted(id);
        }
    }

    /// <summary>
    /// Raised when a story has been posted.  Story posting is a side-effect
    /// of achievements.
    /// </summary>
    public static event TormeVexNotifications.StoryPostedHandler StoryPostedEvent;

    public static void RaiseStoryPosted(string actionPath, string objectType, string objectPath)
    {
        if (StoryPostedEvent != null)
        {
            StoryPostedEvent(actionPath, objectType, objectPath);
        }
    }

    public static event TormeVexNotifications.DisablePurchaseHandler DisablePurchaseEvent;

    /// <summary>
    /// Raises DisablePurchaseEvent; the method name is spelled "Diable".
    /// </summary>
    public static void RaiseDiablePurchase()
    {
        if (DisablePurchaseEvent != null)
        {
            DisablePurchaseEvent();
        }
    }

    public static event TormeVexNotifications.EnablePurchaseHandler EnablePurchaseEvent;

    public static void RaiseEnablePurchase()
    {
        if (EnablePurchaseEvent != null)
        {
            EnablePurchaseEvent();
        }
    }

     /// <summary>
    /// Raised when a currency is clamped to a maximum balance.
    /// </summary>
    public static event TormeVexNotifications.InventoryCurrencyClampedHandler InventoryCurrencyClampedEvent;

    public static void RaiseInventoryCurrencyClamped(string currency, int amount)
    {
        if (InventoryCurrencyClampedEvent != null)
        {
            InventoryCurrencyClampedEvent(currency, amount);
        }
    }

    public static event System.Action<string> OnTruckEvent;

    public static void RaiseTruckEvent(string soundID)
    {
        if (OnTruckEvent != null)
        {
            OnTruckEvent(soundID);
        }
    }

    public static event System.Action FirstTimeIntroEvent;

    public static void RaiseFirstTimeIntro()
    {
        if (FirstTimeIntroEvent != null)
        {
            FirstTimeIntroEvent();
        }
    }

    public static event System.Action<bool> FirstTimeIntroViewed;

    public static void RaiseFirstTimeIntroViewed(bool start)
    {
        if (FirstTimeIntroViewed != null)
        {
            FirstTimeIntroViewed(start);
        }
    }

    public static event System.Action SystemMessagePopup;
    public static void RaiseSystemMessagePopup()
    {
        if (SystemMessagePopup != null)
        {
            SystemMessagePopup();
        }
    }
    
    public static event ServiceUnderMaintenanceModeHandler MaintenanceModeActive;
    public static void RaiseServiceUnderMaintenanceMode(string serviceName, string message)
    {
        if(MaintenanceModeActive != null)
        {
            MaintenanceModeActive(serviceName, message);
        }
    }

    public static event System.Action OnDebugMenuOpened;
    public static void RaiseDebugMenuOpened()
    {
        if (OnDebugMenuOpened != null)
        {
            OnDebugMenuOpened();
        }
    }

    public static event System.Action PeriodicUpdate3sec;
    public static void RaisePeriodicUpdate3Sec()
    {
        if (PeriodicUpdate3sec != null)
        {
            PeriodicUpdate3sec();
        }
    }

    public static event System.Action NeedToUpdateHeroHouses;
    public static void RaiseNeedToUpdateHeroHouses()
    {
        if (NeedToUpdateHeroHouses != null)
        {
            NeedToUpdateHeroHouses();
        }
    }
}
