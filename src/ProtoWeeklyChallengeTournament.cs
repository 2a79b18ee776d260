/// <summary>
/// Weekly challenge tournament record that pairs reward reels with the ids of a faux and a real
/// leaderboard; all of its members are required.
/// </summary>
[ProtoBuf.ProtoContract]
public class ProtoWeeklyChallengeTournament
{
	[ProtoBuf.ProtoMember(1, IsRequired = true)]
	public string id;

	[ProtoBuf.ProtoMember(2, IsRequired = true)]
	public ProtoRewardReel[] tournamentBuffReels;

	[ProtoBuf.ProtoMember(3, IsRequired = true)]
	public string fauxLeaderboardId;

	[ProtoBuf.ProtoMember(4, IsRequired = true)]
	public string realLeaderboardId;
}
