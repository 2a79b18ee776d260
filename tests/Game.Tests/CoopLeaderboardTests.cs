using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The leaderboards from the player's taps: the co-op event's main dialog (the HUD's co-op button, its card's
/// open button) holds the co-op's leaderboard tab, the co-op's members ranked by their points in
/// the running challenge; the weekly challenge's main dialog holds the week's tournament board.
/// </summary>
public class CoopLeaderboardTests : GameTest
{
	const string kCoopId = "coop";
	const string kWeeklyId = "WeeklyChallenge_1";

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
	/// The player starts the co-op event, joins another player's co-op from the beach club and, in
	/// the running challenge, opens the co-op's main dialog.
	/// </summary>
	static void JoinTheCoopAndOpenItsMainDialog()
	{
		StartGame();
		Assert.True(EngineLoop.RunUntil(() => SVEntityChunkManager.AllEntitiesLoaded, kMaxFrames), "the entities did not load");
		RunToState(kCoopId, typeof(CoopEventV2ActiveForAllState));
		Tap(Shown("CoopEventButton"));
		Tap(Shown("CoopStartButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("CoopIntroCard(Clone)") == null, kMaxFrames), "the intro card did not close");
		SocialTests.AnotherPlayersAlliance("5501", "Coop Neighbours");
		TapEntity(Entity("beach_club"));
		GameObject dialog = SocialTests.JoinListedAlliance(Shown("AllianceV2ManagerDialog(Clone)"));
		Assert.True(RunUntilAnswered(() => dialog.transform.Find("MyAlliance/Members/Grid").childCount == 2), "the members were not listed");
		Tap(dialog.transform.Find("CloseButton").gameObject);
		RunToState(kCoopId, typeof(CoopEventV2ChallengeActiveState));

		Tap(Shown("CoopEventButton"));
		Tap(Shown("CoopOpenButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("CoopMain(Clone)") != null, kMaxFrames), "the co-op's main dialog did not open");
	}

	/// <summary>With the goods in hand, a tap on the main dialog's first offer sells it.</summary>
	static void SellTheFirstOffer()
	{
		foreach (string good in new[] { "wheat", "nails", "jam", "cheese" })
		{
			InventoryHelper.Currency.Add(good, 20, "test");
		}
		Transform sell = Shown("CoopMain(Clone)").transform.Find("Orders/Offer0/Sell");
		Assert.True(EngineLoop.RunUntil(() => sell.gameObject.activeInHierarchy, kMaxFrames), "the offer's sell button did not show");
		Tap(sell.gameObject);
	}

	/// <summary>
	/// The player joins another player's co-op from the beach club; in the running co-op
	/// challenge the player sells an offer from the main dialog's order tab; opened again, its
	/// leaderboard tab ranks both members by their points (the player first with the sale's points)
	/// and shows the player's place and the members' count; after a restart it names the other
	/// member and shows both members' levels.
	/// </summary>
	[Fact]
	public void TheCoopsLeaderboardTabRanksItsMembers()
	{
		JoinTheCoopAndOpenItsMainDialog();
		SellTheFirstOffer();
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
		Assert.Equal("Members: 2", ShownText("Leaderboard/MemberCount"));
		// The player's row shows the farm's default name.
		Assert.Equal("Sunny Acres", grid.GetChild(0).Find("Name").GetComponent<UILabel>().text);

		// After a restart the other member is named by their game data, loaded with the alliance, and
		// the members show their levels.
		GiftTests.PutSummary("5501", "Birch Farm", 7);
		RestartSynced();
		RunToState(kCoopId, typeof(CoopEventV2ChallengeActiveState));
		Tap(Shown("CoopEventButton"));
		Tap(Shown("CoopOpenButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("CoopMain(Clone)") != null, kMaxFrames), "the co-op's main dialog did not open after the restart");
		grid = Shown("CoopMain(Clone)").transform.Find("Leaderboard/Members/ScrollView/Grid");
		Assert.True(RunUntilAnswered(() => grid.childCount == 2), "the leaderboard tab lists " + grid.childCount + " members after the restart");
		Assert.Equal("Birch Farm", grid.GetChild(1).Find("Name").GetComponent<UILabel>().text);
		Assert.Equal(new[] { "Lv " + SVLevelManager.Instance.Level, "Lv 7" }, new[] { grid.GetChild(0), grid.GetChild(1) }.Select(cell => cell.Find("Level").GetComponent<UILabel>().text));
	}

	/// <summary>
	/// With the main dialog open, a sale from its order tab moves the player up its
	/// leaderboard tab once the points reach the co-op, past the member listed first.
	/// </summary>
	[Fact]
	public void TheOpenLeaderboardTabRanksThePlayerUpAfterASale()
	{
		JoinTheCoopAndOpenItsMainDialog();
		Assert.True(RunUntilAnswered(() => ShownText("Leaderboard/MemberCount") == "Members: 2"), "the leaderboard tab did not list the members");
		Assert.Equal("#2", ShownText("Leaderboard/PlayerPosition"));

		SellTheFirstOffer();
		bool moved = RunUntilAnswered(() => ShownText("Leaderboard/PlayerPosition") == "#1");
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(moved, "the player stays " + ShownText("Leaderboard/PlayerPosition") + " after the sale");
	}

	/// <summary>
	/// The tournament: the player starts the week from the HUD's weekly card and earns
	/// points on the week's tournament board; at the week's end a tap on the week's cart collects
	/// its rewards and the next week starts, which opens the weekly challenge's main dialog on the
	/// tournament's leaderboard: the board's members (the player and another player) by their
	/// scores, the first place's row with its prize.
	/// </summary>
	[Fact]
	public void TheWeeksCartOpensTheTournamentsLeaderboardWhenTheNextWeekStarts()
	{
		StartGame();
		Assert.True(EngineLoop.RunUntil(() => SVEntityChunkManager.AllEntitiesLoaded, kMaxFrames), "the entities did not load");
		RunToState(kWeeklyId, typeof(WeeklyChallengeEventV2ActiveForMeState));
		Tap(Shown("WeeklyEventButton"));
		Tap(Shown("WeeklyStartButton"));
		InventoryHelper.Currency.Add("wc_points", 50, "test");
		RunToState(kWeeklyId, typeof(WeeklyChallengeEventV2ActiveState));
		WeeklyChallengeEventV2Manager.EventContext context = EventV2Manager.GetEventContextStatic(kWeeklyId) as WeeklyChallengeEventV2Manager.EventContext;
		Assert.True(EngineLoop.RunUntil(() => context.Tournament.IsActive, kMaxFrames), "the week's tournament board did not open");
		InventoryHelper.Currency.Add("wc_points", 200, "test");
		// Another player's score on the week's board, and their summary, as their game keeps them.
		using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
		{
			string url = Legacy.Wellezo.Dravalin.WellezoConstants.DapiUrl.TrimEnd('/');
			string tier = ((RealLeaderboard)context.Tournament.Leaderboard).GetCurrentTier();
			Assert.True(http.PutAsync(url + "/leaderboards/weekly/scores/5555", new System.Net.Http.StringContent("{\"score\": \"40\", \"tier\": \"" + tier + "\"}")).Result.IsSuccessStatusCode);
			Assert.True(http.PutAsync(url + "/storage/summary/5555", new System.Net.Http.StringContent("{\"blob\": \"{\\\"SummaryData\\\": {\\\"FarmName\\\": \\\"Rival Farm\\\"}}\"}")).Result.IsSuccessStatusCode);
			// The player's points are posted to the board: another player's game reads them there.
			Assert.True(RunUntilAnswered(() => http.GetStringAsync(url + "/leaderboards/weekly?tier=" + tier).Result.Contains("\"playerId\":\"" + SVGameManager.PlayerIDString + "\",\"score\":250")), "the player's score was not posted");
		}
		try
		{
			SVTime.SetFeatureOffset(WeeklyChallengeEventV2Manager.FEATURE_TIME, 8 * SVTime.SECONDS_PER_DAY);
			RunToState(kWeeklyId, typeof(WeeklyChallengeEventV2RewardState));
			TapEntity(Entity("wc_cart"));
			bool opened = EngineLoop.RunUntil(() => Shown("WeeklyChallengeMain(Clone)") != null, kMaxFrames);
			Assert.Empty(EngineLoop.Exceptions);
			Assert.True(opened, "the weekly challenge's main dialog did not open: " + EventV2Manager.GetEventStateNameStatic(kWeeklyId));
			Transform grid = Shown("WeeklyChallengeMain(Clone)").transform.Find("Tournament/Leaderboard/Members/ScrollView/Grid");
			bool listed = RunUntilAnswered(() => grid.childCount == 2 && grid.GetChild(1).Find("Name").GetComponent<UILabel>().text == "Rival Farm");
			Assert.True(listed, "the tournament's leaderboard lists " + grid.childCount + " members");
			Assert.Equal(new[] { "#1 250 pts", "#2 40 pts" }, new[] { grid.GetChild(0), grid.GetChild(1) }.Select(cell => cell.Find("Rank").GetComponent<UILabel>().text + " " + cell.Find("Score").GetComponent<UILabel>().text));
			Assert.Equal("Prizes: 100 coins", grid.GetChild(0).Find("Prizes").GetComponent<UILabel>().text);
			// The player's row shows the farm's default name, as the co-op's board does.
			Assert.Equal("Sunny Acres", grid.GetChild(0).Find("Name").GetComponent<UILabel>().text);
			Assert.Empty(EngineLoop.Exceptions);
		}
		finally
		{
			SVTime.SetFeatureOffset(WeeklyChallengeEventV2Manager.FEATURE_TIME, 0);
		}
	}
}
