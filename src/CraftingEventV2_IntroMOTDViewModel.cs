/*
 * Backs an event intro message: StartEvent asks the event's active-for-all state to start the
 * event when the player is eligible. When play starts, a duration label is filled in from the
 * configured hero item.
 */
using System;
using UnityEngine;

[Unbindable]
public class CraftingEventV2_IntroMOTDViewModel : EventV2_MOTDViewModel<CraftingEventV2Manager.EventContext>
{
	public string _itemId;
	public SVLocLabel CustomDurationLabel;
	
	public void StartEvent()
	{
		if (_eventContext == null || EventV2Manager.Instance == null)
		{
			return;
		}
		
		var evtState = EventV2Manager.Instance.GetEventState(_eventContext.ID);
		// Events in any other state are left untouched.
		if (evtState != null && evtState is CraftingEventV2ActiveForAllState)
		{
			(evtState as CraftingEventV2ActiveForAllState).StartEventIfEligible();
		}
	}

	void Start()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		
		SetupCustomLabel();
	}

	private void SetupCustomLabel()
	{
		var dataDef = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(_itemId);
		
		if (dataDef != null && dataDef.isTemp && CustomDurationLabel != null && !dataDef.limitedTimeDuration.IsNullOrEmpty())
		{
			long durationInSeconds = dataDef.limitedTimeDuration.EvaluateOrDefault(0);
			// Converts seconds to whole days by integer division, dropping any remainder: 259200 s
			// gives 3 and 200000 s gives 2.
			int durationInDays = (int)durationInSeconds / (int)TimeSpan.FromDays(1).TotalSeconds;
			
			CustomDurationLabel.Localize(new object[] {"daysCount", durationInDays.ToString()});
		}
	}
}
