/*
 * Provides shared helpers for store backends. It registers the plugin callbacks once and encodes
 * their ids as one string, merges and serializes callback payloads, and tracks one pending
 * purchase task per product id. A purchase flow gets or creates its task with
 * CreateOrGetTaskForProductId, then resolves it with CheckAndCompletePurchaseTask on success or
 * FinalizeTaskWithException on failure.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;
using Wellezo.Core.Tasks;
using Wellezo.Core.UnityUtil;

namespace Wellezo.Payments.IAP.Impl
{
	public abstract class StoreCommon : StoreBase
	{
		protected StoreCommon()
		{
		}

		public abstract string StorePrefix { get; }

		/// <summary>
		/// Pending purchase sources keyed by product id, at most one per product.
		/// </summary>
		private Dictionary<string, TaskCompletionSource<Result>> currentPurchasesTaskDict = 
			new Dictionary<string, TaskCompletionSource<Result>>();

		/// <summary>
		/// Cached result of GetCallbacksInString, so the callbacks are registered only once per
		/// store instance.
		/// </summary>
		private string pluginBridgeCallbacks;

		protected string GetCallbacksInString()
		{
			if(!string.IsNullOrEmpty(pluginBridgeCallbacks))
			{
				return pluginBridgeCallbacks;
			}
			string initializationCallback = PluginCallbackBridge.RegisterCallback(OnInitializationCallback, true);
			string getProductsCallback = PluginCallbackBridge.RegisterCallback(OnGetProductsCallback, true);
			string purchaseCallback = PluginCallbackBridge.RegisterCallback(OnPurchaseCallback, true);
			string restorePurchaseCallback = PluginCallbackBridge.RegisterCallback(OnRestorePurchaseCallback, true);
			string finishPurchaseCallback = PluginCallbackBridge.RegisterCallback(OnFinishPurchaseCallback, true);
			// The ids are joined with "|" in a fixed order: initialization, products, purchase,
			// restore, finish. For example, ids a to e give "a|b|c|d|e", and a reader must split
			// them by position.
			pluginBridgeCallbacks = string.Join("|", new string[] { initializationCallback, getProductsCallback, purchaseCallback, restorePurchaseCallback, finishPurchaseCallback });
			
			return pluginBridgeCallbacks;
		}

		/// <summary>
		/// Returns null when Data is not a JSON object. Otherwise error keys are added to the data,
		/// and data wins on clashes: data {"id":1} and error {"id":2,"code":3} give
		/// {"id":1,"code":3} and log the "id" clash.
		/// </summary>
		protected Dictionary<string, object> GetMergedDataErrorDictionary(PluginCallbackData data)
		{
			var dataDictionary = Wellezo.Core.JsonUtil.Json.Deserialize(data.Data) as Dictionary<string, object>;
			if (dataDictionary == null)
			{
				return null;
			}
			var errorDictionary = Wellezo.Core.JsonUtil.Json.Deserialize(data.Error) as Dictionary<string, object>;
			if (errorDictionary != null)
			{
				foreach (var item in errorDictionary)
				{
					//look for equal keys
					if (!dataDictionary.ContainsKey(item.Key))
					{
						dataDictionary.Add(item.Key, item.Value);
					}
					else
					{
						Log<StoreBase>.Error("GetMergedDataErrorDictionary founds equal key: " + item.Key);
					}
				}
			}
			return dataDictionary;
		}
		
		/// <summary>
		/// Wraps the callback id, data and error into one JSON object. If serialization fails, the
		/// error is logged and an empty string is returned.
		/// </summary>
		protected string GetJSONFromPluginCallbackData(PluginCallbackData data)
		{
			string dataString = string.Empty;
			try
			{
				dataString = Wellezo.Core.JsonUtil.Json.Serialize(new Dictionary<string, object>() 
				{
					{"callbackId", data.CallbackId},
					{"data", data.Data},
					{"error", data.Error}
				});
			}
			catch(Exception ex)
			{
				Log<StoreBase>.Error(ex, "GetJSONFromPluginCallbackData serialize failed!");
			}
			return dataString;
		}

		/// <summary>
		/// Returns true with a newly registered source, or false with the existing one, so a
		/// repeated purchase of the same product joins the running task. A null id throws at the
		/// dictionary store, because the lookup returns null for it.
		/// </summary>
		protected bool CreateOrGetTaskForProductId(string productId, out TaskCompletionSource<Result> purchaseCompletionSource) 
		{
			var taskForProductFound = GetCompletionSourceForProductId(productId);

			// purchase for specified product was running before, so return that task
			if (taskForProductFound != null)
			{
				purchaseCompletionSource = taskForProductFound;
				return false;
			}
			
			// there's no task for such purchase so lets create new one
			purchaseCompletionSource = new TaskCompletionSource<Result>();
			currentPurchasesTaskDict[productId] = purchaseCompletionSource;
			
			return true;
		}

		protected TaskCompletionSource<Result> GetCompletionSourceForProductId(string productId)
		{
			TaskCompletionSource<Result> result = null;
			if (productId != null)
			{
				currentPurchasesTaskDict.TryGetValue(productId, out result);
			}
			return result;
		}

		/// <summary>
		/// An empty id returns false, and an id with no pending source still returns true.
		/// Otherwise the source is removed from the dictionary before being resolved with success.
		/// </summary>
		protected bool CheckAndCompletePurchaseTask(string productId)
		{
			if (string.IsNullOrEmpty(productId))
			{
				return false;
			}
			
			var tcsResult = GetCompletionSourceForProductId(productId);
			if (tcsResult == null)
			{
				return true;
			}
			currentPurchasesTaskDict.Remove(productId);
			tcsResult.SetResult(Result.Success());
			return true;
		}

		/// <summary>
		/// Sets an error result carrying the exception's message only if the source is not already
		/// finished, so repeated failures don't throw from SetResult. The dictionary entry is left
		/// in place; only CheckAndCompletePurchaseTask removes one.
		/// </summary>
		protected void FinalizeTaskWithException(TaskCompletionSource<Result> completionSource, Exception e, string optionalLogMessage = null)
		{
			if (completionSource != null
					&& !completionSource.Task.IsCompleted)
			{
				completionSource.SetResult(
					Result.Error(null, e.Message, null, e));
			}
			if(!string.IsNullOrEmpty(optionalLogMessage))
			{
				Log<StoreCommon>.Error(optionalLogMessage);
			}
		}

		/// <summary>
		/// The store prefix plus a fixed suffix, e.g. "simulation_purchase_failure" for
		/// SimulationStore.
		/// </summary>
		protected string PurchaseFailureString()
		{
			return StorePrefix + "purchase_failure";
		}

		protected string GetProductsFailureString()
		{
			return StorePrefix + "get_products_failure";
		}
	}
}
