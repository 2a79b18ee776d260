public class CoopEventV2EndSequenceState : EventV2EndSequenceState<CoopEventV2Manager.Trigger, CoopEventV2Manager.EventContext>
{
	/// <summary>
	/// Tell the machine it's completed
	/// </summary>
	protected override void EndTutorial()
	{
		// Reuses RewardEvent to move on to the mega reward state.
		_machine.Trigger(CoopEventV2Manager.Trigger.RewardEvent);
	}
}
