/// <summary>
/// League subtype for faux leaderboards, adding entry requirements, rank reward loot ids and weekly
/// challenge thresholds at members 100 to 102.
/// </summary>
[ProtoDerivedFromData(266, typeof(ProtoLeague))]
[ProtoBuf.ProtoContract]
public class ProtoFauxLeague : ProtoLeague
{
	[ProtoBuf.ProtoMember(100, IsRequired = false)]
	public ProtoExpression entryRequirements;

	[ProtoBuf.ProtoMember(101, IsRequired = false)]
	public string[] rankRewardLootIds;

	[ProtoBuf.ProtoMember(102, IsRequired = false)]
	public ProtoWeeklyChallengeEventV2Threshold[] weeklychallengeTuningThreshholds;
}
