using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using UnityEngine;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Graph;
using Xunit;
using WellezoConstants = Legacy.Wellezo.Dravalin.WellezoConstants;

/// <summary>
/// The social features from the start: the game starts the way host/ starts it, reaches the
/// play state, and the player taps the HUD's social and camera buttons, the farm's mailbox and
/// castle keep, and the dialogs they open; the server stand-in answers the requests.
/// </summary>
public class SocialTests : GameTest
{
	/// <summary>
	/// The player's tap on the HUD's social button, until the social center shows: while the
	/// player has not granted the Facebook friends permission the game asks for it first (a
	/// dialog whose button the player taps, signing in to Facebook again with it).
	/// </summary>
	internal static GameObject OpenSocialCenter()
	{
		for (int i = 0; i < 10; i++)
		{
			Tap(Shown("ButtonOpenNeighborBar"));
			GameObject center = Shown("SocialCenterDialog(Clone)");
			if (center != null)
			{
				return center;
			}
			// The player grants the friends permission: Facebook's sign-in runs again, and its end
			// opens the social center.
			Tap(Shown("GenericDialog(Clone)").transform.Find("Button").gameObject);
			if (RunUntilAnswered(() => Shown("SocialCenterDialog(Clone)") != null))
			{
				return Shown("SocialCenterDialog(Clone)");
			}
		}
		Assert.Fail("the social center did not open");
		return null;
	}

	/// <summary>
	/// Another player's client puts a gift for the player on the market, as its send does.
	/// </summary>
	internal static void SendGift(string from, string itemId, int amount)
	{
		ServiceClientBase sender = GameTest.SignedInClient(from);
		MarketV2EntitySocial sent = new MarketV2EntitySocial(from, SVGameManager.PlayerIDString, itemId, amount, new List<string> { SocialGiftManager.kDestinationTagPrefix + "0" }, (int)SocialGiftManager.RequestType.SendGift);
		Dictionary<string, object> entry = new Dictionary<string, object>
		{
			{ "style", "limited" }, { "purchase", 1 }, { "qty", 1 }, { "duration", SocialGiftManager.ServerExpirySeconds }, { "entity", sent.SaveJson() }
		};
		string url = string.Format(PelneVexDatabase.GetSetting("TradingCreateUrl").stringValue, WellezoConstants.AppId, from, "gift" + from);
		Assert.Equal("0", Server.ServerJson.Text((Dictionary<string, object>)Server.ServerJson.Parse(GiftTests.Request(sender, url, WebMethod.Put, entry).Text), "status_code"));
	}

	/// <summary>
	/// The gift card the inbox tab lists once the gift query is answered.
	/// </summary>
	/// <summary>
	/// Another player's alliance, which that player's client creates on the server.
	/// </summary>
	internal static void AnotherPlayersAlliance(string leader, string name)
	{
		ServiceClientBase client = GameTest.SignedInClient(leader);
		string url = WellezoConstants.GuildsUrlV2 + "/app/" + WellezoConstants.AppId + "/guild";
		Dictionary<string, object> guild = new Dictionary<string, object> { { "name", name }, { "description", "all welcome" }, { "creatorPlayerId", leader }, { "meta", new Dictionary<string, object> { { "language", "en" } } } };
		Assert.Contains("CREATE_SUCCESS", GiftTests.Request(client, url, WebMethod.Post, guild).Text);
	}

	/// <summary>
	/// The player, at the level alliances open at, goes from the HUD's boost bar to the boosts
	/// panel's way to the club, which opens the alliance dialog on the alliances to join; the player
	/// taps the listed alliance, then its join button.
	/// </summary>
	internal static GameObject JoinAllianceFromTheBoostsPanel()
	{
		// The xp the player earns up to that level, a level at a time.
		for (int level = 2; level <= AllianceManager.UnlockLevel; level++)
		{
			InventoryHelper.Currency.Add("xp", PelneVexDatabase.GetProtoLevelForLevel(level).xpRequirement - InventoryHelper.Currency.GetCount("xp"), "earned");
			EngineLoop.Run(2);
		}
		Assert.Equal(AllianceManager.UnlockLevel, SVLevelManager.Instance.Level);
		Tap(Shown("AddBoostButton"));
		Tap(Shown("GoToClubButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("AllianceV2ManagerDialog(Clone)") != null, kMaxFrames), "the alliance dialog did not open");
		return JoinListedAlliance(Shown("AllianceV2ManagerDialog(Clone)"));
	}

	/// <summary>
	/// In the alliance dialog's list of alliances to join, the player taps the listed alliance,
	/// then its join button.
	/// </summary>
	internal static GameObject JoinListedAlliance(GameObject dialog)
	{
		Transform list = dialog.transform.Find("TopAlliances/ScrollView/Grid");
		Assert.True(RunUntilAnswered(() => list.GetComponentInChildren<AllianceV2AllianceCard>() != null), "no alliance was listed");
		Tap(list.GetComponentInChildren<AllianceV2AllianceCard>().gameObject);
		Tap(dialog.transform.Find("MoreInfo/JoinButton").gameObject);
		Assert.True(RunUntilAnswered(() => AllianceManager.InAlliance), "the player did not join");
		return dialog;
	}

	internal static GameObject ShownGiftCard()
	{
		Tap(Shown("InboxTab"));
		Assert.True(RunUntilAnswered(() => Shown("SocialCenterGiftCard(Clone)") != null), "the inbox listed no gift");
		return Shown("SocialCenterGiftCard(Clone)");
	}

	/// <summary>
	/// The friend code the player enters in the invite dialog (social button, buddies tab,
	/// invite button) sends a friend invite to the player it names; the player's own code sends none.
	/// </summary>
	[Fact]
	public void FriendCodeEnteredInTheInviteDialogSendsAnInvite()
	{
		StartGame();
		OpenSocialCenter();
		Tap(Shown("BuddiesTab"));
		Tap(Shown("InviteFriendsButton"));
		Transform entry = Shown("SocialCenterInviteFriendsDialog(Clone)").transform.Find("EnterFriendCode");
		UIInput code = entry.Find("CodeInput").GetComponent<UIInput>();
		GraphManager graph = GraphManager.Instance;
		string pid = SVGameManager.PlayerIDString;

		// The dialog shows the player's own code to share.
		Assert.Equal("Your friend code: " + graph.FriendCodes.GetMyDisplayFriendCode(), entry.parent.Find("FriendCode").GetComponent<UILabel>().text);
		code.value = graph.FriendCodes.GetMyDisplayFriendCode();
		Tap(entry.Find("SendButton").gameObject);
		Assert.False(entry.GetComponent<EnterFriendCodeViewModel>().IsBusy);
		Assert.False(graph.Invites.SentInviteTo(pid));

		const string other = "123456789";
		code.value = GraphManager.FriendCodeManager.CodeFromPid(other);
		Tap(entry.Find("SendButton").gameObject);
		Assert.True(RunUntilAnswered(() => graph.Invites.SentInviteTo(other)), "the invite was not sent");
		// The success toast goes by itself.
		Assert.True(EngineLoop.RunUntil(() => SVToaster.ActiveToaster == null, kMaxFrames), "the toast stayed");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// A friend made by their code shows in the buddies tab (the count, their row with their
	/// farm's name); the row's picture opens their profile (name, level), whose remove button, once
	/// confirmed, ends the friendship.
	/// </summary>
	[Fact]
	public void FriendListedInTheBuddiesTabOpensTheirProfile()
	{
		StartGame();
		GameObject center = OpenSocialCenter();
		GiftTests.Befriend("4701", "Hill Farm");
		Transform buddies = center.transform.Find("Contents/BuddiesContent");
		SocialCenterBuddyCell row = null;
		Assert.True(RunUntilAnswered(() => (row = buddies.GetComponentsInChildren<SocialCenterBuddyCell>().FirstOrDefault(c => c.Friend != null && c.Friend.PlayerID == "4701")) != null && row.transform.Find("Name").GetComponent<UILabel>().text == "Hill Farm"), "no buddy row showed");
		Assert.Equal("Friends: 1/" + GraphManager.MaxNumFriends, buddies.Find("FriendCount").GetComponent<UILabel>().text);

		Tap(row.transform.Find("Picture").gameObject);
		Transform profile = Shown("RichProfileDialog(Clone)").transform;
		Assert.Equal("Hill Farm", profile.Find("Name").GetComponent<UILabel>().text);
		Assert.Equal("Level " + row.Level, profile.Find("Level").GetComponent<UILabel>().text);
		Tap(profile.Find("RemoveFriendButton").gameObject);
		Tap(Shown("GenericMultifunctionDialogRedButton(Clone)").transform.Find("Ready/Button0").gameObject);
		Assert.True(RunUntilAnswered(() => !GraphManager.Instance.IsAlreadyFriend("4701")), "the friend was not removed");
		// The removal's toast goes by itself.
		Assert.True(EngineLoop.RunUntil(() => SVToaster.ActiveToaster == null, kMaxFrames), "the toast stayed");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// A player bonded to the player as family, not as a friend, is not listed in the
	/// buddies tab; a friend made by their code is.
	/// </summary>
	[Fact]
	public void AFamilyBondIsNotListedAsAFriendInTheBuddiesTab()
	{
		StartGame();
		GiftTests.PutSummary("4705", "Vale Farm");
		GiftTests.Invites("4705", SVGameManager.PlayerIDString, BondType.Family);
		GiftTests.Invites(SVGameManager.PlayerIDString, "4705", BondType.Family);

		GameObject center = OpenSocialCenter();
		GiftTests.Befriend("4706", "Hill Farm");
		Transform buddies = center.transform.Find("Contents/BuddiesContent");
		Func<string, bool> listed = pid => buddies.GetComponentsInChildren<SocialCenterBuddyCell>().Any(c => c.Friend != null && c.Friend.PlayerID == pid);
		Assert.True(RunUntilAnswered(() => listed("4706")), "no buddy row showed");
		Assert.False(listed("4705"));
		Assert.False(GraphManager.Instance.IsAlreadyFriend("4705"));
		Assert.Equal("Friends: 1/" + GraphManager.MaxNumFriends, buddies.Find("FriendCount").GetComponent<UILabel>().text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The friend requests two other players sent show in the social center's inbox tab as
	/// cards with the senders' farm names (the default farm name for a third without game data); the
	/// player accepts one, who becomes a friend, and declines the other, whose request is gone.
	/// </summary>
	[Fact]
	public void FriendRequestsInTheInboxAreAcceptedOrDeclined()
	{
		StartGame();
		GiftTests.AskedBy("4702", "Oak Farm");
		GiftTests.AskedBy("4703", "Elm Farm");
		GiftTests.AskedBy("4704", null);
		Transform inbox = OpenSocialCenter().transform;
		Tap(Shown("InboxTab"));
		Func<string, GameObject> card = name => inbox.GetComponentsInChildren<SocialCenterFriendRequestCard>().Select(c => c.gameObject).FirstOrDefault(c => c.transform.Find("Name").GetComponent<UILabel>().text == name);
		Assert.True(RunUntilAnswered(() => card("Oak Farm") != null && card("Elm Farm") != null && card("Sunny Acres") != null), "the requests were not listed");
		Tap(card("Oak Farm").transform.Find("AcceptButton").gameObject);
		Assert.True(RunUntilAnswered(() => GraphManager.Instance.IsAlreadyFriend("4702") && card("Oak Farm") == null), "the accepted request made no friend");
		Tap(card("Elm Farm").transform.Find("DeclineButton").gameObject);
		Assert.True(RunUntilAnswered(() => !GraphManager.Instance.Invites.HasInviteFrom("4703") && card("Elm Farm") == null), "the declined request stayed");
		Assert.False(GraphManager.Instance.IsAlreadyFriend("4703"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// A visit to a neighbour whose farm the server does not hold starts loading it, fails,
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
	/// Without a Facebook session no gift is sent and none waits to be accepted.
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
	/// A private message sent to a player's conversation reaches the server, and the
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
	/// The other player and the player become friends on the server: each invites the other.
	/// </summary>
	static void Befriend(string other)
	{
		ServicesSettings settings = new ServicesSettings.Builder { WellezoAppId = WellezoConstants.AppId, WellezoServiceUrl = Server.GameServer.Url + "/pbr/" }.Build();
		int bonded = 0;
		new GraphService(GameTest.SignedInClient(other), settings).SendInvite(new Pid(SVGameManager.PlayerIDString), BondType.Friend).Callback(task => bonded++);
		Assert.True(RunUntilAnswered(() => bonded == 1), "their invite got no answer");
		new GraphService(GameTest.SignedInClient(SVGameManager.PlayerIDString), settings).SendInvite(new Pid(other), BondType.Friend).Callback(task => bonded++);
		Assert.True(RunUntilAnswered(() => bonded == 2), "the invite back got no answer");
	}

	/// <summary>
	/// The other player, a friend of the player's, signs in with Facebook: their Facebook user id.
	/// </summary>
	internal static string FacebookFriend(string other)
	{
		Befriend(other);
		string user = "1000000000" + other.PadLeft(5, '0');
		Dictionary<string, object> zids = (Dictionary<string, object>)((Dictionary<string, object>)((List<object>)GameTest.Dapi("{\"c\":[{\"m\":\"zids.map\",\"al\":{\"fromNetwork\":\"1\",\"uids\":[\"" + user + "\"]}}]}")["calls"])[0])["data"];
		string fbZid = ((Dictionary<string, object>)zids[user])["18"].ToString();
		GameTest.Dapi("{\"t\":{},\"c\":[{\"m\":\"PlayerId.assign\",\"al\":{\"networkId\":\"" + fbZid + "\",\"appId\":\"" + WellezoConstants.AppId + "\",\"playerId\":\"" + other + "\"}}]}");
		return user;
	}

	/// <summary>
	/// Another player, a friend of the player's (each invited the other), signs in with
	/// Facebook. Without a Facebook session the Invite of the player's alliance (from the beach club)
	/// offers the Facebook connect; connected, the game loads the player's Facebook friends, and the
	/// Invite lists the other player in the friends picker, picked; the player sends, and the invite,
	/// a private message naming the alliance, reaches their conversation.
	/// </summary>
	[Fact]
	public void AllianceInviteReachesAFacebookFriend()
	{
		StartGame();
		const string other = "5101";
		GiftTests.PutSummary(other, "Birch Farm");
		FacebookFriend(other);
		CreateAlliance("Good Neighbours");

		TapEntity(Entity("beach_club"));
		Transform myAlliance = Shown("AllianceV2ManagerDialog(Clone)").transform.Find("MyAlliance");
		Assert.True(EngineLoop.RunUntil(() => myAlliance.gameObject.activeInHierarchy, kMaxFrames), "the player's alliance was not shown");
		Tap(myAlliance.Find("InviteButton").gameObject);
		Tap(Shown("FriendsConnectDialog(Clone)").transform.Find("FacebookButton").gameObject);
		Assert.True(RunUntilAnswered(() => SocialManager.IsFacebookAuthenticated), "the Facebook connect did not sign in");
		Tap(Shown("FriendsConnectDialog(Clone)").transform.Find("CloseButton").gameObject);
		Tap(myAlliance.parent.Find("CloseButton").gameObject);
		// The beach club's visit asks for push notifications: not now.
		Tap(Shown("PushNotifSoftPrompt(Clone)").transform.Find("DeclineButton").gameObject);
		Tap(OpenSocialCenter().transform.Find("CloseButton").gameObject);
		// The game refreshes the friends it knows every ten minutes.
		EngineLoop.RunSeconds((int)PelneVexDatabase.GetSetting("RefreshFriendBlobsPeriodSeconds") + 1);
		RunUntilAnswered(() => SocialManager.Instance.SocialFriends.Count > 0);
		TapEntity(Entity("beach_club"));
		myAlliance = Shown("AllianceV2ManagerDialog(Clone)").transform.Find("MyAlliance");
		Assert.True(EngineLoop.RunUntil(() => myAlliance.gameObject.activeInHierarchy, kMaxFrames), "the player's alliance was not shown");
		Tap(myAlliance.Find("InviteButton").gameObject);
		Transform picker = Shown("MFSMainDialog(Clone)").transform;
		Assert.True(RunUntilAnswered(() => picker.GetComponentInChildren<FriendCell>() != null), "no friend was listed");
		Assert.Equal("Birch Farm", picker.GetComponentInChildren<FriendCell>().transform.Find("Name").GetComponent<UILabel>().text);
		Tap(picker.Find("SendButton").gameObject);

		string read = "{\"c\":[{\"m\":\"Conversations.get\",\"al\":{\"conversationIds\":[\"allianceInvites_" + other + "\"],\"infoTypes\":[\"messages\"]}}]}";
		Dictionary<string, object> messages = null;
		Assert.True(RunUntilAnswered(() => (messages = ((Dictionary<string, object>)((List<object>)GameTest.Dapi(read)["calls"])[0])["data"] is Dictionary<string, object> data && data.Count > 0 ? (Dictionary<string, object>)((Dictionary<string, object>)data["allianceInvites_" + other])["messages"] : null) != null && messages.Count > 0), "the invite did not arrive");
		Dictionary<string, object> invite = (Dictionary<string, object>)messages.Values.Single();
		Assert.Equal(AllianceInviteManager.InviteText, invite["text"]);
		Assert.Equal("Good Neighbours", ((Dictionary<string, object>)Server.ServerJson.Parse((string)invite["meta"]))["allianceName"]);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Signed in to Facebook on the account page, the invite dialog's Facebook invite lists
	/// the Facebook friend who doesn't play by their Facebook name (the stand-in names its users as
	/// this machine's user), and Send sends them the app request.
	/// </summary>
	[Fact]
	public void FacebookInviteReachesAFriendWhoDoesNotPlay()
	{
		StartGame();
		const string friend = "100000000005301";
		Dictionary<string, object> zids = (Dictionary<string, object>)((Dictionary<string, object>)((List<object>)GameTest.Dapi("{\"c\":[{\"m\":\"zids.map\",\"al\":{\"fromNetwork\":\"1\",\"uids\":[\"" + friend + "\"]}}]}")["calls"])[0])["data"];
		string fbZid = ((Dictionary<string, object>)zids[friend])["18"].ToString();
		Befriend(fbZid);
		Tap(Shown("SettingsButton"));
		Transform settingsDialog = Shown("GameSettingsDialog(Clone)").transform;
		Tap(Shown("AccountButton"));
		Tap(Shown("FacebookButton"));
		Assert.True(RunUntilAnswered(() => SocialManager.IsFacebookAuthenticated), "the Facebook connect did not sign in");
		Tap(settingsDialog.Find("CloseButton").gameObject);
		OpenSocialCenter();
		// The login's friends load ran before the server knew the player's Facebook account; the game
		// refreshes the friends it knows every ten minutes.
		EngineLoop.RunSeconds((int)PelneVexDatabase.GetSetting("RefreshFriendBlobsPeriodSeconds") + 1);
		Assert.True(RunUntilAnswered(() => SocialManager.Instance.InvitableUserFriends.Count > 0), "the invitable friends were not loaded");
		Tap(Shown("BuddiesTab"));
		Tap(Shown("InviteFriendsButton"));
		Tap(Shown("SocialCenterInviteFriendsDialog(Clone)").transform.Find("FacebookInviteButton").gameObject);
		Transform picker = Shown("MFSMainDialog(Clone)").transform;
		Assert.True(RunUntilAnswered(() => picker.GetComponentInChildren<FriendCell>() != null), "no friend was listed");
		Assert.Equal(Environment.UserName, picker.GetComponentInChildren<FriendCell>().nameLabel.text);
		Tap(picker.Find("SendButton").gameObject);
		using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
		{
			Assert.True(RunUntilAnswered(() => http.GetStringAsync(Facebook.Unity.FB.GraphUrl.TrimEnd('/') + "/" + friend + "/apprequests").Result.Contains("\"to\":\"" + friend + "\"")), "the app request did not arrive");
		}
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The weekly board opens once the game has loaded, and refreshing it brings in the
	/// score another player keeps on the server for the player's tier.
	/// </summary>
	[Fact]
	public void LeaderboardRefreshBringsInTheServersScores()
	{
		StartGame();
		LeaderboardManager manager = LeaderboardManager.Instance;
		RealLeaderboard leaderboard = null;
		Assert.True(EngineLoop.RunUntil(() => (leaderboard = manager.GetLeaderboardById("weekly_tournament") as RealLeaderboard) != null && leaderboard.IsInitialized, kMaxFrames), "the board did not open");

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

	/// <summary>
	/// A tap on the farm's mailbox opens the social center; its inbox tab lists the gift
	/// another player sent as a card with the gift's amount.
	/// </summary>
	[Fact]
	public void MailboxOpensTheSocialCenterWhoseInboxListsAGift()
	{
		StartGame();
		SendGift("5301", "wheat", 3);
		TapEntity(Entity("mailbox"));
		Assert.NotNull(Shown("SocialCenterDialog(Clone)"));
		Assert.Equal(3, ShownGiftCard().GetComponent<SocialCenterGiftCard>().GiftAmount);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// From the gifting level (a saved game at level 6): the mailbox's first tap opens the
	/// speed seed intro, whose close grants the starting speed seeds; the next tap opens the social
	/// center.
	/// </summary>
	[Fact]
	public void MailboxAtTheGiftingLevelIntroducesSpeedSeeds()
	{
		FarmProductionTests.SaveNewFarmAtLevel(FacebookGiftingManager.LevelGate);
		StartGame();
		int seeds = InventoryHelper.Currency.GetCount("speedseed");
		TapEntity(Entity("mailbox"));
		Tap(Shown("SpeedSeedIntroDialog(Clone)").transform.Find("CloseButton").gameObject);
		Assert.True(EngineLoop.RunUntil(() => InventoryHelper.Currency.GetCount("speedseed") == seeds + 3, kMaxFrames), "the starting speed seeds were not granted");
		TapEntity(Entity("mailbox"));
		Assert.NotNull(Shown("SocialCenterDialog(Clone)"));
		Assert.Null(Shown("SpeedSeedIntroDialog(Clone)"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The HUD's camera button frames the farm: the screenshot state under an empty HUD; the
	/// shutter takes the picture, which the share panel shows; its share saves the picture for the
	/// device's share sheet, and closing it brings the play state and its HUD back.
	/// </summary>
	[Fact]
	public void ScreenshotTakenFromTheCameraButtonIsShared()
	{
		StartGame();
		Tap(Shown("HudScreenshotButton"));
		Assert.NotNull(Shown("TakeScreenshotDialog(Clone)"));
		Assert.Same(ScreenshotState.Instance, SVGameStateManager.Instance.CurrentState());
		Assert.Null(Shown("HudScreenshotButton"));

		Tap(Shown("ShutterButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("ScreenShotShare(Clone)") != null, kMaxFrames), "the share panel did not open");
		GameObject share = Shown("ScreenShotShare(Clone)");
		Assert.NotNull(share.transform.Find("Picture").GetComponent<UITexture>().mainTexture);
		Tap(share.transform.Find("ShareButton").gameObject);
		EngineLoop.RunSeconds(1);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "screenshot.png")));
		Tap(share.transform.Find("CloseButton").gameObject);
		EngineLoop.RunSeconds(1);
		Assert.Null(Shown("ScreenShotShare(Clone)"));
		Assert.IsType<PlayState>(SVGameStateManager.Instance.CurrentState());
		Assert.NotNull(Shown("HudScreenshotButton"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The tweet: at level 9 the farm's birdhouse shows; the community dialog's birdhouse tab
	/// (the HUD's boost bar) tweets the package's tweet from the linked Twitter account.
	/// </summary>
	[Fact]
	public void TweetFromTheBirdhouseTabIsPosted()
	{
		StartGame();
		OpenBirdhouseTab();
		Tap(Shown("TweetButton"));
		SVTwitter.Tweet tweet = Assert.Single(SVTwitter.Tweets);
		Assert.Equal("Come and visit my farm!", tweet.Text);
		Assert.True(SVTwitter.IsLinked);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The player reaches level 9, where the birdhouse shows, and opens the community dialog's
	/// birdhouse tab (the HUD's boost bar).
	/// </summary>
	static void OpenBirdhouseTab()
	{
		for (int level = 2; level <= 9; level++)
		{
			InventoryHelper.Currency.Add("xp", PelneVexDatabase.GetProtoLevelForLevel(level).xpRequirement - InventoryHelper.Currency.GetCount("xp"), "earned");
			EngineLoop.Run(2);
		}
		GameObject birdhouse = TwitterManager.Instance.BirdhouseObject;
		Assert.True(EngineLoop.RunUntil(() => birdhouse.activeSelf, kMaxFrames), "the birdhouse did not show");
		Tap(Shown("AddBoostButton"));
		Tap(Shown("CommunityDialog(Clone)").transform.Find("Tabs/TwitterTab").gameObject);
	}

	/// <summary>
	/// The story: signed in to Facebook on the settings' account page, the player taps the
	/// birdhouse tab's story button, which posts the package's story to the player's feed.
	/// </summary>
	[Fact]
	public void StoryFromTheBirdhouseTabIsPosted()
	{
		StartGame();
		Tap(Shown("SettingsButton"));
		Tap(Shown("AccountButton"));
		Tap(Shown("FacebookButton"));
		Assert.True(RunUntilAnswered(() => SocialManager.IsFacebookAuthenticated), "no Facebook session");
		Tap(Shown("GameSettingsDialog(Clone)").transform.Find("CloseButton").gameObject);
		OpenBirdhouseTab();
		string me = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
		Tap(Shown("PostStoryButton"));

		KeyValuePair<string, Dictionary<string, string>> story = Assert.Single(Server.GameServer.FacebookPostsOf(me));
		Assert.EndsWith(":visit", story.Key);
		Assert.Contains("object%3DMisc_visit_farm", story.Value["farm"]);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The castle keep: a tap on the farm's castle keep is announced as the keep's tap,
	/// which opens the castle keep dialog once that dialog is in the game data.
	/// </summary>
	[Fact]
	public void CastleKeepTapIsAnnounced()
	{
		StartGame();
		CastleKeepTap tapped = null;
		CastleKeepTap.OnCastleKeepTap += keep => tapped = keep;
		GameObject castle = Entity("castle_keep");
		TapEntity(castle);
		Assert.Same(castle.GetComponent<CastleKeepTap>(), tapped);
		Assert.Same(castle, CastleKeepTap.CurrentCastle);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The open league's reward follows the player's placement (ranks counted from 0
	/// against the rewards' ranks from 1); a placement the league names no reward for gets the
	/// last place's.
	/// </summary>
	[Fact]
	public void LeagueRewardFollowsThePlacement()
	{
		StartGame();
		LeaderboardManager manager = LeaderboardManager.Instance;
		PeriodicLeaderboard leaderboard = null;
		Assert.True(EngineLoop.RunUntil(() => (leaderboard = manager.GetLeaderboardById("weekly_tournament") as PeriodicLeaderboard) != null, kMaxFrames), "the board did not open");
		ProtoRealLeague league = PelneVexDatabase.GetDataByTypeAndId<ProtoRealLeague>("open_league");
		Assert.Equal("weekly_first_loot", leaderboard.GetRewardsForLeagueAndPlacement(league, 0));
		Assert.Equal("weekly_rest_loot", leaderboard.GetRewardsForLeagueAndPlacement(league, 5));
		Assert.Null(leaderboard.GetRewardsForLeagueAndPlacement(league, -1));
	}

	/// <summary>
	/// A tap on the farm's beach club opens the alliance dialog on the alliances to join;
	/// the player taps another player's alliance and joins it (once: no error follows), and the
	/// dialog shows the player's alliance with both members.
	/// </summary>
	[Fact]
	public void AllianceListedFromTheBeachClubIsJoined()
	{
		StartGame();
		AnotherPlayersAlliance("5001", "Sunny Shore");
		TapEntity(Entity("beach_club"));
		GameObject dialog = JoinListedAlliance(Shown("AllianceV2ManagerDialog(Clone)"));
		Assert.Equal("Sunny Shore", AllianceManager.CurrentAlliance.Name);
		Assert.True(EngineLoop.RunUntil(() => dialog.transform.Find("MyAlliance").gameObject.activeInHierarchy, kMaxFrames), "the player's alliance was not shown");
		Assert.True(RunUntilAnswered(() => dialog.transform.Find("MyAlliance/Members/Grid").childCount == 2), "the members were not listed");
		Assert.Null(Shown("GenericMultifunctionDialog(Clone)"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// From the HUD's boost bar (its add-boost cell) the community dialog opens on its
	/// boosts panel; its shop sells a bottle of scrolls for coins (card, then confirm), the bottle
	/// opens into a scroll, and the scroll sent to the alliance raises wheat's sell price.
	/// </summary>
	[Fact]
	public void BottleBoughtInTheBoostsShopGivesAScrollWhoseBoostTheAllianceGets()
	{
		StartGame();
		AnotherPlayersAlliance("5201", "Boosters");
		Tap(JoinAllianceFromTheBoostsPanel().transform.Find("CloseButton").gameObject);
		EngineLoop.RunSeconds(1);
		SVInventory currency = SVPlayer.Instance.GetInventory("currency");
		// The player's savings: the bottle's price.
		currency.Add("coin", 10, "saved");
		Tap(Shown("AddBoostButton"));
		Assert.NotNull(Shown("CommunityDialog(Clone)"));
		Tap(Shown("GetMoreButton"));
		Tap(Shown("SocialBoostBuy(Clone)").transform.Find("Card0/BuyButton").gameObject);
		Tap(Shown("SocialBoostBuyConfirm(Clone)").transform.Find("BuyButton").gameObject);
		EngineLoop.RunSeconds(1);
		Assert.Equal(0, currency.GetCount("coin"));
		Assert.Equal(1, currency.GetCount("BoostScroll_SellWheat"));
		Assert.Null(Shown("SocialBoostBuy(Clone)"));

		Transform boosts = Shown("BoostContent").transform;
		Tap(boosts.Find("Scrolls/Scroll0/Icon").gameObject);
		Tap(boosts.Find("Activation/SendButton").gameObject);
		Assert.Equal(0, currency.GetCount("BoostScroll_SellWheat"));
		// The alliance's boosts reach the game with its next read of the alliance's market.
		EngineLoop.RunSeconds(300);
		Assert.True(RunUntilAnswered(() => BoostManager.ApplyBoost(10, BoostModifierType.BonusSellCoins, "wheat") == 12), "the boost did not apply");
		Assert.True(boosts.Find("Slots/Slot0").GetComponent<SocialBoostSlotViewModel>().HasBoost);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
