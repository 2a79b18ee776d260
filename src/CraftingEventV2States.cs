/*
 * State classes for the crafting event state machine; each one reacts to entry and exit and fires
 * triggers to move the event on. Activation for all starts the tutorial, and the end of the
 * tutorial starts the phase. The active state watches the phase quest, then fires reward, or fires
 * the end sequence on the last phase, whose end also fires reward. The reward state advances the
 * phase index. Last chance ends the event on a timer or when its market reward is bought, and the
 * ended and lost states record phase stats in the flags inventory.
 */
using Branch = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc;
using Wellezo.Dravalin;

public abstract class BaseCraftingEventV2ActiveState<TriggerType, ContextType> : EventV2State<TriggerType, ContextType> 
    where ContextType : class, IEventTypeV2Context
{
    protected BaseCraftingEventV2ActiveState()
        : base()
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

    /// <summary>
    /// Restoring from storage only re-registers and re-checks the quest; the phase is not started
    /// again, unlike in DoEntering.
    /// </summary>
    protected override void DoEnteringFromStorage()
    {
        RegisterEvents();
        this.CheckForTransition ();
    }
    
    protected override void DoEntering()
    {
        RegisterEvents();

        this.StartPhaseIfUnlocked ();
        this.CheckForTransition ();
    }

    protected virtual void RegisterEvents()
    {
        // Each registration is paired with the removal in DoExiting, so an entry without a
        // matching exit would leave a second handler attached.
        TormeVexNotifications.QuestEvent += this.OnQuestEvent;
    }
    
    protected virtual void UnregisterEvents()
    {
        TormeVexNotifications.QuestEvent -= this.OnQuestEvent;
    }

    private void OnQuestEvent(string questId, SVQuestEventType type)
    {
        // Only events for the current phase quest trigger a check; events for other quests are
        // ignored.
        if (questId == this.PhaseQuest.id)
        {
            this.CheckForTransition ();
        }
    }

    protected  abstract void StartPhaseIfUnlocked();

    private void CheckForTransition()
    {
        // The phase moves on when its quest is already recorded as completed or when CheckQuest on
        // it returns true.
        if (SVQuestManager.isQuestCompleted(this.PhaseQuest.id) || SVQuestManager.Instance.CheckQuest(this.PhaseQuest))
        {
            this.TransitionToNextPhase();
        }
    }

    protected abstract ProtoQuest PhaseQuest
    {
        get;
    }

    protected abstract void TransitionToNextPhase();

    protected override void DoExiting()
    {
        UnregisterEvents();
    }
}

public class CraftingEventV2ActiveForAllState : 
	EventV2ActiveForAllState<CraftingEventV2Manager.Trigger, CraftingEventV2Manager.EventContext>
{
	public CraftingEventV2ActiveForAllState() : base() { }
	
	protected override void OnStartEvent()
	{
		base.OnStartEvent();
		
		_machine.Trigger(CraftingEventV2Manager.Trigger.StartTutorial);
	}
}

public class CraftingEventV2ActiveState : BaseCraftingEventV2ActiveState<CraftingEventV2Manager.Trigger, CraftingEventV2Manager.EventContext>
{
	public CraftingEventV2ActiveState() : base() { }
	
	protected override ProtoQuest PhaseQuest
	{
		get {
			// Read through the context's current phase on every access, so it follows the
			// PhaseIndex changes made by the reward state.
			return _context.CurrentPhase.quest;
		}
	}

    protected override void StartPhaseIfUnlocked()
    {
        if (_context != null && _context.CurrentPhase != null)
        {
            _context.CurrentPhase.StartPhaseIfUnlocked();
        }
    }

    protected override void TransitionToNextPhase()
    {
        // We don't know what sub phases the player has completed, so just cleanup everything
        foreach (var subPhase in _context.CurrentPhase.subPhases)
        {
            if (!subPhase.IsFinished)
            {
                subPhase.Terminate();
            }
            else if (!subPhase.IsRewardGranted)
            {
                subPhase.GrantReward();
            }
        }

		// The last phase goes through the end sequence first, which then fires StartReward itself.
		if (_context.IsLastPhase)
		{
			_machine.Trigger(CraftingEventV2Manager.Trigger.StartEndSequence);
		}
		else
		{
			_machine.Trigger(CraftingEventV2Manager.Trigger.StartReward);
		}
	}
}

public class CraftingEventV2CompleteState : 
	EventV2State<CraftingEventV2Manager.Trigger, CraftingEventV2Manager.EventContext>
{
	public CraftingEventV2CompleteState() : base() { }

	public override bool IsActiveForMeState
	{
		get { return false; }
	}
	
	public override bool IsActiveForAllState
	{
		get { return true; }
	}

    public override bool IsEventOver
    {
        // The event counts as over when there is no context or no bonus quests remain.
        get { return _context == null || !_context.HasBonusQuests(); }
    }

	protected override void DoEntering()
	{
	}
	
	protected override void DoExiting()
	{
	}
}

public class CraftingEventV2EndSequenceState : 
	EventV2EndSequenceState<CraftingEventV2Manager.Trigger, CraftingEventV2Manager.EventContext>
{
	public CraftingEventV2EndSequenceState() : base() { }
	
	protected override void EndTutorial()
	{
		_machine.Trigger(CraftingEventV2Manager.Trigger.StartReward);
	}
}

public class CraftingEventV2EndedState : 
	EventV2EndState<CraftingEventV2Manager.Trigger, CraftingEventV2Manager.EventContext>
{
	public CraftingEventV2EndedState() : base() { }

    protected override void DoEntering()
    {
        // Completion stats are recorded before the base entering logic runs.
        CraftingEventV2StatsManager.UpdateEventCompletionStats(this._context);
        base.DoEntering();
    }
}

public class CraftingEventV2LastChanceState : 
	EventV2State<CraftingEventV2Manager.Trigger, CraftingEventV2Manager.EventContext>, 
	IEventV2StateUpdate
{
	ProtoData _finalMarketReward;
	
	public CraftingEventV2LastChanceState() : base() { }
	
	public override bool IsActiveForMeState
	{
		get { return false; }
	}
	
	public override bool IsActiveForAllState
	{
		get { return false; }
	}

	public override bool IsEventOver
	{
		get { return true; }
	}

	protected override void DoEnteringFromStorage()
	{
		StartLastChance();
	}
	
	protected override void DoEntering()
	{
		StartLastChance();
	}

	public void Update()
	{
		// Polled on every update; the event ends only once a last chance end time has been set and
		// passed.
		if (_context.HasStartedLastChance() && SVTime.CurrentUnix() > _context.LastChanceEndTime)
		{
			// END!
			_machine.Trigger(CraftingEventV2Manager.Trigger.EndEvent);
		}
	}

	private void StartLastChance()
	{
		// See if there is an item in there that is a market item.
		_finalMarketReward = CraftingEventV2PurchaseManager.GetLastChanceMarketItem(_context);
		// The market listener is attached before the support check, so buying the final market
		// reward ends the event even when last chance is unsupported.
		SVGameNotifications.MarketBuyComplete += OnMarketBuyComplete;
		
		if (!_context.SupportsLastChance())
			return;
		
		// The end time is set only once, so re-entering from storage keeps the original deadline:
		// entering at 1000 with 3600 seconds sets 4600.
		if (!_context.HasStartedLastChance())
		{
			_context.LastChanceEndTime = SVTime.CurrentUnix() + _context.ProtoCraftingEvent.lastChanceTimeSeconds;
		}
	}
	
	protected override void DoExiting()
	{
		SVGameNotifications.MarketBuyComplete -= OnMarketBuyComplete;
	}

	private void OnMarketBuyComplete(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted, bool wasStored)
	{
		if (_finalMarketReward == null)
		{
			return;
		}
		
		// Only a purchase of the final phase's market reward ends the event; other market
		// purchases are ignored.
		if (_finalMarketReward.id == itemId)
		{
			_machine.Trigger(CraftingEventV2Manager.Trigger.EndEvent);
		}
	}
}

public class CraftingEventV2LostState : CraftingEventV2EndedState
{
	public CraftingEventV2LostState() : base() { }
	
	public override bool IsActiveForMeState
	{
		get { return false; }
	}
	
	public override bool IsActiveForAllState
	{
		get { return false; }
	}

	public override bool IsEventOver
	{
		get { return true; }
	}
	
	protected override void DoEntering()
	{
		// Fresh entry records completion stats through the ended state; entry from storage only
		// re-checks the skip, so stats are not recorded again.
		base.DoEntering();
		
		CheckForSkip();
	}
	
	protected override void DoEnteringFromStorage()
	{
		CheckForSkip();
	}

	private void CheckForSkip()
	{
		var ctx = _context;
		if (ctx == null)
			return;
		
		// Events without last chance end immediately instead of staying in the lost state.
		if (!ctx.SupportsLastChance())
		{
			_machine.Trigger(CraftingEventV2Manager.Trigger.EndEvent);
		}
	}
	
	protected override void DoExiting()
	{
	}
}

public class CraftingEventV2NotStartedState : 
	EventV2NotStartedState<CraftingEventV2Manager.Trigger, CraftingEventV2Manager.EventContext>
{
	public CraftingEventV2NotStartedState() : base() { }

	protected override void ActivateForAll()
	{
		_machine.Trigger(CraftingEventV2Manager.Trigger.ActivateForAll);
	}
}

public class CraftingEventV2RewardState : BaseCraftingEventV2RewardState<CraftingEventV2Manager.Trigger, CraftingEventV2Manager.EventContext>
{
    public CraftingEventV2RewardState()
        : base()
    {
	}
	
	protected override string RewardDialog
	{
		get { return _context.ProtoEventV2.RewardDialog;}
	}

    protected override ProtoQuest PhaseQuest
    {
        get { return _context.CurrentPhase.quest; }
    }

    protected override string LootTableId
    {
        get { return _context.CurrentPhase.data.rewardsLootTableId; }
    }

	protected override void OpenRewardDialog()
	{
		OpenRewardDialog<CraftingEventV2_RewardViewModel>();
	}

	protected override void AdvancePhase()
	{
		_context.CurrentPhase.state = PhaseStates.Complete;
		if (!_context.IsLastPhase)
		{		
			// Moves the index to the next phase and starts it only if it is already Unlocked; a
			// still locked next phase is left as it is.
			_context.PhaseIndex++;
			_context.CurrentPhase.StartPhaseIfUnlocked();
		}
		else
		{
			// The final phase sets the win flag instead of moving the index.
			_context.DidWinEvent = true;
		}
	}
}

public class CraftingEventV2TutorialState : EventV2TutorialState<CraftingEventV2Manager.Trigger, CraftingEventV2Manager.EventContext>
{
	public CraftingEventV2TutorialState()
        : base()
    {
	}
	
	protected override void EndTutorial()
	{
		_machine.Trigger(CraftingEventV2Manager.Trigger.StartPhase);
	}
}

public class CraftingEventV2StatsManager : EventV2StatsManager
{
    private const string CraftingEventV2StatsManagerKey = "CraftingEventV2StatsManager";

    private const string kSVEvent_PhasesCompleted = "SVEvent_PhasesCompleted";
    public static int GetPhasesCompleted()
    {
        return InventoryHelper.Flags.GetCount(kSVEvent_PhasesCompleted);
    }
    
    private const string kSVEvent_PhasesAttempted = "SVEvent_PhasesAttempted";
    public static int GetPhasesAttempted()
    {
        return InventoryHelper.Flags.GetCount(kSVEvent_PhasesAttempted);
    }

    public static void UpdateEventCompletionStats(CraftingEventV2Manager.EventContext context)
    {
        // Phase Count Stats
        if (context != null)
        {
            // Each phase adds one attempt and, if its quest tasks are complete, one completion, so
            // three phases with two done add 3 and 2. The counters are only ever added to here.
            foreach (var phase in context.Phases)
            {
                if (phase.quest.AreTasksComplete())
                {
                    InventoryHelper.Flags.Add(kSVEvent_PhasesCompleted, 1, CraftingEventV2StatsManagerKey);
                }
                InventoryHelper.Flags.Add(kSVEvent_PhasesAttempted, 1, CraftingEventV2StatsManagerKey);
            }
            // Did the event complete?

            if (context.GetFinalPhase().isPhaseComplete)
            {
               EventV2StatsManager.AddEventCompletedStat();
            }

            EventV2StatsManager.AddEventAttemptedStat();

            // Tell the event generic machine to kick the Event Complete checker
            EventV2StatsManager.UpdateEventCompletionStats();

            // Now send stats
            StatManager.Instance.TrackMilestone("phases_started", GetPhasesAttempted().ToString());
            StatManager.Instance.TrackMilestone("phases_completed", GetPhasesCompleted().ToString());
        }

    }
}
