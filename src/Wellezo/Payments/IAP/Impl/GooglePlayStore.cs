/*
 * Connects the app's in-app purchase flow to a native Android billing object through JNI. Outgoing
 * requests go through billingService.Call, and results come back through the On*Callback methods,
 * which complete TaskCompletionSource objects held in fields. Initialize and FetchProducts each
 * race their pending task against a timeout from settings. A purchase callback is parsed by
 * PurchaseCallbackResponse, matched to a pending PurchaseRequest, and turned into a
 * GooglePlayTransaction that is classified and saved. FinishPurchase later consumes that
 * transaction through its purchase token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Tasks;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Log;
using Wellezo.Dravalin.Services.Track;

namespace Wellezo.Payments.IAP.Impl
{
	public class GooglePlayStore : StoreCommon
	{
		#region Constants
		/// <summary>
		/// These are compared with RESULT_CODE from the callback, and their values match Android's
		/// Activity result values. ResultOk is -1 while BillingResponseResultOk is 0, so the two
		/// kinds of code must not be mixed.
		/// </summary>
		private const int ResultOk = -1;
		private const int ResultCancelled = 0;
		/*
	     * Billing response codes
	     */
		private const int BillingResponseResultUnknown = -1;
		/// <summary>
		/// These are compared with RESPONSE_CODE. The Is* classifiers of PurchaseCallbackResponse
		/// use 0, 1, 6 and 7, and GetErrorCodeMessage has its own text only for 3 and 7.
		/// </summary>
		private const int BillingResponseResultOk = 0;
		private const int BillingResponseResultUserCanceled = 1;
		private const int BillingResponseResultServiceUnavailable = 2;
		private const int BillingResponseResultBillingUnavailable = 3;
		private const int BillingResponseResultItemUnavailable = 4;
		private const int BillingResponseResultDeveloperError = 5;
		private const int BillingResponseResultError = 6;
		private const int BillingResponseResultItemAlreadyOwned = 7;
		private const int BillingResponseResultItemNotOwned = 8;
		/**
	     * Possible values for the PurchaseState property the App Store returns
	     */
		private const int PurchaseStatePurchased = 0;
		/// <summary>
		/// Parse uses this as the default when purchaseState is missing, so a missing state never
		/// counts as purchased.
		/// </summary>
		private const int PurchaseStateCanceled = 1;
		private const int PurchaseStateRefunded = 2;
		/// <summary>
		/// Divisor for price_amount_micros: for example "990000" / 1000000 gives a price of 0.99.
		/// </summary>
		private const decimal MicroUnits = 1000000;
		#endregion

		#region ErrorCodes
		/// <summary>
		/// Error codes from the native plugin. They start at 10000, so they never overlap the
		/// billing response codes that share the GetErrorCodeMessage switch.
		/// </summary>
		public const int UnexpectedException = 10000;
		public const int RemoteException = 10001;
		public const int JsonException = 10002;
		public const int BillingNotSupported = 10003;
		public const int InvalidSignature = 10004;
		public const int BindServiceFailed = 10005;
		public const int QueryServiceFailed = 10006;
		#endregion

		private InAppPurchaser inAppPurchaser;
		/// <summary>
		/// Pending initialization. Initialize, its timeout callback and OnInitializationCallback
		/// all share it, and it is set back to null once a callback has been handled.
		/// </summary>
		private TaskCompletionSource<Result> initializationCompletionSource;
		/// <summary>
		/// A new source replaces this on every NativeFetchProducts call, so only the latest fetch
		/// can receive OnGetProductsCallback data.
		/// </summary>
		private TaskCompletionSource<string> nativeFetchProductsCompletionSource;
		private readonly TransactionFactory transactionFactory;
		private readonly PurchaseRequests purchaseRequests;
		private readonly ILogService logService;
		private readonly ITrackService trackService;
		private readonly InAppPurchaseSettings settings;
		private UnityEngine.AndroidJavaObject billingService;
		/// <summary>
		/// Holds the status flag from the last initialization callback that was handled.
		/// </summary>
		private bool isInitSuccess = false;

		public GooglePlayStore(
			InAppPurchaser inAppPurchaser,
			InAppPurchaseSettings settings,
			TransactionFactory transactionFactory,
			PurchaseRequests purchaseRequests,
			ILogService logService,
			ITrackService trackService)
		{
			this.inAppPurchaser = inAppPurchaser;
			this.transactionFactory = transactionFactory;
			this.purchaseRequests = purchaseRequests;
			this.logService = logService;
			this.trackService = trackService;
			this.settings = settings;
			// The native object is given the callback bridge name and the public key from
			// settings. setCallbacks must run before any other native call is made.
			billingService = new UnityEngine.AndroidJavaObject("com.wellezo.payments.GooglePlayBillingService", "PluginCallbackBridge", this.settings.GooglePublicKey);
			billingService.Call("setCallbacks", this.GetCallbacksInString());
		}

		public override string StorePrefix
		{
			get { return "google_play_"; }
		}

		public override Task<Result> Initialize()
		{
			try
			{
				// A repeated call while initialization is still pending returns the same task and
				// does not bind again.
				if (initializationCompletionSource != null && !initializationCompletionSource.Task.IsCompleted)
				{
					return initializationCompletionSource.Task;
				}

				initializationCompletionSource = new TaskCompletionSource<Result>();
				// If the timeout cancels first, the source is completed with an error. Any later
				// OnInitializationCallback then finds it completed and returns early.
				initializationCompletionSource.Task.Timeout(settings.StoreInitTimeout, settings.ThreadDispatcher).Callback(
					task =>
					{
						if (task.IsCanceled)
						{
							initializationCompletionSource.SetResult(Result.Error("GooglePlay Initialize timeout occurred."));
							logService.Log("warn", new Dictionary<string, string>() { { "code", "google_play_initialize_timeout" } })
							          .IgnoreErrors();
						}
					});

				// The thread is attached to the JVM before the JNI call. Dispose detaches it.
				UnityEngine.AndroidJNI.AttachCurrentThread();
				// The outcome of the bind arrives later through OnInitializationCallback, not
				// through this return value.
				if (!billingService.Call<bool>("bindService"))
				{
				}
			}
			catch (Exception ex)
			{
				// Any exception goes to FinalizeTaskWithException together with the pending
				// source, and the task is returned instead of the exception propagating.
				FinalizeTaskWithException((initializationCompletionSource), ex, "Exception in GooglePlayStore.Initialize: " + ex.Message);
			}

			return initializationCompletionSource.Task;
		}

		public override void OnInitializationCallback(PluginCallbackData callbackData)
		{
			try
			{
				// Only process the callback if the initializationCompletionSource has been set
				if (initializationCompletionSource == null || initializationCompletionSource.Task.IsCompleted)
				{
					return;
				}

				// A null dictionary leaves the source pending, so only the timeout can complete
				// it.
				var callbackDict = GetMergedDataErrorDictionary(callbackData);
				if (callbackDict != null)
				{
					this.isInitSuccess = callbackDict.GetBool("status", false);
					if (this.isInitSuccess)
					{
						if (!initializationCompletionSource.Task.IsCompleted)
						{
							initializationCompletionSource.SetResult(Result.Success());
						}
					}
					else
					{
						int nativeErrorCode = callbackDict.GetInt("errorCode", 0);
						string nativeErrorMessage = callbackDict.GetString("errorMessage", string.Empty);
						// An empty message is passed, so GetErrorCodeMessage returns its fixed
						// text, and the native text is added after it. For example, native text
						// "x" gives "Billing is not supported for this device ResponseCode=10003,
						// SubMessage : x".
						if (nativeErrorCode == BillingNotSupported)
						{
							initializationCompletionSource.SetResult(Result.Error(
								null,
								string.Format("{0}, SubMessage : {1}", GetErrorCodeMessage(nativeErrorCode, string.Empty), nativeErrorMessage)));
						}
						else
						{
							// For known codes the fixed text replaces the native message, and for
							// unknown codes the native message is kept. For example, code 42 with
							// "boom" gives "boom ResponseCode=42".
							initializationCompletionSource.SetResult(Result.Error(null, GetErrorCodeMessage(nativeErrorCode, nativeErrorMessage)));
						}
					}
					// Clearing the field lets a later Initialize create a fresh source, and any
					// duplicate callback hits the null check above.
					initializationCompletionSource = null;
				}
			}
			catch (Exception ex)
			{
				FinalizeTaskWithException(initializationCompletionSource, ex, "Exception in GooglePlayStore.OnInitializeCallback: " + ex.Message);
			}
		}

		public override bool PostInitialize()
		{
			// Requests the owned purchases right after initialization, using the same call as
			// RestorePurchases.
			billingService.Call("getPurchases", null);
			return true;
		}

		public override void Dispose()
		{
			billingService.Call("unbindService");
			// Detaches the thread that Initialize attached.
			UnityEngine.AndroidJNI.DetachCurrentThread();
		}

		public override Task<FetchStoreProductsResult> FetchProducts(IEnumerable<string> productIds)
		{
			// The continuation turns the raw JSON string from the native fetch into a
			// FetchStoreProductsResult. Each failure case returns an error result and does not
			// throw.
			Task<FetchStoreProductsResult> fetchTask = NativeFetchProducts(productIds).CallbackOrLogErrors(
				Log<GooglePlayStore>.Instance,
				"FetchProducts",
				nativeFetchTask =>
				{
					// If the result is null, return an Invalid response error
					if (nativeFetchTask.Result == null)
					{
						// The result is null when no product ids were requested, because
						// NativeFetchProducts completes with null in that case.
						return new FetchStoreProductsResult(FetchStoreProductsError.EmptyResponse, message: null, innerError: null, e: null);
					}

					// De-serialize the json response. If the status is not true, return and Invalid response error
					Dictionary<string, object> jsonDict = Json.Deserialize(nativeFetchTask.Result) as Dictionary<string, object>;
					// If we can't deserialize the Json, return an Invalid response error
					if (jsonDict == null)
					{
						logService.Log("warn", new Dictionary<string, string>()
						{
							{ "code", GetProductsFailureString() },
							{ "message", "fetch_products_bad_response" },
							{ "response_string", nativeFetchTask.Result }
						}).IgnoreErrors();
					}
					if (jsonDict != null && !jsonDict.GetBool("status", false))
					{
						logService.Log("warn", new Dictionary<string, string>()
						{
							{ "code", GetProductsFailureString() },
							{ "message", "fetch_products_response_status_false" },
							{ "response_string", nativeFetchTask.Result }
						}).IgnoreErrors();
					}
					// Null JSON and a false status both give InvalidResponse. The two separate log
					// entries above are what tell them apart.
					if (jsonDict == null || !jsonDict.GetBool("status", false))
					{
						return new FetchStoreProductsResult(FetchStoreProductsError.InvalidResponse, message: null, innerError: null, e: null);
					}

					// Dig into the Json looking for a list of products array
					var productsList = jsonDict.GetListOrDefault("products");

					// If the products list is null, return an error
					if (productsList == null)
					{
						Log<GooglePlayStore>.Error("FetchProducts: missing list of products");
						logService.Log("error", new Dictionary<string, string>()
						{
							{ "code", GetProductsFailureString() },
							{ "message", "products_list_missing" },
							{ "response_string", jsonDict.GetString("products", string.Empty) }
						}).IgnoreErrors();
						return new FetchStoreProductsResult(FetchStoreProductsError.InvalidResponse, message: null, innerError: null, e: null);
					}

					// Looping through all the products, add them to the storeProducts to return
					var storeProducts = new List<StoreProduct>();
					var invalidStoreProducts = new List<StoreProduct>();
					// Entries that are not objects are skipped. Products that fail validation are
					// returned in a second list, so the caller sees both lists.
					foreach (var productObject in productsList)
					{
						var productDict = productObject as Dictionary<string, object>;
						if (productDict == null)
						{
							Log<GooglePlayStore>.Error("object cannot be cast to Dictionary<string,object>. Object={0}", productObject);
							logService.Log("error", new Dictionary<string, string>()
							{
								{ "code", GetProductsFailureString() },
								{ "message", "product_not_dictionary" },
								{ "product", "null" }
							}).IgnoreErrors();
							continue;
						}

						// A missing value becomes "0", and a parse failure leaves localPrice at 0,
						// so such a product gets a price of 0.
						string priceMicrosString = productDict.GetString(
							"price_amount_micros",
							"0");
						decimal localPrice = 0;
						if (decimal.TryParse(priceMicrosString, out localPrice))
						{
							// For example, 1990000 becomes 1.99.
							localPrice /= MicroUnits;
						}
						else
						{
							Log<GooglePlayStore>.Error("Could not convert {0} to decimal", priceMicrosString);
						}

						var storeProduct = new StoreProduct(
							productId: productDict.GetString("productId"),
							name: productDict.GetString("title"),
							description: productDict.GetString("description"),
							displayPrice: productDict.GetString("price"),
							currency: productDict.GetString("price_currency_code"),
							priceAmount: localPrice);
						// Each invalid product is logged with its reason before it is added to the
						// invalid list.
						if (storeProduct.IsValid())
						{
							storeProducts.Add(storeProduct);
						}
						else
						{
							logService.Log("warn", new Dictionary<string, string>()
							{
								{ "code", GetProductsFailureString() },
								{ "message", "store_product_not_valid" },
								{ "product_id", storeProduct.ProductId },
								{ "error", storeProduct.GetErrorReasonString() }
							}).IgnoreErrors();
							invalidStoreProducts.Add(storeProduct);
						}
					}
					return new FetchStoreProductsResult(storeProducts.AsReadOnly(), invalidStoreProducts.AsReadOnly());
				});

			// The caller receives the unwrapped timeout task, so it sees the timeout rather than
			// waiting forever on the native callback.
			var timeoutableTask = fetchTask.Timeout(settings.StoreFetchProductsTimeout, settings.ThreadDispatcher);
			timeoutableTask.Callback(
					task =>
				{
					// If the task got cancelled, log an error
					if (task.IsCanceled)
					{
						logService.Log("warn", new Dictionary<string, string>() { { "code", "google_play_fetch_products_timeout" } }).IgnoreErrors();
					}
				});
			return timeoutableTask.Unwrap();
		}

		private Task<string> NativeFetchProducts(IEnumerable<string> productIds)
		{
			// Replacing the source means that a fetch still pending from an earlier call can no
			// longer be completed by the callback.
			nativeFetchProductsCompletionSource = new TaskCompletionSource<string>();

			// If we aren't looking for any product ids, return null
			if (productIds == null || productIds.CountElements() == 0)
			{
				// An empty or null id list completes at once with null, which the continuation
				// maps to EmptyResponse.
				nativeFetchProductsCompletionSource.SetResult(null);
			}
			// The product ids are sent to the native side as a JSON array string.
			billingService.Call("getItemSkus", Json.Serialize(productIds));
			return nativeFetchProductsCompletionSource.Task;
		}

		public override void OnGetProductsCallback(PluginCallbackData callbackData)
		{
			// Only process the callback if it is known we are waiting for it. If we timeout, we cancel considering the call done
			if (nativeFetchProductsCompletionSource != null)
			{
				// If the source is already completed, for example by an empty id list or a
				// timeout, this returns before the logging below runs.
				if (nativeFetchProductsCompletionSource.Task.IsCompleted)
				{
					return;
				}

				// The raw Data string is handed over without merging, and the FetchProducts
				// continuation parses it.
				nativeFetchProductsCompletionSource.SetResult(callbackData.Data);
			}

			// This part also runs when no fetch is pending, so native error details are still
			// logged.
			var data = GetMergedDataErrorDictionary(callbackData);
			if (data == null)
			{
				Log<GooglePlayStore>.Error("OnGetProductsCallback: invalid callback data.");
				return;
			}

			// Log splunk messages if one exists
			bool shouldLogSplunk = data.GetBool("splunk", false);
			if (shouldLogSplunk)
			{
				logService.Log("error", new Dictionary<string, string>() {
					{ "code", GetProductsFailureString() },
					{ "exception_type", data.GetString("splunk_exception_type", string.Empty) },
					{ "message", data.GetString("splunk_message", string.Empty) },
					{ "stacktrace", data.GetString("splunk_stacktrace", string.Empty) } })
				          .IgnoreErrors();
			}
		}

		public override Task<Result> Purchase(PurchaseRequest purchaseRequest)
		{
			string developerPayload = string.Empty;
			TaskCompletionSource<Result> purchaseTaskCompletionSource;
			// The returned task comes from this source. OnPurchaseCallback later passes the
			// callback's product id to CheckAndCompletePurchaseTask.
			CreateOrGetTaskForProductId(purchaseRequest.ProductId, out purchaseTaskCompletionSource);
			var requestJson = new Dictionary<string, object>();
			requestJson.Add("product_id", purchaseRequest.ProductId);
			// The developer payload is sent as an empty string on every purchase.
			requestJson.Add("developer_payload", developerPayload);
			billingService.Call("purchase", ((Json.Serialize(requestJson))));
			return purchaseTaskCompletionSource.Task;
		}

		public string GetErrorCodeMessage(int errorCode, string errorMessage)
		{
			// A null or empty message becomes "unknown error", codes listed in the switch replace
			// it, and the code is always added at the end. For example, (7, null) gives "Item
			// already owned ResponseCode=7".
			if (string.IsNullOrEmpty(errorMessage))
			{
				errorMessage = "unknown error";
			}

			//custom error codes
			switch (errorCode)
			{
				case UnexpectedException:
					errorMessage = "Unexpected Exception occurred in the native plugin";
					break;
				case RemoteException:
					errorMessage = "Remote Exception occurred in the native plugin due to connection error";
					break;
				case JsonException:
					errorMessage = "Json parse exception occurred in the native plugin";
					break;
				case BillingNotSupported:
					errorMessage = "Billing is not supported for this device";
					break;
				case InvalidSignature:
					errorMessage = "Receipt signature validation failed. Please make sure the GooglePlayKey is valid";
					break;
				case BillingResponseResultItemAlreadyOwned: // 7
					errorMessage = "Item already owned";
					break;
				case BillingResponseResultBillingUnavailable: // 3
					errorMessage = "Billing unavailable";
					break;
				case BindServiceFailed:
					errorMessage = "Native bindService call failed";
					break;
				case QueryServiceFailed:
					errorMessage = "Native queryIntentService call failed when trying to bind service";
					break;
				default:
					break;
			}
			errorMessage = errorMessage + " ResponseCode=" + errorCode;
			return errorMessage;
		}

		public override void OnPurchaseCallback(PluginCallbackData callbackData)
		{
			// Store the response string if we need to log anything
			string responseString = GetJSONFromPluginCallbackData(callbackData);

			// Parse the callback response in to a purchase callback object
			var callbackResponse = PurchaseCallbackResponse.Parse(
				GetMergedDataErrorDictionary(callbackData),
				inAppPurchaser,
				purchaseRequests);

			// The purchase task is completed before the no_transaction check, so the caller's task
			// finishes even when no transaction is saved.
			CheckAndCompletePurchaseTask(callbackResponse.ProductId);

			// If we don't have a valid purchase request, ignore our callback
			if (callbackResponse.DoNotCreateTransaction)
			{
				// When the native side sets no_transaction, the reason is logged and nothing is
				// saved.
				LogPurchaseMessage(callbackResponse, responseString);
				return;
			}

			// The cast requires the factory to produce a GooglePlayTransaction.
			var transaction = (GooglePlayTransaction)transactionFactory.CreateTransaction();
			transaction.SetPurchaseRequest(callbackResponse.PurchaseRequest);

			// An item already set from the request is kept, and the item looked up by product id
			// is only a fallback.
			if (transaction.PurchasableItem == null)
			{
				transaction.PurchasableItem = callbackResponse.PurchasableItem;
			}
			transaction.ProductId = callbackResponse.ProductId;

			// Log transaction by ResultCode
			trackService.LogCount(
				"inAppPurchase",
				1,
				new Taxonomy("purchase", "purchase_callback", callbackResponse.ProductId, "google_play_store", callbackResponse.ResultCode.ToString()),
				transaction.RequestId);

			// The branches are checked in order: success, cancelled, already owned, failed. A
			// response with Status true, ResultCode 0, ResponseCode 0, PurchaseState 0 and a known
			// item matches none of them, so it is saved with the state the factory gave it.
			if (callbackResponse.IsPurchaseSuccess())
			{
				transaction.State = Transaction.TransactionState.Completed;
				transaction.TransactionId = callbackResponse.OrderId;
				transaction.ReceiptData = callbackResponse.PurchaseData;
				transaction.Date = callbackResponse.ISO8601_PurchaseTime();
				transaction.Signature = callbackResponse.Signature;
				transaction.PackageName = callbackResponse.PackageName;
				transaction.PurchaseState = callbackResponse.PurchaseState;
				transaction.DeveloperPayload = callbackResponse.DeveloperPayload;
				transaction.PurchaseToken = callbackResponse.PurchaseToken;
				transaction.Status = InAppPurchaseStatus.Success;

				// Sometimes test users don't get Order IDs, so we fake it if they are missing
				if (string.IsNullOrEmpty(transaction.TransactionId))
				{
					logService.Log("info", new Dictionary<string, string>() { { "code", "google_play_order_id_missing" }, { "message", "assuming_google_promo" } })
					          .IgnoreErrors();
					// A missing order id is replaced with "Google_Promo_" plus a GUID, so a
					// completed transaction always has a TransactionId.
					transaction.TransactionId = "Google_Promo_" + Guid.NewGuid();
				}
			}
			else if (callbackResponse.IsPurchaseCancelled())
			{
				transaction.State = Transaction.TransactionState.Cancelled;
				// A cancellation is stored with the Cancelled state but still gets a Success
				// status.
				transaction.Status = InAppPurchaseStatus.Success;
			}
			else if (callbackResponse.IsPurchaseAlreadyOwned())
			{
				// Force a restore purchases b/c we have bought something already.
				billingService.Call("getPurchases", null);

				// Setup the transaction to get reported as a failure
				transaction.State = Transaction.TransactionState.Failed;
				transaction.Error = Transaction.TransactionError.PurchaseError;
				transaction.ErrorMessage = "Item already owned";
				transaction.Status = InAppPurchaseStatus.PurchaseError;
			}
			else if (callbackResponse.IsPurchaseFailed())
			{
				transaction.State = Transaction.TransactionState.Failed;
				transaction.Error = Transaction.TransactionError.PurchaseError;
				transaction.Status = InAppPurchaseStatus.PurchaseError;
				// LogPurchaseMessage both logs the reason and returns it as the stored error text.
				transaction.ErrorMessage = LogPurchaseMessage(callbackResponse, responseString);
			}
			// Saves whatever state and fields the branch above set.
			transaction.Save();
		}

		private string LogPurchaseMessage(PurchaseCallbackResponse callbackResponse, string response)
		{
			string reason;
			// The reasons are checked in priority order. For example, ResultCode -1 with
			// ResponseCode 4 gives "GooglePlay reported an error. ResponseCode=4". A ResponseCode
			// of -1 from a missing field is not greater than 1, so it falls through to the
			// purchase state check.
			if ((callbackResponse.ResultCode != ResultOk) && (callbackResponse.ResultCode != ResultCancelled))
			{
				reason = "Purchase failed due to invalid result code. ResultCode=" + callbackResponse.ResultCode + ", response=" + response;
			}
			else if (callbackResponse.ResponseCode > BillingResponseResultUserCanceled)
			{
				reason = "GooglePlay reported an error. ResponseCode=" + callbackResponse.ResponseCode;
			}
			else if (callbackResponse.PurchaseState != PurchaseStatePurchased)
			{
				reason =
					"PurchaseState must be zero. Possible values are 0 (purchased), 1 (canceled), or 2 (refunded). PurchaseState=" +
					callbackResponse.PurchaseState;
			}
			else
			{
				reason = GetErrorCodeMessage(callbackResponse.ErrorCode, callbackResponse.ErrorMessage);
			}

			// The request id is logged as empty when no matching request was found.
			logService.Log("warn", new Dictionary<string, string>()
			{
				{ "code", PurchaseFailureString() },
				{ "message", reason },
				{
					"request_id", (callbackResponse.PurchaseRequest == null ? string.Empty : callbackResponse.PurchaseRequest.RequestId)
				}
			}).IgnoreErrors();

			return reason;
		}

		public override void FinishPurchase(Transaction transaction)
		{
			// The cast requires a GooglePlayTransaction. Its PurchaseToken, set in
			// OnPurchaseCallback on success, is what the native consume call receives.
			var playTransaction = (GooglePlayTransaction)transaction;
			var requestJson = new Dictionary<string, object>();
			requestJson.Add("token", playTransaction.PurchaseToken);
			billingService.Call("consume", Json.Serialize(requestJson));
		}

		public override void RestorePurchases()
		{
			billingService.Call("getPurchases", null);
		}

		public override void OnRestorePurchaseCallback(PluginCallbackData callbackData)
		{
		}

		public override void OnFinishPurchaseCallback(PluginCallbackData callbackData)
		{
		}

		public override void OnResume()
		{
		}

		#region Helper Classes
		/// <summary>
		/// Holds one parsed purchase callback together with the matched request and item. Only
		/// Parse sets its properties, and the Is* methods classify it.
		/// </summary>
		public class PurchaseCallbackResponse
		{
			public bool Status { get; private set; }

			public int ResultCode { get; private set; }

			public string ProductId { get; private set; }

			public int ResponseCode { get; private set; }

			public string OrderId { get; private set; }

			public string PackageName { get; private set; }

			public long PurchaseTime { get; private set; }

			public int PurchaseState { get; private set; }

			public string PurchaseToken { get; private set; }

			public string DeveloperPayload { get; private set; }

			public string PurchaseData { get; private set; }

			public string Signature { get; private set; }

			public PurchasableItem PurchasableItem { get; private set; }

			public PurchaseRequest PurchaseRequest { get; private set; }

			public int ErrorCode { get; private set; }

			public string ErrorMessage { get; private set; }

			public bool DoNotCreateTransaction { get; private set; }

			public static PurchaseCallbackResponse Parse(string response, InAppPurchaser inAppPurchaser, PurchaseRequests purchaseRequests)
			{
				// JSON that is not an object deserializes to null, and Parse then marks the
				// response Status false.
				var responseDict = Json.Deserialize(response) as Dictionary<string, object>;
				return Parse(responseDict, inAppPurchaser, purchaseRequests);
			}

			public static PurchaseCallbackResponse Parse(
				Dictionary<string, object> responseDict,
				InAppPurchaser inAppPurchaser,
				PurchaseRequests purchaseRequests)
			{
				var callbackResponse = new PurchaseCallbackResponse();
				if (responseDict != null)
				{
					// The top-level keys come straight from the callback. The purchase details sit
					// inside INAPP_PURCHASE_DATA, a JSON string that is parsed a second time
					// below.
					callbackResponse.Status = responseDict.GetBool("status");
					callbackResponse.ResultCode = responseDict.GetInt("RESULT_CODE");
					// A missing RESPONSE_CODE becomes -1, so it never equals
					// BillingResponseResultOk.
					callbackResponse.ResponseCode = responseDict.GetInt("RESPONSE_CODE", BillingResponseResultUnknown);
					callbackResponse.PurchaseData = responseDict.GetString("INAPP_PURCHASE_DATA");
					callbackResponse.Signature = responseDict.GetString("INAPP_DATA_SIGNATURE");
					callbackResponse.ErrorCode = responseDict.GetInt("errorCode");
					callbackResponse.ErrorMessage = responseDict.GetString("errorMessage");
					callbackResponse.DoNotCreateTransaction = responseDict.GetBool("no_transaction");
					var purchaseDataDict = Json.Deserialize(callbackResponse.PurchaseData) as Dictionary<string, object>;
					if (purchaseDataDict != null)
					{
						callbackResponse.OrderId = purchaseDataDict.GetString("orderId");
						callbackResponse.PackageName = purchaseDataDict.GetString("packageName");
						callbackResponse.ProductId = purchaseDataDict.GetString("productId");
						callbackResponse.PurchaseTime = purchaseDataDict.GetLong("purchaseTime");
						// A missing purchaseState becomes 1, so it never counts as purchased.
						callbackResponse.PurchaseState = purchaseDataDict.GetInt("purchaseState", PurchaseStateCanceled);
						callbackResponse.PurchaseToken = purchaseDataDict.GetString("purchaseToken");
						callbackResponse.DeveloperPayload = purchaseDataDict.GetString("developerPayload");
					}
					else
					{
						// Without purchase data, Status is false, so IsPurchaseSuccess fails and
						// IsPurchaseFailed succeeds.
						callbackResponse.Status = false;
					}
				}
				else
				{
					callbackResponse.Status = false;
				}

				// Search for a purchase request by product id
				PurchaseRequest purchaseRequest = callbackResponse.ProductId != null
					? purchaseRequests.FindByProductId(callbackResponse.ProductId)
					: purchaseRequests.GetLastPurchaseRequest();
				// When the purchase data had no product id, the request supplies one, so
				// CheckAndCompletePurchaseTask still receives an id.
				if (purchaseRequest != null)
				{
					callbackResponse.PurchaseRequest = purchaseRequest;
					callbackResponse.PurchasableItem = purchaseRequest.PurchasableItem;
					if (callbackResponse.ProductId == null)
					{
						callbackResponse.ProductId = purchaseRequest.ProductId;
					}
				}

				// If we didn't find a valid purchase request, lookup the purchasable item with the productId BillingService returned
				if (callbackResponse.PurchasableItem == null)
				{
					PurchasableItem purchasableItem = null;
					// Falls back to the purchaser's catalog when no request matched.
					if (callbackResponse.ProductId != null && inAppPurchaser.PurchasableItemsByProductId.TryGetValue(callbackResponse.ProductId, out purchasableItem))
					{
						callbackResponse.PurchasableItem = purchasableItem;
					}
				}
				return callbackResponse;
			}

			public bool IsPurchaseSuccess()
			{
				// All four conditions must hold, for example Status true, ResultCode -1,
				// ResponseCode 0 and PurchaseState 0.
				return Status && ResultCode == ResultOk && ResponseCode == BillingResponseResultOk && PurchaseState == PurchaseStatePurchased;
			}

			public bool IsPurchaseCancelled()
			{
				// For example, ResultCode 0 with ResponseCode 1 counts as cancelled, and so does
				// ResultCode -1 with ResponseCode 1.
				return ((ResultCode == ResultOk) || (ResultCode == ResultCancelled)) && ResponseCode == BillingResponseResultUserCanceled;
			}

			/// <summary>
			/// This matches only ResultCode 0 with response 6 or 7. ResultCode -1 with response 7
			/// instead falls to IsPurchaseFailed, because 7 is neither 0 nor 1.
			/// </summary>
			public bool IsPurchaseAlreadyOwned()
			{
				// Because Google Play has two possible responses, we need to check what is in ResultCode first.
				// (bug on google's end: https://issuetracker.google.com/issues/36949267)
				return ResultCode == ResultCancelled && ((ResponseCode == BillingResponseResultError) || (ResponseCode == BillingResponseResultItemAlreadyOwned));
			}

			public bool IsPurchaseFailed()
			{
				// Any one condition is enough. A missing PurchasableItem alone marks a purchase
				// failed even when every code is OK.
				bool failed = !Status;
				failed |= (ResponseCode != BillingResponseResultOk) && (ResponseCode != BillingResponseResultUserCanceled);
				failed |= (ResponseCode == BillingResponseResultOk) && (PurchaseState != PurchaseStatePurchased);
				failed |= PurchasableItem == null;
				return failed;
			}

			public string ISO8601_PurchaseTime()
			{
				// Integer division removes the milliseconds: for example 1285370318123 becomes
				// 1285370318 seconds.
				DateTime universalTime = TimeUtil.TimestampToDateTime((double)(PurchaseTime / 1000L));
				string result = string.Empty;

				// Convert date time that is as follows, 2010-09-24T23:18:38Z
				try
				{
					// The quoted T and Z are literal characters, so the output looks like
					// 2010-09-24T23:18:38Z.
					result = universalTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
				}
				catch (Exception ex)
				{
					Log<GooglePlayStore>.Error(ex, "Could not convert {0} to ISO8601 format", PurchaseTime);
				}
				return result;
			}
		}
		#endregion
	}
}
