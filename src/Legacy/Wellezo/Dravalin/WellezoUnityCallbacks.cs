using System;
using System.Collections.Generic;
using UnityEngine;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// The object native plugins send their messages to (by its name, "WellezoUnityCallbacks");
	/// each message is passed on as an event.
	/// </summary>
	public class WellezoUnityCallbacks : MonoBehaviour
	{
		/// <summary>
		/// A local notification was opened; the argument is its user info.
		/// </summary>
		public static event Action<Dictionary<string, object>> OnLocalNotificationReceived;

		/// <summary>
		/// Native message: a local notification was opened, with its user info as JSON.
		/// </summary>
		void LocalNotificationReceived(string userInfoJson)
		{
			Dictionary<string, object> userInfo = ZMiniJSON.Json.Deserialize(userInfoJson) as Dictionary<string, object>;
			if (userInfo != null && OnLocalNotificationReceived != null)
			{
				OnLocalNotificationReceived(userInfo);
			}
		}
	}
}
