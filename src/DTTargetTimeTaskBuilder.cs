/*
 * Picks an item by weight, as its base class does, and sets the quantity so that making it takes
 * about a configured amount of work time.
 */
using UnityEngine;

public class DTTargetTimeTaskBuilder : RandomWeightedTaskBuilder
{
    public DTTargetTimeTaskBuilder(ProtoOrderTaskBuilder builderData) : base(builderData)
    {
    }

    protected override int ChooseQuantity(ProtoOrderItemSource chosenItem)
    {
        // Both expressions fall back to defaults: a target of 0 seconds and a modifier of 1. The
        // float product keeps the division in floating point. For example, a target of 600, a
        // modifier of 1.5 and 200 seconds per item give 4.5, which rounds up to 5.
        int targetTimeSec = _builderData.workTimeSecondsExpression.EvaluateOrDefault(0);
        float timeModifier = _builderData.timeModifierExpression.EvaluateOrDefault(1f);

        ProtoInventoryItem itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(chosenItem.itemId);
        int quantity = 1;

        if(itemData != null)
        {
            // Round up.
            quantity = Mathf.CeilToInt((targetTimeSec * timeModifier) / itemData.creationTimeFromScratchSeconds);
        }

        // A value of -1 means no bound. The max clamp runs before the min clamp, so the minimum
        // wins if it is larger than the maximum.
        int maxQuantity = chosenItem.maxQuantityExpression.EvaluateOrDefault(-1);
        if(maxQuantity >= 0)
        {
            quantity = Mathf.Min(quantity, maxQuantity);
        }

        int minQuantity = chosenItem.minQuantityExpression.EvaluateOrDefault(-1);
        if(minQuantity >= 0)
        {
            quantity = Mathf.Max(quantity, minQuantity);
        }

        return quantity;
    }

    public static bool IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
    {
        return (data.workTimeSecondsExpression != null);
    }
}
