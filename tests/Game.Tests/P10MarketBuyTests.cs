using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Buying from the market and from a purchase MOTD pack (jobs 17 and 19) from the start, and
/// trading with other players (job 21): posting an offer, buying another player's offer from its
/// cell, collecting the coins of a sold offer.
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
		Assert.True(RunUntilAnswered(() => error != null || TradingManager.Instance.GetPendingCreateOffers().Count == 0), "the post got no answer");

		Assert.Null(error);
		Assert.Equal(TradingOffer.State.ACTIVE, offer.state);
		Assert.Equal(TradingService.PlayerId, offer.sellerZid);
		Assert.Equal(2, offer.amount);
	}

	/// <summary>
	/// A cell of the buy panel with a child for each of its parts.
	/// </summary>
	static TradeBuyOfferCell CellPrefab()
	{
		TradeBuyOfferCell cell = new GameObject("cell").AddComponent<TradeBuyOfferCell>();
		foreach (FieldInfo field in typeof(TradeBuyOfferCell).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			GameObject part = new GameObject(field.Name);
			part.transform.parent = cell.transform;
			field.SetValue(cell, field.FieldType == typeof(GameObject) ? (object)part : part.AddComponent(field.FieldType));
		}
		return cell;
	}

	/// <summary>
	/// Job 21: another player's offer, posted to the game's server, is found among the advertised
	/// offers when the buy panel opens; tapping its cell buys it: the goods arrive, the coins go, and
	/// the server has it sold to the player.
	/// </summary>
	[Fact]
	public void AnotherPlayersOfferIsBoughtFromItsCell()
	{
		StartGame();
		// The search starts at a random segment; the other player's offer lies in that one.
		UnityEngine.Random.seed = 21;
		int segment = UnityEngine.Random.Range(0, TradingManager.NUM_SEARCH_SEGMENTS);
		TradingService seller = new TradingService();
		seller.Initialize(P15ServerTests.SignedInClient("3201"));
		TradingOffer posted = TradingOffer.CreateOffer("3201_wheat", "wheat", null, 2, 10, "coins", false, true, false, 0, segment);
		List<TradingOffer> sellersOffers = null;
		seller.PostOffer(posted, (zid, offers) => sellersOffers = offers, null, "simple");
		Assert.True(RunUntilAnswered(() => sellersOffers != null), "the other player's post got no answer");
		InventoryHelper.Currency.Add("coins", 25, "test");
		int coins = InventoryHelper.Currency.GetCount("coins");
		int wheat = InventoryHelper.Currency.GetCount("wheat");

		GameObject panelObject = new GameObject("TradeBuyPanel");
		panelObject.SetActive(false);
		TradeBuyPanel panel = panelObject.AddComponent<TradeBuyPanel>();
		panel.Grid = new GameObject("Grid").AddComponent<UIGrid>();
		panel.Grid.transform.parent = panelObject.transform;
		panel.DragPanel = panelObject;
		panel.CellPrefab = CellPrefab();
		UnityEngine.Random.seed = 21;
		panelObject.SetActive(true);
		Assert.True(RunUntilAnswered(() => panel.Grid.transform.childCount > 0), "the offer was not found");
		TradeBuyOfferCell cell = panel.Grid.transform.GetChild(0).GetComponent<TradeBuyOfferCell>();

		cell.SendMessage("OnClick");
		Assert.True(RunUntilAnswered(() => InventoryHelper.Currency.GetCount("coins") != coins), "the buy got no answer");

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(coins - 20, InventoryHelper.Currency.GetCount("coins"));
		Assert.Equal(wheat + 2, InventoryHelper.Currency.GetCount("wheat"));
		TradingOffer bought = TradingManager.Instance.service.CacheData.advertisedOffers[0];
		Assert.Equal(TradingOffer.State.CLOSED, bought.state);
		Assert.Equal("3201", bought.sellerZid);
		Assert.Equal(TradingService.PlayerId, bought.buyerZid);
	}

	/// <summary>
	/// Job 21: an offer the seafarer put up for sale and another player bought is collected through
	/// the trading manager: the server has it rewarded and the coins it was sold for reach the seller.
	/// </summary>
	[Fact]
	public void TheSellerCollectsTheCoinsOfASoldOffer()
	{
		StartGame();
		SeafarerManager.Instance.CreateOffer("wheat", 2, 10, false);
		Assert.True(RunUntilAnswered(() => TradingManager.Instance.GetPendingCreateOffers().Count == 0), "the post got no answer");
		TradingOffer sold = Assert.Single(TradingManager.Instance.service.CacheData.zidToOfferList[TradingService.PlayerId]);
		TradingService buyer = new TradingService();
		buyer.Initialize(P15ServerTests.SignedInClient("3301"));
		List<TradingOffer> bought = null;
		// The other player's client sends its own player id as the buyer's.
		string me = TradingService.PlayerId;
		SVGameManager.SetPlayerId("3301");
		buyer.BuyOffer(TradingOffer.CreateOffer(sold.id, new Dictionary<string, object>()), null, (zid, offers) => bought = offers);
		SVGameManager.SetPlayerId(me);
		Assert.True(RunUntilAnswered(() => bought != null), "the other player's buy got no answer");
		int coins = InventoryHelper.Currency.GetCount("coins");

		List<TradingOffer> left = null;
		TradingManager.Instance.CollectOffer(sold, (zid, offers) => left = offers);
		Assert.True(RunUntilAnswered(() => left != null), "the collect got no answer");

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(TradingOffer.State.REWARDED, sold.state);
		Assert.Equal("3301", sold.buyerZid);
		Assert.Equal(coins + 20, InventoryHelper.Currency.GetCount("coins"));
		Assert.Empty(left);
	}
}
