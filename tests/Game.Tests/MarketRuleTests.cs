using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the market, boosts and trading rest on: a locked card, a placement
/// the player can't pay for, saved boosts, the boost breakdown, a trading offer posted on the
/// game's server, another player's offer the player can't pay for and an unsold offer's slot.
/// </summary>
public class MarketRuleTests : GameTest
{
	const string kMill = "mill_flour";
	const string kFence = "deco_fence";
	const string kWheatBoost = "boost_fast_wheat";

	static MarketCard ShownCard(string tab, string itemId)
	{
		Tap(Shown("ButtonOpenMarketDialog"));
		Market market = UnityEngine.Object.FindObjectOfType<Market>();
		Tap(market.transform.Find("Tabs/" + tab).gameObject);
		foreach (MarketCard card in market.GetComponentsInChildren<MarketCard>())
		{
			if (card.ItemId == itemId)
			{
				return card;
			}
		}
		return null;
	}

	static string SoftCurrency
	{
		get { return (string)PelneVexDatabase.GetSetting("SoftCostCurrency"); }
	}

	/// <summary>
	/// The mill unlocks at a later level: its card is locked, and dragging it buys nothing.
	/// </summary>
	[Fact]
	public void ALockedMarketCardDoesNotBuy()
	{
		StartGame();
		MarketCard card = ShownCard("Buildings", kMill);
		Assert.True(card.IsLocked);

		UICamera.Drag(card.gameObject, new Vector2(0f, 40f));
		EngineLoop.Run(2);

		Assert.False(SVGameStateManager.Instance.CurrentState() is MarketPlacementState);
		Assert.Equal(0, InventoryHelper.Items.GetCount(kMill));
	}

	/// <summary>
	/// A fence placed without the coins for it: the confirm takes nothing and the fence stays a
	/// pending preview in placement (the out-of-coins dialog offers the rest).
	/// </summary>
	[Fact]
	public void APlacementThePlayerCannotPayForChargesNothing()
	{
		StartGame();
		MarketCard card = ShownCard("Decorations", kFence);
		KeyValuePair<string, int> price = Assert.Single(ItemManager.Instance.GetDiscountPurchaseCosts(card.Item));
		InventoryHelper.Currency.Add(price.Key, price.Value - 1, "test");
		UICamera.Drag(card.gameObject, new Vector2(0f, 40f));
		EngineLoop.Run(2);

		Tap(Shown("Confirm"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(price.Value - 1, InventoryHelper.Currency.GetCount(price.Key));
		Assert.Same(card.Item, MarketController.Instance.GetPendingItem());
		Assert.True(SVGameStateManager.Instance.CurrentState() is MarketPlacementState);
		Assert.Equal("Not enough coins", UnityEngine.Object.FindObjectOfType<OutOfResourceDialog>().TitleLabel.text);
	}

	/// <summary>
	/// A boost bought with too little cash: the confirmation's buy takes nothing and starts no boost; the
	/// player is taken to the buy page's cash page (which the store stand-in leaves empty).
	/// </summary>
	[Fact]
	public void ABoostThePlayerCannotPayForOpensTheBuyPage()
	{
		StartGame();
		MarketCard card = ShownCard("Boosts", kWheatBoost);
		KeyValuePair<string, int> price = Assert.Single(ItemManager.Instance.GetDiscountPurchaseCosts(card.Item));
		InventoryHelper.Currency.Add(price.Key, price.Value - 2, "test");

		Tap(card.buyButton.gameObject);
		Tap(Shown("ButtonBuy"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(price.Value - 2, InventoryHelper.Currency.GetCount(price.Key));
		Assert.Null(BoostManager.GetActiveBoostById(kWheatBoost));
		IAPv2Dialog buyPage = UnityEngine.Object.FindObjectOfType<IAPv2Dialog>();
		Assert.NotNull(buyPage);
		Assert.Equal("Get more cash", buyPage.bannerLabel.text);
	}

	static Dictionary<string, object> SavedBoost(long startTime, long endTime)
	{
		return new Dictionary<string, object>
		{
			{ "startTime", startTime },
			{ "duration", endTime - startTime },
			{ "isScheduled", false },
			{ "endTime", endTime }
		};
	}

	/// <summary>
	/// A saved boost runs again after a load while its time is left; one whose time is up is
	/// dropped; the activation counts come back.
	/// </summary>
	[Fact]
	public void SavedBoostsRunAgainUnlessTheirTimeIsUp()
	{
		StartGame();
		long now = SVTime.CurrentUnix();
		Dictionary<string, object> blob = new Dictionary<string, object>
		{
			{ "activeBoosts", new Dictionary<string, object> { { kWheatBoost, SavedBoost(now - 100, now + 3500) } } },
			{ "usedBoostCounts", new Dictionary<string, object> { { "grow", 2 } } }
		};

		BoostManager.Instance.RestoreFromBlobData(blob);

		Assert.NotNull(BoostManager.GetActiveBoostById(kWheatBoost));
		Assert.Equal(96, BoostManager.ApplyBoost(120, BoostModifierType.GrowTime, "wheat"));
		Assert.Equal(120, BoostManager.ApplyBoost(120, BoostModifierType.GrowTime, "corn"));
		Assert.Equal(2, BoostManager.GetUsedBoostCount("grow"));

		blob["activeBoosts"] = new Dictionary<string, object> { { kWheatBoost, SavedBoost(now - 3700, now - 100) } };
		BoostManager.Instance.RestoreFromBlobData(blob);

		Assert.Null(BoostManager.GetActiveBoostById(kWheatBoost));
		Assert.Equal(120, BoostManager.ApplyBoost(120, BoostModifierType.GrowTime, "wheat"));
	}

	/// <summary>
	/// The breakdown credits each boost with what it changed: the wheat boost takes 24 seconds off
	/// a 120 second grow time, and is credited nothing for corn, which it does not boost.
	/// </summary>
	[Fact]
	public void TheBoostBreakdownCreditsEachBoostWithWhatItChanged()
	{
		StartGame();
		BoostManager.ActivateBoost(kWheatBoost);
		Boost boost = BoostManager.GetActiveBoostById(kWheatBoost);
		Dictionary<Boost, int> breakdown = new Dictionary<Boost, int>();

		int value = BoostManager.ApplyBoostOverrideBreakdown(null, 120, BoostModifierType.GrowTime, breakdown, "wheat");
		int untouched = BoostManager.ApplyBoostOverrideBreakdown(null, 120, BoostModifierType.GrowTime, breakdown, "corn");

		Assert.Equal(96, value);
		Assert.Equal(120, untouched);
		Assert.Single(breakdown);
		Assert.Equal(-24, breakdown[boost]);
	}

	/// <summary>
	/// Posting an offer: the trading manager sends it to the game's server, which opens it with the
	/// signed-in player as its seller; nothing is left pending.
	/// </summary>
	[Fact]
	public void AnOfferPostedOpensOnTheServer()
	{
		StartGame();
		TradingService.AuctionError error = null;

		TradingOffer offer = TradingManager.Instance.CreateOffer("wheat", 2, 10, SoftCurrency, false, false, false, 0, (o, e) => error = e);
		Assert.Single(TradingManager.Instance.GetPendingCreateOffers());
		Assert.True(RunUntilAnswered(() => error != null || TradingManager.Instance.GetPendingCreateOffers().Count == 0), "the post got no answer");

		Assert.Null(error);
		Assert.Equal(TradingOffer.State.ACTIVE, offer.state);
		Assert.Equal(TradingService.PlayerId, offer.sellerZid);
		Assert.Equal(2, offer.amount);
	}

	/// <summary>
	/// A player without the coins an offer costs taps its buy button: the out-of-resource dialog
	/// asks for the shortfall, nothing is bought and the offer stays open on the server.
	/// </summary>
	[Fact]
	public void AnOfferThePlayerCannotPayForIsNotBought()
	{
		StartGame();
		int wheat = InventoryHelper.Currency.GetCount("wheat");
		TradeBuyOfferCell cell = MarketAndPurchaseTests.AnotherPlayersOfferShown();

		Tap(cell.BuyButton.gameObject);
		EngineLoop.Run(10);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<OutOfResourceDialog>());
		Assert.Equal(wheat, InventoryHelper.Currency.GetCount("wheat"));
		Assert.True(cell.BuyButton.gameObject.activeSelf);
		Assert.Equal(TradingOffer.State.ACTIVE, Assert.Single(TradingManager.Instance.service.CacheData.advertisedOffers).state);
	}

	/// <summary>
	/// A tap on the sale slot of an offer no one bought collects nothing: the server refuses, the
	/// slot keeps the offer and no coins come.
	/// </summary>
	[Fact]
	public void AnUnsoldOffersSlotCollectsNothing()
	{
		StartGame();
		SeafarerOffer mine = SeafarerManager.Instance.CreateOffer("wheat", 2, 10, false);
		Assert.True(RunUntilAnswered(() => TradingManager.Instance.GetPendingCreateOffers().Count == 0), "the post got no answer");
		int coins = InventoryHelper.Currency.GetCount(SoftCurrency);
		TapEntity(Entity("seafarer"));
		TradeSellDialog dialog = null;
		EngineLoop.RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<TradeSellDialog>()) != null, 300);
		Assert.NotNull(dialog);
		EngineLoop.Run(2);
		TradeSellOfferCell slot = dialog.transform.Find("Slot0").GetComponent<TradeSellOfferCell>();

		Tap(slot.gameObject);
		// The server's refusal comes back within these frames.
		int frames = 0;
		RunUntilAnswered(() => ++frames > 30);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Same(mine, slot.Offer);
		Assert.Equal(SeafarerOffer.STATUS_AVALIABLE, mine.status);
		Assert.Equal(coins, InventoryHelper.Currency.GetCount(SoftCurrency));
		Assert.False(dialog.PreSalePopup.gameObject.activeSelf);
	}
}
