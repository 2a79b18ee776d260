using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A basic UI view model class to facilitate communicating with and grabbing data out of an orderboard.
/// <para>
/// Will initialize itself with a list of OrderModels that contain information that should be visible in the UI. Responsible
/// for keeping track of any users' changes to selected indices (if at all) and applying the given events accordingly.
/// Changes to the underlying CrM Orderboard instance must still be performed directly.
/// </para>
/// </summary>
public class OrderboardViewModel : ViewModelBase
{
    //************************************************************************
    // Fields/Properties
    //************************************************************************
    
    // how many given arguments we need to be initialized properly (orderboardId, currentOrderData)
    private const int REQUIRED_ARGUMENT_COUNT = 1;

    public Action<OrderModel> SelectionChangedHandler;

    // records the index of the currently selected order. -1 if nothing is selected.
    protected int _selectedOrderIndex;
    // keep track of the orderboard we're using so it can be registered/unregistered to update stuff appropriately
    protected Orderboard orderboard;
    // frequently used string id of the orderboard in play.
    protected string _orderboardId;
    // the manually controlled, default order state that can be used to easily represent the orderboard
    protected List<OrderModel> _currentOrderModels;

    // start private property names here to not clutter up the whole thing
    private const string CURRENT_ORDERS_PROPERTY = "CurrentOrderModels";

    public OrderboardViewModel() {}

    private void RaiseSelectionChanged(OrderModel orderModel)
    {
        if (SelectionChangedHandler != null)
        {
            SelectionChangedHandler(orderModel);
        }
    }

    //************************************************************************
    // Lifecycle Methods
    //************************************************************************
    
    /// Convenience variable for getting access to the orderboard object if you need it.
    public Orderboard OrderboardObject { get { return orderboard; } }
    
    public virtual void Awake()
    {
        AbstractOrderboard.AllOrdersUpdated += OnOrdersUpdated;
        AbstractOrderboard.OrderUpdated += OnOrderUpdated;
        TormeVexNotifications.ResourceChanged += OnResourceChanged;
        OrderCellViewModel.OrderSelected += OnOrderSelected;
    }

    public virtual void OnDestroy()
    {
        AbstractOrderboard.AllOrdersUpdated -= OnOrdersUpdated;
        AbstractOrderboard.OrderUpdated -= OnOrderUpdated;
        TormeVexNotifications.ResourceChanged -= OnResourceChanged;
        OrderCellViewModel.OrderSelected -= OnOrderSelected;
        base.OnDestroy();
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // update the model if we need additions
        if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is string) || models[0] == null)
            return;

        _orderboardId = models[0] as string;
        
        orderboard = OrderboardManager.Instance.GetOrderboard(_orderboardId) as Orderboard;
        if (orderboard == null)
            return;
        
        // set up our order models if we're given them, or process it ourself
        if (models.Length == 2)
        {
            OrderModel[] orderModels = models[1] as OrderModel[];
            ProcessGivenModels(orderModels);
        }
        if (_currentOrderModels == null)
        {
            ProcessOrders();
        }
        
        // Assumes at least one order exists: with an empty or null order list this index throws,
        // so a board with no orders must not reach here.
        RaiseSelectionChanged(_currentOrderModels[_selectedOrderIndex]);
        base.Initialize(parent, models);
        NotifyPropertyChanged(CURRENT_ORDERS_PROPERTY);
    }

    /// <summary>
    /// Call this when the user performs some action that changes which order is selected.
    /// Updates the selection state of every order model accordingly.
    /// </summary>
    /// <param name="index">Index of the order to select.</param>
    public void SetSelectedIndex(int index)
    {
        if (_currentOrderModels != null)
        {
            // Clamps into 0..Count-1, so with 5 orders an index of 9 selects 4 and -2 selects 0;
            // on an empty list this yields -1.
            index = Mathf.Min(_currentOrderModels.Count - 1, Mathf.Max(0, index));
            _selectedOrderIndex = index;

            // update all of the models accordingly, to prevent confusion of who was selected
            for (int i = 0; i < _currentOrderModels.Count; i++)
            {
                // Every model is rewritten so exactly one is flagged selected, even if several
                // were flagged before.
                _currentOrderModels[i].IsSelected = (_selectedOrderIndex == i);
            }
        }
    }
    
    /// <summary>
    /// Uses the given order models instead of processing the orders, and picks up which of them is selected.
    /// </summary>
    /// <param name="orders">Order models to use.</param>
    protected void ProcessGivenModels(OrderModel[] orders)
    {
        if (orders != null && orders.Length > 0)
        {
            int orderCount = orders.Length;
            _currentOrderModels = new List<OrderModel>(orders);
            for (int i = 0; i < orderCount; i++)
            {
                if (_currentOrderModels[i].IsSelected)
                {
                    // If several given models are flagged selected, the last one wins; if none is,
                    // the previous index is kept.
                    _selectedOrderIndex = i;
                }
            }
        }
    }

    protected void ProcessOrders()
    {
        // Cleared first so an empty or null order list leaves no models rather than stale ones.
        _currentOrderModels = null;
        
        List<Order> orders = OrderboardManager.Instance.GetOrders(OrderboardId);
        if (orders != null && orders.Count > 0)
        {
            int orderCount = orders.Count;
            _currentOrderModels = new List<OrderModel>(orderCount);
            
            for (int i = 0; i < orderCount; i++)
            {
                OrderModel orderModel = new OrderModel(OrderboardId, i);
                ProcessOrderAtIndex(orderModel, orders[i], i);
                _currentOrderModels.Add(orderModel);
            }
        }
        
        // make sure we have the correct index selected set up if we cant sub-classes want one
        if (_currentOrderModels != null && _selectedOrderIndex >= _currentOrderModels.Count)
        {
            _selectedOrderIndex = _currentOrderModels.Count-1;
        }
    }
    
    /// <summary>
    /// Sub-classes will override this function and process the models accordingly, for more detail into the code doing the setup.
    /// </summary>
    protected virtual void ProcessOrderAtIndex(OrderModel model, Order orderToProcess, int index)
    {
        if (orderToProcess != null)
        {
            // Selection is derived from the stored index, so the index must be set before models
            // are processed.
            model.IsSelected = (index == _selectedOrderIndex);
            model.HasEnoughItems = IsOrderCompletable(orderToProcess);
            model.CurrentOrder = orderToProcess;
        }
    }

    protected virtual void OnOrdersUpdated(string orderboardId)
    {
        if (orderboardId == OrderboardId)
        {
            ProcessOrders();
            // Indexes the list straight after rebuilding, so an update that empties the board
            // throws here.
            RaiseSelectionChanged(_currentOrderModels[_selectedOrderIndex]);
            NotifyPropertyChanged(CURRENT_ORDERS_PROPERTY);
        }
    }
    
    private void OnOrderUpdated(string orderboardId, Order order, int index)
    {
        // An index past the known models means the board grew, so everything is rebuilt instead of
        // patching one model.
        if (orderboardId == OrderboardId && index >= 0)
        {
            if (index < _currentOrderModels.Count)
            {
                OrderModel model = _currentOrderModels[index];
                if (model != null)
                {
                    ProcessOrderAtIndex(model, order, index);
                }
            }
            else
            {
                OnOrdersUpdated(orderboardId);
            }
        }
    }
    
    private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        // A null inventory name is treated as the currency inventory; any other named inventory is
        // ignored.
        if (inventoryName != null && inventoryName != "currency")
        {
            return;
        }

        if (_currentOrderModels == null)
        {
            return;
        }
        
        // update all of the orders that are affected by it
        for (int i = 0; i < _currentOrderModels.Count; i++)
        {
            OrderModel model = _currentOrderModels[i];
            // Only orders that list the changed item recompute affordability, so orders that lack
            // PresentItems never refresh here.
            if (model.PresentItems != null && model.PresentItems.Contains(itemName))
            {
                model.HasEnoughItems = IsOrderCompletable(model.CurrentOrder);
            }
        }
    }
    
    //************************************************************************
    // Public Methods
    //************************************************************************

    /// Does the check what whether or not we have enough items to fill the given order right now.
    public static bool IsOrderCompletable(Order order)
    {
        bool hasEnough = true;
        
        // check to see if we have all the items needed for this order
        SVInventory inventory = InventoryHelper.Currency;
        // Stops at the first task short of items; an order with no tasks counts as completable.
        for (int i = 0; i < order.Tasks.Count; i++)
        {
            OrderTask task = order.Tasks[i];
            int inventoryAmount = inventory.GetCount(task.ItemId);
            if (inventoryAmount < task.Quantity)
            {
                hasEnough = false;
                break;
            }
        }

        return hasEnough;
    }

    //************************************************************************
    // Properties
    //************************************************************************

    /// id of the orderboard we're using
    public string OrderboardId { get { return _orderboardId; } }

    /// Array of the current viewmodels being used to display information on the hireling board.
    public OrderModel[] CurrentOrderModels { get { return _currentOrderModels != null ? _currentOrderModels.ToArray() : new OrderModel[0]; } }

    //************************************************************************
    // Event Handlers
    //************************************************************************
    
    /// <summary>
    /// Event hook for handling when an order is selected. Can be called to keep track of users' changes to the current selection
    /// from orders in the grid. Will raise an event of its own so those individual orderss can update selection status accordingly.
    /// <para>
    /// NOTE: Will only do anything if an order at a different index than the currently selected one is selected, and will
    /// change the selected models before returning.
    /// </para>
    /// </summary>
    /// <param name="orderboardId">Orderboard id.</param>
    /// <param name="order">Order data being selected. Will not be null.</param>
    /// <param name="index">Index of the order being selected.</param>
    public virtual void OnOrderSelected(string orderboardId, Order order, int index)
    {
        // Reselecting the current index does nothing and raises no event; negative indices are not
        // rejected by this check.
        if (orderboardId == _orderboardId && index != _selectedOrderIndex && index < _currentOrderModels.Count)
        {
            // The old model is deselected before the new index is stored, so both flags stay
            // consistent with _selectedOrderIndex.
            _currentOrderModels[_selectedOrderIndex].IsSelected = false;
            _currentOrderModels[index].IsSelected = true;
            _selectedOrderIndex = index;
            RaiseSelectionChanged(_currentOrderModels[_selectedOrderIndex]);
        }
    }
}
