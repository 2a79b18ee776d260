/*
 * Turns the total value of an order's tasks into a soft-currency reward plus an XP reward, split
 * by a random ratio.
 */
using System.Collections.Generic;

using UnityEngine;

public class XPRatioRewardCalculator : AbstractRewardCalculator
{
    const int COIN_INTENDED_DOOBER_AMT = 3;
    const int XP_INTENDED_DOOBER_AMT = 2;

    public XPRatioRewardCalculator(ProtoOrderRewardCalculator calculatorData) :
        base(calculatorData)
    {
    }

    /// <summary>
    /// For example, a value of 100 after multipliers and a drawn ratio of 0.3 give 30 XP and 70
    /// coins. Negative parts are clamped to 0, and a part is added only when it is positive, coins
    /// first.
    /// </summary>
    public override List<ItemReward> CalculateReward(List<OrderTask> tasks)
    {
        List<ItemReward> rewardList = new List<ItemReward>(2);
        int totalValue = GetTotalValueOfTasks(tasks);
        
        totalValue = ApplyMultipliers(totalValue);

        // Start the XP accounting with something based on a randomly generated ratio.
        int amountXP = GetXPRatioForValue(totalValue, _protoData.xpRatioRange);
        int amountCoins = totalValue - amountXP;

        amountXP = Mathf.Max(amountXP, 0);
        amountCoins = Mathf.Max(amountCoins, 0);

        if (amountCoins > 0)
        {
            rewardList.Add(new ItemReward(GameProtoDatabase.GetSoftCostCurrencyName(), amountCoins));
        }

        if (amountXP > 0)
        {
            rewardList.Add(new ItemReward("xp", amountXP));
        }

        // If we have any kind of error, just pay out one coin.
        if (rewardList.Count == 0)
        {
            rewardList.Add(new ItemReward(GameProtoDatabase.GetSoftCostCurrencyName(), 1));
        }

        return rewardList;
    }

    /// <summary>
    /// The XP share is rounded down, so the remainder goes to coins. For example, a value of 10 at
    /// 0.25 gives 2 XP.
    /// </summary>
    public static int GetXPRatioForValue(int value, Range<float> ratioRange)
    {
        float percent = RangeUtil.GetRandom(ratioRange);
        int amountXP = Mathf.FloorToInt(value * percent);

        return amountXP;
    }
}
