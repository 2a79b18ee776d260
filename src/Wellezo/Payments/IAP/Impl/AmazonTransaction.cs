/*
 * Transaction subtype that carries two Amazon-specific values: the buyer's user ID and whether the
 * purchase was made in sandbox mode. The internal setters let AmazonStore fill both from the
 * purchase reply after the factory has created the instance.
 */
using Wellezo.Dravalin.Services.Log;
using Wellezo.Dravalin.Services.Track;

namespace Wellezo.Payments.IAP.Impl
{
    public class AmazonTransaction : Transaction
    {
        public string UserId
        {
            get;
            internal set;
        }

        public bool Sandbox
        {
            get;
            internal set;
        }

        /// <summary>
        /// Passes every dependency straight to Transaction; no extra state is set here.
        /// </summary>
        public AmazonTransaction(TransactionQueueBase transactionQueue,
                                 InAppPurchaser inAppPurchaser,
                                 InAppPurchaseServiceBase inAppPurchaseService,
                                 ITrackService trackService,
                                 PurchaseRequests purchaseRequests,
                                 ILogService logService) :
            base(transactionQueue, inAppPurchaser, inAppPurchaseService, trackService, purchaseRequests, logService)
        {
        }
    }
}
