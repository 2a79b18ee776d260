using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Events and leaderboards (jobs 44, 45 and 46) from the start, as host/ starts the game: the event
/// managers EventV2Manager creates from the game data (tools/make_protodb.py, P05 block) and the
/// states they run, reached through the view models the player's taps reach.
/// </summary>
public class P05JobTests : GameTest
{
	const string kWeeklyId = "WeeklyChallenge_1";

	const string kPointsItem = "p05_wc_points";

	const string kLeaderboardEventId = "p05_leaderboard_event";

	/// <summary>
	/// Starts the game; the event machines start once the world's entities are loaded.
	/// </summary>
	static void StartWithEvents()
	{
		StartGame();
		// The start loads the saved entities without SVEntityChunkManager, so nothing raises its
		// "entities loaded" notice, on which every event machine starts: each event manager hears
		// it here as it would.
		Assert.NotNull(EventV2Manager.Instance);
		if (!SVEntityChunkManager.AllEntitiesLoaded)
		{
			foreach (EventTypeV2Manager manager in EventV2Manager.Instance.GetComponentsInChildren<EventTypeV2Manager>())
			{
				manager.SendMessage("OnEntitiesLoaded");
			}
		}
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
}
