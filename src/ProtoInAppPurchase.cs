/*
 * Describes a purchasable package as protobuf-net data: item code, currency amounts, icons,
 * discount and value figures, references to other purchases, and the level and expression that
 * gate it. GetTotalCurrencyValue adds up the amounts, and MeetsRequirements combines the current
 * level from SVLevelManager with customRequirement.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoContract()]
[ProtoDerivedFromData(214, typeof(ProtoData))]
[ProtoInAppPurchaseValidator]
public class ProtoInAppPurchase : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string itemCode { get; set; }

	[ProtoMember(11, IsRequired = false)]
	[ProtoIdArrayReferenceValidator(typeof(ProtoInventoryItem), true, typeof(IProtoMarketItem))]
	public KeyValuePair<string, int>[] currencyAmounts { get; set; }

	[ProtoMember(9, IsRequired = false)]
	[IconReferenceValidator()]
	public string icon { get; set; }

	[ProtoMember(10, IsRequired = false)]
	public bool showToUser { get; set; }

	/// <summary>
	/// Tags 29 to 37 are plain fields while the rest are properties; protobuf-net reads and writes
	/// both by tag.
	/// </summary>
	[ProtoIdReferenceValidator(typeof(ProtoLootTable), false, typeof(ProtoDeckOfCards))]
	[ProtoMember(29, IsRequired = false)]
	public string socialBuyReward;
	
	[ProtoMember(30, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoInAppPurchase), false)]
	public string twiceIsNiceVariant1;
	
	[ProtoMember(31, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoInAppPurchase), false)]
	public string twiceIsNiceVariant2;

	[ProtoMember(32, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoInAppPurchase), false)]
	public string twiceIsNiceVariant3;

	[ProtoMember(33, IsRequired = false)]
	public bool twiceIsNiceSelect;

	[ProtoMember(34, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoInAppPurchase), false)]
	public string twiceIsNiceVariant3Reference;

	[ProtoMember(12, IsRequired = false)]
	public int percentOff { get; set; }

	[ProtoMember(21, IsRequired = false)]
	public int value { get; set; }

	[ProtoMember(22, IsRequired = false)]
    public bool trackAsStarterPack { get; set; }

	[ProtoMember(23, IsRequired = false)]
	public string repeatBuyerReplacement { get; set; }
	
	[ProtoMember(24, IsRequired = false)]
	public bool recommend { get; set; }

	[ProtoMember(25, IsRequired = false)]
	public ProtoExpression customRequirement { get; set; }

	[ProtoMember(26, IsRequired = false)]
	public IAPCardType cardType { get; set; }

	[ProtoMember(27, IsRequired = false)]
	public bool isSaleItem { get; set; }

	[ProtoMember(28, IsRequired = false)]
	public int levelUnlock { get; set; }
	

	[ProtoMember(35, IsRequired = false)]
	public int maxPurchasePerMonth;

	[ProtoMember(36, IsRequired = false)]
	public string iapThankYouDialog;
	
	[ProtoMember(37, IsRequired = false)]
	[IconReferenceValidator()]
	public string newIcon { get; set; }

	/// <summary>
	/// Sums every pair's amount whatever its item id, so [("coins",100),("gems",5)] gives 105; a
	/// null or empty array gives 0.
	/// </summary>
	public int GetTotalCurrencyValue()
	{
		int total = 0;
		if (this.currencyAmounts != null && this.currencyAmounts.Length > 0) 
		{
			for (int i = 0; i < this.currencyAmounts.Length; i++) 
			{
				total += this.currencyAmounts[i].Value;
			}
		}
		return total;
	}

	/// <summary>
	/// The level check runs first and short-circuits: with Level 5 and levelUnlock 10 the result is
	/// false and the expression is never evaluated. Otherwise customRequirement decides, evaluated
	/// against this purchase with true as the default; a levelUnlock of 0 lets any non-negative
	/// level through.
	/// </summary>
	public bool MeetsRequirements()
	{
		if(SVLevelManager.Instance.Level < levelUnlock)
		{
			return false;
		}
		return this.customRequirement.EvaluateOrDefault(true, new ProtoExpressionAutoEvalContext(this));
	}
}
