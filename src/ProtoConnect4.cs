/*
 * Describes the serialized setup of a Connect4 event as a ProtoEventV2 subtype. It adds phases,
 * offer set names, three reward tiers and optional sub-rewards. Each tier pairs a point count with
 * a prize box item. Phases and sub-rewards are nested contracts serialized inside the event.
 * Validator attributes check the inventory item, loot table and quest references, and keep the
 * tier point values non-negative.
 */
using UnityEngine;
using ProtoBuf;

[ProtoDerivedFromData(0xF6, typeof(ProtoEventV2))]
[ProtoContract]
[ProtoConnect4EventV2Validator]
public class ProtoConnect4EventV2 : ProtoEventV2
{
	/// <summary>
	/// Members of this event use tags from 1000 up, apart from the 2 to 104 range that the
	/// ProtoEventV2 base declares.
	/// </summary>
	[ProtoMember(1000, IsRequired=false)]
	public ProtoConnect4EventV2Phase[] phases;
	[ProtoMember(1001, IsRequired=false)]
	public string[] offerSets;
	[ProtoMember(1002, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
	public string eventPointsItem;
	[ProtoMember(1003, IsRequired=false)]
	public string OrderBoardDialog;
	/// <summary>
	/// The 1x, 2x and 3x tiers are required members, so protobuf-net writes the point counts even
	/// when they hold the default 0.
	/// </summary>
	[ProtoMember(1004, IsRequired=true)]
	[ProtoValidateNonNegativeInt32]
	public int pointsReward1x;
	[ProtoMember(1005, IsRequired=true)]
	[ProtoValidateNonNegativeInt32]
	public int pointsReward2x;
	[ProtoMember(1006, IsRequired=true)]
	[ProtoValidateNonNegativeInt32]
	public int pointsReward3x;
	[ProtoMember(1007, IsRequired=true)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
	public string prizeBoxReward1x;
	[ProtoMember(1008, IsRequired=true)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
	public string prizeBoxReward2x;
	[ProtoMember(1009, IsRequired=true)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
	public string prizeBoxReward3x;
	[ProtoMember(1010, IsRequired=false)]
	public ProtoConnect4SubReward[] subRewards;
	[ProtoMember(1011, IsRequired=false)]
	public string sideQuestLine;
}

[ProtoContract]
public class ProtoConnect4SubReward
{
	/// <summary>
	/// The explicit parameterless constructor is needed because declaring the three-argument one
	/// removes C#'s implicit default, and protobuf-net creates instances through a parameterless
	/// constructor when deserializing.
	/// </summary>
	public ProtoConnect4SubReward(){}
	/// <summary>
	/// Builds a sub-reward in code in one step. For example, passing ("pts", 50, "box") sets
	/// pointsId to "pts", pointsAmount to 50 and prizeBoxId to "box".
	/// </summary>
	public ProtoConnect4SubReward(string pointsId, int pointsAmount, string prizeBoxId)
	{
		this.pointsId = pointsId;
		this.pointsAmount = pointsAmount;
		this.prizeBoxId = prizeBoxId;
	}

	[ProtoMember(2, IsRequired=false)]
	public string pointsId;
	[ProtoMember(3, IsRequired=false)]
	public int pointsAmount;
	[ProtoMember(4, IsRequired=false)]
	public string prizeBoxId;
}

/// <summary>
/// A phase ties its phaseId to a loot table reference and a quest reference, and both are validated
/// against their proto types.
/// </summary>
[ProtoContract]
public class ProtoConnect4EventV2Phase
{
	[ProtoMember(2, IsRequired=false)]
	public string phaseId;
	[ProtoMember(3, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoLootTable), true)]
	public string rewardsLootTableId;
	[ProtoMember(4, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoQuest), true)]
	public string phaseQuestId;
}
