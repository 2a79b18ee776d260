/*
 * Serialized social boost store: a level lock and a list of buy offers. Each offer has an item, a
 * currency, a cost expression, a cooldown, a scroll count, and a guaranteed rarity and count.
 */
using ProtoBuf;

[ProtoContract]
public class SocialBoostBuyOffer
{
	[ProtoMember(2, IsRequired = true)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem))]
	public string item;
	[ProtoMember(3, IsRequired = true)]
	public string costCurrency;
	[ProtoMember(4, IsRequired = true)]
	public ProtoExpression costCountExpression;
	public const string COST_MULTIPLIER_SETTING_NAME = "SocialBoostsBottleCostMultiplier";
	[ProtoMember(5, IsRequired = true)]
	public int cooldown;
	[ProtoMember(6, IsRequired = true)]
	public int scrollCount;
	[ProtoMember(7, IsRequired = true)]
	public ProtoBoostConfig.Rarity guaranteedType;
	[ProtoMember(8, IsRequired = true)]
	public int guaranteedCount;

	public int finalCostCount
	{
		get
		{
			ProtoSetting setting = PelneVexDatabase.GetSetting(COST_MULTIPLIER_SETTING_NAME);
			// The evaluated cost, 0 by default, is multiplied by the multiplier setting and
			// truncated: cost 10 with multiplier 1.5 gives 15, and 3 with 0.5 gives 1.
			return (int)(costCountExpression.EvaluateOrDefault(0) * (float)setting);
		}
	}
}

[ProtoContract]
[ProtoDerivedFromData(277, typeof(ProtoData))]
public class ProtoSocialBoostManager : ProtoData
{
	[ProtoMember(2, IsRequired = true)]
	public SocialBoostBuyOffer[] buyOffers;
	[ProtoMember(3, IsRequired = true)]
	public int levelLock;
}
