/*
 * Picks an item by weight and draws its quantity from one of three configured ranges, chosen by
 * the source's category: crafted, milled or point-of-interest.
 */
using UnityEngine;

public class SystemRangeTaskBuilder : RandomWeightedTaskBuilder
{
    public SystemRangeTaskBuilder(ProtoOrderTaskBuilder builderData) : base(builderData)
    {
        // Each flag records whether that category's configured range has any value above 0.
        _allowsCrafts = builderData.craftTaskQuantityRange.HasValuesGreaterThan( 0);
        _allowsMills = builderData.millTaskQuantityRange.HasValuesGreaterThan(0);
        _allowsPoi = builderData.poiTaskQuantityRange.HasValuesGreaterThan(0);
    }

    protected override int ChooseQuantity(ProtoOrderItemSource chosenItem)
    {
        Range<int> quantityRange = GetApplicableRange(chosenItem);

        // Both ends of the range can be drawn. For example, a craft range of 2 to 4 can yield 2, 3
        // or 4.
        return RangeUtil.GetRandomInclusive(quantityRange);
    }

    /// <summary>
    /// Craft maps to the craft range, animal, crop and tree map to the mill range, and poi and
    /// poiCraft map to the poi range. Any other type gets a default-constructed range.
    /// </summary>
    protected Range<int> GetApplicableRange(ProtoOrderItemSource source)
    {
        Range<int> range = null;

        switch (source.type)
        {
            case OrderItemSourceType.craft:
                range = new Range<int>(_builderData.craftTaskQuantityRange);
                break;
            case OrderItemSourceType.animal:
            case OrderItemSourceType.crop:
            case OrderItemSourceType.tree:
                range = new Range<int>(_builderData.millTaskQuantityRange);
                break;
            case OrderItemSourceType.poi:
            case OrderItemSourceType.poiCraft:
                range = new Range<int>(_builderData.poiTaskQuantityRange);
                break;
            default:
                break;
        }

        if (range == null)
        {
            range = new Range<int>();
        }

        return range;
    }

    /// <summary>
    /// All three ranges must be present, and at least one must have a value above 0.
    /// </summary>
    public static bool IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
    {
        if (data.craftTaskQuantityRange == null || 
            data.millTaskQuantityRange == null ||
            data.poiTaskQuantityRange == null)
        {
            return false;
        }

        return (data.craftTaskQuantityRange.HasValuesGreaterThan(0) ||
                data.millTaskQuantityRange.HasValuesGreaterThan(0) ||
                data.poiTaskQuantityRange.HasValuesGreaterThan(0));
    }
}
