/// <summary>
/// Weekly challenge reward tier: a non-negative tier index, a loot table id, and an experiment name
/// with variant numbers.
/// </summary>
[ProtoBuf.ProtoContract]
public class ProtoWeeklyChallengeRewardTier
{
	[ProtoValidateNonNegativeInt32]
	[ProtoBuf.ProtoMember(2, IsRequired = false)]
	public int tierIdx;

	[ProtoBuf.ProtoMember(3, IsRequired = false)]
	public string lootTableId;

	[ProtoBuf.ProtoMember(4, IsRequired = false)]
	public string experimentName;

	[ProtoBuf.ProtoMember(5, IsRequired = false)]
	public int[] variants;
}
