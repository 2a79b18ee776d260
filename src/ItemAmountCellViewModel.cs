/*
 * Backs a UI cell that shows how many of an item a task needs next to how many the player holds.
 * Initialize takes the item name and the required amount, reads the currency count and the item
 * data once, and exposes display fields. Each of those fields falls back to an empty string when
 * the item data is not found.
 */
using UnityEngine;

public class ItemAmountCellViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 2;

	protected string _itemName;

	protected int _amount;

	protected ProtoInventoryItem _inventoryItem;

	protected int _inventoryAmount;

	protected const string INVENTORY_AMT_PROPERTY = "InventoryAmount";

	protected const string TASK_AMT_PROPERTY = "TaskAmount";

	protected const string HAS_ENOUGH_PROPERTY = "HasEnoughItems";

	private const string EMPTY_TASK_PROPERTY = "IsEmptyTask";

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// Invalid arguments return before base initialization, so the cell stays uninitialized
		// with default field values.
		if (models.Length < 2 || !(models[0] is string) || models[0] == null || !(models[1] is int))
		{
			return;
		}
		_itemName = (models[0] as string);
		_amount = (int)models[1];
		// Read once here. Nothing in this class refreshes the count when the inventory changes
		// later.
		_inventoryAmount = InventoryHelper.Currency.GetCount(_itemName);
		_inventoryItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_itemName);
		base.Initialize(parent, models);
		NotifyAllPropertiesChanged();
	}

	public int InventoryAmount
	{
		get
		{
			return _inventoryAmount;
		}
	}

	public int Amount
	{
		get
		{
			return _amount;
		}
	}

	public string SpriteName
	{
		get
		{
			if (_inventoryItem == null)
			{
				return string.Empty;
			}
			return _inventoryItem.Icon;
		}
	}

	public string Optional3DVisualPath
	{
		get
		{
			if (_inventoryItem == null)
			{
				return string.Empty;
			}
			return _inventoryItem.visual3D;
		}
	}

	public string ItemId
	{
		get
		{
			if (_inventoryItem == null)
			{
				return string.Empty;
			}
			return _inventoryItem.id;
		}
	}

	public string IconPrefabPath
	{
		get
		{
			if (_inventoryItem == null)
			{
				return string.Empty;
			}
			return _inventoryItem.iconPrefab;
		}
	}

	public string ItemNameToken
	{
		get
		{
			if (_inventoryItem == null)
			{
				return string.Empty;
			}
			return _inventoryItem.GetItemName();
		}
	}

	public string ItemHintToken
	{
		get
		{
			if (_inventoryItem == null)
			{
				return string.Empty;
			}
			return _inventoryItem.GetHintText();
		}
	}

	public bool HasEnoughItems
	{
		get
		{
			// Equal counts are enough. For example, holding 5 against an amount of 5 gives true,
			// and holding 3 against 5 gives false.
			return InventoryAmount >= Amount;
		}
	}

	public bool IsEmptyTask
	{
		get
		{
			// Only a negative amount counts as empty; an amount of zero does not.
			return _amount < 0;
		}
	}
}
