/*
 * A field-backed workshop extending the market item type. Tags 17 to 56 match the workshop cases
 * in ReadProtoWorkshop, and tag 210 is a defaults member. Three gameboard expression members sit
 * beside openExpression and the unlock cost list.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class ProtoWorkshop : ProtoMarketItem
{
	[ProtoMember(210)]
	public ProtoWorkshopProtoBase defaults;

	[ProtoMember(17)]
	public string prefab;

	[ProtoMember(18)]
	public string name;

	[ProtoMember(19)]
	public string icon;

	[ProtoMember(21)]
	public int constructionTimeSeconds;

	[ProtoMember(22)]
	public int constructionAccelerationCashCost;

	[ProtoMember(30)]
	public string constructionLoot;

	[ProtoMember(31)]
	public string spawnName;

	[ProtoMember(41)]
	public ProtoExpression openExpression;

	[ProtoMember(46)]
	public int startingLevel;

	[ProtoMember(47)]
	public string infoDialog;

	[ProtoMember(48)]
	public int freeSlots;

	[ProtoMember(51)]
	public ProtoExpression gameboardUnlockExpression;

	[ProtoMember(52)]
	public ProtoExpression gameboardVisibleExpression;

	[ProtoMember(53)]
	public ProtoExpression gameboardDestroyExpression;

	/// <summary>
	/// Filled from repeated tag 54 entries, each a string key with an int amount, with a later
	/// separate run replacing the array.
	/// </summary>
	[ProtoMember(54)]
	public KeyValuePair<string, int>[] gameboardUnlockCosts;

	[ProtoMember(55)]
	public string gameboardUnlockHeroId;

	[ProtoMember(56)]
	public bool isGameboardBuilding;
}
