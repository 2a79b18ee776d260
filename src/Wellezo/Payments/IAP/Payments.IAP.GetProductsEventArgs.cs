/*
 * Result object for a product query in the deprecated coroutine-based API. The private constructor
 * makes the two static factories the only way to build one. Each factory logs a deprecation
 * warning through LogOnce and then sets Status. A success result also holds the item list, and a
 * failure result also holds an error message.
 */
using System;
using System.Collections.ObjectModel;

namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// Here for backward compatibility.
    /// </summary>
    [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
    public class GetProductsEventArgs : EventArgs
    {
        /// <summary>
        /// Private, so instances come only from CreateSuccess or CreateFailure.
        /// </summary>
        private GetProductsEventArgs() { }

        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public InAppPurchaseStatus Status { get; private set; }
        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public string ErrorMessage { get; private set; }

        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public ReadOnlyCollection<PurchasableItem> PurchasableItems { get; private set; }

        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public static GetProductsEventArgs CreateSuccess(ReadOnlyCollection<PurchasableItem> purchasableItems)
        {
            Wellezo.Core.ZLogger.Log<GetProductsEventArgs>.LogOnce(Wellezo.Core.ZLogger.LogLevel.Warn, "DEPRECATED: GetProductsEventArgs.CreateSuccess");

            // A success result leaves ErrorMessage null.
            return new GetProductsEventArgs() { Status = InAppPurchaseStatus.Success, PurchasableItems = purchasableItems };
        }

        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public static GetProductsEventArgs CreateFailure(InAppPurchaseStatus status, string errorMessage)
        {
            Wellezo.Core.ZLogger.Log<GetProductsEventArgs>.LogOnce(Wellezo.Core.ZLogger.LogLevel.Warn, "DEPRECATED: GetProductsEventArgs.CreateFailure");

            // A failure result leaves PurchasableItems null, so readers should check Status before
            // using the list. The caller chooses the failure status; nothing here stops it from
            // passing Success.
            return new GetProductsEventArgs() { Status = status, ErrorMessage = errorMessage };
        }
    }
}
