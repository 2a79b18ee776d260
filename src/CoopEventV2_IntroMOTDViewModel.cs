/*
 * Intro message-of-the-day popup. One button fires StartEvent on the event's state machine, the
 * other starts the join-co-op flow, and both close the popup.
 */
using UnityEngine;
using Solid.State;


[Unbindable]
public class CoopEventV2_IntroMOTDViewModel : EventV2_MOTDViewModel<CoopEventV2Manager.EventContext>
{
	public void OnTutorialStartClick()
	{
		// The trigger is skipped when there is no context or when its machine is not a
		// SolidMachine over CoopEventV2Manager.Trigger.
		var solid = _eventContext != null ? (_eventContext.Machine as SolidMachine<CoopEventV2Manager.Trigger>) : null;
		if (solid != null)
		{
			solid.Trigger(CoopEventV2Manager.Trigger.StartEvent);
		}
		Close();
	}

	public void OnJoinCoopClick()
	{
		AllianceManager.JoinCoopForEventFlow();
		Close();
	}
}
