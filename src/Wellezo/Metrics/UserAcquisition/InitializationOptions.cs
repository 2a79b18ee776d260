using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using UnityEngine;
using Wellezo.Core.ZLogger;

namespace Wellezo.Metrics.UserAcquisition
{
	/// <summary>
	/// Container class for tracker initialization options such as the required zid, game id, and Wellezo environment.
	/// </summary>
	public class InitializationOptions
	{
		#region Public Properties

		/// <summary>
		/// The Wellezo Partner Network ID unique to a given game.
		/// </summary>
		public string ZID {get; private set;}
		
		/// <summary>
		/// The User Acquisition game ID. This is almost always the same as a Wellezo network game ID.
		/// </summary>
		public string GameID {get; private set;}
		
		/// <summary>
		/// Get/Set the level of logging that will be used by this plugin and any vendors.
		/// </summary>
		public TrackerLogLevel LogLevel = TrackerLogLevel.Info;
		
		/// <summary>
		/// The Wellezo environment that will be used to determine API endpoints and DeviceID generation.
		/// </summary>
		public TrackerEnvironment Environment {get; private set;}
		
		/// <summary>
		/// The android id.
		/// </summary>
		public string AndroidID { get; private set; }
		
		/// <summary>
		/// Options specific to Adjust tracking.
		/// </summary>
		public AdjustOptions Adjust {get; set; }
		
		/// <summary>
		/// Adjust tracking is on exactly when Adjust options have been assigned, and setting Adjust
		/// back to null turns it off.
		/// </summary>
		public bool AdjustEnabled {
			get
			{
				return (Adjust != null);
			}
		}
		
		public string GameBundleVersion;

		#endregion Public Properties

		///<summary>
		/// Create an instance of InitalizationOptions.
		/// </summary>
		/// <param name="ZID">The ID supplied by the UA Team.</param>
		/// <param name="gameID">This is the game ID supplied by the UA team. This can be different from the wellezo network game ID.</param>
		public InitializationOptions(string ZID, string gameID, TrackerEnvironment environment)
		{
			// ZID, game ID and environment are fixed here, because their setters are private.
			this.ZID = ZID;
			this.GameID = gameID;
			this.Environment = environment;
			// The Android ID is read from the device on every construction, including each
			// DeepClone, so building these options needs an Android player.
			this.AndroidID = GetAndroidID();
		}
		
		/// <summary>
		/// Reads Settings.Secure ANDROID_ID through the current Unity activity's content resolver
		/// over JNI. The string comes back as the platform gives it, and no substitute ID is
		/// generated.
		/// </summary>
		private string GetAndroidID()
		{
			AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
			AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
			return secure.CallStatic<string>("getString", contentResolver, "android_id");
		}
		
		/// <summary>
		/// Creates a deep clone of the options for this object.
		/// </summary>
		/// <returns>
		/// The deep clone of the options for this object.
		/// </returns>
		public InitializationOptions DeepClone()
		{
			// The clone goes through the constructor, so AndroidID is read again rather than
			// copied. Adjust options are cloned rather than shared, so tokens added to one do not
			// appear in the other.
			return new InitializationOptions(ZID, GameID, Environment)
			{
				LogLevel = LogLevel,
				GameBundleVersion = GameBundleVersion,
				Adjust = this.Adjust == null ? null : this.Adjust.DeepClone()
			};
		}

		#region AdjustOption Class
		
		/// <summary>
		/// Specific options for tracking with Adjust.
		/// </summary>
		public class AdjustOptions
		{
			#region Public Properties

			/// <summary>
			/// The token supplied by the UA Team for AppOpen events.
			/// </summary>
			public string AppOpenToken {
				// Each token getter returns null until a token is set. Setters go through
				// AddEvent, so only the first assignment for an event counts, and later ones are
				// logged and ignored.
				get{ return GetEventToken(TrackerEvent.AppOpen); }
				set{ AddEvent(TrackerEvent.AppOpen, value); }
			}

			/// <summary>
			/// Set only by the constructor.
			/// </summary>
			public string AppToken { get; private set;}

			/// <summary>
			/// Maps event names to tokens. Predefined events are keyed by their TrackerEvent name
			/// and custom events by the caller's name, so both share one key space.
			/// </summary>
			private Dictionary<string, string> events;

			/// <summary>
			/// The token supplied by the UA Team for Registration events.
			/// </summary>
			public string RegistrationToken {
				get{ return GetEventToken(TrackerEvent.Registration); }
				set{ AddEvent(TrackerEvent.Registration, value); }
			}

			/// <summary>
			/// The token supplied by the UA Team for FTUEComplete events.
			/// </summary>
			public string FTUECompleteToken {
				get{ return GetEventToken(TrackerEvent.FTUEComplete); }
				set{ AddEvent(TrackerEvent.FTUEComplete, value); }
			}

			/// <summary>
			/// The token supplied by the UA Team for Purchase events
			/// </summary>
			public string PurchaseToken {
				get{ return GetEventToken(TrackerEvent.Purchase); }
				set{ AddEvent(TrackerEvent.Purchase, value); }
			}

			/// <summary>
			/// The token supplied by the UA Team for PurchaseFailed events
			/// </summary>
			public string PurchaseFailedToken {
				get{ return GetEventToken(TrackerEvent.PurchaseFailed); }
				set{ AddEvent(TrackerEvent.PurchaseFailed, value); }
			}

			/// <summary>
			/// The token supplied by the UA Team for PurchaseUnknown events.
			/// </summary>
			/// <value>The purchase unknown token.</value>
			public string PurchaseUnknownToken {
				get{ return GetEventToken(TrackerEvent.PurchaseUnknown); }
				set{ AddEvent(TrackerEvent.PurchaseUnknown, value); }
			}

			/// <summary>
			/// The token supplied by the UA Team for PurchaseNotVerified events.
			/// </summary>
			/// <value>The purchase not verified token.</value>
			public string PurchaseNotVerified {
				get{ return GetEventToken(TrackerEvent.PurchaseNotVerified); }
				set{ AddEvent(TrackerEvent.PurchaseNotVerified, value); }
			}

			/// <summary>
			/// The token supplied by the UA Team for GameUpdated events.
			/// </summary>
			/// <value>The game updated token.</value>
			public string GameUpdatedToken {
				get{ return GetEventToken(TrackerEvent.GameUpdated); }
				set{ AddEvent(TrackerEvent.GameUpdated, value); }
			}

			/// <summary>
			/// The token supplied by the UA Team for TutorialComplete events.
			/// </summary>
			/// <value>The tutorial complete token.</value>
			public string TutorialCompleteToken {
				get{ return GetEventToken(TrackerEvent.TutorialComplete); }
				set{ AddEvent(TrackerEvent.TutorialComplete, value); }
			}

			/// <summary>
			/// The token supplied by the UA Team for Leveled up events.
			/// </summary>
			/// <value>The leveled up token.</value>
			public string LeveledUpToken {
				get{ return GetEventToken(TrackerEvent.LeveledUp); }
				set{ AddEvent(TrackerEvent.LeveledUp, value); }
			}

			/// <summary>
			/// The token supplied by the UA Team for Level 5 Complete events.
			/// </summary>
			/// <value>The level5 complete token.</value>
			public string Level5CompleteToken {
				get{ return GetEventToken(TrackerEvent.Level5Complete); }
				set{ AddEvent(TrackerEvent.Level5Complete, value); }
			}

			/// <summary>
			/// The token supplied by the UA Team for Level 10 Complete events.
			/// </summary>
			/// <value>The level10 complete token.</value>
			public string Level10CompleteToken {
				get{ return GetEventToken(TrackerEvent.Level10Complete); }
				set{ AddEvent(TrackerEvent.Level10Complete, value); }
			}

			/// <summary>
			/// Set to true to enable event buffering on the client.
			/// </summary>
			public bool EventBufferingEnabled;
			
			/// <summary>
			/// Should send in background.
			/// </summary>
			/// <value><c>true</c> if send in background; otherwise, <c>false</c>.</value>
			/// <remarks>(Indicates if the plugin is able to listen to async responses in the background - iOS only)</remarks>
			public bool SendInBackground;
			
			/// <summary>
			/// The using purchase verification.
			/// Indicates if the purchase verification is enabled.
			/// </summary>
			public bool UsingPurchaseVerification;
			private Wellezo.Core.ZLogger.Logger optionsLog = new Wellezo.Core.ZLogger.Logger(typeof(AdjustOptions));

			#endregion Public Properties
			
			#region Constructors

			public AdjustOptions(string appToken)
			{
				AppToken = appToken;
				events = new Dictionary<string, string>();
			}
			
			#endregion Constructors

			#region Public Functions

			/// <summary>
			/// Add a custom event to the initialization options.
			/// </summary>
			/// <param name="eventName">The name of the custom event.  This name will be logged in the Games Data Warehouse.</param>
			/// <param name="eventToken">The custom evnet token provided by the partner network team.</param>
			public void AddCustomEvent(string eventName, string eventToken)
			{
				// The match is exact and case-sensitive: "Purchase" is rejected while "purchase"
				// is accepted as a separate custom event. A rejected name logs an error and adds
				// nothing.
				if(Array.IndexOf(Enum.GetNames(typeof(TrackerEvent)), eventName ) != -1)
				{
					optionsLog.Error("Event \""+eventName+"\" conflicts with a predefined Tracker event. Please specify the event token for this event through the provided property.");
					return;
				}
				AddEvent(eventName, eventToken);
			}
			
			/// <summary>
			/// Get the token for a given event name.
			/// </summary>
			/// <param name="eventName">The name of the event that is to be evaluated.</param>
			/// <returns>The token that is associated with event (for adjust).</returns>
			public string GetEventToken(string eventName)
			{
				string eventToken;
				// For an unknown name TryGetValue leaves eventToken null, so the caller gets null
				// rather than an exception. A null eventName throws ArgumentNullException.
				events.TryGetValue(eventName, out eventToken);
				return eventToken;
			}

			/// <summary>
			/// Get the token for a given event name.
			/// </summary>
			/// <param name="eventName">The name of the event that is to be evaluated.</param>
			/// <returns>The token that is associated with event (for adjust).</returns>
			internal string GetEventToken(TrackerEvent trackerEventName)
			{
				return GetEventToken(trackerEventName.ToString());
			}
			
			/// <summary>
			/// Determines if there is an event definition for the specified event name.
			/// </summary>
			/// <returns>True if event token definition exists, otherwise false.</returns>
			/// <param name="eventName">The event name.</param>
			public bool HasEventDefinition(string eventName)
			{
				// This is true even when the stored token is null, since a null token can still be
				// added.
				return events.ContainsKey(eventName);
			}
			#endregion Public Functions
			
			#region Private Functions

			private void AddEvent(string eventName, string eventToken)
			{
				// The first definition wins. A duplicate is logged together with the kept token
				// and otherwise ignored.
				if(events.ContainsKey(eventName))
				{
					optionsLog.Error("Event \""+eventName+"\" has already been defined with token \""+ events[eventName] +"\". Event tokens can only be set once. The event will keep its already configured definition."); 
					return;
				}
				events.Add(eventName, eventToken);
			}
			private void AddEvent(TrackerEvent trackerEventName, string eventToken)
			{
				AddEvent(trackerEventName.ToString(), eventToken);
			}
			
			/// <summary>
			/// Creates a deep clone of the options for this object.
			/// </summary>
			/// <returns>
			/// The deep clone of the options for this object.
			/// </returns>
			public AdjustOptions DeepClone()
			{
				// The copied dictionary replaces the empty one the constructor made. The tokens
				// are immutable strings, so copying the dictionary is enough to keep the clone's
				// events independent.
				return new AdjustOptions(AppToken)
				{
					EventBufferingEnabled = EventBufferingEnabled,
					events = new Dictionary<string, string>(events)
				};
			}
			
			#endregion Private Functions
		}
		#endregion AdjustOption Class
	}
}
