/*
 * Configures a reward reel: the loot table, what a spin and a respin cost, a free spin item, and a
 * teaser loot table with a minimum count and a first teaser item. Every member is required when
 * reading.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoRewardReel
{
	[ProtoMember(1, IsRequired = true)]
	public string lootTableId;

	[ProtoMember(2, IsRequired = true)]
	public string spinCostItem;

	[ProtoMember(3, IsRequired = true)]
	public int spinCostAmount;

	[ProtoMember(4, IsRequired = true)]
	public string respinCostItem;

	[ProtoMember(5, IsRequired = true)]
	public int respinCostAmount;

	[ProtoMember(6, IsRequired = true)]
	public string freeSpinItem;

	[ProtoMember(7, IsRequired = true)]
	public string teaserLootTableId;

	[ProtoMember(8, IsRequired = true)]
	public int minTeaserCount;

	[ProtoMember(9, IsRequired = true)]
	public string firstTeaserItemId;
}
