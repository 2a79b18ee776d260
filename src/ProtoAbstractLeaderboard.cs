/// <summary>
/// Leaderboard base data with three optional protobuf-net members, numbered 2 to 4; periodic
/// leaderboard records extend it.
/// </summary>
[ProtoDerivedFromData(262, typeof(ProtoData))]
[ProtoBuf.ProtoContract]
public class ProtoAbstractLeaderboard : ProtoData
{
	[ProtoBuf.ProtoMember(2, IsRequired = false)]
	public int durationSeconds;

	[ProtoBuf.ProtoMember(3, IsRequired = false)]
	public long startDateTimestamp;

	[ProtoBuf.ProtoMember(4, IsRequired = false)]
	public int updateFrequencySeconds;
}
