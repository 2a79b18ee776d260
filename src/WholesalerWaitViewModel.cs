using System.Collections.Generic;

public class WholesalerWaitViewModel : WholesalerBaseViewModel
{	
	public int MaxNumTasksToShow;

	protected List<OrderTask> _currentTasks;

	public OrderTask[] TasksNeeded
	{
		// Takes MaxNumTasksToShow tasks ending one before the last. For example, with 6 tasks and
		// 3 to show it takes 2, 3 and 4. With fewer tasks it takes all but the last.
		get
		{
			int count = System.Math.Min(MaxNumTasksToShow, System.Math.Max(0, _currentTasks.Count - 1));
			return _currentTasks.GetRange(System.Math.Max(0, _currentTasks.Count - count - 1), count).ToArray();
		}
	}

	[Observe(ObserveFrequency.Frame)]
	public float TimeUntilActive
	{
		get
		{
			if (_orderboard == null)
			{
				return 0f;
			}

			long timestamp = _orderboard.AvailableTimestamp;
			return SVTime.SecondsUntil(timestamp);
		}
	}

	public int ForceReturnCost
	{
		// The skip cost is worked out from the remaining seconds, truncated to whole seconds.
		get { return OrderboardManager.Instance.GetSkipRefreshCost((int)TimeUntilActive); }
	}

	public WholesalerWaitViewModel() : base()
	{
		
	}
	
	public void Start()
	{
		// Collecting rewards and the end of the cooldown both lead to the same close-or-refresh
		// step.
		TimedOrderboard.OrderDismissedOrCollected += HandleCooldownEnded;
		AbstractOrderboard.CooldownEnded += HandleCooldownEnded;

		if (StatManager.Instance != null)
		{
			StatManager.Instance.TrackCount("game_actions", "helicopter_orders", "view_dialog", "cooldown", WellezoConvert.ToStringInvariant(TimeUntilActive), string.Empty, 1);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		TimedOrderboard.OrderDismissedOrCollected -= HandleCooldownEnded;
		AbstractOrderboard.CooldownEnded -= HandleCooldownEnded;
	}

	private void HandleCooldownEnded(string orderboardId)
	{
		if (orderboardId == OrderboardId)
		{
			// Refresh in place only when there is no dialog to close.
			if (!CloseDialog())
			{
				ProcessOrders();
			}
		}
	}

	protected override void ProcessOrders()
	{
		// Tasks are rebuilt before orders in both modes.
		ProcessTasks();

		if (_useRealOrderModels)
		{
			ProcessOrderModels();
		}
		else
		{
			_currentOrders = new List<Order>();

			// This gets all the 'current orders', which should exactly match what the order's trade-ins were.
			List<Order> orders = OrderboardManager.Instance.GetOrders(OrderboardId);
			if (orders != null)
			{
				string lastTaskItemId = null;
				for (int i = 0; i < orders.Count; i++)
				{
					Order curOrder = orders[i];
					if (curOrder.Tasks != null && curOrder.Tasks.Count > 0)
					{
						string curTaskItemId = curOrder.Tasks[0].ItemId;
						// Only consecutive orders whose first task uses the same item are
						// collapsed; the same item further down appears again.
						if (curTaskItemId != lastTaskItemId)
						{
							_currentOrders.Add(curOrder);
							lastTaskItemId = curTaskItemId;
						}
					}
				}
			}
		}
	}
	
	private void ProcessTasks()
	{
		_currentTasks = new List<OrderTask>();

		// This gets all available tasks, not just per order.
		List<Order> orders = OrderboardManager.Instance.GetOrders(OrderboardId);
		HashSet<string> utilizedItemIds = new HashSet<string>();

		// A null result from GetOrders yields no tasks; keeps only the first task for each item id.
		foreach (Order order in orders ?? new List<Order>())
		{
			foreach (OrderTask task in order.Tasks)
			{
				if (utilizedItemIds.Add(task.ItemId))
				{
					_currentTasks.Add(task);
				}
			}
		}

		NotifyPropertyChanged("TasksNeeded");
	}

	public void SkipWaitTime()
	{
		if (StatManager.Instance != null)
		{
			StatManager.Instance.TrackCount("game_actions", "helicopter_orders", "force_return", WellezoConvert.ToStringInvariant(TimeUntilActive), WellezoConvert.ToStringInvariant(ForceReturnCost), string.Empty, 1);
		}

		// 0 because wait time shouldn't be buying through multiple.
		OrderboardManager.Instance.ForceRefreshSkippedOrder(OrderboardId, 0, (int)TimeUntilActive, () => CloseDialog());
	}
}
