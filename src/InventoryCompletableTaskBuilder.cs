/*
 * A variant of the inventory-eating task whose quantity never exceeds what the player holds, so
 * the task can always be finished.
 */
using UnityEngine;

public class InventoryCompletableTaskBuilder : InventoryEaterTaskBuilder
{
    public InventoryCompletableTaskBuilder(ProtoOrderTaskBuilder builderData) : base(builderData)
    {
    }

    protected override int ChooseQuantity(ProtoOrderItemSource chosenItem)
    {
        int quantity = 0;

        if(chosenItem != null)
        {
            int itemCount = InventoryHelper.Currency.GetCount(chosenItem.itemId);

            // The eater's result is raised to at least 1, then limited to the held count. For
            // example, holding 10 with a base result of 0 gives 1, and holding 0 gives 0.
            quantity = Mathf.Min(itemCount, Mathf.Max(1, base.ChooseQuantity(chosenItem)));
        }

        return quantity;
    }

    /// <summary>
    /// Declared with new to hide the base static test; it adds the EnsureCompletable requirement on
    /// top of it.
    /// </summary>
    public static new bool IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
    {
        return (InventoryEaterTaskBuilder.IsDataConfiguredForBuilderType(data) && data.EnsureCompletable);
    }
}
