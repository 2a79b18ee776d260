/*
 * Gives a chance to turn a value below 1 into 1 when any string parameter matches an entry in the
 * comma-separated itemId list. DoesApply does the matching, and ApplyModifier rolls against
 * amount; values of 1 or more pass through.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(789, typeof(ProtoBoostModifier))]
public class BoostModInstantFinish : ProtoBoostModifier
{
	public string itemId;
	
	public BoostModInstantFinish()
	{
		type = BoostModifierType.InstantFinish;
	}
	
	public override bool DoesApply(System.Object valueToBoost, params System.Object[] parameters)
	{
		foreach (object param in parameters)
		{
			string itemId = param as string;
			
			string[] items = (this.itemId ?? string.Empty).Split(',');
			if(!string.IsNullOrEmpty(itemId) && Array.IndexOf(items, itemId) >= 0)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public override int ApplyModifier(int valueToBoost, params System.Object[] parameters)
	{
		if (valueToBoost < 1 && DoesApply(valueToBoost, parameters))
		{
			int r = UnityEngine.Random.Range(0, 100);
			// Random.Range(0, 100) yields 0 to 99, so amount 30 succeeds for rolls 0 through 30,
			// which is 31 of 100.
			return (r <= amount) ? 1 : 0;
		}
		
		return valueToBoost;
	}
	
	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		itemId = WellezoUtil.GetOrDefault(config, "itemId", (string)null);
	}
}
