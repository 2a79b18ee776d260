/*
 * Creates the transaction type that matches the purchaser's current store. It passes along the
 * shared queue, purchaser, service, tracking, purchase request and log dependencies supplied at
 * construction.
 */
using Wellezo.Core.ZLogger;

namespace Wellezo.Payments.IAP.Impl
{
	public class TransactionFactory
	{
		TransactionQueueBase transactionQueue;
		InAppPurchaser inAppPurchaser;
		private InAppPurchaseSettings inAppPurchaseSettings;
		InAppPurchaseServiceBase service;
		PurchaseRequests purchaseRequests;
		Wellezo.Dravalin.Services.Log.ILogService logService;
		Wellezo.Dravalin.Services.Track.ITrackService trackService;

		public TransactionFactory(
			InAppPurchaser inAppPurchaser,
			TransactionQueueBase transactionQueue, 
			InAppPurchaseServiceBase service,
			PurchaseRequests purchaseRequests,
			Wellezo.Dravalin.Services.Log.ILogService logService,
			Wellezo.Dravalin.Services.Track.ITrackService trackService,
			InAppPurchaseSettings inAppPurchaseSettings)
		{
			this.inAppPurchaser = inAppPurchaser;
			this.transactionQueue = transactionQueue;
			this.service = service;
			this.purchaseRequests = purchaseRequests;
			this.logService = logService;
			this.trackService = trackService;
			this.inAppPurchaseSettings = inAppPurchaseSettings;
		}

		/// <summary>
		/// An AmazonStore yields an AmazonTransaction, and any other store yields a
		/// GooglePlayTransaction. The method is virtual, so a subclass can return a different type.
		/// </summary>
		public virtual Transaction CreateTransaction()
		{
			if(inAppPurchaser.Store is AmazonStore)
			{
				return new AmazonTransaction(
					transactionQueue, inAppPurchaser, service, trackService, purchaseRequests, logService);
			}
			else
			{
				return new GooglePlayTransaction(
					transactionQueue, inAppPurchaser, service, trackService, purchaseRequests, logService);
			}
		}
	}
}
