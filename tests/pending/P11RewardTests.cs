using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Merchants, minigames and rewards (jobs 23-30) from the start, as host/ starts the game: the
/// wholesaler's timed set of orders and the loot tables that pay prize boxes and chests.
/// </summary>
public class P11RewardTests : IDisposable
{
	const int kMaxFrames = 30 * 120;

	const string kWholesalerId = "p11_wholesaler";

	const string kBulkLootId = "p11_bulk_loot";

	const string kChestLootId = "p11_chest_loot";

	readonly string _dataPath;

	public P11RewardTests()
	{
		EngineLoop.Reset();
		_dataPath = Path.Combine(Path.GetTempPath(), "p11-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_dataPath);
		EngineLoop.DataPath = _dataPath;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		EngineLoop.DataPath = null;
		try
		{
			Directory.Delete(_dataPath, true);
		}
		catch (IOException)
		{
		}
	}

	/// <summary>
	/// Starts the game (intro already seen); data added by addData goes in once the game data is
	/// loaded, before the managers start.
	/// </summary>
	static void StartGame(Action addData = null)
	{
		PlayerPrefs.SetInt(SVBootstrap.kFirstTimeFlag, 1);
		PlayerPrefs.Save();
		GameScenes.Start();
		Assert.True(EngineLoop.RunUntil(() => PelneVexDatabase.instance != null, kMaxFrames), "the game data did not load");
		if (addData != null)
		{
			addData();
		}
		bool reached = EngineLoop.RunUntil(() => SVGameStateManager.Instance != null
			&& SVGameStateManager.Instance.CurrentState() is PlayState
			&& SVGameManager.Instance.GameDidLoad, kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(reached, "the start did not reach the play state");
	}

	static ProtoExpression Constant(string value)
	{
		return new ProtoExpression { rpnStream = new[] { value } };
	}

	static ProtoFixedLootInfo Fixed(string item, int amount)
	{
		return new ProtoFixedLootInfo { item = item, amount = amount };
	}

	static ProtoRandomLootInfo Random(string item, int amount, float dropRate, string xorGroup = null)
	{
		return new ProtoRandomLootInfo { item = item, amount = amount, dropRate = dropRate, xorGroup = xorGroup };
	}

	static void AddLootTable(string id, ProtoFixedLootInfo[] fixedDrops, ProtoRandomLootInfo[] randomDrops)
	{
		ProtoLootTable table = new ProtoLootTable();
		table.id = id;
		table.fixedDrops = fixedDrops;
		table.randomDrops = randomDrops;
		PelneVexDatabase.instance.datas[id] = table;
	}

	/// <summary>
	/// The wholesaler: two orders as a set (2 wheat for 10 coins and 3 xp, 1 corn for 5 coins), a
	/// bulk reward of 50 coins, an hour to fill them and ten minutes' rest after.
	/// </summary>
	static void AddWholesalerData()
	{
		ProtoOrderboard board = new ProtoOrderboard();
		board.id = kWholesalerId;
		board.sellOrdersWholesale = true;
		board.isTimed = true;
		board.tuningsPrefix = "p11_wh_";
		board.bulkRewardLootTableId = kBulkLootId;
		board.numOrderSlotsExpression = Constant("2");
		board.scriptedOrderSequences = new[]
		{
			new ProtoScriptedOrder { tasks = "wheat:2", rewards = "coins:10,xp:3" },
			new ProtoScriptedOrder { tasks = "corn:1", rewards = "coins:5" },
		};
		PelneVexDatabase.instance.datas[kWholesalerId] = board;
		AddLootTable(kBulkLootId, new[] { Fixed("coins", 50) }, new ProtoRandomLootInfo[0]);
	}

	/// <summary>
	/// The board's active time and rest are its tunings; with them set the board opens a set that
	/// lasts the hour.
	/// </summary>
	static WholesaleOrderboard ActiveWholesaler()
	{
		TuningManager.Instance.SetTuningValue("p11_wh_" + TimedOrderboard.ACTIVE_DURATION_TUNING, 3600f);
		TuningManager.Instance.SetTuningValue("p11_wh_" + TimedOrderboard.COOLDOWN_DURATION_TUNING, 600f);
		WholesaleOrderboard board = null;
		Assert.True(EngineLoop.RunUntil(() =>
		{
			board = OrderboardManager.Instance.GetOrderboard(kWholesalerId) as WholesaleOrderboard;
			return board != null && board.IsActive && board.ExpirationTimestamp > SVTime.CurrentUnix() + 60
				&& board.GetCurrentOrders().Count == 2;
		}, kMaxFrames), "the wholesaler did not open a set of orders");
		return board;
	}

	/// <summary>
	/// Job 28: filling every order of the wholesaler's set completes it: the orders' rewards and
	/// the bulk reward wait to be collected, and collecting them starts the rest.
	/// </summary>
	[Fact]
	public void FillingTheWholesalersSetPaysTheBulkRewardAndStartsItsRest()
	{
		StartGame(AddWholesalerData);
		WholesaleOrderboard board = ActiveWholesaler();
		List<string> completed = new List<string>();
		OrderboardEvent onComplete = id => completed.Add(id);
		TimedOrderboard.BulkOrderComplete += onComplete;
		try
		{
			InventoryHelper.Currency.Add("wheat", 2, "test");
			InventoryHelper.Currency.Add("corn", 1, "test");

			Assert.True(OrderboardManager.Instance.FillOrder(kWholesalerId, 0));
			Assert.Empty(completed);
			Assert.True(board.IsActive);
			Assert.True(OrderboardManager.Instance.FillOrder(kWholesalerId, 1));

			Assert.Empty(EngineLoop.Exceptions);
			Assert.Equal(new[] { kWholesalerId }, completed);
			Assert.False(board.IsActive);
			Assert.Equal(2, board.NumCompletedOrders);
			List<ItemReward> pending = board.GetPendingRewards();
			Assert.Contains(pending, r => r.ItemId == "coins" && r.Quantity == 50);
			Assert.Contains(pending, r => r.IsXp && r.Quantity == 3);

			OrderboardManager.Instance.GrantPendingRewardsSilently(kWholesalerId);
			board.RaiseOrderDismissedOrCollected();
			Assert.True(board.AvailableTimestamp >= SVTime.CurrentUnix() + 590);
			EngineLoop.Step();
			Assert.False(board.IsActive);
		}
		finally
		{
			TimedOrderboard.BulkOrderComplete -= onComplete;
		}
	}

	/// <summary>
	/// A set is not replaced while its rewards wait; an order filled keeps its slot (no new order
	/// comes in its place).
	/// </summary>
	[Fact]
	public void AFilledWholesaleOrderKeepsItsSlot()
	{
		StartGame(AddWholesalerData);
		WholesaleOrderboard board = ActiveWholesaler();
		InventoryHelper.Currency.Add("wheat", 2, "test");

		Assert.True(OrderboardManager.Instance.FillOrder(kWholesalerId, 0));
		EngineLoop.Step();

		List<Order> orders = board.GetCurrentOrders();
		Assert.Equal(2, orders.Count);
		Assert.False(orders[0].IsActive);
		Assert.Equal("wheat:2", orders[0].GetTaskItemString());
		Assert.False(board.HasOrderWithItem("wheat"));
		Assert.True(board.HasOrderWithItem("corn"));
		Assert.False(board.HasCompletableOrder());
	}

	/// <summary>
	/// Job 30: a chest's loot table rolls through LootTableManager: its fixed drops always come,
	/// a peek at the next roll shows what the roll then gives, and each roll is used once.
	/// </summary>
	[Fact]
	public void ALootTablesPeekShowsItsNextRoll()
	{
		StartGame(() => AddLootTable(kChestLootId,
			new[] { Fixed("coins", 20) },
			new[] { Random("wheat", 3, 0.5f), Random("corn", 2, 0.5f), Random("eggs", 1, 0.5f) }));
		LootTableManager manager = LootTableManager.Instance;

		for (int i = 0; i < 8; i++)
		{
			Dictionary<string, int> peeked = manager.PeekDoobers(kChestLootId);
			Dictionary<string, int> rolled = manager.RollDoobers(kChestLootId);
			Assert.Equal(peeked, rolled);
			Assert.Equal(20, rolled["coins"]);
		}
		Assert.Equal(8, (int)manager.GetBlobDataToSave().GetDictionary(kChestLootId)["uc"]);
	}

	/// <summary>
	/// Random drops of one xor group never come together, and a drop at rate 1 always comes.
	/// </summary>
	[Fact]
	public void AnXorGroupGivesAtMostOneOfItsDrops()
	{
		StartGame(() => AddLootTable(kChestLootId, new ProtoFixedLootInfo[0],
			new[] { Random("wheat", 1, 1f, "g"), Random("corn", 1, 1f, "g"), Random("eggs", 1, 1f) }));

		for (int i = 0; i < 5; i++)
		{
			Dictionary<string, int> rolled = LootTableManager.Instance.RollDoobers(kChestLootId);
			Assert.Equal(1, (rolled.ContainsKey("wheat") ? 1 : 0) + (rolled.ContainsKey("corn") ? 1 : 0));
			Assert.Equal(1, rolled["eggs"]);
		}
	}

	/// <summary>
	/// A drop capped by maxDoober stops once it dropped that many times; the count is saved.
	/// </summary>
	[Fact]
	public void ACappedDropStopsAtItsCap()
	{
		StartGame(() =>
		{
			ProtoFixedLootInfo capped = Fixed("wheat", 1);
			capped.maxDoober = 2;
			AddLootTable(kChestLootId, new[] { capped, Fixed("coins", 1) }, new ProtoRandomLootInfo[0]);
		});

		int wheat = 0;
		for (int i = 0; i < 4; i++)
		{
			Dictionary<string, int> rolled = LootTableManager.Instance.RollDoobers(kChestLootId);
			wheat += rolled.TryGetValue("wheat", out int amount) ? amount : 0;
			Assert.Equal(1, rolled["coins"]);
		}
		Assert.Equal(2, wheat);
	}

	/// <summary>
	/// An order's rewards: the coins-and-xp split of the tasks' value, with the loot table bonus
	/// of the schema's calculator added on.
	/// </summary>
	[Fact]
	public void TheRewardCalculatorChainAddsTheLootTableBonus()
	{
		StartGame(() => AddLootTable(kBulkLootId, new[] { Fixed("corn", 4) }, new ProtoRandomLootInfo[0]));
		ProtoOrderRewardCalculator data = new ProtoOrderRewardCalculator();
		data.type = RewardCalculatorType.LootTableBonus;
		data.xpRatioRange = new Range<float>(0.5f, 0.5f);
		data.additionalLootTable = kBulkLootId;
		data.lootTableChance = 1f;
		int wheatValue = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>("wheat").value();

		AbstractRewardCalculator calculator = AbstractRewardCalculator.InitializeRewardCalculatorFromData(data);
		List<ItemReward> rewards = calculator.CalculateReward(new List<OrderTask> { new OrderTask("wheat", 10) });

		int total = 10 * wheatValue;
		Assert.Contains(rewards, r => r.IsXp && r.Quantity == total / 2);
		Assert.Contains(rewards, r => r.IsCoin && r.Quantity == total - total / 2);
		Assert.Contains(rewards, r => r.ItemId == "corn" && r.Quantity == 4);
		Assert.Null(AbstractRewardCalculator.InitializeRewardCalculatorFromData(null));
	}
}
