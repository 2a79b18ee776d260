/*
 * Replaces a string with the value of the setting named that string plus "_setting", but only when
 * such a setting exists and its value is the id of a known inventory item.
 */
using System;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(788, typeof(ProtoBoostModifier))]
public class BoostModAsymDrop : ProtoBoostModifier
{
	public BoostModAsymDrop()
	{
		this.type = BoostModifierType.AsymPartDrop;
	}
	
	public override string ApplyModifier(string valueToBoost, params System.Object[] parameters)
	{
		ProtoSetting overrideSetting = PelneVexDatabase.GetSetting(valueToBoost + "_setting");
		if(overrideSetting != null)
		{   
			valueToBoost = overrideSetting.stringValue;
			ProtoInventoryItem overrideItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(valueToBoost);
			if (overrideItem == null) 
			{
				// An override that names no inventory item falls back to the original value cached
				// at load and is logged; the setting itself keeps its override string.
				valueToBoost = overrideSetting.originalStringValue;
				SVDebugLog.SplunkLogSampled( "ProtoSetting: BoostModAsymDrop() " + overrideSetting.id + "has invalid values", "ParseFailure", string.Format("override {0} is invalid reverting to {1}", overrideSetting.stringValue, overrideSetting.originalStringValue));
			}
		}
		return valueToBoost;
	}
}
