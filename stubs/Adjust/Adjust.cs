// Stands in for Adjust (the component and entry point) of the Adjust SDK for Unity. The Adjust service is out of reach here: events are checked and logged, nothing is sent, and no reply or attribution ever comes back.
using UnityEngine;

namespace com.adjust.sdk
{
	/// <summary>
	/// Install and event tracking. start takes the settings, setEnabled turns tracking on or off,
	/// trackEvent tracks one event.
	/// </summary>
	public class Adjust : MonoBehaviour
	{
		private static AdjustConfig config;
		private static bool trackingEnabled = true;

		/// <summary>
		/// Starts tracking with the settings; a second start is ignored.
		/// </summary>
		public static void start(AdjustConfig adjustConfig)
		{
			if (config != null)
			{
				Log(AdjustLogLevel.Warn, "Adjust already started");
				return;
			}
			if (adjustConfig == null || string.IsNullOrEmpty(adjustConfig.AppToken))
			{
				Debug.LogError("[Adjust] Missing config or app token");
				return;
			}
			config = adjustConfig;
			Log(AdjustLogLevel.Info, "Started for app " + config.AppToken + " (" + config.Environment + ")");
		}

		public static void setEnabled(bool isEnabled)
		{
			trackingEnabled = isEnabled;
		}

		/// <summary>
		/// Tracks the event: it needs a started, enabled SDK and an event token.
		/// </summary>
		public static void trackEvent(AdjustEvent adjustEvent)
		{
			if (config == null)
			{
				Debug.LogError("[Adjust] trackEvent before start");
				return;
			}
			if (!trackingEnabled || adjustEvent == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(adjustEvent.EventToken))
			{
				Log(AdjustLogLevel.Error, "Event without a token");
				return;
			}
			Log(AdjustLogLevel.Debug, "Event " + adjustEvent.EventToken + " with " + adjustEvent.CallbackParameters.Count + " parameters" + (adjustEvent.Revenue.HasValue ? ", revenue " + adjustEvent.Revenue.Value + " " + adjustEvent.Currency : string.Empty) + " (not sent: no Adjust service)");
		}

		private static void Log(AdjustLogLevel level, string message)
		{
			if (config != null && level < config.LogLevel)
			{
				return;
			}
			Debug.Log("[Adjust] " + message);
		}
	}
}
