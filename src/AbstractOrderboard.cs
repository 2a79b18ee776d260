using System.Collections.Generic;

/// <summary>
/// An orderboard built from its proto data: a row of order slots filled from the board's order
/// schemas (scripted orders first), the rewards of filled orders waiting to be collected, and a
/// log of the orders filled. The kinds of boards add their timing rules.
/// </summary>
public abstract class AbstractOrderboard
{
	private const string ORDERS_KEY = "orders";
	private const string PENDING_REWARDS_KEY = "pendingRewards";
	private const string HISTORY_KEY = "history";
	private const string HISTORY_TIME_KEY = "time";
	private const string HISTORY_ORDER_KEY = "order";
	private const string SCRIPTED_INDEX_KEY = "scriptedIndex";
	private const string WAS_UNLOCKED_KEY = "wasUnlocked";

	public static event OrderboardEvent AllOrdersUpdated;

	public static event OrderboardOrderEvent OrderUpdated;

	public static event OrderboardOrderEvent OrderFilled;

	public static event OrderboardOrderEvent OrderSkipped;

	public static event OrderboardEvent CooldownEnded;

	public static event OrderboardEvent Unlocked;

	protected ProtoOrderboard _data;

	protected List<Order> _currentOrders = new List<Order>();

	protected List<ItemReward> _pendingRewards = new List<ItemReward>();

	/// <summary>
	/// The orders filled, with the time they were filled, oldest first.
	/// </summary>
	protected List<KeyValuePair<long, Order>> _orderHistory = new List<KeyValuePair<long, Order>>();

	/// <summary>
	/// The next scripted order of the board's sequence to hand out.
	/// </summary>
	protected int _scriptedOrderIndex;

	protected bool _isInitialized;

	protected bool _wasUnlocked;

	protected AbstractOrderboard(ProtoOrderboard data)
	{
		_data = data;
	}

	public string Id
	{
		get { return _data.id; }
	}

	public ProtoOrderboard Data
	{
		get { return _data; }
	}

	public bool IsUnlocked
	{
		get { return _data.isUnlockedExpression.EvaluateOrDefault(true); }
	}

	/// <summary>
	/// Wholesale boards sell their orders as a set, timed boards open and close, the rest are
	/// plain orderboards.
	/// </summary>
	public static AbstractOrderboard CreateOrderboardFromData(ProtoOrderboard data)
	{
		if (data == null)
		{
			return null;
		}
		if (data.sellOrdersWholesale)
		{
			return new WholesaleOrderboard(data);
		}
		if (data.isTimed)
		{
			return new TimedOrderboard(data);
		}
		return new Orderboard(data);
	}

	/// <summary>
	/// Called once the loot tables and the entities are loaded; fills the empty slots of an
	/// unlocked board.
	/// </summary>
	public virtual void Initialize()
	{
		_isInitialized = true;
		_wasUnlocked = IsUnlocked;
		if (_wasUnlocked)
		{
			FillEmptySlots();
		}
	}

	/// <summary>
	/// Runs every frame: notices the board unlocking and gives skipped slots whose wait ended a new
	/// order.
	/// </summary>
	public virtual void UpdateOrderboard()
	{
		if (!_isInitialized)
		{
			return;
		}
		if (!_wasUnlocked && IsUnlocked)
		{
			_wasUnlocked = true;
			FillEmptySlots();
			RaiseUnlocked(Id);
		}
		for (int i = 0; i < _currentOrders.Count; i++)
		{
			Order order = _currentOrders[i];
			if (!order.IsActive && order.SkipRefreshEndTimestamp > 0 && !order.IsInSkipCooldown)
			{
				RefreshOrderAt(i);
			}
		}
	}

	/// <summary>
	/// After a restore: orders asking for items the game data no longer has are replaced, and the
	/// board grows or shrinks to its number of slots.
	/// </summary>
	public virtual void ValidateOrders()
	{
		bool changed = false;
		for (int i = _currentOrders.Count - 1; i >= 0; i--)
		{
			if (!AreOrderItemsKnown(_currentOrders[i]))
			{
				_currentOrders.RemoveAt(i);
				changed = true;
			}
		}
		int numSlots = NumOrderSlots;
		if (_currentOrders.Count > numSlots)
		{
			_currentOrders.RemoveRange(numSlots, _currentOrders.Count - numSlots);
			changed = true;
		}
		if (IsUnlocked && _currentOrders.Count < numSlots)
		{
			FillEmptySlots();
			changed = true;
		}
		if (changed)
		{
			RaiseAllOrdersUpdated(Id);
		}
	}

	/// <summary>
	/// A returning player (the board's reactivation trigger holds) gets a new set of orders.
	/// Returns true when the orders were replaced.
	/// </summary>
	public virtual bool TryReactivateUser()
	{
		if (!IsUnlocked || _currentOrders.Count == 0 || !_data.reactivationTriggerExpression.EvaluateOrDefault(false))
		{
			return false;
		}
		_currentOrders.Clear();
		FillEmptySlots();
		RaiseAllOrdersUpdated(Id);
		return true;
	}

	public virtual void OnDestroy()
	{
	}

	/// <summary>
	/// The board's own list.
	/// </summary>
	public List<Order> GetCurrentOrders()
	{
		return _currentOrders;
	}

	/// <summary>
	/// The board's own list of rewards waiting to be collected.
	/// </summary>
	public List<ItemReward> GetPendingRewards()
	{
		return _pendingRewards;
	}

	public int NumOrderSlots
	{
		get { return _data.numOrderSlotsExpression.EvaluateOrDefault(_currentOrders.Count); }
	}

	public virtual bool CanFillOrders()
	{
		return IsUnlocked;
	}

	/// <summary>
	/// A tuning of this board: the tuning named by the board's tunings prefix and the key.
	/// </summary>
	public float GetTuning(string key)
	{
		if (TuningManager.Instance == null)
		{
			return 0f;
		}
		return TuningManager.Instance.GetTuningValue(_data.tuningsPrefix + key);
	}

	/// <summary>
	/// The recipient of the order filled last, null when no filled order is on record or it had
	/// no recipient of this board.
	/// </summary>
	public ProtoOrderRecipient LastOrderFilledRecipient
	{
		get
		{
			if (_orderHistory.Count == 0)
			{
				return null;
			}
			return GetRecipientData(_orderHistory[_orderHistory.Count - 1].Value.OrderRecipientId);
		}
	}

	public ProtoOrderRecipient GetRecipientData(string recipientId)
	{
		if (_data.possibleRecipients == null)
		{
			return null;
		}
		for (int i = 0; i < _data.possibleRecipients.Length; i++)
		{
			if (_data.possibleRecipients[i].orderRecipientId == recipientId)
			{
				return _data.possibleRecipients[i];
			}
		}
		return null;
	}

	/// <summary>
	/// False for an index outside the board or a missing order.
	/// </summary>
	public virtual bool ReplaceOrderAt(int index, Order order)
	{
		if (order == null || index < 0 || index >= _currentOrders.Count)
		{
			return false;
		}
		order.OrderboardId = Id;
		_currentOrders[index] = order;
		RaiseOrderUpdated(Id, order, index);
		return true;
	}

	/// <summary>
	/// Fills the order at the index: its rewards (boosted) wait to be collected, it goes into the
	/// log and its slot gets a new order. The items are taken by the caller.
	/// </summary>
	public virtual bool FillOrder(int index)
	{
		if (index < 0 || index >= _currentOrders.Count || !CanFillOrders())
		{
			return false;
		}
		Order order = _currentOrders[index];
		if (!order.IsActive)
		{
			return false;
		}
		order.IsActive = false;
		_pendingRewards.AddRange(order.GetBoostedRewards());
		_orderHistory.Add(new KeyValuePair<long, Order>(SVTime.CurrentUnix(), order));
		PruneOrderHistory();
		RaiseOrderFilled(Id, order, index);
		OnOrderFilled(index, order);
		return true;
	}

	/// <summary>
	/// What happens to the slot of a filled order; a new order by default.
	/// </summary>
	protected virtual void OnOrderFilled(int index, Order order)
	{
		RefreshOrderAt(index);
	}

	/// <summary>
	/// Skipping, when the board allows it, leaves the slot empty until the skip wait ends.
	/// </summary>
	public virtual void SkipOrder(int index)
	{
		if (index < 0 || index >= _currentOrders.Count || !_data.allowSkippingExpression.EvaluateOrDefault(true))
		{
			return;
		}
		Order order = _currentOrders[index];
		int waitSeconds = _data.skipRefreshSecondsExpression.EvaluateOrDefault(0);
		if (waitSeconds <= 0)
		{
			RefreshOrderAt(index);
			RaiseOrderSkipped(Id, _currentOrders[index], index);
			return;
		}
		order.IsActive = false;
		order.SkipRefreshEndTimestamp = SVTime.CurrentUnix() + waitSeconds;
		RaiseOrderSkipped(Id, order, index);
	}

	/// <summary>
	/// Ends the skip wait of a slot now (paid for by the caller).
	/// </summary>
	public virtual void ForceRefreshSkippedOrder(int index)
	{
		if (index < 0 || index >= _currentOrders.Count)
		{
			return;
		}
		RefreshOrderAt(index);
		RaiseOrderSkipped(Id, _currentOrders[index], index);
	}

	/// <summary>
	/// The returning-user schema takes over the first orders, as far as RUXManager allows.
	/// </summary>
	public virtual void RUXReplaceOrders()
	{
		if (RUXManager.Instance == null)
		{
			return;
		}
		ProtoOrderSchema schema = RUXManager.Instance.GetOrderboardSchema(Id);
		if (schema == null)
		{
			return;
		}
		int count = _currentOrders.Count;
		for (int i = 0; i < count; i++)
		{
			if (!RUXManager.Instance.ShouldUseRUXOrderSchemaForOrderIndex(i, count))
			{
				continue;
			}
			Order order = BuildOrderFromSchema(schema);
			if (order != null)
			{
				ReplaceOrderAt(i, order);
			}
		}
	}

	/// <summary>
	/// The log entries of the last secondsBack seconds, after dropping those older than the board
	/// keeps.
	/// </summary>
	public List<KeyValuePair<long, Order>> GetPrunedOrderHistory(long secondsBack)
	{
		PruneOrderHistory();
		long since = SVTime.CurrentUnix() - secondsBack;
		List<KeyValuePair<long, Order>> result = new List<KeyValuePair<long, Order>>();
		for (int i = 0; i < _orderHistory.Count; i++)
		{
			if (_orderHistory[i].Key >= since)
			{
				result.Add(_orderHistory[i]);
			}
		}
		return result;
	}

	public int GetNumOrdersWithSchemaId(string schemaId)
	{
		int count = 0;
		for (int i = 0; i < _currentOrders.Count; i++)
		{
			if (_currentOrders[i].IsActive && _currentOrders[i].SchemaId == schemaId)
			{
				count++;
			}
		}
		return count;
	}

	private void PruneOrderHistory()
	{
		if (_data.orderLogMaxSeconds <= 0)
		{
			return;
		}
		long oldest = SVTime.CurrentUnix() - _data.orderLogMaxSeconds;
		_orderHistory.RemoveAll(entry => entry.Key < oldest);
	}

	protected void RefreshOrderAt(int index)
	{
		Order order = GenerateOrder();
		if (order != null)
		{
			ReplaceOrderAt(index, order);
		}
	}

	protected void FillEmptySlots()
	{
		int numSlots = NumOrderSlots;
		while (_currentOrders.Count < numSlots)
		{
			Order order = GenerateOrder();
			if (order == null)
			{
				break;
			}
			order.OrderboardId = Id;
			_currentOrders.Add(order);
		}
		RaiseAllOrdersUpdated(Id);
	}

	/// <summary>
	/// The next scripted order of the board's sequence while any is left; then an order of a
	/// schema chosen by chance (or in turn), the backup schema when that fails. Null when no
	/// schema builds an order.
	/// </summary>
	protected virtual Order GenerateOrder()
	{
		Order order = NextScriptedOrder();
		if (order != null)
		{
			return order;
		}
		ProtoOrderSchema schema = ChooseSchema();
		if (schema != null)
		{
			order = BuildOrderFromSchema(schema);
		}
		if (order == null && !string.IsNullOrEmpty(_data.backupSchemaId))
		{
			order = BuildOrderFromSchema(PelneVexDatabase.GetDataByTypeAndId<ProtoOrderSchema>(_data.backupSchemaId));
		}
		if (order != null && string.IsNullOrEmpty(order.OrderRecipientId))
		{
			order.OrderRecipientId = ChooseRecipientId();
		}
		return order;
	}

	protected Order BuildOrderFromSchema(ProtoOrderSchema schema)
	{
		if (schema == null)
		{
			return null;
		}
		AbstractOrderBuilder builder = AbstractOrderBuilder.InitializeOrderBuilderFromSchema(schema);
		OrderItemSourcePool pool = builder.CreateOrderItemDictionary(_data.defaultItemSources);
		Order order = builder.BuildOrder(pool);
		if (order != null)
		{
			order.OrderboardId = Id;
		}
		return order;
	}

	private Order NextScriptedOrder()
	{
		ProtoScriptedOrder[] scripted = _data.scriptedOrderSequences;
		if (scripted == null)
		{
			return null;
		}
		while (_scriptedOrderIndex < scripted.Length)
		{
			ProtoScriptedOrder data = scripted[_scriptedOrderIndex++];
			if (!string.IsNullOrEmpty(_data.orderSequenceId) && data.sequenceId != _data.orderSequenceId)
			{
				continue;
			}
			List<OrderTask> tasks = Order.ParseOrderTasksFromString(data.tasks);
			List<ItemReward> rewards = Order.ParseOrderRewardsFromString(data.rewards);
			if (tasks.Count == 0 || rewards.Count == 0)
			{
				continue;
			}
			Order order = new Order(tasks, rewards, _data.scriptedRewardSchemaId);
			order.OrderRecipientId = data.recipientId;
			order.OrderboardId = Id;
			return order;
		}
		return null;
	}

	/// <summary>
	/// Each schema source takes its chance (percent) in turn, the last one that exists when none
	/// does; with chooseSchemaByIndex the schemas take turns.
	/// </summary>
	private ProtoOrderSchema ChooseSchema()
	{
		ProtoOrderSchemaSource[] sources = _data.orderSchemaSources;
		if (sources == null || sources.Length == 0)
		{
			return null;
		}
		if (_data.chooseSchemaByIndex)
		{
			ProtoOrderSchemaSource source = sources[(_orderHistory.Count + _currentOrders.Count) % sources.Length];
			return PelneVexDatabase.GetDataByTypeAndId<ProtoOrderSchema>(source.schemaId);
		}
		ProtoOrderSchema fallback = null;
		for (int i = 0; i < sources.Length; i++)
		{
			ProtoOrderSchema schema = PelneVexDatabase.GetDataByTypeAndId<ProtoOrderSchema>(sources[i].schemaId);
			if (schema == null)
			{
				continue;
			}
			fallback = schema;
			float percent = sources[i].percentChanceExpression.EvaluateOrDefault(100f);
			if (UnityEngine.Random.Range(0f, 100f) < percent)
			{
				return schema;
			}
		}
		return fallback;
	}

	private string ChooseRecipientId()
	{
		ProtoOrderRecipient[] recipients = _data.possibleRecipients;
		if (recipients == null || recipients.Length == 0)
		{
			return null;
		}
		List<ProtoOrderRecipient> unlocked = new List<ProtoOrderRecipient>();
		for (int i = 0; i < recipients.Length; i++)
		{
			if (recipients[i].unlockExpression.EvaluateOrDefault(true))
			{
				unlocked.Add(recipients[i]);
			}
		}
		if (unlocked.Count == 0)
		{
			return null;
		}
		return unlocked[UnityEngine.Random.Range(0, unlocked.Count)].orderRecipientId;
	}

	private static bool AreOrderItemsKnown(Order order)
	{
		for (int i = 0; i < order.Tasks.Count; i++)
		{
			if (PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(order.Tasks[i].ItemId) == null)
			{
				return false;
			}
		}
		return order.Tasks.Count > 0;
	}

	public virtual BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blob = new BlobSaveDictionary();
		BlobSaveList orders = new BlobSaveList();
		for (int i = 0; i < _currentOrders.Count; i++)
		{
			orders.Add(_currentOrders[i].GetBlobDataToSave());
		}
		blob.Add(ORDERS_KEY, orders);
		BlobSaveDictionary pending = new BlobSaveDictionary();
		for (int i = 0; i < _pendingRewards.Count; i++)
		{
			int quantity = 0;
			object saved;
			if (pending.InternalDictionary.TryGetValue(_pendingRewards[i].ItemId, out saved))
			{
				quantity = (int)saved;
				pending.InternalDictionary.Remove(_pendingRewards[i].ItemId);
			}
			pending.Add(_pendingRewards[i].ItemId, quantity + _pendingRewards[i].Quantity);
		}
		blob.Add(PENDING_REWARDS_KEY, pending);
		BlobSaveList history = new BlobSaveList();
		for (int i = 0; i < _orderHistory.Count; i++)
		{
			BlobSaveDictionary entry = new BlobSaveDictionary();
			entry.Add(HISTORY_TIME_KEY, _orderHistory[i].Key);
			entry.Add(HISTORY_ORDER_KEY, _orderHistory[i].Value.GetBlobDataToSave());
			history.Add(entry);
		}
		blob.Add(HISTORY_KEY, history);
		blob.Add(SCRIPTED_INDEX_KEY, _scriptedOrderIndex);
		blob.Add(WAS_UNLOCKED_KEY, _wasUnlocked);
		return blob;
	}

	public virtual void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		List<object> orders;
		if (membersAndValues.TryGetValueOfType<List<object>>(ORDERS_KEY, out orders))
		{
			_currentOrders.Clear();
			for (int i = 0; i < orders.Count; i++)
			{
				Dictionary<string, object> orderData = orders[i] as Dictionary<string, object>;
				Order order = orderData != null ? Order.CreateFromBlobData(orderData) : null;
				if (order != null)
				{
					order.OrderboardId = Id;
					_currentOrders.Add(order);
				}
			}
		}
		Dictionary<string, object> pending;
		if (membersAndValues.TryGetValueOfType<Dictionary<string, object>>(PENDING_REWARDS_KEY, out pending))
		{
			_pendingRewards.Clear();
			foreach (KeyValuePair<string, object> entry in pending)
			{
				int quantity = pending.GetOrDefault<int>(entry.Key, 0);
				if (quantity > 0)
				{
					_pendingRewards.Add(new ItemReward(entry.Key, quantity));
				}
			}
		}
		List<object> history;
		if (membersAndValues.TryGetValueOfType<List<object>>(HISTORY_KEY, out history))
		{
			_orderHistory.Clear();
			for (int i = 0; i < history.Count; i++)
			{
				Dictionary<string, object> entry = history[i] as Dictionary<string, object>;
				Dictionary<string, object> orderData = entry != null ? entry.GetDictionary(HISTORY_ORDER_KEY) : null;
				Order order = orderData != null ? Order.CreateFromBlobData(orderData) : null;
				if (order != null)
				{
					_orderHistory.Add(new KeyValuePair<long, Order>(entry.GetOrDefault<long>(HISTORY_TIME_KEY, 0L), order));
				}
			}
		}
		_scriptedOrderIndex = membersAndValues.GetOrDefault<int>(SCRIPTED_INDEX_KEY, _scriptedOrderIndex);
		_wasUnlocked = membersAndValues.GetOrDefault<bool>(WAS_UNLOCKED_KEY, _wasUnlocked);
	}

	protected static void RaiseAllOrdersUpdated(string orderboardId)
	{
		if (AllOrdersUpdated != null)
		{
			AllOrdersUpdated(orderboardId);
		}
	}

	protected static void RaiseOrderUpdated(string orderboardId, Order order, int index)
	{
		if (OrderUpdated != null)
		{
			OrderUpdated(orderboardId, order, index);
		}
	}

	protected static void RaiseOrderFilled(string orderboardId, Order order, int index)
	{
		if (OrderFilled != null)
		{
			OrderFilled(orderboardId, order, index);
		}
	}

	protected static void RaiseOrderSkipped(string orderboardId, Order order, int index)
	{
		if (OrderSkipped != null)
		{
			OrderSkipped(orderboardId, order, index);
		}
	}

	protected static void RaiseCooldownEnded(string orderboardId)
	{
		if (CooldownEnded != null)
		{
			CooldownEnded(orderboardId);
		}
	}

	protected static void RaiseUnlocked(string orderboardId)
	{
		if (Unlocked != null)
		{
			Unlocked(orderboardId);
		}
	}
}
