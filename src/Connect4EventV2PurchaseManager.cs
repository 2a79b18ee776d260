/*
 * Static helpers that spend currency on Connect4 offers and pay out rewards. Both buy paths
 * compare the premium balance with the price and raise a need-more-currency notification when it
 * is short. Otherwise they show a confirm dialog whose callback does the deduction and the
 * purchase. BuyThroughOffer ends by calling SellOffer in pay-to-complete mode, which skips
 * removing the offer's own items. SellOffer completes the offer, then awards event points, XP and
 * coins as staggered doobers with matching stats.
 */
using System;
using UnityEngine;

/// <summary>
/// Purchase / Gameplay manager for Connect4 Event
/// Handles purchase and selling of offers
/// </summary>
public static class Connect4EventV2PurchaseManager
{
    public const string TRACK_TOKEN_BASE = "Connect4Event.";

    /// <summary>
    /// Builds the merchant id for stats, using "unknown" when there is no context.
    /// </summary>
    static string GetMerchantId(Connect4EventV2Manager.EventContext context)
    {
        return("Connect4_" + (context == null ? "unknown" : context.ID) );
    }
		
    /// <summary>
    /// Returns without effect when there is no active offer set.
    /// </summary>
    public static void BuyThroughActiveOfferSet(Connect4EventV2Manager.EventContext context)
    {
        if (context == null || context.OfferSetManager == null || context.OfferSetManager.ActiveOfferSet == null)
        {
            //no context or offerset
            return;
        }

        Connect4OfferSetManager offerSetManager = context.OfferSetManager;
        Connect4OfferSet offerSet = offerSetManager.ActiveOfferSet;
        
        SVInventory inventory = InventoryHelper.Currency;
        string buyThroughCurrency = GameProtoDatabase.GetHardCostCurrencyName();
        // The price and balance are read when the dialog is prepared, and the callback uses the
        // cost captured here.
        int buyThroughCost = offerSet.BuyThroughPrice;
        int playerBalance = inventory.GetCount(buyThroughCurrency);

        if (playerBalance >= buyThroughCost)
        {
            Action onConfirm = () =>
            {
                //track stat
                StatManager.Instance.TrackEconomy(-buyThroughCost, buyThroughCurrency, "outflow", "event", "buy_complete", offerSet.Id, context.GetStatsGenus());
                // Counts the fulfilled offers; skipped is 16 minus that count, so 10 fulfilled
                // gives 6 skipped.
                int numFilled = 0;
                foreach (Connect4Offer offer in offerSet.Offers)
                {
                    if(offer.State == Connect4OfferState.Fulfilled)
                        numFilled++;
                }
                int numSkipped = 16 - numFilled;
                StatManager.Instance.TrackCount("game_actions", context.GetStatsGenus(),
                    "buy_complete",
                    numSkipped.ToStringInvariant(),
                    numFilled.ToStringInvariant(),
                    context.OfferSetManager.ActiveOfferSet.Id);

                //one dekka, please
                inventory.Remove(buyThroughCurrency, buyThroughCost, "Connect4OfferSetBuyThrough");

                //then buy through the offer set
                if (offerSetManager != null && offerSetManager.ActiveOfferSet != null)
                {
                    // The currency is removed before the set is bought through, and ActiveOfferSet
                    // is read again at confirm time.
                    offerSetManager.ActiveOfferSet.BuyThrough();
                }
            };

            //display confirm, all required inputs are now provided
            InventoryHelper.ConfirmCurrencyDeduction(buyThroughCurrency, buyThroughCost, inventory, "Connect4OfferSetBuyThrough", onConfirm, null);
        }
        else
        {
            //raise engine notification for needing more premium currency
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("events", "connect4_offersetbuythrough",
                buyThroughCost);
        }
    }

    /// <summary>
    /// payToCompleteCost comes from the caller; this method does not compute it.
    /// </summary>
    public static void BuyThroughOffer(Connect4EventV2Manager.EventContext context, Connect4Offer offer, Vector3 dooberStartPosition, int payToCompleteCost)
    {
        // Moves the doober start point one unit toward negative z. Vector3 is a struct, so the
        // caller's value is unchanged.
        dooberStartPosition.z -= 1;

        string costCurrency = GameProtoDatabase.GetHardCostCurrencyName();
        SVInventory inventory = InventoryHelper.Currency;

        if (inventory.GetCount(costCurrency) < payToCompleteCost)
        {
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("merchant", "Connect4Event.Complete", payToCompleteCost);            
        }
        else
        {
            if (inventory.GetCount(costCurrency) >= payToCompleteCost)
            {
                // Deducts the cost and records the outflow against the offer's item, then sells
                // the offer as paid to complete.
                Action onConfirm = () =>
                {
                    //Remove any premium currency needed to payToComplete the offer                    
                    inventory.Remove(costCurrency, payToCompleteCost, "Connect4Event.Complete");

                    StatManager.Instance.TrackEconomy(-payToCompleteCost, costCurrency, "outflow", "event", "buy_order", offer.ItemId, context.GetStatsGenus());

                    SellOffer(context, offer, dooberStartPosition, true);
                };
                //display confirm, all required inputs are now provided
                InventoryHelper.ConfirmCurrencyDeduction(costCurrency, payToCompleteCost, inventory, "Connect4Event.Complete", onConfirm, null);
            }
        }
    }

    /// <summary>
    /// isPayToComplete selects the source label for the deduction and the stat action name.
    /// </summary>
    public static void SellOffer(Connect4EventV2Manager.EventContext context, Connect4Offer offer, Vector3 dooberStartPosition, bool isPayToComplete = false)
    {
        string pointsCurrencyName = isPayToComplete ? "PayToComplete" : "Sell";

        // The player's items are removed only on a normal sale of an offer that is not fulfilled
        // by default.
        if (!isPayToComplete && !offer.IsFulfilledByDefault())
        {
            // Do the actual currency deduction
            InventoryHelper.Currency.Remove(offer.ItemId, offer.Amount, pointsCurrencyName);
        }
        
        // sell item(s) and mark complete
        offer.Complete();

        //doobers!
        //we could gain many rewards from this action, and we want to space them out a bit
        //yay doobers!
        int iteration = 0;

        // Without an event points item the method returns after completing the offer, so no
        // doobers or stats are given.
        string pointModifierCurrency = context.ProtoConnect4Event.eventPointsItem;
        if(string.IsNullOrEmpty(pointModifierCurrency))
        {
            //no converstion currency??
            return;
        }

        if (context.OfferSetManager != null && context.OfferSetManager.ActiveOfferSet != null)
        {
            StatManager.Instance.TrackCount(
                "game_actions",
                context.GetStatsGenus(),
                isPayToComplete ? "buy_order" : "sell_item",
                offer.ItemId,
                offer.Amount.ToStringInvariant(),
                context.OfferSetManager.ActiveOfferSet.Id);
        }

        // iteration gives the three doobers the indices 0, 1 and 2 so that they are spaced out.
        UIHelper.DooberReward(pointModifierCurrency, offer.Points, dooberStartPosition, iteration++);
        UIHelper.DooberReward("xp", offer.XP, dooberStartPosition, iteration++);

        StatManager.Instance.TrackCount(
            "game_actions",
            "xp",
            "events",
            GetMerchantId(context),
            offer.ItemId + "," + offer.Amount,
            offer.XP.ToStringInvariant());

        //track economy
        StatManager.Instance.TrackEconomy(offer.CoinsBoosted, "coin", "inflow", "event", context.GetStatsGenus(), offer.ItemId, offer.Amount.ToStringInvariant());

        // Coins use the boosted amount, which matches the economy stat above.
        UIHelper.DooberReward(GameProtoDatabase.GetSoftCostCurrencyName(), offer.CoinsBoosted, dooberStartPosition, iteration++);
    }
}
