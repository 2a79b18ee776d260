// Stands in for AdjustConfig of the Adjust SDK for Unity.
using System;

namespace com.adjust.sdk
{
	/// <summary>
	/// The settings Adjust.start takes: app token, environment, log level, buffering and the
	/// delegates for the service's replies.
	/// </summary>
	public class AdjustConfig
	{
		public AdjustConfig(string appToken, AdjustEnvironment environment)
		{
			AppToken = appToken;
			Environment = environment;
			LogLevel = AdjustLogLevel.Info;
		}

		public string AppToken { get; private set; }

		public AdjustEnvironment Environment { get; private set; }

		public AdjustLogLevel LogLevel { get; private set; }

		public bool EventBufferingEnabled { get; private set; }

		public bool SendInBackground { get; private set; }

		public Action<AdjustEventSuccess> EventSuccessDelegate { get; private set; }

		public Action<AdjustEventFailure> EventFailureDelegate { get; private set; }

		public Action<AdjustAttribution> AttributionChangedDelegate { get; private set; }

		public void setLogLevel(AdjustLogLevel logLevel)
		{
			LogLevel = logLevel;
		}

		public void setEventBufferingEnabled(bool eventBufferingEnabled)
		{
			EventBufferingEnabled = eventBufferingEnabled;
		}

		public void setSendInBackground(bool sendInBackground)
		{
			SendInBackground = sendInBackground;
		}

		public void setEventSuccessDelegate(Action<AdjustEventSuccess> eventSuccessDelegate)
		{
			EventSuccessDelegate = eventSuccessDelegate;
		}

		public void setEventFailureDelegate(Action<AdjustEventFailure> eventFailureDelegate)
		{
			EventFailureDelegate = eventFailureDelegate;
		}

		public void setAttributionChangedDelegate(Action<AdjustAttribution> attributionChangedDelegate)
		{
			AttributionChangedDelegate = attributionChangedDelegate;
		}
	}
}
