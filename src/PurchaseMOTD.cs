using UnityEngine;
using Wellezo.Payments.IAP;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// This is a special MOTD that is used to create a collection of MOTD cards that players can purchase.
/// The IDs of the products that the MOTD allows the player to purchase are retrieved from the settings.
/// Each purchase slot is set up either as an IAP product (bought with local currency) or as an item
/// bought with the currency listed in its purchase costs.
/// One slot is intended to be the reward for purchasing the other cards.
/// 
///     The player may buy the remaining cards at once with the hard currency; the cost of the remaining
///     cards is calculated, reduced by the configured discount, and offered as a purchase.
/// 
///     Once the player has purchased all of the cards, the final reward card's item is granted and
///     the reward dialog is shown.
///     
///     Rewardable item types supported:
///         - Gallery Items
///         - Loot Tables
///         - Inventory Items
/// </summary>
public class PurchaseMOTD : MonoBehaviour, IMotdData
{
    /// <summary>
    /// Settings key to get the set of IAPs that can be purchased.
    /// </summary>
    public string PurchaseCollection_IAP_IDs_Key = "PurchaseCollection_IAP_IDs";
    /// <summary>
    /// Settings key to get the set of IAPs that can only be purchased by Payers.
    /// </summary>
    public string PurchaseCollection_IAP_IDs_Key_payer = "PurchaseCollection_IAP_IDs_payer";

    /// <summary>
    /// Key used to fetch the stat token (used for tracking) from the proto DB
    /// </summary>
    public const string PurchaseCollectionKey = "PurchaseCollectionKey";

    /// <summary>
    /// This format string is filled with the stat token itself, as well as the items purchased.
    /// </summary>
    public const string SPECIAL_TRACKING_FORMAT = "ZORG:{0}:{1}";

    /// <summary>
    /// This is the settings key that is used to hold the timestamp when the player can no
    /// longer purchase the items in this panel.
    /// </summary>
    public const string PurchaseCollectionEndTimestamp_Key = "PurchaseCollectionEndTimestamp";

    /// <summary>
    /// This is the settings key used to obtain the current discount when purchasing all of the cards.
    /// </summary>
    public const string PurchaseCollectionDiscount_Key = "PurchaseCollectionBuyAllDiscount";
    
    /// <summary>
    /// This defines the purchase cards in this MOTD.
    /// </summary>
    public PurchaseMOTDSlot[] rewardCards;

    /// <summary>
    /// This is the label on the panel that will count down to see how much time is left
    /// for the player to buy the iap items.
    /// </summary>
    public UILabel TimerLabel;

    /// <summary>
    /// This object has both the label for the button and the key icon sprite in it with a collider.
    /// This is the central mechanism for offering the BuyAll option and making it available to the player.
    /// </summary>
    public GameObject BuyAllButton;

    /// <summary>
    /// This is the UILabel for specifying the cost to buy all cards, or the cost to buy the
    /// remaining cards (used in event the user had already purchased a card).
    /// </summary>
    public UILabel BuyAllButtonLabel;

    /// <summary>
    /// This is the game object switch used to specify the currency icon for the "Buy X" button.
    /// </summary>
    public GameObjectSwitch BuyAllCurrencyIcon;

    /// <summary>
    /// This is the game object that is used to indicate the purchase discount.
    /// </summary>
    public GameObject PercentOffSticker;

    /// <summary>
    /// This is the ZRuntime key that is used to obtain the Web URI for the legal text.
    /// </summary>
    public string LegalZRuntimeKey;

    /// <summary>
    /// This can be the proto name for the experiment which will be enabled if discount is offered.
    /// </summary>
    public string DiscountExperimentName;

    /// <summary>
    /// This is the timestamp at which the items will be unavailable for purchase.
    /// </summary>
    long _endTimestamp;

    /// <summary>
    /// This is the cost in hard currency to buy all of the remaining cards.
    /// </summary>
    int _buyAllKeyCost;

    /// <summary>
    /// This is a static variable that maintains the slot for the reward for ease of displaying the final reward dialog.
    /// </summary>
    private static PurchaseMOTDSlot _rewardSlot = null;

    /// <summary>
    /// Each name is matched case-sensitively against a purchase cost key upper-cased in Setup; a
    /// cost key with no matching member makes Enum.Parse throw.
    /// </summary>
    public enum Currency
    {
        NONE,
        KEY,
        COIN,
        LOCAL,
    }

    ProtoMotd motdData;
    public ProtoMotd MotdData 
    { 
        get { return motdData; } 
        set { motdData = value; } 
    }

    MotdMainDialog motdMainDialog;
    public MotdMainDialog MotdMainDialog 
    { 
        get { return motdMainDialog; } 
        set { motdMainDialog = value; } 
    }

    /// <summary>
    /// Read from settings on every access, so a change to the setting is seen by the next stat
    /// call.
    /// </summary>
    public static string STAT_TOKEN { get { return (string)PelneVexDatabase.GetSetting(PurchaseMOTD.PurchaseCollectionKey); } }
    Wellezo.Payments.IAP.InAppPurchaserBase InAppPurchaser { get { return Wellezo.Payments.IAP.InAppPurchasePackage.instance.InAppPurchaser; } }

    /// <summary>
    /// This function builds the string used to specify the motd token, and the packages available to be purchased.
    /// </summary>
    /// <param name="items">List of item ids purchased through this motd instance.</param>
    /// <returns>Special tracking string</returns>
    string GetSpecialStatString(string items)
    {
        // Example: with a token "T" and items "a;b;" this gives "ZORG:T:a;b;".
        return string.Format(PurchaseMOTD.SPECIAL_TRACKING_FORMAT, STAT_TOKEN, items);
    }

    void Start()
    {
        // Setup reads settings and the payment package, so it runs only in play mode.
        if (!Application.isPlaying)
        {
            return;
        }

        ProtoExpression expression = (ProtoExpression)PelneVexDatabase.GetSetting(PurchaseMOTD.PurchaseCollectionEndTimestamp_Key);
        // A missing or unevaluable expression gives 0, which makes the countdown show zero
        // seconds.
        _endTimestamp = expression.EvaluateOrDefault(0L);

        Setup();
    }

    private void Setup()
    {
        string[] packageIds = GetPackageIDs();
        // Extra package IDs beyond the number of cards, or extra cards beyond the IDs, are
        // ignored.
        for (int i = 0; i < packageIds.Length && i < rewardCards.Length; ++i)
        {
            // Check each item on this shortcut and determine how we can sell this item to the player.
            // Support sale with Gold, Key, or Local currency.

            PurchaseMOTDSlot card = rewardCards[i];
            PurchaseMOTD.Currency purchaseCurrency = PurchaseMOTD.Currency.COIN;
            int purchaseCost = 0;
            string purchaseCostText = string.Empty;
            string itemid = packageIds[i];
            int count = 1;

            // A blank entry in the settings list is an empty string, not null, so it is still
            // looked up below.
            if (card == null || itemid == null) { continue; }

            var packageItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(itemid);
            if (packageItem != null)
            {
                // Get the local currency IAP information.
                Wellezo.Payments.IAP.PurchasableItem purchaseable;
                // When the store has no entry for the item code, the card is still set up with an
                // empty price text.
                if (!string.IsNullOrEmpty(packageItem.itemCode) && InAppPurchaser.PurchasableItemsById.TryGetValue(packageItem.itemCode, out purchaseable))
                {
                    purchaseCost = 0;
                    purchaseCostText = purchaseable.DisplayPrice;
                }

                // Setup the card and break after, this setup only supports one currency per card.
                foreach (System.Collections.Generic.KeyValuePair<string, int> currency in packageItem.currencyAmounts)
                {
                    itemid = currency.Key;
                    count = currency.Value;
                    // The first currency entry that the card accepts wins; later entries are not
                    // tried.
                    if (card.Setup(this, packageItem, itemid, count, PurchaseMOTD.Currency.LOCAL, purchaseCost, purchaseCostText))
                        break;
                }

                // This leaves Setup entirely, so no later card is set up and ConfigureBuyAll is
                // not reached after an IAP card.
                return;
            }

            // When more than one table holds the ID, the later lookup overrides the earlier one:
            // inventory item, then loot table, then market item.
            System.Collections.Generic.KeyValuePair<string,int>[] itemPurchaseCosts = null;
            IProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemid);
            if (marketItem != null)
            {
                itemPurchaseCosts = marketItem.purchaseCosts;
            }

            ProtoLootTable lootItem = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(itemid);
            if (lootItem != null)
            {
                itemPurchaseCosts = lootItem.purchaseCosts;
            }

            ProtoInventoryItem invItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemid);
            if (invItem != null)
            {
                itemPurchaseCosts = invItem.purchaseCosts;
            }
            
            // Only the last cost entry sets the currency and price shown on the card.
            foreach (System.Collections.Generic.KeyValuePair<string, int> suggestItem in itemPurchaseCosts)
            {
                purchaseCurrency = (PurchaseMOTD.Currency)System.Enum.Parse(typeof(PurchaseMOTD.Currency), suggestItem.Key.ToUpper());
                purchaseCost = suggestItem.Value;
                purchaseCostText = purchaseCost.formatNumber();
            }
            
            card.Setup(this, packageItem, itemid, count, purchaseCurrency, purchaseCost, purchaseCostText);
        }

        this.ConfigureBuyAll();
    }

    /// <summary>
    /// Handle updates, including updates to the count down timer.
    /// </summary>
    public void Update()
    {
        if (this.TimerLabel != null)
        {
            // Clamped at zero so the timer stops at 0 rather than showing a negative time after
            // the end timestamp.
            int timerSeconds = (int)Mathf.Max(0, SVTime.SecondsUntil(this._endTimestamp));
            this.TimerLabel.text = ZLoc.T2("Dialogs", "MOTDcard-Purchase-Collection-Timer", new object[] {
                "time", SVTime.SecondsAsFormattedString(timerSeconds, 2, "dhms%")
            });
        }
    }

    /// <summary>
    /// Configures the BuyAll button state (on/off/etc).
    /// </summary>
    private void ConfigureBuyAll()
    {
        if (BuyAllButton == null || BuyAllButtonLabel == null)
        {
            // MOTD not configured correctly, skip.
            return;
        }

        string hardCurrencyType = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        int percentOff = this.GetPercentOff();
        int numPurchased = 0;
        int numTotalCards = 0;
        // Reset on every call so the cost always reflects only the cards still unpurchased.
        _buyAllKeyCost = 0;
        foreach (PurchaseMOTDSlot slot in rewardCards)
        {
            // The reward card is neither counted nor priced; it is granted only once every other
            // card is owned.
            if (slot != null && !slot.IsReward())
            {
                numTotalCards += 1;
                if (slot.IsPurchased())
                {
                    numPurchased += 1;
                }
                else
                {
                    _buyAllKeyCost += slot.Price;
                }
            }
        }

        // Example: remaining cards costing 30 + 45 = 75 at 10% off gives 75 - floor(7.5) = 68.
        _buyAllKeyCost -= Mathf.FloorToInt(_buyAllKeyCost * percentOff * 0.01f);

        // When every card is already bought the label keeps its previous text; the button is
        // hidden below in that case anyway.
        if (numPurchased == 0)
        {
            BuyAllButtonLabel.text = ZLoc.T2("Dialogs", "MOTDcard-Purchase-Collection-Buy_All", new object[] {
                "amount", _buyAllKeyCost
            });
        }
        else if (numPurchased < numTotalCards)
        {
            BuyAllButtonLabel.text = ZLoc.T2("Dialogs", "MOTDcard-Purchase-Collection-Buy_Remaining", new object[] {
                "amount", _buyAllKeyCost
            });
        }

        BuyAllCurrencyIcon.SetState(hardCurrencyType.ToUpper(), null);

        bool discountAvailable = EosManager.Instance.GetExperimentVariantAsInt(DiscountExperimentName) >= 3;
        int numAvailableToPurchase = numTotalCards - numPurchased;
        // Buy all is offered only when the experiment variant is 3 or more and at least two cards
        // remain; for one card a normal purchase is the same.
        BuyAllButton.SetActive(discountAvailable && numAvailableToPurchase > 1);

        if (PercentOffSticker != null)
        {
            if (percentOff > 0)
            {
                var label = PercentOffSticker.GetComponentInChildren<UILabel>();
                if (label != null)
                {
                    label.text = ZLoc.T2(
                        "Dialogs", 
                        "MOTDcard-Purchase-Collection-PercentOff", 
                        new object[] { "percent", percentOff });
                }
            }
            else
            {
                // The sticker is hidden only here and never turned back on, so a later discount
                // does not show it again.
                PercentOffSticker.gameObject.SetActive(false);
            }
        }
    }

    int GetPercentOff()
    {
        return (int)PelneVexDatabase.GetSetting(PurchaseCollectionDiscount_Key);
    }

    public string[] GetPackageIDs()
    {
        // Default segment key, used when neither segment flag has been set yet.
        string result = PurchaseCollection_IAP_IDs_Key;

        // check for the current value at each segmentation level
        if (InventoryHelper.IsFlagSet(PurchaseCollection_IAP_IDs_Key))
        {
            result = PurchaseCollection_IAP_IDs_Key;
        }
        else if (InventoryHelper.IsFlagSet(PurchaseCollection_IAP_IDs_Key_payer))
        {
            result = PurchaseCollection_IAP_IDs_Key_payer;
        }
        else
        {
            // the segmentation has not been checked yet, fallback to the default segment
            InventoryHelper.SetFlag(result, 1);
        }

        string prefsValue = (string)PelneVexDatabase.GetSetting(result);
        if (prefsValue == null) { prefsValue = string.Empty;}

        // An empty or missing setting yields a single empty ID, which Setup finds in no table.
        return prefsValue.Split(new char[]{','});
    }

    /// <summary>
    /// Once one of the cards is purchased, this function is called to update the state of the UI for each
    /// reward card.
    /// </summary>
    public void UpdatePurchaseState()
    {
        // Stays true only if every non-null card, the reward card included, reports purchased.
        var isFinalized = true;
        // cycle through the cards to make sure that they all have the correct state.
        foreach (PurchaseMOTDSlot card in this.rewardCards)
        {
            if (card != null)
            {
                card.SetupPurchasedState();
                if (!card.IsPurchased())
                {
                    isFinalized = false;
                }
            }
        }

        // check to see if the reward has been unlocked
        this.ConfigureBuyAll();
        if (isFinalized)
        {
            ShowFinalRewardDialog();
        }
    }

    /// <summary>
    /// Show the final reward dialog.
    /// </summary>
    public void ShowFinalRewardDialog()
    {
        // close this MOTD
        this.ClosePanel();

        // Find the reward slot.
        foreach (PurchaseMOTDSlot card in this.rewardCards)
        {
            if (card != null && card.IsReward())
            {
                // Kept in a static field, so the value survives after this panel is destroyed.
                _rewardSlot = card;
                break;
            }
        }

        // With no reward card the collection finishes without granting or showing anything.
        if (_rewardSlot == null) { return;}

        this.GrantItem(_rewardSlot.ItemID, _rewardSlot.ItemCode);

        // track that you finished the complete collection and you are now unlocked to the reward
        StatManager.Instance.TrackCount("game_actions", STAT_TOKEN, "collection_complete", 1);

        SVDialog dialog = SVUIManager.Instance.GetCustomDialogPrefab<PurchaseRewardDialog>();
        if (dialog == null)
        {
            return;
        }

        // Setup the initialization data for the dialog to use once the queued dialog is created.
        var initData = new System.Collections.Generic.List<object>() {
            _rewardSlot.ItemID,
            _rewardSlot.ItemCount
        };
        // The dialog is built later from the queue, so its ID and count are passed as data instead
        // of read from the card then.
        SVUIManager.Instance.QueueDialog(dialog, (queuedDialog, data) => {
                var rewardDialog = queuedDialog.GetComponent<PurchaseRewardDialog>();
                if (rewardDialog == null)
                {
                    return;
                }
                
                var list = data as System.Collections.Generic.List<object>;
                // The reward card has no currency and no price, since it is granted rather than
                // bought.
                rewardDialog.Setup(this, null, list[0] as string, (int)list[1], PurchaseMOTD.Currency.NONE, 0, string.Empty);
            },
            initData);
    }

    /// <summary>
    /// Executes a purchase, either by calling the IAP purchase process, or deducting the fixed amount of
    /// currency specified by the item.  Currency purchases are tracked.
    /// </summary>
    /// <param name="itemID">Item id.</param>
    /// <param name="iapData">IAP data (if applicable).</param>
    public void Purchase(string itemID, ProtoInAppPurchase iapData)
    {
        if (iapData != null)
        {
            // Handle an IAP.
            if (IsPurchased(itemID, iapData.itemCode))
            {
                return;
            }

            // An IAP needs a connection; a market item paid with currency does not check one.
            if (!NetStatus.IsOnline())
            {
                ToasterHelper.ShowMDSToaster(5, null);
                return;
            }

            // Both handlers are removed in OnPurchaseResult, so each purchase attempt registers
            // them once.
            Legacy.Wellezo.Dravalin.GameMECOManager.OnPurchaseIAPProductCallback += this.OnPurchaseResult;
            Legacy.Wellezo.Dravalin.GameMECOManager.PurchaseSuccessful += this.OnPurchaseSuccessful;
            Legacy.Wellezo.Dravalin.GameMECOManager.Singleton.PurchaseItem(iapData.itemCode, 0, string.Empty);
        }
        else if (!string.IsNullOrEmpty(itemID))
        {
            // Handle a market item.
            if (IsPurchased(itemID, null))
            {
                return;
            }

            System.Collections.Generic.KeyValuePair<string,int>[] itemPurchaseCosts = null;
            IProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemID);
            if (marketItem != null)
            {
                itemPurchaseCosts = marketItem.purchaseCosts;
            }

            ProtoLootTable lootItem = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(itemID);
            if (lootItem != null)
            {
                itemPurchaseCosts = lootItem.purchaseCosts;
            }

            ProtoInventoryItem invItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemID);
            if (invItem != null)
            {
                itemPurchaseCosts = invItem.purchaseCosts;
            }

            if (itemPurchaseCosts == null)
            {
                return;
            }

            SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
            int keyCost = 0;
            string currencyKey = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
            foreach (System.Collections.Generic.KeyValuePair<string, int> suggestItem in itemPurchaseCosts)
            {
                if (suggestItem.Key == currencyKey)
                {
                    keyCost += suggestItem.Value;
                }
            }

            // Only hard currency is checked up front; other cost entries are checked by
            // DeductInventory below.
            if (keyCost > 0 && inventory.GetCount(currencyKey) < keyCost)
            {
                TormeVexNotifications.RaiseNeedMorePremiumCurrency(STAT_TOKEN, itemID, keyCost, null);
                return;
            }

            InventoryHelper.ConfirmCurrencyDeduction(currencyKey, keyCost, inventory, STAT_TOKEN, () => {
                // Granting, tracking and the state update happen only if the deduction succeeds.
                if (inventory.DeductInventory(itemPurchaseCosts, "purchased", STAT_TOKEN))
                {
                    // Grant the item
                    this.GrantItem(itemID, null);

                    // Track the purchase
                    StatManager.Instance.TrackEconomy(keyCost, currencyKey, "outflow", PurchaseMOTD.STAT_TOKEN, GetSpecialStatString(itemID), itemID, null);

                    // Update the purchase state
                    this.UpdatePurchaseState();
                }
            });
        }
    }

    # region IAP Callbacks
    /// <summary>
    /// Purchase result for the specified in app item, this callback is registered on the Purchase call
    /// </summary>
    /// <param name="result">Result of the purchase</param>
    /// <param name="skuId">The Item's storage page reference.</param>
    /// <param name="purchaseData">Purchase data returned from the the Store</param>
    /// <param name="moreInfo">Further message information</param>
    public void OnPurchaseResult(string result, string skuId, Wellezo.Payments.IAP.Transaction purchaseData, string moreInfo)
    {
        // Unregister
        Legacy.Wellezo.Dravalin.GameMECOManager.OnPurchaseIAPProductCallback -= this.OnPurchaseResult;
        Legacy.Wellezo.Dravalin.GameMECOManager.PurchaseSuccessful -= this.OnPurchaseSuccessful;
    }
    
    /// <summary>
    /// This is the callback that is fired when the IAP purchase succeeds
    /// </summary>
    /// <param name="itemCode"></param>
    /// <param name="iapData"></param>
    public void OnPurchaseSuccessful(string itemCode, ProtoInAppPurchase iapData)
    {
        // Every currency entry is granted, though Setup shows only the first one the card
        // accepted.
        foreach (System.Collections.Generic.KeyValuePair<string, int> entry in iapData.currencyAmounts)
        {
            string itemId = entry.Key;
            if (string.IsNullOrEmpty(itemId)) { continue;}
            this.GrantItem(itemId, itemCode);
        }

        this.UpdatePurchaseState();
    }

    /// <summary>
    /// Determines if the item specified by the itemID has been purchased
    /// previously.  This could include purchases through either an IAP or a currency payment.
    /// </summary>
    /// <param name="itemID">Item inventory ID</param>
    /// <param name="itemCode">IAP itemcode (if applicable)</param>
    /// <returns></returns>
    public bool IsPurchased(string itemID, string itemCode)
    {
        bool isGranted = false;
        bool isUsed = InventoryHelper.GrantedMarketItems.IsItemUsed(itemID);
        IProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemID);
        if (marketItem != null)
        {
            isGranted = marketItem.isGranted;
        }

        // The ?? binds looser than +, so this is itemCode when set and otherwise itemID +
        // "_purchased".
        string trackingValue = itemCode ?? itemID + "_purchased";
        bool isPurchased = InventoryHelper.GetFlag(trackingValue) > 0;
        // Any one of the three sources is enough to count as purchased.
        return isGranted || isUsed || isPurchased;
    }

    /// <summary>
    /// This function is used to grant the reward to the player when the purchase is completed.
    /// This can include gallery items, inventory items, or loot tables.
    /// </summary>
    /// <param name="itemID">Inventory ID of the item to grant</param>
    /// <param name="itemCode">IAP Itemcode of the item to grant (if applicable)</param>
    public void GrantItem(string itemID, string itemCode)
    {
        IProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemID);
        ProtoLootTable lootTable = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(itemID);
        ProtoInventoryItem marketInventory = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemID);
        // An ID can match several tables; every match is granted, not just the first.
        if (lootTable != null)
        {
            LootArgs lootArgs = new LootArgs(lootTable.id);
            LootTableManager.Instance.SpawnDoobersAt(lootArgs, Vector3.zero);
        }

        if (marketItem != null)
        {
            InventoryHelper.GrantedMarketItems.Add(itemID, 1, "GenericPurchaseMOTD", false, marketItem.cardDataProtoId, true);
        }
        else
        {
            // Non-market items are tracked by a flag keyed the same way IsPurchased reads it.
            InventoryHelper.SetFlag(itemCode ?? itemID + "_purchased", 1);
        }

        if (marketInventory != null)
        {
            SVUIManager.Instance.SprayDoobersForResource(
                marketInventory.id,
                1,
                1,
                Vector3.zero,
                0,
                0,
                false,
                false,
                null);
        }
    }
    #endregion

    #region Button Events
    /// <summary>
    /// This is the click handler for the BuyAll button.  It deducts the buy all cost and grants
    /// every card that is not yet purchased.
    /// </summary>
    private void OnBuyAllClick()
    {
        SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
        string currencyKey = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        string statToken = currencyKey + "_buyall";
        System.Text.StringBuilder itemNames = new System.Text.StringBuilder();
        // The cost used is the one computed by the last ConfigureBuyAll, not recomputed at click
        // time.
        if (inventory.GetCount(currencyKey) < _buyAllKeyCost)
        {
            TormeVexNotifications.RaiseNeedMorePremiumCurrency(statToken, string.Empty, _buyAllKeyCost, null);
            return;
        }

        InventoryHelper.ConfirmCurrencyDeduction(currencyKey, _buyAllKeyCost, inventory, statToken, () => {
            // Remove the currency and grant the items you don't have yet.
            inventory.Remove(currencyKey, _buyAllKeyCost, statToken, null);
        
            // Unlock all remaining items
            foreach (PurchaseMOTDSlot slot in rewardCards)
            {
                // Purchased state is read before each grant, so cards already owned are neither
                // granted nor listed again.
                if (slot != null && !slot.IsReward() && !slot.IsPurchased())
                {
                    // Grant the item
                    this.GrantItem(slot.ItemID, null);

                    // collect names for tracking
                    itemNames.Append(slot.ItemID);
                    // Each ID ends with ';', so the tracked list has a trailing separator.
                    itemNames.Append(';');
                }
            }

            // Track
            StatManager.Instance.TrackEconomy(_buyAllKeyCost, currencyKey, "outflow", PurchaseMOTD.STAT_TOKEN, GetSpecialStatString(itemNames.ToString()), itemNames.ToString(), "buy_all");

            // Update the purchase state
            this.UpdatePurchaseState();
        });
    }

    /// <summary>
    /// This is the click handler for the legal link.
    /// </summary>
    private void OnLinkClick()
    {
        StatManager.Instance.TrackCount("hud_clicks", "motd", STAT_TOKEN, "legal_link", 1);

        // Checked after tracking, so an offline click is still counted.
        if (!SocialManager.FastConnectivityCheck())
        {
            // The user needs to have an internet connection to make the request(s).
            ToasterHelper.ShowMDSToaster(5, null);
            return;
        }

        string url = SVZRuntime.GetOrDefault(LegalZRuntimeKey, string.Empty);
        if (!string.IsNullOrEmpty(url))
        {
            GameSettingsDialog.VisitUrl(url);
        }
    }

    /// <summary>
    /// This is the click handler for the close button.
    /// </summary>
    private void OnCloseClick()
    {
        StatManager.Instance.TrackCount("hud_clicks", "motd", STAT_TOKEN, "close", 1);
        this.ClosePanel();
    }
    #endregion


    public void ClosePanel()
    {
        if (this.MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject, false);
        }
        else
        {
            SVUIManager.Instance.CloseDialog(this.gameObject, false);
        }
    }
}
