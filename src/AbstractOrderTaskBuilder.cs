/*
 * Builds order tasks from a pool of item sources, with one concrete builder type chosen from the
 * task-builder data. InitializeTaskBuilderFromData picks a single base builder by testing each
 * type's IsDataConfiguredForBuilderType in a fixed priority. It then wraps that builder in zero or
 * more decorators, each of which also tests the same data. Callers then call BuildTask only on the
 * outermost object, and each layer passes the pool inward.
 */
using UnityEngine;

public abstract class AbstractOrderTaskBuilder
{
    protected ProtoOrderTaskBuilder _builderData;

    public abstract OrderTask BuildTask(OrderItemSourcePool itemPool);

    public AbstractOrderTaskBuilder(ProtoOrderTaskBuilder builderData)
    {
        _builderData = builderData;
    }

    /// <summary>
    /// Reads the data's shouldCountAgainstTypeLimits flag, so every layer of a decorated chain
    /// reports the same value when built from the same data.
    /// </summary>
    public bool ShouldCountAgainstSystemLimits
    {
        get{ return _builderData.shouldCountAgainstTypeLimits; }
    }

    /// <summary>
    /// Returns null when data is null. Otherwise the first matching test wins. InventoryCompletable
    /// is tested before InventoryEater because its own test also requires the eater test to pass.
    /// </summary>
    public static AbstractOrderTaskBuilder InitializeTaskBuilderFromData(ProtoOrderTaskBuilder data)
    {
        AbstractOrderTaskBuilder builder = null;

        if (data != null)
        {
            // First establish the type of task -- check each flag type in reverse order.
            if (InventoryCompletableTaskBuilder.IsDataConfiguredForBuilderType(data))
            {
                builder = new InventoryCompletableTaskBuilder(data);
            }
            else if (InventoryEaterTaskBuilder.IsDataConfiguredForBuilderType(data))
            {
                builder = new InventoryEaterTaskBuilder(data);
            }
            else if (DTTargetTimeTaskBuilder.IsDataConfiguredForBuilderType(data))
            {
                builder = new DTTargetTimeTaskBuilder(data);
            }
            else if (TimeLimitedTaskBuilder.IsDataConfiguredForBuilderType(data))
            {
                builder = new TimeLimitedTaskBuilder(data);
            }
            else if (SystemRangeTaskBuilder.IsDataConfiguredForBuilderType(data))
            {
                builder = new SystemRangeTaskBuilder(data);
            }
            else if (data.chooseMaxWeight)
            {
                builder = new MaxWeightTaskBuilder(data);
            }
            else
            {
                builder = new RandomWeightedTaskBuilder(data);
            }

            // Once we have a base type, use decorators to add the different features: Caps, BiasingForUnmakeableTask, Filters (may be more than one) etc.
            if (NewContentTaskBuilder.IsDataConfiguredForBuilderType(data))
            {
                builder = new NewContentTaskBuilder(data, builder);
            }

            if (QuantityCappedTaskDecorator.IsDataConfiguredForBuilderType(data))
            {
                builder = new QuantityCappedTaskDecorator(data, builder);
            }

            if (WeightAdjustmentTaskDecorator.IsDataConfiguredForBuilderType(data))
            {
                builder = new WeightAdjustmentTaskDecorator(data, builder);
            }

            if (InventoryCountFilterTaskDecorator.IsDataConfiguredForBuilderType(data))
            {
                builder = new InventoryCountFilterTaskDecorator(data, builder);
            }

            if (TimeFilterTaskDecorator.IsDataConfiguredForBuilderType(data))
            {
                builder = new TimeFilterTaskDecorator(data, builder);
            }
        }

        return builder;
    }
}
