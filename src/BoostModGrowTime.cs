using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// Shortens the grow or work time of the items listed in the comma-separated itemId (all items
/// when it is empty) by amount percent.
/// </summary>
[ProtoContract, ProtoDerivedFromData(784, typeof(ProtoBoostModifier))]
public class BoostModGrowTime : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]	public string itemId;
	[ProtoMember(9, IsRequired = false)]	public string waitTimeType;

	public BoostModGrowTime()
	{
		type = BoostModifierType.GrowTime;
	}

	/// <summary>
	/// Parameter: the item (or job) id whose time is boosted.
	/// </summary>
	public override bool DoesApply(object valueToBoost, params object[] parameters)
	{
		return BoostModMatch.Matches(itemId, parameters, 0);
	}

	public override int ApplyModifier(int valueToBoost, params object[] parameters)
	{
		if (DoesApply(valueToBoost, parameters))
		{
			return Mathf.Max(0, Mathf.RoundToInt(valueToBoost * (100 - amount) / 100f));
		}
		return valueToBoost;
	}

	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		itemId = config.GetOrDefault<string>("itemId", null);
		waitTimeType = config.GetOrDefault<string>("waitTimeType", null);
	}
}
