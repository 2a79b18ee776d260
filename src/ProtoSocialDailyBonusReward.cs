/*
 * Implements IReward over serialized reward data: Quantity comes from amountExpression or amount,
 * and GetDropRate picks a per-stage rate from dropRates.
 */
using ProtoBuf;
using System;
using System.Linq;

[ProtoContract()]
[ProtoDerivedFromData(221, typeof(ProtoData))]
public class ProtoSocialDailyBonusReward : ProtoData, IReward
{
	public string ItemId
	{
		get
		{
			return this.itemId;
		}
	}
	/// <summary>
	/// A set amountExpression wins over amount and defaults to 1; the result is floored at 1, so
	/// amount 0 or -3 yields 1 and amount 5 yields 5.
	/// </summary>
	public int Quantity
	{
		get
		{
			int quantity = (this.amountExpression != null) ? this.amountExpression.EvaluateOrDefault(1) : this.amount;
			
			return Math.Max(1, quantity);
		}
	}

	[ProtoMember(2, IsRequired = false)]
	public string itemId { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public int amount { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public ProtoExpression filterExpression { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public SocialDailyBonusRewardType category { get; set; }

	[ProtoMember(6, IsRequired = false)]
	public int spinLevel { get; set; }

	[ProtoMember(7, IsRequired = false)]
	public float[] dropRates { get; set; }

	[ProtoMember(12, IsRequired = false)]
	public int maxLevel { get; set; }

	[ProtoMember(13, IsRequired = false)]
	public ProtoExpression amountExpression { get; set; }
	
	/// <summary>
	/// Stages past the end give 0, e.g. stage 3 with two rates; dropRates must be non-null and
	/// stage non-negative.
	/// </summary>
	public float GetDropRate(int stage)
	{
		return (stage < this.dropRates.Length) ? this.dropRates[stage] : 0f;
	}
}
