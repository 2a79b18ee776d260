/*
 * Extension methods that read sale and discount details from a PurchasableItem's Metadata and
 * Adjustments dictionaries, and that find the regular purchase a sale ProtoInAppPurchase was
 * derived from. A missing key gives false, zero or null rather than an exception, because the
 * Convert methods turn null into their type's default.
 */
using System;
using System.Collections.Generic;
using Wellezo.Payments.IAP;

namespace IAPExtension
{
	public static class IAPHelper
	{
		public static bool IsOnSale(this PurchasableItem purchasableItem)
		{

			object availabilityValue = null;
			purchasableItem.Metadata.TryGetValue("on_sale", out availabilityValue);
			return Convert.ToBoolean(availabilityValue);
		}

		public static string DisplayPrice(this PurchasableItem purchasableItem, decimal amount, string currencyCode)
		{
			// Gives the code, a space, then the amount's default decimal text, e.g. "USD 4.99";
			// the decimal separator follows the current culture.
			return currencyCode + " " + amount;
		}

		public static bool IsDiscounted(this PurchasableItem purchasableItem)
		{
			return (purchasableItem.GetDiscountPercent() > 0);
		}

		public static int GetDiscountPercent(this PurchasableItem purchasableItem)
		{
			object availabilityValue = null;
			purchasableItem.Metadata.TryGetValue("discount_percent", out availabilityValue);
			return Convert.ToInt32(availabilityValue);
		}

		public static long GetOriginalAdjustmentAmount(this PurchasableItem purchasableItem, string key)
		{
			object adjustmentValue = null;
			object metadataObject = null;
			if (purchasableItem.Metadata.TryGetValue("original_adjustments", out metadataObject))
			{
				Dictionary<string, object> originalAdjustments = metadataObject as Dictionary<string, object>;
				// Returns zero when the entry is absent, is not a Dictionary<string, object>, or
				// lacks the key.
				if (originalAdjustments != null && originalAdjustments.TryGetValue(key, out adjustmentValue))
				{
					return Convert.ToInt64(adjustmentValue);
				}
			}
			return 0;
		}

		public static long GetAdjustmentAmount(this PurchasableItem purchasableItem, string key)
		{
			long offerPrice;
			// TryGetValue leaves offerPrice at 0 when the key is absent, so a missing adjustment
			// reads as zero.
			purchasableItem.Adjustments.TryGetValue(key, out offerPrice);
			return offerPrice;
		}

		public static ProtoInAppPurchase GetOriginalItem(this ProtoInAppPurchase protoPurchase)
		{
			string operatedPurchaseId = string.Empty;
			string tempPercentKeyValue = WellezoConvert.ToStringInvariant(protoPurchase.percentOff);
			
			// A sale id ends with the percentOff text. With percentOff 50, the trailing "50" is
			// cut, every occurrence of SALE_ID_SUFFIX is removed, and the rest is looked up as the
			// original id. Any other id returns null.
			if (protoPurchase.id.EndsWith(tempPercentKeyValue))
			{
				// If yes, cut the above string to retrieve the original purchase ID.
				operatedPurchaseId = protoPurchase.id.Substring(0, protoPurchase.id.Length - tempPercentKeyValue.Length).Replace(IAPManager.SALE_ID_SUFFIX, string.Empty);
				return PelneVexDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(operatedPurchaseId);
			}
			return null;
		}
	}
}
