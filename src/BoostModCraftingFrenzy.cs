/*
 * Shortens a wait time when the item id passed first in the parameters appears in the
 * comma-separated itemId list. waitTimeType picks either a percentage cut by amount or a cap at
 * amount, and any other mode leaves the value unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(790, typeof(ProtoBoostModifier))]
public class BoostModCraftingFrenzy : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]
	public string itemId;
	[ProtoMember(9, IsRequired = false)]
	public string waitTimeType;
	
	public BoostModCraftingFrenzy()
	{
		type = BoostModifierType.CraftingFrenzy;
	}

	public override int ApplyModifier(int valueToBoost, params System.Object[] parameters)
	{
		string itemId = parameters[0] as string;
		
		string[] items = this.itemId != null ? this.itemId.Split(',') : new string[0];
		if(Array.IndexOf(items, itemId) >= 0)
		{
			switch (waitTimeType)
			{
				case "multiply":
					// Example: amount 25 turns 200 into 200 * 75 / 100.0 = 150, rounded to the
					// nearest int.
					valueToBoost = Mathf.RoundToInt(valueToBoost * (100 - amount) / 100.0f);
				break;
				case "static":
					if (valueToBoost > amount)
						valueToBoost = amount;
				break;
			}
		}
		
		return valueToBoost;
	}
	
	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		itemId = WellezoUtil.GetOrDefault(config, "itemId", (string)null);
		waitTimeType = WellezoUtil.GetOrDefault(config, "waitTimeType", "multiply");
	}
}
