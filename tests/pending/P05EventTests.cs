using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Events and leaderboards (jobs 41-46) from the start, as host/ starts the game: the event
/// managers EventV2Manager creates from the game data and the states they run.
/// </summary>
public class P05EventTests : IDisposable
{
	const int kMaxFrames = 30 * 120;

	const string kWeeklyId = "WeeklyChallenge_1";

	const string kLeaderboardEventId = "p05_leaderboard_event";

	const string kPointsItem = "p05_wc_points";

	readonly string _dataPath;

	public P05EventTests()
	{
		EngineLoop.Reset();
		_dataPath = Path.Combine(Path.GetTempPath(), "p05-" + Guid.NewGuid().ToString("N"));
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
	/// Starts the game (intro already seen); addData puts game data in once it is loaded,
	/// before the managers start.
	/// </summary>
	static void StartGame(Action addData)
	{
		PlayerPrefs.SetInt(SVBootstrap.kFirstTimeFlag, 1);
		PlayerPrefs.Save();
		GameScenes.Start();
		Assert.True(EngineLoop.RunUntil(() => PelneVexDatabase.instance != null, kMaxFrames), "the game data did not load");
		addData();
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
	/// A weekly challenge running from a minute ago for thirty days, weeks of seven days, tiers
	/// at 100, 200 and 300 points.
	/// </summary>
	static void AddWeeklyChallenge()
	{
		long now = SVTime.CurrentUnix();
		ProtoWeeklyChallengeEventV2 weekly = new ProtoWeeklyChallengeEventV2();
		weekly.id = kWeeklyId;
		weekly.state = ProtoEventV2State.Live;
		weekly.startTimestamp = Constant((now - 60).ToString());
		weekly.endTimestamp = Constant((now + 30 * 86400).ToString());
		weekly.challengeTimeSeconds = 7 * 86400;
		weekly.eventPointsItemId = kPointsItem;
		weekly.thresholds = new[]
		{
			new ProtoWeeklyChallengeEventV2Threshold { tierBaseValue = Constant("100"), tierMultipliers = new[] { 1f, 2f, 3f } }
		};
		PelneVexDatabase.instance.datas[kWeeklyId] = weekly;
	}

	static WeeklyChallengeEventV2Manager.EventContext RunWeeklyToActiveForMe()
	{
		bool reached = EngineLoop.RunUntil(() => EventV2Manager.GetEventStateNameStatic(kWeeklyId) == typeof(WeeklyChallengeEventV2ActiveForMeState).Name, kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(reached, "the weekly challenge did not open for the player: " + EventV2Manager.GetEventStateNameStatic(kWeeklyId));
		return EventV2Manager.GetEventContextStatic(kWeeklyId) as WeeklyChallengeEventV2Manager.EventContext;
	}

	/// <summary>
	/// Job 45: the weekly challenge opens for everybody, then for the player; the intro's start
	/// button starts the week with its tier thresholds, and points reach the tiers.
	/// </summary>
	[Fact]
	public void StartingTheWeeklyChallengeSetsTheWeekAndItsTiers()
	{
		StartGame(AddWeeklyChallenge);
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
	/// The weekly tiers: each tier takes an equal part of the progress bar, and points between
	/// two thresholds fill their part in proportion.
	/// </summary>
	[Fact]
	public void WeeklyProgressFillsEachTierInProportion()
	{
		StartGame(AddWeeklyChallenge);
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
		StartGame(AddWeeklyChallenge);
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
	/// Job 44: a live leaderboard event starts for everybody and its building shows no stage
	/// while no stage leaderboard runs.
	/// </summary>
	[Fact]
	public void TheLeaderboardEventStartsAndItsBuildingShowsItsStage()
	{
		StartGame(() =>
		{
			long now = SVTime.CurrentUnix();
			ProtoLeaderboardEventV2 leaderboardEvent = new ProtoLeaderboardEventV2();
			leaderboardEvent.id = kLeaderboardEventId;
			leaderboardEvent.state = ProtoEventV2State.Live;
			leaderboardEvent.startTimestamp = Constant((now - 60).ToString());
			leaderboardEvent.endTimestamp = Constant((now + 86400).ToString());
			leaderboardEvent.leaderboardStages = new ProtoLeaderboardStage[0];
			PelneVexDatabase.instance.datas[kLeaderboardEventId] = leaderboardEvent;
		});
		bool reached = EngineLoop.RunUntil(() => EventV2Manager.IsEventActiveForMeStatic(kLeaderboardEventId), kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(reached, "the leaderboard event did not start: " + EventV2Manager.GetEventStateNameStatic(kLeaderboardEventId));

		GameObject building = new GameObject("LeaderboardBuilding");
		LeaderboardEventV2_BuildingViewModel viewModel = building.AddComponent<LeaderboardEventV2_BuildingViewModel>();
		viewModel.Initialize(null, kLeaderboardEventId);

		Assert.Equal("NA", viewModel.getStageName);
		Assert.True(viewModel.isStageCooldownBeforeStart);
	}
}
