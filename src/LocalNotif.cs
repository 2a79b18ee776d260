using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;

// Model to provide consumers with information about a push notification.
// Used to provide the tweakables needed to create all types of notifications,
// whether they be Wellezo-default, or custom.

public class LocalNotif
{
		// Keys used in client-server summary object communications.
		public const string kSummaryObjectFieldUniqueId = "UniqueId";
		public const string kSummaryObjectFieldTier = "Tier";
		public const string kSummaryObjectFieldMessage = "Message";
		public const string kSummaryObjectFieldTriggerTimeSeconds = "TriggerTimeSeconds";
		public const string kSummaryObjectFieldTrackerCategory = "TrackerCategory";
		public const string kSummaryObjectFieldTrackerSubCategory = "TrackerSubCategory";
		public const string kSummaryObjectFieldCreativeId = "CreativeId";
		public const string kSummaryObjectFieldTrackerFamily = "TrackerFamily";
		public const string kSummaryObjectFieldHash = "Hash";
		
		// IMPORTANT!  UniqueId must be unique for any iOS device.
		public readonly string        UniqueId;							
	
	
		// The message displayed to the user.
		public readonly string        Message;							

		// Time, in seconds, since 1970.
		public readonly long        TriggerTimeSeconds;
		
		// Optional
		public string 		        CreativeId;							// Unique identifier that corresponds to the creative within
																		// the message.  If more than one message is in the same
																		// communication, but has a different creative within, they
																		// can have the same CreativeId.
		public string 		        TrackCategory;						// Up to service to use.
		public string 		        TrackSubCategory;					// Up to service to use.
		public string 		        TrackFamily;						// Up to service to use.
		
		// Optional; if provided, overrides the default Tier hash.  Used in cases like edicts, where we only ever want
		// one edict notif scheduled.  Having the hash contain only static data, such as in this example, will
		// ensure that the same notif can be registered multiple times, without dupes.  In a situation where the
		// hash would contain data that is potentially dynamic between registrations, this override is needed.
		public readonly string 		          Hash;								// Class or service specific hash of data.
		
		public readonly int		Tier;

		/// <summary>
		/// The tiers called by name; the others are given by number. Re-engagement notices, days ahead,
		/// go in the last tier of LocalNotificationManager's tables: no count limit, an 18-hour floor.
		/// </summary>
		public enum MessageTier
		{
			ReEngagement = 9
		}

		// In situations where there are multiple different notifs of the same type that show up in the same bar at the same time,
		// we need to make one Android notification for each, so that they do not overwrite each other.  Generate a new unique
		// one every time so that we don't infringe on push id space needed by iOS.
		private readonly int			androidNotifId;
		private static int androidUniqueId = 1;

		/// <summary>
		/// Only the first four arguments are required; tracking fields and the hash may stay null.
		/// </summary>
		public LocalNotif(string uniqueId, int tier, string message, long triggerTimeSeconds, string category = null, string subcategory = null, string creativeId = null, string family = null, string hash = null)
		{
				UniqueId = uniqueId;
				Tier = tier;
				Message = message;
				TriggerTimeSeconds = triggerTimeSeconds;

				TrackCategory = category;
				TrackSubCategory = subcategory;
				CreativeId = creativeId;
				TrackFamily = family;

				// When no hash is given, it is derived from id, trigger time and message, so
				// re-registering identical data yields the same value. Four hex digits is only a
				// minimum width, and string hash codes can differ between runtimes, so this value
				// suits one process, not comparison with a stored copy.
				Hash = hash ?? (UniqueId + WellezoConvert.ToStringInvariant(TriggerTimeSeconds) + Message).GetHashCode().ToString("X4");

				// The static counter is shared by every instance and is never reset or locked, so
				// ids grow for the life of the process and assume construction on one thread.
				androidNotifId = androidUniqueId++;
		}

		public void Queue(int counter = 0)
		{
				WellezoLocalNotifications.UILocalNotification nl = new WellezoLocalNotifications.UILocalNotification();
				nl.firedateunixts = WellezoConvert.ToStringInvariant(TriggerTimeSeconds);
				nl.alertBody = Message;
				nl.userInfo = new Dictionary<string, string>();
				// Null tracking fields become empty strings in userInfo, since the key-value
				// payload carries no null.
				nl.userInfo.Add(kSummaryObjectFieldUniqueId, UniqueId ?? string.Empty);
				nl.userInfo.Add(kSummaryObjectFieldTrackerCategory, TrackCategory ?? string.Empty);
				nl.userInfo.Add(kSummaryObjectFieldTrackerSubCategory, TrackSubCategory ?? string.Empty);
				nl.userInfo.Add(kSummaryObjectFieldCreativeId, CreativeId ?? string.Empty);
				nl.userInfo.Add(kSummaryObjectFieldTrackerFamily, TrackFamily ?? string.Empty);
				nl.alertTitle = ZLoc.T("App", "ln_AppTitle");
				nl.ticker = ZLoc.T("App", "ln_AppTitle");	
								
				// Android id comes from the per-instance counter, not UniqueId, so two notifs
				// sharing a UniqueId still get separate Android entries.
				nl.id = WellezoConvert.ToStringInvariant(androidNotifId);
				nl.alertLaunchImage = "notification_icon";
				WellezoLocalNotifications.QueueNotification(nl);
		}

		// This function covers loc for Item names, and loc for how many items in the notif string
		public static string LocHelper(string appKey, params string[] itemKeys)
		{
				/// Item names
				var args = new Dictionary<string, object>();
				for (int i = 0; i < itemKeys.Length; i++)
				{
						// Loc args are numbered from one, so the first item is "item1". Each key
						// is looked up as "<key>_name" in the Item table.
						args.Add("item" + (i+1), ZLoc.TK("Item", itemKeys[i] + "_name"));
				}
				/// how many items in the notif string
				switch(itemKeys.Length)
				{
						// An empty list uses the singular string, with no item args supplied.
						case 0:
						case 1:
								appKey += "_one";
								break;
						case 2:
								appKey += "_two";
								break;
						// Three or more items all use "_multi", so that string may only reference
						// item1 and item2, or however many args it can count on.
						default:
								appKey += "_multi";
								break;
				}
	
				return ZLoc.T("App", appKey, args);
		}

		/// <summary>
		/// Holds the same fields, under the same keys, that GetLocalNotifFromSummaryObject reads
		/// back.
		/// </summary>
		public Dictionary<string, object> GetSummaryObject()
		{
				return new Dictionary<string, object>
				{
						{ kSummaryObjectFieldUniqueId, UniqueId },
						{ kSummaryObjectFieldTier, Tier },
						{ kSummaryObjectFieldMessage, Message },
						{ kSummaryObjectFieldTriggerTimeSeconds, TriggerTimeSeconds },
						{ kSummaryObjectFieldTrackerCategory, TrackCategory },
						{ kSummaryObjectFieldTrackerSubCategory, TrackSubCategory },
						{ kSummaryObjectFieldCreativeId, CreativeId },
						{ kSummaryObjectFieldTrackerFamily, TrackFamily },
						{ kSummaryObjectFieldHash, Hash },
				};
		}

		/// <summary>
		/// Missing keys fall back to empty id and message, tier 0 and time 0. The stored Hash is
		/// passed on, so a restored notif keeps its hash rather than recomputing it.
		/// </summary>
		public static LocalNotif GetLocalNotifFromSummaryObject(Dictionary<string, object> dict)
		{
				return new LocalNotif(
						dict.GetOrDefault(kSummaryObjectFieldUniqueId, string.Empty),
						dict.GetOrDefault(kSummaryObjectFieldTier, 0),
						dict.GetOrDefault(kSummaryObjectFieldMessage, string.Empty),
						dict.GetOrDefault(kSummaryObjectFieldTriggerTimeSeconds, 0L),
						dict.GetOrDefault<string>(kSummaryObjectFieldTrackerCategory, null), 
						dict.GetOrDefault<string>(kSummaryObjectFieldTrackerSubCategory, null), 
						dict.GetOrDefault<string>(kSummaryObjectFieldCreativeId, null), 
						dict.GetOrDefault<string>(kSummaryObjectFieldTrackerFamily, null), 
						dict.GetOrDefault<string>(kSummaryObjectFieldHash, null)
				);
		}

		public override string ToString()
		{
				return UniqueId;
		}
}
