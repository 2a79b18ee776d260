/*
 * Sends local-notification requests on Android to a Java bridge class through Unity's JNI
 * wrappers. A notification is filled in as a UILocalNotification struct, turned into a dictionary
 * keyed by LocalNotificationKeys, and serialized to JSON. That JSON goes with the current Unity
 * activity to the bridge's static _QueueLocalNotification method. Clearing, cancelling and badging
 * follow the same path: a public static method, a private underscore wrapper, a thread attach to
 * the Java VM, then a static call on the bridge. The Unity player class, current activity and
 * bridge object are static fields created once when the type initializes, and every call shares
 * them.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Dravalin;
using System.Collections.Generic;
using System.Collections;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// As the name implies, Wellezo Local-Notifications provides local-notification support to Unity's push-notifications.
	///
	/// The current feature set includes: <br />
	///
	/// - Queue local-notifications to be triggered at specific intervals.<br />
	///
	/// - Set sound, badge to be attached with notifications.<br />
	/// </summary>
	public class WellezoLocalNotifications
	{
		/// <summary>
		/// The private constructor stops instances from being made, since every member is used
		/// statically.
		/// </summary>
		private WellezoLocalNotifications()
		{
		}

		/// <summary>
		/// Holds one notification's settings. Nearly every value, including the fire time and badge
		/// number, is a string passed through unchanged, so this code neither parses nor validates
		/// them.
		/// </summary>
		public struct UILocalNotification
		{
			[ZSerializedValue]
			public string firedateunixts;

			[ZSerializedValue]
			public string timezone;

			[ZSerializedValue]
			public string repeatInterval;

			[ZSerializedValue]
			public string repeatCalendar;


			[ZSerializedValue]
			public string alertBody;

			[ZSerializedValue]
			public string alertTitle;

			[ZSerializedValue]
			public string alertAction;

			[ZSerializedValue]
			public bool hasAction;

			[ZSerializedValue]
			public string alertLaunchImage;

			[ZSerializedValue]
			public string applicationIconBadgeNumber;

			[ZSerializedValue]
			public string soundName;

			[ZSerializedValue]
			public string groupName;

			[ZSerializedValue]
			public string ticker;

			[ZSerializedValue]
			public string id;

			/// <summary>
			/// Sent only when non-null and holding at least one entry.
			/// </summary>
			[ZSerializedValue]
			public Dictionary<string, string> userInfo;


			/// <summary>
			/// Copies the notification's fields into a dictionary keyed by LocalNotificationKeys
			/// for the native side.
			/// </summary>
			public Dictionary<string, object> ToDictionary()
			{
				Dictionary<string, object> json = new Dictionary<string, object>();
				
				// hasAction is always added, converted to a string by WellezoConvert, so even a
				// default struct produces a one-key dictionary.
				json.Add(LocalNotificationKeys.kHasAction, WellezoConvert.ToStringInvariant((object)this.hasAction));

				// Each optional string is added only when non-null and non-empty. For example, a
				// notification with just alertBody and id set gives three keys: hasAction,
				// alertBody and id.
				if(!string.IsNullOrEmpty(this.firedateunixts))
				{
					json.Add(LocalNotificationKeys.kFiredateunixts, this.firedateunixts);
				}

				if(!string.IsNullOrEmpty(this.timezone))
				{
					json.Add(LocalNotificationKeys.kTimezone, this.timezone);
				}

				if(!string.IsNullOrEmpty(this.repeatInterval))
				{
					json.Add(LocalNotificationKeys.kRepeatInterval, this.repeatInterval);
				}

				if(!string.IsNullOrEmpty(this.repeatCalendar))
				{
					json.Add(LocalNotificationKeys.kRepeatCalendar, this.repeatCalendar);
				}

				if(!string.IsNullOrEmpty(this.alertAction))
				{
					json.Add(LocalNotificationKeys.kAlertAction, this.alertAction);
				}

				if(!string.IsNullOrEmpty(this.applicationIconBadgeNumber))
				{
					json.Add(LocalNotificationKeys.kApplicationIconBadgeNumber, this.applicationIconBadgeNumber);
				}

				if(!string.IsNullOrEmpty(this.alertBody))
				{
					json.Add(LocalNotificationKeys.kAlertBody, this.alertBody);
				}
				
				if(!string.IsNullOrEmpty(this.alertLaunchImage))
				{
					json.Add(LocalNotificationKeys.kAlertLaunchImage, this.alertLaunchImage);
				}

				if(!string.IsNullOrEmpty(this.soundName))
				{
					json.Add(LocalNotificationKeys.kSoundName, this.soundName);
				}

				if(!string.IsNullOrEmpty(this.groupName))
				{
					json.Add(LocalNotificationKeys.kGroupName, this.groupName);
				}

				if(!string.IsNullOrEmpty(this.alertTitle))
				{
					json.Add(LocalNotificationKeys.kAlertTitle, this.alertTitle);
				}

				if(!string.IsNullOrEmpty(this.ticker))
				{
					json.Add(LocalNotificationKeys.kTicker, this.ticker);
				}

				if(!string.IsNullOrEmpty(this.id))
				{
					json.Add(LocalNotificationKeys.kId, this.id);
				}

				if(this.userInfo != null && this.userInfo.Count > 0)
				{
					json.Add(LocalNotificationKeys.kUserInfo, this.userInfo);
				}

				return json;
			}

			public string ToJson()
			{
				// The dictionary, including any nested userInfo dictionary, becomes the single
				// string that the bridge's queue method takes.
				return ZMiniJSON.Json.Serialize(this.ToDictionary());
			}

		};

		/// <summary>
		/// Static initializers run in textual order when the class is first used, so unityPlayer
		/// exists before currentActivity reads its static field from it.
		/// </summary>
		private static AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		private static AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		/// <summary>
		/// These names are the JSON keys written by ToDictionary, so renaming one changes what the
		/// Java side receives.
		/// </summary>
		public static class LocalNotificationKeys
		{
			public static readonly string kFiredateunixts = "firedateunixts";
			public static readonly string kTimezone = "timezone";

			public static readonly string kRepeatInterval = "repeatInterval";
			public static readonly string kRepeatCalendar = "repeatCalendar";

			public static readonly string kAlertBody = "alertBody";
			public static readonly string kAlertTitle = "alertTitle";
			public static readonly string kAlertAction = "alertAction";
			public static readonly string kHasAction = "hasAction";
			public static readonly string kAlertLaunchImage = "alertLaunchImage";
			public static readonly string kApplicationIconBadgeNumber = "applicationIconBadgeNumber";
			public static readonly string kSoundName = "soundName";
			public static readonly string kGroupName = "groupName";
			public static readonly string kTicker = "ticker";
			public static readonly string kUserInfo = "userInfo";
			public static readonly string kId = "id";
		};

		/// <summary>
		/// Built once at type initialization and reused by every wrapper below.
		/// </summary>
		private static AndroidJavaObject WellezoLocalNotificationBridge = new AndroidJavaObject("com.wellezo.LocalNotification.WellezoLocalNotification");
		
		/// @cond hide_from_doxygen
		private static void _QueueLocalNotification(String localNotificationString)
		{
			// Attach thread

			JavaVM.AttachCurrentThread();
			// The current activity is the first argument of every bridge call, followed by that
			// call's own arguments; here the JSON string carries the whole notification.
			WellezoLocalNotificationBridge.CallStatic("_QueueLocalNotification", new object[]{currentActivity, localNotificationString});
		}

		private static void _ScheduleNotifications()
		{
			
		}

		private static void _DonotDisturb(string startTime, string endTime)
		{
			
		}

		private static void _ClearNotifications()
		{
			// Attach thread
			JavaVM.AttachCurrentThread();
			// The thread attach above lets this JNI call run from a thread other than the one that
			// started the Java VM.
			WellezoLocalNotificationBridge.CallStatic("_ClearNotifications", new object[]{currentActivity});
		}

		private static void _CancelAllLocalNotifications()
		{
			// Attach thread
			JavaVM.AttachCurrentThread();
			WellezoLocalNotificationBridge.CallStatic("_CancelAllLocalNotifications", new object[]{currentActivity});
		}

		private static void _CancelLocalNotifications(string ids)
		{
			// Attach thread
			JavaVM.AttachCurrentThread();
			// ids goes across as a single string, and this code does not split it into separate
			// ids.
			WellezoLocalNotificationBridge.CallStatic("_CancelLocalNotifications", new object[]{currentActivity, ids});
		}
		
		private static void _EnableBadging(bool enable)
		{
			// Attach thread
			JavaVM.AttachCurrentThread();
			// The bool is boxed into the argument array and passed by Unity's JNI layer as a Java
			// boolean.
			WellezoLocalNotificationBridge.CallStatic("_EnableBadging", new object[]{currentActivity, enable});
		}

		/// <summary>
		/// The struct is copied in by value and serialized at once, so later changes to the
		/// caller's copy do not reach the queued notification.
		/// </summary>
		public static void QueueNotification(UILocalNotification localnotification)
		{
			String localNotificationString = localnotification.ToJson();
			_QueueLocalNotification(localNotificationString);
		}

		public static void ScheduleNotifications()
		{
			_ScheduleNotifications();
		}
		
		public static void DonotDisturb(string startTime, string endTime)
		{
			_DonotDisturb(startTime, endTime);
		}
		
		/// @endcond 

		/// <summary>
		/// Clears the device wide badge count and clears notification center for a clean start.
		/// </summary>
		public static void ClearNotifications()
		{
			_ClearNotifications();
		}

		/// <summary>
		/// Cancels all currently pending local notifications.
		/// </summary>
		public static void CancelAllLocalNotifications()
		{
			_CancelAllLocalNotifications();
		}

		/// <summary>
		/// Forwards ids as given. Pending notifications not named in it are left scheduled, unlike
		/// CancelAllLocalNotifications.
		/// </summary>
		public static void CancelLocalNotifications(string ids)
		{
			_CancelLocalNotifications(ids);
		}

		public static void EnableBadging(bool enable)
		{
			_EnableBadging(enable);
		}
	};
}
