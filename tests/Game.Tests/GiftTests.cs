using System;
using System.Collections.Generic;
using System.Linq;
using WellezoConstants = Legacy.Wellezo.Dravalin.WellezoConstants;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using UnityEngine;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Graph;
using Xunit;

/// <summary>
/// Social gifts from the start: they are market items on the game's server. A gift another
/// player sends reaches the player's inbox through the game's gift query and is accepted from its
/// card in the social center; a gift the player sends waits on the server for its receiver, and
/// the same player can be sent no second one until the cooldown has passed. The player sends the
/// speed seed gift from the social center's sunshine tab to the friends picked there.
/// </summary>
public class GiftTests : GameTest
{
	/// <summary>
	/// A request of the client (with its session's token), once answered.
	/// </summary>
	internal static IWebResponse Request(ServiceClientBase client, string url, WebMethod method, Dictionary<string, object> payload)
	{
		IWebResponse response = null;
		client.SimpleRequestString(url, method, payload, new Dictionary<string, string> { { "Authorization", "Token " + client.Session.Token } }).Callback(task => response = task.Result.Response);
		Assert.True(RunUntilAnswered(() => response != null), "the request got no answer");
		return response;
	}

	/// <summary>
	/// The gifts for the player that the server holds, as the player's client asks for them.
	/// </summary>
	internal static List<object> GiftsOnTheServerFor(ServiceClientBase client, string playerId)
	{
		Dictionary<string, object> query = new Dictionary<string, object>
		{
			{ "queryId", "socialgift_query" },
			{ "params", new Dictionary<string, object> { { "playerId", playerId }, { "entityType", (int)SocialGiftManager.RequestType.SendGift }, { "state", 2 } } }
		};
		string reply = Request(client, WellezoConstants.AuctionUrl + "/app/" + WellezoConstants.AppId + "/market/search", WebMethod.Post, query).Text;
		Dictionary<string, object> data = (Dictionary<string, object>)((Dictionary<string, object>)Server.ServerJson.Parse(reply))["data"];
		return (List<object>)data["markets"];
	}

	/// <summary>
	/// Another player's gift of wheat is listed in the social center's inbox (the HUD's
	/// social button, the inbox tab), its card showing the sender's farm name, the reason and the
	/// amount; tapping its accept button grants the wheat and closes the gift on the server; the
	/// button is gone, so it is accepted once.
	/// </summary>
	[Fact]
	public void AGiftFromAnotherPlayerIsAcceptedOnceFromTheInbox()
	{
		StartGame();
		string me = SVGameManager.PlayerIDString;
		PutSummary("3401", "Birch Farm");
		SocialTests.SendGift("3401", "wheat", 2);
		int wheat = InventoryHelper.Currency.GetCount("wheat");
		SocialTests.OpenSocialCenter();
		GameObject card = SocialTests.ShownGiftCard();
		Func<string, string> label = name => card.transform.Find(name).GetComponent<UILabel>().text;
		Assert.True(RunUntilAnswered(() => label("Name") == "Birch Farm"), "the card did not name the sender");
		Assert.Equal("Sent you a gift!", label("Reason"));
		Assert.Equal("x2", label("GiftAmount"));
		Assert.StartsWith("Level ", label("Level"));
		Assert.Matches(@"^Expires in [1-9]\d* s$", label("Expiry"));

		GameObject accept = card.transform.Find("AcceptButton").gameObject;
		Tap(accept);
		Assert.False(accept.activeInHierarchy);

		Assert.Equal(wheat + 2, InventoryHelper.Currency.GetCount("wheat"));
		Assert.True(RunUntilAnswered(() => GiftsOnTheServerFor(GameTest.SignedInClient("3401"), me).Count == 0), "the gift stayed open on the server");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The inbox asked for again after a gift was accepted lists a gift that
	/// arrived since (5 corn from another player), and not the accepted one.
	/// </summary>
	[Fact]
	public void TheInboxAskedAgainListsNewGiftsAndNotAcceptedOnes()
	{
		StartGame();
		SocialTests.SendGift("3404", "wheat", 2);
		SocialTests.OpenSocialCenter();
		Tap(SocialTests.ShownGiftCard().transform.Find("AcceptButton").gameObject);
		SocialTests.SendGift("3405", "corn", 5);

		int builds = 0;
		Action onBuilt = () => builds++;
		SocialCenterCacheManager.OnInboxMessagesUpdated += onBuilt;
		SocialCenterCacheManager.Instance.CheckUpdateInboxList();
		Assert.True(RunUntilAnswered(() => builds >= 3), "the gift query got no answer");
		SocialCenterCacheManager.OnInboxMessagesUpdated -= onBuilt;
		MarketItemInboxMessage listed = Assert.Single(SocialCenterCacheManager.Instance.GetInboxMessages().OfType<MarketItemInboxMessage>());
		Assert.Equal("corn", listed.MarketItem.ItemId);
		Assert.Equal(5, listed.MarketItem.Amount);
		Assert.True(listed.IsActive);
	}

	/// <summary>
	/// The gift query asks for the gifts of the player it names: the player's query lists the
	/// gift another player sent, that other player's query does not.
	/// </summary>
	[Fact]
	public void TheGiftQueryListsTheGiftsOfThePlayerItNames()
	{
		StartGame();
		SocialTests.SendGift("3406", "wheat", 2);
		int? mine = null, theirs = null;
		int kGift = (int)SocialGiftManager.RequestType.SendGift;
		Legacy.Wellezo.Dravalin.MarketV2.Search.SocialEntityQuery(SVGameManager.PlayerIDString, kGift, r => mine = r.ResponseContainer.Data.Items.Count);
		Legacy.Wellezo.Dravalin.MarketV2.Search.SocialEntityQuery("3406", kGift, r => theirs = r.ResponseContainer.Data.Items.Count);
		Assert.True(RunUntilAnswered(() => mine != null && theirs != null), "the gift query got no answer");
		Assert.Equal(1, mine);
		Assert.Equal(0, theirs);
	}

	/// <summary>
	/// A gift the player sends (the send dialog's bulk send) waits on the server for its
	/// receiver, and the receiver is then in cooldown: a second gift to them is refused until the
	/// cooldown has passed, while another player can still be sent one.
	/// </summary>
	[Fact]
	public void ASecondGiftToTheSamePlayerWaitsForTheCooldown()
	{
		StartGame();
		string me = SVGameManager.PlayerIDString;
		SocialGiftManager gifts = SocialGiftManager.Instance;
		const SocialGiftManager.DestinationType kInbox = SocialGiftManager.DestinationType.INBOX;
		const SocialGiftManager.RequestType kGift = SocialGiftManager.RequestType.SendGift;
		Assert.True(gifts.CanSendSocialEntityToPlayer(kInbox, kGift, "3402", SocialGiftManager.FeatureTime));

		int? sent = null;
		gifts.BulkSendSocialEntitiesToFriends(new List<string> { "3402" }, "wheat", 1, kGift, kInbox, null, n => sent = n);
		Assert.True(RunUntilAnswered(() => sent != null), "the send got no answer");

		Assert.Equal(1, sent);
		Dictionary<string, object> held = (Dictionary<string, object>)Assert.Single(GiftsOnTheServerFor(GameTest.SignedInClient("3402"), "3402"));
		Dictionary<string, object> entity = (Dictionary<string, object>)held["entity"];
		Assert.Equal(me, entity["ownerId"].ToString());
		Assert.Equal("wheat", entity["itemId"].ToString());
		long now = SocialGiftManager.FeatureTime;
		Assert.False(gifts.CanSendSocialEntityToPlayer(kInbox, kGift, "3402", now));
		Assert.True(gifts.CanSendSocialEntityToPlayer(kInbox, kGift, "3403", now));
		Assert.True(gifts.CanSendSocialEntityToPlayer(kInbox, kGift, "3402", now + (int)PelneVexDatabase.GetSetting("SocialGift_Cooldown")));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The other player's summary on the server, with their farm's name (and level, when given).
	/// </summary>
	internal static void PutSummary(string other, string farmName, int level = 0)
	{
		using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
		{
			// The level, when given, as the game saves it: an invariant string.
			string levelData = level > 0 ? ", \\\"Level\\\": \\\"" + level + "\\\"" : "";
			System.Net.Http.StringContent summary = new System.Net.Http.StringContent("{\"blob\": \"{\\\"SummaryData\\\": {\\\"FarmName\\\": \\\"" + farmName + "\\\"" + levelData + "}}\"}");
			Assert.True(http.PutAsync(WellezoConstants.DapiUrl.TrimEnd('/') + "/storage/summary/" + other, summary).Result.IsSuccessStatusCode);
		}
	}

	/// <summary>
	/// Another player who plays the game (their summary on the server, as their game saves it; none
	/// for a null farm name) asks the player for friendship.
	/// </summary>
	internal static void AskedBy(string other, string farmName)
	{
		if (farmName != null)
		{
			PutSummary(other, farmName);
		}
		Invites(other, SVGameManager.PlayerIDString, BondType.Friend);
	}

	/// <summary>
	/// One player, signed in on their own, invites another to the given bond.
	/// </summary>
	internal static void Invites(string from, string to, BondType bond)
	{
		ServicesSettings settings = new ServicesSettings.Builder { WellezoAppId = WellezoConstants.AppId, WellezoServiceUrl = Server.GameServer.Url + "/pbr/" }.Build();
		SendInviteResult invited = null;
		new GraphService(GameTest.SignedInClient(from), settings).SendInvite(new Pid(to), bond).Callback(task => invited = task.Result);
		Assert.True(RunUntilAnswered(() => invited != null), "the invite got no answer");
		Assert.True(invited.IsSuccessful);
	}

	/// <summary>
	/// Another player asks the player for friendship (AskedBy); in the social center the player
	/// enters their friend code (buddies tab, invite button), which makes them friends.
	/// </summary>
	internal static void Befriend(string other, string farmName)
	{
		AskedBy(other, farmName);
		Tap(Shown("BuddiesTab"));
		Tap(Shown("InviteFriendsButton"));
		GameObject dialog = Shown("SocialCenterInviteFriendsDialog(Clone)");
		Transform entry = dialog.transform.Find("EnterFriendCode");
		entry.Find("CodeInput").GetComponent<UIInput>().value = GraphManager.FriendCodeManager.CodeFromPid(other);
		Tap(entry.Find("SendButton").gameObject);
		Assert.True(RunUntilAnswered(() => GraphManager.Instance.IsAlreadyFriend(other)), "they did not become friends");
		// The invite dialog closes itself once the invite is through.
		Assert.True(EngineLoop.RunUntil(() => Shown("SocialCenterInviteFriendsDialog(Clone)") == null, kMaxFrames), "the invite dialog stayed");
	}

	/// <summary>
	/// The cell of the friend in the sunshine tab's friend list, or null when the list does not
	/// offer them.
	/// </summary>
	static FriendCell OfferedCell(Transform list, string playerId)
	{
		return list.GetComponentsInChildren<FriendCell>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.Friend != null && c.Friend.PlayerID == playerId);
	}

	/// <summary>
	/// The sunshine tab shows the friend ticked, and Send, tapped at once, sends them the gift.
	/// </summary>
	[Fact]
	public void SendTappedAtOnceReachesTheFriendsTickedByDefault()
	{
		StartGame();
		GameObject center = SocialTests.OpenSocialCenter();
		Befriend("4913", "Pond Farm");
		Tap(Shown("SunshineTab"));
		Transform panel = center.transform.Find("Contents/SunshineContent/SendGifts");
		Assert.True(EngineLoop.RunUntil(() => OfferedCell(panel.Find("FriendList/ScrollView/Grid"), "4913") != null, kMaxFrames), "the friend was not listed");
		Tap(panel.Find("SendButton").gameObject);
		Assert.True(RunUntilAnswered(() => GiftsOnTheServerFor(GameTest.SignedInClient("4913"), "4913").Count == 1), "the gift did not reach the server");
		Assert.True(EngineLoop.RunUntil(() => SVToaster.ActiveToaster == null, kMaxFrames), "the toast stayed");
	}

	/// <summary>
	/// A friend found on the sunshine tab by a search for their farm name, and sent to,
	/// gets the gift.
	/// </summary>
	[Fact]
	public void AFriendFoundByTheirFarmNameIsSentTheGift()
	{
		StartGame();
		GameObject center = SocialTests.OpenSocialCenter();
		Befriend("4914", "Pond Farm");
		Tap(Shown("SunshineTab"));
		Transform panel = center.transform.Find("Contents/SunshineContent/SendGifts");
		panel.Find("Search").GetComponent<UIInput>().value = "Pond";
		Tap(panel.Find("Search/SearchButton").gameObject);
		Assert.True(EngineLoop.RunUntil(() => OfferedCell(panel.Find("FriendList/ScrollView/Grid"), "4914") != null, kMaxFrames), "the search did not find the friend");
		Tap(panel.Find("SendButton").gameObject);
		Assert.True(RunUntilAnswered(() => GiftsOnTheServerFor(GameTest.SignedInClient("4914"), "4914").Count == 1), "the gift did not reach the server");
		Assert.True(EngineLoop.RunUntil(() => SVToaster.ActiveToaster == null, kMaxFrames), "the toast stayed");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The sending: the social center's sunshine tab lists the player's two friends; the
	/// player unpicks one and taps send: the speed seed gift waits on the server for the picked
	/// friend only, and the list, drawn again, no longer offers the friend who is now in the gift's
	/// cooldown while it still offers the other; searched for, that friend shows as sent today,
	/// with no box to pick.
	/// </summary>
	[Fact]
	public void SpeedSeedSentFromTheSunshineTabReachesThePickedFriendOnly()
	{
		StartGame();
		string me = SVGameManager.PlayerIDString;
		GameObject center = SocialTests.OpenSocialCenter();
		Befriend("4911", "Meadow Farm");
		Befriend("4912", "Brook Farm");
		Assert.True(RunUntilAnswered(() => GraphManager.Instance.GetFriendsAsFriends().Count == 2), "the friends' summaries did not come");

		Tap(Shown("SunshineTab"));
		Transform panel = center.transform.Find("Contents/SunshineContent/SendGifts");
		Transform list = panel.Find("FriendList/ScrollView/Grid");
		Assert.True(EngineLoop.RunUntil(() => OfferedCell(list, "4911") != null && OfferedCell(list, "4912") != null, kMaxFrames), "the friends were not listed");
		Assert.Equal("Meadow Farm", OfferedCell(list, "4911").nameLabel.text);
		Tap(OfferedCell(list, "4912").MFSCheckBox.gameObject);
		Tap(panel.Find("SendButton").gameObject);

		Assert.True(RunUntilAnswered(() => GiftsOnTheServerFor(GameTest.SignedInClient("4911"), "4911").Count == 1), "the gift did not reach the server");
		Dictionary<string, object> entity = (Dictionary<string, object>)((Dictionary<string, object>)GiftsOnTheServerFor(GameTest.SignedInClient("4911"), "4911")[0])["entity"];
		Assert.Equal(me, entity["ownerId"].ToString());
		Assert.Equal("speedseed", entity["itemId"].ToString());
		Assert.Empty(GiftsOnTheServerFor(GameTest.SignedInClient("4912"), "4912"));
		Assert.True(EngineLoop.RunUntil(() => OfferedCell(list, "4912") != null && OfferedCell(list, "4911") == null, kMaxFrames), "the list was not drawn again without the friend sent to");
		// A search shows the friend sent to, unpickable, as sent today.
		panel.Find("Search").GetComponent<UIInput>().value = "Meadow";
		Tap(panel.Find("Search/SearchButton").gameObject);
		Assert.True(EngineLoop.RunUntil(() => OfferedCell(list, "4911") != null && OfferedCell(list, "4912") == null, kMaxFrames), "the search did not find the friend sent to");
		Assert.False(OfferedCell(list, "4911").MFSCheckBox.gameObject.activeSelf);
		Assert.Equal("Sent today", OfferedCell(list, "4911").MFSStatusLabel.text);
		// The sent gift's toast goes by itself.
		Assert.True(EngineLoop.RunUntil(() => SVToaster.ActiveToaster == null, kMaxFrames), "the toast stayed");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The player signs in to Facebook on the settings' account page: the player's Facebook user id.
	/// </summary>
	internal static string ConnectFacebook()
	{
		Tap(Shown("SettingsButton"));
		Transform settings = Shown("GameSettingsDialog(Clone)").transform;
		Tap(Shown("AccountButton"));
		Tap(Shown("FacebookButton"));
		Assert.True(RunUntilAnswered(() => SocialManager.IsFacebookAuthenticated), "the Facebook connect did not sign in");
		Tap(settings.Find("CloseButton").gameObject);
		return Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
	}

	/// <summary>
	/// The app requests the Facebook user has received, as their game reads them.
	/// </summary>
	internal static string AppRequestsOf(string user)
	{
		using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
		{
			return http.GetStringAsync(Facebook.Unity.FB.GraphUrl.TrimEnd('/') + "/" + user + "/apprequests").Result;
		}
	}

	/// <summary>
	/// Gifts through Facebook, for a player the server has in variant 0 of tt_social_trading_upgrade:
	/// two Facebook friends' gift requests (their game's app requests) are listed on the gift requests
	/// panel of the community dialog the mailbox opens, which names one and counts "1 other"; Send
	/// sends the friend a speed seed gift, an app request from the player that waits for them, and the
	/// answered request is deleted.
	/// </summary>
	[Fact]
	public void AFacebookFriendsGiftRequestIsAnsweredFromTheGiftRequestsPanel()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_EXPERIMENTS", "tt_social_trading_upgrade=0");
		try
		{
			StartGame();
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_EXPERIMENTS", null);
		}
		string friend = SocialTests.FacebookFriend("4921");
		string second = SocialTests.FacebookFriend("4922");
		string me = ConnectFacebook();
		using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
		{
			Dictionary<string, string> request = new Dictionary<string, string> { { "to", me }, { "data", "{\"type\":\"gift_request\"}" } };
			foreach (string from in new[] { friend, second })
			{
				Assert.True(http.PostAsync(Facebook.Unity.FB.GraphUrl.TrimEnd('/') + "/" + from + "/apprequests", new System.Net.Http.FormUrlEncodedContent(request)).Result.IsSuccessStatusCode);
			}
		}
		// Once the social center has loaded the friends, the game refreshes them every ten minutes and
		// reads its app requests then.
		Tap(SocialTests.OpenSocialCenter().transform.Find("CloseButton").gameObject);
		EngineLoop.RunSeconds((int)PelneVexDatabase.GetSetting("RefreshFriendBlobsPeriodSeconds") + 1);
		Assert.True(RunUntilAnswered(() => FacebookGiftingManager.Instance.GetGiftRequests().Count == 2), "the gift requests were not received");

		TapEntity(Entity("mailbox"));
		Transform panel = Shown("CommunityDialog(Clone)").transform.Find("Contents/GiftingRequestContent");
		Assert.EndsWith(" and 1 other asked you for help.", panel.Find("Description").GetComponent<UILabel>().text);
		Assert.Contains(panel.GetComponentsInChildren<FriendCell>(), cell => cell.Friend.PlayerID == "4921");
		Tap(panel.Find("SendButton").gameObject);
		Assert.True(RunUntilAnswered(() => AppRequestsOf(friend).Contains(me)), "the gift did not reach the friend");
		Dictionary<string, object> gift = (Dictionary<string, object>)Assert.Single((List<object>)((Dictionary<string, object>)Server.ServerJson.Parse(AppRequestsOf(friend)))["data"]);
		Assert.Equal("gift", ((Dictionary<string, object>)Server.ServerJson.Parse((string)gift["data"]))["type"]);
		// The answered request is gone.
		Assert.DoesNotContain(friend, AppRequestsOf(me));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Help on an order, thanked: the player asks for help on a wholesaler order (its cell's
	/// help button); a Facebook friend fills it (buys the request's offer and tells the player's game,
	/// as the helper's game does); the player's game collects it, and the cell's gift button sends the
	/// helper the thanks gift, a Facebook app request that waits for them.
	/// </summary>
	[Fact]
	public void TheThanksForHelpOnAnOrderReachesTheHelper()
	{
		StartGame();
		string helper = SocialTests.FacebookFriend("4931");
		string me = ConnectFacebook();
		Tap(SocialTests.OpenSocialCenter().transform.Find("CloseButton").gameObject);
		EngineLoop.RunSeconds((int)PelneVexDatabase.GetSetting("RefreshFriendBlobsPeriodSeconds") + 1);
		Assert.True(RunUntilAnswered(() => SocialManager.Instance.GetFriendByPID("4931") != null), "the friend was not loaded");
		Assert.True(EngineLoop.RunUntil(() => OrderboardManager.Instance.GetOrderboard("wholesaler") is WholesaleOrderboard board && board.IsActive, kMaxFrames), "the wholesaler did not open");
		TapEntity(Entity("wholesaler_dock"));
		Tap(Shown("WholesalerInfoDialog(Clone)").transform.Find("Close").gameObject);
		Assert.True(EngineLoop.RunUntil(() => Shown("WholesalerDialog(Clone)") != null, kMaxFrames), "no orders");
		EngineLoop.Run(2);
		Transform cell = Shown("WholesalerDialog(Clone)").GetComponentInChildren<SingleTaskCellViewModel>().transform;
		Tap(cell.Find("Help").gameObject);

		ServiceClientBase client = GameTest.SignedInClient("4931");
		string offers = WellezoConstants.PbrHostURI + "auction/v1/offers/";
		Dictionary<string, object> found = null;
		Assert.True(RunUntilAnswered(() => (found = (Dictionary<string, object>)((Dictionary<string, object>)Server.ServerJson.Parse(Request(client, offers + "random", WebMethod.Post, new Dictionary<string, object> { { "level", 100 } }).Text))["offers"]).Count == 1), "the request was not posted");
		Assert.Equal(200, Request(client, offers + found.Keys.Single() + "/buy", WebMethod.Post, new Dictionary<string, object>()).Status);
		string fulfilled = "socialHelpFulfilled:" + ((Dictionary<string, object>)((Dictionary<string, object>)found.Values.Single())["entity"])["reverseData"] + ";";
		using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
		{
			string dapi = WellezoConstants.DapiUrl.TrimEnd('/');
			Assert.True(http.PostAsync(dapi + "/storage/friend_append_log/" + SVGameManager.PlayerIDString + "/append", new System.Net.Http.StringContent(Server.ServerJson.Write(new Dictionary<string, object> { { "blob", fulfilled } }))).Result.IsSuccessStatusCode);
			Assert.True(http.PostAsync(dapi + "/zoom/4931/send", new System.Net.Http.StringContent("{\"to\": \"" + SVGameManager.PlayerIDString + "\", \"message\": \"checkappendblob\", \"chat\": true}")).Result.IsSuccessStatusCode);
		}
		Assert.True(RunUntilAnswered(() => cell.Find("Gift").gameObject.activeInHierarchy), "the help was not collected");
		Tap(cell.Find("Gift").gameObject);
		Assert.True(RunUntilAnswered(() => AppRequestsOf(helper).Contains(me)), "the thanks did not reach the helper");
		Assert.Contains("thanks_gift", AppRequestsOf(helper));
		Assert.False(cell.Find("Gift").gameObject.activeInHierarchy);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
