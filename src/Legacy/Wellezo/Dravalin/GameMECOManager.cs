/*
 * Singleton that runs the in-app purchase flow. PurchaseItem stores any bonus and free-gift values
 * in PlayerPrefs, opens a waiting dialog and sends the request. The purchaser's events, subscribed
 * by Initialize, then come back to the handlers below. The handlers close or reuse the shared
 * dialog, clear or keep the stored prefs, and raise the static callback events. On completion they
 * also grant currencies and items, guard against granting the same transaction twice, save, and
 * finish the transaction. Initialize must be called before a purchase, or no handler sees the
 * result.
 */
namespace Legacy.Wellezo.Dravalin
{
    using System.Collections.Generic;
    using System;
    using System.Text;
    using System.Diagnostics;

    using global::Wellezo.Core.CustomCoroutines;

    using global::Wellezo.Payments.IAP;
    using global::Wellezo.Payments.IAP.Impl;

    using IAPExtension;

    using global::Wellezo.Metrics.UserAcquisition;

    using Logger = global::Wellezo.Core.ZLogger.Logger;

    using UnityEngine;

    public class GameMECOManager
    {
        public delegate void PurchaseIAPProductCallbackHandler(string result, string skuId, Transaction purchaseData, string moreInfo);
        public static event PurchaseIAPProductCallbackHandler OnPurchaseIAPProductCallback;
        /// <summary>
        /// Copies no handler list; it invokes the static event only when it has subscribers.
        /// </summary>
        public static void RaisePurchaseIAPProductCallback(string result, string skuId, Transaction purchaseData, string moreInfo)
        {
            if(OnPurchaseIAPProductCallback != null)
            {
                OnPurchaseIAPProductCallback(result, skuId, purchaseData, moreInfo);
            }
        }

        public static event System.Action<string, ProtoInAppPurchase> PurchaseSuccessful;
        public static void RaisePurchaseSuccessful(string itemCode, ProtoInAppPurchase protoInAppPurchase)
        {
            if( PurchaseSuccessful != null )
            {
                PurchaseSuccessful(itemCode,protoInAppPurchase);
            }
        }

        /// <summary>
        /// Marked Conditional("DIAG"), so calls to it are dropped unless DIAG is defined, and its
        /// body is empty.
        /// </summary>
        [Conditional("DIAG")]
        static void Diag(string formatStr, params object[] args)
        {
        }
    
        private static GameMECOManager instance = null;

        /// <summary>
        /// One dialog shared by PurchaseItem and every handler. ShowDialog reuses it, and the
        /// success, restore and cancel paths close it.
        /// </summary>
        private SVGenericMultifunctionDialog multifunctiondialog = null;

        private Logger logger = new Logger(typeof(GameMECOManager));

        /// <summary>
        /// Holds the extra amount added to every currency in the next purchase. PurchaseItem writes
        /// it; the failure, cancel, restore and successful-grant paths delete it.
        /// </summary>
        private const string kBonusAmountPref = "MECO_BONUS_AMOUNT";
        /// <summary>
        /// Holds the free-gift pref as "itemId,amount". HandleOnPurchaseCompleted splits it on the
        /// comma.
        /// </summary>
        private const string kFgwpPref = "FGWP";

        private bool isPurchaseAllowed = true;

        /// <summary>
        /// Static, so every path that reads Purchasing sees the one flag; the purchase handlers
        /// reset it to false.
        /// </summary>
        private static bool purchasing = false;
        public bool Purchasing
        {
            get
            {
                return purchasing;
            }
        }

        private static InAppPurchaserBase InAppPurchaser
        {
            get
            {
                return InAppPurchasePackage.instance.InAppPurchaser;
            }
        }

        public Coroutines Coroutines
        {
            get
            {
                return DRAVALINPackageManager.Coroutines;
            }
        }

        /// <summary>
        /// Transaction ids already granted in this process. Being static and in memory, it catches
        /// repeat completion events only until the app restarts.
        /// </summary>
        private static Dictionary<string, string> _purchaseDigest = new Dictionary<string, string>();

        private GameMECOManager()
        {
        }

        public bool IsPurchaseAllowed {
            get { return isPurchaseAllowed; }
        }

        private bool showCloseButton {
            // True only when the runtime setting equals 1; a missing setting counts as 0.
            get { return SVZRuntime.GetOrDefault("ShowPurchaseCloseButton", 0) == 1; }
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// Reuses an open dialog by swapping its localization keys, or opens a new one. Either way
        /// it is set ready, with the back button bound to action 0 and no back message. It returns
        /// true once a dialog is shown.
        /// </summary>
        private bool ShowDialog(string titleLocKey, string bodyLocKey, params string[] actionLocKeys)
        {
            if (this != null)
            {
                if (multifunctiondialog != null)
                {
                    multifunctiondialog.SetLocKeys(titleLocKey, bodyLocKey, actionLocKeys);
                }
                else
                {
                    multifunctiondialog = SVGenericMultifunctionDialog.OpenLocalized(titleLocKey, bodyLocKey, actionLocKeys);
                }

                multifunctiondialog.SwitchToReady();
                multifunctiondialog.HardwareBackButtonIndex = 0;
                multifunctiondialog.HardwareBackButtonMessage = null;
                multifunctiondialog.ShowCloseButton = showCloseButton;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Grants a market item to inventory; itemCode is only checked for null. When the item's
        /// group has a limit, each unit is granted separately under an id whose last two characters
        /// are replaced by the next group number.
        /// </summary>
        public void GrantItem(string itemID, int amount, string itemCode)
        {
            if (itemID == null || itemCode == null) {
                return;
            }

            IProtoMarketItem proto = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemID);
            if (proto != null)
            {
                int groupItemCount = SVEntitiesManager.GetWorldEntitiesByGroupName(proto.groupName).Count;
                int grantAmount = amount;
                if (proto.groupLimit > 0)
                {
                    // With a limit of 5, 2 existing group items and amount 4, this is min(4, 3) =
                    // 3 grants, under ids ending 03, 04 and 05. A group already at its limit gives
                    // zero or less, and the loop grants nothing.
                    grantAmount = Math.Min(amount, proto.groupLimit - groupItemCount);
                    for (int i = 0; i < grantAmount; i++)
                    {
                        itemID = itemID.Substring(0, itemID.Length-2) + (++groupItemCount).ToString("D2");
                        proto = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemID);
                        if (proto != null)
                        {
                            // Only ids that exist in the database are granted; a numbered id with
                            // no entry is logged instead.
                            InventoryHelper.GrantedMarketItems.Add(itemID, 1, "MecoManagerGrant", false, null, true);
                        }
                        else
                        {
                            SVDebugLog.SplunkLog("MECOVBK: GrantItem(" + itemID + ") for userzid: " + WellezoConvert.ToStringInvariant(DapiClientV2.Singleton.CurrentSessionObject.Zid), String.Empty, String.Empty);
                        }
                    }
                }
                else
                {
                    // Without a group limit the whole amount is granted under the original id.
                    InventoryHelper.GrantedMarketItems.Add(itemID, grantAmount, "MecoManagerGrant", false, null, true);
                }
            }
        }

        public static GameMECOManager Singleton
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameMECOManager();
                }
                return instance;
            }
        }

        public void Initialize()
        {
            // Each handler is removed before it is added, so calling Initialize more than once
            // leaves a single subscription per event.
            InAppPurchaser.PurchaseCancelled -= HandleOnPurchaseCancelled;
            InAppPurchaser.PurchaseFailed -= HandleOnPurchaseFailed;
            InAppPurchaser.PurchaseCompleted -= HandleOnPurchaseCompleted;
            InAppPurchaser.PurchasePendingApprovalOccurred -= HandleOnPurchasePendingApproval;
            InAppPurchaser.PurchaseRestored -= HandleOnPurchaseRestored;
            InAppPurchaser.PurchaseWarningOccurred -= HandleOnPurchaseWarning;

            InAppPurchaser.PurchaseCancelled += HandleOnPurchaseCancelled;
            InAppPurchaser.PurchaseFailed += HandleOnPurchaseFailed;
            InAppPurchaser.PurchaseCompleted += HandleOnPurchaseCompleted;
            InAppPurchaser.PurchasePendingApprovalOccurred += HandleOnPurchasePendingApproval;
            InAppPurchaser.PurchaseRestored += HandleOnPurchaseRestored;
            InAppPurchaser.PurchaseWarningOccurred += HandleOnPurchaseWarning;
        }

        void HandleOnPurchaseWarning (object sender, TransactionEventArgs e)
        {
            PurchasableItem purchasableItem = IAPManager.GetPurchasableItem(e.Transaction);

            string itemId = (purchasableItem!=null) ? purchasableItem.Id : null;

            RaisePurchaseIAPProductCallback("warning", itemId, null, "Purchase Warning");

            // Purchases are disabled only when a warning dialog was actually shown.
            if (ShowDialog("MECO_WarningTitle", "MECO_WarningBody", "OK"))
            {
                isPurchaseAllowed = false;
                TormeVexNotifications.RaiseDiablePurchase();
            }
        }

        void HandleOnPurchaseRestored (object sender, PurchaseRestoredEventArgs e)
        {	
            if (this != null && multifunctiondialog != null)
            {
                multifunctiondialog.SwitchToReady();
                multifunctiondialog.Close();
            }

            // A restore clears the stored bonus and free-gift values, so they cannot be applied to
            // a later purchase.
            PlayerPrefs.DeleteKey(kBonusAmountPref);
            PlayerPrefs.DeleteKey(kFgwpPref);
            PlayerPrefs.Save();
        }

        void HandleOnPurchasePendingApproval (object sender, TransactionEventArgs e)
        {
            PurchasableItem purchasableItem = IAPManager.GetPurchasableItem(e.Transaction);

            string itemId = (purchasableItem!=null) ? purchasableItem.Id : null;

            // Logged as a purchase failure, with the pending reason in context6, even though the
            // purchase may still complete later.
            StatManager.Instance.TrackCount(
                context1:"hud_clicks",
                context2:"in_app_purchase",
                context3:"purchase",
                context4:"failure",
                context5:itemId,
                context6:"Purchase Pending Approval",
                accumulateCount:1);

            ShowDialog("MECO_PendingApprovalTitle", "MECO_PendingApprovalBody", "OK");

            // Unlike a warning, a pending approval re-enables purchasing right away.
            isPurchaseAllowed = true;
            purchasing = false;
            TormeVexNotifications.RaiseEnablePurchase();
        }

        void HandleOnPurchaseCompleted (object sender, TransactionEventArgs e)
        {	
            // A transaction that is not yet complete returns without granting or finishing. Only
            // states other than pending and pending approval are logged.
            if (e.Transaction.State != Transaction.TransactionState.Completed)
            {
                if (e.Transaction.State != Transaction.TransactionState.Pending
                    && e.Transaction.State != Transaction.TransactionState.PendingApproval)
                {
                    SVDebugLog.SplunkLog("MECOVBK: HandleOnPurchaseCompleted " + e.Transaction.TransactionId + " for userzid: " 
                        + WellezoConvert.ToStringInvariant(DapiClientV2.Singleton.CurrentSessionObject.Zid) + "did not complete State=" + e.Transaction.State, String.Empty, String.Empty);
                }
                return;
            }

            // First duplicate guard: a transaction id already granted in this session is ignored.
            if (_purchaseDigest.ContainsKey(e.Transaction.TransactionId))
            {
                SVDebugLog.SplunkLog("MECOVBK: PurchaseDigest already contains " + e.Transaction.TransactionId + " for userzid: " 
                        + WellezoConvert.ToStringInvariant(DapiClientV2.Singleton.CurrentSessionObject.Zid), String.Empty, String.Empty);
                return;
            }

            string serverside = "PersistGrantHistoryCheck";
            // Setting PersistGrantHistoryCheck: 0 turns off the stored history, any positive value
            // rejects ids the tracker already holds, and 2 also records the id before any grant
            // begins.
            if (((int)PelneVexDatabase.GetSetting(serverside)) > 0)
            {
                if (PlayerPurchaseTracker.Instance.HasGrantedTransaction(e.Transaction.TransactionId))
                {
                    SVDebugLog.SplunkLog("MECOVBK: Player purchase tracker already contains " + e.Transaction.TransactionId + " for userzid: " 
                        + WellezoConvert.ToStringInvariant(DapiClientV2.Singleton.CurrentSessionObject.Zid), String.Empty, String.Empty);
                    return;
                }
                else if (((int)PelneVexDatabase.GetSetting(serverside)) == 2)
                {
                    PlayerPurchaseTracker.Instance.SaveGrantedTransaction(e.Transaction.TransactionId);
                }
            }

            bool shouldClearPrefs = false;

            // The item code found for the transaction drives both the proto lookup and every grant
            // below.
            PurchasableItem purchasableItem = IAPManager.GetPurchasableItem(e.Transaction);
            string purchasedItemCode = purchasableItem.Id;
            ProtoInAppPurchase protoPurchase =  FindItemFromItemCodeInProtoDB( purchasedItemCode );

            // An offer that counts as the bonus offer is accepted before anything is granted; the
            // separate activation below covers a new offer.
            if (TwiceIsNiceManager.OfferIsTwiceIsNice(protoPurchase))
            {
                TwiceIsNiceManager.AcceptOffer();
            }

            // Deferred activation of a bonus offer. It is run only from the thank-you dialog
            // callback, and only when no free-gift pref was stored. Each guard returns early: no
            // proto, the manager refuses, the active setting is not true, the select setting is on
            // for an offer not marked select, or the offer has no bonus. Otherwise it closes the
            // dialog, activates the offer and opens its HUD.
            Action TwiceIsNice = delegate()
            {
                const bool ANY_TWICE_IS_NICED_OFFER_CAN_BE_ACTIVATED = true;

                if (protoPurchase == null)
                {
                    return;
                }

                if (TwiceIsNiceManager.CanActivateOffer() == false)
                {
                    return ;
                }

                bool tinActive = PelneVexDatabase.GetSetting("TwiceIsNiceActive").expressionValue.EvaluateOrDefault(false) == ANY_TWICE_IS_NICED_OFFER_CAN_BE_ACTIVATED;

                if (!tinActive)
                {
                    return;
                }

                bool tinSelect = PelneVexDatabase.GetSetting("TwiceIsNiceSelect").expressionValue.EvaluateOrDefault(false) == ANY_TWICE_IS_NICED_OFFER_CAN_BE_ACTIVATED;

                if (tinSelect && !protoPurchase.twiceIsNiceSelect)
                {
                    return;
                }

                if (TwiceIsNiceManager.OfferHasTwiceIsNice(protoPurchase) == false)
                {
                    return;
                }

                if (this != null && multifunctiondialog != null)
                {
                    multifunctiondialog.SwitchToReady();
                    multifunctiondialog.Close();
                }

                TwiceIsNiceManager.ActivateOffer(protoPurchase);
                TwiceIsNiceHUD.OpenDialog();
            };

            AllianceInfo allianceInfo = AllianceManager.CurrentAlliance;
            bool inAlliance = (allianceInfo != null);

            // Gifting applies only when social buy is active and the player is in an alliance.
            bool socialBuy = SocialBuyManager.IsSocialBuyActive() && inAlliance;
            
            if (this != null && multifunctiondialog != null)
            {
                multifunctiondialog.SwitchToReady();
                multifunctiondialog.Close();
            }

            // Passed only to the thank-you dialog; the granted extra comes from the stored bonus
            // pref below.
            int bonusAmount = TwiceIsNiceManager.GetBonusAmount(protoPurchase);

            int fgwpAmount = 0;
            string fgwpItemId = String.Empty;
            string fgwpItemIdAndAmount = PlayerPrefs.GetString(kFgwpPref, String.Empty);
            if(fgwpItemIdAndAmount != String.Empty)
            {
                string[] fgwpInfo = fgwpItemIdAndAmount.Split(',');
                fgwpItemId = fgwpInfo[0];
                // For "item,5" this gives id "item" and amount 5. A value without a comma keeps
                // the id with amount 0, and the second field must parse as an int.
                fgwpAmount = fgwpInfo.Length > 1 ? int.Parse(fgwpInfo[1]) : 0;
            }

            // The callback only plays reward animations, and it passes disableGrant so nothing is
            // granted there. The actual grant happens in the block after this call.
            InAppPurchaseThankYouDialog.Open(protoPurchase, socialBuy, bonusAmount, fgwpItemId, delegate(bool sendGift)
            {
                // Show doober for real currency
                if(purchasedItemCode != null && purchasedItemCode.Length > 0 && protoPurchase != null)
                {
                    // Check if there's any additional amount you have to give from TIN/Self Help
                    int tinBonus = PlayerPrefs.GetInt(kBonusAmountPref, 0);

                    int rewardIndex = 0;
                    Vector3 coinTarget = UICamera.mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10.0f));

                    foreach( KeyValuePair<string, int> kvp in protoPurchase.currencyAmounts )
                    {
                        string itemID = WellezoConvert.ToStringInvariant(kvp.Key);
                        // The stored bonus is added to every currency in the pack. With amounts
                        // 100 and 5 and a bonus of 20, the amounts shown are 120 and 25.
                        int amount = kvp.Value + tinBonus;

                        ProtoInventoryItem inventoryItemProto = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemID);
                        IProtoMarketItem marketItemProto = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemID);

                        if( inventoryItemProto != null )
                        {
                            // Show Doober
                            SVUIManager.Instance.SprayUIDoobersForResource(
                                itemID, 
                                amount, 
                                packageAmount: 1, 
                                position: coinTarget, 
                                uiOffset: 0, 
                                grantImmediate: false, 
                                index: rewardIndex,
                                color: default(Color),
                                allowMaxOverflow: true,
                                disableGrant: true);

                            // Each animated reward takes the next index, so sprays stay separate;
                            // the free gift continues the same count.
                            ++rewardIndex;
                        }
                    }

                    if(fgwpAmount > 0)
                    {
                        ProtoInventoryItem inventoryItemProto = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(fgwpItemId);
                        IProtoMarketItem marketItemProto = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(fgwpItemId);

                        if(inventoryItemProto != null)
                        {
                            // Show Doober
                            SVUIManager.Instance.SprayUIDoobersForResource(
                                fgwpItemId, 
                                fgwpAmount, 
                                1, 
                                coinTarget, 
                                0, 
                                false, 
                                rewardIndex++,
                                new Color(),
                                true,
                                true,
                                3f);
                        }
                    }
                }

                if (fgwpItemIdAndAmount == String.Empty)
                {
                    TwiceIsNice();
                }

                // The gift goes out only when gifting applies and the player chose to send it.
                if (!socialBuy || !sendGift)
                {
                    return;
                }

                if (protoPurchase != null)
                {
                    SocialBuyManager.TriggerGift(protoPurchase, e.Transaction.TransactionId);
                }
            });

            // Handle real currency
            if(purchasedItemCode != null && purchasedItemCode.Length > 0)
            {
                if(protoPurchase != null)
                {
                    int inventoriesGranted = 0;

                    // Additional amount you'd give if TIN did activate
                    int tinBonus = PlayerPrefs.GetInt(kBonusAmountPref, 0);

                    SVPlayer svPlayer = SVPlayer.Instance;
                    SVInventory currencyInventory = svPlayer.GetInventory("currency");
                    foreach( KeyValuePair<string, int> kvp in protoPurchase.currencyAmounts )
                    {
                        string itemID = WellezoConvert.ToStringInvariant(kvp.Key);
                        // Same sum as in the dialog callback: the pack amount plus the stored
                        // bonus.
                        int amount = kvp.Value + tinBonus;

                        TormeVexNotifications.RaisePremiumCurrencyPurchased(itemID, amount);
                        ProtoInventoryItem inventoryItemProto = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemID);
                        IProtoMarketItem marketItemProto = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemID);

                        if (inventoryItemProto != null)
                        {
                            // The source string names the item code and transaction id.
                            currencyInventory.Add(itemID, amount, "IAP_" + purchasedItemCode + "_" + e.Transaction.TransactionId, true, null, false);
                            // Only inventory grants are counted; market items granted through
                            // GrantItem do not raise this count.
                            ++inventoriesGranted;

                            string discountType = null;
                            if (IsOnSale(protoPurchase))
                            {
                                string saleType;
                                int discountPercentage = GetSaleDiscount(protoPurchase, out saleType);
                                if (discountPercentage > 0)
                                {
                                    // Yields text such as "30% Sale" from the percentage and sale
                                    // type. GetSaleDiscount returns an empty type, so the text
                                    // ends with "% ".
                                    discountType = string.Format("{0}% {1}", discountPercentage, saleType);
                                }
                            }
                            StatManager.Instance.TrackEconomy(amount, itemID, "inflow", "purchase_iap_product", purchasedItemCode,  discountType, e.Transaction.TransactionId);
                        }
                        else if(marketItemProto != null)                    
                        {
                            GrantItem(itemID, amount, purchasedItemCode);

                            StatManager.Instance.TrackEconomy(amount, itemID, "inflow", "purchase_iap_product", purchasedItemCode, null, e.Transaction.TransactionId);
                        }
                        else
                        {
                            SVDebugLog.SplunkLog("MECOVBK: Cannot find proto item: " + itemID + " to grant for userzid: " 
                                + DapiClientV2.Singleton.CurrentSessionObject.Zid.ToString() + " for transaction id: " + e.Transaction.TransactionId, String.Empty, String.Empty);
                        }
                    }

                    // With the history check on, the id is stored after granting; with setting 2
                    // it was already stored before.
                    if (((int)PelneVexDatabase.GetSetting(serverside)) > 0)
                    {
                        PlayerPurchaseTracker.Instance.SaveGrantedTransaction(e.Transaction.TransactionId);
                    }

                    if (inventoriesGranted == 0)
                    {
                        SVDebugLog.SplunkLog("MECOVBK: Did not actually grant anything for userzid: " 
                            + WellezoConvert.ToStringInvariant(DapiClientV2.Singleton.CurrentSessionObject.Zid) + " for transaction id: " + e.Transaction.TransactionId, String.Empty, String.Empty);
                    }

                    //Grant LSP Flag
                    if(purchasedItemCode.Contains("lighthouse_starter_pack"))
                    {
                        InventoryHelper.Flags.Add("LighthouseStarterPack", 1, "Purchased", false, null, true);
                    }
                    else if(purchasedItemCode.Contains("starterpack"))
                    {
                        InventoryHelper.SetFlag(StarterPackPanel.DidBuyStarterPack, 1);
                        StatManager.Instance.TrackCount("hud_clicks", "motd", "starter_pack", "purchase", protoPurchase.id, 1);
                    }
                    else if(purchasedItemCode.Contains("deeplapserpack"))
                    {
                        StatManager.Instance.TrackCount("hud_clicks", "motd", "lapser_pack", "purchase", protoPurchase.id, 1);
                    }
                    else if (purchasedItemCode.Contains("special_pack"))
                    {
                        InventoryHelper.SetFlag(StarterPackPanel.DidBuyKindlePack, 1);
                    }

                    PlayerPurchaseTracker.Instance.UpdatePurchaseData(purchasableItem.Id, (float)purchasableItem.PriceAmount, SVTime.CurrentUnix(), 1);

                    RaisePurchaseSuccessful( purchasedItemCode, protoPurchase);

                    // Grant FGWP
                    if(fgwpAmount > 0)
                    {
                        ProtoInventoryItem inventoryItemProto = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(fgwpItemId);
                        IProtoMarketItem marketItemProto = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(fgwpItemId);

                        if(inventoryItemProto != null)
                        {
                            // Only the special, soft and hard currencies are tracked as economy
                            // inflow for the free gift; other inventory items are granted
                            // untracked.
                            List<string> premiumCurrencyAndGrindCurrencyNames = new List<string>(GameProtoDatabase.GetSpecialCostCurrencyNames());
                            premiumCurrencyAndGrindCurrencyNames.Add(GameProtoDatabase.GetSoftCostCurrencyName());
                            premiumCurrencyAndGrindCurrencyNames.Add(GameProtoDatabase.GetHardCostCurrencyName());

                            currencyInventory.Add(fgwpItemId, fgwpAmount, "IAP_FGWP_" + purchasedItemCode + "_" + e.Transaction.TransactionId, true, null, false);

                            if(premiumCurrencyAndGrindCurrencyNames.Contains(fgwpItemId))
                            {
                                StatManager.Instance.TrackEconomy(fgwpAmount, fgwpItemId, "inflow", "purchase_iap_product_fgwp", purchasedItemCode,  null, null);
                            }
                        }
                        else if(marketItemProto != null)
                        {
                            this.GrantItem(fgwpItemId, fgwpAmount, purchasedItemCode);
                        }
                    }

                    InventoryHelper.AddProgress(1);

                    // A successful immediate save is followed by a cloud sync. Otherwise a save is
                    // requested for later.
                    if ( SVGameManager.Instance.InterruptAndSaveUserBlob() )
                    {
                        SVGameManager.CloudSyncNow(null);
                    }
                    else
                    {
                        SVDebugLog.SplunkLog("MECOVBK: InterruptAndSaveUserBlob failed, requesting save. For userzid: " 
                            + WellezoConvert.ToStringInvariant(DapiClientV2.Singleton.CurrentSessionObject.Zid) + " for transaction id: " + e.Transaction.TransactionId, String.Empty, String.Empty);
                        
                        SVGameManager.RequestSaveUserBlob();
                    }

                    // Added only after granting and saving. A duplicate cannot reach here, because
                    // the check above returns first.
                    _purchaseDigest.Add(e.Transaction.TransactionId, "1");

                    // Pending stats are written to storage; the argument is true when the device
                    // is offline.
                    DapiClientV2.Singleton.SaveQueuedStatsToNonvolatileStorage(!NetStatus.IsOnline()); //persist queue to persistent storage

                    // handle UA
                    string signature = null;
                    // Only Google Play transactions carry a receipt signature; others pass null.
                    if( e.Transaction is GooglePlayTransaction )
                    {
                        signature = (e.Transaction as GooglePlayTransaction).Signature;
                    }

                    TransactionInfo transactionInfo = new TransactionInfo(
                        transactionId:e.Transaction.TransactionId,
                        receiptData: e.Transaction.ReceiptData,
                        receiptSignature: signature);

                    UATrackerInitializer.TrackPurchase(purchasableItem.Currency, (double)purchasableItem.PriceAmount, transactionInfo);

                    // The prefs are cleared only after a real grant. The null-proto and
                    // missing-code paths keep them.
                    shouldClearPrefs = true;
               }
                else
                {
                    SVDebugLog.SplunkLog("MECOVBK: ProtoInAppPurchase is null when handling purchase. For userzid: " 
                        + WellezoConvert.ToStringInvariant(DapiClientV2.Singleton.CurrentSessionObject.Zid) + " for transaction id: " + e.Transaction.TransactionId, String.Empty, String.Empty);

                    shouldClearPrefs = false;
                }
            }
            else
            {
                SVDebugLog.SplunkLog("MECOVBK: PurchaseItemCode is null while handling purchase. for userzid: " 
                    + WellezoConvert.ToStringInvariant(DapiClientV2.Singleton.CurrentSessionObject.Zid) + " for transaction id: " + e.Transaction.TransactionId, String.Empty, String.Empty);

                shouldClearPrefs = false;
            }

            if (shouldClearPrefs)
            {
                PlayerPrefs.DeleteKey(kBonusAmountPref);
                PlayerPrefs.DeleteKey(kFgwpPref);
                PlayerPrefs.Save();
            }

            // Raise notifications/analytics
            RaisePurchaseIAPProductCallback("success", purchasableItem.Id, e.Transaction, "Purchase Finished");

            isPurchaseAllowed = true;
            TormeVexNotifications.RaiseEnablePurchase();
            purchasing = false;
            InAppPurchaser.FinishTransaction(e.Transaction);
        }	

        void HandleOnPurchaseFailed (object sender, TransactionEventArgs e)
        {			
            PurchasableItem purchasableItem = IAPManager.GetPurchasableItem(e.Transaction);
            string itemId = (purchasableItem!=null) ? purchasableItem.Id : null;
            
            InAppPurchaseStatus purchaseStatus = e.Transaction.Status;

            // The failure text combines the status value and the transaction's error message.
            RaisePurchaseIAPProductCallback("failure", itemId, null, 
                "Purchase Error " + WellezoConvert.ToStringInvariant(purchaseStatus) + ": " + e.Transaction.ErrorMessage);
            // The body key comes from GetMessage, so going offline takes priority over the
            // reported status.
            ShowDialog("MECO_ErrorTitle", GetMessage(e.Transaction.Status), "OK");

            purchasing = false;

            PlayerPrefs.DeleteKey(kBonusAmountPref);
            PlayerPrefs.DeleteKey(kFgwpPref);
            PlayerPrefs.Save();

            isPurchaseAllowed = true;
            TormeVexNotifications.RaiseEnablePurchase();
        }

        void HandleOnPurchaseCancelled (object sender, TransactionEventArgs e)
        {	
            // The item id stays null when no purchasable item matches the transaction.
            PurchasableItem purchasableItem = IAPManager.GetPurchasableItem(e.Transaction);
                string itemId = null;

                if (purchasableItem != null)
                itemId = purchasableItem.Id;
            
            RaisePurchaseIAPProductCallback("cancel", itemId , null, "Purchase Canceled");

            if (this != null && multifunctiondialog != null)
            {
                multifunctiondialog.SwitchToReady();
                multifunctiondialog.Close();
            }

            // A cancel clears the stored bonus and free-gift values, as a failure does.
            PlayerPrefs.DeleteKey(kBonusAmountPref);
            PlayerPrefs.DeleteKey(kFgwpPref);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Stores the bonus and free-gift prefs before checking the code, so even an empty or
        /// unknown code overwrites earlier values. An empty code returns, and a null or unknown
        /// code does nothing more.
        /// </summary>
        public void PurchaseItem(string itemCode, int bonus = 0, string fgwpItemAndAmount = "")
        {
            PlayerPrefs.SetInt(kBonusAmountPref, bonus);
            PlayerPrefs.SetString(kFgwpPref, fgwpItemAndAmount);
            PlayerPrefs.Save();

            if( itemCode != null && itemCode.Length < 1 )
            {
                return;
            }

            if( itemCode != null )
            {
                PurchasableItem purchasableItem = null;

                // check if IAPManager can find the given purchase item
                if(InAppPurchaser.PurchasableItemsById.TryGetValue(itemCode, out purchasableItem))
                {
                    // Open dialog
                    multifunctiondialog = SVGenericMultifunctionDialog.OpenLocalized("MECO_PurchaseTitle", "MECO_PurchaseBody", "OK");
                    multifunctiondialog.ShowCloseButton = showCloseButton;
                    // While the purchase is in flight, the back button shows a toaster instead of
                    // closing the dialog.
                    multifunctiondialog.HardwareBackButtonMessage = BackButtonDisabledToaster;
                    multifunctiondialog.SwitchToWaiting();

                    // Create a request to purchase the item
                    PurchaseRequest request = PurchaseRequest.CreateRequest(purchasableItem.ProductId, null);

                    // Make the request to purchase the item
                    InAppPurchaser.Purchase(request);
                }
            }
        }

        private void BackButtonDisabledToaster()
        {
            ToasterHelper.ShowInfoToaster(ZLocalization.ZLoc.T2("Dialogs", "Toaster_BackButtonDisabledMECO"));
        }


        /// <summary>
        /// Scans every in-app purchase proto and returns the first whose itemCode matches, or null
        /// if none does.
        /// </summary>
        public ProtoInAppPurchase FindItemFromItemCodeInProtoDB( string itemCode ) 
        {
            ProtoInAppPurchase itemProto = null;

            // iterate dictionary to find the proto matching the itemCode
            Dictionary<string, ProtoInAppPurchase> inappPurchasesDict = PelneVexDatabase.GetDataByType<ProtoInAppPurchase>(true);
            foreach( KeyValuePair<string, ProtoInAppPurchase> pair in inappPurchasesDict )
            {
                if( pair.Value.itemCode == itemCode )
                {
                    itemProto = pair.Value;
                    break;
                }
            }

            return itemProto;
        }

        /// <summary>
        /// Returns a localization key. Offline always wins. An initialization error maps to one
        /// billing-not-supported key per store, chosen by manufacturer, and every other status maps
        /// to the unknown-error key.
        /// </summary>
        public string GetMessage(InAppPurchaseStatus status = InAppPurchaseStatus.Unknown)
        {
            if (!NetStatus.IsOnline())
            {
                return "MECO_Error_Offline";
            }

            switch (status)
            {
                case InAppPurchaseStatus.InitializationError:
                {
                    string message = "MECO_Error_UnknownError";
                    if (WellezoConstants.Amazon == SVPlugin.GetManufacturer())
                    {
                        message = "MECO_Error_BillingNotSupportedKindle";
                    }
                    else
                    {
                        message = "MECO_Error_BillingNotSupportedGooglePlay";
                    }
                    return message;
                }
            }

            return "MECO_Error_UnknownError";
        }

        /// <summary>
        /// True only when the proto is non-null, its item code is known to the purchaser, and the
        /// helper reports that item as on sale.
        /// </summary>
        public bool IsOnSale(ProtoInAppPurchase protoPurchase)
        {
            PurchasableItem purchasableItem = null;

            if(protoPurchase != null && InAppPurchaser.PurchasableItemsById.TryGetValue(protoPurchase.itemCode, out purchasableItem) &&
               IAPHelper.IsOnSale(purchasableItem))
            {
               return true;
            }

            return false;
        }

        /// <summary>
        /// Returns 0 for a null proto or unknown code. discountType is always string.Empty as set
        /// here.
        /// </summary>
        public int GetSaleDiscount(ProtoInAppPurchase protoPurchase, out string discountType)
        {
            int discountPercent = 0;
            discountType = string.Empty;
            PurchasableItem purchasableItem = null;
            if (protoPurchase != null && 
                InAppPurchaser.PurchasableItemsById.TryGetValue(protoPurchase.itemCode, out purchasableItem))
                
            {
                discountPercent =  IAPHelper.GetDiscountPercent(purchasableItem);
            }

            return discountPercent;
        }
    }
}
