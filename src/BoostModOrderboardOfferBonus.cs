using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// Raises the reward of orders on the orderboard orderboardId (all when empty) for the items in
/// the comma-separated itemId (all when empty) by amount percent.
/// </summary>
[ProtoContract, ProtoDerivedFromData(780, typeof(ProtoBoostModifier))]
public class BoostModOrderboardOfferBonus : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]	public string orderboardId;
	[ProtoMember(9, IsRequired = false)]	public string itemId;

	public BoostModOrderboardOfferBonus()
	{
		type = BoostModifierType.OrderboardOfferBonus;
	}

	/// <summary>
	/// Parameters: orderboard id, item id.
	/// </summary>
	public override bool DoesApply(object valueToBoost, params object[] parameters)
	{
		return BoostModMatch.Matches(orderboardId, parameters, 0) && BoostModMatch.Matches(itemId, parameters, 1);
	}

	public override int ApplyModifier(int valueToBoost, params object[] parameters)
	{
		if (DoesApply(valueToBoost, parameters))
		{
			return Mathf.RoundToInt(valueToBoost * (100 + amount) / 100f);
		}
		return valueToBoost;
	}

	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		orderboardId = config.GetOrDefault<string>("orderboardId", null);
		itemId = config.GetOrDefault<string>("itemId", null);
	}
}
