/*
 * A field-backed obstacle that extends the market item type. Tags 5 to 26 match the obstacle cases
 * in ReadProtoObstacles, and tag 208 is a defaults member. coolDownTime is the one long field.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoObstacles : ProtoMarketItem
{
	/// <summary>
	/// Resolution values run from 0 to 7 without gaps, so as an enum default an unset value reads
	/// as Uncollected_Collectable.
	/// </summary>
	public enum Resolution
	{
		Uncollected_Collectable = 0,
		Uncollected_NonCollectible = 1,
		Collected = 2,
		FastFinished = 3,
		IsRemoving = 4,
		OverTime = 5,
		Priority_HighFirst = 6,
		Respawning = 7
	}

	[ProtoMember(208)]
	public ProtoObstacleProtoBase defaults;

	[ProtoMember(5)]
	public float removeDurationSeconds;

	[ProtoMember(6)]
	public string finalLootTableId;

	[ProtoMember(7)]
	public string prefab;

	[ProtoMember(8)]
	public bool allowKeyBuyout;

	[ProtoMember(9)]
	public ProtoObstacleClearingPart[] clearingParts;

	/// <summary>
	/// The initializer 1 stays in place when the stream carries no tag 10.
	/// </summary>
	[ProtoMember(10)]
	public int maxUse = 1;

	[ProtoMember(11)]
	public string destroyingItems;

	[ProtoMember(12)]
	public int unlockLevel;

	[ProtoMember(13)]
	public ProtoExpression gameboardVisibleExpression;

	[ProtoMember(14)]
	public bool generateOnExpansion;

	[ProtoMember(15)]
	public int fastFinishCost;

	[ProtoMember(16)]
	public long coolDownTime;

	[ProtoMember(17)]
	public bool useClearingPart;

	[ProtoMember(18)]
	public bool autoCollect;

	[ProtoMember(19)]
	public int secondsBetweenRespawns;

	[ProtoMember(20)]
	public ProtoExpression numToRespawnExpression;

	[ProtoMember(21)]
	public ProtoExpression gameboardLockedExpression;

	[ProtoMember(22)]
	public string collectDialogPath;

	[ProtoMember(23)]
	public bool ignoreExpandedCheck;

	[ProtoMember(24)]
	public bool forceShowNameOnSelect;

	[ProtoMember(25)]
	public bool useAllClearingParts;

	[ProtoMember(26)]
	public bool showNumUsesLeft;
}
