/*
 * Simulates a store without any platform plugin. Initialization always succeeds, products come
 * from the in-app purchase service's JSON response, and a purchase completes immediately. Purchase
 * builds a completed transaction with a random id and hands it straight to the purchaser's
 * completion event, so no plugin callback is involved. That is why every callback handler, and the
 * restore, resume, finish and dispose methods, do nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Tasks;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.Util;
using System;
using Wellezo.Core.ZLogger;

namespace Wellezo.Payments.IAP.Impl
{
	public class SimulationStore : StoreCommon
	{
		#region Members
		private InAppPurchaser inAppPurchaser;
		private TransactionFactory transactionFactory;
		private InAppPurchaseServiceBase inAppPurchaseService;
		private InAppPurchaseSettings settings;
		private TransactionQueueBase transactionQueue;
		#endregion
		
		#region Methods
		public SimulationStore(
			InAppPurchaser inAppPurchaser,
			TransactionQueueBase transactionQueue,
			TransactionFactory transactionFactory, 
			InAppPurchaseServiceBase inAppPurchaseService,
			InAppPurchaseSettings inAppPurchaseSettings)
		{
			this.inAppPurchaser = inAppPurchaser;
			this.transactionQueue = transactionQueue;
			this.transactionFactory = transactionFactory;
			this.inAppPurchaseService = inAppPurchaseService;
			this.settings = inAppPurchaseSettings;
		}
		#endregion;
		
		#region StoreBase impl
		public override string StorePrefix
		{
			get { return "simulation_"; }
		}
		
		public override Task<Result> Initialize()
		{
			return Task.FromResult(Result.Success());
		}
		
		public override bool PostInitialize()
		{
			return true;
		}
		
		public override void Dispose()
		{
		}
		
		/// <summary>
		/// Only a failed service result maps to InvalidResponse. A null response, or a "products"
		/// value that is not a list, still succeeds with two empty collections.
		/// </summary>
		public override Task<FetchStoreProductsResult> FetchProducts(IEnumerable<string> productIds)
		{
			return inAppPurchaseService.FetchProducts(productIds)
				.CallbackOrLogErrors<InAppPurchaseServiceResult, FetchStoreProductsResult>(
	                Log<SimulationStore>.Instance,
	                "FetchProducts",
				    fetchProductsTask => {
			if(!fetchProductsTask.Result.IsSuccessful)
			{
				return new FetchStoreProductsResult(FetchStoreProductsError.InvalidResponse);
			}
			
			List<StoreProduct> validStoreProducts = new List<StoreProduct>();
			List<StoreProduct> invalidStoreProducts = new List<StoreProduct>();
			Dictionary<string, object> response = fetchProductsTask.Result.Response;
			if(response != null) 
			{
				List<object> products = response["products"] as List<object>;
				if(products != null) {
					foreach(var product in products)
					{
						var productData = product as Dictionary<string, object>;
						// A missing price reads as "0". A string that fails to parse is logged and
						// the amount stays 0, e.g. "abc" is logged and priced at 0.
						string priceAmountString = productData.GetString("price_amount", "0");
						decimal priceAmountParsed = 0;
						if(!decimal.TryParse(priceAmountString, out priceAmountParsed))
						{
							Log<SimulationStore>.Error("Could not convert {0} to decimal", priceAmountString);
						}
						// Missing text fields become null, and IsValid checks for these nulls to
						// sort the product into the valid or invalid list.
						var storeProduct = new StoreProduct(
							productData.GetString("product_id", null),
							productData.GetString("name", null), 
							productData.GetString("description", null),
							productData.GetString("display_price", null),
							productData.GetString("currency", null),
							priceAmountParsed);
						if(storeProduct.IsValid())
						{
							validStoreProducts.Add(storeProduct);
						}
						else
						{
							invalidStoreProducts.Add(storeProduct);
						}
					}
				}
			}
			return new FetchStoreProductsResult(validStoreProducts.AsReadOnly(), invalidStoreProducts.AsReadOnly());
			});
		}
		
		public override void OnResume()
		{
		}
		
		public override Task<Result> Purchase(PurchaseRequest request)
		{
			// The transaction is marked Completed up front, since no plugin is asked to carry out
			// the purchase.
			Transaction transaction = this.transactionFactory.CreateTransaction();
			transaction.RequestId = request.RequestId;
			transaction.State = Transaction.TransactionState.Completed;
			transaction.ProductId = request.ProductId;
			transaction.PurchasableItem = request.PurchasableItem;
			transaction.TransactionId = System.Guid.NewGuid().ToString();
			// Play-test settings mark the receipt with the fixed value "play_test"; otherwise the
			// receipt is left empty.
			transaction.ReceiptData = settings.IsPlayTest ? "play_test" : string.Empty;
			transaction.Metadata = request.Metadata;
			// The completion event is raised before this method returns its already-finished task,
			// so listeners see the completed transaction before the caller's continuation runs.
			inAppPurchaser.OnPurchaseCompletedEvent(transaction);
			return Task.FromResult(Result.Success());
		}
		
		public override void FinishPurchase(Transaction transaction)
		{
		}
		
		public override void RestorePurchases()
		{
			// no-op
		}
		
		public override void OnInitializationCallback(PluginCallbackData callbackData) {}
		
		public override void OnGetProductsCallback(PluginCallbackData callbackData) {}
		
		public override void OnPurchaseCallback(PluginCallbackData callbackData) {}
		
		public override void OnRestorePurchaseCallback(PluginCallbackData callbackData) {}

		public override void OnFinishPurchaseCallback(PluginCallbackData callbackData) {}
		#endregion;
	}
}
