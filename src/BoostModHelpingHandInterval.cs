/*
 * Replaces the incoming interval value with the modifier's amount, ignoring both the input and any
 * parameters.
 */
using System;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(787, typeof(ProtoBoostModifier))]
public class BoostModHelpingHandInterval : ProtoBoostModifier
{
	public BoostModHelpingHandInterval()
	{
		type = BoostModifierType.HelpingHand_IntervalTime;
	}
	
	public override int ApplyModifier(int valueToBoost, params System.Object[] parameters)
	{
		return amount;
	}
}
