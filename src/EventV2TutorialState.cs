/*
 * Drives an FTUE quest and ends the tutorial once that quest is complete. On either kind of entry
 * it subscribes to quest events and the 3-second periodic update, starts the quest if it is idle,
 * and checks for completion at once; exiting unsubscribes. Completion is caught either by a
 * COMPLETE event for the matching quest id or by polling, and both paths call the subclass's
 * EndTutorial. GetFTUEQuestId picks the quest, which is the intro quest by default.
 */
using UnityEngine;

public abstract class EventV2TutorialState<TriggerType, ContextType> : EventV2State<TriggerType, ContextType>
    where ContextType : class, IEventTypeV2Context
{
    const string FLOW_COMPLETE = "FLOWCOMPLETE";
    const int EVENT_ID_INDEX = 1;

    protected EventV2TutorialState() : base()
    {
    }

    public override bool IsActiveForMeState
    {
        get { return true; }
    }

    public override bool IsActiveForAllState
    {
        get { return true; }
    }

    public override bool IsTutorialCompleteState
    {
        get { return false; }
    }

    protected override void DoEnteringFromStorage()
    {
        TormeVexNotifications.QuestEvent += OnQuestEvent;
        SVGameNotifications.PeriodicUpdate3Sec += OnPeriodicUpdate;
        // The quest is started before the check, so a quest that was already completed ends the
        // tutorial straight away.
        StartFTUE();
        CheckForCompletion();
    }

    protected override void DoEntering()
    {
        TormeVexNotifications.QuestEvent += OnQuestEvent;
        SVGameNotifications.PeriodicUpdate3Sec += OnPeriodicUpdate;
        StartFTUE();
        CheckForCompletion();
    }

    protected override void DoExiting()
    {
        TormeVexNotifications.QuestEvent -= OnQuestEvent;
        SVGameNotifications.PeriodicUpdate3Sec -= OnPeriodicUpdate;
    }

    protected void StartFTUE()
    {
        StartFTUE(GetFTUEQuestId());
    }

    /// <summary>
    /// Does nothing if the quest manager or quest is missing. Only Idle quests are started, so
    /// entering again does not restart a quest that is running or finished.
    /// </summary>
    protected virtual void StartFTUE(string questId)
    {
        if (SVQuestManager.Instance == null)
        {
            return;
        }
        
        ProtoQuest quest = SVQuestManager.Instance.GetQuest(questId);

        if (quest == null)
        {
            return;
        }

        if (quest.runtimeState == ProtoQuestState.Idle)
        {
            SVQuestManager.Instance.StartQuest(quest, false);
        }

    }

    /// <summary>
    /// Ignores events that arrive before the context and machine are set.
    /// </summary>
    protected void OnQuestEvent(string questId, SVQuestEventType eventType)
    {
        if (!isContextValid("OnGenericQuestEvent"))
        {
            return;
        }

        if (!string.IsNullOrEmpty(questId) && questId == GetFTUEQuestId())
        {
            if (eventType == SVQuestEventType.COMPLETE)
            {
                EndTutorial();
            }
        }
    }

    protected virtual string GetFTUEQuestId()
    {
        string questId = null;
        if (_context != null && _context.ProtoEventV2 != null)
        {
            questId = _context.ProtoEventV2.introFTUEQuestId;
        }
        return questId;
    }

    protected abstract void EndTutorial();

    void OnPeriodicUpdate()
    {
        CheckForCompletion();
    }

    /// <summary>
    /// Polling also catches a completion that happened while no handler was subscribed.
    /// </summary>
    protected void CheckForCompletion()
    {
        string questId = GetFTUEQuestId();
        if (SVQuestManager.Instance == null || string.IsNullOrEmpty(questId))
        {
            return;
        }

        if(SVQuestManager.isQuestCompleted(questId))
        {
            EndTutorial();
        }
    }
}
