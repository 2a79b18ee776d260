using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Turns an order's tasks into its rewards. The schema's calculator data builds a chain: the
/// coins-and-experience split at the tail, wrapped by the special-currency and loot-table
/// decorators when the data asks for them.
/// </summary>
public abstract class AbstractRewardCalculator
{
    protected readonly ProtoOrderRewardCalculator _protoData;

    public AbstractRewardCalculator(ProtoOrderRewardCalculator calculatorData)
    {
        _protoData = calculatorData;
    }

    public abstract List<ItemReward> CalculateReward(List<OrderTask> tasks);

    /// <summary>
    /// Null without data. A special chance above zero adds the special decorator; a loot table
    /// bonus (by type, or any additional loot table named) adds the loot table decorator outside
    /// it.
    /// </summary>
    public static AbstractRewardCalculator InitializeRewardCalculatorFromData(ProtoOrderRewardCalculator calculatorData)
    {
        if (calculatorData == null)
        {
            return null;
        }
        AbstractRewardCalculator calculator = new XPRatioRewardCalculator(calculatorData);
        if (calculatorData.specialChance > 0f || calculatorData.type == RewardCalculatorType.AllMode)
        {
            calculator = new SpecialChanceRewardCalculator(calculatorData, calculator);
        }
        if (!string.IsNullOrEmpty(calculatorData.additionalLootTable) && (calculatorData.type == RewardCalculatorType.LootTableBonus || calculatorData.type == RewardCalculatorType.AllMode || calculatorData.lootTableChance > 0f))
        {
            calculator = new LootTableRewardDecorator(calculatorData, calculator);
        }
        return calculator;
    }

    /// <summary>
    /// The sum of each task's quantity times its item's value; unknown items count 0.
    /// </summary>
    protected int GetTotalValueOfTasks(List<OrderTask> tasks)
    {
        int total = 0;
        if (tasks == null)
        {
            return total;
        }
        for (int i = 0; i < tasks.Count; i++)
        {
            ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(tasks[i].ItemId);
            if (item != null)
            {
                total += tasks[i].Quantity * item.value();
            }
        }
        return total;
    }

    /// <summary>
    /// Scales the value by the static multiplier (when above zero), one weighted pick of the
    /// dynamic multipliers (when there are any) and the extra multiplier, rounded to the nearest
    /// whole number.
    /// </summary>
    protected int ApplyMultipliers(int value)
    {
        float result = value;
        if (_protoData.staticMultiplier > 0f)
        {
            result *= _protoData.staticMultiplier;
        }
        if (_protoData.dynamicMultipliers != null && _protoData.dynamicMultipliers.Length > 0)
        {
            int index = 0;
            if (_protoData.dynamicMultiplierWeights != null && _protoData.dynamicMultiplierWeights.Length == _protoData.dynamicMultipliers.Length)
            {
                index = OrderboardHelpers.GetRandomWeightedIndexFromArray(_protoData.dynamicMultiplierWeights);
            }
            else
            {
                index = Random.Range(0, _protoData.dynamicMultipliers.Length);
            }
            result *= _protoData.dynamicMultipliers[index];
        }
        result *= _protoData.extraMultiplier;
        return Mathf.RoundToInt(result);
    }
}
