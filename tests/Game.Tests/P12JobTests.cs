using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using UnityEngine;
using Xunit;

/// <summary>
/// Quests and progression (jobs 31-40) from the start, as host/ starts the game: a scripted
/// order, levels, the daily drip, guitar picks and the cross-promo reward.
/// </summary>
public class P12JobTests : GameTest
{
	/// <summary>
	/// The game data's board of two slots whose first orders are scripted: 2 wheat for 10 coins
	/// and 3 xp, then 1 corn for 5 coins, then 1 wheat. Skipped slots wait a minute.
	/// </summary>
	const string kBoardId = "p12_board";

	/// <summary>
	/// Job 37: xp enough for level 2 raises the level, and the level-up dialog of level 2 comes up
	/// by itself (its data; a new player sees the one with the terms of service's notice),
	/// announces the level to the game's level-up listeners and awards its loot; its button closes
	/// it.
	/// </summary>
	const string kLevelUpDialog = "TOSLevelUpPopup(Clone)";

	[Fact]
	public void ReachingLevelTwoShowsTheLevelUpDialogWhichAwardsItsLoot()
	{
		StartGame();
		int announced = 0;
		SVLevelManager.LevelUp += (manager, level) => announced = level.level;
		int wheat = InventoryHelper.Currency.GetCount("wheat");

		InventoryHelper.Currency.Add("xp", PelneVexDatabase.GetProtoLevelForLevel(2).xpRequirement, "test");
		Assert.True(EngineLoop.RunUntil(() => Shown(kLevelUpDialog) != null, 60), "no level-up dialog");

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(2, SVLevelManager.Instance.Level);
		Assert.Equal(2, announced);
		Assert.Equal("2", Shown(kLevelUpDialog).transform.Find("Level").GetComponent<UILabel>().text);
		Assert.Equal(wheat + 5, InventoryHelper.Currency.GetCount("wheat"));
		Tap(Shown(kLevelUpDialog).transform.Find("Button").gameObject);
		EngineLoop.Run(30);
		Assert.Null(Shown(kLevelUpDialog));
	}

	/// <summary>
	/// Job 38: a returning player's daily drip grants the day's loot once a day.
	/// </summary>
	[Fact]
	public void TheDailyDripGrantsTheDaysLootOnceADay()
	{
		StartGame();
		int coins = InventoryHelper.Currency.GetCount("coin");

		Dictionary<string, int> loot = RUXManager.Instance.ConfirmDailyDripRewardCollect();

		Assert.Equal(30, loot["coin"]);
		Assert.Equal(coins + 30, InventoryHelper.Currency.GetCount("coin"));
		Assert.Equal(1, RUXManager.Instance.NumRewardsCollected);
		Assert.Empty(RUXManager.Instance.ConfirmDailyDripRewardCollect());
		Assert.Equal(coins + 30, InventoryHelper.Currency.GetCount("coin"));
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

	/// <summary>
	/// Job 36: for a player in the achievements experiment, the HUD's achievements button opens the
	/// castle keep on its achievements tab, which lists the achievement reached at the start as
	/// earned; a tap on its row collects it, once. The achievement progress the social layer keeps
	/// in static state is cleared first, as in a new process.
	/// </summary>
	[Fact]
	public void TheAchievementsButtonShowsAReachedAchievementAndATapCollectsIt()
	{
		WellezoMiSocial.Reset();
		PlayerPrefs.SetString("EosManager.Variants", "{\"tt_achievements\":\"Variant2\"}");
		StartGame();
		Assert.True(EngineLoop.RunUntil(() => SVAchievementManager.FirstCollectable() == "ach_first_farm", kMaxFrames), "the achievement was not reached");

		Tap(Shown("ButtonAchievements"));
		Assert.True(EngineLoop.RunUntil(() => Shown("0000") != null, 60), "the achievements list shows no row");
		Assert.NotNull(Shown("CastleKeepDialog(Clone)"));
		Tap(Shown("0000"));
		EngineLoop.Run(30);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(SVAchievementManager.Instance.IsCollected("ach_first_farm"));
		Assert.False(SVAchievementManager.Instance.Collect("ach_first_farm"));
	}

	/// <summary>
	/// Job 32: the corn delivery quest completes by itself once 5 corn come in; its completion
	/// dialog comes up, and collecting there pays its 25 coins, once.
	/// </summary>
	[Fact]
	public void ACompletedQuestsDialogComesUpAndItsRewardIsPaidOnce()
	{
		StartGame();
		Assert.True(SVQuestManager.isQuestActive("quest_corn_delivery"));
		int coins = InventoryHelper.Currency.GetCount("coin");

		InventoryHelper.Currency.Add("corn", 5, "harvest");
		Assert.True(EngineLoop.RunUntil(() => Shown("QuestComplete(Clone)") != null, 30), "no completion dialog");
		Tap(Shown("QuestComplete(Clone)").transform.Find("Collect").gameObject);
		EngineLoop.RunSeconds(2);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(SVQuestManager.isQuestCompleted("quest_corn_delivery"));
		Assert.Null(Shown("QuestComplete(Clone)"));
		Assert.Equal(coins + 25, InventoryHelper.Currency.GetCount("coin"));
		InventoryHelper.Currency.Add("corn", 5, "harvest");
		Assert.Equal(coins + 25, InventoryHelper.Currency.GetCount("coin"));
	}

	/// <summary>
	/// Jobs 32 and 33: the farm's dynamic quest series gives its quest (2 eggs) once the farm is
	/// loaded. The first harvest's quest (3 wheat) does not complete by itself: once the wheat is
	/// in, the HUD's quests button opens the quest log, whose row shows it done; a tap opens its
	/// completion dialog, and collecting there completes it, and its action opens the series'
	/// quest once the log is closed. The eggs complete the series' quest, whose completion dialog
	/// pays its loot.
	/// </summary>
	[Fact]
	public void TheQuestLogCollectsADoneQuestWhoseActionOpensTheDynamicSeriesQuest()
	{
		StartGame();
		ProtoQuest seriesQuest = null;
		Assert.True(EngineLoop.RunUntil(() => (seriesQuest = SeriesQuest()) != null, kMaxFrames), "the series built no quest");
		InventoryHelper.Currency.Add("wheat", 3, "harvest");
		Assert.True(SVQuestManager.isQuestActive("quest_first_harvest"));

		Tap(Shown("ButtonQuests"));
		Assert.True(EngineLoop.RunUntil(() => Shown("QuestLogCell_00") != null, 60), "the quest log shows no quest");
		GameObject row = null;
		foreach (QuestLogCell cell in Shown("QuestLog(Clone)").GetComponentsInChildren<QuestLogCell>())
		{
			if (cell.Quest.id == "quest_first_harvest")
			{
				row = cell.gameObject;
			}
		}
		Assert.True(row.transform.Find("Scale/Complete").gameObject.activeSelf, "the row does not show the quest done");
		Tap(row);
		Tap(Shown("QuestComplete(Clone)").transform.Find("Collect").gameObject);
		EngineLoop.RunSeconds(2);
		Assert.True(SVQuestManager.isQuestCompleted("quest_first_harvest"));
		Tap(Shown("QuestLog(Clone)").transform.Find("Close").gameObject);
		Assert.True(EngineLoop.RunUntil(() => Shown("Quest(Clone)") != null, 60), "the series' quest was not shown");
		Assert.Same(seriesQuest, Shown("Quest(Clone)").GetComponent<QuestStatusDialog>().Quest);

		int coins = InventoryHelper.Currency.GetCount("coin");
		InventoryHelper.Currency.Add("eggs", 2, "collect");
		Assert.True(EngineLoop.RunUntil(() => Shown("QuestComplete(Clone)") != null, 60), "the series' quest did not complete");
		Tap(Shown("QuestComplete(Clone)").transform.Find("Collect").gameObject);
		EngineLoop.RunSeconds(2);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(SVQuestManager.isQuestCompleted(seriesQuest.id));
		Assert.Equal(coins + 10, InventoryHelper.Currency.GetCount("coin"));
	}

	/// <summary>
	/// The farm series' quest the player has now (active or waiting), or null.
	/// </summary>
	static ProtoQuest SeriesQuest()
	{
		DynamicQuestSeries series = DynamicQuestSeriesManager.Instance.GetQuestSeriesWithId("dq_farm_series");
		return series == null ? null : series.GetActiveOrIdleQuestFromSeries();
	}
}
