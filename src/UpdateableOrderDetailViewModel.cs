/*
 * Shows the details of whichever order the parent OrderboardViewModel has selected. Awake takes
 * over the parent's selection callback. The first selection initializes this view model with that
 * order model; later selections swap the selected model between deregistering and re-registering
 * callbacks, then refresh. Recipient data is looked up from the parent's orderboard, and fill
 * availability and cooldown time are exposed for binding.
 */
using UnityEngine;
using Wellezo.Core.Util;




public class UpdateableOrderDetailViewModel : OrderDetailViewModel
{
	
	public OrderboardViewModel _parentOrderboard;
	public GemSpendFunctionBinder _speedUpOrderButtonBinder;
	
	private Orderboard orderboard;
	private ProtoOrderRecipient _recipient;
	
	
	private const string CAN_FILL_PROPERTY = "CanFillOrder";
	private const string RECIPIENT_NAME_PROPERTY = "RecipientNameLocKey";
	private const string RECIPIENT_ICON_PROPERTY = "RecipientIcon";
	private const string RECIPIENT_LOC_KEY_PREFIX = "Orderboard_Recipient_"; 
	
	public void Awake()
	{
		// Assigns rather than adds, so it replaces any handler already set on the parent.
		// _parentOrderboard must be assigned before Awake runs.
		_parentOrderboard.SelectionChangedHandler = HandleNewModelSelected;
	}
	
	#region model setup and cleanup
	
	public override void Initialize (ViewModelBase parent, params object[] models)
	{
		// Captured before base setup, since UpdateRecipient reads it whenever order properties
		// refresh.
		orderboard = _parentOrderboard.OrderboardObject;
		
		base.Initialize(parent, models);
	}
	
	public override void OnDestroy()
	{
		DeregisterCallbacks();
		if(_parentOrderboard != null)
		{
			// Clears the parent's callback so later selections no longer reach this object.
			_parentOrderboard.SelectionChangedHandler = null;
		}
		_selectedModel = null;
	}
	
	protected override void RegisterCallbacks()
	{
		// base.RegisterCallbacks() registers a whole bunch of callbacks we don't need to worry about.
		base.RegisterCallbacks();
	}
	
	protected override void DeregisterCallbacks()
	{
		base.DeregisterCallbacks();
	}
	
	#endregion
	
	#region order data helpers
	
	protected override void RefreshOrderProperties()
	{
		// The recipient is resolved first, then the base refresh runs, and the speed-up binder is
		// reset after both.
		UpdateRecipient();
		base.RefreshOrderProperties(); //this pulls the viewModel for the Active or Available State
		if(_speedUpOrderButtonBinder != null)
		{
			_speedUpOrderButtonBinder.Reset();
		}
	}
	
	#endregion
	
	#region event callbacks

	private void HandleNewModelSelected(OrderModel orderModel)
	{
		if(orderModel != null)
		{
			if(!IsInitialized)
			{
				Initialize(_parentOrderboard, orderModel);
			}
			else
			{
				// Callbacks are dropped before the model changes and registered again afterwards,
				// so they follow the newly selected order.
				DeregisterCallbacks();
				_selectedModel = orderModel;
				RegisterCallbacks();
				RefreshOrderProperties();
			}
		}
	}
	
	#endregion
	
	private void UpdateRecipient()
	{
		if(_selectedModel != null && _selectedModel.CurrentOrder != null)
		{
			string id = _selectedModel.CurrentOrder.OrderRecipientId;
			_recipient = orderboard.GetRecipientData(id);
			NotifyPropertyChanged(RECIPIENT_ICON_PROPERTY);
			NotifyPropertyChanged(RECIPIENT_NAME_PROPERTY);
		}
	}

	[Observe(ObserveFrequency.Second)]
	public bool CanFillOrder
	{
		get { 
			bool canFill = false;
			if(_selectedModel != null && orderboard != null && orderboard.CanFillOrders())
			{
				canFill = true;	
			}
			return canFill;
		}
	}
	
	public string RecipientNameLocKey
	{
		get{ 
			// e.g. recipient id X gives Orderboard_Recipient_X. Empty while no recipient has been
			// resolved.
			return _recipient != null ? RECIPIENT_LOC_KEY_PREFIX + _recipient.orderRecipientId : string.Empty; 
		}
	}
	
	public string RecipientIcon
	{
		get{ 
			return _recipient != null ? _recipient.icon : string.Empty;			
		}
	}


	[Observe(ObserveFrequency.Second)]
	public float DeliveryTimeLeft
	{
		get
		{
			// Zero while filling is allowed or nothing is selected; otherwise the seconds left
			// until the board's fill cooldown ends.
			if(CanFillOrder || _selectedModel == null)
			{
				return 0;
			}
			long expirationTimestamp = orderboard.FillCooldownEndTimeSeconds;
			return SVTime.SecondsUntil(expirationTimestamp);
		}
	}

	public string OrderSchemaId
	{
		get{
			if(_selectedModel != null && _selectedModel.CurrentOrder != null)
			{
				return _selectedModel.CurrentOrder.SchemaId;
			}
			return string.Empty;
		}
	}
	
	public string OrderTaskString
	{
		get{
			if(_selectedModel != null && _selectedModel.CurrentOrder != null)
			{
				return _selectedModel.CurrentOrder.GetTaskItemString();
			}
			return string.Empty;
		}
	}

}
