/*
 * Drives the buy-and-place flow for market items as a MonoBehaviour singleton. On a MarketBuy
 * notification it adds the item to the items inventory, spawns an inert preview entity, swaps the
 * market game state for the placement state, and hands the entity to the placement controller.
 * When PlacementDone reports that same object, the item is taken in one of three ways: from
 * back-porch storage, from a granted copy, or by charging currency. Charging may show confirmation
 * or buy-through dialogs. Success ends in StartConstruction and failure or cancel ends in
 * CancelPendingItem; both clear the shared pending fields, so only one item is pending at a time.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public sealed class MarketController : MonoBehaviour
{
	/// <summary>
	/// The flag name is built from the category's enum name, e.g. category Decor gives
	/// "count_purchased_market_category_Decor"; the flag is incremented once per paid purchase.
	/// </summary>
	public const string PURCHASE_FLAG_PREFIX = "count_purchased_market_category_";

    /// <summary>
    /// Assigned in the constructor and cleared in OnDestroy.
    /// </summary>
    public static MarketController Instance = null;
    public GameObject SlamAnimationPrefab;
    public AnimationClip GemSpendConfirmAnimation;
    private EntityPlacementController _placementController;
    public delegate void MarketItemPlaceEventHandler(string itemId, bool canceled);
    public delegate void MarketItemStartPlaceHandler(string itemId);
    public delegate void MarketItemCrownBuyoutCancelHandler(string itemId);
    public delegate void MarketItemCrownBuyoutHandler(string currency, int amount, string marketTab, string itemName);
    public static event MarketController.MarketItemPlaceEventHandler OnMarketItemPlaceEvent;
    public static void RaiseMarketItemPlaceEvent(string itemId, bool canceled)
    {
        // The handler is copied to a local so a handler unsubscribing between the null check and
        // the call cannot leave a null invocation.
        var result = MarketController.OnMarketItemPlaceEvent;
        if (result != null)
        {
            result(itemId, canceled);
        }
    }

    public static event MarketController.MarketItemStartPlaceHandler OnMarketItemStartPlace;
    public static void RaiseMarketItemStartPlace(string itemId)
    {
        var result = MarketController.OnMarketItemStartPlace;
        if (result != null)
        {
            result(itemId);
        }
    }

    public static event MarketController.MarketItemCrownBuyoutCancelHandler OnMarketItemCrownBuyoutCancel;
    public static void RaiseMarketItemCrownBuyoutCancel(string itemId)
    {
        var result = MarketController.OnMarketItemCrownBuyoutCancel;
        if (result != null)
        {
            result(itemId);
        }
    }

    public static event MarketController.MarketItemCrownBuyoutHandler OnMarketItemCrownBuyout;
    public static void RaiseMarketCrownBuyout(string currency, int amount, string marketTab, string itemName)
    {
        var result = MarketController.OnMarketItemCrownBuyout;
        if (result != null)
        {
            result(currency, amount, marketTab, itemName);
        }
    }

    public MarketController()
    {
        if (this.GetType() == typeof(MarketController))
        {
            Instance = this;
        }
    }

    public IProtoMarketItem GetPendingItem()
    {
       return this._pendingItemData;
    }

    private void Start()
    {
        // Every subscription here is undone in OnDestroy; removing a freshly created delegate
        // works because delegate equality compares target and method.
        SVGameNotifications.MarketBuy += new SVGameNotifications.MarketBuyHandler(this.OnMarketBuy);
        TormeVexNotifications.PlacementDone += new TormeVexNotifications.PlacementDoneHandler(this.OnPlacementDone);
        SVGameNotifications.InventorySell += OnInventorySell;
        MarketPlacementState.ExitState += CancelPendingItem;

        // Cached for the buy flow, so purchases handled before Start runs would have no currency
        // inventory.
        this._currencyInventory = SVPlayer.Instance.GetInventory("currency");
    }

    private void OnDestroy()
    {
        SVGameNotifications.MarketBuy -= new SVGameNotifications.MarketBuyHandler(this.OnMarketBuy);
        TormeVexNotifications.PlacementDone -= new TormeVexNotifications.PlacementDoneHandler(this.OnPlacementDone);
        SVGameNotifications.InventorySell -= this.OnInventorySell;
        MarketPlacementState.ExitState -= CancelPendingItem;
        Instance = null;
    }

    private void OnMarketBuy(string itemId, IProtoMarketItem buyableItem, string category)
    {
        // Located lazily by GameObject name the first time an item is bought.
        if (this._placementController == null)
        {
                this._placementController = GameObject.Find("EntityPlacement").GetComponent<EntityPlacementController>();
        }
        this._pendingItemId = itemId;
        this._pendingItemCategory = category;
		SVInventory inventory = SVPlayer.Instance == null ? null : SVPlayer.Instance.GetInventory("items");
        if(inventory != null)
        {
            // The item is added before placement; CancelPendingItem removes this copy again if
            // placement is abandoned.
            inventory.Add(this._pendingItemId, 1, "marketBuy", false, null, true);
        }

        if (buyableItem != null)
        {
            string prefabName = (buyableItem as IProtoPrefab).prefab;

            // For a ProtoMill, its own prefab member overrides the value read through
            // IProtoPrefab.
            if (buyableItem is ProtoMill)
            {
                prefabName = (buyableItem as ProtoMill).prefab;
            }

            // A null or empty prefab name skips placement entirely, leaving the game state and
            // pending entity untouched.
            if (prefabName != null && prefabName.Length > 0)
            {
                GameObject prefab = SVAssetManager.Load<GameObject>(prefabName);
                // The entity is spawned on the ground under the screen centre with every component
                // disabled. Only its renderer and collider are turned back on, so the preview
                // stays visible and collidable while its gameplay scripts stay off.
                this._pendingItem = SVEntitiesManager.CreateEntity(prefab, SVTouchManager.GroundPositionFromScreen(new Vector3((float)(Screen.width / 2), (float)(Screen.height / 2), 0f)), 1f);
                SVComponentUtil.DisableAllComponents(this._pendingItem);
                Renderer r = this._pendingItem.GetComponent<Renderer>();
                Collider c = this._pendingItem.GetComponent<Collider>();
               
                if(r != null)
                {
                    r.enabled = true;
                }

                if(c != null)
                {
                    c.enabled = true;
                }

                this._pendingItemData = buyableItem;
                // Market is popped before placement is pushed, so placement replaces the market on
                // the state stack.
                SVGameStateManager.Instance.PopGameState(MarketState.Instance);
                SVGameStateManager.Instance.PushGameState(MarketPlacementState.Instance);
                // Moves the preview from the screen-centre spawn point to the current pointer
                // position.
                this._pendingItem.gameObject.transform.position = SVTouchManager.PointerPositionOnGround;
				HoldToEdit holder = this._pendingItem.GetComponent<HoldToEdit>();
				// Falls back to 0 when the entity has no HoldToEdit component.
				int UIOffset = 0;
				if(holder != null)
				{
					UIOffset = holder.UIOffset;
				}
                this._placementController.SelectEntity(this._pendingItem, false, false, UIOffset);
                // Blocks selecting another entity while this one is being placed; OnPlacementDone
                // turns it back on.
                this._placementController.SwitchEntityEnabled = false;
                this._placementController.JustDragFromMarket = true;
                SVFastFinish fastFinish = this._pendingItem.GetComponent<SVFastFinish>();
                if (fastFinish != null && buyableItem is IProtoMultiStageBuilding)
                {
                    // Fast finish is priced in the premium currency named by the HardCostCurrency
                    // setting, at the building's construction acceleration cost.
                    fastFinish.Setup((string)PelneVexDatabase.GetSetting("HardCostCurrency"), (buyableItem as IProtoMultiStageBuilding).constructionAccelerationCashCost);
                }

                MultiStageBuilding building = this._pendingItem.GetComponent<MultiStageBuilding>();
                if (building != null)
                {
                    building.Complete = false;
                }

                SVDataScript data = this._pendingItem.GetComponent<SVDataScript>();
                if (data != null)
                {
                    data.ProtoInstanceName = this._pendingItemId;
                }

                if(PlacementLocationGuideObject != null)
                {
                    BouncyArrow.AttachArrow(PlacementLocationGuideObject, BouncyArrow.ArrowDirection.Down, 15.0f, 15.0f, BouncyArrow.ArrowStyle.Tap, 0.0f, BouncyArrow.ArrowFlipping.None);
                }

                RaiseMarketItemStartPlace(_pendingItemId);
            }
        }
    }

    /// <summary>
    /// Static and set from outside; its arrow is attached when placement starts and removed in
    /// StartConstruction.
    /// </summary>
    public static GameObject PlacementLocationGuideObject = null;

    private string _pendingItemId;
    private string _pendingItemCategory;
    private GameObject _pendingItem;
    private IProtoMarketItem _pendingItemData;

    private SVInventory _currencyInventory;

    private void OnPlacementDone(GameObject item, bool result)
    {
        try
        {
            // Only the pending preview is handled; placements of other objects are ignored.
            if (this._pendingItem != null && this._pendingItem.Equals(item))
            {
                if (result)
                {
                    // Sources are tried in order: a stored back-porch copy, then a granted copy,
                    // then a paid purchase.
                    GrantedMarketItemInventory granted = InventoryHelper.GrantedMarketItems;

                    if (BackPorchManager.Instance.GetStoredCount(_pendingItemId) > 0)
                    {
                        // un-stored a market item, no need to check money
                        BackPorchManager.Instance.UnstoreItem(_pendingItemId);

                        // notify that we un-stored this building
                        TormeVexNotifications.RaiseEntityUnstored(_pendingItemId);

                        // skip construction times for unstored buildings
                        MultiStageBuilding building = _pendingItem.GetComponent<MultiStageBuilding>();
                        if (building != null)
                        {
                            building.SkipConstructionTime = true;
                        }

                        // The two trailing flags are true/true here, true/false for granted copies
                        // and false/false for paid purchases; the stored path also suppresses the
                        // build doober via StartConstruction(true).
                        SVGameNotifications.RaiseMarketBuyComplete(_pendingItemId, _pendingItemData, _pendingItemCategory, true, true);
                        StartConstruction(true);
                    }
                    else if (granted.GetCount(_pendingItemId) > 0)
                    {
                        //This item is in our grantedItems inventory so we don't need to deduct.
                        granted.Remove(_pendingItemId, 1, "PlacedMarketItemFromInventory", null);
                        SVGameNotifications.RaiseMarketBuyComplete(_pendingItemId, _pendingItemData, _pendingItemCategory, true, false);
                        StartConstruction();
                    }
                    else
                    {
                        OnPlacementDone_BuyFlow();
                    }
                }
                else
                {
                    // A rejected placement discards the preview and refunds the inventory entry
                    // through CancelPendingItem.
                    CancelPendingItem();
                }
                // Re-enabled for every outcome, including when the buy flow is still waiting on a
                // dialog.
                _placementController.SwitchEntityEnabled = true;
            }
        }
        catch (Exception)
        {
        }
    }

    private void OnPlacementDone_BuyFlow()
    {
        // Without item data there is no price, so the item completes without a charge.
        if (_pendingItemData == null)
        {
            SVGameNotifications.RaiseMarketBuyComplete(_pendingItemId, _pendingItemData, _pendingItemCategory, false, false);
            StartConstruction();
            return;
        }

        string premiumCurrencyName = (string)PelneVexDatabase.GetSetting("HardCostCurrency");

        KeyValuePair<string, int>[] purchaseCos = ItemManager.Instance.GetDiscountPurchaseCosts(_pendingItemData);
        // A confirmation is shown only when the whole cost is a single premium-currency entry. For
        // example, [(premium,50)] asks first, while [(coins,100)] or a mixed cost deducts
        // directly.
        if (purchaseCos.Length == 1 && purchaseCos[0].Key == premiumCurrencyName)
        {
            InventoryHelper.ConfirmCurrencyDeduction(purchaseCos[0].Key, purchaseCos[0].Value, _currencyInventory, "MarketBuy", () => OnPlacementDone_BuyFlow_Confirmed(purchaseCos), CancelPendingItem, false, null);
        }
        else
        {
            OnPlacementDone_BuyFlow_Confirmed(purchaseCos);
        }
    }

    private void OnPlacementDone_BuyFlow_Confirmed(KeyValuePair<string, int>[] purchaseCos)
    {
        // If the deduction fails, the flow moves to the buy-through prompt instead of completing.
        if (_currencyInventory.DeductInventory(purchaseCos, "MarketPlacementDone." + _pendingItemId, _pendingItemId))
        {
            string marketCategoryString = ((MarketCategory)_pendingItemData.marketCategory).ToString();
            string sFlag = PURCHASE_FLAG_PREFIX + marketCategoryString;

            // The per-category purchase counter is read, incremented by one, and written back.
            InventoryHelper.SetFlag(sFlag, InventoryHelper.GetFlag(sFlag) + 1);

            SVGameNotifications.RaiseMarketBuyComplete(_pendingItemId, _pendingItemData, _pendingItemCategory, false, false);

            StartConstruction();
        }
        else
        {
            PromptBuyAll();
        }
    }

    private void PromptBuyAll()
    {
        string premiumCurrencyName = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        string[] otherCurrencyNames = GameProtoDatabase.GetSpecialCostCurrencyNames();

        KeyValuePair<string, int>[] additionalCurrenciesNeeded = ItemManager.Instance.GetDiscountPurchaseCosts(_pendingItemData);
        List<KeyValuePair<string, int>> currenciesToPurchase = new List<KeyValuePair<string, int>>();

        int currenciesLeft = 0;
        bool needsPremiumCurrency = false;
        bool onlyStamps = true;
        // Collects each shortfall, e.g. needing 100 coins with 60 owned adds (coins,40).
        // Currencies not listed as special cost currencies clear onlyStamps, and premium currency
        // sets needsPremiumCurrency.
        for (int i = 0; i < additionalCurrenciesNeeded.Length; i++)
        {
            string key = additionalCurrenciesNeeded[i].Key;
            int count = additionalCurrenciesNeeded[i].Value;
            int inventoryCount = _currencyInventory.GetCount(key);
            if (inventoryCount < count)
            {
                if (Array.IndexOf<string>(otherCurrencyNames, key) == -1)
                {
                    onlyStamps = false;
                    if (key == premiumCurrencyName)
                    {
                        needsPremiumCurrency = true;
                    }
                }
                currenciesLeft += 1;
                currenciesToPurchase.Add(new KeyValuePair<string, int>(key, count - inventoryCount));
            }
        }
        // With no shortfall found, it returns without a dialog and without cancelling.
        if (currenciesLeft == 0)
        {
            return;
        }

        // The premium cost of covering every missing currency, shown on the dialogs and passed to
        // the store.
        int totalCashCost = InventoryHelper.GetRemainingItemsCost(additionalCurrenciesNeeded, _currencyInventory, 0);

        // Any premium shortfall goes straight to the premium currency store, where cancelling
        // triggers OnBuyAllCancel.
        if (needsPremiumCurrency)
        {
            // Take user to the premium currency store
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("market", _pendingItemId, totalCashCost, OnBuyAllCancel);
        }
        else
        {
            ProtoData protoData = _pendingItemData as ProtoData;
            // Falls back to a localization key built from the item id when the data is not
            // ProtoData.
            var itemNameToken = (protoData == null)
               ? ZLoc.TK("Item", _pendingItemId + "_name", string.Empty, 1)
               : protoData.GetItemNameToken(1);

            string buyEmTitle = null, buyEmBody = null;
            // Stamp-only wording is set first; the branches below replace it when other currencies
            // are missing.
            if (onlyStamps)
            {
                buyEmTitle = ZLoc.T2("Dialogs", "BuyStamps_Title");
                buyEmBody = ZLoc.T2("Dialogs", "BuyStamps_Body", "itemName", itemNameToken);
            }
            // A single missing currency uses a dialog showing its icon and missing count, while
            // several use the generic buy-through dialog.
            if (currenciesLeft == 1)
            {
                KeyValuePair<string, int> currency = currenciesToPurchase[0];
                string currencyName = currency.Key;
                int currencyCount = currency.Value;
                string currencyIcon = PelneVexDatabase.GetDataByTypeAndId<IProtoItem>(currencyName).icon;

                if (!onlyStamps)
                {
                    var currencyToken = ZLoc.TK("Item", currencyName + "_name", string.Empty, 3);

                    buyEmTitle = ZLoc.T2("Dialogs", "BuyItems_Title", "currency", currencyToken);
                    buyEmBody = ZLoc.T2("Dialogs", "BuyItems_Body", "itemName", itemNameToken, "currency", currencyToken);
                }

                OutOfResourceDialog.Open(buyEmTitle, buyEmBody, currencyIcon, currencyCount.ToStringInvariant(), ZLoc.T("App", "BuyEm"), totalCashCost.ToStringInvariant(), OnBuyAll, OnBuyAllCancel);
            }
            else
            {
                if (!onlyStamps)
                {
                    buyEmTitle = ZLoc.T2("Dialogs", "BuyItemsMultiCurrency_Title");
                    buyEmBody = ZLoc.T2("Dialogs", "BuyItemsMultiCurrency_Body", "itemName", itemNameToken);
                }
                BuyThroughDialog.Open(buyEmTitle, buyEmBody, ZLoc.T("App", "BuyEm"), totalCashCost.ToStringInvariant(), OnBuyAll, OnBuyAllCancel);
            }
        }
}

    void OnBuyAllCancel()
    {
        // The cancel event is raised while _pendingItemId is still set, before CancelPendingItem
        // clears it.
        RaiseMarketItemCrownBuyoutCancel(_pendingItemId);
        CancelPendingItem();
    }

    void OnBuyAll()
    {
        string premiumCurrencyName = (string)PelneVexDatabase.GetSetting("HardCostCurrency");

        // Buys and deducts the full cost with DeductRequirements. Non-premium amounts deducted are
        // tracked as free-credit inflow. On failure it sends the player to the store with the
        // remaining cost, and closing the store cancels the placement.
        Action performPurchase = () =>
       {
           int totalCost = 0;
           Dictionary<string, int> itemsDeducted = new Dictionary<string, int>();
           KeyValuePair<string, int>[] purchaseCos = ItemManager.Instance.GetDiscountPurchaseCosts(_pendingItemData);
           if (InventoryHelper.DeductRequirements(purchaseCos, _currencyInventory, ref totalCost, itemsDeducted, "MarketBuyThrough", 0, null))
           {
               foreach (KeyValuePair<string, int> itemAmt in itemsDeducted)
               {
                   string itemId = itemAmt.Key;
                   int itemCount = itemAmt.Value;

                   if (itemId != premiumCurrencyName)
                   {
                       StatManager.Instance.TrackEconomy(itemCount, itemId, "inflow", "out_of_" + itemId + "s", _pendingItemCategory, itemId, "free_credit");
                   }
               }

               RaiseMarketCrownBuyout(premiumCurrencyName, totalCost, _pendingItemCategory, _pendingItemId);
               SVGameNotifications.RaiseMarketBuyComplete(_pendingItemId, _pendingItemData, _pendingItemCategory, false, false);
               StartConstruction();
           }
           else
           {
               int cost = InventoryHelper.GetRemainingItemsCost(ItemManager.Instance.GetDiscountPurchaseCosts(_pendingItemData), _currencyInventory, 0);
               TormeVexNotifications.RaiseNeedMorePremiumCurrency("market", _pendingItemId, cost, () => CancelPendingItem());
           }
       };

        int totalCost2 = InventoryHelper.GetRemainingItemsCost(ItemManager.Instance.GetDiscountPurchaseCosts(_pendingItemData), _currencyInventory, 0);
        // A confirmation is shown only when something must be bought and the player can afford it
        // in premium currency. Otherwise performPurchase runs directly, and its failure path leads
        // to the store.
        if (totalCost2 > 0 && _currencyInventory.GetCount(premiumCurrencyName) >= totalCost2)
        {
            InventoryHelper.ConfirmCurrencyDeduction(premiumCurrencyName, totalCost2, _currencyInventory, "MarketBuyThrough", () => performPurchase(), () => CancelPendingItem(), false, null);
        }
        else
        {
            performPurchase();
        }
    }

    private void StartConstruction(bool stored = false)
    {
        // The entity is registered, announced and enabled before construction starts; the pending
        // fields are cleared only afterwards.
        SVEntitiesManager.Instance.MoveEntity(this._pendingItem);
        RaiseMarketItemPlaceEvent(_pendingItemId, false);
        SVComponentUtil.EnableAllComponents(this._pendingItem);
        SVConstructableBuilding constructableBuilding = this._pendingItem.GetComponent<SVConstructableBuilding>();
        // A constructable building starts its own construction; other entities get a build doober
        // unless they came from storage.
        if (constructableBuilding)
        {
            constructableBuilding.StartConstruction(this._pendingItemData as IProtoMultiStageBuilding);
        }
        else if (!stored)
        {
            DooberBatch.SpawnBuildDoober(this._pendingItem, 0f);
        }
        // Clearing these makes later PlacementDone or ExitState callbacks ignore this entity.
        this._pendingItem = null;
        this._pendingItemId = null;
        this._pendingItemData = null;
        // Removes any forced market state from the stack, then pops the placement state.
        SVGameStateManager.Instance.RemoveStateFromStack(ForcedMarketState.Instance);
        SVGameStateManager.Instance.PopGameState(MarketPlacementState.Instance);
        HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);

        if (PlacementLocationGuideObject != null)
        {
            BouncyArrow.RemoveArrow();
            PlacementLocationGuideObject = null;
        }

        InventoryHelper.AddProgress(1);
    }

    public void CancelPendingItem()
    {
        // The inventory copy added in OnMarketBuy is removed, and the cancel event raised, only
        // while an item is pending.
        if (_pendingItemId != null)
        {
           SVInventory inventory = InventoryHelper.Items;
           if (inventory != null)
           {
               inventory.Remove(this._pendingItemId, 1, "Market_Buy_Cancel", null);
           }
           
            RaiseMarketItemPlaceEvent(_pendingItemId, true);
        }
        UnityEngine.Object.Destroy(this._pendingItem);
        this._pendingItem = null;
        this._pendingItemId = null;
        this._pendingItemData = null;
        // CancelPendingItem is also the ExitState handler for the placement state, so leaving that
        // state by other means discards the preview too.
        SVGameStateManager.Instance.PopGameState(MarketPlacementState.Instance);
        HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);
    }

    void OnInventorySell(string itemId)
    {
		// Removes one unit of the sold item's id from the currency inventory, if the player has
		// one.
		SVInventory currencyInventory = SVPlayer.Instance == null ? null : SVPlayer.Instance.GetInventory("currency");
		if(currencyInventory != null)
			currencyInventory.Remove(itemId, 1, "MarketController.InventorySell", itemId);
    }
}
