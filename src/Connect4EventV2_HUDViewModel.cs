/*
 * Supplies the Connect4 event HUD's bound values: the fast-finish countdown, current phase
 * progress, task total, phase reward icon and order board dialog name, all read from the inherited
 * _eventContext. The countdown properties are observed every second and recompute from the active
 * offer set's bonus end time. The phase properties are re-announced only when a quest event
 * arrives for the current phase's quest. Start subscribes that quest handler and OnDestroy removes
 * it, so each override must keep its base call.
 */
using UnityEngine;

[Unbindable]
public class Connect4EventV2_HUDViewModel : EventV2_HUDViewModel<Connect4EventV2Manager.EventContext>
{
	public Connect4EventV2_HUDViewModel()
	{
	}

	public override void Start()
	{
		base.Start();
		TormeVexNotifications.QuestEvent += HandleQuestEvent;
	}
	
	/// <summary>
	/// Quest events for any other quest are ignored, as are all events while the context or its
	/// current phase is missing.
	/// </summary>
	private void HandleQuestEvent(string questId, SVQuestEventType eventType)
	{
		if (_eventContext == null || _eventContext.CurrentPhase == null || _eventContext.CurrentPhase.phaseQuestId != questId)
		{
			return;
		}
		
		NotifyPropertyChanged("getPhaseProgress");
		NotifyPropertyChanged("getPhaseRewardIcon");
		NotifyPropertyChanged("getPhaseTaskAmount");
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		TormeVexNotifications.QuestEvent -= HandleQuestEvent;
	}
	
	[Observe(ObserveFrequency.Second)]
	public bool hasFastFinishTimeLeft
	{
		get
		{
			return getFastFinishTimeLeft > 0;
		}
	}	

	[Observe(ObserveFrequency.Second)]
	public int getFastFinishTimeLeft
	{
		get
		{
			int endDt = 0;
			
			if (_eventContext != null && _eventContext.OfferSetManager != null && _eventContext.OfferSetManager.HasActiveOfferSet)
			{
				long fastFinishBonusTime = _eventContext.OfferSetManager.ActiveOfferSet.FastFinishBonusEndTime;
				// Clamped at zero so an expired bonus reads 0 instead of a negative count; e.g.
				// end 1000 and now 1030 give 0.
				endDt = (int) Mathf.Max(0, fastFinishBonusTime - SVTime.CurrentUnix());				
			}
			
			return endDt;
		}
	}
	
	[Observe(ObserveFrequency.Second)]
	public string getFastFinishTimeLeftString
	{
		get
		{
			return SVTime.SecondsAsFormattedString(getFastFinishTimeLeft, 2);
		}
	}
	
	public float getPhaseProgress
	{
		get
		{
			if (_eventContext != null && _eventContext.CurrentPhase != null)
			{
				float progress = 0;
				float tasksAmount = 0;
				
				
				foreach (ProtoQuestTask task in _eventContext.CurrentPhase.quest.tasks)
				{
					progress += task.runtimeProgress;
					tasksAmount += task.amount;
				}
				
				// Progress is summed over all tasks against the summed amounts; e.g. tasks at 3 of
				// 5 and 2 of 5 give 5 / 10 = 0.5.
				return progress / tasksAmount;				
			}
			return 0;
			
		}
	}
	
	public int getPhaseTaskAmount
	{
		get
		{
			int tasksAmount = 0;
			
			if (_eventContext != null && _eventContext.CurrentPhase != null)
			{	
				foreach (ProtoQuestTask task in _eventContext.CurrentPhase.quest.tasks)
				{
					tasksAmount += task.amount;
				}
			}
			return tasksAmount;
		}
	}
	
	public string getPhaseRewardIcon
	{
		get
		{
			if (_eventContext != null && _eventContext.CurrentPhase != null)
			{
				return _eventContext.CurrentPhase.rewardIcon;
			}
			return string.Empty;	
		}
	}
	
	public string getOrderBoardDialogName
	{
		get
		{	
			return this._eventContext == null ? null : this._eventContext.ProtoConnect4Event.OrderBoardDialog;	
		}
	}
}
