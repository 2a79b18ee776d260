using System.Collections.Generic;
using System.Text;

using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;
using Wellezo.Core.ZLogger;


/// <summary>
/// A collection of static methods for dealing with inventories.
/// </summary>
public class InventoryHelper
{
    public delegate SpendConfirmDialog CreateSpendConfirmDialog();
    
    public const string GEM_SPEND_CONFIRM_PREF_KEY = "gemspendconfirm";
    
    //state for gem confirmation override of Buy Charge flow
    public static bool GemSpend_ConfirmedFlow = false;
    
    public static bool GemSpend_IgnoreStandardConfirmation
    {
        // This is true only while a confirmed Buy Charge flow is in progress and the player has
        // confirmations turned on.
        get { return GemSpend_ConfirmedFlow && GemSpend_ShouldUseConfirmation; }
    }
    
    public static bool GemSpend_ShouldUseConfirmation 
    {
        // The preference must be exactly 1, and confirmations are always off during the FTUE.
        get { return GemSpendConfirmationEnabled && PlayerPrefs.GetInt(GEM_SPEND_CONFIRM_PREF_KEY) == 1
                && !FTUEManager.IsFTUEActive();}
    }
    
    public static bool GemSpendConfirmationEnabled
    {
        get { return (int)PelneVexDatabase.GetSetting("GemSpendConfirmationEnabled") > 0;}
    }
    
    /// <summary>
    /// Creates a dialog to confirm hard currency spend flows.
    /// Chances are, the dialog is a Commerce 1 dialog.
    /// @param id The id of the item that is being spent on.
    /// @param amount The amount of hard currecny being spent.
    /// @param inventory The inventory from which the hard currency is being removed.
    /// @param trackInfo String to be used for tracking the purchase if confirmed.
    /// @param confirmCallback Callback for when the spender confirms.
    /// @param cancelCallback Optional, callback for when the spender cancels.
    /// @param forceConfirmation Set true to force a confirmation dialog even if instrumentation is disabled and there was no single spend prompt.
    /// @param createDialog A function to create a custom spend confirmation dialog. The function should return the object derived
    /// from SpendConfirmDialog and do not Setup the dialog. You must call the appropriate overrides (Setup and callback handlers),
    /// but the function will take care of the tracking based on return values.
    /// </summary>
    public static void ConfirmCurrencyDeduction(string id, int amount, SVInventory inventory, string trackInfo,
        System.Action confirmCallback, System.Action cancelCallback = null, bool forceConfirmation = false,
        CreateSpendConfirmDialog createDialog = null)
    {
        // A dialog appears only when the inventory asks for one or the caller forces it, the
        // experiment variant is 2, and the gem confirmed flow isn't overriding it. In every other
        // case the confirm callback runs at once, with no dialog.
        if ((inventory.NeedConfirm(id, amount) || forceConfirmation) &&
            EosManager.Instance.GetExperimentVariantAsInt("tt_key_spend_confirmation") == 2 && !GemSpend_IgnoreStandardConfirmation)
        {
            string titleText = ZLoc.T("Dialogs", "SpendConfirm_Title");
            ILocalizerToken itemNameText = ZLoc.TK("Item", id + "_name", string.Empty, amount);
            string bodyText = ZLoc.T2("Dialogs", "SpendConfirm_Body",
                                new object[] { "amount", amount, "itemName", itemNameText });
            
            // Use the custom dialog if provided.
            SpendConfirmDialog dialog = null;
            if (createDialog != null)
                dialog = createDialog();
            // If the factory returns null, the standard dialog is used instead.
            if (dialog == null)
                dialog = SVUIManager.Instance.OpenCustomDialog<SpendConfirmDialog>();
            
            StatManager.Instance.TrackCount("game_action", "buy_confirmation",
                "view_dialog", trackInfo, id, WellezoConvert.ToStringInvariant(amount), 1);
            // Accept and decline are tracked before the caller's callbacks run. Both callbacks are
            // optional.
            System.Action confirmCallbackInternal = delegate()
                {
                    StatManager.Instance.TrackCount("game_action", "buy_confirmation", 
                        "accept", trackInfo, id, WellezoConvert.ToStringInvariant(amount), 1);
                    if (confirmCallback != null)
                        confirmCallback();
                };
            System.Action cancelCallbackInternal = delegate(){
                    StatManager.Instance.TrackCount("game_action", "buy_confirmation",
                        "decline", trackInfo, id, WellezoConvert.ToStringInvariant(amount), 1);
                    if (cancelCallback != null)
                        cancelCallback();
                };
            dialog.Setup(titleText, bodyText, ZLoc.T("Dialogs", "SpendConfirm_Yes"));
            dialog.SetConfirmCallback(confirmCallbackInternal);
            dialog.SetCancelCallback(cancelCallbackInternal);
        }
        else
        {
            if (confirmCallback != null)
            {
                confirmCallback();
            }

            // The override flag is cleared only on the no-dialog path. After a dialog it stays set
            // until a later call takes this path.
            GemSpend_ConfirmedFlow = false;
        }
    }

    /// <summary>
    /// Grant the items back that were going to be spent. Used if the spend process is cancelled.
    /// </summary>
    /// <param name="costs">The items and quantity to grant back.</param>
    public static void GrantBackItemCosts (KeyValuePair<string, int>[] costs, Dictionary<string, int> missingItems, string reason)
    {
        if (costs == null)
        {
            return;
        }

        for (int i = 0; i < costs.Length; i++)
        {
            // For a missing item, only the part that was owned is returned, plus the premium cost
            // of the whole quantity. Example: a cost of 5 with 3 missing gives back 2 of the item
            // and the premium price of 5.
            if (missingItems.ContainsKey(costs[i].Key))
            {
                int count = missingItems[costs[i].Key];
                Currency.Add(costs[i].Key, costs[i].Value - count, reason);
                string keyHardCostCurrencyName = GameProtoDatabase.GetHardCostCurrencyName();
                Currency.Add(keyHardCostCurrencyName, ItemManager.Instance.GetItemCost(costs[i].Key, costs[i].Value), reason);
            }
            else
            {
                Currency.Add(costs[i].Key, costs[i].Value, reason);
            }
        }
    }

    /// <summary>
    /// Check the player's inventory for an amount of currency item. This dipslays a confirmation dialog if needed.
    /// </summary>
    /// <param name="costs">The currencies and amounts needed.</param>
    /// <param name="trackInfo">String to be used for tracking the purchase.</param>
    /// <param name="confirmCallback">The callback to call after the player confirms the expense.</param>
    /// <param name="cancelCallback">The callback to call if the player cancels.</param>
    public static void ConfirmCurrencyDeduction(KeyValuePair<string, int>[] costs, string trackInfo, System.Action confirmCallback, System.Action cancelCallback = null)
    {
        RecursiveConfirmCurrencyDeduction(costs, 0, trackInfo, confirmCallback, cancelCallback);
    }

    /// <summary>
    /// Deduct given hard/soft resources from the targeted inventory.
    /// </summary>
    /// <param name="requirement">What to deduct.</param>
    /// <param name="fromInventory">The inventory from which to deduct items.</param>
    /// <param name="reason">The reason these items are being removed.</param>
    /// <param name="cap">If the total cost of requirements is over the cap, it will be reduced down to the cap rate.</param>
    /// <param name="rewardName">Human readable name of the reason these items are being removed.</param>
    /// <returns>Whether the deduction was successful or not.</returns>
    public static bool DeductRequirements(IEnumerable<KeyValuePair<string, int>> requirement, SVInventory fromInventory, string reason, int cap = 0, string rewardName = null)
    {
        int crownCost = 0;
        if (string.IsNullOrEmpty(rewardName))
        {
            string itemAndQty = "< {0} - {1} >";
            StringBuilder strBuilder = new StringBuilder();
            if (requirement != null)
            {
                foreach (KeyValuePair<string, int> itemPair in requirement)
                {
                    strBuilder.AppendFormat(itemAndQty, itemPair.Key, itemPair.Value);
                }
            }
            // With no requirements, rewardName stays null.
            if (strBuilder != null && !string.IsNullOrEmpty(strBuilder.ToString()))
            {
                rewardName = "Requirements- " + strBuilder;
            }
        }
        // The three-argument form throws away the crown cost and records no purchased resources.
        return DeductRequirements(requirement, fromInventory, ref crownCost, null, reason, cap, rewardName);
    }

    /// <summary>
    /// Deduct given hard/soft resources from the targeted inventory.
    /// </summary>
    /// <param name="requirement">What to deduct.</param>
    /// <param name="fromInventory">The inventory from which to deduct items.</param>
    /// <param name="crownCost">The total crown cost of all items not in targeted inventory and had to be purchased with crowns.</param>
    /// <param name="resourcesPurchased">The quantity of hard/soft resources that had to be purchashed with crowns.</param>
    /// <param name="reason">The reason these items are being removed.</param>
    /// <param name="cap">If the total cost of requirements is over the cap, it will be reduced down to the cap rate.</param>
    /// <param name="rewardName">Human readable name of the reason these items are being removed.</param>
    /// <returns>Whether the deduction was successful or not.</returns>
    public static bool DeductRequirements(IEnumerable<KeyValuePair<string, int>> requirement, SVInventory fromInventory, ref int crownCost, Dictionary<string, int> resourcesPurchased, string reason, int cap = 0, string rewardName = null)
    {
        int totalCost = 0;
        ItemManager itemManager = ItemManager.Instance;
        Dictionary<string, int> resources = new Dictionary<string, int>();
        if (requirement != null)
        {
            foreach (KeyValuePair<string, int> itemPair in requirement)
            {
                string item = itemPair.Key;
                int qty = itemPair.Value;
                int itemCount = fromInventory.GetCount(item);
                
                // Owned units below the need are deducted; the shortfall is priced in premium.
                // Example: need 5, own 2 gives 2 deducted plus the premium cost of 3.
                if (itemCount < qty)
                {
                    if (itemCount > 0)
                    {
                        resources.Add(item,itemCount);
                    }
                    int deficit = Mathf.Max((qty - itemCount), 0);
                    totalCost += itemManager.GetItemCost(item, deficit);
                    if (resourcesPurchased != null)
                    {
                        // Add throws if the same item appears twice in the requirement or the
                        // dictionary already holds it. The same is true of resources above.
                        resourcesPurchased.Add(item, deficit);
                    }
                }
                else if (qty > 0)
                {
                    resources.Add(item,qty);
                }
            }
        }
        
        // Apply the cap if there is one.
        if (cap > 0)
            totalCost = Mathf.Min(cap, totalCost);
        
        // Check our premium balance vs out cost.
        string currencyName = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        int crownBalance = fromInventory.GetCount(currencyName);
        // Nothing is changed unless the full premium total is affordable. Premium is removed
        // first, then the resources.
        if (crownBalance >= totalCost)
        {
            string itemAndQty = "< {0} - {1} >";
            StringBuilder strBuilder = new StringBuilder();
            if (resourcesPurchased != null)
            {
                foreach (KeyValuePair<string, int> itemPair in resourcesPurchased)
                {
                    strBuilder.AppendFormat(itemAndQty, itemPair.Key, itemPair.Value);
                }
            }
            string strReason = "Purchased";
            if (!string.IsNullOrEmpty(rewardName))
            {
                strReason = strReason + " for- '" + rewardName + "'";
            }
            if (!string.IsNullOrEmpty(strBuilder.ToString()))
            {
                strReason = strReason + " Resources - " + strBuilder;
            }
            fromInventory.Remove(currencyName, totalCost, reason, strReason);
            fromInventory.DeductInventory(resources, reason);
            // crownCost is written only on success; on failure the caller's value is left as it
            // was.
            crownCost = totalCost;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Safely test if an item is in the flags inventory.
    /// </summary>
    /// <param name="flagName">Example: "bowl_tutorialComplete"</param>
    /// <returns></returns>
    public static bool IsFlagSet(string flagName)
    {
        SVPlayer player = SVPlayer.Instance;
        SVInventory flags = player == null ? null : player.GetInventory("flags");
        // Returns false when there is no player or no flags inventory. A flag counts as set when
        // its count is above zero.
        return flags != null && flags.GetCount(flagName) > 0;
    }

    public static object isFlagSet(ProtoExpressionEvalContext evalContext, object[] args)
    {
        // Arguments are checked before args[0] is cast; a non-string argument throws here.
        ProtoExpression.CheckArgCount("isFlagSet", args, "flagName");
        string flagName = (string)args[0];
        return InventoryHelper.IsFlagSet(flagName);
    }

    public static object getFlag(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("getFlag", args, "flagName");
        SVPlayer player = SVPlayer.Instance;
        SVInventory flags = player == null ? null : player.GetInventory("flags");
        string flagName = (string)args[0];
        return flags == null ? 0 : flags.GetCount(flagName);
    }

    /// <summary>
    /// Adds an item to the player inventory at the client.
    /// </summary>
    /// <param name="inventoryName">Example: "items"</param>
    /// <param name="itemName">Example: "currency_crowns_1"</param>
    /// <param name="amount">The amount to add.</param>
    public static void AddItem(string inventoryName, string itemName, int amount, string reason)
    {
        SVPlayer player = SVPlayer.Instance;
        SVInventory inventory = player.GetInventory(inventoryName);
        inventory.Add(itemName, amount, reason);
    }

    /// <summary>
    /// Debug only, sets the currency of the selected currency.
    /// you will need to have some UI refresh after calling this.
    /// </summary>
    /// <param name="itemName"></param>
    /// <param name="amount"></param>
    public static void DebugSetItem(string itemName, int amount)
    {
        int existing = Currency.GetCount(itemName);
        // Only a positive balance is removed before the new amount is added, so the result is
        // exactly the amount from zero or above.
        if (existing > 0)
        {
            Currency.Remove(itemName, existing, "debug");
        }
        Currency.Add(itemName, amount, "debug");
    }

    /// <summary>
    /// Here to mimic the flag high water functionality in case we need to
    /// set a crop in a silo.  Most silos dont work with the high water.
    /// </summary>
    public static void SetItemMinimumTo(string inventoryName, string itemName, int minimum, string reason)
    {
        SVPlayer player = SVPlayer.Instance;
        SVInventory inventory = player.GetInventory(inventoryName);
        int current = inventory.GetCount(itemName);
        if (current < minimum)
        {
            inventory.Add(itemName, minimum - current, reason);
        }
    }

    /// <summary>
    /// Checks whether the inventory holds every required item in the required quantity.
    /// </summary>
    public static bool CheckItems(IEnumerable<KeyValuePair<string, int>> requirement, SVInventory fromInventory)
    {
        foreach (KeyValuePair<string, int> itemPair in requirement)
        {
            string item = itemPair.Key;
            int qty = itemPair.Value;
            int itemCount = fromInventory.GetCount(item);
            if (itemCount < qty)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Safely get a inventory item from the SV inventory collection.
    /// </summary>
    public static SVInventory Currency
    {
        get
        {
            SVPlayer svPlayer = SVPlayer.Instance;
            return svPlayer == null ? null : svPlayer.GetInventory("currency");
        }
    }

    /// <summary>
    /// Safely get a inventory item from the SV inventory collection.
    /// </summary>
    public static SVInventory Doobers
    {
        get
        {
            SVPlayer svPlayer = SVPlayer.Instance;
            return svPlayer == null ? null : svPlayer.GetInventory("doobers");
        }
    }

    /// <summary>
    /// Safely get a inventory item from the SV inventory collection.
    /// </summary>
    public static SVInventory Flags
    {
        get
        {
            SVPlayer svPlayer = SVPlayer.Instance;
            return svPlayer == null ? null : svPlayer.GetInventory("flags");
        }
    }

    /// <summary>
    /// Safely get a inventory item from the SV inventory collection.
    /// </summary>
    public static SVInventory Items
    {
        get
        {
            SVPlayer svPlayer = SVPlayer.Instance;
            return svPlayer == null ? null : svPlayer.GetInventory("items");
        }
    }

    /// <summary>
    /// Safely get a inventory item from the SV inventory collection.
    /// </summary>
    public static GrantedMarketItemInventory GrantedMarketItems
    {
        get
        {
            SVPlayer svPlayer = SVPlayer.Instance;
            return svPlayer == null ? null : (GrantedMarketItemInventory)svPlayer.GetInventory("grantedItem");
        }
    }
    
    public static void SetFlag(string flagName, int value)
    {
        SVPlayer player = SVPlayer.Instance;
        if (player == null)
            return;
        
        SVInventory flags = player.GetInventory("flags");
        if (flags == null)
            return;

        // Setting a flag to its current value still calls Remove with 0 and requests a save.
        int delta = value - flags.GetCount(flagName);
        if (delta > 0)
        {
            flags.Add(flagName, delta, "Flag");
        }
        else
        {
            flags.Remove(flagName, -delta, "Flag");   
        }

        SVGameManager.RequestSaveUserBlob();
    }

    public static int GetFlag(string flagName)
    {
        SVPlayer player = SVPlayer.Instance;
        if (player == null)
            return 0;
        
        SVInventory flags = player.GetInventory("flags");
        if (flags == null)
            return 0;
        
        return flags.GetCount(flagName);
    }

    public static void AddProgress(int amount = 1)
    {
        Currency.Add("progress", amount, "Progress");
    }

    public static void ResetProgress()
    {
        Currency.Remove("progress", Currency.GetCount("progress"), "ResetProgress");
    }
    
    public static void HighWaterFlag(string highWaterFlagName, int current)
    {
        int previous = Flags.GetCount(highWaterFlagName);
        // The flag only rises; a lower current value leaves it as it is.
        if (current > previous)
        {
            Flags.Add(highWaterFlagName, current - previous, "Flag");
        }
    }

    /// <summary>
    /// Canned buy flow that will handle buying items.
    /// This essentially wraps the InventoryHelper.BuyFlow method, but doesn't require the caller to set up contextual info.
    /// It makes default assumptions about what text to use and I *REALLY* wanted to avoid passing in a bunch of strings.
    /// </summary>
    /// <param name="itemName">The name of the item.</param>
    /// <param name="quantity">How many items are being bought. Defaults to 1.</param>
    /// <param name="currency">The currency being used to buy the item.</param>
    /// <param name="cost">The cost of the item.</param>
    /// <param name="inventory">The source inventory the item(s) are coming from.</param>
    /// <param name="completeCallback">Delegate called when the player completes the flow.</param>
    /// <param name="trackInfo">String to use for tracking inventory changes int he EOS.</param>
    public static void BuyItemFlow(string itemName, int quantity, string currency, int cost, SVInventory inventory, System.Action completeCallback, string trackInfo, bool skipStorageCheck = false)
    {
        StorageCheckResult storageCheck = FarmStorageManager.Instance.CheckForOverflow(itemName, quantity);
        // When skipStorageCheck is true, the overflow check still runs, but its result is ignored.
        if (skipStorageCheck || storageCheck.success)
        {
            ProtoInventoryItem realItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
            // int.MinValue is passed as the count for the item name token.
            ILocalizerToken strItemName = realItem.GetItemNameToken(int.MinValue);
            ILocalizerToken strCurrencyItemName = ZLoc.TK("Item", currency + "_name");
            string buyTitle = ZLoc.T2("Dialogs", "BuyItems_Title", new object[] { "currency", strCurrencyItemName});
            string buyBody = ZLoc.T2("Dialogs", "BuyItems_Body", new object[] { "itemName", strItemName, "currency", strCurrencyItemName});
            BuyFlow(currency, cost, inventory, completeCallback, trackInfo, itemName, buyTitle, buyBody);
        }
        else
        {
            FarmStorageManager.ShowUpgradeDialog(storageCheck, FarmStorageType.Barn);
        }
    }

    
    /// <summary>
    /// Handles deducting currency from the specified inventory, possibly showing a buy dialog if needed
    /// </summary>
    /// <param name="currency">The id of the currency in the specified inventory to spend.</param>
    /// <param name="cost">How much to spend.</param>
    /// <param name="inventory">Where the specified currency is coming from.</param>
    /// <param name="completeCallback">Delegate called when the player completes the flow.</param>
    /// <param name="trackInfo">String to use for tracking inventory changes int he EOS.</param>
    /// <param name="trackInfo2">String to use for tracking incomplete flows in the EOS.</param>
    public static void BuyFlow(string currency, int cost, SVInventory inventory, System.Action completeCallback, string trackInfo, string trackInfo2, string buyTitleText = null, string buyBodyText = null)
    {
        string hardCostName = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        SVInventory playerResources = Currency;
        int playerResourceCount = playerResources.GetCount(currency);
        // Enough of the currency goes straight to confirmation. Too little premium is sent to the
        // store. Too little of another currency offers a premium buy of just the shortfall.
        if (playerResourceCount >= cost)
        {
            InventoryHelper.ConfirmCurrencyDeduction(currency, cost, inventory, trackInfo,
                delegate()
                {
                    // Make the purchase
                    PerformBuyFlow(currency, cost, inventory, completeCallback, trackInfo);
                }, null);
        }
        else if (currency == hardCostName)
        {
            // Being asked to buy more of the ultimate/core/hard-cost currency.
            // No need to cascade into premium rebuy.
            TormeVexNotifications.RaiseNeedMorePremiumCurrency(trackInfo, trackInfo2, cost, null);
        }
        else
        {
            // Cascade into premium rebuy.
            int numCurrencyNeeded = cost - playerResourceCount;
            int hardCost = ItemManager.Instance.GetItemCost(currency, numCurrencyNeeded);
            BuyThroughDialog.Open(buyTitleText, buyBodyText, ZLoc.T("App", "BuyEm"), WellezoConvert.ToStringInvariant(hardCost),
                () => PremiumBuyForBuyFlow(hardCost, currency, numCurrencyNeeded, cost, inventory, completeCallback, trackInfo, trackInfo2),
                () => { });
        }
    }

    /// <summary>
    /// Handles purchasing via premium, accounting for other premium buy cascades AND the re-initiation of standard bought flow
    /// </summary>
    /// <param name="hardCost">The premium cost for the targeted currency amount.</param>
    /// <param name="targetCurrency">The targeted currency.</param>
    /// <param name="numCurrencyToBuy">The amount of targeted currency to buy.</param>
    /// <param name="targetCost">The targeted amount to re-initiate a buy flow with.</param>
    /// <param name="targetInventory">The targeted inventory.</param>
    /// <param name="completeCallback">Delegate called when the player completes the flow.</param>
    /// <param name="trackInfo">String to use for tracking inventory changes in the EOS.</param>
    /// <param name="trackInfo2">String to use for tracking incomplete flows in the EOS.</param>
    public static void PremiumBuyForBuyFlow(int hardCost, string targetCurrency, int numCurrencyToBuy, int targetCost, SVInventory targetInventory, System.Action completeCallback, string trackInfo, string trackInfo2)
    {
        SVInventory currencyInventory = Currency;
        string hardCostCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        if (hardCost > 0 && currencyInventory.GetCount(hardCostCurrency) >= hardCost)
        {
            InventoryHelper.ConfirmCurrencyDeduction(hardCostCurrency, hardCost, currencyInventory, trackInfo,
                delegate()
                {
                    PerformBuyFlow(hardCostCurrency, hardCost, currencyInventory,
                        delegate()
                        {
                            targetInventory.Add(targetCurrency, numCurrencyToBuy, "InventoryHelper.PremiumBuyForBuyFlow trackInfo=" + trackInfo + " trackInfo2=" + trackInfo2);
                            StatManager.Instance.TrackEconomy(hardCost, (string)PelneVexDatabase.GetSetting("HardCostCurrency"), "outflow", "buythrough_resources", trackInfo, trackInfo2, null);
                            // After the shortfall is granted, the original buy is run again from
                            // the start, so confirmation and the balance check happen a second
                            // time.
                            BuyFlow(targetCurrency, targetCost, targetInventory, completeCallback, trackInfo, trackInfo2);
                        }, trackInfo2);
                }, null);
        }
        else if (hardCost <= 0)
        {
            PerformBuyFlow(hardCostCurrency, hardCost, currencyInventory, () =>
            {
                BuyFlow(targetCurrency, targetCost, targetInventory, completeCallback, trackInfo, trackInfo2);
            }, trackInfo2);
        }
        else
        {
            TormeVexNotifications.RaiseNeedMorePremiumCurrency(trackInfo, trackInfo2, hardCost, null);
        }
    }

    /// <summary>
    /// Performs the actual inventory math for the buying.
    /// </summary>
    /// <param name="currency">The targeted currency.</param>
    /// <param name="cost">The targeted amount.</param>
    /// <param name="inventory">The targeted inventory.</param>
    /// <param name="completeCallback">Delegate called when the player completes the flow.</param>
    /// <param name="trackInfo">String to use for tracking inventory changes int he EOS.</param>
    public static void PerformBuyFlow(string currency, int cost, SVInventory inventory, System.Action completeCallback, string trackInfo)
    {
        string hardCostName = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        int crownsPurchased = 0;
        Dictionary<string, int> resourcesPurchased = new Dictionary<string, int>();
        KeyValuePair<string, int>[] cost1 = { new KeyValuePair<string, int>(currency, cost) };
        // Any shortfall here is bought with premium inside DeductRequirements. Only premium
        // failures raise the store notice; other failures end silently without calling back.
        if (InventoryHelper.DeductRequirements(cost1, inventory, ref  crownsPurchased, resourcesPurchased, trackInfo))
        {
            foreach (KeyValuePair<string, int> resourceMap in resourcesPurchased)
            {
                if(resourceMap.Key != hardCostName)
                {
                    StatManager.Instance.TrackEconomy(resourceMap.Value, resourceMap.Key, "inflow", "out_of_" + resourceMap.Key + "s", trackInfo, resourceMap.Key, "free_credit");
                }    
            }
            // completeCallback must not be null on this path.
            completeCallback();
        }
        else if (currency == hardCostName)
        {
            TormeVexNotifications.RaiseNeedMorePremiumCurrency(trackInfo, string.Empty, cost, null);
        }
    }

    /// <summary>
    /// Handles buying the list of given resources. Prompts the user with an out of resources dialog if needed.
    /// Premium is used if promped to spend on missing items.
    /// </summary>
    /// <param name="costs">A list of resources and their quantities needed to purchase.</param>
    /// <param name="completeCallback">Callback delegate when the user successfully buys.</param>
    /// <param name="trackInfo">The tracking parameter of the instigating source.</param>
    /// <param name="trackInfo2">The tracking parameter of the incomplete flow that instigated the add resources flow.</param>
    public static void BuyFlow(KeyValuePair<string, int>[] costs, System.Action<bool> completeCallback, string trackInfo, string trackInfo2)
    {
        // An empty or null cost list counts as an immediate success. Here completeCallback must be
        // non-null.
        if (costs == null || costs.Length == 0)
        {
            completeCallback(true);
            return;
        }

        Dictionary<string, int> remainingCost = GetRemainingItems(costs, Currency);

        if (remainingCost.Count > 0)
        {
            // Missing premium can't be bought with premium, so it goes to the store and reports
            // failure.
            if (remainingCost.ContainsKey(GameProtoDatabase.GetHardCostCurrencyName()))
            {
                TormeVexNotifications.RaiseNeedMorePremiumCurrency(trackInfo, trackInfo2, remainingCost[GameProtoDatabase.GetHardCostCurrencyName()], null);
                if(completeCallback != null)
                {
                    completeCallback(false);
                }
            }
            else
            {
                OutOfResourceDialog.Open(remainingCost, () => PremiumBuyForBuyFlow(costs, remainingCost, completeCallback, trackInfo, trackInfo2),()=>{
                    if(completeCallback != null)
                    {
                        completeCallback(false);
                    }
                });
            }
        }
        else
        {
            // Each cost is confirmed one at a time, in array order, before the combined deduction.
            InventoryHelper.ConfirmCurrencyDeduction(costs, trackInfo, () =>
            {
                bool success = DeductRequirementsWithPremiumBackup(costs, trackInfo);
                if (completeCallback != null)
                {
                    completeCallback(success);
                }
            },
            () => {
                    if(completeCallback != null)
                    {
                        completeCallback(false);
                    }
                });
        }
    }

    /// <summary>
    /// Raises the Premium buy prompt with the remaining required resources cost in Premium and attempts to buy it.
    /// Given those resources costs in Premium cover the cost of buying the whole (not re-initiates a new buy flow) the remaining resources are put into inventory and subtracted from the original costs provided.
    /// </summary>
    /// <param name="originalCosts">The list of originally given resources to buy.</param>
    /// <param name="missingItems">The list of required resources that are missing.</param>
    /// <param name="completeCallback">The callback to notify once the deduction has been succeeded.</param>
    /// <param name="trackInfo">The tracking parameter of the instigating source.</param>
    /// <param name="trackInfo2">The tracking parameter of the incomplete flow that instigated the premium re-buy cascade.</param>
    public static void PremiumBuyForBuyFlow(KeyValuePair<string, int>[] originalCosts, Dictionary<string, int> missingItems, System.Action<bool> completeCallback, string trackInfo, string trackInfo2)
    {
        string premCurrency = GameProtoDatabase.GetHardCostCurrencyName();
        // The cost is left uncapped so each missing item is paid for in full.
        int missingPremCost = GetRemainingItemsCost(originalCosts, Currency); // uncapped so that the individual items can be paid for instead of capping the whole cost
        if (Currency.GetCount(premCurrency) >= missingPremCost)
        {
            InventoryHelper.ConfirmCurrencyDeduction(premCurrency, missingPremCost, Currency, trackInfo,
                delegate()
                {
                    bool success = DeductRequirementsWithPremiumBackup(originalCosts, trackInfo);
                    if (completeCallback != null)
                    {
                        completeCallback(success);
                    }
                },
                delegate()
                {
                    if (completeCallback != null)
                    {
                        completeCallback(false);
                    }
                });
        }
        else
        {
            TormeVexNotifications.RaiseNeedMorePremiumCurrency(trackInfo, trackInfo2, missingPremCost, null);
            if (completeCallback != null)
                completeCallback(false);
        }
    }

    /// <summary>
    /// This method deducts all the given resources from the targeted inventory.
    /// In the event that the user canceled the spend process on any missing item, the premium balance is checked and deducted for the missing items.
    /// </summary>
    /// <param name="costs">The list of resources required to consume.</param>
    /// <param name="trackInfo">The tracking parameter of the instigating source.</param>
    public static bool DeductRequirementsWithPremiumBackup(KeyValuePair<string, int>[] costs, string trackInfo)
    {
        string hardCostCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        int premiumSpent = 0;
        Dictionary<string, int> actualSpent = new Dictionary<string, int>();
        // Resources that were short are bought with premium here, and that premium is logged as a
        // single outflow.
        if (InventoryHelper.DeductRequirements(costs, Currency, ref premiumSpent, actualSpent, trackInfo))
        {
            foreach (KeyValuePair<string, int> resourceMap in actualSpent)
            {
                if (resourceMap.Key != hardCostCurrency)
                {
                    StatManager.Instance.TrackEconomy(resourceMap.Value, resourceMap.Key, "inflow", "out_of_" + resourceMap.Key + "s", trackInfo, resourceMap.Key, "free_credit");
                }
            }
            if (premiumSpent > 0)
            {
                StatManager.Instance.TrackEconomy(premiumSpent, hardCostCurrency, "outflow", "out_of_resources", trackInfo, string.Empty, string.Empty);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gets a list of missing items from the targeted inventory.
    /// </summary>
    /// <param name="requirement">The list of resources to check against.</param>
    /// <param name="fromInventory">The inventory in question.</param>
    /// <returns>Returns a dictionary of missing resources and their QTYs not present in inventory.</returns>
    public static Dictionary<string, int> GetRemainingItems(IEnumerable<KeyValuePair<string, int>> requirement, SVInventory fromInventory)
    {
        Dictionary<string, int> returnValues = new Dictionary<string, int>();
        if (requirement == null)
        {
            return returnValues;
        }

        foreach (KeyValuePair<string, int> itemPair in requirement)
        {
            string item = itemPair.Key;
            int qty = itemPair.Value;
            int itemCount = fromInventory.GetCount(item);
            if (itemCount < qty)
            {
                // Only shortfalls are listed. Example: need 5, own 2 gives 3. A key that appears
                // twice keeps the last value.
                returnValues[item] = qty - itemCount;
            }
        }
        return returnValues;
    }

    /// <summary>
    /// WARNING: This method is DEPRECATED. Please do not use!
    /// </summary>
    /// <param name="itemName">The itemName to check missing in inventory about.</param>
    /// <param name="requiredCount">The amount required for the item.</param>
    /// <param name="fromInventory">The target inventory.</param>
    /// <param name="cap">The cap.</param>
    /// <returns>The remaining cost of the given item not present in the inventory.</returns>
    public static int GetRemainingItemCost(string itemName, int requiredCount, SVInventory fromInventory, int cap = 0)
    {
        int returnValue = 0;
        ItemManager itemManager = ItemManager.Instance;
        int itemCount = fromInventory.GetCount(itemName);
        // deficit is never negative, and it is priced only when there is a real shortfall.
        int deficit = Mathf.Max((requiredCount - itemCount), 0);
        if (itemCount < requiredCount)
        {
            returnValue += itemManager.GetItemCost(itemName, deficit);
        }
        
        if (cap > 0)
            returnValue = Mathf.Min(cap, returnValue);

        return returnValue;
    }

    /// <summary>
    /// Gets the remaining resources cost in premium when the iterate list is checked against the source inventory.
    /// </summary>
    /// <param name="requirement">The list of resources required to be checked against.</param>
    /// <param name="fromInventory">The specified inventory.</param>
    /// <returns>The remaining premium cost of the prepopulated resources to buy.</returns>
    public static int GetRemainingItemsCost(IEnumerable<KeyValuePair<string, int>> requirement, SVInventory fromInventory, int cap = 0)
    {
        if (requirement == null)
        {
            return 0;
        }

        int returnValue = 0;
        ItemManager itemManager = ItemManager.Instance;
        foreach (KeyValuePair<string, int> itemPair in requirement)
        {
            string item = itemPair.Key;
            int qty = itemPair.Value;
            int itemCount = fromInventory.GetCount(item);
            int deficit = Mathf.Max((qty - itemCount), 0);

            if (itemCount < qty)
            {
                returnValue += itemManager.GetItemCost(item, deficit);
            }
        }

        if (cap > 0)
            returnValue = Mathf.Min(cap, returnValue);

        return returnValue;
    }

    /// <summary>
    /// Raises a confirmation flow for each of the given resources at the given quantity.
    /// </summary>
    /// <param name="costs">The array of resources to buy.</param>
    /// <param name="nextIndex">The iteration counter.</param>
    /// <param name="trackInfo">The tracking info from the instigating buy flow call.</param>
    /// <param name="confirmCallback">The callback raised after confirming.</param>
    /// <param name="cancelCallback">The callback raised after cancel.</param>
    private static void RecursiveConfirmCurrencyDeduction(KeyValuePair<string, int>[] costs, int nextIndex, string trackInfo, System.Action confirmCallback, System.Action cancelCallback = null)
    {
        // Each confirmation starts the next from its callback. Cancelling any step stops the chain
        // and calls cancelCallback, which may run more than once if later dialogs are reached.
        if (nextIndex < costs.Length)
        {
            ConfirmCurrencyDeduction(costs[nextIndex].Key, costs[nextIndex].Value, Currency, trackInfo,
                () => RecursiveConfirmCurrencyDeduction(costs, nextIndex + 1, trackInfo, confirmCallback, cancelCallback),
                cancelCallback);
        }
        else if (confirmCallback != null)
        {
            confirmCallback();
        }
    }
        
    /// <summary>
    /// A debugging function to get the default localized missing item hint text.
    /// </summary>
    /// <param name="missingInventoryItem">The missing inventory item.</param>
    /// <param name="amount">The amount.</param><returns></returns>
    public static string GetDefaultLocalizedMissingItemText(ProtoInventoryItem missingInventoryItem, int amount)
    {
        return ZLoc.T2("Dialogs", "NeedMoreItems", 
            new object[] {"itemName", missingInventoryItem.GetItemNameToken(2)}) + "\n" + missingInventoryItem.GetHintText();
    }
}
