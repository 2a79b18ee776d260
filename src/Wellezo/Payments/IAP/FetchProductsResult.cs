/*
 * Carries the outcome of a product fetch: either the purchasable items along with any product ids
 * that were rejected, or an error wrapped in the base result. The success constructor never leaves
 * InvalidProductIds null, so callers can iterate it without a check.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP
{
	/// <summary>
	/// Fetch results result.
	/// </summary>
	public class FetchProductsResult : Result<FetchProductsError>
    {
		public FetchProductsResult(ReadOnlyCollection<PurchasableItem> purchasableItems, ReadOnlyCollection<string> invalidProductIds = null)
        {
            PurchasableItems = purchasableItems;
            InvalidProductIds = invalidProductIds ?? new ReadOnlyCollection<string>(new List<string>(0));
        }

        /// <summary>
        /// On this error path PurchasableItems and InvalidProductIds are both left null.
        /// </summary>
        public FetchProductsResult(FetchProductsError fetchProductsError, string message = null, ErrorInfo innerError = null, System.Exception e = null)
            : base(new ErrorInfo<FetchProductsError>(fetchProductsError, message, innerError, e))
        {

        }

        public ReadOnlyCollection<PurchasableItem> PurchasableItems { get; private set; }

        public ReadOnlyCollection<string> InvalidProductIds { get; private set; }
    }
}
