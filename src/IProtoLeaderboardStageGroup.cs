/// <summary>
/// Proto group holding an array of leaderboard stages.
/// </summary>
public interface IProtoLeaderboardStageGroup
{
	ProtoLeaderboardStage[] leaderboardStages
	{
		get;
		set;
	}
}
