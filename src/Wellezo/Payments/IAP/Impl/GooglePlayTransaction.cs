/*
 * Extends the base transaction with Google Play purchase details, most of which
 * GooglePlayStore.OnPurchaseCallback copies from the parsed callback on success. PurchaseToken is
 * what FinishPurchase sends to the native consume call. The constructor only passes its
 * dependencies to the base class.
 */
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Log;
using Wellezo.Dravalin.Services.Track;

namespace Wellezo.Payments.IAP.Impl
{
    public class GooglePlayTransaction : Transaction
    {
        public GooglePlayTransaction(
            TransactionQueueBase transactionQueue,
            InAppPurchaser inAppPurchaser,
            InAppPurchaseServiceBase inAppPurchaseService,
            ITrackService trackService,
            PurchaseRequests purchaseRequests,
            ILogService logService)
            : base(
                transactionQueue,
                inAppPurchaser,
                inAppPurchaseService,
                trackService,
                purchaseRequests,
                logService)
        {
        }

        public string Signature { get; internal set; }

        public string PackageName { get; internal set; }

        public long PurchaseTime { get; internal set; }

        public int PurchaseState { get; internal set; }

        public string DeveloperPayload { get; internal set; }

        public string PurchaseToken { get; internal set; }
    }
}
