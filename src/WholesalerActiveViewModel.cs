/*
 * Backs the dialog for an active wholesale orderboard. It shows expiry time, extension, skip and
 * finish costs, bonus XP and help-request counts, and offers skip, extend and buy-through actions
 * through OrderboardManager. Start subscribes to board, cell-toggle and help-request events, and
 * OnDestroy removes the same subscriptions after the base cleanup. Event handlers only raise
 * property notifications or close the dialog, and getters read the current board each time,
 * falling back to zero or false when there is none.
 */
using UnityEngine;




public class WholesalerActiveViewModel : WholesalerBaseViewModel
{	
	private const string CAN_EXTEND_PROPERTY = "CanExtend";
	private const string HAS_EXTENDED_PROPERTY = "HasExtended";
	private const string CAN_SKIP_PROPERTY = "CanSkip";
	private const string FINISH_COST_PROPERTY = "FinishCost";
	private const string SHOW_INFO_TEXT_PROPERTY = "ShowInfoText";
	private const string NUM_REQUESTED_PROPERTY ="NumRequested";
	private const string NUM_AVAILABLE_PROPERTY ="NumAvailable";
	

	/// <summary>
	/// Starts true and is cleared by the first toggle from any cell; nothing here sets it back to
	/// true.
	/// </summary>
	private bool _shouldShowInfoText = true;

	public void Start()
	{
		AbstractOrderboard.OrderFilled += HandleOrderFilled;
		TimedOrderboard.OrdersExpired += HandleOrdersExpired;
		AbstractOrderboard.AllOrdersUpdated += HandleAllOrdersUpdated;
		// Cooldown end reuses the all-orders handler, which only re-notifies availability.
		AbstractOrderboard.CooldownEnded += HandleAllOrdersUpdated;
		SingleTaskCellViewModel.ToggleButtonsChanged += SingleTaskCellViewModel_ToggleButtonsChanged;
		SocialHelpManager.HelpRequestsChanged += SocialHelpManager_HelpRequestsChanged;
		_orderboard.MarkOrderSeen();
		// Resets the toggle index shared by all cells, so no cell opens with its buttons toggled.
		SingleTaskCellViewModel._toggleIndex = -1;
		if(StatManager.Instance != null)
		{
	        StatManager.Instance.TrackCount("game_actions", "helicopter_orders", "view_dialog", string.Empty, 
			                                TimeUntilExpiration.ToStringInvariant(), string.Empty , 1);
		}
		// Runs last, after the subscriptions above are in place, so any board event it raises
		// reaches these handlers.
		_orderboard.VerifyOrderFulfilled();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		AbstractOrderboard.OrderFilled -= HandleOrderFilled;
		TimedOrderboard.OrdersExpired -= HandleOrdersExpired;
		AbstractOrderboard.AllOrdersUpdated -= HandleAllOrdersUpdated;
		AbstractOrderboard.CooldownEnded -= HandleAllOrdersUpdated;
		SingleTaskCellViewModel.ToggleButtonsChanged -= SingleTaskCellViewModel_ToggleButtonsChanged;
		SocialHelpManager.HelpRequestsChanged -= SocialHelpManager_HelpRequestsChanged;
	}

	private void SingleTaskCellViewModel_ToggleButtonsChanged()
	{
		if(_shouldShowInfoText)
		{
			_shouldShowInfoText = false;
			NotifyPropertyChanged(SHOW_INFO_TEXT_PROPERTY);
		}
	}

	private void SocialHelpManager_HelpRequestsChanged(string playerId)
	{
		NotifyPropertyChanged(NUM_REQUESTED_PROPERTY);
	}
	
	private void HandleOrderFilled(string orderboardId, Order order, int index)
	{
		NotifyPropertyChanged(FINISH_COST_PROPERTY);
		NotifyPropertyChanged(CAN_SKIP_PROPERTY);
	}
	
	private void HandleOrdersExpired(string orderboardId)
	{
		// Availability is re-notified when any board expires, but the dialog only closes when its
		// own board has expired.
		NotifyPropertyChanged(IS_AVAILABLE_PROPERTY);
		if(orderboardId == OrderboardId)
		{
			CloseDialog();
		}
	}
	
	private void HandleAllOrdersUpdated(string orderboardId)
	{
		NotifyPropertyChanged(IS_AVAILABLE_PROPERTY);
	}
	
	[Observe(ObserveFrequency.Frame)]
	public float TimeUntilExpiration
	{
		get
		{
			if(_orderboard == null)
			{
				return 0;
			}
			long expirationTimestamp = _orderboard.ExpirationTimestamp;
			// Seconds from now until the board's expiration timestamp; 0 when there is no board.
			return SVTime.SecondsUntil(expirationTimestamp);
		}
	}
	
	public long ExtensionDuration
	{
		get{
			if(_orderboard == null)
			{
				return 0L;
			}
			return _orderboard.ExtensionDurationSeconds;
		}
	}
	
	public int ExtensionCost
	{
		get{
			if(_orderboard == null)
			{
				return 0;
			}
			return _orderboard.ExtensionPremiumCost;
		}    
	}
	
	public bool CanExtend
	{
		get{
			// Extension is offered only while the board reports a positive extension duration.
			return ExtensionDuration > 0L;
		}
	}
	
	public bool HasExtended
	{
		get{
			if(_orderboard == null)
			{
				return false;
			}
			return _orderboard.HasExtended;}
	}

	public bool CanSkip
	{
		get
		{
			if(_orderboard == null)
			{
				return false;
			}
			
			// Skipping is allowed only before any order on the board has been completed.
			return _orderboard.NumCompletedOrders <= 0;
		}
	}
	
	public int FinishCost
	{
		get
		{
			if(_orderboard == null)
			{
				return 0;
			}
			
			return _orderboard.GetOrderBuythroughCost();
		}
	}

	public int BonusXp
	{
		get
		{
			// Only a WholesaleOrderboard carries bonus XP; any other board type gives 0.
			if(_orderboard == null || !(_orderboard is WholesaleOrderboard))
			{
				return 0;
			}
			return (_orderboard as WholesaleOrderboard).GetBonusXpAmount();
		}
	}

	public bool ShowInfoText
	{
		get{return _shouldShowInfoText;}
	}

	public int NumRequested
	{
		get{return SocialHelpManager.Instance.GetTotalRequestsSent();}
	}
	public int NumAvailable
	{
		get{return SocialHelpManager.Instance.GetTotalNumberofRequestsAvailable();}
	}



	public void SkipOrder()
	{
		// Skips the order at index 0 of this board.
		OrderboardManager.Instance.SkipOrder(OrderboardId, 0);
	}
	
	public void ExtendTime()
	{
		OrderboardManager.Instance.GrantTimeExtensionForWholesale(OrderboardId, delegate()
		{
			if(StatManager.Instance != null)
			{
				string orderBoardId = OrderboardId;
				string orderItems = OrderboardManager.Instance.GetOrderItemsStatString(OrderboardId);
				// Stats for this one board id are filed under a different label with the reversed
				// item string. Every board's stat detail starts with its D tuning value and a
				// semicolon.
				if(orderBoardId == "One_Eyed_Jack_Wholesaler")
				{
					orderBoardId = "helicopter_orders";
					orderItems = OrderboardManager.Instance.GetReversedOrderItemsStatString(OrderboardId);
				}
		        StatManager.Instance.TrackCount("game_actions", orderBoardId, "timer_delay", 
				                				_orderboard.GetTuning("D") + ";" + orderItems, 
					            				TimeUntilExpiration.ToStringInvariant(), 
					            				OrderboardManager.Instance.GetOrderAmountsStatString(OrderboardId) , 1);
			
				SocialHelpManager.Instance.ExtendCurrentRequests(OrderboardId);
			}
			// Re-notified inside the grant callback, once the manager invokes it.
			NotifyPropertyChanged(CAN_EXTEND_PROPERTY);
		});
	}

	public void BuythroughFinish()
	{
		OrderboardManager.Instance.BuythroughOrdersForWholesale(OrderboardId, 
		                                                     	delegate()
		{
	        if(StatManager.Instance != null)
			{
				string orderBoardId = OrderboardId;
				string orderItems = OrderboardManager.Instance.GetOrderItemsStatString(OrderboardId);
				if(orderBoardId == "One_Eyed_Jack_Wholesaler")
				{
					orderBoardId = "helicopter_orders";
					orderItems = OrderboardManager.Instance.GetReversedOrderItemsStatString(OrderboardId);
				}
		        StatManager.Instance.TrackCount("game_actions", orderBoardId, "buy_through", 
				                				_orderboard.GetTuning("D") + ";" + orderItems, 
					            				TimeUntilExpiration.ToStringInvariant(), 
					            				OrderboardManager.Instance.GetOrderAmountsStatString(OrderboardId) , 1);
			}
			// The dialog closes from the buy-through callback, after the stat has been tracked.
			CloseDialog();
		});
	}
}
