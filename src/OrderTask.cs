/// <summary>
/// One line of an order: a quantity of an item to deliver.
/// </summary>
public class OrderTask
{
	/// <summary>
	/// Fills the cells of an order view that has fewer tasks than cells.
	/// </summary>
	public static readonly OrderTask EMPTY_TASK = new OrderTask(string.Empty, 0);

	public string ItemId { get; private set; }

	public int Quantity { get; set; }

	public OrderTask(string itemId, int quantity)
	{
		ItemId = itemId;
		Quantity = quantity;
	}

	public bool IsEmptyTask
	{
		get { return string.IsNullOrEmpty(ItemId); }
	}
}
