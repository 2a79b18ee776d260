using UnityEngine;

public class TimeLimitedOrderBuilder : DefaultOrderBuilder
{
	private int _craftTimeLeft;

	public TimeLimitedOrderBuilder(ProtoOrderSchema schema)
		: base(schema)
	{
	}

	protected override void ResetBuilder()
	{
		base.ResetBuilder();
		_craftTimeLeft = _schema.maxCraftTimeSeconds;
	}

	protected override AbstractOrderTaskBuilder GetTaskBuilderForIndex(int index)
	{
		// Indexes past the end reuse the last schema builder, so the skip loop in the base class
		// never gets a null here.
		index = Mathf.Min(index, _schema.taskBuilders.Length - 1);
		ProtoOrderTaskBuilder protoOrderTaskBuilder = _schema.taskBuilders[index];
		// Writes the override into the shared schema entry, capping each task by the crafting time
		// still left; a spent budget counts as one second, because zero or less reads as unset.
		protoOrderTaskBuilder.maxCraftingTimeSecondsOverride = Mathf.Min(protoOrderTaskBuilder.maxCraftingTimeSeconds, Mathf.Max(1, _craftTimeLeft));
		return AbstractOrderTaskBuilder.InitializeTaskBuilderFromData(protoOrderTaskBuilder);
	}

	protected override void AddChosenItemToState(ProtoOrderItemSource itemSource, int quantity, bool shouldAffectTypeCounts)
	{
		ProtoInventoryItem dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemSource.itemId);
		if (dataByTypeAndId != null)
		{
			// Quantity times creation time, for example 3 × 60 takes 180 seconds from the
			// remaining budget.
			_craftTimeLeft -= quantity * dataByTypeAndId.creationTimeSeconds;
		}
		base.AddChosenItemToState(itemSource, quantity, shouldAffectTypeCounts);
	}
}
