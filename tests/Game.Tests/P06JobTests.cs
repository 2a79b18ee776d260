using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wellezo.Dravalin.Services.Graph;
using Xunit;

/// <summary>
/// The social jobs (47-55) from the start: the game starts the way host/ starts it, reaches the
/// play state, and each job's entry runs through the game's code to its result, the server
/// stand-in answering the requests. They wait in tests/pending until the start reaches play
/// with the player signed in (the graph and guild services need the session).
/// </summary>
public class P06JobTests : GameTest
{
	/// <summary>
	/// Job 47: a friend code entered in the invite dialog sends a friend invite to the player it
	/// names; the player's own code sends none (a player cannot befriend themselves).
	/// </summary>
	[Fact]
	public void FriendCodeEnteredSendsAnInvite()
	{
		StartGame();
		GraphManager graph = GraphManager.Instance;
		string pid = SVGameManager.PlayerIDString;
		Assert.Equal(pid, GraphManager.FriendCodeManager.PidFromCode(graph.FriendCodes.GetMyDisplayFriendCode()));

		EnterFriendCodeViewModel viewModel = new GameObject("EnterFriendCode").AddComponent<EnterFriendCodeViewModel>();
		UIInput input = new GameObject("Code").AddComponent<UIInput>();
		input.value = graph.FriendCodes.GetMyDisplayFriendCode();
		viewModel.InviteFriend(input);
		Assert.False(viewModel.IsBusy);
		Assert.False(graph.Invites.SentInviteTo(pid));

		const string other = "123456789";
		input.value = GraphManager.FriendCodeManager.CodeFromPid(other);
		viewModel.InviteFriend(input);
		Assert.True(EngineLoop.RunUntil(() => !viewModel.IsBusy, kMaxFrames), "the invite got no answer");
		Assert.True(graph.Invites.SentInviteTo(other));
	}

	/// <summary>
	/// Job 48: a visit to a neighbour whose farm the server does not hold starts loading it, fails,
	/// and leaves the player at home, free to visit again.
	/// </summary>
	[Fact]
	public void VisitToAFarmTheServerLacksLeavesThePlayerHome()
	{
		StartGame();
		Assert.True(EngineLoop.RunUntil(() => NeighborVisitManager.VisitsAllowed() && FriendAppendBlobManager.Instance.doneSpinningUp, kMaxFrames), "visits never opened");
		Friend neighbour = new Friend(new Dictionary<string, string> { { "playerId", "987654321" }, { "zid", "987654321" }, { "name", "Neighbour" } });
		// The first pass of the seeds' payout opens visits a little after the farm is up.
		Assert.True(EngineLoop.RunUntil(() => { NeighborVisitManager.Instance.VisitFriend(neighbour); return SVGameManager.VisitModeLoading; }, kMaxFrames), "the visit did not start");
		Assert.True(EngineLoop.RunUntil(() => !SVGameManager.VisitModeLoading, kMaxFrames), "the neighbour's farm never answered");
		Assert.False(SVGameManager.VisitMode);
		Assert.True(NeighborVisitManager.VisitsAllowed());
	}

	/// <summary>
	/// Job 49: without a Facebook session no gift is sent and none waits to be accepted.
	/// </summary>
	[Fact]
	public void GiftsNeedAFacebookSession()
	{
		StartGame();
		bool? sent = null;
		FacebookGiftingManager.Instance.SendGifts(new List<string> { "1234" }, (ok, to) => sent = ok);
		Assert.False(sent.Value);
		Assert.False(FacebookGiftingManager.Instance.AnyGiftsToAccept());
	}

	/// <summary>
	/// Job 51: a private message sent to a player's conversation reaches the server, and the
	/// messenger reading that conversation gets it back; the player's own message counts as read.
	/// </summary>
	[Fact]
	public void PrivateMessageIsReadBack()
	{
		StartGame();
		string me = SVConversationManager.ConversationCompatibleUserId;
		SVPrivateMessenger messenger = new SVPrivateMessenger("pm_{0}", SVPrivateMessenger.FetchHistoryMode.Last50Messages, () => me);
		bool answered = false;
		string error = "no answer";
		messenger.SendMessageTo(me, "hello neighbour", new Dictionary<string, object> { { "kind", "note" } }, e => { error = e; answered = true; });
		Assert.True(EngineLoop.RunUntil(() => answered, kMaxFrames), "the message got no answer");
		Assert.Null(error);

		Assert.True(EngineLoop.RunUntil(() =>
		{
			messenger.Update();
			return messenger.Conversation != null && messenger.Conversation.ReceivedMessages.Count > 0;
		}, kMaxFrames), "the conversation's history did not arrive");
		SVConversationMessage message = messenger.Conversation.ReceivedMessages.Single();
		Assert.Equal("hello neighbour", message.Text);
		Assert.Equal(me, message.FromZid);
		Assert.Equal("note", message.Meta["kind"]);
		Assert.Equal(0, messenger.Conversation.GetNewMessageCount());
	}

	/// <summary>
	/// Job 52: a bottle bought in the boosts shop (an offer's card, then its confirmation) opens
	/// into a scroll; the scroll sent to the player's alliance becomes a boost for the whole
	/// alliance (it fills a slot of the boosts panel and wheat sells for more) once the alliance's
	/// market is read, until it is cancelled.
	/// </summary>
	[Fact]
	public void BoostSentToTheAllianceAppliesUntilCancelled()
	{
		StartGame();
		SVInventory currency = SVPlayer.Instance.GetInventory("currency");
		currency.Add("coin", 10, "earned");
		SocialBoostBuyViewModel shop = new GameObject("SocialBoostBuy").AddComponent<SocialBoostBuyViewModel>();
		shop.Initialize(null);
		SocialBoostBuyCardViewModel card = new GameObject("BuyCard").AddComponent<SocialBoostBuyCardViewModel>();
		card.Initialize(shop, shop.BuyCards[0]);
		card.OnClickBuy();
		UnityEngine.Object.FindObjectOfType<SocialBoostBuyConfirmViewModel>().OnClickBuy();
		SocialBoostsViewModel panel = new GameObject("SocialBoosts").AddComponent<SocialBoostsViewModel>();
		EngineLoop.Step();
		BoostConfig scroll = Assert.Single(panel.AllBoosts);
		Assert.Equal(1, currency.GetCount(scroll.Data.item));

		P06SocialBoostTests.JoinNewAlliance();
		SocialBoostActivationViewModel send = new GameObject("BoostActivation").AddComponent<SocialBoostActivationViewModel>();
		send.Initialize(null, scroll);
		send.ActivateBoost();
		Assert.True(EngineLoop.RunUntil(() => !send.IsActivating, kMaxFrames), "the boost got no answer");
		Assert.Equal(0, currency.GetCount(scroll.Data.item));
		AllianceMarketV2Manager.Instance.Refresh();
		Assert.True(EngineLoop.RunUntil(() => scroll.IsBoostActive(), kMaxFrames), "the alliance's boost did not apply");
		Assert.True(panel.ActiveBoosts[0].HasBoost);
		Assert.Equal(12, BoostManager.ApplyBoost(10, BoostModifierType.BonusSellCoins, "wheat"));

		SocialBoostManager.Instance.CancelBoost(((SocialBoostConfig)scroll).MarketItem);
		Assert.False(scroll.IsBoostActive());
		Assert.Equal(10, BoostManager.ApplyBoost(10, BoostModifierType.BonusSellCoins, "wheat"));
	}

	/// <summary>
	/// Job 53: the social center's inbox, once asked for, holds the news entry and counts no
	/// unread messages when nothing arrived.
	/// </summary>
	[Fact]
	public void InboxHoldsTheNewsEntry()
	{
		StartGame();
		SocialCenterCacheManager cache = SocialCenterCacheManager.Instance;
		cache.CheckUpdateInboxList();
		Assert.True(cache.AreInboxMessagesLoaded());
		Assert.Contains(cache.GetInboxMessages(), m => m is NewsInboxMessage);
		Assert.Equal(0, cache.GetUnreadInboxMessageCount());
	}

	/// <summary>
	/// Job 53: the invited player's thanks dialog grants its reward on the first tap only.
	/// </summary>
	[Fact]
	public void InviteThanksRewardIsGrantedOnce()
	{
		StartGame();
		SVInventory currency = SVPlayer.Instance.GetInventory("currency");
		int before = currency.GetCount("speedseed");
		Invitesv2_InviteThanksDialogViewModel dialog = new GameObject("InviteThanks").AddComponent<Invitesv2_InviteThanksDialogViewModel>();
		dialog.OnCTAClick();
		dialog.OnCTAClick();
		Assert.Equal(before + dialog.GetInviteThanksLootAmount, currency.GetCount("speedseed"));
	}

	/// <summary>
	/// Job 54: with no Twitter account on the device the tweet is not sent.
	/// </summary>
	[Fact]
	public void TweetWithoutAnAccountIsNotSent()
	{
		StartGame();
		bool? sent = null;
		TwitterManager.Instance.SendCustomTweet("hello", ok => sent = ok, null);
		EngineLoop.Run(5);
		Assert.False(sent ?? false);
	}

	/// <summary>
	/// Job 55: a league's reward follows the player's placement (ranks counted from 0 against the
	/// rewards' ranks from 1); a placement the league names no reward for gets the last place's.
	/// </summary>
	[Fact]
	public void LeagueRewardFollowsThePlacement()
	{
		StartGame();
		ProtoRealLeaderboard data = new ProtoRealLeaderboard { id = "weekly", leaderboardServerKey = "weekly", periodSeconds = 7 * 24 * 3600, durationSeconds = 7 * 24 * 3600 };
		PeriodicLeaderboard leaderboard = (PeriodicLeaderboard)LeaderboardManager.ConstructLeaderboardWithData(data);
		ProtoRealLeague league = new ProtoRealLeague
		{
			id = "bronze",
			numParticipants = 30,
			rewards = new[]
			{
				new ProtoRealLeagueReward { id = "first", rank = 1, lootTableId = "bronze_first" },
				new ProtoRealLeagueReward { id = "second", rank = 2, lootTableId = "bronze_second" },
				new ProtoRealLeagueReward { id = "rest", rank = 30, lootTableId = "bronze_rest" },
			},
		};
		Assert.Equal("bronze_first", leaderboard.GetRewardsForLeagueAndPlacement(league, 0));
		Assert.Equal("bronze_second", leaderboard.GetRewardsForLeagueAndPlacement(league, 1));
		Assert.Equal("bronze_rest", leaderboard.GetRewardsForLeagueAndPlacement(league, 5));
		Assert.Null(leaderboard.GetRewardsForLeagueAndPlacement(league, -1));
	}

	/// <summary>
	/// Job 55: the weekly board opens once the game has loaded, and refreshing it brings in the
	/// score another player keeps on the server for the player's tier.
	/// </summary>
	[Fact]
	public void LeaderboardRefreshBringsInTheServersScores()
	{
		StartGame();
		LeaderboardManager manager = LeaderboardManager.Instance;
		RealLeaderboard leaderboard = null;
		Assert.True(EngineLoop.RunUntil(() => (leaderboard = manager.GetLeaderboardById("p06_weekly") as RealLeaderboard) != null && leaderboard.IsInitialized, kMaxFrames), "the board did not open");

		using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
		{
			var body = new System.Net.Http.StringContent("{\"score\": \"40\", \"tier\": \"" + leaderboard.GetCurrentTier() + "\"}");
			Assert.True(client.PutAsync(Legacy.Wellezo.Dravalin.WellezoConstants.DapiUrl + "/leaderboards/weekly/scores/555", body).Result.IsSuccessStatusCode);
		}
		bool? refreshed = null;
		leaderboard.RefreshScores(ok => refreshed = ok);
		Assert.True(EngineLoop.RunUntil(() => refreshed != null, kMaxFrames), "the refresh got no answer");
		Assert.True(refreshed.Value);
		BaseLeaderboardMember other = leaderboard.GetMembers().First();
		Assert.Equal("555", other.PlayerId);
		Assert.Equal(40, other.Score);
	}
}
