using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Log;
using Wellezo.Dravalin.Services.Track;
using Wellezo.Payments.IAP.Impl;

namespace Wellezo.Payments.IAP
{
	/// <summary>
	/// The purchaser: keeps the catalogue (the products the game sells, from the catalogue service
	/// joined with the store's prices, cached in a file), starts purchases on the store and reports
	/// each transaction's outcome through its events.
	///
	/// The store is chosen from the settings: the Amazon store when AndroidStoreOverride says so,
	/// the simulation store in a play test, the Google Play store otherwise. A purchase is paid only
	/// when the store reports it so (through its purchase callback); until then no transaction
	/// completes.
	/// </summary>
	public class InAppPurchaser : InAppPurchaserBase
	{
		private readonly CatalogServiceBase catalogService;
		private readonly InAppPurchaseServiceBase inAppPurchaseService;
		private readonly ITrackService trackService;
		private readonly InAppPurchaseSettings settings;
		private readonly TransactionQueueBase transactionQueue;
		private readonly ILogService logService;
		private readonly CatalogSerializerBase catalogSerializer;
		private readonly TransactionFactory transactionFactory;
		private readonly PurchaseRequests purchaseRequests;

		private Task<InitializationResult> initializationTask;
		private Task<FetchProductsResult> fetchProductsTask;

		private InAppPurchaser(
			CatalogServiceBase catalogService,
			InAppPurchaseServiceBase inAppPurchaseService,
			ITrackService trackService,
			InAppPurchaseSettings settings,
			TransactionQueueBase transactionQueue,
			ILogService logService,
			CatalogSerializerBase catalogSerializer,
			StoreBase store)
		{
			this.catalogService = catalogService;
			this.inAppPurchaseService = inAppPurchaseService;
			this.trackService = trackService;
			this.settings = settings;
			this.transactionQueue = transactionQueue;
			this.logService = logService;
			this.catalogSerializer = catalogSerializer;

			this.purchaseRequests = new PurchaseRequests(this, logService);
			this.purchaseRequests.Load();
			this.transactionFactory = new TransactionFactory(this, transactionQueue, inAppPurchaseService, purchaseRequests, logService, trackService, settings);
			this.Store = store ?? CreateStore();

			SetPurchasableItems(new List<PurchasableItem>());
		}

		/// <summary>
		/// Creates the purchaser with the catalogue last saved by the serializer (none if there is
		/// no saved catalogue); the catalogue is fetched again on initialization.
		/// </summary>
		/// <param name="store">The store to use; null for the store the settings name.</param>
		/// <param name="serviceClient">The service client the purchase service uses.</param>
		public static InAppPurchaser CreateWithCatalogFromFile(
			CatalogServiceBase catalogService,
			InAppPurchaseServiceBase inAppPurchaseService,
			ITrackService trackService,
			InAppPurchaseSettings settings,
			TransactionQueueBase transactionQueue,
			ILogService logService,
			CatalogSerializerBase catalogSerializer,
			StoreBase store,
			IServiceClient serviceClient)
		{
			var purchaser = new InAppPurchaser(catalogService, inAppPurchaseService, trackService, settings, transactionQueue, logService, catalogSerializer, store);

			var loaded = catalogSerializer.Load();
			if (loaded.IsSuccessful && loaded.Value != null)
			{
				purchaser.SetPurchasableItems(new List<PurchasableItem>(loaded.Value.Items));
				purchaser.CatalogTimestamp = loaded.Value.CatalogTimestamp;
			}
			return purchaser;
		}

		/// <summary>
		/// The store purchases are made on.
		/// </summary>
		public StoreBase Store { get; private set; }

		[Obsolete("The Initialized event is deprecated, since initialization is now handled transparently to the user.")]
		public override event EventHandler Initialized;

		public override event EventHandler<TransactionEventArgs> PurchaseWarningOccurred;
		public override event EventHandler<TransactionEventArgs> PurchaseCompleted;
		public override event EventHandler<TransactionEventArgs> PurchaseFailed;
		public override event EventHandler<TransactionEventArgs> PurchaseCancelled;
		public override event EventHandler<PurchaseRestoredEventArgs> PurchaseRestored;
		public override event EventHandler<TransactionEventArgs> PurchasePendingApprovalOccurred;

		public override System.Collections.ObjectModel.ReadOnlyCollection<PurchasableItem> PurchasableItems { get; protected set; }
		public override ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsById { get; protected set; }
		public override ReadOnlyDictionary<string, PurchasableItem> PurchasableItemsByProductId { get; protected set; }

		[Obsolete("The IsInitialized property is deprecated, since initialization is now handled transparently to the user.")]
		public override bool IsInitialized { get; protected set; }

		/// <summary>
		/// Initializes the store, then fetches the products; calls made while this runs, or after
		/// it succeeded, share its task. A failed initialization may be tried again.
		/// </summary>
		[Obsolete("The Initialize method is deprecated, since initialization is handled now transparently to the user.")]
		public override Task<InitializationResult> Initialize()
		{
			if (initializationTask != null && (!initializationTask.IsCompleted || IsInitialized))
			{
				return initializationTask;
			}

			initializationTask = Store.Initialize().CallbackOrLogErrors(Log<InAppPurchaser>.Instance, "Initialize", storeTask =>
			{
				if (!storeTask.Result.IsSuccessful)
				{
					Log<InAppPurchaser>.Error("Store initialization failed: {0}", storeTask.Result.ErrorInfo);
					return Task.FromResult(new InitializationResult(InitializationError.StoreInitializationFailed));
				}

				Store.PostInitialize();
				transactionQueue.Start();
				return FetchProducts().CallbackOrLogErrors(Log<InAppPurchaser>.Instance, "Initialize", fetchTask =>
				{
					if (!fetchTask.Result.IsSuccessful)
					{
						return new InitializationResult(InitializationError.FetchProductsFailed, fetchTask.Result);
					}

					IsInitialized = true;
					var handler = Initialized;
					if (handler != null)
					{
						handler(this, EventArgs.Empty);
					}
					return new InitializationResult(fetchTask.Result);
				});
			});
			return initializationTask;
		}

		public override void Dispose()
		{
			transactionQueue.Stop();
			Store.Dispose();
		}

		public override void OnResume()
		{
			Store.OnResume();
		}

		/// <summary>
		/// Fetches the catalogue (retrying as the settings say), then the store's details of its
		/// products, and makes the products found in both the purchasable items. The new catalogue
		/// is saved and CatalogUpdated raised. One fetch runs at a time.
		/// </summary>
		public override Task<FetchProductsResult> FetchProducts()
		{
			if (fetchProductsTask != null && !fetchProductsTask.IsCompleted)
			{
				return Task.FromResult(new FetchProductsResult(FetchProductsError.FetchingProductsAlreadyInProgress, "A fetch is already in progress."));
			}

			var retryHelper = new RetryHelper<FetchCatalogProductsResult>(
				() => catalogService.FetchProducts(),
				settings.CatalogMaxRetries,
				settings.CatalogRetryInitialDelay,
				settings.CatalogRetryIntervalMultiplier,
				settings.CatalogMaxRetryDelay,
				Log<InAppPurchaser>.Instance,
				settings.ThreadDispatcher);

			fetchProductsTask = retryHelper.RunTask().CallbackOrLogErrors(Log<InAppPurchaser>.Instance, "FetchProducts", catalogTask =>
			{
				var catalogResult = catalogTask.Result;
				if (!catalogResult.IsSuccessful)
				{
					return Task.FromResult(new FetchProductsResult(FetchProductsError.FetchCatalogFailed, "Fetching the catalog failed.", catalogResult.ErrorInfo));
				}

				var productIds = new List<string>();
				foreach (var catalogProduct in catalogResult.CatalogProducts)
				{
					productIds.Add(catalogProduct.ProductId);
				}

				return Store.FetchProducts(productIds).CallbackOrLogErrors(Log<InAppPurchaser>.Instance, "FetchProducts", storeTask =>
				{
					var storeResult = storeTask.Result;
					if (!storeResult.IsSuccessful)
					{
						return new FetchProductsResult(FetchProductsError.FetchStoreProductsFailed, "Fetching the store's products failed.", storeResult.ErrorInfo);
					}

					var storeProducts = new Dictionary<string, StoreProduct>();
					foreach (var storeProduct in storeResult.StoreProducts)
					{
						storeProducts[storeProduct.ProductId] = storeProduct;
					}

					var items = new List<PurchasableItem>();
					var invalidProductIds = new List<string>();
					foreach (var catalogProduct in catalogResult.CatalogProducts)
					{
						StoreProduct storeProduct;
						if (storeProducts.TryGetValue(catalogProduct.ProductId, out storeProduct))
						{
							items.Add(new PurchasableItem(catalogProduct, storeProduct));
						}
						else
						{
							invalidProductIds.Add(catalogProduct.ProductId);
						}
					}

					var oldItems = PurchasableItems;
					SetPurchasableItems(items);
					CatalogTimestamp = catalogResult.CatalogTimestamp;
					catalogSerializer.Save(new CachedCatalog(items, CatalogTimestamp)).PreventUncheckedError();
					RaiseCatalogUpdated(new CatalogEventArgs(oldItems, PurchasableItems));

					return new FetchProductsResult(PurchasableItems, invalidProductIds.AsReadOnly());
				});
			});
			return fetchProductsTask;
		}

		public override Task Purchase(PurchasableItem purchasableItem)
		{
			var request = PurchaseRequest.CreateRequest(purchasableItem.ProductId);
			request.PurchasableItem = purchasableItem;
			return Purchase(request);
		}

		/// <summary>
		/// Starts the purchase on the store. The request is kept (on disk) until its transaction
		/// ends. A product not in the catalogue, or a store that refuses the purchase, ends in
		/// PurchaseFailed; otherwise the store's report of the purchase decides the transaction.
		/// </summary>
		public override Task Purchase(PurchaseRequest purchaseRequest)
		{
			PurchasableItem item;
			if (purchaseRequest.PurchasableItem == null && purchaseRequest.ProductId != null
				&& PurchasableItemsByProductId.TryGetValue(purchaseRequest.ProductId, out item))
			{
				purchaseRequest.PurchasableItem = item;
			}

			if (purchaseRequest.PurchasableItem == null)
			{
				FailPurchase(purchaseRequest, Transaction.TransactionError.PurchasableItemNotFound, "No purchasable item for product " + purchaseRequest.ProductId + ".");
				return Task.FromResult(true);
			}

			purchaseRequests.Add(purchaseRequest);
			trackService.LogCount("inAppPurchase", 1, new Taxonomy("purchase", "purchase_started", purchaseRequest.ProductId), purchaseRequest.RequestId);

			return Store.Purchase(purchaseRequest).Callback(purchaseTask =>
			{
				if (purchaseTask.IsFaulted || purchaseTask.IsCanceled || !purchaseTask.Result.IsSuccessful)
				{
					string message = purchaseTask.IsFaulted ? purchaseTask.Exception.InnerException.Message
						: purchaseTask.IsCanceled ? "The purchase was canceled." : purchaseTask.Result.ErrorInfo.Message;
					FailPurchase(purchaseRequest, Transaction.TransactionError.PurchaseError, message);
				}
			});
		}

		/// <summary>
		/// Fetches the user's past transactions from the purchase service.
		/// </summary>
		public override Task<FetchTransactionHistoryResult> FetchTransactionHistory(TransactionHistoryRequest transactionHistoryRequest)
		{
			return inAppPurchaseService.FetchTransactionHistory(transactionHistoryRequest.Page, transactionHistoryRequest.PerPage)
				.CallbackOrLogErrors(Log<InAppPurchaser>.Instance, "FetchTransactionHistory", historyTask =>
				{
					var result = historyTask.Result;
					if (!result.IsSuccessful)
					{
						return new FetchTransactionHistoryResult(result.ErrorInfo);
					}

					var history = new List<TransactionHistory>();
					var transactions = result.Response.GetListOrDefault<object>("transactions") ?? new List<object>();
					foreach (var entry in transactions)
					{
						var data = entry as Dictionary<string, object>;
						if (data == null)
						{
							continue;
						}
						history.Add(new TransactionHistory
						{
							TransactionId = data.GetString("transaction_id"),
							ProductId = data.GetString("product_id"),
							os = data.GetString("os"),
							TransactionDate = TimeUtil.TimestampToDateTime(data.GetLong("transaction_date")),
						});
					}
					return new FetchTransactionHistoryResult(history.AsReadOnly());
				});
		}

		/// <summary>
		/// Asks the store to report again the purchases it holds; each comes back as a transaction.
		/// PurchaseRestored tells whether the store took the request.
		/// </summary>
		public override void RestorePurchases()
		{
			bool restored = true;
			try
			{
				Store.RestorePurchases();
			}
			catch (Exception e)
			{
				Log<InAppPurchaser>.Error(e, "Restoring purchases failed.");
				restored = false;
			}

			var handler = PurchaseRestored;
			if (handler != null)
			{
				handler(this, new PurchaseRestoredEventArgs(restored));
			}
		}

		/// <summary>
		/// Ends a transaction the game has granted: the store consumes the purchase and the request
		/// is forgotten.
		/// </summary>
		public override void FinishTransaction(Transaction transaction)
		{
			Store.FinishPurchase(transaction);
			purchaseRequests.DeleteById(transaction.RequestId);
		}

		/// <summary>
		/// Raises PurchaseCancelled; called by the transaction when it ends cancelled.
		/// </summary>
		public void OnPurchaseCancelledEvent(Transaction transaction)
		{
			Raise(PurchaseCancelled, transaction);
		}

		/// <summary>
		/// Raises PurchaseFailed; called by the transaction when it ends failed.
		/// </summary>
		public void OnPurchaseFailedEvent(Transaction transaction)
		{
			Raise(PurchaseFailed, transaction);
		}

		/// <summary>
		/// Raises PurchasePendingApprovalOccurred; called by the transaction when it waits for
		/// approval.
		/// </summary>
		public void OnPurchasePendingApprovalEvent(Transaction transaction)
		{
			Raise(PurchasePendingApprovalOccurred, transaction);
		}

		/// <summary>
		/// Raises PurchaseCompleted; called by the transaction once the store reported it paid and
		/// it was validated.
		/// </summary>
		public void OnPurchaseCompletedEvent(Transaction transaction)
		{
			Raise(PurchaseCompleted, transaction);
		}

		/// <summary>
		/// Raises PurchaseWarningOccurred with the message logged.
		/// </summary>
		public void OnPurchaseWarningEvent(Transaction transaction, string message)
		{
			Log<InAppPurchaser>.Error("Purchase warning for {0}: {1}", transaction.ProductId, message);
			Raise(PurchaseWarningOccurred, transaction);
		}

		private void Raise(EventHandler<TransactionEventArgs> handler, Transaction transaction)
		{
			if (handler != null)
			{
				handler(this, new TransactionEventArgs(transaction));
			}
		}

		private void FailPurchase(PurchaseRequest purchaseRequest, Transaction.TransactionError error, string message)
		{
			Log<InAppPurchaser>.Error("Purchase of {0} failed: {1}", purchaseRequest.ProductId, message);
			var transaction = transactionFactory.CreateTransaction();
			transaction.RequestId = purchaseRequest.RequestId;
			transaction.ProductId = purchaseRequest.ProductId;
			transaction.PurchasableItem = purchaseRequest.PurchasableItem;
			transaction.Metadata = purchaseRequest.Metadata;
			transaction.State = Transaction.TransactionState.Failed;
			transaction.Error = error;
			transaction.ErrorMessage = message;
			purchaseRequests.DeleteById(purchaseRequest.RequestId);
			OnPurchaseFailedEvent(transaction);
		}

		private StoreBase CreateStore()
		{
			if (settings.AndroidStoreOverride == AndroidStore.Amazon)
			{
				return new AmazonStore(this, settings, transactionFactory, purchaseRequests, logService, trackService);
			}
			if (settings.IsPlayTest)
			{
				return new SimulationStore(this, transactionQueue, transactionFactory, inAppPurchaseService, settings);
			}
			return new GooglePlayStore(this, settings, transactionFactory, purchaseRequests, logService, trackService);
		}

		private void SetPurchasableItems(List<PurchasableItem> items)
		{
			var byId = new Dictionary<string, PurchasableItem>();
			var byProductId = new Dictionary<string, PurchasableItem>();
			foreach (var item in items)
			{
				if (item.Id != null)
				{
					byId[item.Id] = item;
				}
				if (item.ProductId != null)
				{
					byProductId[item.ProductId] = item;
				}
			}
			PurchasableItems = items.AsReadOnly();
			PurchasableItemsById = new ReadOnlyDictionary<string, PurchasableItem>(byId);
			PurchasableItemsByProductId = new ReadOnlyDictionary<string, PurchasableItem>(byProductId);
		}
	}
}
