using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Events and leaderboards from the start, as host/ starts the game: the event
/// managers EventV2Manager creates from the game data (tools/make_protodb.py), reached
/// by the player's taps on the HUD's event buttons and the dialogs they open.
/// </summary>
public class EventTests : GameTest
{
	const string kConnect4Id = "connect4";

	const string kCraftingId = "crafting";

	const string kCoopId = "coop";

	const string kWeeklyId = "WeeklyChallenge_1";

	/// <summary>
	/// Starts the game; the event machines start once the world's entities are loaded.
	/// </summary>
	static void StartWithEvents()
	{
		StartGame();
		Assert.NotNull(EventV2Manager.Instance);
		Assert.True(EngineLoop.RunUntil(() => SVEntityChunkManager.AllEntitiesLoaded, kMaxFrames), "the entities did not load");
	}

	static void RunToState(string eventId, Type state)
	{
		bool reached = EngineLoop.RunUntil(() => EventV2Manager.GetEventStateNameStatic(eventId) == state.Name, kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(reached, eventId + " did not reach " + state.Name + ": " + EventV2Manager.GetEventStateNameStatic(eventId));
	}

	/// <summary>
	/// The shown child of a shown object, by name.
	/// </summary>
	static GameObject ShownChild(string parent, string child)
	{
		GameObject shown = Shown(parent);
		Assert.True(shown != null, parent + " is not shown");
		Transform found = shown.transform.Find(child);
		return found != null ? found.gameObject : null;
	}

	/// <summary>
	/// The HUD's Connect-4 button shows the event's intro card; its start button starts the
	/// event and opens its board, whose offers show their item and sell only once the player holds
	/// their goods. A sale's points count toward the phase's goal on the board. Selling the four
	/// offers of the top row takes the goods and solves the set, and
	/// the first points end the event's tutorial; the set's prize box opens with a tap (it leaves the
	/// inventory), and a tap on each of its rewards collects it.
	/// </summary>
	[Fact]
	public void SellingARowOfOffersFromTheBoardSolvesTheConnect4Set()
	{
		StartWithEvents();
		RunToState(kConnect4Id, typeof(Connect4EventV2ActiveForAllState));

		Tap(Shown("Connect4EventButton"));
		Tap(Shown("Connect4StartButton"));
		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(typeof(Connect4EventV2TutorialState).Name, EventV2Manager.GetEventStateNameStatic(kConnect4Id));
		Assert.NotNull(Shown("Connect4Main(Clone)"));
		Assert.True(EngineLoop.RunUntil(() => Shown("Connect4IntroCard(Clone)") == null, kMaxFrames), "the intro card did not close");
		Connect4EventV2Manager.EventContext context = EventV2Manager.GetEventContextStatic(kConnect4Id) as Connect4EventV2Manager.EventContext;
		Connect4OfferSet offerSet = context.OfferSetManager.ActiveOfferSet;
		Assert.False(ShownChild("Offer0", "Sell").activeSelf, "an offer sells without its goods");
		InventoryHelper.Currency.Add("wheat", 10, "test");
		InventoryHelper.Currency.Add("corn", 10, "test");
		EngineLoop.Run(2);
		Assert.Equal("2/2", ShownChild("Offer0", "Amount").GetComponent<UILabel>().text);

		Tap(ShownChild("Offer0", "Sell"));
		RunToState(kConnect4Id, typeof(Connect4EventV2ActiveState));
		Assert.Equal("5", ShownChild("Connect4Main(Clone)", "Board/Points").GetComponent<UILabel>().text);
		Assert.Equal("5/500", ShownChild("Connect4Main(Clone)", "Board/Phase/Count").GetComponent<UILabel>().text);
		for (int x = 1; x < Connect4OfferSet.GRID_SIZE; x++)
		{
			Tap(ShownChild("Offer" + x, "Sell"));
		}

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(6, InventoryHelper.Currency.GetCount("wheat"));
		Assert.Equal(6, InventoryHelper.Currency.GetCount("corn"));
		Assert.Equal(1, offerSet.NumConnect4s);

		PrizeBoxV2Connect4Dialog box = null;
		// The next phase's quest shows its intro, the tutorial's quest its completion; the box opens
		// once both are closed.
		Assert.True(EngineLoop.RunUntil(() => Shown("QuestIntro(Clone)") != null, kMaxFrames), "the next phase's quest did not show");
		Tap(ShownChild("QuestIntro(Clone)", "Continue"));
		Assert.True(EngineLoop.RunUntil(() => Shown("QuestComplete(Clone)") != null, kMaxFrames), "the tutorial's quest did not complete");
		Tap(ShownChild("QuestComplete(Clone)", "Collect"));
		Assert.True(EngineLoop.RunUntil(() => (box = UnityEngine.Object.FindObjectOfType<PrizeBoxV2Connect4Dialog>()) != null, kMaxFrames), "the set's prize box did not open");
		Assert.Equal(6 + 3, InventoryHelper.Currency.GetCount("wheat"));
		Tap(box.PrizeBoxV2Click.gameObject);
		Assert.True(EngineLoop.RunUntil(() => box.LabelCollectRewards.activeSelf, kMaxFrames), "the box's rewards were not revealed");
		foreach (FarmSceneCollectReward reward in box.BronzeRewardGroup.transform.parent.GetComponentsInChildren<FarmSceneCollectReward>())
		{
			Tap(reward.Button.gameObject);
		}
		Assert.True(EngineLoop.RunUntil(() => box == null, kMaxFrames), "the prize box dialog did not close");
		Assert.Equal(0, InventoryHelper.Currency.GetCount("connect4_prize_box"));

		// The board opens again from the HUD, and its close button closes it.
		Tap(Shown("Connect4EventButton"));
		Tap(Shown("Connect4StartButton"));
		Tap(ShownChild("Connect4Main(Clone)", "Close"));
		Assert.True(EngineLoop.RunUntil(() => Shown("Connect4Main(Clone)") == null, kMaxFrames), "the board did not close");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// A player below the level of every Connect-4 offer set opens the board from the HUD: it
	/// shows, with no set on it.
	/// </summary>
	[Fact]
	public void TheConnect4BoardOpensWhileNoOfferSetIsForThePlayersLevel()
	{
		StartGame(() => ((ProtoConnect4OfferSet)PelneVexDatabase.instance.datas["c4_set1"]).minLevel = 2);
		RunToState(kConnect4Id, typeof(Connect4EventV2ActiveForAllState));

		Tap(Shown("Connect4EventButton"));
		Tap(Shown("Connect4StartButton"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.NotNull(Shown("Connect4Main(Clone)"));
	}

	/// <summary>
	/// The HUD's crafting button shows the event's intro card, whose start button starts the
	/// tutorial and opens the event's main dialog (the phase's reward, the event's time left); the
	/// wheat the tutorial asks for opens the first phase, the progress tab's buy-through pays the
	/// phase in cash, and the reward dialog's collect pays the phase's reward (25 coins) and opens
	/// the second phase; the second, the last, goes through the event's end sequence to its reward
	/// (its name, told as the event's last), whose collect completes the event.
	/// </summary>
	[Fact]
	public void BuyingThroughTheCraftingPhasesAndCollectingTheirRewardsCompletesTheEvent()
	{
		StartWithEvents();
		RunToState(kCraftingId, typeof(CraftingEventV2ActiveForAllState));
		string cash = GameProtoDatabase.GetHardCostCurrencyName();
		InventoryHelper.Currency.Add(cash, 50, "test");

		Tap(Shown("CraftingEventButton"));
		Tap(Shown("CraftingStartButton"));
		Assert.Equal(typeof(CraftingEventV2TutorialState).Name, EventV2Manager.GetEventStateNameStatic(kCraftingId));
		Assert.Equal("This phase's reward: 25 coins", ShownChild("CraftingMain(Clone)", "Progress/Phase").GetComponent<UILabel>().text);
		Assert.Equal(SVTime.SecondsAsFormattedString(EventV2Manager.getEventV2EndTime(kCraftingId) - SVTime.CurrentUnix(), 2), ShownChild("CraftingMain(Clone)", "Progress/TimeLeft").GetComponent<UILabel>().text);
		Assert.False(ShownChild("CraftingMain(Clone)", "Progress/PhaseBuyThrough").activeSelf, "the phase's buy-through shows in the tutorial");
		InventoryHelper.Currency.Add("wheat", 1, "test");
		RunToState(kCraftingId, typeof(CraftingEventV2ActiveState));
		Assert.True(SVQuestManager.isQuestActive("cr_phase1_quest"));

		Tap(ShownChild("CraftingMain(Clone)", "Progress/PhaseBuyThrough"));
		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(40, InventoryHelper.Currency.GetCount(cash));
		Assert.Equal(typeof(CraftingEventV2RewardState).Name, EventV2Manager.GetEventStateNameStatic(kCraftingId));
		if (Shown("CraftingCollect") == null)
		{
			Tap(ShownChild("CraftingMain(Clone)", "Close"));
		}
		Assert.True(EngineLoop.RunUntil(() => Shown("CraftingCollect") != null, kMaxFrames), "the phase's reward dialog did not open");
		Assert.Equal("25 coins", Shown("RewardName").GetComponent<UILabel>().text);
		int coins = InventoryHelper.Currency.GetCount("coin");

		Tap(Shown("CraftingCollect"));

		RunToState(kCraftingId, typeof(CraftingEventV2ActiveState));
		Assert.True(SVQuestManager.isQuestActive("cr_phase2_quest"));
		Assert.True(EngineLoop.RunUntil(() => InventoryHelper.Currency.GetCount("coin") == coins + 25, kMaxFrames), "the phase's reward did not come in");
		Assert.Empty(EngineLoop.Exceptions);

		// The last phase bought through, the event's end sequence waits for the next wheat; then
		// the last reward's collect completes the event.
		if (Shown("CraftingMain(Clone)") == null)
		{
			Tap(Shown("CraftingEventButton"));
			Tap(Shown("CraftingStartButton"));
		}
		Tap(ShownChild("CraftingMain(Clone)", "Progress/PhaseBuyThrough"));
		RunToState(kCraftingId, typeof(CraftingEventV2EndSequenceState));
		InventoryHelper.Currency.Add("wheat", 1, "test");
		RunToState(kCraftingId, typeof(CraftingEventV2RewardState));
		if (Shown("CraftingCollect") == null)
		{
			Tap(ShownChild("CraftingMain(Clone)", "Close"));
		}
		Assert.True(EngineLoop.RunUntil(() => Shown("CraftingCollect") != null, kMaxFrames), "the last phase's reward dialog did not open");
		Assert.Equal("25 coins", Shown("RewardName").GetComponent<UILabel>().text);
		Assert.True(Shown("LastPhase") != null, "the last phase's reward is not told as the event's last");
		Tap(Shown("CraftingCollect"));
		RunToState(kCraftingId, typeof(CraftingEventV2CompleteState));
	}

	/// <summary>
	/// The event board stands on the new farm; the HUD's event board button pans the camera
	/// to it and opens its dialog on the running event, which shows the corn gained against the
	/// milestone being worked on (the first, 10, passed: 12 of 50); its close button closes it. A
	/// tap on the board itself opens the dialog too.
	/// </summary>
	[Fact]
	public void TheEventBoardShowsTheRunningEventsProgress()
	{
		StartWithEvents();
		GameObject board = Entity("event_board");
		Assert.NotNull(board);
		Assert.True(EngineLoop.RunUntil(() => EventBoardManager.Instance.CurrentEvent != null, kMaxFrames), "no running board event");
		InventoryHelper.Currency.Add("corn", 12, "test");

		Tap(Shown("EventBoardButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("EventBoardDialog(Clone)") != null, kMaxFrames), "the event board dialog did not open");
		EngineLoop.Run(2);
		Assert.Equal("12/50", ShownChild("EventBoardDialog(Clone)", "Progress").GetComponent<UILabel>().text);
		Tap(Shown("EventBoardClose"));
		Assert.True(EngineLoop.RunUntil(() => Shown("EventBoardDialog(Clone)") == null, kMaxFrames), "the event board dialog did not close");

		TapEntity(board);
		Assert.True(EngineLoop.RunUntil(() => Shown("EventBoardDialog(Clone)") != null, kMaxFrames), "a tap on the board did not open its dialog");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The HUD's weekly challenge button shows the week's intro card; its start button starts
	/// the player's week (its tutorial ends with the first points, which come with bread made in the
	/// kitchen), whose tiers the week's points
	/// reach, and the points are the player's score on the week's tournament board (the weekly
	/// leaderboard); the week ends on its own clock.
	/// </summary>
	[Fact]
	public void StartingTheWeekFromItsCardPutsItsPointsOnTheTournamentBoard()
	{
		StartWithEvents();
		RunToState(kWeeklyId, typeof(WeeklyChallengeEventV2ActiveForMeState));

		Tap(Shown("WeeklyEventButton"));
		Tap(Shown("WeeklyStartButton"));
		Assert.Equal(typeof(WeeklyChallengeEventV2TutorialState).Name, EventV2Manager.GetEventStateNameStatic(kWeeklyId));
		Assert.True(EngineLoop.RunUntil(() => Shown("WeeklyIntroCard(Clone)") == null, kMaxFrames), "the intro card did not close");

		// Bread made in the kitchen (its ingredient dragged onto it, rushed and collected) brings
		// the week's first points with it.
		InventoryHelper.Currency.Add("wheat", 2, "test");
		InventoryHelper.Currency.Add(GameProtoDatabase.GetHardCostCurrencyName(), 20, "test");
		TapEntity(Entity("workshop_kitchen"));
		EngineLoop.RunSeconds(2f);
		UICamera.Drag(Shown("CraftingIngredientCell(Clone)"), new Vector2(200f, 0f));
		EngineLoop.RunSeconds(1f);
		Tap(ShownChild("CraftingDialog(Clone)", "Slots/Slot0/btn-rush"));
		EngineLoop.RunSeconds(3f);
		Assert.Equal(50, InventoryHelper.Currency.GetCount("wc_points"));
		Tap(Shown("btn-close"));
		RunToState(kWeeklyId, typeof(WeeklyChallengeEventV2ActiveState));
		WeeklyChallengeEventV2Manager.EventContext context = EventV2Manager.GetEventContextStatic(kWeeklyId) as WeeklyChallengeEventV2Manager.EventContext;
		Assert.Equal(new[] { 100, 200, 300 }, context.GetRewardThresholdFromSaveData);
		Assert.True(EngineLoop.RunUntil(() => context.Tournament.IsActive, kMaxFrames), "the week's tournament board did not open");

		InventoryHelper.Currency.Add("wc_points", 200, "test");

		Assert.Equal(1, context.getTierAttained());
		Assert.Equal(250, LeaderboardManager.Instance.GetLeaderboardById("weekly_tournament").GetPlayerScore());
		Assert.Empty(EngineLoop.Exceptions);

		// A week later on the week's clock, the week ends (once the board's final scores are in);
		// a tap on the week's cart collects its rewards, and the tournament's first place pays.
		try
		{
			SVTime.SetFeatureOffset(WeeklyChallengeEventV2Manager.FEATURE_TIME, 8 * SVTime.SECONDS_PER_DAY);
			RunToState(kWeeklyId, typeof(WeeklyChallengeEventV2RewardState));
			int coins = InventoryHelper.Currency.GetCount("coin");

			TapEntity(Entity("wc_cart"));

			Assert.True(EngineLoop.RunUntil(() => InventoryHelper.Currency.GetCount("coin") == coins + 100, kMaxFrames),
				"the tournament's first place paid no 100 coins: " + (InventoryHelper.Currency.GetCount("coin") - coins) + ", " + EventV2Manager.GetEventStateNameStatic(kWeeklyId));
			Assert.Empty(EngineLoop.Exceptions);

			// The week's 250 points are kept in the score history; with a next week of 150 points
			// (a bronze week) the average score is that of the two weeks.
			Assert.Equal(250, context.GetWeeklyHistory().TotalScore);
			context.AddWeeklyHistory(150, 0);
			Assert.Equal(200, context.GetWeeklyHistory().AverageScore);
		}
		finally
		{
			SVTime.SetFeatureOffset(WeeklyChallengeEventV2Manager.FEATURE_TIME, 0);
		}
	}

	/// <summary>
	/// The leaderboard event's building stands on the new farm and shows the stage the
	/// player takes part in (its stage's leaderboard, the weekly board, once that board runs); a tap
	/// on it opens the event's main dialog.
	/// </summary>
	[Fact]
	public void TheLeaderboardEventsBuildingShowsItsStageAndOpensTheEvent()
	{
		StartWithEvents();
		GameObject building = Entity("lb_building");
		Assert.NotNull(building);
		UILabel stage = building.transform.Find("StageName").GetComponent<UILabel>();
		Assert.True(EngineLoop.RunUntil(() => string.Equals(stage.text, "weekly_tournament", StringComparison.OrdinalIgnoreCase), kMaxFrames), "the building shows no stage: " + stage.text);

		TapEntity(building);

		Assert.True(EngineLoop.RunUntil(() => Shown("LeaderboardMain(Clone)") != null, kMaxFrames), "the event's main dialog did not open");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The HUD's theme button opens the running theme's phases on its active phase, with its
	/// title; the phase's buy button pays its price in cash (6) and finishes the phase's tasks, which
	/// its task list shows.
	/// </summary>
	[Fact]
	public void CompletingTheThemesPhaseFromItsDialogPaysCashAndFinishesItsTasks()
	{
		StartWithEvents();
		Assert.Equal("theme", ThemedContentManager.GetActiveThemeId());
		Assert.True(SVQuestManager.isQuestActive("theme_phase1"));
		string cash = GameProtoDatabase.GetHardCostCurrencyName();
		InventoryHelper.Currency.Add(cash, 50, "test");

		Tap(Shown("ThemeButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("ThemePhaseBuy") != null, kMaxFrames), "the theme's dialog did not open");
		EngineLoop.Run(2);
		Assert.Equal("Harvest festival: corn", Shown("PhaseTitle").GetComponent<UILabel>().text);
		Tap(Shown("ThemePhaseBuy"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(44, InventoryHelper.Currency.GetCount(cash));
		Assert.True(SVQuestManager.Instance.GetQuest("theme_phase1").AreTasksComplete());
		Assert.Equal("30 / 30", Shown("ThemedContentMain(Clone)").transform.Find("Progress/Tasks/ScrollView/Grid").GetChild(0).Find("Progress").GetComponent<UILabel>().text);
	}

	/// <summary>
	/// The leaderboard event's main dialog (a tap on its building) holds the event's bonus
	/// chest; once its quest has counted the corn gained (the chest shows the points toward its
	/// goal), a tap on the chest completes the quest and
	/// its reward (30 coins) flies in.
	/// </summary>
	[Fact]
	public void CollectingTheFullBonusChestPaysItsReward()
	{
		StartWithEvents();
		Assert.True(EngineLoop.RunUntil(() => EventV2Manager.IsEventActiveForMeStatic("leaderboard_event"), kMaxFrames), "the leaderboard event did not start");
		int coins = InventoryHelper.Currency.GetCount("coin");
		TapEntity(Entity("lb_building"));
		Assert.True(EngineLoop.RunUntil(() => Shown("BonusCollect") != null, kMaxFrames), "the event's main dialog did not open");
		InventoryHelper.Currency.Add("corn", 5, "test");
		EngineLoop.Run(2);
		Assert.Equal("5/5", ShownChild("LeaderboardMain(Clone)", "BonusChest/Points").GetComponent<UILabel>().text);

		Tap(Shown("BonusCollect"));

		Assert.Equal(ProtoQuestState.Complete, SVQuestManager.Instance.GetQuest("lb_bonus").runtimeState);
		bool paid = EngineLoop.RunUntil(() => InventoryHelper.Currency.GetCount("coin") == coins + 30, kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(paid, "the chest's reward did not come in: " + (InventoryHelper.Currency.GetCount("coin") - coins));
	}

	/// <summary>
	/// The HUD's co-op button shows the event's intro card, whose start button starts its
	/// tutorial (join a co-op); once the player is in a co-op, the server names the challenge the
	/// co-op is on (the runtime settings, asked again when the alliance changes), and the first
	/// starts. The
	/// card's open button shows the event's main dialog with the co-op's points toward the
	/// challenge's goal (days times points a day times members) and the challenge merchant's
	/// offers: one sells once the player holds its goods, which it takes, and its points raise the
	/// player's and the co-op's; an offer of another item takes its slot. After a restart the
	/// offers show their items, and two more sales pay their points and refill their slots.
	/// </summary>
	[Fact]
	public void JoiningACoopFromTheEventsCardStartsTheChallengeTheServerNames()
	{
		StartWithEvents();
		RunToState(kCoopId, typeof(CoopEventV2ActiveForAllState));

		Tap(Shown("CoopEventButton"));
		Tap(Shown("CoopStartButton"));
		Assert.Equal(typeof(CoopEventV2TutorialState).Name, EventV2Manager.GetEventStateNameStatic(kCoopId));
		Assert.True(EngineLoop.RunUntil(() => Shown("CoopIntroCard(Clone)") == null, kMaxFrames), "the intro card did not close");
		CreateAlliance("Coop Farmers");
		RunToState(kCoopId, typeof(CoopEventV2ChallengeActiveState));

		Tap(Shown("CoopEventButton"));
		Tap(Shown("CoopOpenButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("CoopMain(Clone)") != null, kMaxFrames), "the co-op's main dialog did not open");
		Assert.True(RunUntilAnswered(() => ShownChild("CoopMain(Clone)", "Orders/Offer0/Points").GetComponent<UILabel>().text == "+10"), "the merchant's offer is worth " + ShownChild("CoopMain(Clone)", "Orders/Offer0/Points").GetComponent<UILabel>().text);
		Assert.Equal("0/30", ShownChild("CoopMain(Clone)", "Orders/CoopPoints").GetComponent<UILabel>().text);
		Assert.False(ShownChild("CoopMain(Clone)", "Orders/Offer0/Sell").activeInHierarchy, "an offer sells without its goods");
		string[] goods = { "wheat", "nails", "jam", "cheese" };
		foreach (string good in goods)
		{
			InventoryHelper.Currency.Add(good, 20, "test");
		}

		SellOffer("10");

		RestartSynced();
		RunToState(kCoopId, typeof(CoopEventV2ChallengeActiveState));
		Tap(Shown("CoopEventButton"));
		Tap(Shown("CoopOpenButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("CoopMain(Clone)") != null, kMaxFrames), "the co-op's main dialog did not open after the restart");
		SellOffer("20");
		SellOffer("30");
	}

	/// <summary>
	/// Sells the main dialog's offer of the most goods (the first of equals): the goods its icon
	/// shows go by the amount it shows, the player's and the co-op's points come to the points
	/// given, and the slot shows its new offer, of another item. The new offer's random draws are
	/// fixed so that it asks for another amount than the sold one (wheat's five or two).
	/// </summary>
	static void SellOffer(string points)
	{
		Func<int, int> amount = i => int.Parse(ShownChild("CoopMain(Clone)", "Orders/Offer" + i + "/Amount").GetComponent<UILabel>().text.Substring(1));
		Assert.True(EngineLoop.RunUntil(() => ShownChild("CoopMain(Clone)", "Orders/Offer0/Sell").activeInHierarchy && ShownChild("CoopMain(Clone)", "Orders/Offer1/Sell").activeInHierarchy, kMaxFrames), "the offers' sell buttons did not show");
		string slot = "Orders/Offer" + (amount(1) > amount(0) ? 1 : 0);
		EventV2_OfferSlotViewModel offer = ShownChild("CoopMain(Clone)", slot).GetComponent<EventV2_OfferSlotViewModel>();
		UILabel amountLabel = ShownChild("CoopMain(Clone)", slot + "/Amount").GetComponent<UILabel>();
		// The icon its binder shows.
		string sold = offer.getIcon;
		string good = sold.Replace("icon_", "");
		int held = InventoryHelper.Currency.GetCount(good);
		int asked = int.Parse(amountLabel.text.Substring(1));
		UnityEngine.Random.seed = 2;

		Tap(ShownChild("CoopMain(Clone)", slot + "/Sell"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(held - asked == InventoryHelper.Currency.GetCount(good), "the offer's icon " + sold + " and amount x" + asked + " are not what it took");
		bool scored = EngineLoop.RunUntil(() => ShownChild("CoopMain(Clone)", "Orders/CoopPoints").GetComponent<UILabel>().text == points + "/30", kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(scored, "the co-op's points did not rise: " + ShownChild("CoopMain(Clone)", "Orders/CoopPoints").GetComponent<UILabel>().text);
		Assert.Equal(points, ShownChild("CoopMain(Clone)", "Orders/MyPoints").GetComponent<UILabel>().text);
		Assert.NotEqual(sold, offer.getIcon);
		Assert.Equal("x" + offer.getOfferAmount, amountLabel.text);
	}

	/// <summary>
	/// A co-op challenge the server names at the next start (the player joined a co-op and the
	/// game went to the background before it answered) starts once the player's alliance is known:
	/// its goal counts the co-op's member (3 days of 10 points), not 0, and the theme's merchant
	/// deals its offers (two: the third slot is hidden), which the next start keeps.
	/// </summary>
	[Fact]
	public void AChallengeStartedAtTheNextStartTakesItsGoalFromTheCoop()
	{
		StartWithEvents();
		RunToState(kCoopId, typeof(CoopEventV2ActiveForAllState));
		Tap(Shown("CoopEventButton"));
		Tap(Shown("CoopStartButton"));
		CreateAlliance("Coop Farmers");
		EngineLoop.Pause(true);

		Restart();

		RunToState(kCoopId, typeof(CoopEventV2ChallengeActiveState));
		Tap(Shown("CoopEventButton"));
		Tap(Shown("CoopOpenButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("CoopMain(Clone)") != null, kMaxFrames), "the co-op's main dialog did not open");
		Assert.True(RunUntilAnswered(() => ShownChild("CoopMain(Clone)", "Orders/Offer0/Points").GetComponent<UILabel>().text == "+10"), "the merchant's offer is worth " + ShownChild("CoopMain(Clone)", "Orders/Offer0/Points").GetComponent<UILabel>().text);
		Assert.Equal("0/30", ShownChild("CoopMain(Clone)", "Orders/CoopPoints").GetComponent<UILabel>().text);
		EngineLoop.Pause(true);
		Restart();

		RunToState(kCoopId, typeof(CoopEventV2ChallengeActiveState));
		Tap(Shown("CoopEventButton"));
		Tap(Shown("CoopOpenButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("CoopMain(Clone)") != null, kMaxFrames), "the co-op's main dialog did not open");
		Assert.Equal("+10", ShownChild("CoopMain(Clone)", "Orders/Offer0/Points").GetComponent<UILabel>().text);
		Assert.False(ShownChild("CoopMain(Clone)", "Orders/Offer2").activeSelf, "the slot with no offer is shown");
	}

	/// <summary>
	/// A bonus quest that starts on its own (the crafting event's) needs no tap: once its task is
	/// done (five flour) it completes, and its reward (25 coins) flies in.
	/// </summary>
	[Fact]
	public void AnAutomaticBonusQuestCompletesAndPaysOnItsOwn()
	{
		StartWithEvents();
		RunToState(kCraftingId, typeof(CraftingEventV2ActiveForAllState));
		Assert.True(SVQuestManager.isQuestActive("cr_bonus"));
		int coins = InventoryHelper.Currency.GetCount("coin");

		InventoryHelper.Currency.Add("flour", 5, "test");

		Assert.Equal(ProtoQuestState.Complete, SVQuestManager.Instance.GetQuest("cr_bonus").runtimeState);
		bool paid = EngineLoop.RunUntil(() => InventoryHelper.Currency.GetCount("coin") == coins + 25, kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(paid, "the bonus quest's reward did not come in: " + (InventoryHelper.Currency.GetCount("coin") - coins));
	}

	/// <summary>
	/// The Connect-4 board's rule: three completed offers of a line make its fourth offer hot,
	/// and completing that one solves the set on that line, with it as the final offer; the
	/// line is counted in the player's flags.
	/// </summary>
	[Fact]
	public void TheFourthOfferOfALineIsHotAndSolvesTheSet()
	{
		StartWithEvents();
		RunToState(kConnect4Id, typeof(Connect4EventV2ActiveForAllState));
		Connect4EventV2Manager.EventContext context = EventV2Manager.GetEventContextStatic(kConnect4Id) as Connect4EventV2Manager.EventContext;
		context.OfferSetManager.GetNextOfferSet();
		Connect4OfferSet offerSet = context.OfferSetManager.ActiveOfferSet;

		for (int x = 0; x < Connect4OfferSet.GRID_SIZE - 1; x++)
		{
			offerSet.GetOfferByCoordinates(x, Connect4OfferSet.GRID_SIZE - 1 - x).Complete();
		}
		Connect4Offer last = offerSet.GetOfferByCoordinates(Connect4OfferSet.GRID_SIZE - 1, 0);
		Assert.True(last.IsHot);
		Assert.Equal(0, offerSet.NumConnect4s);

		last.Complete();

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(1, offerSet.NumConnect4s);
		Assert.True(offerSet.IsComplete);
		Assert.Same(last, offerSet.FinalOffer);
		Assert.Equal(1, InventoryHelper.Flags.GetCount("connect4_connect4_1x"));
	}

	/// <summary>
	/// A player who leaves their co-op resets the co-op event, which then waits quietly for the
	/// next co-op (no trigger the reset can't take, frame after frame); the co-op joined from the
	/// event's card starts its challenge.
	/// </summary>
	[Fact]
	public void LeavingTheCoopResetsTheEventWithoutErrors()
	{
		StartWithEvents();
		RunToState(kCoopId, typeof(CoopEventV2ActiveForAllState));
		bool left = false;
		CreateAlliance("Coop Farmers").Leave(result => left = true);

		Assert.True(EngineLoop.RunUntil(() => left, kMaxFrames), "the leave was not answered");
		EngineLoop.Run(60);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(typeof(CoopEventV2ResetState).Name, EventV2Manager.GetEventStateNameStatic(kCoopId));
		Tap(Shown("CoopEventButton"));
		Tap(Shown("CoopJoinButton"));
		CreateAlliance("Second Farmers");
		RunToState(kCoopId, typeof(CoopEventV2ChallengeActiveState));
	}
}
