using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 55 from the player's taps: the co-op event's main dialog (the HUD's co-op button, its card's
/// open button) holds the co-op's leaderboard tab, the co-op's members ranked by their points in
/// the running challenge.
/// </summary>
public class P06LeaderboardTests : GameTest
{
	const string kCoopId = "p05_coop";

	static void RunToState(string eventId, Type state)
	{
		bool reached = EngineLoop.RunUntil(() => EventV2Manager.GetEventStateNameStatic(eventId) == state.Name, kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(reached, eventId + " did not reach " + state.Name + ": " + EventV2Manager.GetEventStateNameStatic(eventId));
	}

	static string ShownText(string path)
	{
		GameObject shown = Shown("CoopMain(Clone)");
		Assert.True(shown != null, "the co-op's main dialog is not shown");
		Transform found = shown.transform.Find(path);
		Assert.True(found != null && found.gameObject.activeInHierarchy, path + " is not shown");
		return found.GetComponent<UILabel>().text;
	}

	/// <summary>
	/// Job 55: the player joins another player's co-op from the beach club; in the running co-op
	/// challenge the player sells an offer from the main dialog's order tab; opened again, its
	/// leaderboard tab ranks both members by their points (the player first with the sale's points)
	/// and shows the player's place.
	/// </summary>
	[Fact]
	public void TheCoopsLeaderboardTabRanksItsMembers()
	{
		StartGame();
		Assert.True(EngineLoop.RunUntil(() => SVEntityChunkManager.AllEntitiesLoaded, kMaxFrames), "the entities did not load");
		RunToState(kCoopId, typeof(CoopEventV2ActiveForAllState));
		Tap(Shown("CoopEventButton"));
		Tap(Shown("CoopStartButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("CoopIntroCard(Clone)") == null, kMaxFrames), "the intro card did not close");
		P06JobTests.AnotherPlayersAlliance("5501", "Coop Neighbours");
		TapEntity(Entity("p06_beach_club"));
		GameObject dialog = P06JobTests.JoinListedAlliance(Shown("AllianceV2ManagerDialog(Clone)"));
		Assert.True(RunUntilAnswered(() => dialog.transform.Find("MyAlliance/Members/Grid").childCount == 2), "the members were not listed");
		Tap(dialog.transform.Find("CloseButton").gameObject);
		RunToState(kCoopId, typeof(CoopEventV2CoolDownState));
		SVZRuntime.Instance.CheckNow();
		RunToState(kCoopId, typeof(CoopEventV2ChallengeActiveState));

		Tap(Shown("CoopEventButton"));
		Tap(Shown("CoopOpenButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("CoopMain(Clone)") != null, kMaxFrames), "the co-op's main dialog did not open");
		foreach (string good in new[] { "wheat", "nails", "p11_jam", "p11_cheese" })
		{
			InventoryHelper.Currency.Add(good, 20, "test");
		}
		Transform sell = Shown("CoopMain(Clone)").transform.Find("Orders/Offer0/Sell");
		Assert.True(EngineLoop.RunUntil(() => sell.gameObject.activeInHierarchy, kMaxFrames), "the offer's sell button did not show");
		Tap(sell.gameObject);
		Assert.True(EngineLoop.RunUntil(() => ShownText("Orders/MyPoints") == "10", kMaxFrames), "the sale brought no points");
		Tap(Shown("CoopMain(Clone)").transform.Find("Close").gameObject);
		Assert.True(EngineLoop.RunUntil(() => Shown("CoopMain(Clone)") == null, kMaxFrames), "the co-op's main dialog did not close");

		Tap(Shown("CoopEventButton"));
		Tap(Shown("CoopOpenButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("CoopMain(Clone)") != null, kMaxFrames), "the co-op's main dialog did not open again");
		Transform grid = Shown("CoopMain(Clone)").transform.Find("Leaderboard/Members/ScrollView/Grid");
		bool listed = RunUntilAnswered(() => grid.childCount == 2);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(listed, "the leaderboard tab lists " + grid.childCount + " members");
		Assert.Equal(new[] { "#1 10 pts", "#2 0 pts" }, new[] { grid.GetChild(0), grid.GetChild(1) }.Select(cell => cell.Find("Rank").GetComponent<UILabel>().text + " " + cell.Find("Points").GetComponent<UILabel>().text));
		Assert.Equal("#1", ShownText("Leaderboard/PlayerPosition"));
	}
}
