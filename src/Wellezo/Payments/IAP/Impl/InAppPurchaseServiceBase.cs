using System.Collections.Generic;
using Wellezo.Core.Util;
using System.Threading.Tasks;

/// <summary>
/// Wellezo Dravalin: Payments.IAP namespace
/// </summary>
namespace Wellezo.Payments.IAP.Impl
{
	/// <summary>
	/// Contract for the IAP service client; every request method returns a task.
	/// </summary>
	public abstract class InAppPurchaseServiceBase
	{
		/**
		 * Gets full name of the service (iap, iap-staging, iap-smoke or iap-dev)
		 */
		public abstract string ServiceName { get; }

		public abstract Task<InAppPurchaseServiceResult> Screen (PurchasableItem item);

		public abstract Task<InAppPurchaseServiceResult> FetchProducts (IEnumerable<string> productIds);

		public abstract Task<InAppPurchaseServiceResult> Validate (Transaction transaction);

		/// <summary>
		/// Returns a plain Task, so callers get no result value from reporting a failure.
		/// </summary>
		public abstract Task Failed (Transaction transaction);

		public abstract Task<InAppPurchaseServiceResult> FetchTransactionHistory(int page, int perPage);
	}
}
