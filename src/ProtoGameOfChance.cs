/*
 * Configures a game of chance as a ProtoData record. It references a weighted list of loot tables
 * and holds enable and visibility expressions, pick counts and a reveal-all chance. Pick and
 * purchase costs are lists of nested item-name and amount pairs. The private enums supply the
 * field tags for those nested cost contracts.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(0xF9, typeof(ProtoData))]
public class ProtoGameOfChance : ProtoData
{
	/// <summary>
	/// Both enums start at 1 because each nested contract has its own tag numbering.
	/// </summary>
	private enum Fields
	{
		PICK_COST_ITEM_NAME = 1,
		PICK_COST_ITEM_VALUE = 2,
		LAST = 3 // Always keep this one last (delimitor)
	}
	
	private enum PurchaseCostFields
	{
		PURCHASE_COST_ITEM_NAME = 1,
		PURCHASE_COST_ITEM_VALUE = 2,
		LAST = 3 // Always keep this one last (delimitor)
	}
	
	/// <summary>
	/// Default Constructor
	/// </summary>
	public ProtoGameOfChance()
	{
		// A new instance gets a non-null, empty pickCosts array. purchaseCosts gets no such
		// default and stays null until it is assigned.
		pickCosts = new PickCost[0];
	}

	[ProtoContract]
	public class PurchaseCost
	{
		/// <summary>
		/// Both cost members are required, so protobuf-net writes itemAmount even when it is 0.
		/// </summary>
		[ProtoMember((int) PurchaseCostFields.PURCHASE_COST_ITEM_NAME, IsRequired = true)]
		public string itemName;
		[ProtoMember((int) PurchaseCostFields.PURCHASE_COST_ITEM_VALUE, IsRequired = true)]
		public int itemAmount;
	}

	[ProtoContract]
	public class PickCost
	{
		[ProtoMember((int) Fields.PICK_COST_ITEM_NAME, IsRequired = true)]
		public string itemName;
		[ProtoMember((int) Fields.PICK_COST_ITEM_VALUE, IsRequired = true)]
		public int itemAmount;
	}

	/// <summary>
	/// Holds the id of a ProtoWeightedListOfProtoIds record rather than the list itself.
	/// </summary>
	[ProtoMember(2, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoWeightedListOfProtoIds), true)]
	public string weightedListOfLootTables;
	[ProtoMember(3, IsRequired=false)]
	public ProtoExpression enabledExpression;
	[ProtoMember(4, IsRequired=false)]
	public int initialPickCount;
	/// <summary>
	/// Validation keeps chanceOfRevealAll between 0.0 and 1.0, the range of a probability.
	/// </summary>
	[ProtoMember(7, IsRequired=false)]
	[FloatRangeValidator(0.0f, 1.0f)]
	public float chanceOfRevealAll;
	[ProtoMember(8, IsRequired=false)]
	public bool canUseCredits;
	[ProtoMember(9, IsRequired=false)]
	public string revealAllIcon;
	[ProtoMember(10, IsRequired=false)]
	public PickCost[] pickCosts;
	[ProtoMember(11, IsRequired=false)]
	public List<PurchaseCost> purchaseCosts;
	[ProtoMember(12, IsRequired=false)]
	public ProtoExpression costModifierExpression;
	[ProtoMember(13, IsRequired=false)]
	public int numberOfRewards;
	[ProtoMember(14, IsRequired=false)]
	public long purchaseCostResetDuration;
	[ProtoMember(15, IsRequired=false)]
	public long freeGameCooldown;
	[ProtoMember(16, IsRequired=false)]
	public string gameName;
	[ProtoMember(17, IsRequired=false)]
	public ProtoExpression visibleExpression;
}
