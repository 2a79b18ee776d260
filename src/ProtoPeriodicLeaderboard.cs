/// <summary>
/// Leaderboard subtype that adds a period length in seconds at member 100.
/// </summary>
[ProtoDerivedFromData(263, typeof(ProtoAbstractLeaderboard))]
[ProtoBuf.ProtoContract]
public class ProtoPeriodicLeaderboard : ProtoAbstractLeaderboard
{
	[ProtoBuf.ProtoMember(100, IsRequired = false)]
	public int periodSeconds;
}
