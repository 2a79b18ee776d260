using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using Xunit;

/// <summary>
/// Quests and progression (jobs 31-40) from the start, as host/ starts the game: the orderboard,
/// the scripted flows, achievements and guitar picks.
/// </summary>
public class P12ProgressionTests : IDisposable
{
	const int kMaxFrames = 30 * 120;

	const string kBoardId = "p12_board";

	readonly string _dataPath;

	public P12ProgressionTests()
	{
		EngineLoop.Reset();
		_dataPath = Path.Combine(Path.GetTempPath(), "p12-" + Guid.NewGuid().ToString("N"));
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
	/// Starts the game (intro already seen). Game data added by addData goes in once the game data
	/// is loaded, before the managers start; then the game runs to the play state.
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

	/// <summary>
	/// A board of two slots whose first orders are scripted: 2 wheat for 10 coins and 3 xp, then 1
	/// corn for 5 coins. Skipped slots wait a minute.
	/// </summary>
	static void AddBoardData()
	{
		ProtoOrderboard board = new ProtoOrderboard();
		board.id = kBoardId;
		board.numOrderSlotsExpression = Constant("2");
		board.skipRefreshSecondsExpression = Constant("60");
		board.scriptedOrderSequences = new[]
		{
			new ProtoScriptedOrder { tasks = "wheat:2", rewards = "coins:10,xp:3" },
			new ProtoScriptedOrder { tasks = "corn:1", rewards = "coins:5" },
			new ProtoScriptedOrder { tasks = "wheat:1", rewards = "coins:4" },
		};
		PelneVexDatabase.instance.datas[kBoardId] = board;
	}

	static List<Order> BoardOrders()
	{
		Assert.True(EngineLoop.RunUntil(() =>
		{
			List<Order> current = OrderboardManager.Instance.GetOrders(kBoardId);
			return current != null && current.Count == 2;
		}, kMaxFrames), "the board did not get its orders");
		return OrderboardManager.Instance.GetOrders(kBoardId);
	}

	/// <summary>
	/// Job 31: filling an order takes its items, its rewards wait to be collected, the slot gets
	/// the next order and the sale is in the board's log.
	/// </summary>
	[Fact]
	public void FillingAnOrderTakesItsItemsAndQueuesItsRewards()
	{
		StartGame(AddBoardData);
		List<Order> orders = BoardOrders();
		Assert.Equal("wheat:2", orders[0].GetTaskItemString());
		InventoryHelper.Currency.Add("wheat", 5, "test");

		Assert.True(OrderboardManager.Instance.FillOrder(kBoardId, 0));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(3, InventoryHelper.Currency.GetCount("wheat"));
		List<ItemReward> pending = OrderboardManager.Instance.GetPendingRewards(kBoardId);
		Assert.Equal(2, pending.Count);
		Assert.Equal("wheat:1", OrderboardManager.Instance.GetSpecificOrder(kBoardId, 0).GetTaskItemString());
		Assert.Equal(2, OrderboardManager.Instance.GetNumItemsSoldRecently(kBoardId, 60, "wheat"));
		Assert.Equal(1, OrderboardManager.Instance.GetNumOrdersCompletedRecently(kBoardId, 60, "ANY"));
	}

	/// <summary>
	/// Job 31, skipping: the order leaves play until the skip wait ends, and can't be filled.
	/// </summary>
	[Fact]
	public void SkippingAnOrderEmptiesItsSlotForTheSkipWait()
	{
		StartGame(AddBoardData);
		BoardOrders();

		OrderboardManager.Instance.SkipOrder(kBoardId, 1);

		Order skipped = OrderboardManager.Instance.GetSpecificOrder(kBoardId, 1);
		Assert.True(skipped.IsInSkipCooldown);
		Assert.False(skipped.IsActive);
		Assert.False(OrderboardManager.Instance.FillOrder(kBoardId, 1));
		Assert.Empty(OrderboardManager.Instance.GetPendingRewards(kBoardId));
	}

	/// <summary>
	/// The orders are saved with the board and come back with their tasks, rewards and skip wait.
	/// </summary>
	[Fact]
	public void TheBoardsOrdersComeBackFromTheSave()
	{
		StartGame(AddBoardData);
		BoardOrders();
		OrderboardManager.Instance.SkipOrder(kBoardId, 1);
		AbstractOrderboard board = OrderboardManager.Instance.GetOrderboard(kBoardId);
		Dictionary<string, object> saved = Json.Deserialize(Json.Serialize(board.GetBlobDataToSave())) as Dictionary<string, object>;

		AbstractOrderboard restored = AbstractOrderboard.CreateOrderboardFromData(board.Data);
		restored.RestoreFromBlobData(saved);

		List<Order> orders = restored.GetCurrentOrders();
		Assert.Equal(2, orders.Count);
		Assert.Equal("wheat:2", orders[0].GetTaskItemString());
		Assert.Equal(10, orders[0].UnboostedCoinAmt);
		Assert.Equal(3, orders[0].UnboostedXpAmt);
		Assert.True(orders[1].IsInSkipCooldown);
	}

	/// <summary>
	/// Job 34: a scripted flow runs its actions in turn: the arrow points at an interface element,
	/// then the HUD hides.
	/// </summary>
	[Fact]
	public void AScriptedFlowPointsTheArrowAndHidesTheHud()
	{
		StartGame();
		SVActionSequence sequence = SVActionManager.Instance.StartSequence(new[]
		{
			new PelneVexAction { actionType = "ShowUIArrowAction", param1 = "UI Root", param2 = "Down" },
			new PelneVexAction { actionType = "HideHUD" },
		});

		bool done = EngineLoop.RunUntil(() => !SVActionManager.Instance.HasActiveSequence(sequence), 300);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(done, "the flow did not finish");
		Assert.True(BouncyArrow.IsAttachedTo(GameObject.Find("UI Root")));
		Assert.False(SVUIManager.Instance.CurrentHud.gameObject.activeSelf);
	}

	/// <summary>
	/// Job 36: an achievement the player was told about is collected once; one never notified is
	/// not collected unless forced.
	/// </summary>
	[Fact]
	public void AnAchievementIsCollectedOnce()
	{
		StartGame();
		SVAchievementManager manager = SVAchievementManager.Instance;

		Assert.False(manager.Collect("p12_achievement"));
		Assert.True(manager.Collect("p12_achievement", true));
		Assert.False(manager.Collect("p12_achievement", true));
		Assert.True(manager.IsCollected("p12_achievement"));
	}

	/// <summary>
	/// Job 39: a spawned guitar pick counts down to ready, passes a tap to its handler and leaves
	/// the manager when removed.
	/// </summary>
	[Fact]
	public void AGuitarPickTakesATapOnceSpawned()
	{
		StartGame();
		GameObject prefab = new GameObject("GuitarPick");
		prefab.AddComponent<SVGuitarPick>();
		prefab.AddComponent<BoxCollider>();
		GameObject target = new GameObject("Crop");
		long endTime = SVTime.CurrentUnix() + 60;

		SVGuitarPick pick = SVGuitarPickManager.Instance.SpawnPick(60, endTime, target.transform, 0f, null, prefab);
		int taps = 0;
		pick.ClickHandler += () => taps++;
		EngineLoop.Run(2);
		UICamera.Tap(pick.gameObject);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(1, taps);
		Assert.False(pick.IsReady());
		Assert.Empty(SVGuitarPickManager.Instance.GetReadyPicks());
		pick.Remove();
		EngineLoop.Run(1);
		Assert.True(pick == null, "the removed pick is still there");
	}
	static OrderItemSourcePool Pool(params ProtoOrderItemSource[] sources)
	{
		OrderItemSourcePool pool = new OrderItemSourcePool();
		pool.AddAllItemSources(sources);
		return pool;
	}

	static ProtoOrderItemSource Source(string itemId, OrderItemSourceType type)
	{
		return new ProtoOrderItemSource { itemId = itemId, type = type, chooseWeight = Constant("1") };
	}

	/// <summary>
	/// Order generation: a task's quantity is rolled by the builder's weights (index i asks for
	/// i + 1), and a cap lowers it.
	/// </summary>
	[Fact]
	public void ATaskAsksForTheWeightedQuantityAndTheCapLowersIt()
	{
		ProtoOrderTaskBuilder data = new ProtoOrderTaskBuilder { quantityWeights = new[] { 0, 0, 1 } };
		OrderTask task = AbstractOrderTaskBuilder.InitializeTaskBuilderFromData(data).BuildTask(Pool(Source("wheat", OrderItemSourceType.crop)));
		Assert.Equal("wheat", task.ItemId);
		Assert.Equal(3, task.Quantity);

		data.capValueExpression = Constant("2");
		OrderTask capped = AbstractOrderTaskBuilder.InitializeTaskBuilderFromData(data).BuildTask(Pool(Source("wheat", OrderItemSourceType.crop)));
		Assert.Equal(2, capped.Quantity);
	}

	/// <summary>
	/// Order generation by system ranges: a source type whose range is empty is not chosen, so a
	/// pool of only such sources gives no task.
	/// </summary>
	[Fact]
	public void ASourceTypeWithAnEmptyRangeIsNotChosen()
	{
		ProtoOrderTaskBuilder data = new ProtoOrderTaskBuilder
		{
			craftTaskQuantityRange = new Range<int>(4, 4),
			millTaskQuantityRange = new Range<int>(0, 0),
			poiTaskQuantityRange = new Range<int>(0, 0),
		};

		Assert.Null(AbstractOrderTaskBuilder.InitializeTaskBuilderFromData(data).BuildTask(Pool(Source("wheat", OrderItemSourceType.crop))));
		OrderTask task = AbstractOrderTaskBuilder.InitializeTaskBuilderFromData(data).BuildTask(Pool(Source("wheat", OrderItemSourceType.crop), Source("bread", OrderItemSourceType.craft)));
		Assert.Equal("bread", task.ItemId);
		Assert.Equal(4, task.Quantity);
	}

	/// <summary>
	/// Job 34, a scripted order: its tasks, rewards and recipient come from the action's strings;
	/// a string without a valid entry gives no order.
	/// </summary>
	[Fact]
	public void AScriptedOrderIsReadFromTheActionsStrings()
	{
		StartGame();
		ForceOrderboardOrderAction action = new ForceOrderboardOrderAction(new PelneVexAction
		{
			param1 = kBoardId, param2 = "0", param3 = "wheat:2,corn:1", param4 = "coins:10,xp:3", param5 = "granny",
		});
		Assert.Equal("wheat:2,corn:1", action.order.GetTaskItemString());
		Assert.Equal(10, action.order.UnboostedCoinAmt);
		Assert.Equal(3, action.order.UnboostedXpAmt);
		Assert.Equal("granny", action.order.OrderRecipientId);
		Assert.Equal(new Dictionary<string, int> { { "wheat", 2 }, { "corn", 1 } }, action.order.GetTaskCostDictionary());

		Assert.Null(new ForceOrderboardOrderAction(new PelneVexAction { param3 = "wheat", param4 = "coins:10" }).order);
		Assert.Null(new ForceOrderboardOrderAction(new PelneVexAction { param3 = "wheat:2", param4 = "coins:0" }).order);
	}
}
