/*
 * Picks an item by weight and asks for a random share of the player's current stock of it. The
 * share comes from either a high or a low percent range.
 */
using UnityEngine;

public class InventoryEaterTaskBuilder : RandomWeightedTaskBuilder
{
    public InventoryEaterTaskBuilder(ProtoOrderTaskBuilder builderData) : base(builderData)
    {
    }

    protected override int ChooseQuantity(ProtoOrderItemSource chosenItem)
    {
        int quantity = 0;

        if (chosenItem != null)
        {
            SVInventory inventory = InventoryHelper.Currency;
            quantity = inventory.GetCount(chosenItem.itemId);
            
            // Random.Range on ints excludes the upper end, so the high range is picked with a
            // chance of high/(high+low). For example, weights 3 and 1 give rolls 0 to 3, and rolls
            // 0 to 2 (75%) use the high range.
            int roll = Random.Range(0, _builderData.highEatRangeWeight + _builderData.lowEatRangeWeight);
            if (roll < _builderData.highEatRangeWeight)
            {
                // Use the high range.
                quantity = (int)(quantity * RangeUtil.GetRandom(_builderData.highEatPercentRange));
            }
            else
            {
                // Use the low range.
                quantity = (int)(quantity * RangeUtil.GetRandom(_builderData.lowEatPercentRange));
            }
        }

        return quantity;
    }

    public static bool IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
    {
        return (data.highEatRangeWeight > 0 || data.lowEatRangeWeight > 0);
    }
}
