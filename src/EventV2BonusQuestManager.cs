using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventV2BonusQuestManager : IDisposable
{
    private const string DOOBER_MARKER_PREFIX = "Doober_BonusQuest_";

    private IEventTypeV2Context _context;
    protected ProtoEventV2BonusQuest[] _bonusQuests; // bonus quest prototypes
    protected ProtoQuest[] _bonusProtoQuests;

    public EventV2BonusQuestManager(IEventTypeV2Context context, ProtoEventV2BonusQuest[] bonusQuests)
    {
        _context = context;

        // With no quests or no quest manager the arrays are left empty and no quest listener is
        // registered, so Dispose only removes a handler that was never added.
        if (bonusQuests == null || bonusQuests.Length == 0 || SVQuestManager.Instance == null)
        {
            _bonusQuests = new ProtoEventV2BonusQuest[0];
            _bonusProtoQuests = new ProtoQuest[0];
            HasBonusQuests = false;
            return;
        }

        _bonusQuests = bonusQuests;
        HasBonusQuests = true;
        // The quest protos are looked up once here, so later reads use these references rather
        // than a fresh database lookup.
        _bonusProtoQuests = new ProtoQuest[_bonusQuests.Length];//store them aside so we dont have to deal with DB diffs
        for (int i = 0; i < bonusQuests.Length; i++)
        {
            _bonusProtoQuests[i] = PelneVexDatabase.GetDataByTypeAndId<ProtoQuest>(bonusQuests[i].questId);
        }
            
        // Dispose must be called to remove this static subscription; otherwise the notifier keeps
        // this manager alive and it keeps handling quest events.
        TormeVexNotifications.QuestEvent += HandleQuestEvent;
    }

    public ProtoEventV2BonusQuest[] BonusQuests
    {
        get { return _bonusQuests; }
    }

    public ProtoQuest[] BonusProtoQuests
    {
        get { return _bonusProtoQuests; }
    }

    public bool HasBonusQuests { get; private set; }

    public ProtoQuest CurrentBonusQuest
    {
        get
        {
            ProtoQuest result = null;
            if (_bonusProtoQuests != null && _bonusProtoQuests.Length > 0)
            {
                // Only the first entry's type is checked, so the whole track is treated as manual
                // if it is; the last quest is returned whatever its state.
                if(_bonusQuests[0].questType == ProtoEventV2BonusQuest.QuestType.ManualActivate)//Manual trigger bonus quests should all be available and its ignored
                {
                    result = _bonusProtoQuests[_bonusProtoQuests.Length - 1];
                }
                else
                {
                    // Returns the first Active quest in track order, or null when none is active.
                    for(int i = 0; i < _bonusProtoQuests.Length; ++i)
                    {
                        if(_bonusProtoQuests[i].runtimeState == ProtoQuestState.Active)
                        {
                            result = _bonusProtoQuests[i];
                            break;
                        }
                    }
                }
            }

            return result;
        }
    }

    public void Dispose()
    {
        TormeVexNotifications.QuestEvent -= HandleQuestEvent;
    }

    private void HandleQuestEvent(string questId, SVQuestEventType eventType)
    {
        // Events for quests outside this event context are ignored, so unrelated quest progress
        // doesn't trigger bonus payouts.
        if(_context != null && EventTypeV2Manager.IsValidQuest(_context, questId))
        {
            //bonus quest progress check
            CheckAndCompleteBonusQuests(false);
        }
    }

    /// <summary>
    /// Checks and progresses the bonus quest track. 
    /// </summary>
    /// <param name="spawnFromDooberMarkers">If true, the rewards are spawned from Doober markers. If false, the rewards are spawned from the Event Progress button.</param>
    public bool CheckAndCompleteBonusQuests(bool spawnFromDooberMarkers,bool manuallyTriggered = false)
    {
        bool hasCompletedAQuest = false;

        if (_bonusQuests != null && SVQuestManager.Instance != null)
        {
            for (int i = 0; i < _bonusQuests.Length; i++)
            {
                ProtoEventV2BonusQuest bonusQuest = _bonusQuests[i];
                // Markers are numbered from 1, so the quest at index 0 sprays to
                // "Doober_BonusQuest_1".
                string dooberMarker = spawnFromDooberMarkers ? DOOBER_MARKER_PREFIX + (i+1) : null;
                // The check runs before the OR, so every quest is evaluated even after an earlier
                // one has completed.
                hasCompletedAQuest = CheckAndCompleteBonusQuest(bonusQuest, bonusQuest.autoGrantReward, dooberMarker,manuallyTriggered) || hasCompletedAQuest;
            }
        }

        return hasCompletedAQuest;
    }

    /// <summary>
    /// Checks and progresses the bonus quest track. 
    /// </summary>
    /// <param name="bonusQuest">Event Bonus Quest data</param>
    /// <param name="autoGrantRewards">If true, the bonus rewards are automatically granted without showing a reward collection dialog.</param>
    /// <param name="dooberMarker">If provided, the spawned rewards will only go to the matching Doober Marker in the UI.</param>
    private bool CheckAndCompleteBonusQuest(ProtoEventV2BonusQuest bonusQuest, bool autoGrantRewards, string dooberMarker = null, bool manuallyTriggered = false)
    {
        bool fromMarkers = !string.IsNullOrEmpty(dooberMarker);

        ProtoQuest quest = SVQuestManager.Instance.GetQuest(bonusQuest.questId);
        
        // Manual quests only pay out when triggered explicitly, never from quest-event progress.
        if(bonusQuest.questType == ProtoEventV2BonusQuest.QuestType.ManualActivate && !manuallyTriggered)
        {
            return false;
        }
                
        // Only an Active quest with all tasks done pays out, so a quest that is already completed
        // isn't rewarded twice.
        if (quest != null && quest.runtimeState == ProtoQuestState.Active && quest.AreTasksComplete())
        {
            if (autoGrantRewards || manuallyTriggered)
            {
                // Other dialogs are closed first so the bonus reward dialog is what the player
                // sees.
                SVUIManager.Instance.CloseAllDialogs();
                SVDialog rewardDialog = SVAssetManager.Load<SVDialog>(_context.ProtoEventV2.BonusRewardDialog);
                SVUIManager.Instance.QueueOrOpenDialog(rewardDialog, true);
            }

			//make sure quest rewards are ignored since we will spoon feed the rewards aside of the main rewards
			SVQuestManager.Instance.CompleteQuest(quest, autoGrantRewards);//This is where the quest is completed and can switch to another quest

            // Rewards come from the bonus loot table rather than the quest's own rewards and are
            // rolled again on every completion.
            LootArgs args = new LootArgs(bonusQuest.lootTableId);
            Dictionary<string, int> result = LootTableManager.Instance.RollDoobers(args);

            // Rolled rewards are only handed out through the market screen or sprayed doobers when
            // auto grant is off.
            if (!autoGrantRewards)
            {
                foreach (KeyValuePair<string, int> reward in result)
                {
                    ProtoData data = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(reward.Key);
                    if (data is IProtoMarketItem)
                    {
                        //show it in the marketitem screen and add it to the purchased list
                        InventoryHelper.GrantedMarketItems.Add(reward.Key, reward.Value, "Event_Phase_Reward", false, "bonus quest- " + bonusQuest.questId, true);
                    }
                    else if (data is ProtoInventoryItem)
                    {
                        if (fromMarkers)
                        {
                            SVUIManager.Instance.SprayUIDoobersForResource(reward.Key, reward.Value, 1, dooberMarker);
                        }
                        else
                        {                        
                            // With no marker, doobers spray from the centre of the main camera's
                            // view, 10 units in front of it.
                            SVUIManager.Instance.SprayDoobersForResource(reward.Key, reward.Value, 1, Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10)));
                        }
                    }
                }
            }
            
            return true;
        }

        return false;
    }


	public void ResetAllBonusQuests()
	{
		SVQuestManager questManager = SVQuestManager.Instance;
		if (questManager != null && _bonusProtoQuests != null && _bonusProtoQuests.Length > 0) 
		{
			foreach(ProtoQuest bonus in _bonusProtoQuests)
			{
				questManager.ResetQuest(bonus);
			}
		}
	}

	public void ResetBonusQuest(ProtoQuest quest)
	{
		SVQuestManager questManager = SVQuestManager.Instance;
		if (questManager == null) 
		{
			return;
		}

		foreach(ProtoQuest bonus in _bonusProtoQuests)
		{
			// Only a quest whose id belongs to this track is reset; any other id is ignored.
			if (bonus.id == quest.id)
				questManager.ResetQuest(quest);
		}
	}
}
