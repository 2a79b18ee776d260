using UnityEngine;
using System.Linq;
using System.Timers;

/// <summary>
/// This class is created by the view: staticcompletebar.prefab
/// Displays a progress that completes when quest is done.
/// </summary>
[Unbindable]
public class EventV2_BonusQuestViewModel : ViewModelBase
{
    /// <summary>
    /// Initialize ignores any call that does not pass exactly one IEventTypeV2Context.
    /// </summary>
    private const int REQUIRED_ARGUMENT_COUNT = 1;          // Number of arguments sent by the View

    private ProtoQuest[] _bonusProtoQuests;                 //The three chest quests as Proto
    private ProtoEventV2BonusQuest[] _bonusQuests;          //The three chest linked list quests
    private IEventTypeV2Context _eventContext;              //The event context item that is active.

    /// <summary>
    /// Called when the view model is created
    /// </summary>
    /// <param name="parent">the view model that created this view model</param>
    /// <param name="models">Params that were supplied by the dialog view this is binded too</param>
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        if (models.Length != REQUIRED_ARGUMENT_COUNT || !(models[0] is IEventTypeV2Context))
            return;

        _eventContext = models[0] as IEventTypeV2Context;
        if (_eventContext != null)
        {
            if (_eventContext.BonusQuestManager != null)
            {
                // The proto quests and the bonus quests are read as parallel arrays, one entry per
                // chest.
                _bonusProtoQuests = _eventContext.BonusQuestManager.BonusProtoQuests;
                _bonusQuests = _eventContext.BonusQuestManager.BonusQuests;
            }
        }

        // This static event is removed in OnDestroy so the handler does not outlive the view.
        TormeVexNotifications.QuestEvent += OnQuestEvent;   // Notify when quests are updated
    }

    private void OnDestroy()
    {
        TormeVexNotifications.QuestEvent -= OnQuestEvent;
        base.OnDestroy();
    }

    private void OnQuestEvent(string questId, SVQuestEventType questEventType)
    {
        // Only quests that belong to this event context refresh the bindings.
        if (EventTypeV2Manager.IsValidQuest(_eventContext, questId))
        {
            NotifyPropertyChanged("hasCollectableBonusRewards");
            NotifyPropertyChanged("hasCollectableBonusRewardsArray");
            NotifyPropertyChanged("getBonusRewardIcons");
            NotifyPropertyChanged("getBonusQuestProgress");
            NotifyPropertyChanged("getBonusQuestRuntimePoints");
            NotifyPropertyChanged("getBonusQuestGoalPoints");
            NotifyPropertyChanged("getVisibleBonusRewards");
        }
    }

    #region Properties

    /// <summary>
    /// Get the progress of current bonus point progression.
    /// </summary>
    /// <value>The get bonus quest progress.</value>
    public float getBonusQuestProgress
    {
        get
        {
            if (_eventContext != null && _eventContext.BonusQuestManager != null)
            {
                ProtoQuest activeQuest = _eventContext.BonusQuestManager.CurrentBonusQuest;
                if (activeQuest != null)
                {
                    // For the chest quests, we will only have one task.
                    ProtoQuestTask task = activeQuest.tasks[0];
                    // The ratio is clamped to the range 0 to 1; for example, 150 progress out of
                    // 100 shows as 1.
                    return Mathf.Max(0f, Mathf.Min(1f, ((float)task.runtimeProgress / (float)task.amount)));
                }
            }

            return 0f;
        }
    }

    /// <summary>
    /// Gets the reward position relative to the slider of the Quests.
    /// </summary>
    /// <value>The get reward position offset.</value>
    public float[] getRewardPositionOffset
    {
        get
        {
            if (_bonusProtoQuests != null && _bonusProtoQuests.Length > 0)
            {
                ProtoQuest lastBonusQuest = _bonusProtoQuests[_bonusProtoQuests.Length - 1];
                // Each chest is placed at its total task amount divided by the last chest's total;
                // for example, totals 50, 100 and 200 give 0.25, 0.5 and 1.
                return _bonusProtoQuests.Select(bonusQuest => ((float)bonusQuest.tasks.Sum(t => t.amount) / (float)lastBonusQuest.tasks.Sum(t => t.amount))).ToArray();
            }

            return null;
        }
    }

    /// <summary>
    /// Get an array of icons for the bonus rewards.
    /// </summary>
    /// <value>The get bonus reward icons.</value>
    public string[] getBonusRewardIcons
    {
        get
        {
            if (_bonusQuests != null && _bonusQuests.Length > 0)
            {
                return _bonusQuests.Select(bonusQuest =>
                    {
                        // Slots with no loot table get an empty icon, so the array length still
                        // matches the chest count.
                        string icon = string.Empty;
                        if (bonusQuest != null && !string.IsNullOrEmpty(bonusQuest.lootTableId))
                        {
                            ProtoLootTable lootTable = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(bonusQuest.lootTableId);
                            icon = lootTable.GetLootTableIcon();
                        }
                        return icon;
                    }).ToArray();
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the visible bonus rewards.
    /// </summary>
    /// <value>The get visible bonus rewards.</value>
    public bool[] getVisibleBonusRewards
    {
        get
        {
            if (_bonusProtoQuests != null && _bonusProtoQuests.Length > 0)
            {
                // A chest is shown only while its quest is Active.
                return _bonusProtoQuests.Select(bonusQuest => (bonusQuest.runtimeState == ProtoQuestState.Active)).ToArray();
            }

            return null;
        }
    }

    /// <summary>
    /// Determines whether this instance has collectable bonus rewards.
    /// </summary>
    /// <value><c>true</c> if this instance has collectable bonus rewards; otherwise, <c>false</c>.</value>
    public bool hasCollectableBonusRewards
    {
        get
        {
            if (_bonusProtoQuests != null && _bonusProtoQuests.Length > 0)
            {
                foreach (ProtoQuest bonusQuest in _bonusProtoQuests)
                {
                    // A chest can be collected only while its quest is Active and all of its tasks
                    // are complete.
                    if (bonusQuest.runtimeState == ProtoQuestState.Active && bonusQuest.AreTasksComplete())
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Gets the collectable buble bonus rewards.
    /// </summary>
    /// <value>The get has collectable bonus rewards.</value>
    public bool[] hasCollectableBonusRewardsArray
    {
        get
        {
            if (_bonusProtoQuests != null && _bonusProtoQuests.Length > 0)
            {
                return _bonusProtoQuests.Select(bonusQuest => (bonusQuest.runtimeState == ProtoQuestState.Active && bonusQuest.AreTasksComplete())).ToArray();
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the number chests to display.
    /// </summary>
    /// <value>The get number bonus quests.</value>
    public int getNumBonusQuests
    {
        get
        {
            if (_bonusProtoQuests != null)
                return _bonusProtoQuests.Length;

            return 0;
        }
    }

    /// <summary>
    /// Gets the goal points of the current bonus quest.
    /// </summary>
    /// <value>The get bonus quest goal points.</value>
    public int getBonusQuestGoalPoints
    {
        get
        {
            if (_eventContext != null && _eventContext.BonusQuestManager != null)
            {
                ProtoQuest activeQuest = _eventContext.BonusQuestManager.CurrentBonusQuest;
                if (activeQuest != null)
                {
                    // For the chest quests, we will only have one task.
                    return activeQuest.tasks[0].amount;
                }
            }

            return 0;
        }
    }

    /// <summary>
    /// Gets the current number of points of the current bonus quest.
    /// </summary>
    /// <value>The get bonus quest runtime points.</value>
    public int getBonusQuestRuntimePoints
    {
        get
        {
            if (_eventContext != null && _eventContext.BonusQuestManager != null)
            {
                ProtoQuest activeQuest = _eventContext.BonusQuestManager.CurrentBonusQuest;
                if (activeQuest != null)
                {
                    // For the chest quests, we will only have one task.
                    return activeQuest.tasks[0].runtimeProgress;
                }
            }

            return 0;
        }
    }
    #endregion

    /// <summary>
    /// Calls the Bonus Quest manager to complete available bonus quests and give out reward.
    /// </summary>
    public void CollectBonusRewards()
    {
        if (_eventContext != null)
        {
            EventV2BonusQuestManager bonusQuestManager = _eventContext.BonusQuestManager;
            // The notifications are raised only when the manager reports that it completed at
            // least one bonus quest.
            if (bonusQuestManager != null && bonusQuestManager.CheckAndCompleteBonusQuests(true, true))
            {
                NotifyPropertyChanged("hasCollectableBonusRewards");
                NotifyPropertyChanged("hasCollectableBonusRewardsArray");
                NotifyPropertyChanged("getBonusRewardIcons");
                NotifyPropertyChanged("getVisibleBonusRewards");
            }
        }
    }
}
