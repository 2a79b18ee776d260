using System.Collections.Generic;

/// <summary>
/// A board that opens and closes. While active its orders are a set: filled orders are not
/// replaced, and filling the last one completes the set, which adds the board's bulk reward loot
/// to the pending rewards. The board then waits until the rewards are collected (or the active
/// time runs out) and rests for its cooldown before a new set arrives. Durations and costs are
/// the board's tunings (its tunings prefix plus the keys below), in seconds and premium currency.
/// </summary>
public class TimedOrderboard : AbstractOrderboard
{
	public const string ACTIVE_DURATION_TUNING = "D";
	public const string COOLDOWN_DURATION_TUNING = "C";
	public const string EXTENSION_DURATION_TUNING = "ED";
	public const string EXTENSION_COST_TUNING = "EC";

	private const string IS_ACTIVE_KEY = "active";
	private const string AVAILABLE_KEY = "available";
	private const string EXPIRATION_KEY = "expiration";
	private const string HAS_EXTENDED_KEY = "extended";
	private const string HAS_SEEN_KEY = "seen";
	private const string NUM_COMPLETED_KEY = "completed";
	private const string BULK_COMPLETE_KEY = "bulkComplete";

	/// <summary>
	/// The set's rewards were collected, or the board was dismissed; its cooldown starts.
	/// </summary>
	public static event OrderboardEvent OrderDismissedOrCollected;

	/// <summary>
	/// The last order of the set was filled.
	/// </summary>
	public static event OrderboardEvent BulkOrderComplete;

	/// <summary>
	/// The active time ran out before the set was complete.
	/// </summary>
	public static event OrderboardEvent OrdersExpired;

	/// <summary>
	/// The player opened the active board for the first time.
	/// </summary>
	public static event OrderboardEvent OrderSeen;

	private bool _isActive;

	private bool _isBulkComplete;

	private long _availableTimestamp;

	private long _expirationTimestamp;

	private bool _hasExtended;

	private bool _hasSeen;

	private int _numCompletedOrders;

	public TimedOrderboard(ProtoOrderboard data) : base(data)
	{
	}

	/// <summary>
	/// True from the time a set arrives until it is complete or expires.
	/// </summary>
	public bool IsActive
	{
		get { return _isActive; }
	}

	/// <summary>
	/// When the current set arrived, or when the next one will.
	/// </summary>
	public long AvailableTimestamp
	{
		get { return _availableTimestamp; }
	}

	public long ExpirationTimestamp
	{
		get { return _expirationTimestamp; }
	}

	public bool HasExtended
	{
		get { return _hasExtended; }
	}

	public int NumCompletedOrders
	{
		get { return _numCompletedOrders; }
	}

	public int ActiveDurationSeconds
	{
		get { return (int)GetTuning(ACTIVE_DURATION_TUNING); }
	}

	public int CooldownDurationSeconds
	{
		get { return (int)GetTuning(COOLDOWN_DURATION_TUNING); }
	}

	public int ExtensionDurationSeconds
	{
		get { return (int)GetTuning(EXTENSION_DURATION_TUNING); }
	}

	public int ExtensionPremiumCost
	{
		get { return (int)GetTuning(EXTENSION_COST_TUNING); }
	}

	/// <summary>
	/// Active and not yet opened by the player.
	/// </summary>
	public bool IsNewlyActive()
	{
		return _isActive && !_hasSeen;
	}

	public override bool CanFillOrders()
	{
		return base.CanFillOrders() && _isActive;
	}

	/// <summary>
	/// An active order whose items the player holds.
	/// </summary>
	public bool HasCompletableOrder()
	{
		if (!_isActive)
		{
			return false;
		}
		for (int i = 0; i < _currentOrders.Count; i++)
		{
			if (_currentOrders[i].IsActive && _currentOrders[i].GetTaskMissingItemsDictionary().Count == 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// An active order asking for the item.
	/// </summary>
	public bool HasOrderWithItem(string itemName)
	{
		if (!_isActive)
		{
			return false;
		}
		for (int i = 0; i < _currentOrders.Count; i++)
		{
			if (!_currentOrders[i].IsActive)
			{
				continue;
			}
			List<OrderTask> tasks = _currentOrders[i].Tasks;
			for (int j = 0; j < tasks.Count; j++)
			{
				if (tasks[j].ItemId == itemName)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The premium cost of the items missing for the order at the index, or, with -1, for all the
	/// active orders together.
	/// </summary>
	public int GetOrderBuythroughCost(int index = -1)
	{
		Dictionary<string, int> costs = new Dictionary<string, int>();
		for (int i = 0; i < _currentOrders.Count; i++)
		{
			if ((index < 0 || index == i) && _currentOrders[i].IsActive)
			{
				foreach (KeyValuePair<string, int> cost in _currentOrders[i].GetTaskCostDictionary())
				{
					costs.AddWith(cost.Key, cost.Value);
				}
			}
		}
		return InventoryHelper.GetRemainingItemsCost(costs, InventoryHelper.Currency);
	}

	/// <summary>
	/// What completing the set gives: the rewards of its orders and a peek at the bulk reward loot.
	/// </summary>
	public List<ItemReward> GetPreviewBulkRewards()
	{
		List<ItemReward> rewards = new List<ItemReward>();
		for (int i = 0; i < _currentOrders.Count; i++)
		{
			rewards.AddRange(_currentOrders[i].GetBoostedRewards());
		}
		if (!string.IsNullOrEmpty(_data.bulkRewardLootTableId) && LootTableManager.Instance != null)
		{
			foreach (KeyValuePair<string, int> loot in LootTableManager.Instance.PeekDoobers(_data.bulkRewardLootTableId))
			{
				rewards.Add(new ItemReward(loot.Key, loot.Value));
			}
		}
		return rewards;
	}

	/// <summary>
	/// The first opening of a set; with shouldResetActiveTimeOnFirstSeen the active time starts
	/// again from now.
	/// </summary>
	public void MarkOrderSeen()
	{
		if (!_isActive || _hasSeen)
		{
			return;
		}
		_hasSeen = true;
		if (_data.shouldResetActiveTimeOnFirstSeen)
		{
			_expirationTimestamp = SVTime.CurrentUnix() + ActiveDurationSeconds;
		}
		RaiseOrderSeen(Id);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Completes the set once every order of it is filled.
	/// </summary>
	public void VerifyOrderFulfilled()
	{
		if (!_isActive || _currentOrders.Count == 0)
		{
			return;
		}
		for (int i = 0; i < _currentOrders.Count; i++)
		{
			if (_currentOrders[i].IsActive)
			{
				return;
			}
		}
		_isActive = false;
		_isBulkComplete = true;
		if (!string.IsNullOrEmpty(_data.bulkRewardLootTableId) && LootTableManager.Instance != null)
		{
			foreach (KeyValuePair<string, int> loot in LootTableManager.Instance.RollDoobers(_data.bulkRewardLootTableId))
			{
				_pendingRewards.Add(new ItemReward(loot.Key, loot.Value));
			}
		}
		RaiseBulkOrderComplete(Id);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// The active time grows by the extension duration (paid for by the caller).
	/// </summary>
	public void GrantTimeActiveExtension()
	{
		_expirationTimestamp += ExtensionDurationSeconds;
		_hasExtended = true;
		RaiseAllOrdersUpdated(Id);
	}

	/// <summary>
	/// The set is done with (its rewards collected): the cooldown starts.
	/// </summary>
	public void RaiseOrderDismissedOrCollected()
	{
		_isActive = false;
		_isBulkComplete = false;
		_availableTimestamp = SVTime.CurrentUnix() + CooldownDurationSeconds;
		if (OrderDismissedOrCollected != null)
		{
			OrderDismissedOrCollected(Id);
		}
		SVGameManager.RequestSaveUserBlob();
	}

	public override void Initialize()
	{
		_isInitialized = true;
		_wasUnlocked = IsUnlocked;
		UpdateOrderboard();
	}

	/// <summary>
	/// A filled order keeps its slot; the set may be complete now.
	/// </summary>
	protected override void OnOrderFilled(int index, Order order)
	{
		_numCompletedOrders++;
		VerifyOrderFulfilled();
	}

	/// <summary>
	/// Opens a new set once the cooldown is over (and no rewards wait), and expires the active set
	/// when its time is up.
	/// </summary>
	public override void UpdateOrderboard()
	{
		if (!_isInitialized)
		{
			return;
		}
		if (!_wasUnlocked && IsUnlocked)
		{
			_wasUnlocked = true;
			RaiseUnlocked(Id);
		}
		if (!IsUnlocked)
		{
			return;
		}
		long now = SVTime.CurrentUnix();
		if (_isActive)
		{
			if (now >= _expirationTimestamp)
			{
				_isActive = false;
				_availableTimestamp = now + CooldownDurationSeconds;
				RaiseOrdersExpired(Id);
				SVGameManager.RequestSaveUserBlob();
			}
		}
		else if (!_isBulkComplete && _pendingRewards.Count == 0 && now >= _availableTimestamp)
		{
			Activate(now);
		}
	}

	private void Activate(long now)
	{
		_currentOrders.Clear();
		_isActive = true;
		_hasSeen = false;
		_hasExtended = false;
		_numCompletedOrders = 0;
		_availableTimestamp = now;
		_expirationTimestamp = now + ActiveDurationSeconds;
		FillEmptySlots();
		if (_currentOrders.Count == 0)
		{
			_isActive = false;
			_availableTimestamp = now + CooldownDurationSeconds;
			return;
		}
		RaiseCooldownEnded(Id);
		SVGameManager.RequestSaveUserBlob();
	}

	public override BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blob = base.GetBlobDataToSave();
		blob.Add(IS_ACTIVE_KEY, _isActive);
		blob.Add(BULK_COMPLETE_KEY, _isBulkComplete);
		blob.Add(AVAILABLE_KEY, _availableTimestamp);
		blob.Add(EXPIRATION_KEY, _expirationTimestamp);
		blob.Add(HAS_EXTENDED_KEY, _hasExtended);
		blob.Add(HAS_SEEN_KEY, _hasSeen);
		blob.Add(NUM_COMPLETED_KEY, _numCompletedOrders);
		return blob;
	}

	public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		base.RestoreFromBlobData(membersAndValues);
		_isActive = membersAndValues.GetOrDefault<bool>(IS_ACTIVE_KEY, false);
		_isBulkComplete = membersAndValues.GetOrDefault<bool>(BULK_COMPLETE_KEY, false);
		_availableTimestamp = membersAndValues.GetOrDefault<long>(AVAILABLE_KEY, 0L);
		_expirationTimestamp = membersAndValues.GetOrDefault<long>(EXPIRATION_KEY, 0L);
		_hasExtended = membersAndValues.GetOrDefault<bool>(HAS_EXTENDED_KEY, false);
		_hasSeen = membersAndValues.GetOrDefault<bool>(HAS_SEEN_KEY, false);
		_numCompletedOrders = membersAndValues.GetOrDefault<int>(NUM_COMPLETED_KEY, 0);
	}

	private static void RaiseBulkOrderComplete(string orderboardId)
	{
		if (BulkOrderComplete != null)
		{
			BulkOrderComplete(orderboardId);
		}
	}

	private static void RaiseOrdersExpired(string orderboardId)
	{
		if (OrdersExpired != null)
		{
			OrdersExpired(orderboardId);
		}
	}

	private static void RaiseOrderSeen(string orderboardId)
	{
		if (OrderSeen != null)
		{
			OrderSeen(orderboardId);
		}
	}
}
