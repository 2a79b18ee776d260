/// <summary>
/// Optional protobuf data for a faux leaderboard member: portrait, localized name key, and the
/// interval and curve id for score updates.
/// </summary>
[ProtoDerivedFromData(267, typeof(ProtoData))]
[ProtoBuf.ProtoContract]
public class ProtoFauxLeaderboardMember : ProtoData
{
	[ProtoBuf.ProtoMember(2, IsRequired = false)]
	public string portraitName;

	[ProtoBuf.ProtoMember(3, IsRequired = false)]
	public string nameLocKey;

	[ProtoBuf.ProtoMember(4, IsRequired = false)]
	public int scoreUpdateIntervalSeconds;

	[ProtoBuf.ProtoMember(5, IsRequired = false)]
	public string scoreUpdateCurveId;
}
