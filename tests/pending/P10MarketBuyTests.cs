using System;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Buying from the market and from a purchase MOTD pack (jobs 17 and 19) from the start. Both
/// reach the player's granted market items (InventoryHelper.GrantedMarketItems), which casts the
/// "grantedItem" inventory to GrantedMarketItemInventory; the start's scene makes that inventory a
/// plain SVInventory, so these wait in tests/pending/ until the scene's Player object holds a
/// GrantedMarketItemInventory named "grantedItem". With it, both pass.
/// Trading (job 21) passes when it is the first test of the run to start the game; after another
/// test has started it, the services client kept from that start never answers (its requests wait
/// on the earlier start's thread dispatcher), so it waits here too.
/// </summary>
public class P10MarketBuyTests : GameTest
{
	const string kFence = "deco_fence";

	static MarketCard Card(string itemId)
	{
		MarketCard card = new GameObject("card_" + itemId).AddComponent<MarketCard>();
		card.SetMarketItem(PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemId));
		return card;
	}

	/// <summary>
	/// Job 17: dragging an unlocked card out of the market starts placing its item; confirming the
	/// placement charges its price and completes the buy, and the item stands in the world.
	/// </summary>
	[Fact]
	public void BuyingAndPlacingAMarketItemChargesItsPrice()
	{
		StartGame();
		Assert.NotNull(MarketController.Instance);
		InventoryHelper.Currency.Add("coins", 25, "test");
		int coins = InventoryHelper.Currency.GetCount("coins");
		string completed = null;
		SVGameNotifications.MarketBuyCompleteHandler onComplete = (itemId, item, category, fromInventory, fromStorage) => completed = itemId;
		SVGameNotifications.MarketBuyComplete += onComplete;
		try
		{
			MarketCard card = Card(kFence);
			Assert.False(card.IsLocked);

			UICamera.Drag(card.gameObject, new Vector2(0f, 40f));
			Assert.Empty(EngineLoop.Exceptions);
			Assert.True(SVGameStateManager.Instance.CurrentState() is MarketPlacementState);
			Assert.Same(card.Item, MarketController.Instance.GetPendingItem());

			GameObject.Find("EntityPlacement").GetComponent<EntityPlacementController>().PlacementDone(true);

			Assert.Empty(EngineLoop.Exceptions);
			Assert.Equal(kFence, completed);
			Assert.Equal(coins - 10, InventoryHelper.Currency.GetCount("coins"));
			Assert.Null(MarketController.Instance.GetPendingItem());
			Assert.False(SVGameStateManager.Instance.CurrentState() is MarketPlacementState);
		}
		finally
		{
			SVGameNotifications.MarketBuyComplete -= onComplete;
		}
	}

	/// <summary>
	/// Job 19: buying a card of a purchase MOTD pack with coins charges its price and grants the
	/// item to place for free; the card then counts as bought, and buying it again charges nothing.
	/// </summary>
	[Fact]
	public void BuyingAPackCardGrantsItsItemOnce()
	{
		StartGame();
		InventoryHelper.Currency.Add("coins", 25, "test");
		int coins = InventoryHelper.Currency.GetCount("coins");
		PurchaseMOTD pack = new GameObject("pack").AddComponent<PurchaseMOTD>();
		pack.rewardCards = new PurchaseMOTDSlot[0];

		pack.Purchase(kFence, null);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(coins - 10, InventoryHelper.Currency.GetCount("coins"));
		Assert.Equal(1, InventoryHelper.GrantedMarketItems.GetCount(kFence));
		Assert.True(pack.IsPurchased(kFence, null));

		pack.Purchase(kFence, null);

		Assert.Equal(coins - 10, InventoryHelper.Currency.GetCount("coins"));
	}

	/// <summary>
	/// Job 21: posting an offer from the start: the trading manager sends it to the game's server,
	/// which opens it with the signed-in player as its seller; nothing is left pending.
	/// </summary>
	[Fact]
	public void AnOfferPostedFromTheStartOpensOnTheServer()
	{
		StartGame();
		Assert.NotNull(TradingManager.Instance);
		TradingService.AuctionError error = null;

		TradingOffer offer = TradingManager.Instance.CreateOffer("wheat", 2, 10, "coins", false, false, false, 0, (o, e) => error = e);
		Assert.Single(TradingManager.Instance.GetPendingCreateOffers());
		Assert.True(EngineLoop.RunUntil(() =>
		{
			Thread.Sleep(10);
			return error != null || TradingManager.Instance.GetPendingCreateOffers().Count == 0;
		}, 1000), "the post got no answer");

		Assert.Null(error);
		Assert.Equal(TradingOffer.State.ACTIVE, offer.state);
		Assert.Equal(TradingService.PlayerId, offer.sellerZid);
		Assert.Equal(2, offer.amount);
	}
}
