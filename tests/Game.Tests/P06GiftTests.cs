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
/// card in the social center; a gift the player sends waits on the server for its receiver, and
/// the same player can be sent no second one until the cooldown has passed.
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
	/// Job 49: another player's gift of wheat is listed in the social center's inbox (the HUD's
	/// social button, the inbox tab); tapping its accept button grants the wheat and closes the gift
	/// on the server; the button is gone, so it is accepted once.
	/// </summary>
	[Fact]
	public void AGiftFromAnotherPlayerIsAcceptedOnceFromTheInbox()
	{
		StartGame();
		string me = SVGameManager.PlayerIDString;
		P06JobTests.SendGift("3401", "wheat", 2);
		int wheat = InventoryHelper.Currency.GetCount("wheat");
		P06JobTests.OpenSocialCenter();
		GameObject card = P06JobTests.ShownGiftCard();
		Assert.Equal(2, card.GetComponent<SocialCenterGiftCard>().GiftAmount);

		GameObject accept = card.transform.Find("AcceptButton").gameObject;
		Tap(accept);
		Assert.False(accept.activeInHierarchy);

		Assert.Equal(wheat + 2, InventoryHelper.Currency.GetCount("wheat"));
		Assert.True(RunUntilAnswered(() => GiftsOnTheServerFor(P15ServerTests.SignedInClient("3401"), me).Count == 0), "the gift stayed open on the server");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Jobs 49 and 53: the inbox asked for again after a gift was accepted lists a gift that
	/// arrived since (5 corn from another player), and not the accepted one.
	/// </summary>
	[Fact]
	public void TheInboxAskedAgainListsNewGiftsAndNotAcceptedOnes()
	{
		StartGame();
		P06JobTests.SendGift("3404", "wheat", 2);
		P06JobTests.OpenSocialCenter();
		Tap(P06JobTests.ShownGiftCard().transform.Find("AcceptButton").gameObject);
		P06JobTests.SendGift("3405", "corn", 5);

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
