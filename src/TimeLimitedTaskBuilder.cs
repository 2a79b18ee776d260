/// <summary>
/// Picks only items that can be made within a time budget, and limits the quantity so the total
/// making time stays within that budget.
/// </summary>
public class TimeLimitedTaskBuilder : RandomWeightedTaskBuilder
{
    private int _maxCreationTimeSeconds;

    /// <summary>
    /// A positive override takes the place of the regular maximum. It is then cleared on the shared
    /// data, so builders made later from the same data use the regular value. For example, a
    /// maximum of 600 with an override of 120 gives 120, and the data's override becomes 0.
    /// </summary>
    public TimeLimitedTaskBuilder(ProtoOrderTaskBuilder builderData) : base( builderData)
    {
        // We only need a local copy of the seconds.
        _maxCreationTimeSeconds = builderData.maxCraftingTimeSecondsOverride <= 0 ? 
                                         builderData.maxCraftingTimeSeconds 
                                       : builderData.maxCraftingTimeSecondsOverride;
        builderData.maxCraftingTimeSecondsOverride = 0;
    } 
    
    protected override int ChooseQuantity(ProtoOrderItemSource chosenItem)
    {
        int quantity = 0;

        if (chosenItem != null)
        {
            ProtoInventoryItem itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(chosenItem.itemId);

            if (itemData != null)
            {
                // For example, a budget of 600 and 150 seconds per item give 4. If the weights
                // array has 6 entries, only the first 4 are kept, so the weighted index 0 to 3
                // plus one gives a quantity of 1 to 4. An item with zero creation time keeps all
                // weights.
                int optQuantity = itemData.creationTimeSeconds > 0
                                ? _maxCreationTimeSeconds / itemData.creationTimeSeconds
                                : _builderData.quantityWeights.Length;

                int[] optQuantityWeights = _builderData.quantityWeights;

                if (_builderData.quantityWeights.Length > optQuantity)
                {
                    optQuantityWeights = new int[optQuantity];
					for (int i = 0; i < optQuantity; ++i)
						optQuantityWeights [i] = _builderData.quantityWeights [i];
                }
                
                quantity = OrderboardHelpers.GetRandomWeightedIndexFromArray(optQuantityWeights, -1) + 1;
            }
        }

        return quantity;
    }

    /// <summary>
    /// A source is eligible only if it passes the base check, exists in the database, and its
    /// creation time is within the budget. For example, a 700-second item is excluded from a
    /// 600-second budget.
    /// </summary>
    protected override bool IsItemEligibleForChoosing(ProtoOrderItemSource source)
    {
        bool isEligible = false;
        if (base.IsItemEligibleForChoosing(source))
        {
            ProtoInventoryItem itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);
            if (itemData != null)
            {
                int itemCreationTime = itemData.creationTimeSeconds;
                isEligible = (itemCreationTime <= _maxCreationTimeSeconds);
            }
        }
        return isEligible;
    }

    public static bool IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
    {
        return (data.maxCraftingTimeSeconds > 0 || data.maxCraftingTimeSecondsOverride > 0);
    }
}
