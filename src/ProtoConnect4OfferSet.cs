/*
 * Defines a Connect4 offer set: level bounds, a requirements expression, fast-finish and
 * buy-through numbers, a priority, and a list of nested offers serialized inline. Each offer
 * carries an item with amount, points, coins, xp, a jackpot flag and an initial state. Validator
 * attributes check the offers' item and id references.
 */
using UnityEngine;
using ProtoBuf;

[ProtoDerivedFromData(0xF7, typeof(ProtoData))]
[ProtoContract]
[ProtoConnect4OfferSetValidator]
public class ProtoConnect4OfferSet : ProtoData
{
	/// <summary>
	/// minLevel and maxLevel are plain ints, and this class enforces no order between them.
	/// </summary>
	[ProtoMember(2, IsRequired=false)]
	public int minLevel;
	[ProtoMember(3, IsRequired=false)]
	public int maxLevel;
	[ProtoMember(4, IsRequired=false)]
	public ProtoExpression requirements;
	[ProtoMember(5, IsRequired=false)]
	public int fastFinishTimeSeconds;
	[ProtoMember(6, IsRequired=false)]
	public int fastFinishBonus;
	[ProtoMember(7, IsRequired=false)]
	public int buyThroughPrice;
	[ProtoMember(10, IsRequired=false)]
	public ProtoConnect4Offer[] offers;
	[ProtoMember(11, IsRequired=false)]
	public int priority;
}

/// <summary>
/// Any omitted int member of an offer reads as 0, isJackpot reads as false, and initialState takes
/// the enum's zero value.
/// </summary>
[ProtoContract]
public class ProtoConnect4Offer
{
	[ProtoMember(1, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoConnect4OfferSet), true, null)]
	public string id;
	[ProtoMember(2, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true, null)]
	public string item;
	[ProtoMember(3, IsRequired=false)]
	public int amount;
	[ProtoMember(4, IsRequired=false)]
	public int points;
	[ProtoMember(5, IsRequired=false)]
	public int coins;
	[ProtoMember(6, IsRequired=false)]
	public int xp;
	[ProtoMember(7, IsRequired=false)]
	public bool isJackpot;
	[ProtoMember(8, IsRequired=false)]
	public Connect4OfferState initialState;
}
