/*
 * Raises the social daily spin count by the configured amount in every case and ignores any
 * parameters.
 */
using ProtoBuf;

[ProtoContract, ProtoDerivedFromData(781, typeof(ProtoBoostModifier))]
public class BoostModSocialDailySpins : ProtoBoostModifier
{
	public BoostModSocialDailySpins()
	{
		type = BoostModifierType.SocialDailySpinsBonus;
	}

	public override int ApplyModifier(int valueToBoost, params object[] parameters)
	{
		return valueToBoost + amount;
	}
}
