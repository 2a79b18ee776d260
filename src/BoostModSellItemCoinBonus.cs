/*
 * Scales an item's sell price by a percentage amount when the item id appears in the
 * comma-separated itemId list read from config; other items keep their price.
 */
using System;
using ProtoBuf;
using System.Collections.Generic;
using UnityEngine;

[ProtoContract, ProtoDerivedFromData(785, typeof(ProtoBoostModifier))]
public class BoostModSellItemCoinBonus : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]	public string itemId;

	public BoostModSellItemCoinBonus()
	{
		type = BoostModifierType.BonusSellCoins;
	}

	public override int ApplyModifier(int valueToBoost, params object[] parameters)
	{
		string itemIdToTest = parameters[0] as string;
		
		// Check if itemId is valid to this modifier.
		string[] itemIds = this.itemId != null ? this.itemId.Split(',') : new string[0];
		for (var i = 0; i < itemIds.Length; ++i) {
			if (itemIdToTest == itemIds[i]) {
				// Apply bonus to sell price
				int newCoinValue = Mathf.RoundToInt(valueToBoost * (100 + amount) / 100f);
				
				// Forces at least one coin of change: 3 coins with amount 10 gives 3.3, rounded to
				// 3, so the bonus returns 4; a penalty likewise drops by at least one.
				if (this.amount > 0) {
					// is bonus.
					return Mathf.Max(valueToBoost + 1, newCoinValue);
				} else if (this.amount < 0) {
					// is penalty.
					return Mathf.Min(valueToBoost - 1, newCoinValue);
				}
				
				// No change.
				return valueToBoost;
			}
		}

		// No change.
		return valueToBoost;
	}

	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		
		itemId = config.GetOrDefault<string>("itemId", null);
	}
}
