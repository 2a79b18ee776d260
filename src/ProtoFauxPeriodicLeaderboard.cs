/// <summary>
/// Periodic leaderboard subtype listing the ids of possible faux members and leagues, plus a curves
/// prefab name; its members from 200 up stay clear of the base numbers 2 to 4 and 100.
/// </summary>
[ProtoDerivedFromData(264, typeof(ProtoPeriodicLeaderboard))]
[ProtoBuf.ProtoContract]
public class ProtoFauxPeriodicLeaderboard : ProtoPeriodicLeaderboard
{
	[ProtoIdArrayReferenceValidator(typeof(ProtoFauxLeaderboardMember), false, null)]
	[ProtoBuf.ProtoMember(200, IsRequired = false)]
	public string[] potentialParticipantProtoIds;

	[ProtoBuf.ProtoMember(201, IsRequired = false)]
	public string curvesPrefabName;

	[ProtoIdArrayReferenceValidator(typeof(ProtoFauxLeague), false, null)]
	[ProtoBuf.ProtoMember(202, IsRequired = false)]
	public string[] leagueProtoIds;
}
