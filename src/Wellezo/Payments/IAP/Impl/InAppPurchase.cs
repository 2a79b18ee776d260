/*
 * Wraps an InAppPurchaserBase behind coroutine-style IEnumerator methods and C# events. Every
 * public member first writes a deprecation warning through Log.LogOnce and then delegates to the
 * purchaser. Initialize, GetProducts and GetTransactionHistory yield on the purchaser's task, map
 * its result and error code to an InAppPurchaseStatus, and raise OnReady, OnGetProducts or
 * OnGetTransactionHistory. The purchase outcome events are not stored here; their add and remove
 * accessors attach handlers straight to the purchaser's own events. Exceptions thrown by listeners
 * are caught and reported to the log service, and OnReady also sends a count to the track service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Wellezo.Core.ZLogger;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Log;
using Wellezo.Dravalin.Services.Track;
using Log = Wellezo.Core.ZLogger.Log<Wellezo.Payments.IAP.Impl.InAppPurchase>;

namespace Wellezo.Payments.IAP.Impl
{
	/// <summary>
	/// Holds no purchase state of its own apart from InvalidProductIds; everything else is read
	/// from or forwarded to the purchaser passed to the constructor.
	/// </summary>
	public class InAppPurchase : IInAppPurchase
	{
        #region Events
        /// <summary>
        /// Raised by Initialize through OnReadyEvent, on success and on every failure except
        /// NullSession.
        /// </summary>
        public event EventHandler<OnReadyEventArgs> OnReady;
        /// <summary>
        /// Raised by GetProducts, and also by Initialize once its product fetch has succeeded or
        /// failed.
        /// </summary>
        public event EventHandler<GetProductsEventArgs> OnGetProducts;
        public event EventHandler<GetTransactionHistoryEventArgs> OnGetTransactionHistory;
        /// <summary>
        /// Handlers go onto the purchaser's PurchaseWarningOccurred event rather than a field here.
        /// If the purchaser is null the handler is dropped with an error log. The purchaser is only
        /// set in the constructor, so a handler dropped that way is never attached later.
        /// </summary>
        public event EventHandler<TransactionEventArgs> OnPurchaseWarning
        {
            add
            {
                Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.OnPurchaseWarning.Add");
                if (InAppPurchaser == null)
                {
                    Log.Error("Cannot subscribe to event when InAppPurchaser is null.");
                    return;
                }
                InAppPurchaser.PurchaseWarningOccurred += value;
            }
            remove
            {
                Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.OnPurchaseWarning.Remove");
                if (InAppPurchaser == null)
                {
                    Log.Error("Cannot unsubscribe to event when InAppPurchaser is null.");
                    return;
                }
                InAppPurchaser.PurchaseWarningOccurred -= value;
            }
        }

        /// <summary>
        /// Forwards to the purchaser's PurchaseCompleted, which is how a successful purchase
        /// started by Purchase is reported.
        /// </summary>
        public event EventHandler<TransactionEventArgs> OnPurchaseCompleted
        {
            add
            {
                Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.OnPurchaseCompleted.Add");
                if (InAppPurchaser == null)
                {
                    Log.Error("Cannot subscribe to event when InAppPurchaser is null.");
                    return;
                }
                InAppPurchaser.PurchaseCompleted += value;
            }
            remove
            {
                Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.OnPurchaseCompleted.Remove");
                if (InAppPurchaser == null)
                {
                    Log.Error("Cannot unsubscribe to event when InAppPurchaser is null.");
                    return;
                }
                InAppPurchaser.PurchaseCompleted -= value;
            }
        }

        /// <summary>
        /// Forwards to the purchaser's PurchaseFailed, with the same null handling as the other
        /// forwarded events.
        /// </summary>
        public event EventHandler<TransactionEventArgs> OnPurchaseFailed
        {
            add
            {
                Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.OnPurchaseFailed.Add");
                if (InAppPurchaser == null)
                {
                    Log.Error("Cannot subscribe to event when InAppPurchaser is null.");
                    return;
                }
                InAppPurchaser.PurchaseFailed += value;
            }
            remove
            {
                Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.OnPurchaseFailed.Remove");
                if (InAppPurchaser == null)
                {
                    Log.Error("Cannot unsubscribe to event when InAppPurchaser is null.");
                    return;
                }
                InAppPurchaser.PurchaseFailed -= value;
            }
        }

        /// <summary>
        /// Forwards to the purchaser's PurchaseCancelled.
        /// </summary>
        public event EventHandler<TransactionEventArgs> OnPurchaseCancelled
        {
            add
            {
                Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.OnPurchaseCancelled.Add");
                if (InAppPurchaser == null)
                {
                    Log.Error("Cannot subscribe to event when InAppPurchaser is null.");
                    return;
                }
                InAppPurchaser.PurchaseCancelled += value;
            }
            remove
            {
                Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.OnPurchaseCancelled.Remove");
                if (InAppPurchaser == null)
                {
                    Log.Error("Cannot unsubscribe to event when InAppPurchaser is null.");
                    return;
                }
                InAppPurchaser.PurchaseCancelled -= value;
            }
        }

        /// <summary>
        /// Forwards to the purchaser's PurchaseRestored, through which the results of
        /// RestorePurchases arrive.
        /// </summary>
        public event EventHandler<PurchaseRestoredEventArgs> OnPurchaseRestored
        {
            add
            {
                Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.OnPurchaseRestored.Add");
                if (InAppPurchaser == null)
                {
                    Log.Error("Cannot subscribe to event when InAppPurchaser is null.");
                    return;
                }
                InAppPurchaser.PurchaseRestored += value;
            }
            remove
            {
                Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.OnPurchaseRestored.Remove");
                if (InAppPurchaser == null)
                {
                    Log.Error("Cannot unsubscribe to event when InAppPurchaser is null.");
                    return;
                }
                InAppPurchaser.PurchaseRestored -= value;
            }
        }

        /// <summary>
        /// Forwards to the purchaser's PurchasePendingApprovalOccurred; note that the underlying
        /// event name differs from this one.
        /// </summary>
        public event EventHandler<TransactionEventArgs> OnPurchasePendingApproval
        {
            add
            {
                Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.OnPurchasePendingApproval.Add");
                if (InAppPurchaser == null)
                {
                    Log.Error("Cannot subscribe to event when InAppPurchaser is null.");
                    return;
                }
                InAppPurchaser.PurchasePendingApprovalOccurred += value;
            }
            remove
            {
                Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.OnPurchasePendingApproval.Remove");
                if (InAppPurchaser == null)
                {
                    Log.Error("Cannot unsubscribe to event when InAppPurchaser is null.");
                    return;
                }
                InAppPurchaser.PurchasePendingApprovalOccurred -= value;
            }
        }
        #endregion

        #region Public_Properties
		/// <summary>
		/// Assigned only on the success path of Initialize. It stays null before that, and it is
		/// not refreshed by GetProducts.
		/// </summary>
		public ReadOnlyCollection<string> InvalidProductIds { get; private set; }

	    public ReadOnlyCollection<PurchasableItem> PurchasableItems
	    {
	        // Returns null rather than throwing when there is no purchaser; the dictionaries below
	        // follow the same rule.
	        get { return InAppPurchaser == null ? null : InAppPurchaser.PurchasableItems; }
	    }

	    public Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsById
	    {
	        get { return InAppPurchaser == null ? null : InAppPurchaser.PurchasableItemsById; }
	    }

	    public Wellezo.Core.Util.ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsByProductId
	    {
	        get { return InAppPurchaser == null ? null : InAppPurchaser.PurchasableItemsByProductId; }
	    }

	    public bool IsInitialized
	    {
	        // False when the purchaser is null, so callers can check readiness without a null
	        // check of their own.
	        get { return InAppPurchaser != null && InAppPurchaser.IsInitialized; }
	    }
        #endregion

        #region Private_Properties
        /// <summary>
        /// Set once in the constructor. The public methods dereference it without checking, so they
        /// throw if it was null.
        /// </summary>
        private InAppPurchaserBase InAppPurchaser { get; set; }
        #endregion

        #region Private_Fields
        /// <summary>
        /// Read only by OnReadyEvent, to count initialization outcomes.
        /// </summary>
        private ITrackService trackService;
        /// <summary>
        /// Receives a structured error record whenever an event listener throws.
        /// </summary>
        private readonly ILogService logService;
        #endregion

        #region Constructor

        public InAppPurchase(InAppPurchaserBase inAppPurchaser, ITrackService trackService, ILogService logService)
        {
            Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase()");
            InAppPurchaser = inAppPurchaser;
            this.trackService = trackService;
            this.logService = logService;
        }
        #endregion

        #region Public_Methods
        /// <summary>
        /// Yielding the task lets the caller's coroutine runner wait until initialization finishes
        /// before Result is read below.
        /// </summary>
        public IEnumerator Initialize()
        {
            Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.Initialize");
            var initializationTask = InAppPurchaser.Initialize();
            yield return initializationTask;

            if (!initializationTask.Result.IsSuccessful)
            {
                var errorInfo = initializationTask.Result.ErrorInfo;
                // A failed result with no error info is reported as Unknown. That way OnReady
                // still fires and listeners are not left waiting.
                if (errorInfo == null)
                {
                    OnReadyEvent(OnReadyEventArgs.CreateFailure(InAppPurchaseStatus.Unknown, "An unknown error occurred during initialization", null));
                    yield break;
                }

                switch (errorInfo.Error)
                {
                    // No event is raised at all here, so OnReady and OnGetProducts listeners hear
                    // nothing for this outcome.
                    case InitializationError.NullSession:
                        yield break;
                    case InitializationError.StoreInitializationFailed:
                        OnReadyEvent(OnReadyEventArgs.CreateFailure(InAppPurchaseStatus.InitializationError, "Native initialization Error", null));
                        yield break;
                    // This case raises two events: OnReady with a status chosen by the fetch
                    // error, then OnGetProducts with Failed. A fetch error of
                    // FetchStoreProductsFailed gives GetStoreProductFailure. A null fetch result
                    // or any other fetch error gives ProductsNotFound.
                    case InitializationError.FetchProductsFailed:
                        FetchProductsResult fetchProductsResult = initializationTask.Result.FetchProductsResult;
                        if (fetchProductsResult != null && fetchProductsResult.ErrorInfo.Error == FetchProductsError.FetchStoreProductsFailed)
                        {
                            OnReadyEvent(OnReadyEventArgs.CreateFailure(InAppPurchaseStatus.GetStoreProductFailure, "Check Catalog and Store to make sure products are setup properly.", null));
                        }
                        else
                        {
                            OnReadyEvent(OnReadyEventArgs.CreateFailure(InAppPurchaseStatus.ProductsNotFound, "Check Catalog and Store to make sure products are setup properly.", null));
                        }
                        OnGetProductsEvent(GetProductsEventArgs.CreateFailure(InAppPurchaseStatus.Failed, "Fetching products failed"));
                        yield break;
                }
            }

            // Reached on success and also for any InitializationError value not listed in the
            // switch above. Those cases fall through to here as well.
            var fetchResult = initializationTask.Result.FetchProductsResult;
            InvalidProductIds = fetchResult.InvalidProductIds;
            // OnGetProducts is raised before OnReady, so product listeners already have the items
            // when readiness is announced.
            OnGetProductsEvent(GetProductsEventArgs.CreateSuccess(fetchResult.PurchasableItems));
            OnReadyEvent(OnReadyEventArgs.CreateSuccess());
        }

        /// <summary>
        /// Disposes the purchaser this object wraps; the forwarded events and methods all keep
        /// using that same instance afterwards.
        /// </summary>
        public void Destroy()
        {
            Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.Destroy");
            InAppPurchaser.Dispose();
        }

        /// <summary>
        /// Forwards the resume synchronously and then ends without yielding any value.
        /// </summary>
        public IEnumerator OnResume()
        {
            Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.OnResume");
            InAppPurchaser.OnResume();
            yield break;
        }

        /// <summary>
        /// Only writes the deprecation warning; nothing is forwarded to the purchaser.
        /// </summary>
        public IEnumerator OnPause()
        {
            Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.OnPause");
            yield break;
        }

        /// <summary>
        /// Same yield-then-map pattern as Initialize, but only OnGetProducts is raised, and
        /// InvalidProductIds is not updated.
        /// </summary>
        public IEnumerator GetProducts()
        {
            Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.GetProducts");
            var fetchProductsTask = InAppPurchaser.FetchProducts();
            yield return fetchProductsTask;
            if (!fetchProductsTask.Result.IsSuccessful)
            {

                var errorInfo = fetchProductsTask.Result.ErrorInfo;
                if (errorInfo == null)
                {
                    OnGetProductsEvent(GetProductsEventArgs.CreateFailure(InAppPurchaseStatus.Unknown, "An unknown error occurred while fetching products"));
                    yield break;
                }

                switch (errorInfo.Error)
                {
                    case FetchProductsError.FetchStoreProductsFailed:
                        OnGetProductsEvent(GetProductsEventArgs.CreateFailure(InAppPurchaseStatus.GetStoreProductFailure, "Could not get the store products"));
                        yield break;
                    case FetchProductsError.FetchCatalogFailed:
                        OnGetProductsEvent(GetProductsEventArgs.CreateFailure(InAppPurchaseStatus.ProductsNotFound, "Catalog Product is empty"));
                        yield break;
                    // A second call while a fetch is running gets a Failed status instead of
                    // waiting for the first fetch.
                    case FetchProductsError.FetchingProductsAlreadyInProgress:
                        OnGetProductsEvent(GetProductsEventArgs.CreateFailure(InAppPurchaseStatus.Failed, "Can only service a single GetProducts request at a time"));
                        yield break;
                    case FetchProductsError.NotInitialized:
                        OnGetProductsEvent(GetProductsEventArgs.CreateFailure(InAppPurchaseStatus.Failed, "InAppPurchase is not initialized"));
                        yield break;
                }
            }
            // Also reached for any FetchProductsError value not listed above, in which case the
            // failed result's PurchasableItems are passed on as a success.
            OnGetProductsEvent(GetProductsEventArgs.CreateSuccess(fetchProductsTask.Result.PurchasableItems));
        }

        /// <summary>
        /// Waits only for the purchase to be started. The outcome arrives later through the
        /// forwarded purchase events, not through this coroutine.
        /// </summary>
        public IEnumerator Purchase(PurchasableItem purchasableItem)
        {
            Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.Purchase(PurchasableItem)");
            var purchaseInitiationTask = InAppPurchaser.Purchase(purchasableItem);
            yield return purchaseInitiationTask;
        }

        public IEnumerator Purchase(PurchaseRequest purchaseRequest)
        {
            Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.Purchase(PurchaseRequest)");
            var purchaseInitiationTask = InAppPurchaser.Purchase(purchaseRequest);
            yield return purchaseInitiationTask;
        }

        /// <summary>
        /// Unlike GetProducts, every non-null error maps to the same Failed status and message,
        /// whatever its code.
        /// </summary>
        public IEnumerator GetTransactionHistory(TransactionHistoryRequest transactionHistoryRequest)
        {
            Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.GetTransactionHistory");
            var fetchTransactionHistoryTask = InAppPurchaser.FetchTransactionHistory(transactionHistoryRequest);
            yield return fetchTransactionHistoryTask;
            if (!fetchTransactionHistoryTask.Result.IsSuccessful)
            {
                var errorInfo = fetchTransactionHistoryTask.Result.ErrorInfo;
                if (errorInfo == null)
                {
                    OnTransactionHistoryEvent(GetTransactionHistoryEventArgs.CreateFailure(
                        InAppPurchaseStatus.Unknown, "An unknown error occurred while fetching transaction history"));
                    yield break;
                }
                OnTransactionHistoryEvent(GetTransactionHistoryEventArgs.CreateFailure(
                    InAppPurchaseStatus.Failed, "Failed to retrieve transaction history"));
                yield break;
            }
            OnTransactionHistoryEvent(GetTransactionHistoryEventArgs.CreateSuccess(fetchTransactionHistoryTask.Result.TransactionsHistory));
        }

        /// <summary>
        /// Returns immediately. Restored items are reported through OnPurchaseRestored.
        /// </summary>
        public void RestorePurchases()
        {
            Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.RestorePurchases");
            InAppPurchaser.RestorePurchases();
        }

        /// <summary>
        /// Passed through unchanged to the purchaser, with no event raised here.
        /// </summary>
        public void FinishTransaction(Transaction transaction)
        {
            Log.LogOnce(LogLevel.Warn, "DEPRECATED: InAppPurchase.FinishTransaction");
            InAppPurchaser.FinishTransaction(transaction);
        }
        #endregion

        #region Private_Methods
        /// <summary>
        /// Invokes the OnReady listeners inside a try block so that a throwing listener does not
        /// end the calling coroutine. As with any multicast delegate, the first exception stops the
        /// remaining listeners from running. The tracking step below runs whether or not there were
        /// listeners and whether or not one threw.
        /// </summary>
        private void OnReadyEvent(OnReadyEventArgs onReadyEventArgs)
        {
            if (OnReady != null)
            {
                try
                {
                    OnReady(this, onReadyEventArgs);
                }
                catch (Exception ex)
                {
                    // The code "ready_event_exception" separates these records from the plain
                    // "exception" code used by the other two raisers.
                    logService.Log("error", new Dictionary<string, string> { 
                        {"code", "ready_event_exception"},
                        {"message", ex.Message},
                        {"exception_type", ex.GetType().FullName},
                        {"stacktrace", ex.StackTrace}
                    }).IgnoreErrors();
                    Log.ErrorParams(ex, "Error occurred at onReady callback. ErrorMessage={0}", ex.Message);
                }
            }

            if (onReadyEventArgs != null)
            {
                // The status name fills two taxonomy slots, and the error message fills a third.
                // For example, a StoreInitializationFailed outcome is logged as ("initialize",
                // "event", "InitializationError", "InitializationError", "Native initialization
                // Error").
                trackService.LogCount("inAppPurchase", 1,
                    new Taxonomy("initialize", "event",
                        onReadyEventArgs.Status.ToString(), onReadyEventArgs.Status.ToString(), onReadyEventArgs.ErrorMessage));
            }
        }

        /// <summary>
        /// Same catch-and-report pattern as OnReadyEvent, but it sends nothing to the track
        /// service.
        /// </summary>
        private void OnGetProductsEvent(GetProductsEventArgs args)
        {
            if (OnGetProducts != null)
            {
                try
                {
                    OnGetProducts(this, args);
                }
                catch (Exception ex)
                {
                    logService.Log("error", new Dictionary<string, string> { 
                        {"code", "exception"},
                        {"exception_type", ex.GetType().FullName},
                        {"message", ex.Message},
                        {"stacktrace", ex.StackTrace}
                    }).IgnoreErrors();
                    Log.ErrorParams(ex, "Error occurred at OnGetProducts callback. ErrorMessage={0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Protected, unlike the other raisers, so a derived class can raise the history event.
        /// Here the local error log is written before the log service record, the reverse of the
        /// other two raisers.
        /// </summary>
        protected void OnTransactionHistoryEvent(GetTransactionHistoryEventArgs eventArgs)
        {
            if (OnGetTransactionHistory != null)
            {
                try
                {
                    OnGetTransactionHistory(this, eventArgs);
                }
                catch(Exception ex)
                {
                    Log.ErrorParams(ex, "Error occurred at OnTransactionHistory callback. ErrorMessage={0}", ex.Message);
                     logService.Log("error", new Dictionary<string, string> { 
                        {"code", "exception"},
                        {"exception_type", ex.GetType().FullName},
                        {"message", ex.Message},
                        {"stacktrace", ex.StackTrace}
                    }).IgnoreErrors();
                }
            }
        }
        #endregion
    }
}
