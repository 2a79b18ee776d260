/// <summary>
/// Order builder that gives every task the quantity of the earliest task whose quantity is
/// positive. That value is cached and written over each later task's quantity, and ResetBuilder
/// clears the cache for the next order.
/// </summary>
public class SharedQuantityOrderBuilder : DefaultOrderBuilder
{
	private int _cachedQuantity = -1;

	public SharedQuantityOrderBuilder(ProtoOrderSchema schema)
		: base(schema)
	{
	}

	protected override void ResetBuilder()
	{
		base.ResetBuilder();
		_cachedQuantity = -1;
	}

	protected override OrderTask BuildTask(AbstractOrderTaskBuilder taskBuilder, OrderItemSourcePool itemPool)
	{
		OrderTask orderTask = null;
		if (taskBuilder != null)
		{
			orderTask = taskBuilder.BuildTask(itemPool);
			if (orderTask != null)
			{
				if (_cachedQuantity > 0)
				{
					orderTask.Quantity = _cachedQuantity;
				}
				else
				{
					_cachedQuantity = orderTask.Quantity;
				}
			}
		}
		return orderTask;
	}
}
