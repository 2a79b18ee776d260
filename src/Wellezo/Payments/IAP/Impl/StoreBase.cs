/*
 * Defines the contract every store backend fulfils. It covers lifecycle (initialize,
 * post-initialize, dispose, resume), the product and purchase operations, and five handlers for
 * plugin callbacks. Each implementation decides whether its work goes through the handlers or
 * completes directly, as SimulationStore does.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP.Impl
{
	public abstract class StoreBase : IDisposable
	{
		public abstract Task<Result> Initialize();
		public abstract bool PostInitialize();
		public abstract void Dispose();

		public abstract Task<FetchStoreProductsResult> FetchProducts(IEnumerable<string> productIds);
		public abstract Task<Result> Purchase(PurchaseRequest purchaseRequest);
		public abstract void RestorePurchases();
		public abstract void FinishPurchase(Transaction transaction);
		public abstract void OnResume();

		/// <summary>
		/// StoreCommon.GetCallbacksInString registers these five handlers with the plugin bridge in
		/// this order.
		/// </summary>
		public abstract void OnInitializationCallback(PluginCallbackData callbackData);
		public abstract void OnGetProductsCallback(PluginCallbackData callbackData);
		public abstract void OnPurchaseCallback(PluginCallbackData callbackData);
		public abstract void OnRestorePurchaseCallback(PluginCallbackData callbackData);
		public abstract void OnFinishPurchaseCallback(PluginCallbackData callbackData);
	}
}
