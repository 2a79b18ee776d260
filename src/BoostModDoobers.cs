using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// Changes the doobers (drops) given by the sources in sourceIds (all when empty): ADD gives
/// amount more of itemId, MULTIPLY multiplies every drop (or only itemId's, when set) by
/// multiplier.
/// </summary>
[ProtoContract, ProtoDerivedFromData(791, typeof(ProtoBoostModifier))]
public class BoostModDoobers : ProtoBoostModifier
{
	public enum OPERATION
	{
		ADD,
		MULTIPLY,
	}

	[ProtoMember(8, IsRequired = false)]	public string[] sourceIds;
	[ProtoMember(9, IsRequired = false)]	public string itemId;
	[ProtoMember(10, IsRequired = false)]	public OPERATION operation;
	[ProtoMember(11, IsRequired = false)]	public string amountFromItemId;
	[ProtoMember(12, IsRequired = false)]	public string filterExpression;
	[ProtoMember(13, IsRequired = false)]	public float multiplier;

	public BoostModDoobers()
	{
		type = BoostModifierType.Doobers;
	}

	/// <summary>
	/// Parameter: the id of the source giving the doobers.
	/// </summary>
	public override bool DoesApply(object valueToBoost, params object[] parameters)
	{
		if (sourceIds == null || sourceIds.Length == 0)
		{
			return true;
		}
		string source = parameters != null && parameters.Length > 0 ? parameters[0] as string : null;
		return source != null && System.Array.IndexOf(sourceIds, source) >= 0;
	}

	/// <summary>
	/// Takes and returns the drops as item id to count.
	/// </summary>
	public override object ApplyModifier(object valueToBoost, params object[] parameters)
	{
		Dictionary<string, int> doobers = valueToBoost as Dictionary<string, int>;
		if (doobers == null || !DoesApply(valueToBoost, parameters))
		{
			return valueToBoost;
		}
		Dictionary<string, int> boosted = new Dictionary<string, int>(doobers);
		if (operation == OPERATION.ADD)
		{
			if (!string.IsNullOrEmpty(itemId))
			{
				int count;
				boosted.TryGetValue(itemId, out count);
				boosted[itemId] = count + amount;
			}
		}
		else
		{
			foreach (KeyValuePair<string, int> drop in doobers)
			{
				if (string.IsNullOrEmpty(itemId) || drop.Key == itemId)
				{
					boosted[drop.Key] = Mathf.RoundToInt(drop.Value * multiplier);
				}
			}
		}
		return boosted;
	}

	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		itemId = config.GetOrDefault<string>("itemId", null);
		amountFromItemId = config.GetOrDefault<string>("amountFromItemId", null);
		filterExpression = config.GetOrDefault<string>("filterExpression", null);
		multiplier = config.GetOrDefault<float>("multiplier", 1f);
	}
}
