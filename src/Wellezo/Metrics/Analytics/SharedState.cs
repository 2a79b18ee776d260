/*
 * Holds the state that analytics components share. This includes settings, the track and log
 * facades, preferences, device details read once at construction, and mutable session state such
 * as the session id, offline flag, start flag, game phase and user data. Components call
 * CheckStarted to refuse work until HasStarted is set, and read UtcNow for a replaceable clock.
 * They route errors through LogError so that EnableLoggerError can silence them. They call
 * FillBuilder to stamp a log builder with the common fields before handing it to the log facade.
 */
using System;

using Wellezo;
using Wellezo.Core;
using Wellezo.Core.Util;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.ZLogger;
using Wellezo.Metrics.Analytics.ExternalFacades;


namespace Wellezo.Metrics.Analytics
{
    public class SharedState : IDisposable
    {
        public readonly AnalyticsSettings Settings;

        // this member is filled externally
        public Func<DateTime> UtcNowFunction;

        internal readonly TrackServiceBase TrackServiceFacade;
        internal readonly PreferencesBase Preferences;

        /// <summary>
        /// Read from DeviceInfo once in the constructor. These fields are readonly, so later reads
        /// of them return the values captured then.
        /// </summary>
        internal readonly string CachedDeviceModel;
        internal readonly ClientId CachedClientId;
        internal readonly double CachedDeviceMemoryMB;
        internal readonly string CachedCarrierName;

        // Whether or not Logging Errors happen to Logger - enabled by default
        public bool EnableLoggerError = true;

        /// <summary>
        /// This class never sets IsOffline, SessionId or HasStarted. It only reads SessionId in
        /// FillBuilder and HasStarted in CheckStarted.
        /// </summary>
        internal bool IsOffline;
        internal string SessionId;
        internal bool HasStarted;
        private GamePhase mCurrentGamePhase;
        /// <summary>
        /// Never null, because the setter replaces null with an empty string before storing it.
        /// </summary>
        private string mCurrentUserData = string.Empty;
        private bool mDisposed;

        public SharedState(AnalyticsSettings settings, TrackServiceBase trackService, PreferencesBase preferences)
        {
            this.Settings = settings;
            this.TrackServiceFacade = trackService;
            this.Preferences = preferences;
            this.CachedDeviceModel = Wellezo.Core.UnityUtil.DeviceInfo.DeviceModel;
            this.CachedClientId = Wellezo.Core.UnityUtil.DeviceInfo.ClientId;
            this.CachedDeviceMemoryMB = Wellezo.Core.UnityUtil.DeviceInfo.DeviceMemoryMB;
            this.CachedCarrierName = Wellezo.Core.UnityUtil.DeviceInfo.CarrierName;
        }

        public void Dispose()
        {
            // Only sets a flag. A second call returns early, and no owned object is released.
            if (this.mDisposed)
            {
                return;
            }
            mDisposed = true;
        }

        internal GamePhase CurrentGamePhase
        {
            get { return this.mCurrentGamePhase; }
            set { this.mCurrentGamePhase = value; }
        }

        internal string CurrentUserData
        {
            get { return this.mCurrentUserData; }
            set { this.mCurrentUserData = value ?? String.Empty; }
        }

        internal DateTime UtcNow
        {
            get
            {
                // On the first read with no clock assigned, the DateTime.UtcNow default is stored,
                // so later reads skip this step. A caller can assign UtcNowFunction beforehand to
                // control the time that is returned.
                if (null == this.UtcNowFunction)
                {
                    this.UtcNowFunction = GetUtcNowDefaultFunction;
                }

                return this.UtcNowFunction();
            }
        }

        private static DateTime GetUtcNowDefaultFunction()
        {
            return DateTime.UtcNow;
        }

        internal LogServiceBase LogServiceFacade
        {
            // Read through from Settings on every access, so a facade replaced in the settings
            // object is picked up.
            get { return this.Settings.LogServiceFacade; }
        }

        /// <summary>
        /// Returns true once HasStarted is set. Otherwise it logs methodName in the error, if
        /// logging is enabled, and returns false so the caller can bail out.
        /// </summary>
        internal bool CheckStarted(string methodName)
        {
            if (this.HasStarted)
                return true;

            if (EnableLoggerError)
                Log<SharedState>.Error("{0}() has been called before OnAppStarted().", methodName);

            return false;
        }

        /// <summary>
        /// If Logger error is enabled, this function should only exist in this class.
        /// This enables easier Logger suppression.
        /// </summary>
        /// <param name="errorText">Text to log to Logger</param>
        internal void LogError(string errorText)
        {
            if (EnableLoggerError)
                Log<SharedState>.Error(errorText);
        }

        /// <summary>
        /// If Logger error is enabled, this function should only exist in this class.
        /// This enables easier Logger suppression.
        /// </summary>
        /// <param name="errorText">Text to log to Logger</param>
        /// <param name="parameters">Text parameter part</param>
        internal void LogError(string errorText, params object[] parameters)
        {
            if (EnableLoggerError)
                Log<SharedState>.ErrorParams(errorText, parameters);
        }

        /// <summary>
        /// Builds the phase label. A phase whose invariant string is "Menu" with user data "shop"
        /// gives "Menu-shop", while null or empty user data gives just "Menu".
        /// </summary>
        internal string GetCurrentGamePhase(GamePhase phase, string userData)
        {
            var text = WellezoConvert.ToStringInvariant(phase);
            if (false == string.IsNullOrEmpty(userData))
                text += ("-" + userData);
            return text;
        }

        internal void FillBuilder(LogBuilderBase builder)
        {
            this.FillBuilder(builder, this.mCurrentGamePhase, this.mCurrentUserData);
        }

        /// <summary>
        /// Fills every shared builder field except Category, which the caller must set. Memory
        /// usage is sampled live on each call, while the device fields come from the values cached
        /// at construction.
        /// </summary>
        internal void FillBuilder(LogBuilderBase builder, GamePhase gamePhase, string userData)
        {
            builder.GamePhase = this.GetCurrentGamePhase(gamePhase, userData);
            builder.AppVersion = this.Settings.AppVersion;
            builder.MemoryUsageMB = Wellezo.Core.UnityUtil.DeviceInfo.CurrentMemoryMB;
            builder.SessionId = this.SessionId;
            builder.DeviceModel = this.CachedDeviceModel;
            builder.ClientId = this.CachedClientId;
            builder.DeviceMemoryMB = this.CachedDeviceMemoryMB;
            builder.CarrierName = this.CachedCarrierName;
        }
    }

    public abstract class TrackSoxServiceBase
    {
    }
}
