using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// Chooses one of four paths to buy a boost: consumable item, currency after confirmation, keys for
/// missing coins, or a prompt to get more premium currency.
/// </summary>
public static class EventV2PurchaseManager
{
    public static void PurchaseBoost(ProtoBoost protoBoost)
    {
        SVInventory iInventory = InventoryHelper.Currency;
        if (iInventory == null)
            return;

        string currency = protoBoost.currency;
        int price = protoBoost.GetPrice();

        // If this boost contains a consumable item (Rush Hour) and we have enough of that item..
        ProtoInventoryItem consumable = BoostManager.GetConsumableItem(protoBoost);
        // The consumable path runs before any currency check, so a player holding enough of the
        // item never spends currency on this boost.
        if (consumable != null && BoostManager.HasEnoughConsumablesToActivate(protoBoost))
        {
            // ... consume that item ...
            CompletePurchaseBoost(protoBoost, consumable.id, BoostManager.GetConsumableAmount(protoBoost), iInventory);
            // ... and we're done here
            return;
        }

        // Will player have enough currency to make purchase of boost
        if (iInventory.GetCount(currency) >= price)
        {
            // Prompt user to confirm deduction
            InventoryHelper.ConfirmCurrencyDeduction(currency, price, iInventory,
                "PurchaseBoost",
                () => // ok callback
                {
                    // Nothing is deducted until the player confirms; cancelling leaves the
                    // inventory untouched.
                    CompletePurchaseBoost(protoBoost, currency, price, iInventory);
                },
                () => // cancel callback, do nothing
                {});
        }
        // Player does not have enough of currency in boost - could they buy with keys instead?
        else if (currency == "coin")
        {
            // Figure out how many keys they'd spend
            price = protoBoost.GetPrice();
            // Only the coin price goes into the cost map, so the key cost covers just the coins
            // the player is short.
            Dictionary<string, int> costs = new Dictionary<string, int>();
            costs.Add(protoBoost.currency, price);
            int keyCostForCoins = InventoryHelper.GetRemainingItemsCost(costs, iInventory);

            // Prompt user to spend keys for coins
            int numPoints = protoBoost.GetModifierAmountByType(BoostModifierType.EventPoints);
            // This token names the currency for the dialog title and body; the count passed is the
            // event points, not the price.
            ILocalizerToken tk = ZLoc.TK("Item", currency + "_name", "count", numPoints);

            // Cannot use the existing function because of language issues, unfortunately
            string itemName = ZLoc.T2("Dialogs", "Event_MarketCard_Boost", "percent", numPoints);
            string title = ZLoc.T2("Dialogs", "BuyItems_Title", "currency", tk);
            string body = ZLoc.T2("Dialogs", "BuyItems_Body", "itemName", itemName, "currency", tk);
            BuyThroughDialog.Open(title, body, ZLoc.T("App", "BuyEm", null), keyCostForCoins.ToStringInvariant(), 
                () => // ok callback
                {
                    // This is a custom reason, separate from extend event that is already in StatManager
                    iInventory.Remove("key", keyCostForCoins, "PurchaseBoost", itemName);
                    CompletePurchaseBoost(protoBoost, currency, price, iInventory);
                }, 
                () => // cancel callback, do nothing
                {});
        }
        else 
        {
            // Currencies other than coin have no key fallback; the shortfall is reported so the
            // player is sent to buy more.
            int remainingCost = InventoryHelper.GetRemainingItemCost(currency, protoBoost.GetPrice(), iInventory);
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("merchant", "PurchaseBoost", remainingCost);
        }
    }
 
    private static void CompletePurchaseBoost(ProtoBoost protoBoost, string currency, int price, SVInventory iInventory)
    {
        // The fallback text is only a label for the removal record; the stat calls below still
        // read protoBoost's fields.
        iInventory.Remove(currency, price, "PurchaseBoost", (protoBoost != null ? protoBoost.GetItemName() : "could not retrieve name of the boost"));
        if (StatManager.Instance != null)
        {
            StatManager.Instance.TrackEconomy(-price, currency, "outflow", "event", "boost", protoBoost.id, protoBoost.typeID);
            StatManager.Instance.TrackCount("game_actions", protoBoost.typeID, "boost", protoBoost.id, 1);
        }

        // Activation comes after the currency is removed and tracked.
        BoostManager.ActivateBoost(protoBoost);
    }
}
