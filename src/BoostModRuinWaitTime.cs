using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// Shortens the wait of the ruins listed in the comma-separated ruinId (all ruins when it is
/// empty) by amount percent.
/// </summary>
[ProtoContract, ProtoDerivedFromData(782, typeof(ProtoBoostModifier))]
public class BoostModRuinWaitTime : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]	public string ruinId;
	[ProtoMember(9, IsRequired = false)]	public string waitTimeType;

	public BoostModRuinWaitTime()
	{
		type = BoostModifierType.Ruin_WaitTime;
	}

	/// <summary>
	/// Parameter: the ruin id.
	/// </summary>
	public override bool DoesApply(object valueToBoost, params object[] parameters)
	{
		return BoostModMatch.Matches(ruinId, parameters, 0);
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
		ruinId = config.GetOrDefault<string>("ruinId", null);
		waitTimeType = config.GetOrDefault<string>("waitTimeType", null);
	}
}
