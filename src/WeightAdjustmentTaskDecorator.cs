/*
 * Changes the choose weight of items that cannot be created through their full recipe chain,
 * before passing the pool to the inner builder.
 */
using UnityEngine;

public class WeightAdjustmentTaskDecorator : AbstractTaskBuilderDecorator
{
    private float _weightModifier = 1f;

    public WeightAdjustmentTaskDecorator(ProtoOrderTaskBuilder builderData, AbstractOrderTaskBuilder internalBuilder) :
        base(builderData, internalBuilder)
    {
        // The modifier defaults to 1 when the expression yields no value.
        _weightModifier = _builderData.unmakeableWeightModifier.EvaluateOrDefault(1);
    }

    public override OrderTask BuildTask(OrderItemSourcePool sourcePool)
    {
        sourcePool.FilterAdjustItems(AdjustSourceWeight);

        return _internalBuilder.BuildTask(sourcePool);
    }

    /// <summary>
    /// Only items that exist and cannot be created recursively are changed; all others return -1.
    /// For example, a weight of 10 with a modifier of 0.5 gives 5.
    /// </summary>
    private int AdjustSourceWeight(ProtoOrderItemSource source)
    {
        ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);
        if (item != null && !item.CanCreateRecursive())
        {
            // A modifier of 0 or less always masks the item out.
            if (_weightModifier <= 0f)
            {
                // A cheesy way to completely mask out an item from being used.
                return 0;
            }
            else
            {
                return Mathf.FloorToInt(_weightModifier * source.runtimeChooseWeight);
            }
        }
        else
        {
            // Unchanged from the regular weights.
            return -1;
        }
    }

    public static bool IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
    {
        return (!data.unmakeableWeightModifier.IsNullOrEmpty());
    }
}
