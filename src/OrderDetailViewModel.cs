/*
 * Backs the detail window for one selected order slot. Initialize stores the slot's OrderModel and
 * board id, subscribes to the model's replace and item-count events and to the static OrderFilled
 * event, then pushes every display property. Getters pad the task list to the view's fixed cell
 * count, expose rewards, status and timers, and price buythrough from the currency inventory.
 * Delivery actions go through OrderboardManager and end in OnDelivered, which flags JustCompleted
 * and closes the parent dialog. When an order on this slot is filled, its reward doobers play
 * without granting, either at once or when FakeDoober is later called.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ViewModel for individual orders. Represents either a true order or the 
/// 'empty' order.
/// </summary>
public class OrderDetailViewModel : ViewModelBase
{
    protected const int REQUIRED_ARGUMENT_COUNT = 1;
    /// <summary>
    /// Seconds by which each prize-box reward's doober is delayed in FakeDoober; other rewards
    /// start with no delay.
    /// </summary>
    public float _prizeBoxDelay = 1f;

    public SVDialog _parentDialog;
    public SVDialog OORPrefab;
    public int _numTaskCells;
    /// <summary>
    /// Enables reward doobers when this slot's order is filled.
    /// </summary>
    public bool _shouldDooberRewards;
    /// <summary>
    /// When set, a filled order is held in _dooberingOrder until FakeDoober is called, instead of
    /// dooberring at once.
    /// </summary>
    public bool _waitForDoober;
    public Transform _dooberSpawnTarget;

    protected OrderModel _selectedModel;
    protected string _orderboardId;

    /// <summary>
    /// Order whose rewards still await their doober; cleared once FakeDoober plays them.
    /// </summary>
    private Order _dooberingOrder;

    private const string TASKS_PROPERTY = "Tasks";
    private const string REWARDS_PROPERTY = "Rewards";
    private const string COMPLETE_PROPERTY = "IsComplete";
    private bool _justCompleted;

    private const string RECENT_COMPLETE_PROPERTY = "JustCompleted";
    private const string CAN_COMPLETE_PROPERTY = "CanComplete";
    private const string SKIPPED_PROPERTY = "IsSkipped";
    private const string RUSHED_PROPERTY = "IsRushed";
    private const string BUYTHROUGH_PROPERTY = "BuythroughCost";

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // Invalid arguments return before any subscription, leaving the view model unbound.
        if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is OrderModel) || models[0] == null)
        {
            return;
        }

        _selectedModel = models[0] as OrderModel;
        // The board id is cached so the OrderFilled filter and the manager calls do not need to
        // re-read the model.
        _orderboardId = _selectedModel.OrderboardId;
        RegisterCallbacks();

        base.Initialize(parent, models);
        RefreshOrderProperties();
    }

    public virtual void OnDestroy()
    {
        // Must run before _selectedModel is cleared, since unsubscribing the model events needs
        // the model.
        DeregisterCallbacks();
        _selectedModel = null;
        // Plays any doober still held for a deferred order, so a window closed before FakeDoober
        // was called still shows its rewards.
        FakeDoober();
        base.OnDestroy();
    }

    protected virtual void RegisterCallbacks()
    {
        if (_selectedModel != null)
        {
            _selectedModel.OrderReplacedHandler += HandleOrderUpdated;
            _selectedModel.ItemCountChangedHandler += HandleCompletabilityChanged;
        }
        AbstractOrderboard.OrderFilled += Orderboard_OrderFilled;
    }

    protected virtual void DeregisterCallbacks()
    {
        if (_selectedModel != null)
        {
            _selectedModel.OrderReplacedHandler -= HandleOrderUpdated;
            _selectedModel.ItemCountChangedHandler -= HandleCompletabilityChanged;
        }
        AbstractOrderboard.OrderFilled -= Orderboard_OrderFilled;
    }

    protected virtual void RefreshOrderProperties()
    {
        NotifyPropertyChanged(TASKS_PROPERTY);
        NotifyPropertyChanged(REWARDS_PROPERTY);
        NotifyPropertyChanged(SKIPPED_PROPERTY);
        NotifyPropertyChanged(RUSHED_PROPERTY);
        NotifyPropertyChanged(COMPLETE_PROPERTY);
        NotifyPropertyChanged(CAN_COMPLETE_PROPERTY);
        NotifyPropertyChanged(BUYTHROUGH_PROPERTY);
    }

    private void HandleOrderUpdated()
    {
        RefreshOrderProperties();
    }

    private void HandleCompletabilityChanged()
    {
        NotifyPropertyChanged(TASKS_PROPERTY);
        NotifyPropertyChanged(CAN_COMPLETE_PROPERTY);
        NotifyPropertyChanged(BUYTHROUGH_PROPERTY);
    }

    private void Orderboard_OrderFilled(string orderboardId, Order order, int index)
    {
        // Properties refresh for a fill on any board or slot; only the reward doober is limited to
        // this slot.
        RefreshOrderProperties();
        if (_shouldDooberRewards && _selectedModel != null && _orderboardId == orderboardId && order != null && index == _selectedModel.Index)
        {
            _dooberingOrder = order;
            if (!_waitForDoober)
            {
                FakeDoober();
            }
        }
    }

    public void FakeDoober()
    {
        if (_dooberingOrder != null)
        {
            // Each reward of the held order gets a doober tagged with its list index, spawned at
            // _dooberSpawnTarget when set and otherwise at this object's position.
            for (int i = 0; i < _dooberingOrder.Rewards.Count; i++)
            {
                ItemReward item = _dooberingOrder.Rewards[i];
                float delay = 0f;

                if (item.IsPrizeBox)
                {
                    delay = _prizeBoxDelay;
                }

                item.DooberWithoutGrant(_dooberSpawnTarget != null ? _dooberSpawnTarget.position : transform.position, i, true, delay);
            }
            // Cleared so a second call, such as the one in OnDestroy, plays nothing more.
            _dooberingOrder = null;
        }
    }

    private void TryDeliveringOrder()
    {
        if (_selectedModel != null)
        {
            // Passes OORPrefab and OnDelivered to the manager; OnDelivered runs only if the
            // manager calls it back.
            OrderboardManager.Instance.TryBuythroughOrder(_orderboardId, _selectedModel.Index, OnDelivered, OORPrefab);
        }
    }

    private void OnDelivered()
    {
        _justCompleted = true;
        NotifyPropertyChanged(RECENT_COMPLETE_PROPERTY);

        if (_parentDialog != null)
        {
            _parentDialog.CloseDialog(false, true);
        }
    }

    /// <summary>
    /// Real tasks come first, then EMPTY_TASK entries until _numTaskCells is reached; 2 tasks and 4
    /// cells give 2 tasks plus 2 empties. Lists longer than _numTaskCells are returned whole, not
    /// trimmed.
    /// </summary>
    public OrderTask[] Tasks
    {
        get
        {
            List<OrderTask> tasks = null;
            if (_selectedModel != null && _selectedModel.CurrentOrder != null)
            {
                tasks = new List<OrderTask>(_selectedModel.CurrentOrder.Tasks);
            }
            else
            {
                // Empty orders have no tasks.
                tasks = new List<OrderTask>(_numTaskCells);
            }

            int lengthSoFar = tasks.Count;
            if (lengthSoFar < _numTaskCells)
            {
                for (int i = lengthSoFar; i < _numTaskCells; ++i)
                {
                    tasks.Add(OrderTask.EMPTY_TASK);
                }
            }
            return tasks.ToArray();
        }
    }

    /// <summary>
    /// One flag per task cell, true for the first taskCount slots; 2 tasks and 4 cells give true,
    /// true, false, false. Tasks beyond the cell count are not represented.
    /// </summary>
    public bool[] HasTasksArray
    {
        get
        {
            bool[] hasTasks = new bool[_numTaskCells];
            int taskCount = 0;
            if (_selectedModel != null && _selectedModel.CurrentOrder != null)
            {
                taskCount = _selectedModel.CurrentOrder.Tasks.Count;
            }

            for (int i = 0; i < _numTaskCells; i++)
            {
                hasTasks[i] = i < taskCount;
            }
            return hasTasks;
        }
    }

    public ItemReward[] Rewards
    {
        get
        {
            if (_selectedModel != null && _selectedModel.CurrentOrder != null && _selectedModel.CurrentOrder.Rewards != null)
            {
                return _selectedModel.CurrentOrder.Rewards.ToArray();
            }
            return new ItemReward[0];
        }
    }

    /// <summary>
    /// Complete means no longer active and not merely waiting out a skip cooldown; an empty slot
    /// reports false.
    /// </summary>
    public bool IsComplete
    {
        get
        {
            bool result = false;
            if (_selectedModel != null && _selectedModel.CurrentOrder != null)
            {
                result = !_selectedModel.CurrentOrder.IsActive && !_selectedModel.CurrentOrder.IsInSkipCooldown;
            }
            return result;
        }
    }

    public bool JustCompleted
    {
        get
        {
            return _justCompleted;
        }
    }

    public bool CanComplete
    {
        get
        {
            bool result = false;
            if(_selectedModel != null)
            {
                result = _selectedModel.HasEnoughItems;
            }
            return result;
        }
    }

    public bool IsSkipped
    {
        get
        {
            bool result = false;
            if (_selectedModel != null && _selectedModel.CurrentOrder != null)
            {
                result = _selectedModel.CurrentOrder.IsInSkipCooldown;
            }
            return result;
        }
    }

    /// <summary>
    /// Unlike the cell view model, this does not exclude orders in skip cooldown.
    /// </summary>
    public bool IsRushed
    {
        get
        {
            bool result = false;
            if (_selectedModel != null && _selectedModel.CurrentOrder != null)
            {
                result = _selectedModel.CurrentOrder.IsRushed;
            }
            return result;
        }
    }

    /// <summary>
    /// Re-read every second; 0 when the order is not skipped, otherwise the seconds left until
    /// SkipRefreshEndTimestamp.
    /// </summary>
    [Observe(ObserveFrequency.Second)]
    public float SkipTimeLeft
    {
        get
        {
            if (!IsSkipped || _selectedModel == null || _selectedModel.CurrentOrder == null)
            {
                return 0;
            }
            long skipTimer = _selectedModel.CurrentOrder.SkipRefreshEndTimestamp;
            return SVTime.SecondsUntil(skipTimer);
        }
    }

    [Observe(ObserveFrequency.Second)]
    public float RushedTimeLeft
    {
        get
        {
            if (!IsRushed || _selectedModel == null || _selectedModel.CurrentOrder == null)
            {
                return 0;
            }
            long rushTimer = _selectedModel.CurrentOrder.RushedEndTimestamp;
            return SVTime.SecondsUntil(rushTimer);
        }
    }

    /// <summary>
    /// SkipTimeLeft is truncated before pricing; for example, 59.8 seconds is priced as 59.
    /// </summary>
    [Observe(ObserveFrequency.Second)]
    public int SkipHardCurrencyCost
    {
        get
        {
            return OrderboardManager.Instance.GetSkipRefreshCost((int)SkipTimeLeft);
        }
    }

    /// <summary>
    /// Priced by InventoryHelper from the order's task cost dictionary against the currency
    /// inventory, and 0 without a current order. Recomputed on every read.
    /// </summary>
    public int BuythroughCost
    {
        get
        {
            int result = 0;
            if (_selectedModel != null && _selectedModel.CurrentOrder != null)
            {
                SVInventory inventory = InventoryHelper.Currency;
                Dictionary<string, int> taskDict = _selectedModel.CurrentOrder.GetTaskCostDictionary();
                result = InventoryHelper.GetRemainingItemsCost(taskDict, inventory, 0);
            }
            return result;
        }
    }

    public bool IsInFTUE
    {
        get
        {
            return FTUEManager.IsFTUEActive();
        }
    }

    public void DeliverOrder()
    {
        if (_selectedModel != null)
        {
            TryDeliveringOrder();
        }
    }

    /// <summary>
    /// Buys through directly at the current BuythroughCost, skipping the OORPrefab path that
    /// DeliverOrder uses.
    /// </summary>
    public void BuythroughOrderWithoutOOR()
    {
        if (_selectedModel != null && _selectedModel.CurrentOrder != null)
        {
            Dictionary<string, int> taskDict = _selectedModel.CurrentOrder.GetTaskCostDictionary();
            OrderboardManager.Instance.BuythroughOrder(_orderboardId, _selectedModel.Index, taskDict, BuythroughCost, OnDelivered);
        }
    }

    public void ForceRefresh()
    {
        // SkipTimeLeft is above zero only when a current order is in skip cooldown, which also
        // means _selectedModel is set for the call.
        if (SkipTimeLeft > 0)
        {
            OrderboardManager.Instance.ForceRefreshSkippedOrder(_orderboardId, _selectedModel.Index, (int)SkipTimeLeft, null);
            NotifyPropertyChanged(SKIPPED_PROPERTY);
        }
    }

    public void TrashOrder()
    {
        OrderboardManager.Instance.SkipOrder(_orderboardId, _selectedModel.Index);
        NotifyPropertyChanged(SKIPPED_PROPERTY);
    }
}
