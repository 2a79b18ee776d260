using System;
using Wellezo.Metrics.Analytics.ExternalFacades;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// Settings container for commonly used parameters when initializes AnalyticsService.
    /// </summary>
    public class AnalyticsSettings
    {
        /// <summary>
        /// Readonly fields, set only by the constructors, so AppId and AppVersion cannot change
        /// after the settings object is created.
        /// </summary>
        public readonly string AppId;
        public readonly string AppVersion;

        /// <summary>
        /// Create a new instance
        /// </summary>
        /// <param name="appId">Application ID</param>
        /// <param name="appVersion">Application version</param>
        /// <param name="isOffline">True starts session in offline mode</param>
        /// <param name="environment">Empty value will default it to Production environment</param>
        /// <param name="trackNonCritical">REQUIRED TO ENABLE HIGH-FREQUENCY EVENTS. Allow tracking non-critical events. Optional - default to true</param>
        [Obsolete("Use the Builder class instead.")]
        public AnalyticsSettings(string appId, string appVersion, bool isOffline, Environment environment, bool trackNonCritical = true)
        {
            // The obsolete public constructor leaves LogServiceFacade null. Settings created this
            // way therefore have logging disabled unless ObsoleteLogServiceFacade is assigned
            // afterwards.
            AppId = appId;
            AppVersion = appVersion;
            IsOffline = isOffline;
            Environment = environment;
            TrackNonCritical = trackNonCritical;
        }

        /// <summary>
        /// Private constructor used only by Builder.Build. The other properties are filled by the
        /// object initializer there, which works because their setters are private to this class.
        /// </summary>
        private AnalyticsSettings(string appId, string appVersion)
        {
            AppId = appId;
            AppVersion = appVersion;
        }

        /// <summary>
        /// True if session initialized while user is offline, otherwise false
        /// </summary>
        public bool IsOffline { get; private set; }

        /// <summary>
        /// Current game environment
        /// </summary>
        public Environment Environment { get; private set; }

        /// <summary>
        /// Allow tracking non-critical events. Optional - default to true
        /// </summary>
        [Obsolete("Use TrackNonCritical instead.")]
        public bool TrackAll { get { return TrackNonCritical; } }

        /// <summary>
        /// Allow tracking non-critical events. Optional - default to true
        /// </summary>
        public bool TrackNonCritical { get; private set; }

        /// <summary>
        /// Logging service instance, leave null to disable logging
        /// </summary>
        public LogServiceBase LogServiceFacade { get; private set; }

        /// <summary>
        /// Logging service instance, leave null to disable logging
        /// </summary>
        [Obsolete("Use LogServiceFacade")]
        public LogServiceBase ObsoleteLogServiceFacade
        {
            // Reads and writes the same backing property as LogServiceFacade, so both names always
            // refer to one logging instance.
            get
            {
                return LogServiceFacade;
            }

            set
            {
                // This setter is the only public way to change the logging service after
                // construction. Because of it, a settings object is not fully immutable.
                LogServiceFacade = value;
            }
        }

        /// <summary>
        /// Settings builder helper class.
        /// </summary>
        /// <example>
        /// var settings = new AnalyticsSettings.Builder("game_id","1.0.0")
        /// {
        ///     IsOffline = true,
        ///     Environment = Environment.Production,
        ///     TrackNonCritical = true,
        ///     LogServiceFacade = null
        /// }.Build();
        /// </example>
        public class Builder
        {
            /// <summary>
            /// The app id and version are the only required inputs. Every other field starts from
            /// the defaults declared below and can be overridden with an object initializer before
            /// Build is called.
            /// </summary>
            public Builder(string appId, string appVersion)
            {
                AppId = appId;
                AppVersion = appVersion;
            }

            public string AppId;
            public string AppVersion;

            /// <summary>
            /// Defaults to false, so a session starts online unless the caller opts in to offline
            /// mode.
            /// </summary>
            public bool IsOffline = false;

            /// <summary>
            /// Defaults to Production, matching the rule that an unset environment means
            /// production.
            /// </summary>
            public Environment Environment = Environment.Production;

            /// <summary>
            /// Defaults to true, so non-critical and high-frequency events are tracked unless the
            /// caller turns them off.
            /// </summary>
            public bool TrackNonCritical = true;

            /// <summary>
            /// Null disables logging, as documented on AnalyticsSettings.LogServiceFacade.
            /// </summary>
            public LogServiceBase LogServiceFacade = null;

            /// <summary>
            /// Copies the builder fields into a new settings object at call time. Changing the
            /// builder later does not affect settings already built, and calling Build again
            /// returns a separate instance.
            /// </summary>
            public AnalyticsSettings Build()
            {
                return new AnalyticsSettings(AppId, AppVersion)
                {
                    IsOffline = IsOffline,
                    Environment = Environment,
                    TrackNonCritical = TrackNonCritical,
                    LogServiceFacade = LogServiceFacade,
                };
            }
        }
    }

}
