// Stands in for the payments SDK's Android billing bridge (com.wellezo.payments.GooglePlayBillingService,
// the Java side of the Google Play store): it starts, lists each product asked for at one price
// (0.99 USD), and answers every purchase unpaid (the player declines it). It holds no purchase. Its
// answers reach the game as the Java side's would, through the callback bridge's InvokeCallback
// message, a frame later.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.JsonUtil;

namespace GooglePlayBilling
{
	public class GooglePlayBillingService
	{
		public const string ClassName = "com.wellezo.payments.GooglePlayBillingService";

		/// <summary>
		/// The bridge's callback ids, in the order setCallbacks gives them: initialization, products,
		/// purchase, restore, finish.
		/// </summary>
		string[] callbacks = new string[5];

		/// <summary>
		/// Answers a call of the Java side; true for a bind, which always succeeds.
		/// </summary>
		public bool Call(string methodName, object[] args)
		{
			string arg = args != null && args.Length > 0 ? args[0] as string : null;
			switch (methodName)
			{
			case "setCallbacks":
				callbacks = (arg ?? string.Empty).Split('|');
				break;
			case "bindService":
				Answer(0, new Dictionary<string, object> { { "status", true } });
				return true;
			case "getItemSkus":
				List<object> products = new List<object>();
				foreach (object sku in (Json.Deserialize(arg) as List<object>) ?? new List<object>())
				{
					products.Add(new Dictionary<string, object>
					{
						{ "productId", sku }, { "title", sku }, { "description", sku }, { "price", "$0.99" },
						{ "price_currency_code", "USD" }, { "price_amount_micros", "990000" },
					});
				}
				Answer(1, new Dictionary<string, object> { { "status", true }, { "products", products } });
				break;
			case "purchase":
				// The player declines: the activity is cancelled, with the billing result "user canceled".
				Answer(2, new Dictionary<string, object> { { "status", false }, { "RESULT_CODE", 0 }, { "RESPONSE_CODE", 1 } });
				break;
			}
			return false;
		}

		void Answer(int callback, Dictionary<string, object> data)
		{
			GameObject bridge = GameObject.Find("PluginCallbackBridge");
			if (bridge != null && callback < callbacks.Length)
			{
				string message = Json.Serialize(new Dictionary<string, object> { { "callbackId", callbacks[callback] }, { "data", Json.Serialize(data) } });
				bridge.GetComponent<MonoBehaviour>().StartCoroutine(Send(bridge, message));
			}
		}

		static IEnumerator Send(GameObject bridge, string message)
		{
			yield return null;
			bridge.SendMessage("InvokeCallback", message);
		}
	}
}
