/// <summary>
/// Periodic leaderboard subtype with league ids, a separate noLeaguesId league id, a matchmaking
/// score expression and a server key. Its members 200 to 203 sit above the base numbers 2 to 4 and
/// 100.
/// </summary>
[ProtoDerivedFromData(270, typeof(ProtoPeriodicLeaderboard))]
[ProtoBuf.ProtoContract]
public class ProtoRealLeaderboard : ProtoPeriodicLeaderboard
{
	[ProtoIdArrayReferenceValidator(typeof(ProtoRealLeague), false, null)]
	[ProtoBuf.ProtoMember(201, IsRequired = false)]
	public string[] leagueProtoIds;

	[ProtoIdReferenceValidator(typeof(ProtoRealLeague), true, null)]
	[ProtoBuf.ProtoMember(203, IsRequired = false)]
	public string noLeaguesId;

	[ProtoBuf.ProtoMember(202, IsRequired = false)]
	public ProtoExpression matchmakingScore;

	[ProtoBuf.ProtoMember(200, IsRequired = false)]
	public string leaderboardServerKey;
}
