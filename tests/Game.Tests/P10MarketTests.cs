using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using Xunit;

/// <summary>
/// Market, purchases, boosts (jobs 17-22) from the start, as host/ starts the game: buying from the
/// market, real-money purchases on the store stand-in, boosts, trading and watch-to-earn ads on the
/// ad stand-in.
/// </summary>
public class P10MarketTests : GameTest
{
	const string kMill = "mill_flour";
	const string kWheatBoost = "boost_fast_wheat";

	/// <summary>
	/// The grow-time boost of the game data (wheat grows 20 percent faster for an hour). The data
	/// names no prefabs for it; a boost with none spawns nothing.
	/// </summary>
	static ProtoBoost WheatBoost()
	{
		ProtoBoost boost = BoostManager.GetProtoBoostByID(kWheatBoost);
		Assert.NotNull(boost);
		if (boost.prefabs == null)
		{
			boost.prefabs = string.Empty;
		}
		return boost;
	}

	static MarketCard Card(string itemId)
	{
		MarketCard card = new GameObject("card_" + itemId).AddComponent<MarketCard>();
		card.SetMarketItem(PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemId));
		return card;
	}

	/// <summary>
	/// A card whose item unlocks at a later level is locked, and dragging it buys nothing.
	/// </summary>
	[Fact]
	public void ALockedMarketCardDoesNotBuy()
	{
		StartGame();
		int bought = 0;
		SVGameNotifications.MarketBuyHandler onBuy = (itemId, item, category) => bought++;
		SVGameNotifications.MarketBuy += onBuy;
		try
		{
			MarketCard card = Card(kMill);
			Assert.True(card.IsLocked);

			UICamera.Drag(card.gameObject, new Vector2(0f, 40f));

			Assert.Equal(0, bought);
			Assert.Equal(0, SVPlayer.Instance.GetInventory("items").GetCount(kMill));
		}
		finally
		{
			SVGameNotifications.MarketBuy -= onBuy;
		}
	}

	/// <summary>
	/// Job 18: the buy button of the purchase dialog, on the store stand-in: the game is online but
	/// the store sells nothing (billing answers unpaid, with no products), so the player is told
	/// there is nothing to buy, no purchase dialog opens and nothing is paid or granted.
	/// </summary>
	[Fact]
	public void ARealMoneyPurchaseFindsNothingToBuyOnTheStoreStandIn()
	{
		StartGame();
		int cash = InventoryHelper.Currency.GetCount("cash");
		GameObject button = new GameObject("buy cash");
		button.AddComponent<BoxCollider>();
		ButtonOpenInAppPurchaseDialog open = button.AddComponent<ButtonOpenInAppPurchaseDialog>();
		open.trigger = SVButtonTrigger.OnClick;
		open.pageName = IAPPageCurrencyType.HardCurrency;

		UICamera.Tap(button);
		EngineLoop.Run(10);

		Assert.Empty(EngineLoop.Exceptions);
		InfoToaster toaster = UnityEngine.Object.FindObjectOfType<InfoToaster>();
		Assert.NotNull(toaster);
		Assert.Equal(ZLoc.T2("Dialogs", "MECO_None_Item"), toaster.Description);
		Assert.False(IAPv2Dialog.IsDialogUp);
		Assert.Equal(cash, InventoryHelper.Currency.GetCount("cash"));
	}

	/// <summary>
	/// Job 20: activating a boost from the game data runs it: the grow time of its own item (wheat)
	/// is shortened, other items' are not, the activation is counted, and deactivating it ends it.
	/// </summary>
	[Fact]
	public void ABoostShortensItsItemsGrowTimeWhileItRuns()
	{
		StartGame();
		Boost activated = null;
		Boost expired = null;
		Action<Boost> onActivated = b => activated = b;
		Action<Boost> onExpired = b => expired = b;
		BoostManager.OnBoostActivated += onActivated;
		BoostManager.OnBoostExpired += onExpired;
		try
		{
			ProtoBoost boost = WheatBoost();

			BoostManager.ActivateBoost(kWheatBoost);

			Assert.NotNull(activated);
			Assert.Same(boost, activated.Data);
			Assert.True(activated.IsActive());
			Assert.Equal(96, BoostManager.ApplyBoost(120, BoostModifierType.GrowTime, "wheat"));
			Assert.Equal(120, BoostManager.ApplyBoost(120, BoostModifierType.GrowTime, "corn"));
			Assert.Equal(1, BoostManager.GetUsedBoostCount(boost.GetTypeId()));

			BoostManager.Instance.DeactivateBoost(kWheatBoost);

			Assert.Same(activated, expired);
			Assert.Null(BoostManager.GetActiveBoostById(kWheatBoost));
			Assert.Equal(120, BoostManager.ApplyBoost(120, BoostModifierType.GrowTime, "wheat"));
		}
		finally
		{
			BoostManager.OnBoostActivated -= onActivated;
			BoostManager.OnBoostExpired -= onExpired;
		}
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
		WheatBoost();
		long now = SVTime.CurrentUnix();
		Dictionary<string, object> blob = new Dictionary<string, object>
		{
			{ "activeBoosts", new Dictionary<string, object> { { kWheatBoost, SavedBoost(now - 100, now + 3500) } } },
			{ "usedBoostCounts", new Dictionary<string, object> { { "grow", 2 } } }
		};

		BoostManager.Instance.RestoreFromBlobData(blob);

		Assert.NotNull(BoostManager.GetActiveBoostById(kWheatBoost));
		Assert.Equal(96, BoostManager.ApplyBoost(120, BoostModifierType.GrowTime, "wheat"));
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
		WheatBoost();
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
	/// Job 22: watch-to-earn on the ad stand-in: no ad is ready in any slot, so asking for one
	/// shows nothing and grants nothing.
	/// </summary>
	[Fact]
	public void WatchToEarnFindsNoAdOnTheAdStandIn()
	{
		StartGame();
		AdsPlatformManager ads = AdsPlatformManager.Instance;
		Assert.NotNull(ads);
		int coins = InventoryHelper.Currency.GetCount("coins");
		int cash = InventoryHelper.Currency.GetCount("cash");

		Assert.False(ads.CanShowVideoAd(AdsPlatformManager.QUEST_SLOT_ID));
		Assert.False(ads.CanShowVideoAd(AdsPlatformManager.GAMEBOARD_SLOT_ID));
		ads.ShowVideoAd("quest", true, AdsPlatformManager.CURRENT_PLATFORM);
		EngineLoop.Run(30);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.False(SVUIManager.Instance.AnyOpenDialogs());
		Assert.Equal(coins, InventoryHelper.Currency.GetCount("coins"));
		Assert.Equal(cash, InventoryHelper.Currency.GetCount("cash"));
	}

	/// <summary>
	/// Claiming a watched video's reward puts it in the player's inventory.
	/// </summary>
	[Fact]
	public void ClaimingAWatchToEarnRewardGrantsIt()
	{
		StartGame();
		int coins = InventoryHelper.Currency.GetCount("coins");

		AdsPlatformManager.Instance.ClaimReward(AdsPlatformManager.CURRENT_PLATFORM, new WatchToEarnRewards("coins", 25));

		Assert.Equal(coins + 25, InventoryHelper.Currency.GetCount("coins"));
	}
}
