/*
 * Defines one weekly challenge threshold: a base expression for the tier, with multipliers per
 * tier, progress adjustments, a level-to-percent range and further multipliers, which an
 * experiment name and variant numbers can target.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoWeeklyChallengeEventV2Threshold
{
	[ProtoMember(3, IsRequired = true)]
	public ProtoExpression tierBaseValue;

	[ProtoMember(4, IsRequired = true)]
	public float[] tierMultipliers;

	[ProtoMember(5, IsRequired = true)]
	public float prevProgressPercentSubtract;

	[ProtoMember(6, IsRequired = true)]
	public float prevProgressPercentMultiplier;

	/// <summary>
	/// Only the two level bounds are checked as non-negative; the percent floats carry no check.
	/// </summary>
	[ProtoMember(7, IsRequired = true)]
	[ProtoValidateNonNegativeInt32]
	public int LvlPctAdd_MinLvl;

	[ProtoMember(8, IsRequired = true)]
	[ProtoValidateNonNegativeInt32]
	public int LvlPctAdd_MaxLvl;

	[ProtoMember(9, IsRequired = true)]
	public float LvlPctAdd_MinPct;

	[ProtoMember(10, IsRequired = true)]
	public float LvlPctAdd_MaxPct;

	[ProtoMember(11, IsRequired = true)]
	public float[] madMultipliers;

	/// <summary>
	/// The experiment name and the variants are optional, while every member above is required.
	/// </summary>
	[ProtoMember(12, IsRequired = false)]
	public string experimentName;

	[ProtoMember(13, IsRequired = false)]
	public int[] variants;
}
