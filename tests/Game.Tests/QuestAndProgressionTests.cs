using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using UnityEngine;
using Xunit;

/// <summary>
/// Quests and progression from the start, as host/ starts the game: the player taps
/// the order board on the farm or a HUD button, or the game's own flow opens a dialog, and the
/// result lands in the game's state; and the daily drip's rule.
/// </summary>
public class QuestAndProgressionTests : GameTest
{
	/// <summary>
	/// Enough xp for level 2 raises the level, and the level-up dialog of level 2 comes up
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
	/// A player with 57 xp delivers the board's first order (3 xp): the 60 xp mark on the
	/// way to level 2 brings up the mid-level dialog by itself, with its reward (4 corn); its
	/// button closes it and the reward comes into the barn.
	/// </summary>
	[Fact]
	public void PassingAMidLevelMarkShowsTheMidLevelDialogWhoseButtonHandsOutItsReward()
	{
		StartGame();
		GameObject crate = Entity("building_orderboard").transform.Find("Slot0/Crate").gameObject;
		Assert.True(EngineLoop.RunUntil(() => Entity("building_orderboard").GetComponent<OrderboardPhysicalViewModel>().CurrentOrderModels.Length == 2, kMaxFrames), "the board shows no orders");
		InventoryHelper.Currency.Add("xp", 57, "test");
		InventoryHelper.Currency.Add("wheat", 2, "harvest");
		int corn = InventoryHelper.Currency.GetCount("corn");

		TapEntity(crate);
		GameObject dialog = null;
		Assert.True(EngineLoop.RunUntil(() => (dialog = Shown("MidLevelDialog(Clone)")) != null, 60), "no mid-level dialog");
		Assert.Equal(1, SVLevelManager.Instance.Level);
		Tap(dialog.transform.Find("Button").gameObject);
		EngineLoop.RunSeconds(5f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Null(Shown("MidLevelDialog(Clone)"));
		Assert.Equal(corn + 4, InventoryHelper.Currency.GetCount("corn"));
	}

	/// <summary>
	/// A new player's level bar on the HUD (level 1, 0 of its 100 xp, a notch for the
	/// mid-level mark); a tap on it opens the next level's preview, over which the
	/// bar stays shown; it tells of level 2, of the 60 xp to its mid-level mark (which comes first),
	/// shows what level 2 awards (5 wheat) beside the mark's reward (4 corn); its button closes it
	/// and the bar goes back to the HUD.
	/// </summary>
	[Fact]
	public void TappingTheLevelBarPreviewsTheNextLevel()
	{
		StartGame();
		GameObject bar = Shown("XpLevelBar");
		Transform hud = bar.transform.parent;
		Assert.Equal("1", bar.transform.Find("Star/Level").GetComponent<UILabel>().text);
		Assert.Equal("0/100", bar.transform.Find("Amount").GetComponent<UILabel>().text);
		Assert.Equal(1, bar.transform.Find("Bar/Notches").childCount);

		Tap(bar);
		GameObject dialog = Shown("XPLevelUpInfoDialog(Clone)");
		Assert.True(dialog != null, "no preview of the next level");
		EngineLoop.Run(5);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(bar.activeInHierarchy);
		Assert.Equal("UI Root (2D)", bar.transform.parent.name);
		Assert.Equal("On the way to level 2!", dialog.transform.Find("Title").GetComponent<UILabel>().text);
		Assert.Equal("60 more XP to the next reward.", Shown("MidLevelBody").GetComponent<UILabel>().text);
		Assert.Null(Shown("LevelUpBody"));
		LevelUpItemCell[] cells = dialog.transform.Find("TwoPaneItems").GetComponentsInChildren<LevelUpItemCell>();
		Assert.Contains(cells, cell => cell.NameLabel.text == "Wheat" && cell.AmountLabel.text == "5" && cell.AmountLabel.gameObject.activeSelf);
		MidLevelItemCell reward = dialog.transform.Find("TwoPane/Rewards").GetComponentInChildren<MidLevelItemCell>();
		Assert.Equal("4 corn", reward.Label.text);

		Tap(dialog.transform.Find("Button").gameObject);
		EngineLoop.Run(30);
		Assert.Null(Shown("XPLevelUpInfoDialog(Clone)"));
		Assert.Same(hud, bar.transform.parent);
	}

	/// <summary>
	/// Mastery: the prized cow's tend is over (a saved game, its pen on the farm); a tap on
	/// the pen opens the collect dialog, whose rewards a tap each collects (its 100 mastery points
	/// fly to the stars). The tend raises the cow to mastery level 1 (of 2), so the mastery
	/// level-up dialog shows it: one star full; its button closes it and the collect dialog, and
	/// the cow's mastery is level 1.
	/// </summary>
	[Fact]
	public void APrizedAnimalsTendThatRaisesItsMasteryShowsTheMasteryLevelUp()
	{
		Dictionary<string, object> cow = new Dictionary<string, object>
		{
			{ "id", "ruin_prized_cow" }, { "x", -40f }, { "y", 0f }, { "z", 10f },
			{ "data", new Dictionary<string, object> { { "RuinBehavior", new Dictionary<string, object> { { "state", 1L }, { "endTime", SVTime.CurrentUnix() - 10 } } } } },
		};
		WriteSavedGame(new Dictionary<string, object> { { "Entities", new Dictionary<string, object> { { "static", new List<object> { cow } } } } });
		StartGame();
		EngineLoop.RunSeconds(2f);

		TapEntity(Entity("ruin_prized_cow"));
		Assert.True(Shown("PrizedAnimalCollect(Clone)") != null, "the tap opened no collect dialog");
		EngineLoop.RunSeconds(3f);
		foreach (FarmSceneCollectReward reward in Object.FindObjectsOfType<FarmSceneCollectReward>())
		{
			if (reward.gameObject.activeInHierarchy)
			{
				Tap(reward.Button.gameObject);
			}
		}
		GameObject dialog = null;
		Assert.True(EngineLoop.RunUntil(() => (dialog = Shown("MasteryLevelUp(Clone)")) != null, 300), "no mastery level-up dialog");

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal("Your prized cow has 1 mastery star now!", dialog.transform.Find("Partial/Description").GetComponent<UILabel>().text);
		Assert.Equal(1f, dialog.transform.Find("Stars/Star1").GetComponent<UISlider>().value);
		Assert.Equal(0f, dialog.transform.Find("Stars/Star2").GetComponent<UISlider>().value);
		Tap(dialog.transform.Find("Button").gameObject);
		EngineLoop.RunSeconds(2f);
		Assert.Null(Shown("MasteryLevelUp(Clone)"));
		Assert.Null(Shown("PrizedAnimalCollect(Clone)"));
		Assert.Equal(1, Entity("ruin_prized_cow").GetComponent<RuinBehavior>().MasteryLevel);
	}

	/// <summary>
	/// The daily drip (whose MOTD a new game does not show): its collect grants the day's
	/// loot once a day.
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
	/// A lapsed player who came back yesterday (a saved game: in the returning-user flow
	/// since a day and a half, the first day's reward collected then) returns: the game opens the
	/// daily drip's card by itself; its close button closes it, and the HUD's daily drip button
	/// opens it again; a tap on its collect button pays the second day's reward (2 of the premium
	/// currency), once: the doobers that fly show it and pay nothing more; the card then tells when
	/// the next day's reward comes.
	/// </summary>
	[Fact]
	public void ALapsedPlayersReturnShowsTheDailyDripWhoseCollectPaysTheDay()
	{
		long then = SVTime.CurrentUnix() - 36 * 3600;
		Dictionary<string, object> rux = new Dictionary<string, object>
		{
			{ "lap", then }, { "lits", new List<object> { then } }, { "nds", 1L },
		};
		WriteSavedGame(new Dictionary<string, object> { { "RUXManager", rux } });
		StartGame();
		GameObject card = null;
		Assert.True(EngineLoop.RunUntil(() => (card = Shown("RUXMOTD(Clone)")) != null, 60), "no daily drip card");
		Tap(card.transform.Find("Close").gameObject);
		EngineLoop.Run(30);
		Assert.Null(Shown("MotdMainDialog(Clone)"));
		Tap(Shown("ButtonDailyDrip"));
		Assert.True(EngineLoop.RunUntil(() => (card = Shown("RUXMOTD(Clone)")) != null, 60), "the HUD's button did not open the card");
		int cash = InventoryHelper.Currency.GetCount("cash");
		GameObject collect = card.transform.Find("ScalerDummy/Content/CollectButton").gameObject;

		Tap(collect);
		EngineLoop.RunSeconds(5);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(cash + 2, InventoryHelper.Currency.GetCount("cash"));
		Assert.Equal(2, RUXManager.Instance.NumRewardsCollected);
		Assert.False(collect.activeSelf);
		Assert.Matches("^Next reward in (8639[0-9]|86400) s$", card.transform.Find("ScalerDummy/Content/NextReward/NextIn").GetComponent<UILabel>().text);
	}

	/// <summary>
	/// The HUD's quests button opens the quest log, whose achievements button closes it and
	/// opens the castle keep on its achievements tab, which lists the achievement reached at the
	/// start as earned; a tap on its row collects it (10 coins), a second tap gives nothing; its
	/// close button leaves. The achievement progress the social layer keeps in static state is
	/// cleared first, as in a new process.
	/// </summary>
	[Fact]
	public void TheQuestLogsAchievementsButtonShowsAReachedAchievementAndATapCollectsIt()
	{
		WellezoMiSocial.Reset();
		StartGame();
		Assert.True(EngineLoop.RunUntil(() => SVAchievementManager.FirstCollectable() == "ach_first_farm", kMaxFrames), "the achievement was not reached");
		int coins = InventoryHelper.Currency.GetCount("coin");

		Tap(Shown("ButtonQuests"));
		Assert.True(EngineLoop.RunUntil(() => Shown("QuestLog(Clone)") != null, 60), "no quest log");
		Tap(Shown("QuestLog(Clone)").transform.Find("ButtonAchievements").gameObject);
		EngineLoop.Run(60);
		Assert.Null(Shown("QuestLog(Clone)"));
		Assert.NotNull(Shown("CastleKeepDialog(Clone)"));
		Tap(Shown("0000"));
		EngineLoop.Run(30);
		Tap(Shown("0000"));
		EngineLoop.RunSeconds(5);
		Tap(Shown("CastleKeepDialog(Clone)").transform.Find("CloseButton").gameObject);
		EngineLoop.RunSeconds(1f);
		Assert.Null(Shown("CastleKeepDialog(Clone)"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(SVAchievementManager.Instance.IsCollected("ach_first_farm"));
		Assert.Equal(coins + 10, InventoryHelper.Currency.GetCount("coin"));
	}

	/// <summary>
	/// A player the server has in variant 3 of tt_achievements taps the castle keep, which
	/// opens on its achievements; a tap on the reached achievement's row pays its other loot (20
	/// coins).
	/// </summary>
	[Fact]
	public void TheCastleKeepsAchievementPaysItsOtherLootInVariantThree()
	{
		WellezoMiSocial.Reset();
		System.Environment.SetEnvironmentVariable("GAME_SERVER_EXPERIMENTS", "tt_achievements=3");
		try
		{
			StartGame();
		}
		finally
		{
			System.Environment.SetEnvironmentVariable("GAME_SERVER_EXPERIMENTS", null);
		}
		Assert.True(EngineLoop.RunUntil(() => SVAchievementManager.FirstCollectable() == "ach_first_farm", kMaxFrames), "the achievement was not reached");
		int coins = InventoryHelper.Currency.GetCount("coin");

		TapEntity(Entity("castle_keep"));
		Assert.True(EngineLoop.RunUntil(() => Shown("0000") != null, 60), "the castle keep shows no achievement");
		Tap(Shown("0000"));
		EngineLoop.RunSeconds(5);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(3, CastleKeepDialog.AchievementVariant);
		Assert.True(SVAchievementManager.Instance.IsCollected("ach_first_farm"));
		Assert.Equal(coins + 20, InventoryHelper.Currency.GetCount("coin"));
	}

	/// <summary>
	/// The corn delivery quest completes by itself once 5 corn come in; its completion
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
	/// A quest's market item reward (2 wheat boosts, added to the corn delivery quest's
	/// data) is granted as many times as the reward says when its completion dialog is collected.
	/// </summary>
	[Fact]
	public void AQuestsMarketItemRewardIsGrantedItsAmount()
	{
		StartGame(() =>
		{
			ProtoQuest quest = (ProtoQuest)PelneVexDatabase.instance.datas["quest_corn_delivery"];
			quest.rewards = new List<ProtoQuestReward>(quest.rewards) { new ProtoQuestReward { item = "boost_fast_wheat", amount = 2 } }.ToArray();
		});

		InventoryHelper.Currency.Add("corn", 5, "harvest");
		Assert.True(EngineLoop.RunUntil(() => Shown("QuestComplete(Clone)") != null, 30), "no completion dialog");
		Tap(Shown("QuestComplete(Clone)").transform.Find("Collect").gameObject);
		EngineLoop.RunSeconds(2);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(2, InventoryHelper.GrantedMarketItems.GetCount("boost_fast_wheat"));
	}

	/// <summary>
	/// The farm's dynamic quest series gives its quest (2 eggs) once the farm is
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
		Assert.Empty(EngineLoop.Exceptions);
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
	/// The series' quest (2 eggs) completes and pays its loot, and it stays shown for its
	/// hour (its row in the quest log counts it down), kept over a restart; its hour does not start again when the log shows it after a
	/// restart: an hour on, the next start retires it and the series gives its next quest.
	/// </summary>
	[Fact]
	public void TheDynamicSeriesGoesOnOverRestarts()
	{
		StartGame();
		ProtoQuest seriesQuest = null;
		Assert.True(EngineLoop.RunUntil(() => (seriesQuest = SeriesQuest()) != null, kMaxFrames), "the series built no quest");
		int coins = InventoryHelper.Currency.GetCount("coin");
		InventoryHelper.Currency.Add("eggs", 2, "collect");
		Assert.True(EngineLoop.RunUntil(() => Shown("QuestComplete(Clone)") != null, 60), "the series' quest did not complete");
		Tap(Shown("QuestComplete(Clone)").transform.Find("Collect").gameObject);
		EngineLoop.RunSeconds(2);
		Assert.Equal(coins + 10, InventoryHelper.Currency.GetCount("coin"));
		Tap(Shown("ButtonQuests"));
		Assert.True(EngineLoop.RunUntil(() => Shown("QuestLogCell_00") != null, 60), "the quest log shows no quest");
		UILabel countdown = null;
		foreach (QuestLogCell cell in Shown("QuestLog(Clone)").GetComponentsInChildren<QuestLogCell>())
		{
			if (cell.Quest.id == seriesQuest.id)
			{
				countdown = cell.CountdownTimeLabel;
			}
		}
		EngineLoop.Run(1);
		Assert.True(countdown.gameObject.activeInHierarchy, "the completed quest's row shows no countdown");
		Assert.NotEmpty(countdown.text);
		RestartSynced();

		seriesQuest = SVQuestManager.Instance.GetQuest(seriesQuest.id);
		Assert.True(SVQuestManager.isQuestCompleted(seriesQuest.id));
		seriesQuest.runtimeStartTime -= 3660;
		Tap(Shown("ButtonQuests"));
		Assert.True(EngineLoop.RunUntil(() => Shown("QuestLogCell_00") != null, 60), "the quest log shows no quest");
		RestartSynced();

		Assert.True(EngineLoop.RunUntil(() => SeriesQuest() != null, kMaxFrames), "the series gave no next quest");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The series' quest, not done, runs out of time while the quest log shows it: its row's timer
	/// tells that the next one comes soon, as its notice does.
	/// </summary>
	[Fact]
	public void ADynamicQuestRunOutInTheLogSaysComingSoon()
	{
		StartGame();
		ProtoQuest seriesQuest = null;
		Assert.True(EngineLoop.RunUntil(() => (seriesQuest = SeriesQuest()) != null, kMaxFrames), "the series built no quest");
		Tap(Shown("ButtonQuests"));
		Assert.True(EngineLoop.RunUntil(() => Shown("QuestLogCell_00") != null, 60), "the quest log shows no quest");
		QuestLogCell row = null;
		foreach (QuestLogCell cell in Shown("QuestLog(Clone)").GetComponentsInChildren<QuestLogCell>())
		{
			if (cell.Quest.id == seriesQuest.id)
			{
				row = cell;
			}
		}
		seriesQuest.runtimeStartTime -= seriesQuest.durationSeconds + 1;
		EngineLoop.Run(2);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(row.transform.Find("Scale/ComingSoon").gameObject.activeSelf, "the row shows no coming-soon notice");
		Assert.Equal("Coming soon", row.TimerTimeLabel.text);
	}

	/// <summary>
	/// The farm series' quest the player has now (active or waiting), or null.
	/// </summary>
	static ProtoQuest SeriesQuest()
	{
		DynamicQuestSeries series = DynamicQuestSeriesManager.Instance.GetQuestSeriesWithId("dq_farm_series");
		return series == null ? null : series.GetActiveOrIdleQuestFromSeries();
	}

	/// <summary>
	/// The order board stands on the new farm with the board's orders in its slots; with
	/// the 2 wheat of the first order harvested, a tap on the slot's crate delivers it: the wheat
	/// goes, its 10 coins come. The slot's next order asks for wheat the player lacks: a tap then
	/// opens the out-of-resource dialog, which prices the wheat in cash. A tap on the other slot's trash skips its order (corn,
	/// which the player lacks): the slot shows its wait of a minute for its next, with nothing paid.
	/// </summary>
	[Fact]
	public void TappingAnOrdersCrateOnTheBoardDeliversItAndItsTrashSkipsIt()
	{
		StartGame();
		GameObject crate = Entity("building_orderboard").transform.Find("Slot0/Crate").gameObject;
		Assert.True(EngineLoop.RunUntil(() => Entity("building_orderboard").GetComponent<OrderboardPhysicalViewModel>().CurrentOrderModels.Length == 2, kMaxFrames), "the board shows no orders");
		Order skipped = OrderboardManager.Instance.GetOrders("farm_orders")[1];
		TapEntity(Entity("building_orderboard").transform.Find("Slot1/Trash").gameObject);
		Assert.True(skipped.IsInSkipCooldown, "the trash did not skip the order");
		Assert.Matches("^Next order in (59|60) s$", Entity("building_orderboard").transform.Find("Slot1/States/Skipped/TimeLeft").GetComponent<UILabel>().text);
		Assert.Same(skipped, OrderboardManager.Instance.GetOrders("farm_orders")[1]);
		InventoryHelper.Currency.Add("wheat", 2, "harvest");
		int coins = InventoryHelper.Currency.GetCount("coin");

		TapEntity(crate);
		EngineLoop.Run(60);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(0, InventoryHelper.Currency.GetCount("wheat"));
		Assert.Equal(coins + 10, InventoryHelper.Currency.GetCount("coin"));
		TapEntity(crate);
		OutOfResourceDialog missing = Shown("OutOfResourceDialog(Clone)").GetComponent<OutOfResourceDialog>();
		Assert.Equal("1", missing.CostLabel.text);
		Assert.Equal("1", missing.AmountLabel.text);
	}

	/// <summary>
	/// A player past the tutorial's quests (its phases) whose farmhouse is still in ruins (a saved game;
	/// the tutorial on, as for a real player) sees it being rebuilt (two hours): a guitar pick
	/// counting down floats over its construction site; a tap on the pick offers the fast finish,
	/// whose button pays the premium currency and finishes the farmhouse.
	/// </summary>
	[Fact]
	public void TheGuitarPickOverAConstructionOffersItsFastFinish()
	{
		SVQuestManager.IsFTUEDisabled = false;
		Dictionary<string, object> questDone = new Dictionary<string, object> { { "state", (long)ProtoQuestState.Complete } };
		Dictionary<string, object> farmhouse = new Dictionary<string, object> { { "id", "Farmhouse_01" }, { "x", -37L }, { "y", 0L }, { "z", 36L } };
		WriteSavedGame(new Dictionary<string, object>
		{
			{ "SVQuestManager", new Dictionary<string, object> { { "quests", new Dictionary<string, object> { { "FTUE_PHASE1_Farm", questDone },
				{ "FTUE_PHASE1_Farmhouse", questDone }, { "FTUE_PHASE1_Barn", questDone } } } } },
			{ "Entities", new Dictionary<string, object> { { "static", new List<object> { farmhouse } } } },
		});
		StartGame();
		GameObject site = null;
		Assert.True(EngineLoop.RunUntil(() => (site = Shown("Construction_Farmhouse_01")) != null, 30 * 5), "the farmhouse's construction site is not shown");
		List<SVGuitarPick> picks = null;
		Assert.True(EngineLoop.RunUntil(() => (picks = SVGuitarPickManager.Instance.GetPicksAttachedToObject(site)).Count > 0, 60), "no pick over the site");
		SVGuitarPick pick = picks[0];
		Assert.False(pick.IsReady());
		string premium = GameProtoDatabase.GetHardCostCurrencyName();
		InventoryHelper.Currency.Add(premium, 50, "test");
		int cash = InventoryHelper.Currency.GetCount(premium);

		Tap(pick.gameObject);
		Tap(Shown("btn-action"));
		EngineLoop.RunSeconds(5f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(InventoryHelper.Currency.GetCount(premium) < cash, "the fast finish cost nothing");
		Assert.True(Entity("Farmhouse_01").GetComponent<MultiStageBuilding>().Complete);
		Assert.True(site == null, "the construction site is still on the farm");
	}

	/// <summary>
	/// Two shared rewards earned in the partner game while the game is in the background (25
	/// coins and 2 cash), which the reward service keeps for the player, are fetched when it comes
	/// back (not read from the saved game): the HUD's shared rewards button opens
	/// their card, which asks for the Facebook sign-in the rewards need. The player first declines
	/// Facebook's login (the collect stays hidden, nothing is granted), then connects; the card opened
	/// again shows the collect, which opens the redeem dialog; its collect redeems both rewards at the
	/// reward service, and each shows in a grant dialog in turn. With nothing left, the card shows
	/// no collect.
	/// </summary>
	[Fact]
	public void TheSharedRewardsCardCollectsTheRewardsOnceSignedInToFacebook()
	{
		StartGame();
		foreach (Dictionary<string, object> reward in SharedRewards())
		{
			Server.GameServer.ShareReward(SVGameManager.PlayerIDString, reward);
		}
		EngineLoop.Pause(true);
		EngineLoop.Pause(false);
		Assert.True(RunUntilAnswered(() => VilleRewardManager.Instance.EarnedSharedRewards.Count == 2), "the rewards were not fetched");
		int coins = InventoryHelper.Currency.GetCount("coin");
		int cash = InventoryHelper.Currency.GetCount("cash");
		GameObject card = OpenSharedRewardsCard();
		Assert.False(card.transform.Find("ActiveGroup").gameObject.activeSelf);
		Facebook.Unity.FB.PlayerDeclines = true;
		Tap(card.transform.Find("FBGroup/ConnectButton").gameObject);
		EngineLoop.Run(30);
		Assert.False(SocialManager.IsFacebookAuthenticated);
		Assert.False(card.transform.Find("ActiveGroup").gameObject.activeSelf);
		Tap(card.transform.Find("FBGroup/ConnectButton").gameObject);
		Assert.True(RunUntilAnswered(() => SocialManager.IsFacebookAuthenticated), "no Facebook session");
		Tap(card.transform.Find("Close").gameObject);
		Assert.True(EngineLoop.RunUntil(() => Shown("MotdMainDialog(Clone)") == null, 60), "the card stayed");

		Tap(OpenSharedRewardsCard().transform.Find("ActiveGroup/CollectButton").gameObject);
		GameObject redeem = Shown("SharedRewardRedeemDialog(Clone)");
		Assert.True(redeem != null, "no redeem dialog");
		Assert.Equal(2, redeem.GetComponentsInChildren<SharedRewardSlot>().Length);
		Tap(redeem.transform.Find("RewardGroup/CollectButton").gameObject);
		for (int i = 0; i < 2; i++)
		{
			GameObject dialog = null;
			Assert.True(RunUntilAnswered(() => (dialog = Shown("SharedRewardGrantDialog(Clone)")) != null && Shown("SharedRewardGroup") != null), "no grant dialog");
			EngineLoop.Run(2);
			Tap(dialog.transform.Find("SharedRewardGroup/OneButton").gameObject);
			Assert.True(EngineLoop.RunUntil(() => dialog == null, 60), "the grant dialog stayed");
		}
		Assert.Null(Shown("SharedRewardGrantDialog(Clone)"));
		Assert.Null(Shown("SharedRewardRedeemDialog(Clone)"));
		Tap(Shown("SharedRewardOnBoard(Clone)").transform.Find("Close").gameObject);
		EngineLoop.Run(30);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Empty(VilleRewardManager.Instance.EarnedSharedRewards);
		Assert.Equal(coins + 25, InventoryHelper.Currency.GetCount("coin"));
		Assert.Equal(cash + 2, InventoryHelper.Currency.GetCount("cash"));
		Assert.True(OpenSharedRewardsCard().transform.Find("ComingSoonGroup").gameObject.activeSelf);
	}

	static GameObject OpenSharedRewardsCard()
	{
		Tap(Shown("ButtonSharedRewards"));
		GameObject card = null;
		Assert.True(EngineLoop.RunUntil(() => (card = Shown("SharedRewardOnBoard(Clone)")) != null, 60), "no shared rewards card");
		return card;
	}

	/// <summary>
	/// The shared rewards' rule: the reward service redeems a shared reward once; the same reward redeemed
	/// again gives nothing and stays waiting.
	/// </summary>
	[Fact]
	public void ASharedRewardIsRedeemedOnceAtTheRewardService()
	{
		StartGame();
		Server.GameServer.ShareReward(SVGameManager.PlayerIDString, (Dictionary<string, object>)SharedRewards()[0]);
		EngineLoop.Pause(true);
		EngineLoop.Pause(false);
		Assert.True(RunUntilAnswered(() => VilleRewardManager.Instance.EarnedSharedRewards.Count == 1), "the reward was not fetched");
		int coins = InventoryHelper.Currency.GetCount("coin");

		Assert.True(Redeem());
		Assert.Empty(VilleRewardManager.Instance.EarnedSharedRewards);
		Assert.Equal(coins + 25, InventoryHelper.Currency.GetCount("coin"));
		VilleRewardManager.Instance.EarnedSharedRewards.Add(VilleReward.FromJson((Dictionary<string, object>)SharedRewards()[0]));
		Assert.True(Redeem());

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Single(VilleRewardManager.Instance.EarnedSharedRewards);
		Assert.Equal(coins + 25, InventoryHelper.Currency.GetCount("coin"));
	}

	static bool Redeem()
	{
		bool? redeemed = null;
		VilleRewardManager.Instance.RedeemAllSharedRewards(success => redeemed = success);
		Assert.True(RunUntilAnswered(() => redeemed != null), "the reward service did not answer");
		EngineLoop.Run(2);
		return redeemed.Value;
	}

	/// <summary>
	/// The rewards the partner game shared: 25 coins and 2 cash.
	/// </summary>
	static List<object> SharedRewards()
	{
		return new List<object>
		{
			new Dictionary<string, object> { { "appKey", "FVCE" }, { "id", "coin" }, { "quantity", 25L } },
			new Dictionary<string, object> { { "appKey", "FVCE" }, { "id", "cash" }, { "quantity", 2L } },
		};
	}
}
