/*
 * Binds one OrderTask to a task cell. Initialize reads the player's count of the task's item from
 * the currency inventory and the item's database record once, then notifies all properties. Later
 * inventory changes are not picked up until Initialize runs again. Item fields come from that
 * record and fall back to empty strings. For an empty task the lookups are skipped, so on first
 * use InventoryAmount is 0 and every item string is empty.
 */
using UnityEngine;

/// <summary>
/// Light implementation of ViewModelBase. Directly references the order task
/// model in lieu of a ViewModelBase Model child object.
/// </summary>
public class OrderTaskCellViewModel : ViewModelBase
{
    protected const int REQUIRED_ARGUMENT_COUNT = 1;
    protected OrderTask _task;
    /// <summary>
    /// Database record for the task's item; null for empty tasks, and the item getters turn null
    /// into empty strings.
    /// </summary>
    protected ProtoInventoryItem _inventoryItem;

    protected int _inventoryAmount;
    protected const string INVENTORY_AMT_PROPERTY = "InventoryAmount";
    protected const string TASK_AMT_PROPERTY = "TaskAmount";
    protected const string HAS_ENOUGH_PROPERTY = "HasEnoughItems";

    private const string EMPTY_TASK_PROPERTY = "IsEmptyTask";

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // Missing or non-OrderTask arguments return without touching existing state.
        if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is OrderTask) || models[0] == null)
        {
            return;
        }

        _task = models[0] as OrderTask;
        if (!_task.IsEmptyTask)
        {
            SVInventory inventory = InventoryHelper.Currency;
            _inventoryAmount = inventory.GetCount(_task.ItemId);
            _inventoryItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_task.ItemId);
        }
        base.Initialize(parent, models);

        // Refresh Values
        NotifyAllPropertiesChanged();
    }

    public int InventoryAmount
    {
        get
        {
            return _inventoryAmount;
        }
    }

    public int TaskAmount
    {
        get
        {
            return _task.Quantity;
        }
    }

    public string SpriteName
    {
        get
        {
            return _inventoryItem != null ? _inventoryItem.Icon : string.Empty;
        }
    }
    
    public string ItemId
    {
        get
        {
            return _inventoryItem != null ? _inventoryItem.id : string.Empty;
        }
    }
    
    public string Optional3DVisualPath
    {
        get
        {
            return _inventoryItem != null ? _inventoryItem.visual3D : string.Empty;
        }
    }
    
    public string IconPrefabPath
    {
        get
        {
            return _inventoryItem != null ? _inventoryItem.iconPrefab : string.Empty;
        }
    }

    public string ItemNameToken
    {
        get
        {
            return _inventoryItem != null ? _inventoryItem.GetItemName() : string.Empty;
        }
    }

    public string ItemHintToken
    {
        get
        {
            return _inventoryItem != null ? _inventoryItem.GetHintText(null) : string.Empty;
        }
    }

    /// <summary>
    /// Compares the stored count with the required quantity; 3 held against 5 required gives false,
    /// and 5 against 5 gives true.
    /// </summary>
    public bool HasEnoughItems
    {
        get
        {
            return InventoryAmount >= TaskAmount;
        }
    }

    public bool IsEmptyTask
    {
        get
        {
            return _task.IsEmptyTask;
        }
    }
}
