using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial as a new player meets it: the tests of this class start with the tutorial
/// on (the game's switch SVQuestManager.IsFTUEDisabled off), a new game as host/ starts it.
/// </summary>
public class TutorialTests : GameTest
{
	const string kQuest = "FTUE_PHASE1_Farm";
	const string kLastQuest = "FTUE_PHASE1_Barn";

	public TutorialTests()
	{
		SVQuestManager.IsFTUEDisabled = false;
	}

	/// <summary>
	/// A new game, started as host/ starts it, up to the tutorial's forced flow.
	/// </summary>
	static void StartNewGame()
	{
		// As in a new process, the forced flow's step starts unset (not an earlier test's).
		ForcedQuestZaldeLin.validElement = null;
		ForcedQuestZaldeLin.elemType = TargetElementType.None;
		PlayerPrefs.SetInt(SVBootstrap.kFirstTimeFlag, 1);
		PlayerPrefs.Save();
		Server.GameServer.Start();
		GameScenes.Start();
		bool reached = EngineLoop.RunUntil(() => SVGameStateManager.Instance != null
			&& SVGameStateManager.Instance.CurrentState() is ForcedQuestZaldeLin
			&& SVGameManager.Instance.GameDidLoad && SVStartupManager.Finished, kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(reached, "the new game did not start the tutorial");
	}

	/// <summary>
	/// Runs until the tutorial forces a tap on the named object (a plot of the farm, the window of a
	/// rush's prompt), and returns it.
	/// </summary>
	static GameObject Forced(string name)
	{
		bool ok = EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() is ForcedQuestZaldeLin
			&& ForcedQuestZaldeLin.validElement == name && ForcedQuestZaldeLin.elemType != TargetElementType.None, kMaxFrames);
		Assert.True(ok, "the tutorial does not lead to " + name + " (it leads to " + ForcedQuestZaldeLin.validElement + ")");
		return GameObject.Find(name);
	}

	/// <summary>
	/// The forced plot tapped, the tool of its window dragged onto it, the window closed.
	/// </summary>
	static void WorkPlot(string plotName, string toolAnchor)
	{
		GameObject plot = Forced(plotName);
		TapEntity(plot);
		GameObject shown = Shown(toolAnchor);
		Assert.True(shown != null, "no " + toolAnchor + " shown");
		DragOnto(shown.GetComponentInChildren<CropToolBase>().gameObject, plot);
		FarmProductionTests.TapGround();
	}

	/// <summary>
	/// A new game starts the tutorial in the forced flow, with its message (welcoming the
	/// farm by its name). A tap off the forced plot does nothing, the HUD takes none; the player's
	/// taps follow the steps: wheat
	/// planted on both plots, (grown at once) harvested, the farmhouse's and the barn's construction
	/// rushed from their sites' prompts. The quest completes, the game is back in play with its HUD
	/// working and the message gone, and saving resumes (held while the tutorial runs): the next
	/// start loads the built farm, past the tutorial.
	/// </summary>
	[Fact]
	public void ANewGamesTutorialLeadsThePlayersTapsToTheBuiltFarm()
	{
		StartNewGame();
		Assert.True(EngineLoop.RunUntil(() => Shown("FTUE-Dialog-a(Clone)") != null, 60), "no tutorial message");
		Assert.StartsWith("Welcome to Sunny Acres!", Shown("FTUE-Dialog-a(Clone)").GetComponent<FTUENotifDialog>().BodyText.text);
		GameObject plot = Forced("Plot_01");
		TapEntity(GameObject.Find("Plot_02"));
		Assert.Null(Shown("CropSeedWindow(Clone)"));
		Assert.False(Shown("ButtonOpenMarketDialog").GetComponent<Collider>().enabled, "the HUD takes taps in the tutorial");

		WorkPlot("Plot_01", "Anchor0");
		WorkPlot("Plot_02", "Anchor0");
		WorkPlot("Plot_01", "SoloAnchor");
		WorkPlot("Plot_02", "SoloAnchor");
		Assert.Equal(GenericCropState.Idle, plot.GetComponent<GenericCropStage>().CurrentState);
		Forced("PickWindow");
		Tap(Shown("btn-action"));
		Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Construction_Farmhouse_01") == null, 60), "the farmhouse is not built");
		Forced("PickWindow");
		Tap(Shown("btn-action"));
		Assert.True(EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() is PlayState, 60), "the game is not back in play");

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(SVQuestManager.isQuestCompleted(kLastQuest));
		Assert.True(Entity("Barn_01").GetComponent<MultiStageBuilding>().Complete);
		Assert.Null(GameObject.Find("Construction_Barn_01"));
		Assert.True(Shown("ButtonOpenMarketDialog").GetComponent<Collider>().enabled, "the HUD takes no taps after the tutorial");
		Assert.True(EngineLoop.RunUntil(() => Shown("FTUE-Dialog-a(Clone)") == null, 60), "the tutorial's message stays");
		Restart();
		Assert.True(SVQuestManager.isQuestCompleted(kLastQuest));
		Assert.True(Entity("Farmhouse_01").GetComponent<MultiStageBuilding>().Complete);
	}

	/// <summary>
	/// The tutorial's part of the new farm in a saved game: its plots, empty or (planted) with wheat
	/// growing, and the farmhouse (built, or in ruins) and the barn in ruins.
	/// </summary>
	static List<object> SavedFarm(bool planted, bool farmhouseBuilt)
	{
		List<object> plots = new List<object>();
		string[] names = { "Plot_01", "Plot_02" };
		for (int i = 0; i < names.Length; i++)
		{
			Dictionary<string, object> stage = planted
				? new Dictionary<string, object> { { "state", 1L }, { "recipe", 0L }, { "startTime", SVTime.CurrentUnix() }, { "crop", "crop_wheat" } }
				: new Dictionary<string, object> { { "state", 0L }, { "recipe", -1L }, { "crop", "" } };
			plots.Add(new Dictionary<string, object> { { "id", "plot" }, { "name", names[i] }, { "x", -30L + 15L * i }, { "y", 0L }, { "z", 0L },
				{ "data", new Dictionary<string, object> { { "GenericCropStage", stage } } } });
		}
		Dictionary<string, object> farmhouse = new Dictionary<string, object> { { "id", "Farmhouse_01" }, { "x", -37L }, { "y", 0L }, { "z", 36L } };
		if (farmhouseBuilt)
		{
			farmhouse["data"] = new Dictionary<string, object> { { "MultiStageBuilding", new Dictionary<string, object> { { "complete", true } } } };
		}
		plots.Add(farmhouse);
		plots.Add(new Dictionary<string, object> { { "id", "Barn_01" }, { "x", -13L }, { "y", 0L }, { "z", 36L } });
		return plots;
	}

	/// <summary>
	/// A saved game of the tutorial's quests in the given states (1 running, 2 complete) and of the
	/// given farm entities.
	/// </summary>
	static void WriteSavedTutorial(Dictionary<string, long> questStates, List<object> entities)
	{
		Dictionary<string, object> quests = new Dictionary<string, object>();
		foreach (KeyValuePair<string, long> quest in questStates)
		{
			quests[quest.Key] = new Dictionary<string, object> { { "state", quest.Value }, { "start", 1L } };
		}
		WriteSavedGame(new Dictionary<string, object>
		{
			{ "SVInventory.currency", new Dictionary<string, object> { { "level", 1L } } },
			{ "SVQuestManager", new Dictionary<string, object> { { "quests", quests } } },
			{ "Entities", new Dictionary<string, object> { { "static", entities } } },
		});
	}

	/// <summary>
	/// A player who left the tutorial mid-way (the quit saves) comes back to it: the load enters the
	/// forced flow and the running phase's steps start again. Left with the plots planted, the
	/// planting passes, the harvest is led, then the next phase's farmhouse rush.
	/// </summary>
	[Fact]
	public void ATutorialLeftMidWayGoesOnAtTheNextStart()
	{
		WriteSavedTutorial(new Dictionary<string, long> { { kQuest, 1L } }, SavedFarm(true, false));
		StartNewGame();
		Assert.NotEqual(GenericCropState.Idle, GameObject.Find("Plot_01").GetComponent<GenericCropStage>().CurrentState);
		WorkPlot("Plot_01", "SoloAnchor");
		WorkPlot("Plot_02", "SoloAnchor");
		Forced("PickWindow");
		Assert.True(SVQuestManager.isQuestActive("FTUE_PHASE1_Farmhouse"));
		Assert.NotNull(GameObject.Find("Construction_Farmhouse_01"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Left between the rushes (the farmhouse built, its phase complete, the barn in ruins), the
	/// tutorial goes on at the next start with the barn's rush and ends in play.
	/// </summary>
	[Fact]
	public void ATutorialLeftBetweenTheRushesEndsWithTheBarnsRush()
	{
		WriteSavedTutorial(new Dictionary<string, long> { { kQuest, 2L }, { "FTUE_PHASE1_Farmhouse", 2L }, { kLastQuest, 1L } }, SavedFarm(false, true));
		StartNewGame();
		Forced("PickWindow");
		Assert.NotNull(GameObject.Find("Construction_Barn_01"));
		Tap(Shown("btn-action"));
		Assert.True(EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() is PlayState, 60), "the game is not back in play");
		Assert.True(SVQuestManager.isQuestCompleted(kLastQuest));
		Assert.True(Entity("Barn_01").GetComponent<MultiStageBuilding>().Complete);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// With the game's steps on auto play (each completes itself after a second), the planting step
	/// and the harvest step complete with their plots still to work: once the player harvests the
	/// forced plot, no completed step leads his taps any more, the game is back in play.
	/// </summary>
	[Fact]
	public void AutoCompletedPlotStepsLeadNoMoreTaps()
	{
		PlayerPrefs.SetInt(SVActionManager.kActionAuto, 1);
		PlayerPrefs.Save();
		StartNewGame();
		Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Plot_01").GetComponent<GenericCropStage>().CurrentState == GenericCropState.Grown, kMaxFrames), "the plots were not planted");
		EngineLoop.RunSeconds(2f);
		WorkPlot("Plot_01", "SoloAnchor");
		Assert.True(EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() is PlayState, 60), "a completed step still leads to " + ForcedQuestZaldeLin.validElement);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
