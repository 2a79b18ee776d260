using System;
using System.Collections.Generic;
using Wellezo.Core.ZLogger;

namespace Wellezo.Metrics.UserAcquisition
{
    /// <summary>
    /// Wellezo UserAcquisition tracker. 
    /// </summary>
    public static class Tracker
    {
        public const string CurrentVersion = "Unity-2.5.0 (hotfix)";
        public const string BundleVersionKey = "UASDK_BundleVersion";
        private static InitializationOptions initOptions = null;
        private static TrackerBase[] trackers = null;

		public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Initialize is called from client side after gameplay sdk is initialized.
        /// </summary>
        /// <param name="options"> Initialization options </param>
        /// <returns> Returns true if client has been initalized, false otherwise. </returns>
		public static bool Initialize(InitializationOptions options, params TrackerBase[] trackerArray)
		{
            // The result is the AND of every tracker's Initialize, but IsInitialized is still set
            // to true below when some tracker returns false.
            bool isInitialized = true;

			if (IsInitialized)
			{
				log.Error("Tracker is already initialized. Please call Tracker.TearDown to initialize it again with new initialization parameters.");
				return false;
			}

            // The caller's options object is stored as is, so later changes to it are seen here.
            // The other overload stores a DeepClone instead.
            initOptions = options;

            // An invalid ZID is only logged. Initialization continues.
            if (!IsValidZID(initOptions.ZID))
            {
                log.Error("Invalid ZID: {0}.", initOptions.ZID);
            }

            // Null entries are dropped. An empty or all-null array leaves no trackers, and every
            // aggregate result then stays true.
            var finalTrackers = new System.Collections.Generic.List<TrackerBase>();
            foreach (var tracker in trackerArray)
            {
                if (tracker != null)
                {
                    finalTrackers.Add(tracker);
                }
            }
            trackers = finalTrackers.ToArray();

            foreach (TrackerBase tracker in trackers)
            {
                isInitialized &= tracker.Initialize(initOptions);
            }

			//The IsInitialized variable has to be set before we call TrackInternalEvent
			IsInitialized = true;
			// AppOpen is sent before CheckGameUpdated, so on an updated build AppOpen always comes
			// before GameUpdated.
			TrackInternalEvent(TrackerEvent.AppOpen, new[] { new System.Collections.Generic.KeyValuePair<string, string>("UASDKVersion", Tracker.CurrentVersion) });
            CheckGameUpdated();
            return isInitialized;
		}

		public static bool Initialize(InitializationOptions options)
		{
            bool isInitialized = true;

			if (IsInitialized)
			{
				log.Error("Tracker is already initialized. Please call Tracker.TearDown to initialize it again with new initialization parameters.");
				return false;
			}

            // Keeps the clone from DeepClone, not the caller's instance. Setting options to null
            // only clears the local parameter.
            initOptions = options.DeepClone();
            options = null;

            if (!IsValidZID(initOptions.ZID))
            {
                log.Error("Invalid ZID: {0}.", initOptions.ZID);
            }

            // This overload always registers exactly one tracker, AdjustTracker, built from
            // initOptions.Adjust.
            trackers = new[]
            {
                (TrackerBase)new AdjustTracker(initOptions.Adjust),
            };

            foreach (TrackerBase tracker in trackers)
            {
                isInitialized &= tracker.Initialize(initOptions);
            }

            //The IsInitialized variable has to be set before we call TrackInternalEvent
            IsInitialized = true;
            TrackInternalEvent(TrackerEvent.AppOpen, new[] { new System.Collections.Generic.KeyValuePair<string, string>("UASDKVersion", Tracker.CurrentVersion) });
            CheckGameUpdated();
            return isInitialized;
		}

		/// <summary>
		/// This method will be called to tear down tracker client. Called at destruction time.
		/// </summary>
		/// <returns>Returns true if client has been reset, false otherwise.</returns>
		public static bool TearDown()
		{
			if (!IsInitialized)
			{
				log.Error("Tracker not initialized. Please call Tracker.Initialize method before other methods.");
                return false;
			}
			// Every tracker is torn down even after one fails. Either way the state below is
			// reset, so Initialize can be called again.
			bool isTornDown = true;
			foreach (TrackerBase tracker in trackers)
			{
				isTornDown &= (tracker.TearDown());
			}
			initOptions = null;
            IsInitialized = false;

			if (isTornDown == true)
			{
			}
			else
			{
				log.Error("TearDown unsuccessful.");
			}
			return isTornDown;
		}

		/// <summary>
		/// Returns true whenever initialized, whatever the trackers do. Tracker results are not
		/// collected.
		/// </summary>
		public static bool OnApplicationPaused()
		{
	        if (!IsInitialized)
	        {
	            return false;
	        }

            foreach (TrackerBase tracker in trackers)
            {
                tracker.OnApplicationPaused();
            }
            return true;
		}

		public static bool OnApplicationResumed()
		{
	        if (!IsInitialized)
	        {
	            return false;
	        }

            foreach (TrackerBase tracker in trackers)
            {
                tracker.OnApplicationResumed();
            }
            return true;
		}

		/// <summary>
		/// Called when a player has completed the FTUE.
		/// </summary>
		/// <returns>Returns true if everything initialized correctly, false otherwise.</returns>
		public static bool OnFTUECompleted()
		{
            if (TrackInternalEvent(TrackerEvent.FTUEComplete))
            {
                return true;
            }

            log.Error("OnFTUECompleted failed.");

			return false;
		}

		/// <summary>
		/// Called when a player has leveled up.
		/// </summary>
		/// <param name="level">The new level for the player.</param>
		/// <returns>Returns true if everything initialized correctly, false otherwise.</returns>
		public static bool OnLeveledUp(string level = "")
		{
            // The default level still sends a "newLevel" parameter, with an empty value.
            KeyValuePair<string, string>[] parameters = new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("newLevel", level) };
            if (TrackInternalEvent(TrackerEvent.LeveledUp, parameters))
            {
                return true;
            }

            log.Error("OnLeveledUp call failed.");

            return false;
		}

		public static bool OnLeveledUp(int level)
		{
			return OnLeveledUp(level.ToString());
		}

		/// <summary>
		/// The enum member name becomes the event name sent to the trackers.
		/// </summary>
		public static bool TrackOneOffEvent(TrackerEvent Event)
		{
            if (TrackInternalEvent(Event))
            {
                return true;
            }

            log.Error(Event.ToString() + " call failed.");

            return false;
		}

		/// <summary>
		/// Called when a player has completed a tutorial.
		/// </summary>
		/// <param name="tutorialIdentifier">A string identifier for the tutorial that was completed (if one exists).</param>
		/// <returns>Returns true if everything initialized correctly, false otherwise.</returns>
		public static bool OnTutorialCompleted(string tutorialIdentifier)
		{
            System.Collections.Generic.KeyValuePair<string, string>[] parameters = new System.Collections.Generic.KeyValuePair<string, string>[] { new KeyValuePair<string, string>("tutorialIdentifier", tutorialIdentifier) };
            if (TrackInternalEvent(TrackerEvent.TutorialComplete, parameters))
            {
                return true;
            }

            log.Error("OnTutorialCompleted call failed.");

            return false;
		}

		/// <summary>
		/// Called when a player has registered for an account.
		/// </summary>
		/// <param name="snid">The social network the player used to register.</param>
		/// <returns>Returns true if everything initialized correctly, false otherwise.</returns>
		public static bool OnRegistration(Legacy.Wellezo.Dravalin.ZDKSNID snid)
		{
            System.Collections.Generic.KeyValuePair<string, string>[] parameters = new System.Collections.Generic.KeyValuePair<string, string>[] { new KeyValuePair<string, string>("registrar", snid.ToString()) };
            if (TrackInternalEvent(TrackerEvent.Registration, parameters))
            {
                return true;
            }

            log.Error("OnRegistration call failed.");

            return false;
		}

		public static bool OnRegistration(string snid)
		{
            // ZDKSNID is tried first, so a name defined in both enums is reported as a ZDKSNID.
            // Each failed conversion logs an error, so a valid RegistrationMethod name still logs
            // one ZDKSNID failure first.
            Legacy.Wellezo.Dravalin.ZDKSNID? dravalinSNId = ConvertToSnid(snid);
            if (dravalinSNId.HasValue)
            {
                return OnRegistration(dravalinSNId.Value);
            }
            else
            {
                RegistrationMethod? registrationMethod = ConvertToRegistrationMethod(snid);
                if (registrationMethod.HasValue)
                {
                    return OnRegistration(registrationMethod.Value);
                }
                else
                {
                    log.Error(snid + " is not a valid social network ID. Registration will not be tracked.");
                    return false;
                }
            }
		}

		public static bool OnRegistration(RegistrationMethod registrationMethod)
		{
            KeyValuePair<string, string>[] parameters = new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("registrar", registrationMethod.ToString()) };
            if (TrackInternalEvent(TrackerEvent.Registration, parameters))
            {
                return true;
            }

            log.Error("OnRegistration call failed.");

            return false;
		}

		/// <summary>
		///   Called when the game has been updated.  Updates are automatically detected over time and this function will only
		///    be called once, when the tracker is initialized after that update.
		/// </summary>
		/// <returns>Returns true if everything initialized correctly, false otherwise.</returns>
		public static bool OnGameUpdated()
		{
            if (TrackInternalEvent(TrackerEvent.GameUpdated))
            {
                return true;
            }

            log.Error("OnGameUpdated call failed.");

			return false;
		}

		/// <summary>
		///   Called to track an in-app purchase
		/// </summary>
		/// <param name="currencyCode">Three-letter ISO currency code</param>
		/// <param name="revenue">The "real world" currency spent</param>
		/// <param name="transactionInfo">An optional TransactionInfo object for iOS</param>
		/// <returns>Returns true if everything initialized correctly, false otherwise.</returns>
		public static bool TrackPurchase(string currencyCode, double revenue, TransactionInfo transactionInfo = null)
		{
			// Only zero revenue is rejected here. The custom-event path does not check currency or
			// revenue at all.
			if (string.IsNullOrEmpty(currencyCode) || revenue == 0)
			{
				log.Error("TrackPurchase call failed. Please provide valid currency and revenue.");
				return false;
			}
            if (TrackInternalEvent(TrackerEvent.Purchase, currencyCode, revenue, transactionInfo))
            {
                return true;
            }

            log.Error("TrackPurchase call failed.");

            return false;
		}

		public static bool TrackPurchase(string currencyCode, decimal revenue, TransactionInfo transactionInfo = null)
		{
			// The decimal is converted to double, so digits beyond double precision are lost.
			return TrackPurchase(currencyCode, (double)revenue, transactionInfo);
		}
		
		/// <summary>
		/// This function should be called when the particular event has been occured.
		/// One such use case is when we want to know how many times people launched the game or when people share an item.
		/// </summary>
		/// <param name="eventName">Name of event that has been triggered</param>
		/// <param name="currencyCode">The ISO currency code of the purchase</param>
		/// <param name="revenue">The "real world" currency spent</param>
		/// <param name="transactionInfo">An optional TransactionInfo object for iOS</param>
		/// <param name="parameters">Additional dictionary of parameters of string key, value pairs.</param>
		/// <returns>Returns true if the event has been successfully tracked, false otherwise.</returns>
		public static bool TrackCustomEvent(string eventName, string currencyCode, double revenue, TransactionInfo transactionInfo = null, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> parameters = null)
		{
            if (TrackInternalEvent(eventName, currencyCode, revenue, transactionInfo, parameters))
            {
                return true;
            }

            log.Error("TrackCustomEvent call failed.");

            return false;
		}

		public static bool TrackCustomEvent(string eventName, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> parameters = null)
		{
			// A plain custom event is tracked with no currency and zero revenue.
			return TrackCustomEvent(eventName, null, 0, null, parameters);
		}

        /// <summary>
        /// Returns a bool indicating if an event definition exists for this particular trackerEvent
        /// </summary>
        /// <param name="eventName">event name</param>
        public static bool HasEventDefinition(string eventName)
        {
            // This depends only on trackers having been set, not on IsInitialized. With zero
            // trackers it returns true.
            if(trackers == null)
            {
                return false;
            }

            bool exists = true;

            foreach(var tracker in trackers)
            {
                exists &= tracker.HasCustomEventDefinition(eventName);
            }

            return exists;
        }

        /// <summary>
        /// A utility function that converts the string to proper ZDKSNID enum
        /// </summary>
        /// <param name="snId">Social network id</param>
        /// <returns>ZDKSNID enum value</returns>
        public static Legacy.Wellezo.Dravalin.ZDKSNID? ConvertToSnid(string snId)
        {
            if (string.IsNullOrEmpty(snId))
            {
                log.Error("Conversion to Snid failed: SnId is null or empty.");
                return null;
            }

            // Enum.IsDefined with a string matches member names exactly and is case-sensitive.
            // Numeric strings are rejected, so Enum.Parse below cannot throw.
            if (!Legacy.Wellezo.Dravalin.ZDKSNID.IsDefined(typeof(Legacy.Wellezo.Dravalin.ZDKSNID), snId))
            {
                log.Error("Conversion to Snid failed: {0} is an invalid registration method.", snId);
                return null;
            }

            var snid = (Legacy.Wellezo.Dravalin.ZDKSNID)Enum.Parse(typeof(Legacy.Wellezo.Dravalin.ZDKSNID), snId);
            return snid;
        }

        public static RegistrationMethod? ConvertToRegistrationMethod(string snId)
        {
            if (string.IsNullOrEmpty(snId))
            {
                log.Error("Conversion to RegistrationMethod failed: SnId is null or empty.");
                return null;
            }

            if (!RegistrationMethod.IsDefined(typeof(RegistrationMethod), snId))
            {
                log.Error("Conversion to RegistrationMethod failed: {0} is an invalid registration method.", snId);
                return null;
            }

            var snid = (RegistrationMethod)Enum.Parse(typeof(RegistrationMethod), snId);
            return snid;
        }

        private static void CheckGameUpdated()
        {
            // Without a bundle version, update tracking is skipped and nothing is stored.
            if(string.IsNullOrEmpty(initOptions.GameBundleVersion))
            {
                return;
            }

            var storedVersion = UnityEngine.PlayerPrefs.GetString(BundleVersionKey, null);
            // On the first run no version is stored yet. The current version is saved without
            // reporting GameUpdated, so only a later version change counts as an update.
            if (storedVersion == initOptions.GameBundleVersion)
            {
                // version has not changed since last init
                return;
            }
            else if(!string.IsNullOrEmpty(storedVersion))
            {
                // version has changed, track that game has been updated
                OnGameUpdated();
            }

            // save off latest version
            UnityEngine.PlayerPrefs.SetString(BundleVersionKey, initOptions.GameBundleVersion);
        }

        private static bool TrackInternalEvent(string eventName, string currencyCode, double revenue, TransactionInfo transactionInfo = null, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> parameters = null)
        {
            // Callers such as Initialize rely on this check, which is why IsInitialized must be
            // true before AppOpen is sent.
            if (!IsInitialized)
            {
                log.Error("Tracker not initialized. Please call Tracker.Initialize method before other methods.");
                return false;
            }

            if (string.IsNullOrEmpty(eventName))
            {
                log.Error("TrackCustomEvent call failed. Please provide a valid event name.");
                return false;
            }

            bool retVal = true;
            // &= does not short-circuit, so every tracker receives the event even after one
            // reports failure.
            foreach(var tracker in trackers)
            {
                retVal &= tracker.TrackEvent(eventName, currencyCode, revenue, transactionInfo, parameters);
            }
            return retVal;
        }

        private static bool TrackInternalEvent(TrackerEvent trackerEvent, System.Collections.Generic.KeyValuePair<string, string>[] parameters = null)
        {
            // The TrackerEvent member name is the wire event name. Renaming a member changes what
            // is reported.
            return TrackInternalEvent(trackerEvent.ToString(), null, 0, null, parameters);
        }

        private static bool TrackInternalEvent(TrackerEvent trackerEvent, string currencyCode, double revenue, TransactionInfo transactionInfo = null, System.Collections.Generic.KeyValuePair<string, string>[] parameters = null)
        {
            return TrackInternalEvent(trackerEvent.ToString(), currencyCode, revenue, transactionInfo, parameters);
        }

        static readonly Logger log = new Logger(typeof(Tracker));

        /// <summary>
        /// This function verifies that the ZID is valid.
        /// </summary>
        /// <param name="zid"> The ZID to check validity of. </param>
        /// <returns> True if valid, false if not </returns>
        private static bool IsValidZID(string zid)
        {
            long zidValue = 0;
            if (!long.TryParse(zid, out zidValue))
            {
                return false;
            }

            // Dividing by 10^10 keeps the digits above the lowest ten. For example, "30000000000"
            // gives 3, which is valid. Values below 20000000000, including negative ones, give a
            // base of 1 or less, which is invalid.
            int userBase = (int)(zidValue / 10000000000);

            // Any number from 2 to 4 or 7 to 9 is valid
            return (userBase >= 2 && userBase <= 4) || (userBase >= 7 && userBase <= 9);
        }
    }
}
