using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Dravalin.Services.Common;
using Xunit;

/// <summary>
/// Market, purchases, boosts, trading and ads, each from the player's tap on the HUD.
/// </summary>
public class MarketAndPurchaseTests : GameTest
{
	const string kFence = "deco_fence";
	const string kWheatBoost = "boost_fast_wheat";
	const string kScarecrow = "deco_scarecrow";

	/// <summary>
	/// The market, opened from its HUD button, on the tab of that name.
	/// </summary>
	static Market OpenMarket(string tab)
	{
		Tap(Shown("ButtonOpenMarketDialog"));
		Market market = UnityEngine.Object.FindObjectOfType<Market>();
		Assert.NotNull(market);
		Tap(market.transform.Find("Tabs/" + tab).gameObject);
		return market;
	}

	/// <summary>
	/// The card of the item shown in the open market.
	/// </summary>
	static MarketCard Card(Market market, string itemId)
	{
		foreach (MarketCard card in market.GetComponentsInChildren<MarketCard>())
		{
			if (card.ItemId == itemId)
			{
				return card;
			}
		}
		return null;
	}

	/// <summary>
	/// The market button opens the market; the fence's card dragged out of the decorations
	/// places a fence on the farm; the placement's confirm button takes its price, and the fence
	/// stands on the farm.
	/// </summary>
	[Fact]
	public void AFenceIsBoughtFromTheMarketAndPlaced()
	{
		StartGame();
		Market market = OpenMarket("Decorations");
		MarketCard card = Card(market, kFence);
		Assert.NotNull(card);
		Assert.False(card.IsLocked);
		// The player has earned the fence's price.
		KeyValuePair<string, int> price = Assert.Single(ItemManager.Instance.GetDiscountPurchaseCosts(card.Item));
		InventoryHelper.Currency.Add(price.Key, price.Value + 5, "test");

		UICamera.Drag(card.gameObject, new Vector2(0f, 40f));
		EngineLoop.Run(2);
		Assert.True(SVGameStateManager.Instance.CurrentState() is MarketPlacementState);
		Tap(Shown("Confirm"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(5, InventoryHelper.Currency.GetCount(price.Key));
		Assert.NotNull(Entity(kFence));
		Assert.False(SVGameStateManager.Instance.CurrentState() is MarketPlacementState);
	}

	/// <summary>
	/// The wheat boost's card on the market's boosts tab: its buy button asks to confirm,
	/// the confirmation's buy button takes its premium price and starts it: wheat planted grows faster.
	/// </summary>
	[Fact]
	public void AWheatBoostIsBoughtFromTheMarketAndRuns()
	{
		StartGame();
		Market market = OpenMarket("Boosts");
		MarketCard card = Card(market, kWheatBoost);
		Assert.IsType<MarketCardBoost>(card);
		KeyValuePair<string, int> price = Assert.Single(ItemManager.Instance.GetDiscountPurchaseCosts(card.Item));
		InventoryHelper.Currency.Add(price.Key, price.Value, "test");

		Tap(card.buyButton.gameObject);
		Tap(Shown("ButtonBuy"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(0, InventoryHelper.Currency.GetCount(price.Key));
		Assert.NotNull(BoostManager.GetActiveBoostById(kWheatBoost));
		EngineLoop.RunSeconds(1f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<Market>());

		// Wheat planted under the boost grows in the boosted 96 s its seed cell shows, not 120 s.
		InventoryHelper.Currency.Add("coin", 5, "test");
		GameObject plot = Entity("plot");
		TapEntity(plot);
		DragOnto(FarmProductionTests.ToolAt("Anchor0"), plot);
		Assert.InRange(plot.GetComponent<GenericCropStage>().GetWaitTime(), 95, 96);
	}

	/// <summary>
	/// The watch-to-earn button on the HUD: the ad stand-in has a blank video ready and plays
	/// it to its end, so each of two taps counts a view and shows its reward (a cash), which the
	/// player claims; a third tap, past the day's two views, is told there are no videos, and nothing
	/// more is granted; that dialog closes by its OK, and again by a tap outside it.
	/// </summary>
	[Fact]
	public void WatchToEarnRewardsTwoVideosAndRefusesAThird()
	{
		StartGame();
		string cash = (string)PelneVexDatabase.GetSetting("HardCostCurrency");

		for (int i = 1; i <= 2; i++)
		{
			Tap(Shown("WatchToEarn"));
			WatchToEarnRewardDialog reward = UnityEngine.Object.FindObjectOfType<WatchToEarnRewardDialog>();
			Assert.NotNull(reward);
			Assert.Equal("x1", reward.rewardCountLabel.GetCurrentText());
			Assert.Equal(i - 1, InventoryHelper.Currency.GetCount(cash));
			Tap(reward.transform.Find("ClaimButton").gameObject);
			Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<WatchToEarnRewardDialog>() == null, kMaxFrames), "the reward dialog stayed");
			Assert.True(EngineLoop.RunUntil(() => InventoryHelper.Currency.GetCount(cash) == i, kMaxFrames), "the reward was not granted");
			EngineLoop.Run(2);
			Assert.Equal(i.ToString(), SVUIManager.Instance.CurrentHud.GetHudDisplayForResourceName(cash).AmountLabel.text);
		}
		Assert.Equal(0, AdsPlatformManager.Instance.GetViewsAvailable());
		Assert.Null(UnityEngine.Object.FindObjectOfType<SVGenericMultifunctionDialog>());

		foreach (Func<SVGenericMultifunctionDialog, GameObject> leave in new Func<SVGenericMultifunctionDialog, GameObject>[] { d => d.Buttons[0].gameObject, d => d.GetComponent<SVDialog>().dialogScrim })
		{
			Tap(Shown("WatchToEarn"));
			SVGenericMultifunctionDialog dialog = UnityEngine.Object.FindObjectOfType<SVGenericMultifunctionDialog>();
			Assert.NotNull(dialog);
			Assert.Equal(ZLoc.T2("Dialogs", "WatchToEarn_NoVideos_Title"), dialog.TitleLabel.text);
			Tap(leave(dialog));
			Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<SVGenericMultifunctionDialog>() == null, kMaxFrames), "the dialog stayed");
		}
		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(2, InventoryHelper.Currency.GetCount(cash));
	}

	/// <summary>
	/// The buy button beside the premium currency opens the buy page on the cash page: a cell
	/// for each cash package of the catalogue (from the server) that the store lists, with its amount
	/// and the store's price. A package's buy button asks the store to buy it; the store stand-in
	/// answers unpaid (the player declines), so the waiting dialog closes and nothing is granted; a
	/// purchase made paid by the test itself grants its cash.
	/// </summary>
	[Fact]
	public void TwoCashPackagesAreTriedFromTheBuyPageAndDeclined()
	{
		StartGame();
		string cash = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		Wellezo.Payments.IAP.InAppPurchaserBase purchaser = Wellezo.Payments.IAP.InAppPurchasePackage.Instance.InAppPurchaser;
		Assert.True(RunUntilAnswered(() => purchaser.PurchasableItemsById.Count == 3), "the store listed no products");

		Tap(Shown("ButtonOpenInAppPurchaseDialog"));
		EngineLoop.Run(2);
		Assert.True(IAPv2Dialog.IsDialogUp);
		InAppPurchaseCell[] cells = UnityEngine.Object.FindObjectOfType<IAPv2Dialog>().transform.Find("Scroll/Pages/Grid/Cash").GetComponentsInChildren<InAppPurchaseCell>();
		Assert.Equal(3, cells.Length);
		Assert.Equal(new[] { "10", "60", "25" }, Array.ConvertAll(cells, cell => cell.currencyAmounts.text));
		Assert.Equal("$0.99", cells[0].priceLabel.text);
		foreach (InAppPurchaseCell cell in new[] { cells[0], cells[2] })
		{
			Tap(cell.purchaseButton.gameObject);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<SVGenericMultifunctionDialog>());
			EngineLoop.RunSeconds(1f);
			Assert.Null(UnityEngine.Object.FindObjectOfType<SVGenericMultifunctionDialog>());
		}

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(IAPv2Dialog.IsDialogUp);
		Assert.Equal(0, InventoryHelper.Currency.GetCount(cash));

		// Only the test makes a purchase paid: the purchaser reports the small package's purchase
		// validated; the game grants its cash and finishes the purchase with the store.
		Wellezo.Payments.IAP.InAppPurchaser store = (Wellezo.Payments.IAP.InAppPurchaser)purchaser;
		Wellezo.Payments.IAP.Transaction paid = new Wellezo.Payments.IAP.Impl.GooglePlayTransaction(null, store, null, null, null, null);
		paid.State = Wellezo.Payments.IAP.Transaction.TransactionState.Completed;
		paid.TransactionId = "GPA.1";
		paid.PurchasableItem = purchaser.PurchasableItemsById["cash_small"];
		paid.ProductId = paid.PurchasableItem.ProductId;
		store.OnPurchaseCompletedEvent(paid);
		EngineLoop.RunSeconds(1f);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(10, InventoryHelper.Currency.GetCount(cash));
	}

	/// <summary>
	/// The purchase collection's HUD button opens its pack; a card's buy button takes the
	/// scarecrow's price and grants it (the card shows it bought); the scarecrow is then placed from
	/// the market for free.
	/// </summary>
	[Fact]
	public void AScarecrowIsBoughtFromThePackAndPlacedForFree()
	{
		StartGame();
		Tap(Shown("OpenPurchaseCollectionButton"));
		PurchaseMOTDSlot slot = null;
		foreach (PurchaseMOTDSlot shown in UnityEngine.Object.FindObjectsOfType<PurchaseMOTDSlot>())
		{
			if (shown.ItemID == kScarecrow)
			{
				slot = shown;
			}
		}
		Assert.NotNull(slot);
		KeyValuePair<string, int> price = Assert.Single(ItemManager.Instance.GetDiscountPurchaseCosts(PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(kScarecrow)));
		InventoryHelper.Currency.Add(price.Key, price.Value, "test");

		Tap(slot.BuyButton);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(0, InventoryHelper.Currency.GetCount(price.Key));
		Assert.Equal(1, InventoryHelper.GrantedMarketItems.GetCount(kScarecrow));
		Assert.True(slot.CheckMark.activeSelf);

		Tap(slot.GetComponentInParent<PurchaseMOTD>().transform.Find("Close").gameObject);
		EngineLoop.RunSeconds(1f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<MotdMainDialog>());
		Market market = OpenMarket("Decorations");
		UICamera.Drag(Card(market, kScarecrow).gameObject, new Vector2(0f, 40f));
		EngineLoop.Run(2);
		Tap(Shown("Confirm"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.NotNull(Entity(kScarecrow));
		Assert.Equal(0, InventoryHelper.GrantedMarketItems.GetCount(kScarecrow));
		Assert.Equal(0, InventoryHelper.Currency.GetCount(price.Key));
	}

	/// <summary>
	/// Another player's offer of two wheat at 10 coins each, posted on the game's server; the player
	/// taps the seafarer's boat and the sell dialog's buy tab: the buy panel's cell of that offer.
	/// </summary>
	internal static TradeBuyOfferCell AnotherPlayersOfferShown()
	{
		// The search starts at a random segment; the other player's offer lies in that one.
		UnityEngine.Random.seed = 21;
		int segment = UnityEngine.Random.Range(0, TradingManager.NUM_SEARCH_SEGMENTS);
		TradingService seller = new TradingService();
		seller.Initialize(GameTest.SignedInClient("3201"));
		TradingOffer posted = TradingOffer.CreateOffer("3201_wheat", "wheat", null, 2, 10, "coin", false, true, false, 0, segment);
		List<TradingOffer> sellersOffers = null;
		seller.PostOffer(posted, (zid, offers) => sellersOffers = offers, null, "simple");
		Assert.True(RunUntilAnswered(() => sellersOffers != null), "the other player's post got no answer");

		TapEntity(Entity("seafarer"));
		TradeSellDialog dialog = null;
		EngineLoop.RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<TradeSellDialog>()) != null, 300);
		Assert.NotNull(dialog);
		UnityEngine.Random.seed = 21;
		Tap(dialog.transform.Find("Tabs/BuyTab").gameObject);
		TradeBuyPanel panel = dialog.GetComponentInChildren<TradeBuyPanel>();
		Assert.NotNull(panel);
		Assert.True(RunUntilAnswered(() => panel.Grid.transform.childCount > 0), "the offer was not found");
		return panel.Grid.transform.GetChild(0).GetComponent<TradeBuyOfferCell>();
	}

	/// <summary>
	/// Buying: another player's offer is posted on the game's server; the player taps the
	/// seafarer's boat, the sell dialog's buy tab shows the advertised offers, and a tap on the
	/// offer's buy button takes its price in coins and brings its goods; the server has it sold to
	/// the player.
	/// </summary>
	[Fact]
	public void AnotherPlayersOfferIsBoughtFromTheSeafarersBuyTab()
	{
		StartGame();
		InventoryHelper.Currency.Add("coin", 25, "test");
		int wheat = InventoryHelper.Currency.GetCount("wheat");

		TradeBuyOfferCell cell = AnotherPlayersOfferShown();
		Tap(cell.BuyButton.gameObject);
		Assert.True(RunUntilAnswered(() => InventoryHelper.Currency.GetCount("coin") != 25), "the buy got no answer");

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(5, InventoryHelper.Currency.GetCount("coin"));
		Assert.Equal(wheat + 2, InventoryHelper.Currency.GetCount("wheat"));
		Assert.True(cell.RibbonBought.gameObject.activeSelf);
		Assert.Equal("Bought!", cell.RibbonText.text);
		TradingOffer bought = Assert.Single(TradingManager.Instance.service.CacheData.advertisedOffers);
		Assert.Equal(TradingOffer.State.CLOSED, bought.state);
		Assert.Equal(TradingService.PlayerId, bought.buyerZid);
	}

	/// <summary>
	/// Collecting: the player's offer put up with the seafarer is bought by another player
	/// on the game's server; the player taps the seafarer's boat, the sale slot shows the offer, and
	/// a tap on it collects the coins it was sold for and empties the slot; the close button leaves.
	/// </summary>
	[Fact]
	public void TheSellerCollectsASoldOfferFromItsSlot()
	{
		StartGame();
		SeafarerOffer mine = SeafarerManager.Instance.CreateOffer("wheat", 2, 10, false);
		Assert.True(RunUntilAnswered(() => TradingManager.Instance.GetPendingCreateOffers().Count == 0), "the post got no answer");
		TradingService buyer = new TradingService();
		buyer.Initialize(GameTest.SignedInClient("3301"));
		List<TradingOffer> bought = null;
		// The other player's client sends its own player id as the buyer's.
		string me = TradingService.PlayerId;
		SVGameManager.SetPlayerId("3301");
		buyer.BuyOffer(TradingOffer.CreateOffer(mine.id, new Dictionary<string, object>()), null, (zid, offers) => bought = offers);
		SVGameManager.SetPlayerId(me);
		Assert.True(RunUntilAnswered(() => bought != null), "the other player's buy got no answer");
		int coins = InventoryHelper.Currency.GetCount("coin");

		TapEntity(Entity("seafarer"));
		TradeSellDialog dialog = null;
		EngineLoop.RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<TradeSellDialog>()) != null, 300);
		Assert.NotNull(dialog);
		EngineLoop.Run(2);
		TradeSellOfferCell slot = dialog.transform.Find("Slot0").GetComponent<TradeSellOfferCell>();
		Assert.Same(mine, slot.Offer);
		Tap(slot.gameObject);
		Assert.True(RunUntilAnswered(() => slot.Offer == null), "the collect got no answer");

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(coins + 20, InventoryHelper.Currency.GetCount("coin"));
		Assert.Equal(SeafarerOffer.STATUS_DELETED, mine.status);
		Assert.True(slot.EmptyState.activeSelf);
		Tap(dialog.transform.Find("CloseButton").gameObject);
		EngineLoop.RunSeconds(1f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<TradeSellDialog>());
	}

	/// <summary>
	/// Headers set once on a services client are kept for its next requests: a client without a
	/// session that sets the player's token as an additional header has two trading calls in a row
	/// answered as the player.
	/// </summary>
	[Fact]
	public void HeadersSetOnceOnTheServicesClientGoWithEachRequest()
	{
		StartGame();
		ServiceClientBase client = GameTest.SignedInClient("3202");
		string token = client.Session.Token;
		client.SetSession(null);
		client.SetAdditionnalHeaders(new Dictionary<string, string> { { "Authorization", "token " + token } });

		for (int i = 0; i < 2; i++)
		{
			ServiceClientResult<Dictionary<string, object>> released = null;
			client.RequestJson("auction/v1/sellers/3202/release", WebMethod.Post, new Dictionary<string, object>()).Callback(task => released = task.Result);
			Assert.True(RunUntilAnswered(() => released != null), "the call got no answer");
			Assert.True(released.IsSuccessful, "call " + (i + 1) + " was not answered as the player");
		}
	}
}
