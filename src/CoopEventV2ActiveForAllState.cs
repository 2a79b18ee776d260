/// <summary>
/// Runs the base start logic, then fires StartEvent so the machine moves on to the tutorial state.
/// </summary>
public class CoopEventV2ActiveForAllState : EventV2ActiveForAllState<CoopEventV2Manager.Trigger, CoopEventV2Manager.EventContext>
{
	protected override void OnStartEvent()
	{
		base.OnStartEvent();
		_machine.Trigger(CoopEventV2Manager.Trigger.StartEvent);
	}
}
