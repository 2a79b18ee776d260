/*
 * Binds one timed orderboard, found by the id given as the first Initialize argument, to UI
 * properties. Orders are kept either as a plain Order list read at Initialize or, when
 * _useRealOrderModels is set, as OrderModel wrappers that orderboard and resource events keep
 * current. CurrentOrderModels exposes whichever list is in use, and subclasses extend the flow by
 * overriding ProcessOrders and ProcessOrderAtIndex.
 */
using System.Collections.Generic;
using System;

public class WholesalerBaseViewModel : ViewModelBase 
{
	public SVDialog _optionalDialog;
	/// <summary>
	/// When true, board, order and resource events are subscribed and the model list is rebuilt or
	/// patched by them; when false, orders are read once.
	/// </summary>
	public bool _useRealOrderModels;


	private const int REQUIRED_ARGUMENT_COUNT = 1;

	protected TimedOrderboard _orderboard;
	private string _orderboardId;

	public string OrderboardId
	{
		get { return _orderboardId; }
	}

	public object[] CurrentOrderModels
	{
		get
		{
			// In model mode a null list, left when the board has no orders, yields an empty array.
			return _useRealOrderModels ? (_currentOrdersAsModels != null ? _currentOrdersAsModels.ToArray() : new object[0]) : (object[])_currentOrders.ToArray();
		}
	}

	private const string CURRENT_ORDERS_PROPERTY = "CurrentOrderModels";
	protected List<Order> _currentOrders;
	protected List<OrderModel> _currentOrdersAsModels;

	public bool IsActive
	{
		get { return SVGameManager.VisitMode || _orderboard.CanFillOrders(); }
	}
	protected const string IS_ACTIVE_PROPERTY = "IsActive";

	public bool IsAvailable
	{
		// Available while the current Unix time is strictly before the board's expiration
		// timestamp.
		get { return SVTime.CurrentUnix() < _orderboard.ExpirationTimestamp; }
	}
	protected const string IS_AVAILABLE_PROPERTY = "IsAvailable";

	public WholesalerBaseViewModel() 
	{

	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// On a missing or non-string first argument, or when no TimedOrderboard has that id,
		// Initialize returns before base.Initialize and before any event is subscribed.
		if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is string) || models[0] == null)
		{
			return;
		}

		_orderboardId = models[0] as string;

		_orderboard = OrderboardManager.Instance.GetOrderboard(_orderboardId) as TimedOrderboard;
		if (_orderboard == null)
		{
			return;
		}

		if (models.Length > REQUIRED_ARGUMENT_COUNT)
		{
			// set extra params if a child class needs them.
		}
		
		ProcessOrders();
		
		base.Initialize(parent, models);

		NotifyPropertyChanged(CURRENT_ORDERS_PROPERTY);
		
		SVGameManager.VisitModeChanged += SVGameManager_VisitModeChanged;

		if (_useRealOrderModels)
		{
			AbstractOrderboard.AllOrdersUpdated += OnOrdersUpdated;
			AbstractOrderboard.OrderUpdated += OnOrderUpdated;

			TormeVexNotifications.ResourceChanged += OnResourceChanged;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Removal runs in both modes; removing a handler that was never added does nothing.
		AbstractOrderboard.AllOrdersUpdated -= OnOrdersUpdated;
		AbstractOrderboard.OrderUpdated -= OnOrderUpdated;

		TormeVexNotifications.ResourceChanged -= OnResourceChanged;

		SVGameManager.VisitModeChanged -= SVGameManager_VisitModeChanged;
	}

	private void SVGameManager_VisitModeChanged(bool visitMode)
	{
		NotifyPropertyChanged(IS_ACTIVE_PROPERTY);
	}

	protected virtual void OnOrdersUpdated(string orderboardId)
	{
		if (orderboardId == OrderboardId)
		{
			ProcessOrderModels();
			NotifyPropertyChanged(CURRENT_ORDERS_PROPERTY);
		}
	}

	/// <summary>
	/// Negative indices and other boards are ignored; an index inside the model list patches that
	/// one model in place, while an index past its end, or no list at all, triggers a full rebuild.
	/// </summary>
	protected virtual void OnOrderUpdated(string orderboardId, Order order, int index)
	{
		if (orderboardId == OrderboardId && index >= 0)
		{
			if (_currentOrdersAsModels != null && index < _currentOrdersAsModels.Count)
			{
				OrderModel model = _currentOrdersAsModels[index];
				if (model != null)
				{
					ProcessOrderAtIndex(model, order, index);
				}
			}
			else
			{
				// If we got a new order but our models aren't big enough, just refresh the whole list.
				OnOrdersUpdated(orderboardId);
			}
		}
	}


	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// Only the currency inventory, or a null inventory name, matters; each model listing the
		// changed item in PresentItems gets its completability rechecked.
		if (inventoryName != null && inventoryName != "currency")
		{
			return;
		}

		if (_currentOrdersAsModels == null)
		{
			return;
		}

		for (int i = 0; i < _currentOrdersAsModels.Count; i++)
		{
			OrderModel model = _currentOrdersAsModels[i];
			if (model.PresentItems != null && model.PresentItems.Contains(itemName))
			{
				model.HasEnoughItems = OrderboardViewModel.IsOrderCompletable(model.CurrentOrder);
			}
		}
	}

	protected virtual void ProcessOrders()
	{
		if (_orderboard == null)
		{
			_currentOrders = null;
			return;
		}

		if (_useRealOrderModels)
		{
			ProcessOrderModels();
		}
		else
		{
			_currentOrders = _orderboard.GetCurrentOrders();
		}
	}

	protected void ProcessOrderModels()
	{
		// Cleared first, so a null or empty order list leaves it null, which CurrentOrderModels
		// turns into an empty array.
		_currentOrdersAsModels = null;

		List<Order> orders = OrderboardManager.Instance.GetOrders(OrderboardId);
		if (orders == null || orders.Count <= 0)
		{
			return;
		}

		int numOrders = orders.Count;
		_currentOrdersAsModels = new List<OrderModel>(numOrders);

		for (int i = 0; i < numOrders; i++)
		{
			// The model keeps its position, matching the index OnOrderUpdated later receives.
			OrderModel model = new OrderModel(OrderboardId, i);
			ProcessOrderAtIndex(model, orders[i], i);
			_currentOrdersAsModels.Add(model);
		}
	}

	protected virtual void ProcessOrderAtIndex(OrderModel model, Order orderToProcess, int index)
	{
		if (orderToProcess != null)
		{
			model.HasEnoughItems = OrderboardViewModel.IsOrderCompletable(orderToProcess);
			model.CurrentOrder = orderToProcess;
		}
	}

	public bool CloseDialog()
	{
		if (_optionalDialog != null)
		{
			_optionalDialog.CloseDialog();
			return true;
		}

		return false;
	}

	public int GetBuythroughCost(int orderIndex)
	{
		if (_orderboard == null)
		{
			return 0;
		}

		return _orderboard.GetOrderBuythroughCost(orderIndex);
	}
}
