/// <summary>
/// The type of inventory transaction.
/// </summary>
public enum InventoryTransactionType
{
	/// <summary>
	/// ADD is 0 and the default, so an unset type reads as ADD.
	/// </summary>
	ADD = 0,
	DEDUCT
}
