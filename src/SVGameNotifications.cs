/*
 * A central publish/subscribe hub for game notifications. Each kind of notification has its own
 * delegate type fixing its arguments, a static event that code subscribes to with += and leaves
 * with -=, and a Raise method that the sender calls. Because the events are static, a subscription
 * lasts until it is removed, so a destroyed subscriber must unsubscribe or it keeps being called.
 * Raising with no subscribers does nothing. Subscribers run one after another on the caller's
 * thread, and an exception in one stops the rest.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Game-wide notifications: each is a static event that its Raise method delivers to the
/// subscribers, if any. The periodic updates are raised by SVGameManager every 3 and 9 seconds.
/// </summary>
public static class SVGameNotifications
{
	/// <summary>
	/// These handler types fix each event's argument list. A subscriber's method must match it
	/// exactly, and changing one means changing every subscriber and the matching Raise method.
	/// </summary>
	public delegate void AdventureEventHandler(string itemId, string eventId, List<string> heroes, Dictionary<string, int> rewards, string soundID);
	public delegate void AdventureDialogEventHandler(string itemId, string eventId);
	public delegate void BuildingConstructionCompleteHandler(string itemId);
	public delegate void CheckMarkedAsCheaterHandler();
	public delegate void ClearDebrisHandler(string itemId, string partId);
	public delegate void ClearingPartUsedHandler(string itemId, string partId);
	public delegate void DragonMerchantCompleteHandler(string bonusPearl, int bonusXP, string merchantId);
	public delegate void EntityTendHandler(string itemId);
	public delegate void EntityUpgradeHandler(string itemId);
	public delegate void FriendGiftAcceptedHandler();
	public delegate void HeroIntroShownHandler();
	public delegate void HeroRosterUpdateHandler();
	public delegate void IAPDialogClosedHandler();
	public delegate void InventorySellHandler(string itemId);
	public delegate void ItemAddedToStorageHandler();
	public delegate void LandExpansionHandler(string key, string eventId);
	/// <summary>
	/// The degloom and highlight handlers take a whole set of item ids, so one raise covers many
	/// items. The set is passed by reference, so a change a subscriber makes is seen by the caller
	/// and by later subscribers.
	/// </summary>
	public delegate void LandExpansionDegloomHandler(HashSet<string> itemIds);
	public delegate void LandExpansionHighlightHandler(HashSet<string> itemIds);
	public delegate void MarketBuyHandler(string itemId, IProtoMarketItem buyableItem, string category);
	public delegate void MarketBuyCompleteHandler(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted, bool wasStored);
	public delegate void MarketOpenHandler(string categoryId, int categoryItemCount);
	public delegate void MarketCloseHandler();
	public delegate void MarketSellHandler(string itemId, int amount, string merchantId);
	public delegate void OpenStorageUIHandler(FarmStorageType type);
	public delegate void PeriodicUpdate3SecHandler();
	public delegate void PeriodicUpdate9SecHandler();
	public delegate void SeafarerBuyHandler(string id);
	public delegate void SeafarerDeleteHandler(string id);
	public delegate void StartClearDebrisHandler(string itemId);
	public delegate void StartTreasureHuntingHandler(string toolName);
	public delegate void StorageDeleteResourceHandler(FarmStorageType type, string itemId, int amount);
	public delegate void StorageUpgradeHandler(FarmStorageType type);
	public delegate void TradingBuyItemHandler(string tab, string itemId, bool allianceOnly);
	public delegate void TradingCollectSaleHandler(string itemId, int amount, bool allianceOnly);
	public delegate void TradingExtraSlotsMoreInfoHandler(string eventId);
	public delegate void TradingSellItemHandler(string itemId, int amount, bool allianceOnly);
	public delegate void TreasureHuntingChestReadyHandler(bool showFlag);
	public delegate void TreasureHuntingSearchHandler(string eventId, TreasureHuntingManager.Sector sector);
	public delegate void UnlockHeroHandler(ProtoHero hero, int total);

	/// <summary>
	/// The events are field-like, so outside this class they can only be subscribed to and
	/// unsubscribed from; raising one from elsewhere has to go through its Raise method.
	/// </summary>
	public static event AdventureEventHandler AdventureEvent;
	public static event AdventureDialogEventHandler AdventureDialogEvent;
	public static event BuildingConstructionCompleteHandler BuildingConstructionComplete;
	public static event CheckMarkedAsCheaterHandler CheckMarkedAsCheater;
	public static event ClearDebrisHandler ClearDebris;
	public static event ClearingPartUsedHandler ClearingPartUsed;
	public static event DragonMerchantCompleteHandler DragonMerchantComplete;
	public static event EntityTendHandler EntityTend;
	public static event EntityUpgradeHandler EntityUpgrade;
	public static event FriendGiftAcceptedHandler FriendGiftAccepted;
	public static event HeroIntroShownHandler HeroIntroShown;
	public static event HeroRosterUpdateHandler HeroRosterUpdate;
	public static event IAPDialogClosedHandler IAPDialogClosed;
	public static event InventorySellHandler InventorySell;
	public static event ItemAddedToStorageHandler ItemAddedToStorage;
	public static event LandExpansionHandler LandExpansion;
	public static event LandExpansionDegloomHandler LandExpansionDegloom;
	public static event LandExpansionHighlightHandler LandExpansionHighlight;
	public static event MarketBuyHandler MarketBuy;
	public static event MarketBuyCompleteHandler MarketBuyComplete;
	public static event MarketOpenHandler MarketOpen;
	public static event MarketCloseHandler MarketClose;
	public static event MarketSellHandler MarketSell;
	public static event OpenStorageUIHandler OpenStorageUI;
	public static event PeriodicUpdate3SecHandler PeriodicUpdate3Sec;
	public static event PeriodicUpdate9SecHandler PeriodicUpdate9Sec;
	public static event SeafarerBuyHandler SeafarerBuy;
	public static event SeafarerDeleteHandler SeafarerDelete;
	public static event StartClearDebrisHandler StartClearDebris;
	public static event StartTreasureHuntingHandler StartTreasureHunting;
	public static event StorageDeleteResourceHandler StorageDeleteResource;
	public static event StorageUpgradeHandler StorageUpgrade;
	public static event TradingBuyItemHandler TradingBuyItem;
	public static event TradingCollectSaleHandler TradingCollectSale;
	public static event TradingExtraSlotsMoreInfoHandler TradingExtraSlotsMoreInfo;
	public static event TradingSellItemHandler TradingSellItem;
	public static event TreasureHuntingChestReadyHandler TreasureHuntingChestReady;
	public static event TreasureHuntingSearchHandler TreasureHuntingSearch;
	public static event UnlockHeroHandler UnlockHero;

	public static void RaiseAdventureEvent(string itemId, string eventId, List<string> heroes, Dictionary<string, int> rewards, string soundID)
	{
		// Reading the event into a local first means the null check and the call use the same
		// delegate. A subscriber that removes itself between the two therefore cannot leave a null
		// to invoke.
		AdventureEventHandler handler = AdventureEvent;
		if (handler != null)
		{
			// The heroes list and rewards dictionary are handed on as they are, so every
			// subscriber sees the same instances and any change one makes reaches those called
			// after it.
			handler(itemId, eventId, heroes, rewards, soundID);
		}
	}

	public static void RaiseAdventureDialogEvent(string itemId, string eventId)
	{
		AdventureDialogEventHandler handler = AdventureDialogEvent;
		if (handler != null)
		{
			handler(itemId, eventId);
		}
	}

	public static void RaiseBuildingConstructionComplete(string itemId)
	{
		BuildingConstructionCompleteHandler handler = BuildingConstructionComplete;
		if (handler != null)
		{
			handler(itemId);
		}
	}

	public static void RaiseDragonMerchantComplete(string bonusPearl, int bonusXP, string merchantId)
	{
		// All subscribers are called in one multicast call. If one throws, the exception reaches
		// the caller of RaiseDragonMerchantComplete and the subscribers after it are not called.
		DragonMerchantCompleteHandler handler = DragonMerchantComplete;
		if (handler != null)
		{
			handler(bonusPearl, bonusXP, merchantId);
		}
	}

	public static void RaiseFriendGiftAccepted()
	{
		// Parameterless notifications such as this one only signal that something happened;
		// subscribers must read any details elsewhere.
		FriendGiftAcceptedHandler handler = FriendGiftAccepted;
		if (handler != null)
		{
			handler();
		}
	}

	public static void RaiseHeroRosterUpdate()
	{
		HeroRosterUpdateHandler handler = HeroRosterUpdate;
		if (handler != null)
		{
			handler();
		}
	}

	public static void RaiseIAPDialogClosed()
	{
		IAPDialogClosedHandler handler = IAPDialogClosed;
		if (handler != null)
		{
			handler();
		}
	}

	public static void RaiseItemAddedToStorage()
	{
		ItemAddedToStorageHandler handler = ItemAddedToStorage;
		if (handler != null)
		{
			handler();
		}
	}

	public static void RaiseLandExpansion(string key, string eventId)
	{
		LandExpansionHandler handler = LandExpansion;
		if (handler != null)
		{
			handler(key, eventId);
		}
	}

	public static void RaiseLandExpansionHighlight(HashSet<string> itemIds)
	{
		LandExpansionHighlightHandler handler = LandExpansionHighlight;
		if (handler != null)
		{
			handler(itemIds);
		}
	}

	public static void RaiseMarketBuy(string itemId, IProtoMarketItem buyableItem, string category)
	{
		MarketBuyHandler handler = MarketBuy;
		if (handler != null)
		{
			handler(itemId, buyableItem, category);
		}
	}

	/// <summary>
	/// isGranted defaults to true and wasStored to false, so a caller passing only the first three
	/// arguments reports a granted purchase that was not stored.
	/// </summary>
	public static void RaiseMarketBuyComplete(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted = true, bool wasStored = false)
	{
		MarketBuyCompleteHandler handler = MarketBuyComplete;
		if (handler != null)
		{
			handler(itemId, buyableItem, category, isGranted, wasStored);
		}
	}

	public static void RaiseMarketOpen(string categoryId, int categoryItemCount)
	{
		// categoryItemCount is passed on unchecked, so zero or a negative count reaches
		// subscribers as given.
		MarketOpenHandler handler = MarketOpen;
		if (handler != null)
		{
			handler(categoryId, categoryItemCount);
		}
	}

	public static void RaiseMarketClose()
	{
		MarketCloseHandler handler = MarketClose;
		if (handler != null)
		{
			handler();
		}
	}

	public static void RaiseMarketSell(string itemId, int amount, string merchantId)
	{
		MarketSellHandler handler = MarketSell;
		if (handler != null)
		{
			handler(itemId, amount, merchantId);
		}
	}

	public static void RaiseOpenStorageUI(FarmStorageType type)
	{
		OpenStorageUIHandler handler = OpenStorageUI;
		if (handler != null)
		{
			handler(type);
		}
	}

	public static void RaisePeriodicUpdate3Sec()
	{
		// The local copy is taken before the call. A subscriber removed by another subscriber
		// during this raise is still called this time, and the change takes effect from the next
		// raise.
		PeriodicUpdate3SecHandler handler = PeriodicUpdate3Sec;
		if (handler != null)
		{
			handler();
		}
	}

	public static void RaisePeriodicUpdate9Sec()
	{
		// Subscribers added while this raise is running are not called until the next raise,
		// because the invocation list was copied before the call.
		PeriodicUpdate9SecHandler handler = PeriodicUpdate9Sec;
		if (handler != null)
		{
			handler();
		}
	}

	public static void RaiseStartTreasureHunting(string toolName)
	{
		StartTreasureHuntingHandler handler = StartTreasureHunting;
		if (handler != null)
		{
			handler(toolName);
		}
	}

	public static void RaiseStorageDeleteResource(FarmStorageType type, string itemId, int amount)
	{
		// The storage type, item id and amount reach subscribers exactly as the caller gave them;
		// nothing here checks the amount.
		StorageDeleteResourceHandler handler = StorageDeleteResource;
		if (handler != null)
		{
			handler(type, itemId, amount);
		}
	}

	public static void RaiseStorageUpgrade(FarmStorageType type)
	{
		StorageUpgradeHandler handler = StorageUpgrade;
		if (handler != null)
		{
			handler(type);
		}
	}

	public static void RaiseTradingExtraSlotsMoreInfo(string eventId)
	{
		// eventId is forwarded as given, null included.
		TradingExtraSlotsMoreInfoHandler handler = TradingExtraSlotsMoreInfo;
		if (handler != null)
		{
			handler(eventId);
		}
	}

	public static void RaiseTradingSellItem(string itemId, int amount, bool allianceOnly)
	{
		TradingSellItemHandler handler = TradingSellItem;
		if (handler != null)
		{
			handler(itemId, amount, allianceOnly);
		}
	}

	public static void RaiseTreasureHuntingChestReady(bool showFlag)
	{
		TreasureHuntingChestReadyHandler handler = TreasureHuntingChestReady;
		if (handler != null)
		{
			handler(showFlag);
		}
	}

	public static void RaiseTreasureHuntingSearch(string eventId, TreasureHuntingManager.Sector sector)
	{
		TreasureHuntingSearchHandler handler = TreasureHuntingSearch;
		if (handler != null)
		{
			handler(eventId, sector);
		}
	}

	public static void RaiseUnlockHero(ProtoHero hero, int total)
	{
		// total is passed alongside the hero as given; nothing here checks it against anything.
		UnlockHeroHandler handler = UnlockHero;
		if (handler != null)
		{
			handler(hero, total);
		}
	}
}
