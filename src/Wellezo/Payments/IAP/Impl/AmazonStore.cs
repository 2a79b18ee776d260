/*
 * Connects the shared store logic to a native Android billing object for the Amazon store. Each
 * request goes out as a JSON string through billingService, and its answer comes back later
 * through one of the On...Callback methods. A request that awaits an answer parks a
 * TaskCompletionSource, either in a field or, for purchases, under its product ID, and the
 * matching callback completes it. Initialize has to finish first: it binds the native service and
 * records sandboxMode, which later successful purchases stamp onto their transactions. Product
 * fetches split the IDs into batches of up to 100 and collect every reply before parsing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Platform;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.ZLogger;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Log;
using Wellezo.Dravalin.Services.Track;
using UnityEngine;

namespace Wellezo.Payments.IAP.Impl
{
    public class AmazonStore : StoreCommon
    {
        public const int UnexpectedException = 10000;
        public const int RemoteException = 10001;
        public const int JsonException = 10002;

        /// <summary>
        /// Supplies PurchasableItemsByProductId, which OnPurchaseCallback uses to attach the
        /// catalog item to a transaction when the purchase request did not.
        /// </summary>
        private InAppPurchaser inAppPurchaser;

        private ITrackService trackService;

        /// <summary>
        /// Recreated by each NativeFetchProducts call and completed by OnGetProductsCallback once
        /// as many replies as batches have arrived.
        /// </summary>
        private TaskCompletionSource<Result> nativeFetchProductsCompletionSource;

        /// <summary>
        /// Holds one raw JSON reply per batch. OnGetProductsCallback fills it in arrival order and
        /// FetchProducts parses it.
        /// </summary>
        private string[] productsResponse;
        private TransactionFactory transactionFactory;

        private PurchaseRequests purchaseRequests;

        private InAppPurchaseSettings settings;

        private readonly ILogService logService;

        private AndroidJavaObject billingService;

        /// <summary>
        /// Together these decide when a batched fetch is complete. NativeFetchProducts resets both
        /// at the start of each fetch.
        /// </summary>
        private int totalBatches;
        private int batchesProcessed;
        /// <summary>
        /// Batch size for getItemSkus requests. NativeFetchProducts also divides and counts down by
        /// the literal 100, so that value has to stay equal to this one for the batch count and
        /// slice lengths to agree.
        /// </summary>
        private readonly int maxSkuRequest = 100;

        // Sandbox status only updated after Initialize completes successfully.
        private bool sandboxMode = false;

        /// <summary>
        /// FetchProducts runs the native fetch and its parsing through this lock. The batch fields
        /// above are overwritten by every fetch.
        /// </summary>
        private TaskLock fetchProductsLock = new TaskLock();
        /// <summary>
        /// Set by Initialize and completed by whichever comes first: OnInitializationCallback or
        /// the init timeout.
        /// </summary>
        private TaskCompletionSource<Result> initializationCompletionSource;

        public AmazonStore(InAppPurchaser inAppPurchaser, InAppPurchaseSettings settings, TransactionFactory transactionFactory, PurchaseRequests purchaseRequests,
                ILogService logService, ITrackService trackService)
        {
            this.inAppPurchaser = inAppPurchaser;
            this.trackService = trackService;
            this.settings = settings;
            // The native object is built with a bridge name and then given the callback names from
            // GetCallbacksInString, before any request is sent.
            billingService = new AndroidJavaObject("com.wellezo.payments.AmazonBillingService", "PluginCallbackBridge");
            billingService.Call("setCallbacks", GetCallbacksInString());
            this.transactionFactory = transactionFactory;
            this.purchaseRequests = purchaseRequests;
            this.logService = logService;
        }

        public override string StorePrefix
        {
            get
            {
                return "amazon_";
            }
        }

        /// <summary>
        /// This method must be called before the AmazonStore is used for any tasks. It triggers update of inventory/sku items from
        /// server if there are any new items available.
        /// </summary>
        public override Task<Result> Initialize()
        {
            try
            {
                // Replaced on every call, so OnInitializationCallback always completes the most
                // recent Initialize task.
                initializationCompletionSource = new TaskCompletionSource<Result>();
                // When the timeout fires first, the timed task is canceled and this callback
                // completes the source with an error. The native reply that arrives later is then
                // skipped by the IsCompleted check in OnInitializationCallback.
                initializationCompletionSource.Task.Timeout(settings.StoreInitTimeout, settings.ThreadDispatcher).Callback(task =>
                {
                    if (task.IsCanceled)
                    {
                        initializationCompletionSource.SetResult(Result.Error("Amazon Initialize timeout occurred."));
                        logService.Log("warn", new Dictionary<string, string>() { { "code", "amazon_initialize_timeout" } }).IgnoreErrors();

                    }
                });
                // Attaches the calling thread to the JVM before the JNI call below; Dispose
                // detaches it again.
                AndroidJNI.AttachCurrentThread();

                // The returned bool is not inspected. Success or failure reaches the caller only
                // through OnInitializationCallback or the timeout.
                billingService.Call<bool>("bindService");
            }
            catch (Exception e)
            {
                FinalizeTaskWithException(initializationCompletionSource, e, "Exception in AmazonStore.Initialize: " + e.Message);
            }

            return initializationCompletionSource.Task;
        }

        public override void OnInitializationCallback(PluginCallbackData callbackData)
        {
            try
            {
                // The callback's data and error parts are merged into one dictionary. If that
                // yields null, result stays null.
                Dictionary<string, object> response = GetMergedDataErrorDictionary(callbackData);
                Result result = null;

                if (response != null)
                {
                    bool status = response.GetBool("status", false);

                    if (status)
                    {
                        // Only a successful reply updates sandboxMode; on failure it keeps its
                        // earlier value.
                        sandboxMode = response.GetBool("sandbox_mode", false);

                        result = Result.Success();
                    }
                    else
                    {
                        string returnedErrorCode = response.GetString("errorCode", string.Empty);
                        string returnedErrorMessage = response.GetString("errorMessage", string.Empty);
                        result = Result.Error(null, string.Format("ErrorCode = {0}, ErrorMessage = {1}", returnedErrorCode, returnedErrorMessage));
                    }
                }

                // Prevents a second completion when the timeout has already set its error result.
                if (!initializationCompletionSource.Task.IsCompleted)
                {
                    initializationCompletionSource.SetResult(result);
                }
            }
            catch (Exception e)
            {
                FinalizeTaskWithException(initializationCompletionSource, e, "Exception in AmazonStore.OnInitializeCallback: " + e.Message);
            }
        }

        /// <summary>
        /// Sends the same getPurchases request as OnResume; RestorePurchases differs only by
        /// sending reset true.
        /// </summary>
        public override bool PostInitialize()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("reset", false);
            billingService.Call("getPurchases", Json.Serialize(parameters));

            return true;
        }

        public override void Dispose()
        {
            // Pairs with the AttachCurrentThread call in Initialize.
            AndroidJNI.DetachCurrentThread();
        }

        public override void OnResume()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("reset", false);
            billingService.Call("getPurchases", Json.Serialize(parameters));
        }

        #region Fetch Products Methods

        /// <summary>
        /// Returns the parsed products of all batches, or an error result when the reply array is
        /// missing, or when any batch fails to parse, reports status false or lists no products.
        /// The whole operation is bounded by StoreFetchProductsTimeout.
        /// </summary>
        public override Task<FetchStoreProductsResult> FetchProducts(IEnumerable<string> productIds)
        {
            var firstFetchTask = fetchProductsLock.Lock<FetchStoreProductsResult>(() =>
            {
                return NativeFetchProducts(productIds).CallbackOrLogErrors(Wellezo.Core.ZLogger.Log<AmazonStore>.Instance, "FetchProducts", nativeFetchTask =>
                {
                    if (productsResponse == null)
                    {
                        return new FetchStoreProductsResult(FetchStoreProductsError.EmptyResponse);
                    }

                    List<object> productResponseList = new List<object>();

                    // Walks all totalBatches slots, so one bad batch fails the entire fetch
                    // instead of just dropping that batch's products.
                    for (int i = 0; i < totalBatches; i++)
                    {
                        var response = productsResponse[i].Deserialize() as Dictionary<string, object>;
                        if (response == null || !response.GetBool("status", false))
                        {
                            return new FetchStoreProductsResult(FetchStoreProductsError.InvalidResponse, "product response: " + productsResponse[i]);
                        }

                        List<object> productsListResponse = response.GetListOrDefault<object>("products");
                        if (productsListResponse == null || productsListResponse.Count == 0)
                        {
                            return new FetchStoreProductsResult(FetchStoreProductsError.InvalidResponse, "products was missing from: " + productsResponse[i]);
                        }
                        productResponseList.AddRange(response.GetListOrDefault<object>("products"));
                    }

                    List<StoreProduct> fetchedProducts = new List<StoreProduct>();
                    List<StoreProduct> failedProducts = new List<StoreProduct>();
                    foreach (object product in productResponseList)
                    {
                        var item = product as Dictionary<string, object>;
                        if (item == null)
                        {
                            Wellezo.Core.ZLogger.Log<AmazonStore>.Error("Product could not cast to Dictionary<string, object>. {0}", product);
                            logService.Log("error", new Dictionary<string, string>() { { "code", GetProductsFailureString() }, { "message", "product_not_dictionary" }, { "product", product != null ? product.ToString() : "null" } }).IgnoreErrors();
                            continue;
                        }
                        // Only these four fields are read from the reply, so currency and
                        // priceAmount keep their constructor defaults.
                        var storeProduct = new AmazonStoreProduct(item.GetString("product_id", null), item.GetString("title", null), item.GetString("description", null), item.GetString("price", null));

                        if (storeProduct.IsValid())
                        {
                            // Contains relies on StoreProduct equality. A repeat of an already
                            // accepted product goes to failedProducts, so the first occurrence
                            // wins.
                            if (!fetchedProducts.Contains(storeProduct))
                            {
                                fetchedProducts.Add(storeProduct);
                            }
                            else
                            {
                                failedProducts.Add(storeProduct);
                            }
                        }
                        else
                        {
                            logService.Log("warn", new Dictionary<string, string>() { { "code", GetProductsFailureString() }, { "message", "store_product_not_valid" }, { "product_id", storeProduct.ProductId } }).IgnoreErrors();
                            failedProducts.Add(storeProduct);
                        }
                    }
                    return new FetchStoreProductsResult(fetchedProducts.AsReadOnly(), failedProducts.AsReadOnly());
                });
            });

            // The timeout wraps the locked task. On cancellation only a warning is logged here.
            var fetchTimeoutTask = firstFetchTask.Timeout(settings.StoreFetchProductsTimeout, settings.ThreadDispatcher);
            fetchTimeoutTask.Callback(task =>
            {
                if (task.IsCanceled)
                {
                    logService.Log("warn", new Dictionary<string, string>() { { "code", "amazon_fetch_products_timeout" } }).IgnoreErrors();

                }
            });

            return fetchTimeoutTask.Unwrap();
        }

        private Task NativeFetchProducts(IEnumerable<string> productIds)
        {
            // One batch per 100 IDs, rounded up: 250 IDs give ceil(2.5) = 3 batches, 100 IDs give
            // 1, and 0 IDs give 0.
            totalBatches = (int)Math.Ceiling(productIds.CountElements() / 100.0);
            productsResponse = new string[totalBatches];

            batchesProcessed = 0;

            nativeFetchProductsCompletionSource = new TaskCompletionSource<Result>();

            // Counting down by 100 per batch shortens the last slice. For 250 IDs the slices start
            // at 0, 100 and 200, with lengths min(250,100) = 100, min(150,100) = 100 and
            // min(50,100) = 50.
            int totalProductQueued = productIds.CountElements();
            // With zero IDs no request is sent here, so the returned task is left to the timeout
            // in FetchProducts.
            for (int i = 0; i < totalBatches; i++)
            {
                billingService.Call("getItemSkus", productIds.GetRange(i * maxSkuRequest, Math.Min(totalProductQueued, maxSkuRequest)).Serialize());
                totalProductQueued -= 100;
            }

            return nativeFetchProductsCompletionSource.Task;
        }

        public override void OnGetProductsCallback(PluginCallbackData callbackData)
        {
            // Replies that arrive after the source has completed are dropped.
            if (nativeFetchProductsCompletionSource.Task.IsCompleted)
            {
                return;
            }
            // Replies are stored in arrival order, not request order.
            productsResponse[batchesProcessed] = callbackData.Data;
            batchesProcessed++;

            // Completes once the number of replies reaches the number of batches. Their content is
            // judged later, in FetchProducts.
            if (batchesProcessed >= totalBatches)
            {
                nativeFetchProductsCompletionSource.SetResult(Result.Success());
            }
        }
        #endregion

        #region Purchase and Pending Transaction Methods

        /// <summary>
        /// Registers a pending task under the product ID and then sends the purchase request.
        /// OnPurchaseCallback later resolves that task through CheckAndCompletePurchaseTask.
        /// </summary>
        public override Task<Result> Purchase(PurchaseRequest request)
        {
            TaskCompletionSource<Result> purchaseTaskCompletionSource = null;
            try
            {
                CreateOrGetTaskForProductId(request.ProductId, out purchaseTaskCompletionSource);

                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("product_id", request.ProductId);
                billingService.Call("purchase", parameters.Serialize());
            }
            catch (Exception e)
            {
                FinalizeTaskWithException(purchaseTaskCompletionSource, e, "Exception in AmazonStore.Purchase: " + e.Message);
            }

            return purchaseTaskCompletionSource.Task;
        }

        /// <summary>
        /// Consumes the receipt as FULFILLED. TransactionId holds the receipt_id that
        /// OnPurchaseCallback recorded on success.
        /// </summary>
        public override void FinishPurchase(Transaction transaction)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("receipt_id", transaction.TransactionId);
            parameters.Add("fulfillment_result", "FULFILLED");
            billingService.Call("consume", parameters.Serialize());
        }

        /// <summary>
        /// Sends the same getPurchases request as PostInitialize and OnResume, but with reset set
        /// to true.
        /// </summary>
        public override void RestorePurchases()
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("reset", true);
            billingService.Call("getPurchases", parameters.Serialize());
        }

        /// <summary>
        /// Turns a native purchase reply into a saved Transaction, resolves the pending purchase
        /// task for its product, and sends one tracking event on every path.
        /// </summary>
        public override void OnPurchaseCallback(PluginCallbackData callbackData)
        {
            string jsonString = GetJSONFromPluginCallbackData(callbackData);

            // Created before the try block so both the null-response branch and the catch can
            // still mark it.
            Transaction transaction = this.transactionFactory.CreateTransaction();
            PurchaseRequest purchaseRequest = null;
            bool purchaseResult = false;
            string productId = null;
            string userId = null;

            try
            {
                Dictionary<string, object> response = GetMergedDataErrorDictionary(callbackData);

                if (response != null)
                {
                    purchaseResult = response.GetBool("status", false);
                    productId = response.GetString("product_id", null);
                    userId = response.GetString("user_id", null);

                    // A reply without product_id is matched to the most recent purchase request,
                    // and that request's ProductId then fills productId.
                    purchaseRequest = (productId != null) ? this.purchaseRequests.FindByProductId(productId)
                                               : this.purchaseRequests.GetLastPurchaseRequest();

                    if (productId == null && purchaseRequest != null)
                    {
                        productId = purchaseRequest.ProductId;
                    }

                    transaction.SetPurchaseRequest(purchaseRequest);

                    PurchasableItem purchasableItem;
                    // Sets PurchasableItem only if SetPurchaseRequest left it empty and the
                    // product ID is found in the purchaser's catalog.
                    if (transaction.PurchasableItem == null && (productId != null
                        && this.inAppPurchaser.PurchasableItemsByProductId.TryGetValue(productId, out purchasableItem)))
                    {
                        transaction.PurchasableItem = purchasableItem;
                    }

                    transaction.ProductId = productId;
                    if (purchaseResult)
                    {
                        transaction.TransactionId = response.GetString("receipt_id", null);
                        transaction.Date = response.GetString("purchase_date", null);
                        transaction.State = Transaction.TransactionState.Completed;

                        // The cast requires transactionFactory to produce an AmazonTransaction.
                        // Any other type throws here and is handled by the catch below.
                        var amazonTransaction = (AmazonTransaction)transaction;
                        amazonTransaction.UserId = userId;
                        amazonTransaction.Sandbox = sandboxMode;
                    }
                    else
                    {
                        string returnedErrorCode = response.GetString("errorCode", string.Empty);
                        if (!string.IsNullOrEmpty(returnedErrorCode))
                        {
                            string returnedErrorMessage = response.GetString("errorMessage", string.Empty);
                            Wellezo.Core.ZLogger.Log<AmazonStore>.Error("OnPurchaseCallback exception occurred: {0}. code: {1}", returnedErrorMessage, returnedErrorCode);
                            logService.Log("error", new Dictionary<string, string>() { { "code", PurchaseFailureString() }, { "message", "purchase_exception" }, { "errorCode", returnedErrorCode } }).IgnoreErrors();
                        }
                        else
                        {
                            //Zygote purchase cancel is not sending any error code
                            //Getting error circuit breaker rate higher because of this
                            //Setting it as debug so it won't trigger error cb
                            Wellezo.Core.ZLogger.Log<StoreCommon>.Debug("OnPurchaseCallback exception occurred due to user cancellation of purchase: {0}", response);
                        }
                        // A reply with an error code and a silent cancellation both end up as
                        // Cancelled.
                        transaction.State = Transaction.TransactionState.Cancelled;
                    }

                    transaction.Save();

                    // Called after Save, so the transaction is stored before the pending task for
                    // productId is checked.
                    CheckAndCompletePurchaseTask(productId);
                }
                else
                {
                    logService.Log("warn", new Dictionary<string, string>() { { "code", PurchaseFailureString() }, { "message", "invalid_payload" }, { "response", jsonString } }).IgnoreErrors();

                    if (transaction != null)
                    {
                        transaction.State = Transaction.TransactionState.Failed;
                        transaction.Error = Transaction.TransactionError.PurchaseError;
                        transaction.ErrorMessage = "Invalid response payload";
                        transaction.Status = InAppPurchaseStatus.PurchaseError;

                        transaction.Save();
                    }
                }
            }
            catch (Exception e)
            {

                if (transaction != null)
                {
                    transaction.Status = InAppPurchaseStatus.PurchaseError;
                }
                // Uses productId as far as it had been resolved. It is still null if the exception
                // came before the response was read.
                FinalizeTaskWithException(GetCompletionSourceForProductId(productId), e, "Exception in AmazonStore.OnPurchaseCallback: " + e.Message);

            }
            finally
            {

                // Runs in finally, so exactly one count event is sent whether the callback
                // succeeds, fails or throws. productId and the request ID may be null.
                trackService.LogCount(
                    "inAppPurchase",
                    1, // Count = 1 for log count events.
                    new Taxonomy("purchase", "purchase_callback", productId, "amazon_store", null),
                    purchaseRequest != null ? purchaseRequest.RequestId : null
                    );
            }
        }

        public override void OnRestorePurchaseCallback(PluginCallbackData callbackData)
        {
        }

        public override void OnFinishPurchaseCallback(PluginCallbackData callbackData)
        {
        }
        #endregion
    }
}
