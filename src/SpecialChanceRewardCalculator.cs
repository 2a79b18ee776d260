using System.Collections.Generic;

using UnityEngine;

public class SpecialChanceRewardCalculator : RewardCalculatorDecoratorBase
{
    public SpecialChanceRewardCalculator(ProtoOrderRewardCalculator calculatorData, AbstractRewardCalculator tailCalculator) :
        base(calculatorData, tailCalculator)
    {
    }

    /// <summary>
    /// Rolls for a special-currency reward and appends one unit of it to the wrapped calculator's
    /// rewards when the roll passes.
    /// </summary>
    public override List<ItemReward> CalculateReward(List<OrderTask> tasks)
    {
        List<ItemReward> rewardList = new List<ItemReward>(2);
        // The roll happens before the wrapped calculator runs. The list created above is then
        // replaced by the one the wrapped calculator returns.
        string specialCurrencyName = TryGetSpecialReward();

        rewardList = _tailCalculator.CalculateReward(tasks);

        if (!string.IsNullOrEmpty(specialCurrencyName))
        {
            rewardList.Add(new ItemReward(specialCurrencyName, 1));
        }

        return rewardList;
    }

    /// <summary>
    /// Returns null when the chance is 0 or less. Otherwise it returns the special currency name
    /// when Random.value is at most the chance.
    /// </summary>
    private string TryGetSpecialReward()
    {
        string chosenSpecialCurrencyName = null;

        if (_protoData.specialChance > 0f)
        {
            float randomVal = UnityEngine.Random.value;
            if (randomVal <= _protoData.specialChance)
            {
                chosenSpecialCurrencyName = GameProtoDatabase.GetSpecialCostCurrencyName();
            }
        }

        return chosenSpecialCurrencyName;
    }
}
