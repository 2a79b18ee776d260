/*
 * Progress view model for a crafting event. Initialize runs the base setup, downcasts the base
 * context to the crafting context, and subscribes to quest and resource notifications, which
 * OnDestroy removes. A quest event for a quest that is valid for this event refreshes the phase
 * getters by name. A resource gain refreshes the task list only when the item matches a current
 * task's param. The getters read current and next phase data, and two private click handlers
 * forward buy-through purchases.
 */
using System.Collections.Generic;
using System.Linq;

[Unbindable]
public class CraftingEventV2_GEM_ProgressViewModel : EventV2_GEM_ProgressViewModel 
{
    private CraftingEventV2Manager.EventContext _craftingEventContext = null;
    
    //------------------------------------------------------------------
    // Overrides to get engine notifications
    //------------------------------------------------------------------
    public override void Initialize(ViewModelBase parent, params object[] models) 
    {
        base.Initialize(parent, models);

		// This is null when the base context is not a crafting context. Several getters below
		// dereference it without a check, so a crafting context is required.
		_craftingEventContext = _eventContext as CraftingEventV2Manager.EventContext;
        
        // add listeners for engine notifications
        TormeVexNotifications.QuestEvent += OnQuestEvent;
		TormeVexNotifications.ResourceChanged += OnResourceChanged;
    }
    
    private void OnDestroy() 
    {
        TormeVexNotifications.QuestEvent -= OnQuestEvent;
		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
		base.OnDestroy();
    }
    
    private void OnQuestEvent(string questId, SVQuestEventType questEventType)
    {
		// Quests that are not part of this event are ignored.
		if(CraftingEventV2Manager.IsValidQuest(_craftingEventContext, questId)) {
			NotifyPropertyChanged("getUnlockPrice");
			NotifyPropertyChanged("getUnlockTimeLeft");
			NotifyPropertyChanged("getNextPhaseTimeGateTimeLeft");
			NotifyPropertyChanged("getNextPhaseTimeGatePrice");
			NotifyPropertyChanged("getPhaseBuyThroughCost");
			NotifyPropertyChanged("getCurrentPhaseState");
			NotifyPropertyChanged("getCurrentPhaseTasks");
			NotifyPropertyChanged("getPhaseRewardIcon");
			NotifyPropertyChanged("getPhaseIndex");
			NotifyPropertyChanged("getPhaseRewardName");
			NotifyPropertyChanged("getNumberOfPhaseTasks");
		}
    }

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// Only gains count; spends and zero changes never refresh the tasks.
		if(delta <= 0) 
		{
			return;
		}
		
		// check to see if the event is related to our quest
		bool isRelatedTaks = false;
		ProtoQuestTask[] currentPhaseTasks = getCurrentPhaseTasks;
		if(currentPhaseTasks == null) 
		{
			return;
		}
		
		// A task is related when its param equals the changed item's name; the first match is
		// enough.
		foreach(ProtoQuestTask task in currentPhaseTasks)
		{
			if(task.param == itemName)
			{
				isRelatedTaks = true;
				break;
			}
		}
		
		if(!isRelatedTaks) 
		{
			return;
		}
		
		NotifyPropertyChanged("getCurrentPhaseTasks");
	}
    
    //------------------------------------------------------------------
    // Observable properties
    //------------------------------------------------------------------
    public string  isLastPhaseDone
    {
        get 
        { 
			// This returns the strings "true" and "false", not a bool.
			if(_craftingEventContext.GetFinalPhase() != null && _craftingEventContext.GetFinalPhase().state ==  PhaseStates.Complete)
				return "true";
			else   
				return "false";
        }
    }
    
    public int getPhaseBuyThroughCost
    {
        get 
        { 
            return _craftingEventContext.CurrentPhase.buyThroughCost;
        }
    }
    
    public int getUnlockPrice
    {
        get 
        { 
            return _craftingEventContext.CurrentPhase.unlockPrice;
        }
    }
    
    public string getNextPhaseUnlockTimeLeft
    {
        get 
        { 
			// With 3 phases and PhaseIndex 2, the next index is 3, which is not below 3, so "0" is
			// returned.
			int nextPhaseIndex = _craftingEventContext.PhaseIndex + 1;
			if (nextPhaseIndex < _craftingEventContext.Phases.Count())
				return _craftingEventContext.Phases[nextPhaseIndex].unlockTimeLeft;
			else
				return "0";
        }
    }

    public int getNextPhaseUnlockPrice
    {
        get 
        { 
			int nextPhaseIndex = _craftingEventContext.PhaseIndex + 1;
			// Checks that a next phase exists before reading its price.
			if (nextPhaseIndex < _craftingEventContext.Phases.Count())
				return _craftingEventContext.Phases[nextPhaseIndex].unlockPrice;
			else
				return 0;
        }
    }
    
    public string getUnlockTimeLeft
    {
        get 
        { 
            return _craftingEventContext.CurrentPhase.unlockTimeLeft;
        }
    }
    
    /// <summary>
    /// The time left until the event ends, formatted as the other events' dialogs show it.
    /// </summary>
    [Observe(ObserveFrequency.Second)]
    public string getEventTimeLeftString
    {
        get 
        { 
            // The remaining seconds are not clamped, so a past end passes a negative value to the
            // formatter.
            return SVTime.SecondsAsFormattedString(_eventContext != null ? _eventContext.EndTimestamp - SVTime.CurrentUnix() : 0, 2);
        }
    }
    
    public List<CraftingEventV2Phase> getPhases
    {
        get 
        { 
			if (_craftingEventContext != null)
	            return _craftingEventContext.Phases;
			return null;
        }
    }

	public CraftingEventV2Phase[] getPhasesArray
	{
		get
		{
			if (_craftingEventContext != null)
				return _craftingEventContext.Phases.ToArray();
			return null;
		}
	}
    
    public PhaseStates    getCurrentPhaseState
    {
        get 
        { 
            var phase = _craftingEventContext.CurrentPhase;
            return phase.state;
        }
    }
    
    public ProtoQuestTask[] getCurrentPhaseTasks
    {
        get 
        {
			CraftingEventV2Phase phase = _craftingEventContext.CurrentPhase;
			if(phase != null && phase.quest != null)
			{
				return phase.quest.tasks;
			}

			return null;
        }
    }

	public int getNumberOfPhaseTasks
    {
        get 
        {
			// The tasks getter is evaluated twice, once for the null check and once for Length.
			return (getCurrentPhaseTasks == null) ? 0 : getCurrentPhaseTasks.Length;
        }
    }
    
    public string getPhaseRewardIcon
    {
        get 
        {
			var phase = _craftingEventContext.CurrentPhase;
			if(phase != null) 
			{
	       		return phase.rewardIcon;
			}
			return string.Empty;
        }
    }
    
    public int getPhaseIndex
    {
        get 
        { 
            if (_craftingEventContext != null)
				return _craftingEventContext.PhaseIndex;
            return 0;
        }
    }

    public string getPhaseRewardName
    {
        get
        {
			var phase = _craftingEventContext.CurrentPhase;
			return phase.rewardName;
		}
    }

	public string[] getBonusQuestIds
	{
		get
		{
			if(_craftingEventContext != null && _craftingEventContext.ProtoEventV2 != null) 
			{
				// bonusQuests is read without a null check, so it must be present whenever proto
				// data is.
				return _craftingEventContext.ProtoEventV2.bonusQuests.Select(x => x.questId).ToArray();
			}
			return null;
		}
	}

	public IEventTypeV2Context getEventContext
	{
		get
		{
			return _craftingEventContext;
		}
	}

    //-----------------------------------------------------------------
    // Button events
    //-----------------------------------------------------------------
    private void OnPhaseBuyThroughClicked()
    {
        // Both handlers hand the crafting context to the purchase manager: one buys through the
        // current phase, the other through its time lock.
        CraftingEventV2PurchaseManager.BuyThroughCurrentPhase(_craftingEventContext);
    }

    private void OnTimeGateBuyThroughClicked()
    {
        CraftingEventV2PurchaseManager.BuyThroughCurrentPhaseLock(_craftingEventContext);
    }
}
