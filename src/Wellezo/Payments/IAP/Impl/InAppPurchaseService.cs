using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core;
using Wellezo.Core.Net;
using Wellezo.Core.Util;
using Wellezo.Core.Tasks;
using Wellezo.Core.UnityUtil;
using Wellezo.Dravalin.Services.Common;
using ZLogger = Wellezo.Core.ZLogger;

/// <summary>
/// Wellezo Dravalin: Payments.IAP namespace
/// </summary>
namespace Wellezo.Payments.IAP.Impl
{
	/// <summary>
	/// Client for the IAP payments service; every request URL is ServiceName followed by one of the
	/// resource paths below, for example "iap-staging" + "/v3/products".
	/// </summary>
	public class InAppPurchaseService : InAppPurchaseServiceBase
	{
		private const string ScreenResource = "/v3/screen";
		private const string ProductsResource = "/v3/products";
		private const string TransactionsResource = "/v3/transactions";
		private const string FailedTransactionResource = "/v3/failed_transactions";

		private IServiceClient serviceClient;
		private readonly InAppPurchaseSettings inAppPurchaseSettings;
		private readonly IDeviceInfoDetector deviceInfoDetector;

		/// <summary>
		/// Filled on first use by DeviceDict and reused afterwards, so device details are read once
		/// per service instance.
		/// </summary>
		private Dictionary<string, string> deviceDict;

		public InAppPurchaseService (
			IServiceClient serviceClient,
			InAppPurchaseSettings inAppPurchaseSettings,
			IDeviceInfoDetector deviceInfoDetector
		)
		{
			this.serviceClient = serviceClient;
			this.inAppPurchaseSettings = inAppPurchaseSettings;
			this.deviceInfoDetector = deviceInfoDetector;
		}

		public override string ServiceName {
			get {

				// Development names a per-developer service, e.g. namespace "alice" gives
				// "iap-dev/alice"; any value not listed falls through to production "iap".
				switch (inAppPurchaseSettings.Environment)
				{
				case Environment.Development:

					return "iap-dev/" + inAppPurchaseSettings.DeveloperNamespace;

				case Environment.Staging:

					return "iap-staging";

				case Environment.Smoke:

					return "iap-smoke";

				case Environment.Production:
				default:

					return "iap";
				}
			}
		}

		private Dictionary<string, string> DeviceDict
		{
			get {
				// Lazy because GetDevice reads device information; not guarded against concurrent
				// first calls, so two callers may each build a dictionary.
				if (deviceDict == null) {
					deviceDict = GetDevice ();
				}
				return deviceDict;
			}
		}

		/*
		 * Screen yourself with the Wellezo IAP service
		 * @return The transaction result
		 */
		public override Task<InAppPurchaseServiceResult> Screen (PurchasableItem item)
		{
			// Require a logged in user.
			if (!serviceClient.HasUserAuth) {
				// Both checks answer with a completed error result instead of a request, so
				// callers always get a result and never a faulted task.
				string errorMessage = "No session is available to screen the user for risk.";
				return Task.FromResult(new InAppPurchaseServiceResult(new ErrorInfo(null, errorMessage, null, null)));
			}

			if(!serviceClient.Session.HasPlayerId)
			{
				string errorMessage = "User does not have a player ID to screen them for risk.";
				return Task.FromResult(new InAppPurchaseServiceResult(new ErrorInfo(null, errorMessage, null, null)));
			}
				
			// Setup the payload.
			Dictionary<string, object> payload = new Dictionary<string, object>();

			// With no item the amount is simply omitted rather than sent as zero.
			if (item != null) {
				payload.Add ("usd_amount", item.PriceAmount);
			}
				
			string store = inAppPurchaseSettings.ActiveStoreName;
			// An empty or null store name is left out of the payload.
			if (!String.IsNullOrEmpty (store)) {
				payload.Add ("store", store);
			}

			// Build the url.
			string url = ServiceName + ScreenResource;

			// Create the service client task for getting the transaction results.
			Task<ServiceClientResult<Dictionary<string, object>>> resultTask = serviceClient.RequestJson (url, WebMethod.Post, payload);
			// The callback receives the finished request task; ForwardServiceClientResult turns it
			// into a success or error result.
			return resultTask.CallbackOrLogErrors<ServiceClientResult<Dictionary<string, object>>, InAppPurchaseServiceResult> (ZLogger.Log<InAppPurchaseService>.Instance, "Screen", (task) => {
				return this.ForwardServiceClientResult (task);
			});
		}

		/*
		 * Lookup the products on the Wellezo IAPService
		 * @param productIds The ids of the products to look up.
		 * @return The transaction result
		 */
		public override Task<InAppPurchaseServiceResult> FetchProducts (IEnumerable<string> productIds)
		{
			// Wait for the Dravalin to be ready.
			return serviceClient.WaitForReady().CallbackOrLogErrors<InAppPurchaseServiceResult> (ZLogger.Log<InAppPurchaseService>.Instance, "FetchProducts", (readyTask) => {

				// Setup the payload.
				Dictionary<string, object> payload = new Dictionary<string, object> ();
				// Runs only once the client reports ready, so settings and device details are read
				// after that point.
				payload.Add ("product_ids", productIds);
				payload.Add ("locale", inAppPurchaseSettings.Locale);
				payload.Add ("currency", inAppPurchaseSettings.Currency);
				// The same cached device dictionary instance is placed in every payload.
				payload.Add ("device", DeviceDict);

				// Create the service client task for getting the transaction results.
				Task<ServiceClientResult<Dictionary<string, object>>> resultTask = serviceClient.RequestJson (ServiceName + ProductsResource, WebMethod.Get, payload);
				return resultTask.CallbackOrLogErrors<ServiceClientResult<Dictionary<string, object>>, InAppPurchaseServiceResult> (ZLogger.Log<InAppPurchaseService>.Instance, "FetchProducts", (task) => {
					return this.ForwardServiceClientResult (task);
				});
			});
		}

		/*
		 * Validate a transaction with the Wellezo IAP service
		 * @param Transaction The transaction to validate.
		 * @return The transaction result
		 */
		public override Task<InAppPurchaseServiceResult> Validate (Transaction transaction)
		{
			// Require a logged in user.
			if (!serviceClient.HasUserAuth)
			{
				// Unlike Screen, validation needs only user auth, not a player ID.
				return Task.FromResult(new InAppPurchaseServiceResult(new ErrorInfo(null, "No session is available to validate the transaction.", null, null)));
			}

			Dictionary<string, object> payload = GetValidateOrFailTransactionDictionary(transaction, true);

			// Create the service client task for getting the transaction results.
			Task<ServiceClientResult<Dictionary<string, object>>> resultTask = serviceClient.RequestJson (ServiceName + TransactionsResource, WebMethod.Post, payload);
			return resultTask.CallbackOrLogErrors<ServiceClientResult<Dictionary<string, object>>, InAppPurchaseServiceResult> (ZLogger.Log<InAppPurchaseService>.Instance, "Validate", (task) => {
				return this.ForwardServiceClientResult(task);
			});
		}

		/*
		 * Set a transaction to failed on the Wellezo IAP Service.
		 * @param Transaction The transaction result to invalidate.
		 * @return The transaction result
		 */
		public override Task Failed (Transaction transaction)
		{
			// Require a logged in user.
			if (!serviceClient.HasUserAuth)
			{
				// Returns a completed task holding an error result; the declared type is the
				// non-generic Task.
				return Task.FromResult(new InAppPurchaseServiceResult(new ErrorInfo(null, "No session is available to fail the transaction.", null, null)));
			}

			Dictionary<string, object> payload = GetValidateOrFailTransactionDictionary(transaction, false);

			// Create the service client task for getting the transaction results.
			Task<ServiceClientResult<Dictionary<string, object>>> resultTask = serviceClient.RequestJson (ServiceName + FailedTransactionResource, WebMethod.Post, payload);
			return resultTask.CallbackOrLogErrors<ServiceClientResult<Dictionary<string, object>>, InAppPurchaseServiceResult> (ZLogger.Log<InAppPurchaseService>.Instance, "Failed", (task) => {
				return this.ForwardServiceClientResult(task);			
			});
		}

		/// <summary>
		/// Builds one payload for both endpoints; validate true adds request_id, localized price,
		/// metadata and client_id, false adds error_code and error_message instead.
		/// </summary>
		private Dictionary<string, object> GetValidateOrFailTransactionDictionary (Transaction transaction, bool validate)
		{
			// Setup the payload.
			Dictionary<string, object> payload = new Dictionary<string, object> ();
			if (validate) {
				payload.Add ("request_id", transaction.RequestId);
			}
			payload.Add ("product_id", transaction.ProductId);
			// Without a purchasable item, game_sku_id and the localized price fields are omitted.
			if (transaction.PurchasableItem != null) {
				payload.Add ("game_sku_id", transaction.PurchasableItem.GameSkuId);
				
				if (validate) {
					payload.Add ("localized_amount", transaction.PurchasableItem.PriceAmount);
					payload.Add ("localized_currency", transaction.PurchasableItem.Currency);
				}
			}

			payload.Add ("transaction_identifier", transaction.TransactionId);
			payload.Add ("receipt_data", transaction.ReceiptData);
			payload.Add ("transaction_date", transaction.Date);
			
			payload.Add ("device", DeviceDict);
			if (validate) {
                payload.Add("metadata", transaction.Metadata);

                // ClientId is sent as its integer value.
                payload.Add("client_id", (int)deviceInfoDetector.ClientId);
			} else {
				// If we are failing the transaction we want to pass along an error code and message as well.
				payload.Add ("error_code", transaction.Error.ToString ());
				// Error is sent as its string form via ToString.
				payload.Add ("error_message", transaction.ErrorMessage);
			}

			// Include any platform specific parameters.
			GooglePlayTransaction googlePlayTransaction = transaction as GooglePlayTransaction;
			// The Google Play signature is sent on both validate and fail; the Amazon fields below
			// only on validate.
			if (googlePlayTransaction != null) {
				payload.Add ("receipt_signature", googlePlayTransaction.Signature);
			}

			if (validate) {
				// Include any platform specific parameters.
				AmazonTransaction amazonTransaction = transaction as AmazonTransaction;
				if (amazonTransaction != null) {
					payload.Add ("receipt_user_id", amazonTransaction.UserId);
					payload.Add("sandbox", amazonTransaction.Sandbox);
				}
			}
			return payload;
		}

		/*
		 * FetchTransactionHistory for a user on the Wellezo IAP service
		 * @param page The page of transactions to start with.
		 * @param perPage The result count per page.
		 * @return The transaction result
		 */
		public override Task<InAppPurchaseServiceResult> FetchTransactionHistory(int page, int perPage)
		{
			// Require a logged in user.
			if (!serviceClient.HasUserAuth)
			{
				return Task.FromResult(new InAppPurchaseServiceResult(new ErrorInfo(null, "No session is available with a user to get transaction history for.", null, null)));
			}

			if(!serviceClient.Session.HasPlayerId)
			{
				return Task.FromResult(new InAppPurchaseServiceResult(new ErrorInfo(null, "User does not have a player ID to get transaction history for.", null, null)));
			}

			// Make sure the page is a valid value.
			if (page <= 0) {
				// Page numbers start at 1; zero or negative becomes 1.
				page = 1;
			}
			// Make sure the per page is a valid value.
			if (perPage < 0 || perPage > 100) {
				// Values above 100 or negative become 100; zero is passed through unchanged.
				perPage = 100;
			}

			// Setup the payload.
			Dictionary <string, object> payload = new Dictionary<string, object> ();
			payload.Add ("page", page);
			payload.Add ("per_page", perPage);

			// Create the service client task for getting the transaction results.
			Task<ServiceClientResult<Dictionary<string, object>>> resultTask = serviceClient.RequestJson (ServiceName + TransactionsResource, WebMethod.Get, payload);
			return resultTask.CallbackOrLogErrors<ServiceClientResult<Dictionary<string, object>>, InAppPurchaseServiceResult> (ZLogger.Log<InAppPurchaseService>.Instance, "FetchTransactionHistory", (task) => {
				return this.ForwardServiceClientResult(task);
			});
		}

		/// <summary>
		/// Device block shared by product lookup, validation and failure reports; manufacturer is
		/// lowercased before sending.
		/// </summary>
		private Dictionary<string, string> GetDevice ()
		{
			return new Dictionary<string, string> { 
				{ "device_id", DeviceInfo.DeviceUniqueIdentifier }, // iOS/Android = device_id
				{ "os", this.inAppPurchaseSettings.GetOS() }, 					// os: iOS/Android
				{ "os_version", DeviceInfo.OperatingSystem }, 					// “Android 5.1.1” or “iOS 9.2”
				{ "form_factor", DeviceInfo.FormFactor.ToString () }, 			// “handset” or “tablet”
				{ "manufacturer", DeviceInfo.Manufacturer.ToLower () }, 			// form Android Build.manufacturer, iOS is “Apple”
				{ "model", DeviceInfo.DeviceModel }, 							// string from Android Build.model iOS uiDevice.model
				{ "game_version", this.inAppPurchaseSettings.GameVersion }, 		// Game version from their manual string “1.0.2”
				{ "sdk_version", "1.13.1" }, 				// SDK version
				{ "store", this.inAppPurchaseSettings.ActiveStoreName }			// Store Name: iTunes, Google, Amazon
			};

		}

		/// <summary>
		/// Reads Result, so it must only be called with a completed task, as the continuations
		/// above do; failures carry the client's ErrorInfo, successes the response dictionary.
		/// </summary>
		private InAppPurchaseServiceResult ForwardServiceClientResult(Task<ServiceClientResult<Dictionary<string, object>>> serviceClientTask)
		{
			if (!serviceClientTask.Result.IsSuccessful) {
				return new InAppPurchaseServiceResult ((ErrorInfo)serviceClientTask.Result.ErrorInfo);
			}
			return new InAppPurchaseServiceResult (serviceClientTask.Result.ResponseValue);
		}
	}
}
