/*
 * Defines what a purchaser offers: catalog lookups, purchasing, restoring, transaction history and
 * transaction events, mostly as abstract members. The Purchase overloads that take a product id,
 * or an item with metadata, build a PurchaseRequest and all end in the abstract
 * Purchase(PurchaseRequest). Catalog updates reach listeners through RaiseCatalogUpdated, which
 * keeps a failing listener from reaching the caller. The deprecated OnReadyEventArgs sits
 * alongside.
 */
using Wellezo.Core.Util;
using System;

using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.ZLogger;
using Wellezo.Payments.IAP.Impl;

namespace Wellezo.Payments.IAP
{
    public abstract class InAppPurchaserBase : IDisposable
    {
        /// <summary>
        /// A field-like virtual event: RaiseCatalogUpdated invokes this class's own delegate, so a
        /// subclass that overrides the event with separate storage would not have its subscribers
        /// reached through that method.
        /// </summary>
        public virtual event EventHandler<CatalogEventArgs> CatalogUpdated;

        public virtual DateTime CatalogTimestamp { get; protected set; }

        [Obsolete("The Initialized event is deprecated, since initialization is now handled transparently to the user.")]
        public abstract event EventHandler Initialized;

        public abstract event EventHandler<TransactionEventArgs> PurchaseWarningOccurred;
        public abstract event EventHandler<TransactionEventArgs> PurchaseCompleted;
        public abstract event EventHandler<TransactionEventArgs> PurchaseFailed;
        public abstract event EventHandler<TransactionEventArgs> PurchaseCancelled;
        public abstract event EventHandler<PurchaseRestoredEventArgs> PurchaseRestored;

        public abstract event EventHandler<TransactionEventArgs> PurchasePendingApprovalOccurred;

        public abstract System.Collections.ObjectModel.ReadOnlyCollection<PurchasableItem> PurchasableItems { get; protected set; }
        /// <summary>
        /// Purchase(string) looks items up in the ProductId-keyed dictionary, not in the one keyed
        /// by Id.
        /// </summary>
        public abstract ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsById { get; protected set; }
        public abstract ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsByProductId { get; protected set; }

        [Obsolete("The IsInitialized property is deprecated, since initialization is now handled transparently to the user.")]
        public abstract bool IsInitialized { get; protected set; }

        [Obsolete("The Initialize method is deprecated, since initialization is handled now transparently to the user.")]
        public abstract Task<InitializationResult> Initialize();

        public abstract void Dispose();

        public abstract void OnResume();

        public abstract Task<FetchProductsResult> FetchProducts();

        public abstract Task Purchase(PurchasableItem purchasableItem);

        /// <summary>
        /// Takes the product id from the item and attaches the item itself, so no lookup happens; a
        /// null item throws NullReferenceException before any request is made.
        /// </summary>
        public virtual Task Purchase(PurchasableItem purchasableItem, Dictionary<string, object> metadata)
        {
            var request = PurchaseRequest.CreateRequest(purchasableItem.ProductId, metadata);

            request.PurchasableItem = purchasableItem;

            return this.Purchase(request);
        }

        /// <summary>
        /// Same as the metadata overload, with metadata null.
        /// </summary>
        public virtual Task Purchase(string productId)
        {
            return Purchase(productId, null);
        }

        /// <summary>
        /// An id missing from PurchasableItemsByProductId still produces a request, only with
        /// PurchasableItem left null, and that request is still passed on to
        /// Purchase(PurchaseRequest).
        /// </summary>
        public virtual Task Purchase(string productId, Dictionary<string, object> metadata)
        {
            PurchaseRequest request = PurchaseRequest.CreateRequest(productId, metadata);

            PurchasableItem item = null;
            if (this.PurchasableItemsByProductId.TryGetValue(productId, out item))
            {
                request.PurchasableItem = item;
            }

            return this.Purchase(request);
        }

        public abstract Task Purchase(PurchaseRequest purchaseRequest);

        public abstract Task<FetchTransactionHistoryResult> FetchTransactionHistory(TransactionHistoryRequest transactionHistoryRequest);

        public abstract void RestorePurchases();

        public abstract void FinishTransaction(Transaction transaction);

        /// <summary>
        /// A throwing listener is logged, not rethrown. Because a multicast delegate stops at the
        /// first exception, listeners after it in the invocation list are not called for that
        /// update.
        /// </summary>
        protected void RaiseCatalogUpdated(CatalogEventArgs args)
        {
            if (this.CatalogUpdated != null)
            {
                try
                {
                    this.CatalogUpdated(this, args);
                }
                catch (Exception e)
                {
                    Log<InAppPurchaserBase>.Error(e, "Exception in catalog updated event listener.");
                }
            }
        }
    }


    [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
    public class OnReadyEventArgs : EventArgs
    {
        /// <summary>
        /// Private, so the two factories below are the only way to create instances.
        /// </summary>
        private OnReadyEventArgs()
        {
        }

        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public InAppPurchaseStatus Status { get; private set; }

        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public string ErrorMessage { get; private set; }

        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public string RecoverMessage { get; private set; }

        /// <summary>
        /// Logs a deprecation warning through LogOnce, then returns Success with both messages
        /// null.
        /// </summary>
        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public static OnReadyEventArgs CreateSuccess()
        {
            Log<OnReadyEventArgs>.LogOnce(LogLevel.Warn, "DEPRECATED: OnReadyEventArgs.CreateSuccess");

            return new OnReadyEventArgs { Status = InAppPurchaseStatus.Success,
                                        };
        }

        /// <summary>
        /// Both messages are optional and stay null when omitted; the status is stored as given,
        /// without checking.
        /// </summary>
        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public static OnReadyEventArgs CreateFailure(InAppPurchaseStatus status, string errorMessage = null, string recoverMessage = null)
        {
            Log<OnReadyEventArgs>.LogOnce(LogLevel.Warn, "DEPRECATED: OnReadyEventArgs.CreateFailure");

            return new OnReadyEventArgs {
                Status = status,
                ErrorMessage = errorMessage,
                RecoverMessage = recoverMessage,
            };
        }
    }
}
