/// <summary>
/// Fires ActivateForAll on the co-op event machine to move a not-started event forward.
/// </summary>
public class CoopEventV2NotStartedState : EventV2NotStartedState<CoopEventV2Manager.Trigger, CoopEventV2Manager.EventContext>
{
	public CoopEventV2NotStartedState()
	{
	}

	protected override void ActivateForAll()
	{
		this._machine.Trigger(CoopEventV2Manager.Trigger.ActivateForAll);
	}
}
