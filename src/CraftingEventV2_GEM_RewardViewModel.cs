/*
 * Exposes one crafting event's timing, phases and overall reward progress to a bound view, and
 * passes buy-through clicks on to the purchase manager. Initialize must receive exactly one
 * EventContext. Otherwise the context stays null, no quest listener is attached, and every getter
 * falls back to null, zero or an empty string. While attached, quest notifications for this event
 * send a change notice for getEventRewardProgress only. getEventContext is refreshed by being
 * observed every second instead.
 */
using System;
using System.Linq;
using UnityEngine;

[Unbindable]
public class CraftingEventV2_GEM_RewardViewModel : ViewModelBase
{
    protected CraftingEventV2Manager.EventContext _eventSource;
    
    public override void Initialize (ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        if (models.Length != 1 || !(models[0] is CraftingEventV2Manager.EventContext))
        {
                return;
        }

        _eventSource = models[0] as CraftingEventV2Manager.EventContext;
        // The handler added here is removed in OnDestroy. Without that, the static event would
        // keep this object reachable and calling back after it is destroyed.
        TormeVexNotifications.QuestEvent += OnQuestEvent;
    }
    
    private void OnDestroy()
    {
        TormeVexNotifications.QuestEvent -= OnQuestEvent;
        base.OnDestroy();
    }
    
    private void OnQuestEvent(string questId, SVQuestEventType eventType)
    {
        if (_eventSource == null) 
		{
			return; 
		}
		
		if (!CraftingEventV2Manager.IsValidQuest(_eventSource, questId))
        {
			return;
        }
        NotifyPropertyChanged("getEventRewardProgress");

    }
    
    [Observe(ObserveFrequency.Second)]
    public IEventTypeV2Context getEventContext
    {
        get
        {
            return _eventSource;
        }
    }
    
    public long getSecondsLeft
    {
        get 
        { 
            // This can go negative once the end timestamp has passed, because the difference is
            // not clamped.
            return _eventSource != null ? _eventSource.EndTimestamp - SVTime.CurrentUnix() : 0;
        }
    }
    
    public CraftingEventV2Phase[] eventPhases
    {
        get
        {
            if(_eventSource == null) 
            { 
                return null; 
            }
            return _eventSource.Phases.ToArray(); 
        }
    }

    public CraftingEventV2Phase currentPhase
    {
        get
        {
            return _eventSource != null ? _eventSource.Phases[_eventSource.PhaseIndex] : null;
        }
    }
    
    public string eventName
    {
        get
        {
             return _eventSource != null ? _eventSource.ID : string.Empty;
        }
    }
    
    public float getEventRewardProgress
    {
        get
        {
            // Each phase carries an equal share of 1/N. A complete phase adds its whole share, an
            // in-progress phase adds the share scaled by totalProgress/totalRequirement, and
            // phases in any other state add nothing. With 4 phases, 2 complete and one at 30 of
            // 60, the result is 0.25 + 0.25 + 0.125 = 0.625.
            float output = 0f;
            if(_eventSource != null) 
            {
                for(var i = 0; i < _eventSource.Phases.Count; i++)
                {
                    float phaseCompletion = 0f;
                    if (_eventSource.Phases[i].state == PhaseStates.Complete)
                    {
                        phaseCompletion += 1f / (float)_eventSource.Phases.Count;
                    }
                    else if (_eventSource.Phases[i].state == PhaseStates.InProgress)
                    {
                        phaseCompletion += (1f / (float)_eventSource.Phases.Count) * ((float)_eventSource.Phases[i].totalProgress / (float)_eventSource.Phases[i].totalRequirement);
                    }
                    output += phaseCompletion;
                }
            }
            return output;
        }
    }

    private void OnPhaseBuyThroughClicked()
    {
        CraftingEventV2PurchaseManager.BuyThroughCurrentPhase(_eventSource);
    }

    private void OnTimeGateBuyThroughClicked()
    {
        CraftingEventV2PurchaseManager.BuyThroughCurrentPhaseLock(_eventSource);
    }
}
