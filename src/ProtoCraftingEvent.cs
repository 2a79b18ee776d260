/*
 * Describes a crafting event as a ProtoEventV2 subtype. It holds a list of phases and a
 * last-chance purchase made up of a time, a price and a currency item. Each phase references a
 * loot table, a main quest and sub-phase quests. It also carries a buy-through discount, adaptive
 * tuning data, and an unlock expression with a price.
 */
using ProtoBuf;

[ProtoDerivedFromData(0xEF, typeof(ProtoEventV2))]
[ProtoContract]
[ProtoCraftingEventV2Validator]
public class ProtoCraftingEventV2 : ProtoEventV2
{
	[ProtoMember(1000, IsRequired=false)]
	public ProtoCraftingEventV2Phase[] phases;
	[ProtoMember(1001, IsRequired=false)]
	public int lastChanceTimeSeconds;
	[ProtoMember(1002, IsRequired=false)]
	public int lastChanceBuyPrice;
	/// <summary>
	/// lastChanceBuyCurrency must name an inventory item. Its validator gets false as its second
	/// argument, where the phase references pass true.
	/// </summary>
	[ProtoMember(1003, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), false)]
	public string lastChanceBuyCurrency;
}

[ProtoContract]
public class ProtoCraftingEventV2Phase
{
	[ProtoMember(2, IsRequired=false)]
	public string phaseId;
	[ProtoMember(3, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoLootTable), true)]
	public string rewardsLootTableId;

	[ProtoMember(4, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoQuest), true)]
 	public string phaseQuestId;
	/// <summary>
	/// subPhaseQuestIds uses the array form of the reference validator, with ProtoQuest as the
	/// target type.
	/// </summary>
	[ProtoMember(6, IsRequired=false)]
	[ProtoIdArrayReferenceValidator(typeof(ProtoQuest), false)]
 	public string[] subPhaseQuestIds;

	/// <summary>
	/// The range 0 to float.MaxValue only rules out negative discounts.
	/// </summary>
	[ProtoMember(7, IsRequired=false)]
	[FloatRangeValidator(0, float.MaxValue)]
	public float buyThroughDiscount;
	[ProtoMember(8, IsRequired=false)]
	public string adaptiveTuningId;
	/// <summary>
	/// A phase holds both adaptiveTuningId and an inline adaptiveTuning object.
	/// </summary>
	[ProtoMember(9, IsRequired=false)]
	public ProtoCraftingEventV2AdaptiveTuning adaptiveTuning;
	[ProtoMember(10, IsRequired=false)]
	public ProtoExpression unlockExpression;
	[ProtoMember(11, IsRequired=false)]
	public int unlockPrice;
}

[ProtoContract]
public class ProtoCraftingEventV2AdaptiveTuning
{
	public ProtoCraftingEventV2AdaptiveTuning()
	{
	}

	/// <summary>
	/// Returns the phaseId after a "dataId: " label, for example "dataId: p1". A null phaseId gives
	/// just "dataId: ", because C# string concatenation treats null as empty.
	/// </summary>
	public override string ToString()
	{
		return "dataId: " + this.phaseId;
	}

	[ProtoMember(8, IsRequired=false)]
	public string phaseId;
}
