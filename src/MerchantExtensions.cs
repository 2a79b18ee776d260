/*
 * Extension helpers for merchant offers and merchant prototypes. Offer helpers test whether the
 * player's currency covers an order, decide when a dismissed offer may reappear, and split a
 * payout by item value. Merchant helpers look up levels by number and read how many completed
 * orders each level requires.
 */
using UnityEngine;
using System;

public static class MerchantExtensions {

  /// <summary>
  /// An offer counts as sellable only when a player and their currency inventory exist, every
  /// listed item is held in the required amount, and the state is neither "wait" nor "complete".
  /// </summary>
  public static bool check(this MerchantOffer mo) {
			SVPlayer player = SVPlayer.Instance;
			SVInventory currency = player != null
															? player.GetInventory("currency")
															: null;
			if (currency == null) {
				return false;
			}

      bool ret = true;
      foreach (MerchantOfferItem moi in mo.items) {
        // The &= keeps checking every item, but one shortfall makes the result false.
        ret &= currency.GetCount(moi.itemId) >= moi.amount;
      }

      return ret && mo.state.CompareTo("wait") != 0
                 && mo.state.CompareTo("complete") != 0;
    }

  public static bool shouldUnveil(this MerchantOffer mo, int waitSeconds) {
    if (mo.state == "wait") {
      long timeSince = SVTime.CurrentUnix() - mo.dismissTime;
      // With 3600 wait seconds and a dismissal 4000 seconds ago, 3600 - 4000 = -400, so the offer
      // unveils.
      int nextOffer = waitSeconds - ((int) timeSince);
      if (nextOffer <= 0) {
        return true;
      }
      return false;
    }
    return false;
  }

  public static int GetContribution(this MerchantOffer mo, string itemId,
                                    int amount) {
    int total = 0;
    int part = 0;
    foreach (MerchantOfferItem moi in mo.items) {
      // Items missing from the database are skipped and add nothing to either sum.
      ProtoInventoryItem item =
        PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(moi.itemId);
      if (item == null) {
        continue;
      }
      total += item.value() * moi.amount;
      if (moi.itemId == itemId) {
        part += item.value() * moi.amount;
      }
    }

    if (total <= 0) {
      return 0;
    }

    // Splits amount by this item's share of total value: A×2 worth 5 and B×1 worth 30 give total
    // 40; for A with amount 100, 100 * 10 / 40 = 25, truncated by integer division.
    return amount * part / total;
  }

  public static int GetMaxLevel(this ProtoMerchant mo) {
    // Starting at 0 means an empty level list yields 0.
    int max = 0;
    foreach (ProtoMerchantLevel pml in mo.levels) {
      max = Mathf.Max(max, pml.merchantLevel);
    }
    return max;
  }

  public static ProtoMerchantLevel GetLevel(this ProtoMerchant mo,
                                            int merchantLevel) {
    foreach (ProtoMerchantLevel pml in mo.levels) {
      if (pml.merchantLevel == merchantLevel) {
        return pml;
      }
    }
    return null;
  }

  // Returns the total number of orders that need to be completed to move to
  // the next level. If the player is already at max level, it will return the
  // max possible value.
  public static int GetOrdersNeededToLevelUp(this ProtoMerchant mo,
                                             int merchantLevel) {
    // Each level stores a cumulative order count, so the next level's count is the total needed.
    ProtoMerchantLevel pml = mo.GetLevel(merchantLevel + 1);
    if (pml != null) {
      return GetTotalOrdersCompleted(pml);
    }
    return Int32.MaxValue;
  }

  public static int GetAdditionalOrdersNeededToLevelUp(this ProtoMerchant mo,
                                                       int merchantLevel) {
    ProtoMerchantLevel pml = mo.GetLevel(merchantLevel + 1);
    if (pml != null) {
      int total = GetTotalOrdersCompleted(pml);
      // If the current level entry is missing, the full cumulative count is returned; otherwise
      // the difference, e.g. 10 - 4 = 6, clamped at 0.
      ProtoMerchantLevel current = mo.GetLevel(merchantLevel);
      if (current != null) {
        total -= GetTotalOrdersCompleted(current);
        if (total < 0) {
          total = 0;
        }
      }
      return total;
    }
    return Int32.MaxValue;
  }

  // Returns the max numbers of orders needed to level up the merchant. This
  // is the maximum required over all levels.
  public static int GetMaxOrdersNeeded(this ProtoMerchant mo) {
    // Uses the highest level's cumulative count, which is Int32.MaxValue if that level is not
    // found.
    ProtoMerchantLevel pml = mo.GetLevel(mo.GetMaxLevel());
    if (pml != null) {
      return GetTotalOrdersCompleted(pml);
    }
    return Int32.MaxValue;
  }

  public static int GetTotalOrdersCompleted(ProtoMerchantLevel pml) {
    return pml.totalOrdersCompleted;
  }
}  // MerchantExtensions
