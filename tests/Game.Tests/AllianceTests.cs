using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// Alliances from the start: creating one, its chat, and the alliance rules they
/// rest on, through the alliance manager and the guild service of the server stand-in.
/// </summary>
public class AllianceTests : GameTest
{
	/// <summary>
	/// A player in no alliance has no alliance chat: below the alliances' level the club
	/// tab shows them locked; a message to the alliance reports it.
	/// </summary>
	[Fact]
	public void AllianceChatNeedsAnAlliance()
	{
		StartGame();
		Tap(Shown("AddBoostButton"));
		Tap(Shown("FarmClubTab"));
		Assert.NotNull(Shown("AllianceChatLocked(Clone)"));
		Assert.Null(Shown("AllianceChatPanel(Clone)"));
		Assert.NotNull(AllianceManager.Instance);
		Assert.False(AllianceManager.InAlliance);
		Assert.False(AllianceChatManager.AllConversationsAreValid());

		string error = null;
		AllianceManager.SendCustomMessageToChat(null, new AllianceChatMessage("notifSocialRequest"), e => error = e);
		Assert.Equal("NOT_IN_ALLIANCE", error);
	}

	/// <summary>
	/// An alliance the player creates becomes theirs, and the server knows them as its
	/// member when the game asks it again.
	/// </summary>
	[Fact]
	public void CreatedAllianceIsThePlayers()
	{
		StartGame();
		Assert.True(EngineLoop.RunUntil(() => AllianceManager.IsAllianceInitialized, kMaxFrames), "the alliance was never asked for");
		Assert.False(AllianceManager.InAlliance);

		AllianceInfo wanted = new AllianceInfo((string)null) { Name = "Sunny Shore", Description = "all welcome", Language = "en" };
		Legacy.Wellezo.Dravalin.GuildsV2.CallbackArgs created = null;
		AllianceManager.Create(wanted, true, result => created = result);
		Assert.True(EngineLoop.RunUntil(() => created != null, kMaxFrames), "the alliance was not created");
		Assert.Equal(Legacy.Wellezo.Dravalin.GuildsV2.Result.Success, created.Result);
		Assert.True(AllianceManager.InAlliance);
		string id = AllianceManager.CurrentAlliance.Id;
		Assert.True(AllianceManager.IsAllianceMember(SVGameManager.PlayerIDString));

		AllianceManager.SetCurrentAlliance(null);
		bool refreshed = false;
		AllianceManager.RefreshCurrentAlliance(() => refreshed = true);
		Assert.True(EngineLoop.RunUntil(() => refreshed, kMaxFrames), "the alliance was not read back");
		Assert.Equal(id, AllianceManager.CurrentAlliance.Id);
		Assert.Equal("Sunny Shore", AllianceManager.CurrentAlliance.Name);
	}

	/// <summary>
	/// Leaving the alliance (what the leave button's yes does) takes the player
	/// out of it on the server too, so the game asking again finds the player in none.
	/// </summary>
	[Fact]
	public void LeavingTheAllianceLeavesThePlayerInNone()
	{
		StartGame();
		AllianceInfo alliance = CreateAlliance("Quiet Cove");
		string quit = null;
		AllianceManager.AllianceQuit += id => quit = id;

		GuildsV2.CallbackArgs left = null;
		alliance.Leave(result => left = result);
		Assert.True(EngineLoop.RunUntil(() => left != null, kMaxFrames), "the leave was not answered");
		Assert.Equal(GuildsV2.Result.Success, left.Result);
		Assert.False(AllianceManager.InAlliance);
		Assert.Equal(alliance.Id, quit);

		bool refreshed = false;
		AllianceManager.RefreshCurrentAlliance(() => refreshed = true);
		Assert.True(EngineLoop.RunUntil(() => refreshed, kMaxFrames), "the alliance was not asked for again");
		Assert.False(AllianceManager.InAlliance);
	}

	/// <summary>
	/// The leader ejects a member (the guild service's removal, which the member
	/// card's eject asks for); the member list fetched afterwards no longer holds them.
	/// </summary>
	[Fact]
	public void TheLeaderEjectsAMember()
	{
		StartGame();
		AllianceInfo alliance = CreateAlliance("Busy Bees");
		const string other = "900002";
		GuildsV2.CallbackArgs joined = null;
		GuildsV2.Members.AddPlayerToGuild(alliance.Id, other, result => joined = result);
		Assert.True(EngineLoop.RunUntil(() => joined != null, kMaxFrames), "the other player did not join");
		Assert.Equal(GuildsV2.Result.Success, joined.Result);
		Assert.True(RefreshMembers(alliance).IsMember(other));
		Assert.Equal(2, alliance.MemberCount);

		GuildsV2.CallbackArgs ejected = null;
		GuildsV2.Members.RemovePlayerFromGuild(alliance.Id, other, result => ejected = result);
		Assert.True(EngineLoop.RunUntil(() => ejected != null, kMaxFrames), "the member was not ejected");
		Assert.Equal(GuildsV2.Result.Success, ejected.Result);

		Assert.False(RefreshMembers(alliance).IsMember(other));
		Assert.True(alliance.IsMember(SVGameManager.PlayerIDString));
		Assert.Equal(1, alliance.MemberCount);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Alliance chat and help from the HUD: in another player's alliance, whose leader asked the
	/// alliance for help, the player opens the community dialog (the boost bar's add cell) and taps
	/// the club tab: the chat shows the leader's request; the player types and sends a message,
	/// which the server keeps and the chat shows; the request's help button opens the helping-hand
	/// dialog, whose farmhand's send button lends the farmhand to the leader (the leader reads it in
	/// the alliance's notification conversation).
	/// </summary>
	[Fact]
	public void AllianceChatSendsAMessageAndLendsAFarmhandToAMemberWhoAskedForHelp()
	{
		StartGame();
		const string leader = "5301";
		SocialTests.AnotherPlayersAlliance(leader, "Chatters");
		Tap(SocialTests.JoinAllianceFromTheBoostsPanel().transform.Find("CloseButton").gameObject);
		EngineLoop.RunSeconds(1);
		string notifs = AllianceManager.CurrentAlliance.Id + AllianceChatManager.NotifSuffix;
		// The leader's help request for an order, as the leader's game posts it to the alliance.
		SocialHelpRequest request = new SocialHelpRequest { _orderboardId = "wholesale", _type = SocialHelpRequestType.Club, _itemId = "wheat", _itemQty = 5, _requesterId = leader };
		AllianceChatMessage asked = new AllianceChatMessage(AllianceChatPanel.HelpRequestAction) { Payload = request.Serialize() };
		MemberCalls(leader, "join", notifs, null);
		MemberCalls(leader, "addMessage", notifs, new Dictionary<string, object> { { "message", asked.Action }, { "meta", Json.Serialize(asked.ToExtraData()) } });

		Tap(Shown("AddBoostButton"));
		Tap(Shown("FarmClubTab"));
		Assert.True(RunUntilAnswered(() => Shown("AllianceChatHelpRequestCell(Clone)") != null), "the chat did not show the request");
		Transform chat = Shown("AllianceChatPanel(Clone)").transform;
		chat.Find("Input").GetComponent<UIInput>().value = "hello club";
		Tap(chat.Find("SendButton").gameObject);
		Assert.True(RunUntilAnswered(() => chat.Find("Messages").GetComponentsInChildren<UILabel>().Any(l => l.text == "hello club")), "the sent message was not shown");
		Assert.Equal("hello club", AllianceChatManager.ChatConversation.ReceivedMessages.Single(m => m.FromZid == SVGameManager.PlayerIDString).Text);

		Tap(Shown("AllianceChatHelpRequestCell(Clone)").transform.Find("HelpButton").gameObject);
		Tap(Shown("HelpingHandDialog(Clone)").transform.Find("Farmhands/HelpingHandDonateCell(Clone)/SendButtonOn/SendButton").gameObject);
		Dictionary<string, object> lent = null;
		Assert.True(RunUntilAnswered(() =>
		{
			Dictionary<string, object> read = MemberCalls(leader, "get", null, new Dictionary<string, object> { { "conversationIds", new List<object> { notifs } }, { "infoTypes", new List<object> { "messages" } } });
			lent = ((Dictionary<string, object>)((Dictionary<string, object>)read[notifs])["messages"]).Values.Cast<Dictionary<string, object>>().FirstOrDefault(m => (string)m["zid"] == SVGameManager.PlayerIDString);
			return lent != null;
		}), "the farmhand was not lent");
		Dictionary<string, object> meta = (Dictionary<string, object>)Json.Deserialize((string)lent["meta"]);
		Assert.Equal(HelpingHandDialog.LendHeroAction, meta[AllianceChatMessage.ActionKey]);
		Assert.Equal("hero_rosie," + leader, meta[AllianceChatMessage.PayloadKey]);
		EngineLoop.RunSeconds(1);
		Assert.Null(Shown("HelpingHandDialog(Clone)"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Points added to the alliance's currencies come back as the server's transactions, each
	/// with its amount and the id the server gave it.
	/// </summary>
	[Fact]
	public void AllianceCurrencyTransactionsComeBackWithTheirIds()
	{
		StartGame();
		CreateAlliance("Sunny Shore");
		GuildsV2.CallbackArgs posted = null;
		AllianceManager.PerformGuildCurrencyTransactions(new List<Legacy.Wellezo.Dravalin.GuildsModelV2.CurrencyActionParameters> { new Legacy.Wellezo.Dravalin.GuildsModelV2.CurrencyActionParameters("coop_points", 5, "Update") }, result => posted = result);
		Assert.True(EngineLoop.RunUntil(() => posted != null, kMaxFrames), "the transaction was not answered");
		var transaction = ((GuildsV2.CallbackArgs<Legacy.Wellezo.Dravalin.GuildsModelV2.MultipleGuildCurrencyTransactionDataModel>)posted).ResponseContainer.SingleItem.Transactions[0];
		Assert.Equal(5L, transaction.Amount);
		Assert.NotNull(transaction.TransactionId);
	}

	/// <summary>
	/// Another player's game calls the server's conversations (as that player); the call's answer.
	/// </summary>
	static Dictionary<string, object> MemberCalls(string memberId, string method, string conversationId, Dictionary<string, object> arguments)
	{
		Dictionary<string, object> args = arguments ?? new Dictionary<string, object>();
		args["userId"] = memberId;
		if (conversationId != null)
		{
			args["conversationId"] = conversationId;
		}
		Dictionary<string, object> payload = new Dictionary<string, object>
		{
			{ "t", new Dictionary<string, object> { { "u", memberId } } },
			{ "c", new List<object> { new Dictionary<string, object> { { "m", "Conversations." + method }, { "al", args } } } }
		};
		using (HttpClient http = new HttpClient())
		{
			HttpResponseMessage reply = http.PostAsync(Server.GameServer.Url + "/dapi", new StringContent("v=1&p=" + Uri.EscapeDataString(Json.Serialize(payload)), Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
			Dictionary<string, object> call = (Dictionary<string, object>)((List<object>)((Dictionary<string, object>)Json.Deserialize(reply.Content.ReadAsStringAsync().Result))["calls"])[0];
			Assert.Equal("ok", call["result"]);
			return call["data"] as Dictionary<string, object>;
		}
	}

	static AllianceInfo RefreshMembers(AllianceInfo alliance)
	{
		GuildsV2.CallbackArgs fetched = null;
		alliance.RefreshMembers(result => fetched = result);
		Assert.True(EngineLoop.RunUntil(() => fetched != null, kMaxFrames), "the members were not fetched");
		Assert.Equal(GuildsV2.Result.Success, fetched.Result);
		return alliance;
	}
}
