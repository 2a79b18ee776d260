using System;
using Xunit;

/// <summary>
/// The rules order generation rests on: the task builders' quantities, caps and ranges.
/// </summary>
public class OrderGenerationTests
{
	static ProtoExpression Constant(string value)
	{
		return new ProtoExpression { rpnStream = new[] { value } };
	}

	static OrderItemSourcePool Pool(params ProtoOrderItemSource[] sources)
	{
		OrderItemSourcePool pool = new OrderItemSourcePool();
		pool.AddAllItemSources(sources);
		return pool;
	}

	static ProtoOrderItemSource Source(string itemId, OrderItemSourceType type)
	{
		return new ProtoOrderItemSource { itemId = itemId, type = type, chooseWeight = Constant("1") };
	}

	/// <summary>
	/// Order generation: a task's quantity is rolled by the builder's weights (index i asks for
	/// i + 1), and a cap lowers it.
	/// </summary>
	[Fact]
	public void ATaskAsksForTheWeightedQuantityAndTheCapLowersIt()
	{
		ProtoOrderTaskBuilder data = new ProtoOrderTaskBuilder { quantityWeights = new[] { 0, 0, 1 } };
		OrderTask task = AbstractOrderTaskBuilder.InitializeTaskBuilderFromData(data).BuildTask(Pool(Source("wheat", OrderItemSourceType.crop)));
		Assert.Equal("wheat", task.ItemId);
		Assert.Equal(3, task.Quantity);

		data.capValueExpression = Constant("2");
		OrderTask capped = AbstractOrderTaskBuilder.InitializeTaskBuilderFromData(data).BuildTask(Pool(Source("wheat", OrderItemSourceType.crop)));
		Assert.Equal(2, capped.Quantity);
	}

	/// <summary>
	/// Order generation by system ranges: a source type whose range is empty is not chosen, so a
	/// pool of only such sources gives no task.
	/// </summary>
	[Fact]
	public void ASourceTypeWithAnEmptyRangeIsNotChosen()
	{
		ProtoOrderTaskBuilder data = new ProtoOrderTaskBuilder
		{
			craftTaskQuantityRange = new Range<int>(4, 4),
			millTaskQuantityRange = new Range<int>(0, 0),
			poiTaskQuantityRange = new Range<int>(0, 0),
		};

		Assert.Null(AbstractOrderTaskBuilder.InitializeTaskBuilderFromData(data).BuildTask(Pool(Source("wheat", OrderItemSourceType.crop))));
		OrderTask task = AbstractOrderTaskBuilder.InitializeTaskBuilderFromData(data).BuildTask(Pool(Source("wheat", OrderItemSourceType.crop), Source("bread", OrderItemSourceType.craft)));
		Assert.Equal("bread", task.ItemId);
		Assert.Equal(4, task.Quantity);
	}
}
