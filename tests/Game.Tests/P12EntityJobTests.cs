using System;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using Xunit;

/// <summary>
/// Quests and progression jobs that begin once the entities are loaded
/// (SVEntityChunkManager.LoadAddedEntitiesComplete): the orderboard (31), a quest's reward (32),
/// dynamic quests (33), the scripted flows (34) and achievements (36).
/// </summary>
public class P12EntityJobTests : GameTest
{
	/// <summary>
	/// The game data's board of two slots whose first orders are scripted: 2 wheat for 10 coins
	/// and 3 xp, then 1 corn for 5 coins, then 1 wheat. Skipped slots wait a minute.
	/// </summary>
	const string kBoardId = "p12_board";
	const string kQuestId = "quest_corn_delivery";
	const string kAchievementId = "ach_first_farm";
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
		StartGame();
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
		StartGame();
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
		StartGame();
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
	/// Job 32: a quest that starts by itself advances as its items come in, completes at its
	/// amount and grants its reward once.
	/// </summary>
	[Fact]
	public void AQuestCompletesAsItsItemsComeInAndGrantsItsRewardOnce()
	{
		StartGame();
		Assert.True(SVQuestManager.isQuestActive(kQuestId));
		int coins = InventoryHelper.Currency.GetCount("coins");

		InventoryHelper.Currency.Add("corn", 3, "test");
		Assert.True(SVQuestManager.isQuestActive(kQuestId));
		Assert.Equal(3, SVQuestManager.Instance.GetTotalTaskProgress(kQuestId));
		InventoryHelper.Currency.Add("corn", 2, "test");
		EngineLoop.Run(2);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(SVQuestManager.isQuestCompleted(kQuestId));
		Assert.Equal(coins + 25, InventoryHelper.Currency.GetCount("coins"));
	}

	/// <summary>
	/// Job 36: an achievement reached at the start is told to the player once an achievement check
	/// runs (closing the achievements screen asks for one: the first pass at the entities' load may
	/// come before the player's level is loaded); a tap on its cell collects it, once. (Its loot
	/// flies as doobers, which need the doober art.) The achievement progress the social layer keeps
	/// in static state is cleared first, as in a new process.
	/// </summary>
	[Fact]
	public void TappingAReachedAchievementCollectsItOnce()
	{
		WellezoMiSocial.Reset();
		StartGame();
		SVAchievementManager.RequestAchievementCheck();
		Assert.True(EngineLoop.RunUntil(() => SVAchievementManager.FirstCollectable() == kAchievementId, 600), "the achievement was not reached");
		GameObject cell = new GameObject("AchievementCell");
		GameObject icon = new GameObject("RewardIcon");
		icon.transform.parent = cell.transform;
		AchievementCell achievementCell = cell.AddComponent<AchievementCell>();
		achievementCell.RewardIcon = new[] { icon.AddComponent<UISprite>() };
		cell.AddComponent<BoxCollider>();
		achievementCell.Setup(cell, PelneVexDatabase.GetDataByTypeAndId<ProtoAchievement>(kAchievementId));

		UICamera.Tap(cell);
		EngineLoop.Run(30);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(SVAchievementManager.Instance.IsCollected(kAchievementId));
		Assert.False(SVAchievementManager.Instance.Collect(kAchievementId, true));
	}

	/// <summary>
	/// Job 33: a dynamic quest series of farm quests (one fiction template, its reward a loot table,
	/// over one task: 3 wheat) builds its quest once the entities are loaded; the quest manager
	/// holds it, and the scripted action that opens the series' active quest shows it.
	/// </summary>
	[Fact]
	public void ADynamicQuestSeriesBuildsItsQuestAndTheActionShowsIt()
	{
		StartGame();
		Assert.True(EngineLoop.RunUntil(() => SVQuestManager.Instance.GetQuest("dq_farm_quest") != null, kMaxFrames), "the series built no quest");
		ProtoQuest quest = SVQuestManager.Instance.GetQuest("dq_farm_quest");
		Assert.Equal("dq_farm_series", quest.questLine);
		Assert.True(quest.isDynamic);
		Assert.Equal("wheat", Assert.Single(quest.tasks).param);
		Assert.Equal(3, quest.tasks[0].amount);
		Assert.False(quest.logOpenedSinceActivation);

		SVActionSequence sequence = SVActionManager.Instance.StartSequence(new[]
		{
			new PelneVexAction { actionType = "OpenDynamicQuestSeriesActiveQuest", param1 = "dq_farm_series" },
		});
		bool done = EngineLoop.RunUntil(() => !SVActionManager.Instance.HasActiveSequence(sequence), 300);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(done, "the action did not finish");
		Assert.True(quest.logOpenedSinceActivation, "the action did not show the series' quest");
	}

	/// <summary>
	/// A series of farm quests (its stories' rewards loot tables) over the given tasks of the game
	/// data, each of weight 1, with the farm series' histories (one quest back for stories and for
	/// tasks) and level range.
	/// </summary>
	static ProtoDynamicQuestSeries FarmSeries(string id, string tuningPrefix, string[] quests, params string[] tasks)
	{
		return new ProtoDynamicQuestSeries
		{
			id = id,
			questDefinitions = Array.ConvertAll(quests, quest => new ProtoDynamicQuest { questId = quest, rewardLootTableId = "dq_farm_loot", rewardIsLootTable = true }),
			activeSeconds = 3600,
			questHistoryFilterSettingId = "dq_farm_quest_history",
			questTaskHistoryFilterSettingId = "dq_farm_task_history",
			recentContentLevelRangeSettingId = "dq_farm_level_range",
			specificTaskSources = Array.ConvertAll(tasks, task => new ProtoDynamicQuestTaskSource { taskId = task, weight = 1 }),
			dynamicTuningPrefix = tuningPrefix,
		};
	}

	/// <summary>
	/// Quest history: a series of six tasks and two stories, remembering one quest back, builds its
	/// next quest from the three tasks its retired quest did not use, and with the other story.
	/// </summary>
	[Fact]
	public void ANewQuestTakesNeitherTheTasksNorTheStoryOfTheQuestRetiredLast()
	{
		StartGame();
		string[] tasks = { "dq_task_wheat", "dq_task_corn", "dq_task_carrot", "dq_task_eggs", "dq_task_milk", "dq_task_wool" };
		DynamicQuestSeries series = new DynamicQuestSeries(FarmSeries("dq_history_series", "dq_farm_", new[] { "dq_farm_quest", "dq_farm_quest_b" }, tasks), 604800);

		ProtoQuest first = series.CreateQuest();
		series.ConfirmQuest(first, false);
		series.RetireQuest(first);
		ProtoQuest next = series.CreateQuest();

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(3, first.tasks.Length);
		Assert.NotEqual(first.id, next.id);
		HashSet<string> used = new HashSet<string>(Array.ConvertAll(first.tasks, task => task.dynamicTaskId));
		HashSet<string> left = new HashSet<string>(tasks);
		left.ExceptWith(used);
		Assert.Equal(left, new HashSet<string>(Array.ConvertAll(next.tasks, task => task.dynamicTaskId)));
	}

	/// <summary>
	/// Task quantity: a task of base 5 and multiplier 1.5 (7, floored) in a series twice as hard
	/// (14) asks for its cap, 12.
	/// </summary>
	[Fact]
	public void ATaskAsksForItsBaseTimesItsMultiplierAndTheSeriesDifficultyUpToItsCap()
	{
		StartGame();
		DynamicQuestSeries series = new DynamicQuestSeries(FarmSeries("dq_hard_series", "dq_hard_", new[] { "dq_farm_quest" }, "dq_task_hay"), 604800);

		ProtoQuest quest = series.CreateQuest();

		Assert.Empty(EngineLoop.Exceptions);
		ProtoQuestTask task = Assert.Single(quest.tasks);
		Assert.Equal("hay", task.param);
		Assert.Equal(12, task.amount);
	}

	/// <summary>
	/// Task weights: once a task is picked, the next pick weighs a task of the same category at 1
	/// and a task of another category at its source weight again.
	/// </summary>
	[Fact]
	public void AfterAPickATaskOfTheSameCategoryWeighsOne()
	{
		StartGame();
		ProtoDynamicQuestSeries seriesData = FarmSeries("dq_weight_series", "dq_farm_", new[] { "dq_farm_quest" }, "dq_task_wheat");
		DQTaskWeightCalculator weights = new DQTaskWeightCalculator(new DynamicGameStateSnapshot(), seriesData);
		ProtoDynamicQuestTask wheat = DynamicQuestHelpers.GetTaskDataForTaskId("dq_task_wheat");
		ProtoQuestTask picked = new DynamicQuestTaskBuilder(seriesData, null).BuildTask(0, wheat);

		int corn = weights.ReadjustWeightForTask(new ProtoDynamicQuestTaskSource { taskId = "dq_task_corn", weight = 6 }, DynamicQuestHelpers.GetTaskDataForTaskId("dq_task_corn"), new List<ProtoQuestTask> { picked }, picked, wheat, 1);
		int eggs = weights.ReadjustWeightForTask(new ProtoDynamicQuestTaskSource { taskId = "dq_task_eggs", weight = 6 }, DynamicQuestHelpers.GetTaskDataForTaskId("dq_task_eggs"), new List<ProtoQuestTask> { picked }, picked, wheat, 1);

		Assert.Equal(1, corn);
		Assert.Equal(6, eggs);
	}
}
