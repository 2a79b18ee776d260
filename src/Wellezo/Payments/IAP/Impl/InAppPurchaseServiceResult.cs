using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP.Impl
{
	/// <summary>
	/// Result of IAP service operations (like fetching list of StoreProducts given their external product IDs)
	/// </summary>
	public class InAppPurchaseServiceResult : Result
	{
		/// <summary>
		/// Success constructor holding the raw service response; on the error path Response stays
		/// null.
		/// </summary>
		public InAppPurchaseServiceResult(Dictionary<string, object> response)
		{
			Response = response;
		}
		public InAppPurchaseServiceResult(ErrorInfo error) : base(error) 
		{
		}
		public Dictionary<string, object> Response { get; private set; }
	}
}
