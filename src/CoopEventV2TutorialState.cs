/// <summary>
/// Finishing the co-op tutorial fires StartEvent on the event's state machine.
/// </summary>
public class CoopEventV2TutorialState : EventV2TutorialState<CoopEventV2Manager.Trigger, CoopEventV2Manager.EventContext>
{
	public CoopEventV2TutorialState()
	{
	}

	protected override void EndTutorial()
	{
		this._machine.Trigger(CoopEventV2Manager.Trigger.StartEvent);
	}
}
