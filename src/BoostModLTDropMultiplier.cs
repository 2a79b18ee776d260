using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// Multiplies the drops of a loot table (all tables when tableId is empty) for the items listed
/// in the comma-separated itemIds (all items when empty): by amount, or by amount percent more
/// when amountIsPct is set.
/// </summary>
[ProtoContract, ProtoDerivedFromData(778, typeof(ProtoBoostModifier))]
public class BoostModLTDropMultiplier : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]	public string tableId;
	[ProtoMember(9, IsRequired = false)]	public string itemIds;
	[ProtoMember(10, IsRequired = false)]	public bool amountIsPct;

	public BoostModLTDropMultiplier()
	{
		type = BoostModifierType.LootTableGroup_DropMultiplier;
	}

	/// <summary>
	/// Parameters: loot table id, item id.
	/// </summary>
	public override bool DoesApply(object valueToBoost, params object[] parameters)
	{
		return BoostModMatch.Matches(tableId, parameters, 0) && BoostModMatch.Matches(itemIds, parameters, 1);
	}

	public override int ApplyModifier(int valueToBoost, params object[] parameters)
	{
		if (!DoesApply(valueToBoost, parameters))
		{
			return valueToBoost;
		}
		if (amountIsPct)
		{
			return Mathf.RoundToInt(valueToBoost * (100 + amount) / 100f);
		}
		return valueToBoost * amount;
	}

	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		tableId = config.GetOrDefault<string>("tableId", null);
		itemIds = config.GetOrDefault<string>("itemIds", null);
		amountIsPct = config.GetOrDefault<bool>("amountIsPct", false);
	}
}
