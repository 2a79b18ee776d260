/*
 * Declares the field-backed shape of a land expansion that derives from the market item type, with
 * its protobuf tag numbers. Tag 207 names a defaults member, and the rest match the tags that
 * ReadProtoLandExpansion assigns.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoLandExpansion : ProtoMarketItem
{
	/// <summary>
	/// The values are fixed at 0, 1 and 2, so an unset field of this enum type reads as None.
	/// </summary>
	public enum BaseLandModifier
	{
		None = 0,
		Decorative = 1,
		Passable = 2
	}

	[ProtoMember(207)]
	public ProtoProtoBase defaults;

	[ProtoMember(3)]
	public string hero;

	[ProtoMember(8)]
	public int unlockLevel;

	[ProtoMember(10)]
	public int unlockCoins;

	[ProtoMember(12)]
	public string lootTableId;

	[ProtoMember(13)]
	public string buildItem;

	[ProtoMember(14)]
	public int buildAmount;

	[ProtoMember(16)]
	public string dc_plotContains;

	[ProtoMember(17)]
	public int minUnlockLevelBuyThrough;

	[ProtoMember(18)]
	public string customPurchaseText;

	[ProtoMember(19)]
	public string customErrorText;

	[ProtoMember(20)]
	public string customIcon;

	[ProtoMember(21)]
	public bool waterExpansion;

	[ProtoMember(22)]
	public string debrisPrefab;

	[ProtoMember(23)]
	public int aSymPartRareAmount;

	[ProtoMember(24)]
	public int aSymPartUncommonAmount;

	[ProtoMember(25)]
	public int aSymPartCommonAmount;

	[ProtoMember(26)]
	public bool enforceAdjacency;
}
