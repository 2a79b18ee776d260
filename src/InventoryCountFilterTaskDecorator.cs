/*
 * Changes each source's choose weight according to how many of that item the player holds, before
 * passing the pool to the inner builder.
 */
using UnityEngine;

public class InventoryCountFilterTaskDecorator : AbstractTaskBuilderDecorator
{
    private int _minInventoryCount;

    public InventoryCountFilterTaskDecorator(ProtoOrderTaskBuilder builderData, AbstractOrderTaskBuilder internalBuilder) :
        base(builderData, internalBuilder)
    {
        // The threshold expression defaults to 0 when it yields no value.
        _minInventoryCount = builderData.minInventoryCountExpression.EvaluateOrDefault(0);
    }

    public override OrderTask BuildTask(OrderItemSourcePool sourcePool)
    {
        sourcePool.FilterAdjustItems(IsItemEligibleForChoosing);

        return _internalBuilder.BuildTask(sourcePool);
    }

    /// <summary>
    /// Returns the new weight for a source: 0 masks it out and -1 leaves it unchanged. For a
    /// passing item with weight 10, modifier 2, a per-amount modifier of 0.5, 14 held and a
    /// threshold of 10, the result is 10*2 = 20, plus 0.5*4 = 2, giving 22.
    /// </summary>
    private int IsItemEligibleForChoosing(ProtoOrderItemSource source)
    {
        int itemCount = InventoryHelper.Currency.GetCount(source.itemId);

        if (ItemPassesThreshold(source, itemCount))
        {
            float weight = source.runtimeChooseWeight;

            if (_builderData.minInventoryWeightModifier > 0f)
            {
                weight *= _builderData.minInventoryWeightModifier;
            }
            if (_builderData.perInventoryAmountWeightModifier > 0f)
            {
                float weightAddition = (_builderData.perInventoryAmountWeightModifier * (itemCount - _minInventoryCount));
                weight += weightAddition;
            }

            return Mathf.FloorToInt(weight);
        }
        else if (_builderData.minInventoryWeightModifier == 0f || _builderData.perInventoryAmountWeightModifier == 0f)
        {
            // A cheesy way to completely mask out an item from being used.
            return 0;
        }
        else
        {
            // Unchanged from the regular weights.
            return -1;
        }
    }

    /// <summary>
    /// A reversed threshold passes items the player holds at most the threshold count of, instead
    /// of at least.
    /// </summary>
    private bool ItemPassesThreshold(ProtoOrderItemSource source, int itemCount)
    {
        if (_builderData.isReverseThreshold)
        {
            return itemCount <= _minInventoryCount;
        }
        else
        {
            return itemCount >= _minInventoryCount;
        }
    }

    public static bool IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
    {
        return (!data.minInventoryCountExpression.IsNullOrEmpty() ||
                data.minInventoryWeightModifier > 0f ||
                data.perInventoryAmountWeightModifier > 0f);
    }
}
