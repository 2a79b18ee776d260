using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// An order of an orderboard: the items asked for (tasks) and what delivering them grants
/// (rewards). Coin and xp rewards take the orderboard offer boosts; the unboosted amounts are kept.
/// </summary>
public class Order
{
	public const string XP_ITEM_ID = "xp";

	/// <summary>
	/// Between the entries of an order string.
	/// </summary>
	private const char ENTRY_DELIMITER = ',';

	/// <summary>
	/// Between the item and the amount of an entry: "wheat:3,corn:2".
	/// </summary>
	private const char AMOUNT_DELIMITER = ':';

	private const string TASKS_KEY = "tasks";
	private const string REWARDS_KEY = "rewards";
	private const string SCHEMA_KEY = "schema";
	private const string RECIPIENT_KEY = "recipient";
	private const string RUSHED_END_KEY = "rushedEnd";
	private const string SKIP_END_KEY = "skipEnd";
	private const string ACTIVE_KEY = "active";

	private int _coinAmt;

	private int _xpAmt;

	private string _orderboardId;

	public List<OrderTask> Tasks { get; private set; }

	public List<ItemReward> Rewards { get; private set; }

	public string SchemaId { get; private set; }

	public string OrderRecipientId { get; set; }

	/// <summary>
	/// When a rushed (time-limited) order runs out; 0 for an order without a time limit.
	/// </summary>
	public long RushedEndTimestamp { get; set; }

	/// <summary>
	/// When a skipped order's slot refreshes; 0 when the order was not skipped.
	/// </summary>
	public long SkipRefreshEndTimestamp { get; set; }

	/// <summary>
	/// False once the order is filled (or skipped) and before its slot gets a new order.
	/// </summary>
	public bool IsActive { get; set; }

	public Order(List<OrderTask> tasks, List<ItemReward> rewards, string schemaId, int rushedTimeSeconds = 0)
	{
		Tasks = tasks ?? new List<OrderTask>();
		Rewards = rewards ?? new List<ItemReward>();
		SchemaId = schemaId;
		IsActive = true;
		if (rushedTimeSeconds > 0)
		{
			RushedEndTimestamp = SVTime.CurrentUnix() + rushedTimeSeconds;
		}
		RefreshBoostedAmounts();
	}

	/// <summary>
	/// The board the order sits on; the offer boosts are looked up for it.
	/// </summary>
	public string OrderboardId
	{
		get { return _orderboardId; }
		set
		{
			_orderboardId = value;
			RefreshBoostedAmounts();
		}
	}

	public bool IsRushed
	{
		get { return RushedEndTimestamp > 0 && SVTime.CurrentUnix() < RushedEndTimestamp; }
	}

	public bool IsInSkipCooldown
	{
		get { return SkipRefreshEndTimestamp > 0 && SVTime.CurrentUnix() < SkipRefreshEndTimestamp; }
	}

	public int CoinAmt
	{
		get { return _coinAmt; }
	}

	public int XpAmt
	{
		get { return _xpAmt; }
	}

	public int UnboostedCoinAmt
	{
		get { return GetRewardQuantity(GameProtoDatabase.GetSoftCostCurrencyName()); }
	}

	public int UnboostedXpAmt
	{
		get { return GetRewardQuantity(XP_ITEM_ID); }
	}

	/// <summary>
	/// True when a reward is neither coins nor xp.
	/// </summary>
	public bool HasSpecialReward
	{
		get
		{
			string coins = GameProtoDatabase.GetSoftCostCurrencyName();
			for (int i = 0; i < Rewards.Count; i++)
			{
				if (Rewards[i].ItemId != coins && Rewards[i].ItemId != XP_ITEM_ID)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// The rewards to grant: coins and xp at their boosted amounts (the boost's part recorded), the
	/// rest as they are.
	/// </summary>
	public List<ItemReward> GetBoostedRewards()
	{
		string coins = GameProtoDatabase.GetSoftCostCurrencyName();
		List<ItemReward> rewards = new List<ItemReward>(Rewards.Count);
		// The boost's part goes on the first coin reward and the first xp reward only.
		int coinBoost = _coinAmt - UnboostedCoinAmt;
		int xpBoost = _xpAmt - UnboostedXpAmt;
		for (int i = 0; i < Rewards.Count; i++)
		{
			ItemReward reward = Rewards[i];
			if (reward.ItemId == coins && coinBoost != 0)
			{
				rewards.Add(new ItemReward(coins, reward.Quantity + coinBoost, coinBoost));
				coinBoost = 0;
			}
			else if (reward.ItemId == XP_ITEM_ID && xpBoost != 0)
			{
				rewards.Add(new ItemReward(XP_ITEM_ID, reward.Quantity + xpBoost, xpBoost));
				xpBoost = 0;
			}
			else
			{
				rewards.Add(reward);
			}
		}
		return rewards;
	}

	/// <summary>
	/// The quantity asked for each item, tasks for the same item added up.
	/// </summary>
	public Dictionary<string, int> GetTaskCostDictionary()
	{
		Dictionary<string, int> cost = new Dictionary<string, int>();
		for (int i = 0; i < Tasks.Count; i++)
		{
			OrderTask task = Tasks[i];
			if (task.IsEmptyTask)
			{
				continue;
			}
			int quantity;
			cost.TryGetValue(task.ItemId, out quantity);
			cost[task.ItemId] = quantity + task.Quantity;
		}
		return cost;
	}

	/// <summary>
	/// What the player's inventory lacks to fill the order.
	/// </summary>
	public Dictionary<string, int> GetTaskMissingItemsDictionary()
	{
		return InventoryHelper.GetRemainingItems(GetTaskCostDictionary(), InventoryHelper.Currency);
	}

	/// <summary>
	/// True when the player's inventory holds every task's items right now.
	/// </summary>
	public bool CanComplete()
	{
		return OrderboardViewModel.IsOrderCompletable(this);
	}

	/// <summary>
	/// "item:quantity" of each task, joined by commas.
	/// </summary>
	public string GetTaskItemString()
	{
		return JoinTasks(Tasks, true, true);
	}

	public string GetReversedTaskItemString()
	{
		List<OrderTask> reversed = new List<OrderTask>(Tasks);
		reversed.Reverse();
		return JoinTasks(reversed, true, true);
	}

	public string GetTaskItemNameString()
	{
		return JoinTasks(Tasks, true, false);
	}

	public string GetTaskItemAmountString()
	{
		return JoinTasks(Tasks, false, true);
	}

	/// <summary>
	/// A boost began or ended: the boosted coin and xp amounts are worked out again.
	/// </summary>
	public void UpdateRewardBoosts(Boost boost)
	{
		RefreshBoostedAmounts();
	}

	/// <summary>
	/// The boost that raises the amount most for one of the order's items applies.
	/// </summary>
	private void RefreshBoostedAmounts()
	{
		_coinAmt = GetBoostedAmount(UnboostedCoinAmt);
		_xpAmt = GetBoostedAmount(UnboostedXpAmt);
	}

	private int GetBoostedAmount(int amount)
	{
		int boosted = amount;
		if (amount <= 0)
		{
			return boosted;
		}
		for (int i = 0; i < Tasks.Count; i++)
		{
			int value = BoostManager.ApplyBoost(amount, BoostModifierType.OrderboardOfferBonus, _orderboardId, Tasks[i].ItemId);
			if (value > boosted)
			{
				boosted = value;
			}
		}
		return boosted;
	}

	private int GetRewardQuantity(string itemId)
	{
		int quantity = 0;
		for (int i = 0; i < Rewards.Count; i++)
		{
			if (Rewards[i].ItemId == itemId)
			{
				quantity += Rewards[i].Quantity;
			}
		}
		return quantity;
	}

	private static string JoinTasks(List<OrderTask> tasks, bool withItem, bool withAmount)
	{
		StringBuilder builder = new StringBuilder();
		for (int i = 0; i < tasks.Count; i++)
		{
			if (i > 0)
			{
				builder.Append(ENTRY_DELIMITER);
			}
			if (withItem)
			{
				builder.Append(tasks[i].ItemId);
			}
			if (withItem && withAmount)
			{
				builder.Append(AMOUNT_DELIMITER);
			}
			if (withAmount)
			{
				builder.Append(tasks[i].Quantity.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
		}
		return builder.ToString();
	}

	/// <summary>
	/// Reads "item:quantity,item:quantity". Entries without a positive whole quantity are left out,
	/// so a null or empty string gives an empty list.
	/// </summary>
	public static List<OrderTask> ParseOrderTasksFromString(string tasks)
	{
		List<OrderTask> result = new List<OrderTask>();
		foreach (KeyValuePair<string, int> entry in ParseEntries(tasks))
		{
			result.Add(new OrderTask(entry.Key, entry.Value));
		}
		return result;
	}

	/// <summary>
	/// Reads rewards in the same form as the tasks.
	/// </summary>
	public static List<ItemReward> ParseOrderRewardsFromString(string rewards)
	{
		List<ItemReward> result = new List<ItemReward>();
		foreach (KeyValuePair<string, int> entry in ParseEntries(rewards))
		{
			result.Add(new ItemReward(entry.Key, entry.Value));
		}
		return result;
	}

	private static List<KeyValuePair<string, int>> ParseEntries(string text)
	{
		List<KeyValuePair<string, int>> entries = new List<KeyValuePair<string, int>>();
		if (string.IsNullOrEmpty(text))
		{
			return entries;
		}
		string[] parts = text.Split(ENTRY_DELIMITER);
		for (int i = 0; i < parts.Length; i++)
		{
			string[] pair = parts[i].Split(AMOUNT_DELIMITER);
			int quantity;
			if (pair.Length == 2 && pair[0].Trim().Length > 0 && int.TryParse(pair[1].Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out quantity) && quantity > 0)
			{
				entries.Add(new KeyValuePair<string, int>(pair[0].Trim(), quantity));
			}
		}
		return entries;
	}

	private static string JoinRewards(List<ItemReward> rewards)
	{
		StringBuilder builder = new StringBuilder();
		for (int i = 0; i < rewards.Count; i++)
		{
			if (i > 0)
			{
				builder.Append(ENTRY_DELIMITER);
			}
			builder.Append(rewards[i].ItemId).Append(AMOUNT_DELIMITER).Append(rewards[i].Quantity.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		return builder.ToString();
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blob = new BlobSaveDictionary();
		blob.Add(TASKS_KEY, GetTaskItemString());
		blob.Add(REWARDS_KEY, JoinRewards(Rewards));
		blob.Add(SCHEMA_KEY, SchemaId ?? string.Empty);
		blob.Add(RECIPIENT_KEY, OrderRecipientId ?? string.Empty);
		blob.Add(RUSHED_END_KEY, RushedEndTimestamp);
		blob.Add(SKIP_END_KEY, SkipRefreshEndTimestamp);
		blob.Add(ACTIVE_KEY, IsActive);
		return blob;
	}

	/// <summary>
	/// Null when the saved order has no task.
	/// </summary>
	public static Order CreateFromBlobData(Dictionary<string, object> data)
	{
		List<OrderTask> tasks = ParseOrderTasksFromString(data.GetOrDefault<string>(TASKS_KEY, null));
		if (tasks.Count == 0)
		{
			return null;
		}
		Order order = new Order(tasks, ParseOrderRewardsFromString(data.GetOrDefault<string>(REWARDS_KEY, null)), data.GetOrDefault<string>(SCHEMA_KEY, null));
		string recipient = data.GetOrDefault<string>(RECIPIENT_KEY, null);
		order.OrderRecipientId = string.IsNullOrEmpty(recipient) ? null : recipient;
		order.RushedEndTimestamp = data.GetOrDefault<long>(RUSHED_END_KEY, 0L);
		order.SkipRefreshEndTimestamp = data.GetOrDefault<long>(SKIP_END_KEY, 0L);
		order.IsActive = data.GetOrDefault<bool>(ACTIVE_KEY, true);
		return order;
	}
}
