using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Events and leaderboards (jobs 41 to 46) from the start, as host/ starts the game: the event
/// managers EventV2Manager creates from the game data (tools/make_protodb.py, P05 block) and the
/// states they run, reached through the view models the player's taps reach.
/// </summary>
public partial class P05JobTests : GameTest
{
	const string kWeeklyId = "WeeklyChallenge_1";

	const string kPointsItem = "p05_wc_points";

	const string kLeaderboardEventId = "p05_leaderboard_event";

	const string kConnect4Id = "p05_connect4";

	const string kCraftingId = "p05_crafting";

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

	static WeeklyChallengeEventV2Manager.EventContext RunWeeklyToActiveForMe()
	{
		RunToState(kWeeklyId, typeof(WeeklyChallengeEventV2ActiveForMeState));
		return EventV2Manager.GetEventContextStatic(kWeeklyId) as WeeklyChallengeEventV2Manager.EventContext;
	}

	/// <summary>
	/// Job 45: the weekly challenge opens for everybody, then for the player; the intro's start
	/// button starts the week with its tier thresholds, and points reach the tiers.
	/// </summary>
	[Fact]
	public void StartingTheWeeklyChallengeSetsTheWeekAndItsTiers()
	{
		StartWithEvents();
		WeeklyChallengeEventV2Manager.EventContext context = RunWeeklyToActiveForMe();
		Assert.Equal(-1, context.getTierAttained());

		GameObject motd = new GameObject("WeeklyIntro");
		WeeklyChallengeEventV2_IntroMOTDViewModel intro = motd.AddComponent<WeeklyChallengeEventV2_IntroMOTDViewModel>();
		intro.Initialize(null, context);
		intro.StartEvent();

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(typeof(WeeklyChallengeEventV2TutorialState).Name, EventV2Manager.GetEventStateNameStatic(kWeeklyId));
		Assert.Equal(new[] { 100, 200, 300 }, context.GetRewardThresholdFromSaveData);
		Assert.True(context.ChallengeEndTimestamp > SVTime.CurrentUnix());
		InventoryHelper.Currency.Add(kPointsItem, 250, "test");
		Assert.Equal(1, context.getTierAttained());
		Assert.Equal(250, WeeklyChallengeEventV2Manager.Instance.CurrentPoints);
	}

	/// <summary>
	/// Job 44: a live leaderboard event starts for everybody and its building shows no stage
	/// while no stage leaderboard runs.
	/// </summary>
	[Fact]
	public void TheLeaderboardEventStartsAndItsBuildingShowsItsStage()
	{
		StartWithEvents();
		bool reached = EngineLoop.RunUntil(() => EventV2Manager.IsEventActiveForMeStatic(kLeaderboardEventId), kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(reached, "the leaderboard event did not start: " + EventV2Manager.GetEventStateNameStatic(kLeaderboardEventId));

		GameObject building = new GameObject("LeaderboardBuilding");
		LeaderboardEventV2_BuildingViewModel viewModel = building.AddComponent<LeaderboardEventV2_BuildingViewModel>();
		viewModel.Initialize(null, kLeaderboardEventId);

		Assert.Equal("NA", viewModel.getStageName);
		Assert.True(viewModel.isStageCooldownBeforeStart);
	}

	/// <summary>
	/// Job 46: the event board's running event is found once the game has loaded, and the board's
	/// view shows that an event would be active.
	/// </summary>
	[Fact]
	public void TheEventBoardShowsTheRunningEvent()
	{
		StartWithEvents();
		Assert.NotNull(EventBoardManager.Instance);
		Assert.Equal("p05_board_event", EventBoardManager.Instance.CurrentEvent.Data.id);

		GameObject board = new GameObject("EventBoard");
		EventBoardViewModel viewModel = board.AddComponent<EventBoardViewModel>();
		EngineLoop.Step();

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(viewModel.HasWouldBeActiveEvent);
	}

	/// <summary>
	/// Job 46: the bonus chest of a running event (the leaderboard event's, collected by the
	/// player) fills as its quest counts the corn gained; a tap on the full chest completes the
	/// quest and its reward (30 coins) flies in.
	/// </summary>
	[Fact]
	public void CollectingAFullBonusChestCompletesItsQuestAndPaysItsReward()
	{
		StartWithEvents();
		Assert.True(EngineLoop.RunUntil(() => EventV2Manager.IsEventActiveForMeStatic(kLeaderboardEventId), kMaxFrames));
		GameObject bar = new GameObject("BonusQuestBar");
		EventV2_BonusQuestViewModel viewModel = bar.AddComponent<EventV2_BonusQuestViewModel>();
		viewModel.Initialize(null, EventV2Manager.GetEventContextStatic(kLeaderboardEventId));
		Assert.False(viewModel.hasCollectableBonusRewards);

		InventoryHelper.Currency.Add("corn", 5, "test");
		Assert.True(viewModel.hasCollectableBonusRewards);
		Assert.Equal(1f, viewModel.getBonusQuestProgress);
		int coins = InventoryHelper.Currency.GetCount("coins");
		viewModel.CollectBonusRewards();

		Assert.Equal(ProtoQuestState.Complete, SVQuestManager.Instance.GetQuest("p05_lb_bonus").runtimeState);
		Assert.False(viewModel.hasCollectableBonusRewards);
		bool paid = EngineLoop.RunUntil(() => InventoryHelper.Currency.GetCount("coins") == coins + 30, kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(paid, "the chest's reward did not come in: " + (InventoryHelper.Currency.GetCount("coins") - coins));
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
		Assert.True(SVQuestManager.isQuestActive("p05_cr_bonus"));
		int coins = InventoryHelper.Currency.GetCount("coins");

		InventoryHelper.Currency.Add("flour", 5, "test");

		Assert.Equal(ProtoQuestState.Complete, SVQuestManager.Instance.GetQuest("p05_cr_bonus").runtimeState);
		bool paid = EngineLoop.RunUntil(() => InventoryHelper.Currency.GetCount("coins") == coins + 25, kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(paid, "the bonus quest's reward did not come in: " + (InventoryHelper.Currency.GetCount("coins") - coins));
	}

	/// <summary>
	/// The weekly tiers: each tier takes an equal part of the progress bar, and points between
	/// two thresholds fill their part in proportion.
	/// </summary>
	[Fact]
	public void WeeklyProgressFillsEachTierInProportion()
	{
		StartWithEvents();
		WeeklyChallengeEventV2Manager.EventContext context = RunWeeklyToActiveForMe();
		context.SetRewardThresholdSaveData();

		Assert.Equal(0f, context.getTierNormalizedPointsForValue(0), 3);
		Assert.Equal(1f / 6f, context.getTierNormalizedPointsForValue(50), 3);
		Assert.Equal(0.5f, context.getTierNormalizedPointsForValue(150), 3);
		Assert.Equal(1f, context.getTierNormalizedPointsForValue(300), 3);
	}

	/// <summary>
	/// The weekly challenge's week and tiers are saved with the game and come back.
	/// </summary>
	[Fact]
	public void TheWeekIsSavedAndRestored()
	{
		StartWithEvents();
		WeeklyChallengeEventV2Manager.EventContext context = RunWeeklyToActiveForMe();
		context.SetRewardThresholdSaveData();
		context.TotalCompletions = 2;

		BlobSaveDictionary saved = context.GetBlobDataToSave();
		WeeklyChallengeEventV2Manager.EventContext restored = new WeeklyChallengeEventV2Manager.EventContext();
		restored.ProtoEventV2 = context.ProtoEventV2;
		restored.RestoreFromBlobData(Legacy.Wellezo.Dravalin.ZMiniJSON.Json.Deserialize(Legacy.Wellezo.Dravalin.ZMiniJSON.Json.Serialize(saved)) as System.Collections.Generic.Dictionary<string, object>);

		Assert.Equal(context.ChallengeStartTimestamp, restored.ChallengeStartTimestamp);
		Assert.Equal(new[] { 100, 200, 300 }, restored.GetRewardThresholdFromSaveData);
		Assert.Equal(2, restored.TotalCompletions);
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
		RunToState("p05_connect4", typeof(Connect4EventV2ActiveForAllState));
		Connect4EventV2Manager.EventContext context = EventV2Manager.GetEventContextStatic("p05_connect4") as Connect4EventV2Manager.EventContext;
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
		Assert.Equal(1, InventoryHelper.Flags.GetCount("p05_connect4_connect4_1x"));
	}

	/// <summary>
	/// An event is over once its end time has passed: the leaderboard event leaves its running
	/// state for its end, and its building no longer counts down to a stage.
	/// </summary>
	[Fact]
	public void TheLeaderboardEventEndsWhenItsTimeIsUp()
	{
		StartWithEvents();
		Assert.True(EngineLoop.RunUntil(() => EventV2Manager.IsEventActiveForMeStatic(kLeaderboardEventId), kMaxFrames));
		IEventTypeV2Context context = EventV2Manager.GetEventContextStatic(kLeaderboardEventId);

		context.EndTimestamp = SVTime.CurrentUnix() - 1;
		RunToState(kLeaderboardEventId, typeof(LeaderboardEventV2EndState));

		Assert.True(EventV2Manager.GetEventStateStatic(kLeaderboardEventId).IsEventOver);
		GameObject building = new GameObject("LeaderboardBuilding");
		LeaderboardEventV2_BuildingViewModel viewModel = building.AddComponent<LeaderboardEventV2_BuildingViewModel>();
		viewModel.Initialize(null, kLeaderboardEventId);
		Assert.False(viewModel.isStageCooldownBeforeStart);
	}

	/// <summary>
	/// Job 41: the intro's start button opens the Connect-4 board with an offer set; selling the
	/// four offers of its top row takes the goods, completes the offers and solves the set, and
	/// the board moves on to the next offer set.
	/// </summary>
	[Fact]
	public void SellingARowOfOffersSolvesTheConnect4Set()
	{
		StartWithEvents();
		RunToState(kConnect4Id, typeof(Connect4EventV2ActiveForAllState));
		Connect4EventV2Manager.EventContext context = EventV2Manager.GetEventContextStatic(kConnect4Id) as Connect4EventV2Manager.EventContext;

		GameObject motd = new GameObject("Connect4Intro");
		Connect4EventV2_IntroMOTDViewModel intro = motd.AddComponent<Connect4EventV2_IntroMOTDViewModel>();
		intro.Initialize(null, context);
		intro.StartEvent();
		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(typeof(Connect4EventV2TutorialState).Name, EventV2Manager.GetEventStateNameStatic(kConnect4Id));
		Connect4OfferSet offerSet = context.OfferSetManager.ActiveOfferSet;
		Assert.NotNull(offerSet);
		Assert.Equal(1, context.OfferSetManager.SetCount);

		InventoryHelper.Currency.Add("wheat", 10, "test");
		InventoryHelper.Currency.Add("corn", 10, "test");
		GameObject board = new GameObject("Connect4Board");
		Connect4EventV2_OrderBoardViewModel boardViewModel = board.AddComponent<Connect4EventV2_OrderBoardViewModel>();
		boardViewModel.Initialize(null, context);
		for (int x = 0; x < Connect4OfferSet.GRID_SIZE; x++)
		{
			Connect4Offer offer = offerSet.GetOfferByCoordinates(x, 0);
			Assert.Equal(Connect4OfferState.Fulfilled, offer.State);
			GameObject cell = new GameObject("Offer" + x);
			cell.transform.parent = board.transform;
			Connect4EventV2_OrderBoardOfferViewModel offerViewModel = cell.AddComponent<Connect4EventV2_OrderBoardOfferViewModel>();
			offerViewModel.Initialize(boardViewModel, offer);
			offerViewModel.OnSellClick();
			Assert.Equal(Connect4OfferState.Complete, offer.State);
		}

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(6, InventoryHelper.Currency.GetCount("wheat"));
		Assert.Equal(6, InventoryHelper.Currency.GetCount("corn"));
		Assert.Equal(1, offerSet.NumConnect4s);
		Assert.True(EngineLoop.RunUntil(() => context.OfferSetManager.SetCount == 2, kMaxFrames), "no next offer set after the solved one");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Job 43: the crafting event's intro starts its tutorial; gaining the wheat it asks for opens
	/// the first phase, and the progress tab's buy-through pays the phase's price in cash,
	/// finishes its quest and moves the event on to the phase's reward.
	/// </summary>
	[Fact]
	public void BuyingThroughACraftingPhaseFinishesItAndMovesToTheReward()
	{
		StartWithEvents();
		RunToState(kCraftingId, typeof(CraftingEventV2ActiveForAllState));
		CraftingEventV2Manager.EventContext context = EventV2Manager.GetEventContextStatic(kCraftingId) as CraftingEventV2Manager.EventContext;

		GameObject motd = new GameObject("CraftingIntro");
		CraftingEventV2_IntroMOTDViewModel intro = motd.AddComponent<CraftingEventV2_IntroMOTDViewModel>();
		// No hero's duration to show: the intro's prefab leaves its item empty.
		intro._itemId = string.Empty;
		intro.Initialize(null, context);
		intro.StartEvent();
		Assert.Equal(typeof(CraftingEventV2TutorialState).Name, EventV2Manager.GetEventStateNameStatic(kCraftingId));
		InventoryHelper.Currency.Add("wheat", 1, "test");
		RunToState(kCraftingId, typeof(CraftingEventV2ActiveState));
		Assert.True(SVQuestManager.isQuestActive("p05_cr_phase1_quest"));

		string cash = GameProtoDatabase.GetHardCostCurrencyName();
		InventoryHelper.Currency.Add(cash, 50, "test");
		int cost = context.CurrentPhase.buyThroughCost;
		Assert.Equal(10, cost);
		GameObject tab = new GameObject("CraftingProgress");
		tab.AddComponent<CraftingEventV2_GEM_ProgressViewModel>().Initialize(null, context);
		tab.SendMessage("OnPhaseBuyThroughClicked");

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(40, InventoryHelper.Currency.GetCount(cash));
		Assert.True(SVQuestManager.Instance.GetQuest("p05_cr_phase1_quest").AreTasksComplete());
		Assert.Equal(typeof(CraftingEventV2RewardState).Name, EventV2Manager.GetEventStateNameStatic(kCraftingId));
	}

	/// <summary>
	/// Job 46: on a new game (no saved part) a theme whose window holds now starts once the
	/// themed content has had its (empty) restore, and it is what the blob saves.
	/// </summary>
	[Fact]
	public void ARunningThemeStartsOnANewGame()
	{
		StartGame(() => PelneVexDatabase.instance.datas["p05_theme"] = new ProtoThemedContent { id = "p05_theme", nameLocKey = "p05_theme_name" });
		Assert.True(EngineLoop.RunUntil(() => SVEntityChunkManager.AllEntitiesLoaded, kMaxFrames), "the entities did not load");
		bool started = EngineLoop.RunUntil(() => (string)ThemedContentManager.Instance.GetBlobDataToSave()["THEME_ID"] == "p05_theme", kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(started, "the theme did not start");
	}

	const string kCoopId = "p05_coop";

	/// <summary>
	/// The co-op event's intro starts its tutorial, whose quest asks the player to join a co-op;
	/// once in one, the event waits for the server to name the challenge the co-op is on (runtime
	/// settings, asked again when the connection comes back). Returns the event's context, and its
	/// challenge tab as it was while the event waited.
	/// </summary>
	static CoopEventV2Manager.EventContext StartCoopChallenge(out CoopEventV2_ChallengeTabViewModel challenges)
	{
		StartWithEvents();
		RunToState(kCoopId, typeof(CoopEventV2ActiveForAllState));
		CoopEventV2Manager.EventContext context = EventV2Manager.GetEventContextStatic(kCoopId) as CoopEventV2Manager.EventContext;
		GameObject motd = new GameObject("CoopIntro");
		CoopEventV2_IntroMOTDViewModel intro = motd.AddComponent<CoopEventV2_IntroMOTDViewModel>();
		intro.Initialize(null, context);
		intro.OnTutorialStartClick();
		Assert.Equal(typeof(CoopEventV2TutorialState).Name, EventV2Manager.GetEventStateNameStatic(kCoopId));

		CreateAlliance("Coop Farmers");
		RunToState(kCoopId, typeof(CoopEventV2CoolDownState));
		GameObject challengeTab = new GameObject("ChallengeTab");
		challenges = challengeTab.AddComponent<CoopEventV2_ChallengeTabViewModel>();
		challenges.Initialize(null, context);
		Assert.True(challenges.isCooldownState);
		Assert.Null(context.CurrentChallenge);

		SVZRuntime.Instance.CheckNow();
		RunToState(kCoopId, typeof(CoopEventV2ChallengeActiveState));
		return context;
	}

	/// <summary>
	/// Job 42: in a co-op, the challenge the server names (none finished: the first) starts, with
	/// its goal from the co-op's members, and the player's points count for player and team on
	/// the order tab.
	/// </summary>
	[Fact]
	public void InACoopTheChallengeTheServerNamesStartsAndPointsCountForPlayerAndTeam()
	{
		CoopEventV2_ChallengeTabViewModel challenges;
		CoopEventV2Manager.EventContext context = StartCoopChallenge(out challenges);
		Assert.False(challenges.isCooldownState);
		Assert.Equal(0, context.ChallengeIndex);
		Assert.Same(context.CurrentChallenge, challenges.getCoopChallenges[0]);
		GameObject orderTab = new GameObject("OrderTab");
		CoopEventV2_OrderTabViewModel orders = orderTab.AddComponent<CoopEventV2_OrderTabViewModel>();
		orders.Initialize(null, context);
		Assert.Equal(3 * 10 * 1, orders.getCoopEventPointsGoal);
		CoopChallengeManager.Instance.AddScore(context.CurrentChallenge.id, 7);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(7, orders.getEventPoints);
		Assert.Equal(7, orders.getCoopEventPointsCurrent);
	}

	/// <summary>
	/// A challenge whose team score passes its goal is won: it ends at the next check, its reward
	/// (40 coins) flies in, the challenge tab counts it, and the event waits for the server to name
	/// the next challenge.
	/// </summary>
	[Fact]
	public void AChallengePastItsGoalIsWonAndPaysItsReward()
	{
		CoopEventV2_ChallengeTabViewModel challenges;
		CoopEventV2Manager.EventContext context = StartCoopChallenge(out challenges);
		CoopChallenge challenge = context.CurrentChallenge;
		int coins = InventoryHelper.Currency.GetCount("coins");

		CoopChallengeManager.Instance.AddScore(challenge.id, (int)challenge.goalScore + 1);
		RunToState(kCoopId, typeof(CoopEventV2CoolDownState));

		Assert.Equal(CoopChallenge.State.Ended, challenge.challengeState);
		Assert.Equal(1, challenges.getChallengesCompleted);
		Assert.Equal(0.5f, challenges.getMegaPrizeProgress);
		Assert.Equal(0, context.ChallengeIndex);
		bool paid = EngineLoop.RunUntil(() => InventoryHelper.Currency.GetCount("coins") == coins + 40, kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(paid, "the challenge's reward did not come in: " + (InventoryHelper.Currency.GetCount("coins") - coins));
	}

	/// <summary>
	/// A co-op challenge's points go to the guild's currencies at the next poll, and the team's
	/// score read back from there is the one synced.
	/// </summary>
	[Fact]
	public void TheTeamsScoreSyncsWithTheGuildsCurrency()
	{
		StartWithEvents();
		CreateAlliance("Coop Farmers");
		CoopChallenge challenge = CoopChallengeManager.Instance.CreateNewChallenge(kCoopId, "p05_coop_c1");
		Assert.Equal(CoopChallenge.State.InProgress, challenge.challengeState);
		CoopChallengeManager.Instance.AddScore(challenge.id, 7);

		EngineLoop.RunUntil(() => false, 300);
		challenge.CurrentCoopScore = 0;
		challenge.SyncCoopScore();
		bool synced = EngineLoop.RunUntil(() => challenge.CurrentCoopScore == 7, kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(synced, "the team's score was not synced: " + challenge.CurrentCoopScore);
		Assert.Equal(7, challenge.CurrentPlayerScore);
		Assert.Equal(0, challenge.lastFailedDelta);
	}
}
