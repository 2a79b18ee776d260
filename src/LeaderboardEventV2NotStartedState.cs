/// <summary>
/// Leaderboard not-started state: activating for all fires the ActivateForAll trigger on its state
/// machine.
/// </summary>
public class LeaderboardEventV2NotStartedState : EventV2NotStartedState<LeaderboardEventV2Manager.Trigger, LeaderboardEventV2Manager.EventContext>
{
	protected override void ActivateForAll()
	{
		_machine.Trigger(LeaderboardEventV2Manager.Trigger.ActivateForAll);
	}
}
