using System;
using System.Collections.Generic;
using System.Linq;
using WellezoConstants = Legacy.Wellezo.Dravalin.WellezoConstants;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using UnityEngine;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Dravalin.Services.Common;
using Xunit;

/// <summary>
/// Job 49 from the start: social gifts are market items on the game's server. A gift another
/// player sends reaches the player's inbox through the game's gift query and is accepted from its
/// card; a gift the player sends waits on the server for its receiver, and the same player can be
/// sent no second one until the cooldown has passed.
/// </summary>
public class P06GiftTests : GameTest
{
	/// <summary>
	/// A request of the client, once answered.
	/// </summary>
	internal static IWebResponse Request(ServiceClientBase client, string url, WebMethod method, Dictionary<string, object> payload)
	{
		IWebResponse response = null;
		client.SimpleRequestString(url, method, payload, new Dictionary<string, string>()).Callback(task => response = task.Result.Response);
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
	/// Job 49: another player's client puts a gift of wheat for the player on the market; the
	/// inbox's gift query finds it, and tapping accept on its card grants the wheat and closes the
	/// gift on the server. Accepting it again grants nothing.
	/// </summary>
	[Fact]
	public void AGiftFromAnotherPlayerIsAcceptedOnceFromTheInbox()
	{
		StartGame();
		string me = SVGameManager.PlayerIDString;
		ServiceClientBase sender = P15ServerTests.SignedInClient("3401");
		MarketV2EntitySocial sent = new MarketV2EntitySocial("3401", me, "wheat", 2, new List<string> { SocialGiftManager.kDestinationTagPrefix + "0" }, (int)SocialGiftManager.RequestType.SendGift);
		Dictionary<string, object> item = new Dictionary<string, object>
		{
			{ "style", "limited" }, { "purchase", 1 }, { "qty", 1 }, { "duration", SocialGiftManager.ServerExpirySeconds }, { "entity", sent.SaveJson() }
		};
		string url = string.Format(PelneVexDatabase.GetSetting("TradingCreateUrl").stringValue, WellezoConstants.AppId, "3401", "gift3401");
		Assert.Equal("0", Server.ServerJson.Text((Dictionary<string, object>)Server.ServerJson.Parse(Request(sender, url, WebMethod.Put, item).Text), "status_code"));
		int wheat = InventoryHelper.Currency.GetCount("wheat");

		// The inbox is built at once, then again as the gifts and the invite rewards arrive.
		int builds = 0;
		Action onBuilt = () => builds++;
		SocialCenterCacheManager.OnInboxMessagesUpdated += onBuilt;
		SocialCenterCacheManager.Instance.CheckUpdateInboxList();
		Assert.True(RunUntilAnswered(() => builds >= 3), "the gift query got no answer");
		SocialCenterCacheManager.OnInboxMessagesUpdated -= onBuilt;
		MarketItemInboxMessage message = Assert.Single(SocialCenterCacheManager.Instance.GetInboxMessages().OfType<MarketItemInboxMessage>());
		GameObject inbox = new GameObject("Inbox");
		SocialCenterInboxContent content = inbox.AddComponent<SocialCenterInboxContent>();
		content.Table = new GameObject("Table").AddComponent<UITable>();
		content.NewsGrid = new GameObject("NewsGrid").AddComponent<UIGrid>();
		content.GiftCardPrefab = new GameObject("GiftCard");
		content.GiftCardPrefab.AddComponent<SocialCenterGiftCard>();
		content.FriendRequestPrefab = new GameObject("FriendRequest");
		content.NewsCardPrefab = new GameObject("NewsCard");
		content.Initialize(null);
		SocialCenterGiftCard card = Assert.Single(content.Table.GetComponentsInChildren<SocialCenterGiftCard>());
		Assert.Equal(2, card.GiftAmount);

		card.AcceptGift();
		card.AcceptGift();

		Assert.Equal(wheat + 2, InventoryHelper.Currency.GetCount("wheat"));
		Assert.True(RunUntilAnswered(() => GiftsOnTheServerFor(sender, me).Count == 0), "the gift stayed open on the server");
		Assert.False(message.IsActive);
		Assert.False(SocialGiftManager.Instance.EntityPassesGiftLimits(message.MarketItem));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Job 49: a gift the player sends (the send dialog's bulk send) waits on the server for its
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
		Dictionary<string, object> held = (Dictionary<string, object>)Assert.Single(GiftsOnTheServerFor(P15ServerTests.SignedInClient("3402"), "3402"));
		Dictionary<string, object> entity = (Dictionary<string, object>)held["entity"];
		Assert.Equal(me, entity["ownerId"].ToString());
		Assert.Equal("wheat", entity["itemId"].ToString());
		long now = SocialGiftManager.FeatureTime;
		Assert.False(gifts.CanSendSocialEntityToPlayer(kInbox, kGift, "3402", now));
		Assert.True(gifts.CanSendSocialEntityToPlayer(kInbox, kGift, "3403", now));
		Assert.True(gifts.CanSendSocialEntityToPlayer(kInbox, kGift, "3402", now + (int)PelneVexDatabase.GetSetting("SocialGift_Cooldown")));
		Assert.Empty(EngineLoop.Exceptions);
	}
}
