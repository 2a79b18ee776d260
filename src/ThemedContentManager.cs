// This is a client side architecture that induces points to serve as phases to quests and display in the postcard screen
// ----
// Phase completion and beginnings permit something to happen upon completion of the phase - ex. cleaning up a leftover dialog and displaying a dialog with IAP offers

using System;
using System.Collections.Generic;
using Wellezo.Core.Platform;


using UnityEngine;

/// <summary>
/// Keeps the live themed event in step with the game: it polls for the active theme, raises start
/// and expiry events, queues social gift tier rewards, and records per-theme history that the user
/// blob saves and restores. The manager subscribes to its own start, expire and phase-start events
/// in Awake, so its handlers run as ordinary listeners of those events.
/// </summary>
public class ThemedContentManager : MonoBehaviour, IUserBlobCallbacks2
{
    // ------ DELEGATES DEFINITIONS
    public delegate void ThemedContentEventStartHandler(string activeThemeId);
    public delegate void ThemedContentTimeStartExpireHandler(string expiringThemeId);
    public delegate void ThemedContentTimeFinishExpireHandler(string expiringThemeId);
    public delegate void ThemedContentPhaseCompleteHandler(string themeId, int completedPhaseIndex);
    public delegate void ThemedContentPhaseStartHandler(string themeId, int startedPhaseIndex);

    // ------ Consts
    private const string LOOT_IDENTIFIER = "_loot_";

    // ------ Member Vars
    int _max_history_size = 3;
    /// <summary>
    /// The theme id this manager last acted on; it is also written to the blob as THEME_ID.
    /// UpdateActiveTheme compares it with GetActiveThemeId to detect a start or an expiry, and
    /// empty means no theme is current.
    /// </summary>
    string _activethemeIDFromBlob = string.Empty;
    /// <summary>
    /// True from the moment StartExpire is raised until OnThemedContentFinishExpireHandler runs.
    /// While it is set, UpdateActiveTheme returns early, so only one expiry can be in flight at a
    /// time.
    /// </summary>
    bool _isPendingExpiration = false;
    /// <summary>
    /// Set only by RestoreFromBlobData. Until then UpdateActiveTheme does nothing, so the saved
    /// theme id is never compared before it has been loaded.
    /// </summary>
    bool _loadedBlob = false;
    /// <summary>
    /// Ordered newest first: GetHistoryById inserts new entries at index 0, and GetBlobDataToSave
    /// trims entries from the end.
    /// </summary>
    List<ThemedContentHistory> _historyList = new List<ThemedContentHistory>();
    /// <summary>
    /// Loot flags whose reward dialog has been queued but whose flag change has not arrived yet.
    /// CheckQueueSocialGiftLoots uses this list to avoid queueing the same tier twice, and
    /// OnFlagChanged handles only flags found here.
    /// </summary>
    List<string> _pendingLootGrants = new List<string>();
    
    // ------ Dialog Prefabs
    public SVDialog OnExpiredDialog;
    
    // ------ STATIC SINGLETON ---    
    private static ThemedContentManager _instance;

    // ------ Events
    public ThemedContentEventStartHandler OnThemedContentStart;
    public ThemedContentTimeStartExpireHandler OnThemedContentStartExpire; // Use to clean up the active theme for not for next theme.
    public ThemedContentTimeFinishExpireHandler OnThemedContentFinishExpire; // Use to clean up the active theme for not for next theme.
    public ThemedContentPhaseCompleteHandler OnThemedPhaseComplete; // Use to clean up the theme.
    public ThemedContentPhaseCompleteHandler OnThemedPhaseStart;

    /// <summary>
    /// Every constructed instance overwrites the static field, so Instance returns whichever
    /// component was constructed last.
    /// </summary>
    public ThemedContentManager()
    {
        _instance = this;
    }

    public static ThemedContentManager Instance
    {
        get { return _instance; }
    }
    
    #region Fire Events
    protected void RaiseThemedContentStart(string activeThemeId)
    {
        if (OnThemedContentStart != null)
        {
            OnThemedContentStart(activeThemeId);
        }   
    }
    
    protected void RaiseThemedContentStartExpire(string expiringThemeId)
    {
        if (OnThemedContentStartExpire != null)
        {
            OnThemedContentStartExpire(expiringThemeId);
        }
    }
    
    protected void RaiseThemedContentFinishExpire(string expiringThemeId)
    {
        if (OnThemedContentFinishExpire != null)
        {
            OnThemedContentFinishExpire(expiringThemeId);
        }
    }
    
    protected void RaiseThemedContentPhaseComplete(string themeId, int completedPhaseIndex)
    {
        if (OnThemedPhaseComplete != null)
        {
            OnThemedPhaseComplete(themeId, completedPhaseIndex);
        }
    }
    
    protected void RaiseThemedContentPhaseStart(string themeId, int startedPhaseIndex)
    {
        if (OnThemedPhaseStart != null)
        {
            OnThemedPhaseStart(themeId, startedPhaseIndex);
        }
    }
    #endregion

	#region Unity Startup
	public void Start()
    {
        // The setting value is cast to int. Until Start runs, the field keeps its initial value of
        // 3.
        _max_history_size = (int)PelneVexDatabase.GetSetting("ThemedPhaseHistoryLength");

        // These two subscriptions are made in Start rather than Awake; OnDestroy removes both.
        TormeVexNotifications.ResourceChanged += OnResourceChanged;
        TormeVexNotifications.flagChanged += OnFlagChanged;
    }

    void onGameLoaded() 
    {
        string activeThemeId = GetActiveThemeId();

        if (!string.IsNullOrEmpty(activeThemeId))
        {
            ProtoThemedContent theme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(activeThemeId);
            // Replays a change of the theme's gift item with delta 0. If the player already holds
            // enough of the item at load, a tier reward is queued without waiting for a real
            // change. OnResourceChanged also tracks a milestone with the value "0" here.
            OnResourceChanged(string.Empty, theme.socialGiftItemId, 0, 0, false);
        }
    }

    public void Awake()
    {
        // Registers for blob callbacks; RestoreFromBlobData and GetBlobDataToSave are this
        // manager's side of that exchange.
        SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
        OnThemedContentStart += OnThemedContentStartHandler;
        OnThemedContentStartExpire += OnThemedContentStartExpireHandler;
        OnThemedContentFinishExpire += OnThemedContentFinishExpireHandler;
        OnThemedPhaseStart += OnThemedPhaseStartHandler;
        SVQuestManager.RewardGrant += OnQuestRewardGrant;
        TormeVexNotifications.QuestCompleteEvent += OnQuestComplete;
        TormeVexNotifications.QuestEvent += OnQuestEvent;
        TormeVexNotifications.GameDidLoad += onGameLoaded;
        // UpdateActiveTheme is driven from two sources: this event, which fires when added
        // entities finish loading, and the 3-second periodic tick below.
        SVEntityChunkManager.LoadAddedEntitiesComplete += UpdateActiveTheme;
        TormeVexNotifications.PeriodicUpdate3sec += UpdateActiveTheme;
    }
    
    public void OnDestroy()
    {
        TormeVexNotifications.ResourceChanged -= OnResourceChanged;
        TormeVexNotifications.flagChanged -= OnFlagChanged;
        SVEntityChunkManager.LoadAddedEntitiesComplete -= UpdateActiveTheme;

        OnThemedContentStart -= OnThemedContentStartHandler;
        OnThemedContentStartExpire -= OnThemedContentStartExpireHandler;
        OnThemedContentFinishExpire -= OnThemedContentFinishExpireHandler;
        OnThemedPhaseStart -= OnThemedPhaseStartHandler;
        SVQuestManager.RewardGrant -= OnQuestRewardGrant;
        TormeVexNotifications.QuestEvent -= OnQuestEvent;
        TormeVexNotifications.GameDidLoad -= onGameLoaded;
        TormeVexNotifications.PeriodicUpdate3sec -= UpdateActiveTheme;
        TormeVexNotifications.QuestCompleteEvent -= OnQuestComplete;
    }
    #endregion

    #region Flag/Quest Events
    void OnFlagChanged(string flagName, int amount)
    {
        // Any flag change this manager did not queue as a loot grant is ignored.
        if (!_pendingLootGrants.Contains(flagName))
        {
            return;
        }

        string themeId = string.Empty;
        int rewardTier = 0;
        // For "spring_loot_1", the claim is recorded on history "spring" at tier 1, and the
        // milestone is tracked as tier 2.
        if (ParseLootFlagElements(flagName, out themeId, out rewardTier))
        {
            ThemedContentHistory history = GetHistoryById(themeId);
            if (history != null)
            {
                history.SetSocialLootClaimed(rewardTier);
            }

            // Analytics tiers are one-based, while the loot index is zero-based.
            int displayTier = rewardTier + 1;
            StatManager.Instance.TrackMilestone("event_social_reward_tier" + displayTier, "1");
        }

        // The flag is removed even when parsing fails, so a malformed pending flag is not kept.
        _pendingLootGrants.Remove(flagName);
    }

    private bool ParseLootFlagElements(string lootFlag, out string themeId, out int lootIdx)
    {
        string[] splitters = new string[]{ LOOT_IDENTIFIER };
        // Splitting "spring_loot_2" on the marker gives ["spring", "2"]. A theme id that itself
        // contains "_loot_" yields more than two parts, so parsing returns false.
        string[] parts = lootFlag.Split(splitters, StringSplitOptions.RemoveEmptyEntries);

        if (parts.Length != 2)
        {
            lootIdx = -1;
            themeId = string.Empty;
            return false;
        }
        else
        {
            themeId = parts[0];

            // On failure TryParse leaves lootIdx at 0 while the method returns false.
            if (Int32.TryParse(parts[1], out lootIdx))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Looks up history by theme id and creates it if missing. It returns null only for an empty
    /// id, so callers' null checks guard just that case.
    /// </summary>
    ThemedContentHistory GetHistoryById(string activeThemeId)
    {
        if (string.IsNullOrEmpty(activeThemeId))
        {
            return null;
        }

        foreach(var history in _historyList)
        {
            if (history.Id.Equals(activeThemeId))
            {
                return history;
            }
        }

        // we didn't find one, add a new one
        ThemedContentHistory newHistory = new ThemedContentHistory(activeThemeId);
        // The new entry goes at the front, so when the list is trimmed on save, the oldest-created
        // entries are the ones dropped.
        _historyList.Insert(0, newHistory);

        return newHistory;
    }

    void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        string activeThemeId = GetActiveThemeId();

        if (string.IsNullOrEmpty(activeThemeId))
        {
            return;
        }

        ProtoThemedContent theme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(activeThemeId);

        // The check for [quest Tasks] is done on server, just look to see if we have the correct currency and wut wut, progress for next loot!
        if (theme.socialGiftLoots != null && theme.socialGiftLoots.Count > 0 && itemName.Equals(theme.socialGiftItemId))
        {
            StatManager.Instance.TrackMilestone("event_social_" + theme.socialGiftItemId, string.Empty + delta);
            CheckQueueSocialGiftLoots();
        }
	}

    /// <summary>
    /// Queues at most one reward dialog per call: the first tier whose threshold the current gift
    /// count meets and that is neither pending nor already flagged. The queued dialog's callback
    /// calls this method again, so later tiers are queued one after another.
    /// </summary>
    public void CheckQueueSocialGiftLoots()
    {
        string activeThemeId = GetActiveThemeId();
        // Nothing is queued when no theme is active.
        if (string.IsNullOrEmpty(activeThemeId))
        {
            return;
        }
        ProtoThemedContent theme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(activeThemeId);

        // The check for [quest Tasks] is done on server, just look to see if we have the correct currency and wut wut, progress for next loot!
        if (theme.socialGiftLoots != null && theme.socialGiftLoots.Count > 0)
        {
            int lootIndex = 0;
            string queuedLootTableId;
            string lootFlag;

            // The gift count is the player's current holding of the gift item. It is compared
            // directly with each tier's socialGiftsNeeded.
            int socialCount = InventoryHelper.Currency.GetCount(theme.socialGiftItemId);

            ThemedContentHistory history = GetHistoryById(activeThemeId);
            if (history != null)
            {
                // Each check copies the live gift count into history and marks the theme ACTIVE.
                history.Social = socialCount;
                history.Status = ThemedContentHistory.ACTIVE;
            }

            // Tiers are walked in list order, and a tier's position in the list is its loot index
            // and flag suffix.
            foreach (ProtoThemedContentSocialGiftLoots loot in theme.socialGiftLoots)
            {
                lootFlag = activeThemeId + LOOT_IDENTIFIER + lootIndex;

                // If we have already queued or claimed the rewards, don't queue them up again.
                if (_pendingLootGrants.Contains(lootFlag) || InventoryHelper.Flags.GetCount(lootFlag) > 0)
                {
                    lootIndex++;
                    continue;
                }

                if( socialCount >= loot.socialGiftsNeeded)
                {
                    if (history != null)
                    {
                        history.SetSocialLootPending(lootIndex);
                    }

                    queuedLootTableId = loot.lootTableId;
                    // The flag is added before the dialog opens, so the later flag change from
                    // claiming can be matched in OnFlagChanged.
                    _pendingLootGrants.Add(lootFlag);

                    // The callback receives the dialog's GameObject and wires it to this tier's
                    // loot table and flag. lootIndex is captured by the closure, but it keeps the
                    // right value because the loop breaks right after queueing.
                    SVUIManager.Instance.QueueCustomDialog<FiveMaxRewardsDialog>(
                        delegate(GameObject dialog, object data)  
                        {
                            FiveMaxRewardsDialog rewardDialog = dialog.GetComponent<FiveMaxRewardsDialog>();
                            if (rewardDialog != null)
                            {
                                StatManager.Instance.TrackCount("hud_clicks", "dialog", "summer_social_tier" + (lootIndex + 1).ToString(), "view", 1);

                                rewardDialog.Setup(
	                                queuedLootTableId
	                                ,lootFlag
	                                ,delegate() 
                                    {
                                        StatManager.Instance.TrackCount("hud_clicks", "dialog", "summer_social_tier" + (lootIndex + 1).ToString(), "close", 1);
                                    // Client will trigger when flags are sent down as the claimed and when theme is finished
	                                });
                            }

                            // Records the rewards the dialog shows against this tier. It then
                            // re-enters the tier check, which skips this now-pending tier and
                            // queues the next eligible one, if any.
                            if (history != null)
                            {
                                history.SetupSocialRewards(lootIndex, rewardDialog.Rewards);
                            }

                            // RECURSE
                            CheckQueueSocialGiftLoots();
                        },
                        null);

                    // close the social dialog - Don't care about status, just clicked on the theme button.
                    ThemedSocialGiftDialog allSocialGiftDialog = SVUIManager.Instance.GetOpenDialogByType<ThemedSocialGiftDialog>();
	                // Any open ThemedSocialGiftDialog is closed so the reward dialog is not shown
	                // behind it.
	                if( allSocialGiftDialog != null )
	                {
	                    SVUIManager.Instance.CloseDialog( allSocialGiftDialog.gameObject, false );
	                }

                    // Stops after one tier. In the example above, the re-entry skips tier 1 as
                    // pending and finds 12 short of 20 for tier 2, so nothing more is queued.
                    break;
                }

                lootIndex++;
            }
        }
    }
    #endregion

    #region Quests and Phases
    /// <summary>
    /// Returns the active theme's phase list, or null when no theme is active or its data is
    /// missing.
    /// </summary>
    public List<ProtoThemedContentPhase> GetAllActivePhases()
    {
        string activeThemeId = GetActiveThemeId();

        if (!string.IsNullOrEmpty(activeThemeId))
        {
            ProtoThemedContent activeTheme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(activeThemeId);

            if (activeTheme == null)
            {
                return null;
            }
        
            return activeTheme.phases;
        }

        return null;
    }

    public int GetActivePhaseIndex()
    {
        string activeThemeId = GetActiveThemeId();

        if (!string.IsNullOrEmpty(activeThemeId))
        {
            ProtoThemedContent activeTheme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(activeThemeId);

            if (activeTheme == null)
            {
                return -1;
            }
                        
            // The current phase is the first one whose quest is running. The method returns -1 if
            // none is running, as it does for a missing theme.
            for(int curPhase = 0; curPhase < activeTheme.phases.Count; curPhase++)
            {
                if (SVQuestManager.isQuestActive(activeTheme.phases[curPhase].questId))
                {
                    return curPhase;
                }
            }

            // we didn't find an active quest!
            return -1;
        }

        return -1;
    }
    #endregion

    #region THEMED CONTENT Class
    public void RestoreFromBlobData(Dictionary<string, object> blobData)
    {
		// If THEME_ID is absent from the blob, the current value is kept.
		_activethemeIDFromBlob = WellezoUtil.GetOrDefault(blobData, "THEME_ID", _activethemeIDFromBlob);
        _historyList = new List<ThemedContentHistory>();

        // With a non-positive cap, saved history is ignored and the list stays empty.
        if( _max_history_size > 0 )
        {
            List<Dictionary<string, object>> histData = WellezoUtil.GetList(blobData, "hist");
            if( histData != null )
            {
                ThemedContentHistory newHistory;
                foreach( var dataDictionary in histData )
                {
                    newHistory = new ThemedContentHistory( string.Empty );
                    newHistory.RestoreFromBlobData( dataDictionary );
                    // Entries without an id are dropped, matching the filter used when saving.
                    if( !string.IsNullOrEmpty(newHistory.Id) )
                    {
                        _historyList.Add( newHistory );
                    }
                }
            }
        }
        
        // Only after this can UpdateActiveTheme start comparing themes.
        _loadedBlob = true;        
    }
    
    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary saveData = new BlobSaveDictionary();
        saveData.Add("THEME_ID", _activethemeIDFromBlob);

        BlobSaveList histList = new BlobSaveList();

        if( _max_history_size > 0 )
        {
            // Enforce history size max
            if( _historyList.Count > _max_history_size )
            {
                // Trimming replaces the live list, not just the saved copy. With a cap of 3 and 5
                // entries, entries 3 and 4 (the oldest created) are dropped from memory as well.
                _historyList = _historyList.GetRange(0, _max_history_size);
            }

            foreach( var historyData in _historyList )
            {
                if( !string.IsNullOrEmpty(historyData.Id) )
                {
                    histList.Add( historyData.GetBlobDataToSave() );
                }
            }
        }

        saveData.Add("hist", histList);

        return saveData;
    }
    #endregion

    // This component method should be the only one that handles updating the next/active event
    void UpdateActiveTheme()
    {
        // Runs only after the blob is loaded and while no expiry is in progress.
        if (!_loadedBlob || _isPendingExpiration)
        {
            return;
        }
        
        string activeThemeId = GetActiveThemeId();

        // A mismatch means a new theme started, the stored theme ended, or one theme replaced
        // another. The replacement case takes two passes: the first expires the old id, and once
        // FinishExpire clears it, a later pass starts the new one.
        if ( !_activethemeIDFromBlob.Equals( activeThemeId ) )
        {
            if (!string.IsNullOrEmpty(_activethemeIDFromBlob))
            {
                // Close the current dialogs we are showing before we expire the theme.
                if (!DialogManager.Instance.AnyQueuedDialogs())
                {
                    _isPendingExpiration = true;
                    RaiseThemedContentStartExpire(_activethemeIDFromBlob);                           
                }                                
            }
            else if (!string.IsNullOrEmpty(activeThemeId))
            {
                RaiseThemedContentStart(activeThemeId);
                // The id is stored only after listeners have handled the start.
                _activethemeIDFromBlob = activeThemeId;
            }

            // This runs on every pass that finds a mismatch, including passes where expiry was
            // deferred.
            ArtScheduleManager.Instance.UpdateNow();
            SVGameManager.RequestSaveUserBlob();
        }
    }

    void OnThemedContentStartHandler(string activeThemeId)
    {
        ThemedContentHistory history = GetHistoryById(activeThemeId);
        if (history != null)
        {
            history.Status = ThemedContentHistory.ACTIVE;
        }

        // Reset the phase quests that are not currently running
        List<ProtoThemedContentPhase> phases = GetAllActivePhases();
        if (phases != null)
        {
            foreach (ProtoThemedContentPhase phase in phases)
            {
                if (!string.IsNullOrEmpty(phase.questId))
                {
                    ProtoQuest quest = SVQuestManager.Instance.GetQuest(phase.questId);
                    if (quest != null && quest.runtimeState != ProtoQuestState.Active)
                    {
                        SVQuestManager.Instance.ResetQuest(quest);
                    }
                }
            }
        }
    }
     
    void OnThemedContentStartExpireHandler(string inactiveThemeId)
    {
        ThemedContentHistory history = GetHistoryById(inactiveThemeId);
        if (history != null)
        {
            history.Status = ThemedContentHistory.FINISHEDBUTNOTSHOWN;
        }

        ProtoThemedContent theme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(inactiveThemeId);

        // The two prefab paths are the expiry popup with and without a reward. FinishExpire is
        // raised only from this callback, so _isPendingExpiration stays set until cleanup
        // completes.
        CleanUpManager.InitiateCleanUp("UI-Prefabs-F2M/Misc/EventExpiredPopup", "UI-Prefabs-F2M/Misc/EventExpiredPopup_NoReward", true/*queue popups*/, theme, delegate()
        {
            RaiseThemedContentFinishExpire(inactiveThemeId);
            TormeVexNotifications.RaiseNeedToUpdateHeroHouses();
        });
    }
     
    void OnThemedContentFinishExpireHandler(string inactiveThemeId)
    {
        ThemedContentHistory history = GetHistoryById(inactiveThemeId);
        if (history != null)
        {
            history.Status = ThemedContentHistory.FINISHED;
        }

        // Clearing the stored id and the pending flag lets the next UpdateActiveTheme pass detect
        // and start the next theme.
        _activethemeIDFromBlob = string.Empty;

        // flag to begin poll for next Event
        _isPendingExpiration = false;
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// On every phase start, workshops holding expired items are cancelled.
    /// </summary>
    void OnThemedPhaseStartHandler(string themeId, int startedPhaseIndex)
    {
        // Clean up any issues!
        WorkshopCollect.CancelAllWorkshopsWithExpiredItems(true);
    }

    /// <summary>
    /// Handles every completed quest, not only theme phases. When the quest consumes task items,
    /// the amount of each crafting or resource-changed task item is removed from currency.
    /// </summary>
    void OnQuestComplete(string questId)
    {
        if (!string.IsNullOrEmpty(questId))
        {
            ProtoQuest quest = SVQuestManager.Instance.GetQuest(questId);
            if (quest != null && quest.consumeTaskItems)
            {
                foreach (ProtoQuestTask task in quest.tasks)
                {
                    if (        task.type == QuestTaskType.Crafting 
                            ||  task.type == QuestTaskType.ResourceChanged)
                    {
                        InventoryHelper.Currency.Remove(task.param, task.amount, "Themed Content Consumes Quest Items", null);
                    }
                }
            }
        }
    }

    void OnQuestRewardGrant(ProtoQuest quest, ProtoQuestReward[] rewards)
    {
        string activeThemeId = GetActiveThemeId();

        if (!string.IsNullOrEmpty(activeThemeId))
        {
            ProtoThemedContent activeTheme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(activeThemeId);

            if (activeTheme.phases != null && activeTheme.phases.Count > 0)
            {
                for (int curPhase = 0; curPhase < activeTheme.phases.Count; curPhase++)
                {
                    // The loop does not break, so a quest used by several phases records rewards
                    // for each of them.
                    if (activeTheme.phases[curPhase].questId.Equals(quest.id))
                    {
                        ThemedContentHistory history = GetHistoryById(activeThemeId);
                        if (history != null)
                        {
                            history.SetupPhaseRewards(curPhase, rewards);
                        }
                    }
                }
            }
        }
    }

    void OnQuestEvent(string quest, SVQuestEventType eventType)
    {
        string activeThemeId = GetActiveThemeId();

        if (!string.IsNullOrEmpty(activeThemeId))
        {
            ProtoThemedContent activeTheme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(activeThemeId);

            if (activeTheme.phases != null && activeTheme.phases.Count > 0)
            {
                // History is fetched at most once, and only when a phase matches, so unrelated
                // quest events never create a history entry.
                ThemedContentHistory history = null;

                // if the quest is the first quest
                for (int curPhase = 0; curPhase < activeTheme.phases.Count; curPhase++)
                {
                    if (activeTheme.phases[curPhase].questId.Equals(quest))
                    {
                        if (history == null)
                        {
                            history = GetHistoryById(activeThemeId);
                        }

                        switch (eventType)
                        {
                            case SVQuestEventType.ACTIVE:
                                // Activating the first phase marks the event as begun and shown.
                                if (curPhase == 0)
                                {
                                    StatManager.Instance.TrackMilestone("Event_Start_" + activeThemeId, "1");

                                    if (history != null)
                                    {
                                        history.Status = ThemedContentHistory.ACTIVEANDSHOWN;
                                    }
                                }

                                if (history != null)
                                {
                                    history.SetPhaseStart(curPhase);
                                }

                                StatManager.Instance.TrackMilestone("Event_Start_Phase" + curPhase + "_" + activeThemeId, "1");
                                RaiseThemedContentPhaseStart(activeThemeId, curPhase);
                                TormeVexNotifications.RaiseNeedToUpdateHeroHouses();
                                break;
                            case SVQuestEventType.COMPLETE:
                                if (history != null)
                                {
                                    history.SetPhaseComplete(curPhase);
                                }

                                // Completing the last phase marks the whole theme FINISHED.
                                if (curPhase == (activeTheme.phases.Count - 1))
                                {
                                    if (history != null)
                                    {
                                        history.Status = ThemedContentHistory.FINISHED;
                                    }

                                    StatManager.Instance.TrackMilestone("Event_Complete_" + activeThemeId, "1");
                                }

                                StatManager.Instance.TrackMilestone("Event_Complete_Phase" + curPhase + "_" + activeThemeId, "1");
                                RaiseThemedContentPhaseComplete(activeThemeId, curPhase);
                                break;
                        }
                    }
                }
            }
        }
    }

    #region Local Static Util Helpers

    //GA interface util methods
	public static string GetActiveThemeId()
    {   
        // Picks the active theme from all themed content: the first one inside its time window
        // whose quest switch evaluates true. If several qualify, the dictionary's enumeration
        // order decides which one wins.
        Dictionary<string, ProtoThemedContent> themedContent = PelneVexDatabase.GetDataByType<ProtoThemedContent>(true);
        
        foreach (var content in themedContent.Values)
        {
            long startTime = (long)ProtoExpressionExtensions.EvaluateOrDefault(content.startTimeExpression, 0);
            long endTime = (long)ProtoExpressionExtensions.EvaluateOrDefault(content.endTimeExpression, 0);
            // A start or end time of 0 means that side is unbounded. Example: with start 0, end
            // 1000 and a current time of 1200, the theme is skipped.
            if ((startTime != 0 && SVTime.CurrentUnix() < startTime) || (endTime != 0 && SVTime.CurrentUnix() > endTime))
            {
                continue;
            }

            if (ProtoExpressionExtensions.EvaluateOrDefault(content.questOnOffExpression, true))
            {
                return content.id;                
            }
        }

        return string.Empty;
    }

    public static string GetSocialGiftItemId()
    {
        string activeThemeId = GetActiveThemeId();

        if (!string.IsNullOrEmpty(activeThemeId))
        {
            ProtoThemedContent theme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(activeThemeId);
            if (theme != null)
            {
                return theme.socialGiftItemId;
            }
        }

        // Returns null, not an empty string, when there is no active theme or its data is missing.
        return null;
    }

    public static object GetThemeStartTime(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("GetThemeStartTime", args, new string[] { "ThemeId" });
        
        string themeId = (string)args[0];
        
        ProtoThemedContent info = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(themeId);
        
        if (info == null)
        {
            // An unknown theme id yields 0, the same value as an unset start time.
            return 0;
        }
        
        return ProtoExpressionExtensions.EvaluateOrDefault(info.startTimeExpression, 0);
    }
    
    public static object GetThemeEndTime(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("GetThemeEndTime", args, new string[] { "ThemeId" });
        
        string themeId = (string)args[0];
        
        ProtoThemedContent info = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(themeId);
        
        if (info == null)
        {
            return 0;
        }
        
        return ProtoExpressionExtensions.EvaluateOrDefault(info.endTimeExpression, 0);
    }

    public static object GetThemeTimeProgressPct(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("GetThemeEndTime", args, new string[] { "ThemeId" });
        
        string themeId = (string)args[0];
        
        ProtoThemedContent info = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(themeId);
        
        if (info == null)
        {
            return 0;
        }

        long endTime = (long)ProtoExpressionExtensions.EvaluateOrDefault(info.endTimeExpression, 0);
        long startTime = (long)ProtoExpressionExtensions.EvaluateOrDefault(info.startTimeExpression, 0);

        // This is the remaining share of the window, and the return value is its clamped
        // complement. Example: with start 1000, end 2000 and now 1250, 750/1000 = 0.75 remains, so
        // 0.25 is returned.
        float timeLeft = (float)(endTime - SVTime.CurrentUnix()) / (float)(endTime - startTime);

        return (1f - Mathf.Min(1f, Mathf.Max(0f, timeLeft)));
    }

    public static object IsThemeIdActive(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("GetEventActiveIdExpression", args, new string[] { "ThemeId", "onOffType" });
        string themeId = (string)args[0];
        string onOffType = (string)args[1];
        return IsThemeIdActive(themeId, onOffType);
    }

    /// <summary>
    /// The time window is checked the same way as in GetActiveThemeId. Then "art" or "quests"
    /// selects which on/off expression decides, and any other type counts as active. An id not
    /// found returns false.
    /// </summary>
    public static bool IsThemeIdActive(string themeId, string onOffType)
    {
        Dictionary<string, ProtoThemedContent> allThemedContent = PelneVexDatabase.GetDataByType<ProtoThemedContent>(true);
        
        foreach (var content in allThemedContent.Values)
        {
            if (content.id.Equals(themeId))
            {
                long startTime = (long)ProtoExpressionExtensions.EvaluateOrDefault(content.startTimeExpression, 0);
                long endTime = (long)ProtoExpressionExtensions.EvaluateOrDefault(content.endTimeExpression, 0);
                if ((startTime != 0 && SVTime.CurrentUnix() < startTime) || (endTime != 0 && SVTime.CurrentUnix() > endTime))
                {
                    return false;
                }

                switch (onOffType)
                {
                    case "art":
                        return ProtoExpressionExtensions.EvaluateOrDefault(content.artOnOffExpression, true);
                    case "quests":
                        return ProtoExpressionExtensions.EvaluateOrDefault(content.questOnOffExpression, true);
                    default:
                        return true;
                }
            }
        }
     
        return false;
    }

    public static object IsThemePhaseActive(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("IsPhaseIdActiveExpression", args, new string[] { "ThemeId", "PhaseIndex" });
        
        string themeId = (string)args[0];
        // The phase index arrives as a string argument and is parsed here.
        int phaseIndex = Int32.Parse((string)args[1]);

        // make sure the id is still active
        if (!(bool)IsThemeIdActive(evalContext, new object[] {themeId, "quests"}))
        {
            return false;
        }

        ProtoThemedContent theme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(themeId);
        
        if (theme == null)
        {
            return false;
        }

        // An out-of-range index returns false instead of indexing the phase list.
        if (phaseIndex < 0 || phaseIndex >= theme.phases.Count)
        {
            return false;
        }

        return SVQuestManager.isQuestActive(theme.phases[phaseIndex].questId);
    }

    /// <summary>
    /// Encodes the theme's state as a number. 0 means no valid state. While a phase quest runs, the
    /// phase index plus ThemedContentHistory.ACTIVE is returned. Count + 1 means the last phase is
    /// done but the final FTUE quest is not. Count + 2 means everything is done.
    /// </summary>
    public static object GetThemeHeroHouseIndex(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("GetThemeActivePhaseIndex", args, new string[] { "ThemeId" });

        string themeId = (string)args[0];

        ProtoThemedContent theme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(themeId);

        if (theme == null)
        {
            return 0;
        }

        // if our event has expired
        if ((bool)IsThemeIdActive(evalContext, new object[] { themeId, "quests" }) == false)
        {
            // If the player has accepted and completed a quest, we want this to see that it is completed
            // Intended to show that after the the event has ended, to show the player which phases they completed before the theme completely finished.
            if(SVQuestManager.isQuestCompleted(theme.phases[theme.phases.Count-1].questId) == true)
            {
                // After expiry, only a fully completed run keeps its finished state: 3 phases with
                // the last one completed give 5, otherwise 0.
                return theme.phases.Count + 2;
            }
            else
            {
                return 0;
            }
        }

        for (int curPhase = 0; curPhase < theme.phases.Count; curPhase++)
        {
            if (SVQuestManager.isQuestActive(theme.phases[curPhase].questId))
            {
                return curPhase + ThemedContentHistory.ACTIVE;
            }
        }

        // If the quest has been accompleted and we dont have a final FTUE quest, return A_PFE. If we have a final FTUE and the player has completed the quest return A_PFE, otherwise return A-PCbutMeantForFTUE.
        if (SVQuestManager.isQuestCompleted(theme.phases[theme.phases.Count - 1].questId) == true)
        {
            // With 3 phases and the last completed: no final FTUE quest, or a completed one, gives
            // 5, while an uncompleted FTUE quest gives 4.
            if ( (string.IsNullOrEmpty(theme.finalFTUEQuestId)) || (!theme.finalFTUEQuestId.Equals(null) && SVQuestManager.isQuestCompleted(theme.finalFTUEQuestId) == true))
            {
                return theme.phases.Count + 2;
            }
            else
            {
                return theme.phases.Count + 1;
            }
        }

        // We did not execute a valid state
        return 0;
    }

    #endregion
}
