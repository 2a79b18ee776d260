/// <summary>
/// Builds a task from the item pool: rolls an eligible item by its weight, then a quantity by the
/// builder's quantity weights (weight index i means quantity i + 1).
/// </summary>
public class RandomWeightedTaskBuilder : AbstractOrderTaskBuilder
{
	protected bool _allowsCrafts = true;

	protected bool _allowsMills = true;

	protected bool _allowsPoi = true;

	public RandomWeightedTaskBuilder(ProtoOrderTaskBuilder builderData) : base(builderData)
	{
	}

	/// <summary>
	/// Null when no item is eligible or the quantity comes out below one.
	/// </summary>
	public override OrderTask BuildTask(OrderItemSourcePool itemPool)
	{
		itemPool.FilterItems(IsItemEligibleForChoosing);
		ProtoOrderItemSource chosenItem = ChooseItem(itemPool);
		if (chosenItem == null)
		{
			return null;
		}
		int quantity = ChooseQuantity(chosenItem);
		if (quantity <= 0)
		{
			return null;
		}
		return new OrderTask(chosenItem.itemId, quantity);
	}

	protected virtual ProtoOrderItemSource ChooseItem(OrderItemSourcePool sourcePool)
	{
		return sourcePool.GetRandomWeightedItem();
	}

	/// <summary>
	/// One when the builder has no quantity weights.
	/// </summary>
	protected virtual int ChooseQuantity(ProtoOrderItemSource chosenItem)
	{
		int[] weights = _builderData.quantityWeights;
		if (weights == null || weights.Length == 0)
		{
			return 1;
		}
		return OrderboardHelpers.GetRandomWeightedIndexFromArray(weights, -1) + 1;
	}

	/// <summary>
	/// Crafts, mill goods (animals, crops, trees) and points of interest can each be turned off.
	/// </summary>
	protected virtual bool IsItemEligibleForChoosing(ProtoOrderItemSource source)
	{
		switch (source.type)
		{
		case OrderItemSourceType.craft:
			return _allowsCrafts;
		case OrderItemSourceType.animal:
		case OrderItemSourceType.crop:
		case OrderItemSourceType.tree:
			return _allowsMills;
		case OrderItemSourceType.poi:
		case OrderItemSourceType.poiCraft:
			return _allowsPoi;
		}
		return true;
	}
}
