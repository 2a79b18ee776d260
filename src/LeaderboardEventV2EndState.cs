/// <summary>
/// Generic event end state, typed to the leaderboard event's triggers and context.
/// </summary>
public class LeaderboardEventV2EndState : EventV2EndState<LeaderboardEventV2Manager.Trigger, LeaderboardEventV2Manager.EventContext>
{
}
