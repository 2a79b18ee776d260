using UnityEngine;

public class LandExpansionDialogCell : ViewModelBase {

	private ProtoInventoryItem _item;
	// How much is required to be owned.
	private int _amount = 0;

	/// <summary>
	/// Setup for this cell with respective information from the expansion dialog.
	/// </summary>
	public void Setup(string itemId, int amount)
	{
		_amount = amount;
		// Item is looked up once here; every property after this reads _item without a null check,
		// so Setup must run before binding.
		_item = ItemManager.Instance.GetItem(itemId);
		Initialize(null, null);
		NotifyAllPropertiesChanged();
	}
	
	/// <summary>
	/// Image for this icon
	/// </summary>
	public string Icon
	{
		get { return _item.icon; }
	}
	
	/// <summary>
	/// Whether the requirement level has been met
	/// </summary>
	public bool RequirementsMet
	{
		// Compared against live inventory, so this can change without Setup being called again.
		get { return ItemCount >= AmountRequired; }
	}
	
	/// <summary>
	/// How much the player has of the item
	/// </summary>
	public int ItemCount 
	{ 
		get { return InventoryHelper.Currency.GetCount(_item.id); }	
	}

	/// <summary>
	/// How much the player needs of the item
	/// </summary>
	public int AmountRequired
	{
		get { return _amount; }
	}

	/// <summary>
	/// The cost of this item to unlock it's needs should it be purchased.
	/// </summary>
	public int UnlockPrice {
		// Only the shortfall is priced; owning more than required gives zero, not a negative
		// price. For example, needing 5, owning 2 at 3 each gives 9.
		get { return _item.hardCashPrice * Mathf.Max(0, AmountRequired - ItemCount); }
	}
	
	/// <summary>
	/// Tooltip title
	/// </summary>
	/// <returns>
	/// The title.
	/// </returns>
	public string tooltipTitle
	{
		get { return _item.GetItemName(); }
	}
	
	/// <summary>
	/// Tooltip text
	/// </summary>
	public string tooltipText
	{
		get { return _item.GetItemDescription(); }
	}	
}
