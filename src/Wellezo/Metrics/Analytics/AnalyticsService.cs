/*
 * Turns app lifecycle, login, purchase, economy, notification, crash and frame-time calls into
 * analytics events, sending them through the shared state's track or log facade and raising a
 * matching hook for each accepted call. Session start, active and end times and the session id
 * live in fields and are mirrored into preferences, so a later launch can continue a session that
 * ended less than the inactivity window ago or report it as ended. Most public entry points check
 * disposal and that OnAppStarted ran, then finish with a heartbeat that refreshes the stored end
 * time. Frame times are bucketed per phase and user data and periodically reduced to averages and
 * percentiles.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Utils = Wellezo.Core.Util;
using DeviceInfo = Wellezo.Core.UnityUtil.DeviceInfo;
using ScreenInfo = Wellezo.Core.UnityUtil.ScreenInfo;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>Service for the Metrics Analytics API.</summary>
    public class AnalyticsService : AnalyticsServiceBase
    {
        /// <summary>The client version.</summary>
        public const string ClientVersion = "0.0.2";

        /// <summary>Gets or sets UnitTestMode to skip loading native library preferences.</summary>
        public static bool UnitTestMode { get; set; }

        /// <summary>Initializes a new instance of the AnalyticsService class.</summary>
        /// <param name="sharedState"> State of the shared.</param>
        /// <param name="hooks">       The hooks.</param>
        /// <param name="sampler">     The sampler.</param>
        /// <param name="telemetry">   The telemetry.</param>
        public AnalyticsService(SharedState sharedState, AnalyticsHooks hooks,
                                AnalyticsSampler sampler, AnalyticsTelemetry telemetry)
        {
            // The four collaborators are held for the life of the instance: shared state supplies
            // the clock, preferences, settings and facades, while the sampler, hooks and telemetry
            // are consulted by the tracking calls below.
            mSharedState       = sharedState;
            mHooks             = hooks;
            mSampler           = sampler;
            mTelemetry         = telemetry;
            
            // UnitTestMode is static and is read only here, so it has to be set before the service
            // is constructed for the bridge binding to be skipped.
            if (!UnitTestMode)
            {
                // Binding happens once per constructed service; under UnitTestMode it is skipped
                // entirely.
                UserAcquisitionBridge.Bind(mHooks);
            }
        }

        #region Debug Logging
        #pragma warning disable 618
        /// <summary>Gets or sets the LogServiceFacade for debug logging.</summary>
        [Obsolete("Set the LogServiceFacade in Settings instead.")]
        public override Wellezo.Metrics.Analytics.ExternalFacades.LogServiceBase LogServiceWrapper
        {
            // The getter and setter touch different members: reads come from the shared state's
            // LogServiceFacade, while writes go into Settings.ObsoleteLogServiceFacade.
            get
            {
                CheckNotDisposed();
                return mSharedState.LogServiceFacade;
            }
            set
            {
                CheckNotDisposed();
                mSharedState.Settings.ObsoleteLogServiceFacade = value;
            }
        }
        #pragma warning restore 618
        #endregion

        #region Debug Stats Gathering

        /// <summary>Gets the shared state.</summary>
        public SharedState SharedState
        {
            // Returns the same SharedState instance used internally and skips the disposal check,
            // so it can still be read after Dispose.
            get { return mSharedState; }
        }

        #endregion

        #region Metrics Analytics API

        #region When starting App

        /// <summary>OnAppStarted.</summary>
        public override bool OnAppStarted()
        {
            CheckNotDisposed();

            // HasStarted blocks a second start; only OnAppShutdown clears it, which is what allows
            // a start, shutdown, start sequence on one instance.
            if (mSharedState.HasStarted)
            {
                mSharedState.LogError("OnAppStarted() has been called twice.");
                return false;
            }

            // The load accumulator is zeroed before any session work; together with
            // mLastStartLoadTimeUtc and mLoadType set further down it defines the cold boot load
            // reported by the first OnStartInteractive.
            mLoadTimeAccumulatedInSeconds = 0;
            // ChangeState also stamps mLastStateTimeUtc, the baseline that InternalOnAppResumed
            // later compares against the inactivity window.
            ChangeState(GameState.StartedApp);

            mSharedState.HasStarted = true;

            // One 'now' is reused for the inactivity test and for seeding the telemetry and FPS
            // timers below, so all of them agree on the start instant.
            DateTime nowUtc = mSharedState.UtcNow;
            bool startNewSession = true;

            // get previous session information
            int prevPotentialEndUtcTimestamp =
                mSharedState.Preferences.GetInt(PrefsPreviousEndUtcTimestampKey, 0);

            // A stored end timestamp of 0, the GetInt default for an absent key, means no previous
            // session was recorded, so the whole restore block is skipped and a new session
            // starts.
            if (0 != prevPotentialEndUtcTimestamp)
            {
                int prevPotentialStartUtcTimestamp =
                    mSharedState.Preferences.GetInt(PrefsPreviousStartUtcTimestampKey, 0);
                int prevPotentialActiveUtcTimestamp =
                    mSharedState.Preferences.GetInt(PrefsPreviousActiveUtcTimestampKey, 0);
                // Without a stored session id nothing can be ended or continued, but the stored
                // keys are still deleted after this block.
                string prevSessionId = mSharedState.Preferences.GetString(PrefsPreviousSessionIdKey, string.Empty);

                if (!string.IsNullOrEmpty(prevSessionId))
                {
                    // A stored 0 converts back to ZeroUtcValue, so a missing start or active time
                    // stays distinguishable from a real one when it is reported.
                    DateTime prevStartUtcTime = TimestampToDateTimeUtc(prevPotentialStartUtcTimestamp);
                    DateTime prevActiveUtcTime = TimestampToDateTimeUtc(prevPotentialActiveUtcTimestamp);
                    DateTime prevEndUtcTime = TimestampToDateTimeUtc(prevPotentialEndUtcTimestamp);

                    // Any of these conditions closes the stored session instead of continuing it:
                    // no start time, start not before end, or the inactivity window has passed.
                    // Example with the 15 minute default: end stored at 10:00, so a launch at
                    // 10:10 continues the same session id, while a launch at 10:15 or later
                    // reports it ended and starts a new one.
                    bool mustSendEndSession = (prevPotentialStartUtcTimestamp == 0);
                    mustSendEndSession |= (prevPotentialEndUtcTimestamp == 0);
                    mustSendEndSession |= (prevPotentialStartUtcTimestamp >= prevPotentialEndUtcTimestamp);
                    mustSendEndSession |= ((prevEndUtcTime.Add(NewSessionAfterInactivityTimeSpan)) <= nowUtc);

                    // The stale session is reported with normalClose false, which labels it
                    // 'background', using the stored times and id rather than the in-memory
                    // fields.
                    if (mustSendEndSession)
                    {
                        // send the end of old session if we can
                        TrackSessionEnd(false, prevStartUtcTime, prevActiveUtcTime,
                                        prevEndUtcTime, prevSessionId);
                    }
                    else
                    {
                        // Continuing restores start, active time and id into memory, so a later
                        // shutdown or renew reports one session spanning both launches.
                        mStartSessionUtc = prevStartUtcTime;
                        mActiveSessionUtc = prevActiveUtcTime;
                        mSharedState.SessionId = prevSessionId;
                        startNewSession = false;
                    }
                }

                // don't want the end of session anymore
                RemovePotentialEndOfSesssion(false);
            }

            // A new session starts when there was no stored state, no stored id, or the stored
            // session was just ended.
            if (startNewSession)
            {
                mStartSessionUtc = mSharedState.UtcNow;
                // coldStart true labels this start 'cold_start'; resume and renew pass false and
                // get 'warm_start'.
                TrackSessionStart(true, mStartSessionUtc);
            }

            // track the potential end of session in case we got tabbed out forever
            RecordPotentialEndOfSession(true);

            // Reset again so the cold boot load starts from zero at the same instant that
            // mLastStartLoadTimeUtc is set below.
            mLoadTimeAccumulatedInSeconds = 0;

            // Telemetry frame-rate misc init
            CurrentFrameRateLimiter = 1.0f;
            // The telemetry throttles and last-sent times are reset on every start so limits from
            // an earlier run do not carry over; CurrentFrameRateLimiter just above does the same
            // for FPS sends.
            mTelemetry.CurrentSentRecordedEventLimiter = 1.0f;
            mTelemetry.mLastTimeSentRecordedEventUtc = nowUtc;
            mTelemetry.CurrentSentCodeFlowLimiter = 1.0f;
            mTelemetry.mLastTimeSentCodeFlowUtc = nowUtc;

            // Setting the initial value
            mLastStartLoadTimeUtc = mLastTimeSentFpsUtc = nowUtc;
            // ColdBoot makes the first OnStartInteractive report a 'cold_boot' load time.
            mLoadType = LoadType.ColdBoot;

            // AutoTrack is created on each start and released by OnAppShutdown or Dispose through
            // DisposeAutoTrack.
            mAutoTrack = AutoTrack.Create(this);

            // The hook is raised only after all state is set, so handlers see a started service
            // that already has a session id.
            mHooks.RaiseAppStarted();
            return true;
        }

        #endregion

        #region When shutting down App

        /// <summary>OnAppShutdown.</summary>
        public override bool OnAppShutdown()
        {
            CheckNotDisposed();
            // A shutdown before any start is rejected and changes nothing.
            if (!mSharedState.CheckStarted("OnAppShutdown"))
            {
                return false;
            }

            // The heartbeat runs before the stored keys are removed below; any end time it writes
            // is deleted and saved away a few lines later.
            InternalHeartBeat(false);
            ChangeState(GameState.ShutDownApp);

            // track the 'end' of the session
            mPotentialEndSessionUtc = mSharedState.UtcNow;

            // normalClose true labels this end 'cold_close'; the duration reported is end minus
            // start in whole seconds.
            TrackSessionEnd(true, mStartSessionUtc, mActiveSessionUtc,
                            mPotentialEndSessionUtc, mSharedState.SessionId);

            // don't want to have the end of session anymore
            RemovePotentialEndOfSesssion(true);

            // Clearing HasStarted re-enables OnAppStarted; clearing SessionId means anything that
            // reads it gets null until the next start assigns a new id.
            mSharedState.HasStarted = false;
            mSharedState.SessionId = null;

            DisposeAutoTrack();

            mHooks.RaiseAppShutdown();
            return true;
        }

        /// <summary>Dispose the auto track.</summary>
        private void DisposeAutoTrack()
        {
            // Nulling after disposal makes this idempotent, so shutdown followed by Dispose
            // releases the AutoTrack only once.
            if (mAutoTrack != null)
            {
                mAutoTrack.Dispose();
                mAutoTrack = null;
            }
        }

        #endregion

        #region When pausing app

        /// <summary>InternalOnAppPaused.</summary>
        internal bool InternalOnAppPaused()
        {
            CheckNotDisposed();

            // Repeated pause notifications are ignored until a resume clears mAppPaused.
            if (mAppPaused)
            {
                return false;
            }

            DateTime nowUtc = mSharedState.UtcNow;
            // While a load is being timed, the time up to the pause is banked; the resume then
            // moves the load start, so the paused time is left out. Example: cold boot at 0 s,
            // pause at 5 s, resume at 60 s and OnStartInteractive at 63 s give 5 + 3 = 8 s.
            if (LoadType.None != mLoadType)
            {
                mLoadTimeAccumulatedInSeconds += nowUtc.Subtract(mLastStartLoadTimeUtc).TotalSeconds;
            }

            // The state time stamped here is the pause instant that InternalOnAppResumed measures
            // inactivity from.
            ChangeState(GameState.PausedApp);
            mAppPaused = true;

            // track the potential end of session in case we got tabbed out forever
            RecordPotentialEndOfSession(true);

            // Hooks are raised before the heartbeat; right after the write above the stored end is
            // fresh, so the heartbeat will not rewrite it.
            mHooks.RaiseAppPaused();
            InternalHeartBeat(false);

            return true;
        }

        /// <summary>Record the potential end of the session.</summary>
        private void RecordPotentialEndOfSession(bool save)
        {
            // Writes the in-memory session as the 'previous session' that OnAppStarted inspects on
            // the next launch; the end time is the current time, so each call moves the stored end
            // forward.
            mPotentialEndSessionUtc = mSharedState.UtcNow;

            // store new information
            mSharedState.Preferences.SetInt(PrefsPreviousStartUtcTimestampKey, DateTimeToTimestampUtc(mStartSessionUtc));
            mSharedState.Preferences.SetInt(PrefsPreviousActiveUtcTimestampKey, DateTimeToTimestampUtc(mActiveSessionUtc));
            mSharedState.Preferences.SetInt(PrefsPreviousEndUtcTimestampKey, DateTimeToTimestampUtc(mPotentialEndSessionUtc));
            // The id is stored next to the three int timestamps; OnAppStarted treats an empty
            // stored id as no session at all.
            mSharedState.Preferences.SetString(PrefsPreviousSessionIdKey, mSharedState.SessionId);

            // With save false the writes wait for a later Save; the heartbeat path uses false,
            // while pause, resume, start and renew use true.
            if (save)
            {
                mSharedState.Preferences.Save();
            }
        }

        /// <summary>Remove the potential end of the session.</summary>
        private void RemovePotentialEndOfSesssion(bool save)
        {
            // remove all potential end of session information
            mSharedState.Preferences.DeleteKey(PrefsPreviousStartUtcTimestampKey);
            mSharedState.Preferences.DeleteKey(PrefsPreviousActiveUtcTimestampKey);
            mSharedState.Preferences.DeleteKey(PrefsPreviousEndUtcTimestampKey);
            mSharedState.Preferences.DeleteKey(PrefsPreviousSessionIdKey);

            // Callers pass false when RecordPotentialEndOfSession(true) follows at once, so that
            // single Save persists both the deletion and the new values; shutdown passes true
            // because nothing follows.
            if (save)
            {
                mSharedState.Preferences.Save();
            }
        }

        /// <summary>Get the prefs key with a subkey.</summary>
        private string GetPrefsKey(string subKey)
        {
            // Keys are scoped by AppId: subKey 'installed' gives
            // 'Wellezo_Metrics_Analytics_installed_' followed by the app id, so apps sharing one
            // preference store keep separate state.
            return "Wellezo_Metrics_Analytics_" + subKey + "_" + mSharedState.Settings.AppId;
        }

        private string PrefsPreviousStartUtcTimestampKey
        {
            get
            {
                // Each prefs key is built on first use and then cached, so an AppId change after
                // that first read is not picked up.
                if (mCachedPrefsPreviousStartUtcTimestampKey == null)
                {
                    mCachedPrefsPreviousStartUtcTimestampKey = GetPrefsKey("previous_start_utc_timestamp");
                }

                return mCachedPrefsPreviousStartUtcTimestampKey;
            }
        }

        private string mCachedPrefsPreviousStartUtcTimestampKey;

        private string PrefsPreviousActiveUtcTimestampKey
        {
            get
            {
                if (mCachedPrefsPreviousActiveUtcTimestampKey == null)
                {
                    mCachedPrefsPreviousActiveUtcTimestampKey = GetPrefsKey("previous_active_utc_timestamp");
                }

                return mCachedPrefsPreviousActiveUtcTimestampKey;
            }
        }

        private string mCachedPrefsPreviousActiveUtcTimestampKey;

        private string PrefsPreviousEndUtcTimestampKey
        {
            get
            {
                if (mCachedPrefsPreviousEndUtcTimestampKey == null)
                {
                    // This end-timestamp key is the one OnAppStarted and InternalHeartBeat read to
                    // decide whether a previous session exists and whether to refresh it.
                    mCachedPrefsPreviousEndUtcTimestampKey = GetPrefsKey("previous_end_utc_timestamp");
                }

                return mCachedPrefsPreviousEndUtcTimestampKey;
            }
        }

        private string mCachedPrefsPreviousEndUtcTimestampKey;

        private string PrefsPreviousSessionIdKey
        {
            get
            {
                if (mCachedPrefsPreviousSessionIdKey == null)
                {
                    // Holds the session id string; the other three previous-session keys hold int
                    // timestamps in seconds.
                    mCachedPrefsPreviousSessionIdKey = GetPrefsKey("previous_session_id");
                }

                return mCachedPrefsPreviousSessionIdKey;
            }
        }

        private string mCachedPrefsPreviousSessionIdKey;

        private string PrefsInstallKey
        {
            get
            {
                if (mCachedPrefsInstallKey == null)
                {
                    // Holds 0 or 1; LogInstalled treats 0, including an absent key, as install not
                    // yet logged.
                    mCachedPrefsInstallKey = GetPrefsKey("installed");
                }

                return mCachedPrefsInstallKey;
            }
        }

        private string mCachedPrefsInstallKey;

        private string PrefsLanguageKey
        {
            get
            {
                if (mCachedPrefsLanguageKey == null)
                {
                    // Holds the seconds timestamp of the last OS language log, compared by
                    // LogOSLanguage against BetweenLanguageLogTimeSpan.
                    mCachedPrefsLanguageKey = GetPrefsKey("language_utc_timestamp");
                }

                return mCachedPrefsLanguageKey;
            }
        }

        private string mCachedPrefsLanguageKey;

        private string PrefsNotificationKey
        {
            get
            {
                if (mCachedPrefsNotificationKey == null)
                {
                    // Holds the seconds timestamp of the last notification settings log, compared
                    // by LogNotifications.
                    mCachedPrefsNotificationKey = GetPrefsKey("notification");
                }

                return mCachedPrefsNotificationKey;
            }
        }

        private string mCachedPrefsNotificationKey;

        #endregion

        #region When resuming App

        /// <summary>InternalOnAppResumed.</summary>
        internal bool InternalOnAppResumed()
        {
            CheckNotDisposed();

            // A resume without a prior pause is ignored, which also filters duplicate resume
            // notifications.
            if (!mAppPaused)
            {
                return false;
            }

            // we don't want to have the end of session anymore
            RemovePotentialEndOfSesssion(false);

            DateTime nowUtc = mSharedState.UtcNow;

            // If the load that was running before the pause is still pending, only its start moves
            // to now so paused time is excluded; otherwise a fresh 'after_resume' load begins,
            // timed until the next OnStartInteractive.
            if (LoadType.None != mLoadType)
            {
                // incorrect time for resume, but better than not knowing anything
                mLastStartLoadTimeUtc = nowUtc;
            }
            else
            {
                mLoadTimeAccumulatedInSeconds = 0;
                mLastStartLoadTimeUtc = nowUtc;
                mLoadType = LoadType.AfterResume;
            }

            // mLastStateTimeUtc still holds the pause time because ChangeState(ResumedApp) runs
            // only later. Example with the 15 minute default: paused at 10:00 and resumed at
            // 10:20, so the old session is reported ended at 10:00 as 'background' and a new
            // 'warm_start' session begins.
            if ((mLastStateTimeUtc.Add(NewSessionAfterInactivityTimeSpan)) <= nowUtc)
            {
                TrackSessionEnd(false, mStartSessionUtc, mActiveSessionUtc, mLastStateTimeUtc, mSharedState.SessionId);

                mStartSessionUtc = mSharedState.UtcNow;
                // TrackSessionStart replaces SessionId, so RecordPotentialEndOfSession below
                // stores the new id.
                TrackSessionStart(false, mStartSessionUtc);
            }

            // track the potential end of session in case we get tabbed out forever
            RecordPotentialEndOfSession(true);

            ChangeState(GameState.ResumedApp);
            mAppPaused = false;

            // LogVisit sends nothing until a user is authenticated and the visit interval has
            // passed.
            LogVisit();
            mHooks.RaiseAppResumed();
            InternalHeartBeat(false);

            return true;
        }

        #endregion

        #region When the user authenticates

        /// <summary>OnUserAuthenticated.</summary>
        public override bool OnUserAuthenticated(Utils.Snid snid)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnUserAuthenticated"))
            {
                return false;
            }

            // The Snid is kept for the life of the instance; a second authentication is rejected
            // and the first identity keeps being used for visits.
            if (mAuthenticatedSnid != null)
            {
                mSharedState.LogError("OnUserAuthenticated() has been called twice.");
                return false;
            }
            mAuthenticatedSnid = snid;

            // One seconds timestamp is shared by the language and notification checks so both
            // compare against the same instant.
            int nowUtcSeconds = DateTimeToTimestampUtc(mSharedState.UtcNow);
            // The order of these calls sets the order events reach the facade; LogVisit depends on
            // mAuthenticatedSnid, assigned just above.
            LogInstalled(snid);
            LogVisit();
            LogOSLanguage(nowUtcSeconds);
            LogSku();
            LogNotifications(nowUtcSeconds);
            LogAssociate();

            mHooks.RaiseUserAuthenticated(snid);
            InternalHeartBeat(false);

            return true;
        }

        /// <summary>Log the installation path.</summary>
        private void LogInstalled(Utils.Snid snid)
        {
            // The facade receives a callback that sets the key to 1; once it has run, later
            // authentications skip the install log, and until it runs each authentication logs the
            // install again.
            int isInstalledPath = mSharedState.Preferences.GetInt(PrefsInstallKey, 0);
            if (isInstalledPath == 0)
            {
                mSharedState.TrackServiceFacade.LogInstall(snid.ToString(),  () => { mSharedState.Preferences.SetInt(PrefsInstallKey, 1); });
            }
        }

        /// <summary>Log OS Language.</summary>
        private void LogOSLanguage(int nowTimeStamp)
        {
            // The default 0 makes the first check pass. With the 7 day default the gap is 604800
            // seconds: last logged at T, the next log happens at the first authentication at or
            // after T + 604800.
            int lastLanguageTime = mSharedState.Preferences.GetInt(PrefsLanguageKey, 0);

            if ((lastLanguageTime + (int)BetweenLanguageLogTimeSpan.TotalSeconds) <= nowTimeStamp)
            {
                Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy =
                    new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, "os_locale", ((string) (null)), ((string) (null)), ((string) (null)), ((string) (null)));

                // The timestamp is written only from the callback, so the language log repeats on
                // later authentications until the facade has invoked it.
                mSharedState.TrackServiceFacade.LogLanguage(GetOSLocale(), false, taxonomy, () => { mSharedState.Preferences.SetInt(PrefsLanguageKey, nowTimeStamp); });
            }
        }

        /// <summary>Log Device Notifications Settings.</summary>
        private void LogNotifications(int nowTimeStamp)
        {
            // Same spacing rule as the language log, with its own key and
            // BetweenNotificationLogTimeSpan.
            int lastNotifLoggedTime = mSharedState.Preferences.GetInt(PrefsNotificationKey, 0);

            if ((lastNotifLoggedTime + (int)BetweenNotificationLogTimeSpan.TotalSeconds) <= nowTimeStamp)
            {
                DeviceInfo.TriState remoteNotifEnabled = DeviceInfo.AreRemoteNotificationsEnabled;
                DeviceInfo.TriState notificationDisplayed = DeviceInfo.AreNotificationsDisplayed;

                string categoryNotifEnabled = "unknown";
                // Only True and False map to a label; any other TriState leaves 'unknown', and the
                // same holds for the displayed flag below.
                switch (remoteNotifEnabled)
                {
                    case DeviceInfo.TriState.True:  categoryNotifEnabled = "enabled"; break;
                    case DeviceInfo.TriState.False: categoryNotifEnabled = "disabled"; break;
                }

                string categoryNotifDisplayed = "unknown";
                switch (notificationDisplayed)
                {
                    case DeviceInfo.TriState.True:  categoryNotifDisplayed = "displayed"; break;
                    case DeviceInfo.TriState.False: categoryNotifDisplayed = "hidden"; break;
                }

                // Category slots, in order: 'game', 'push_notif', 'all', then the enabled and
                // displayed labels.
                Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, "game", "push_notif", "all", categoryNotifEnabled, categoryNotifDisplayed);
                
                // As with the language log, the key is updated only from the callback.
                mSharedState.TrackServiceFacade.LogCount("notification", 1, taxonomy, mSharedState.SessionId, () => { mSharedState.Preferences.SetInt(PrefsNotificationKey, nowTimeStamp); });
            }
        }

        /// <summary>Log the Visit / daily active user.</summary>
        private void LogVisit()
        {
            DateTime nowUtcDateTime = mSharedState.UtcNow;

            // Visits are logged at most once per BetweenVisitLogTimeSpan (12 hours by default).
            // mLastDAUTimeUtc starts at the zero value, so the first authenticated call always
            // logs. The time is kept in memory only, so each app start can log again.
            if (mAuthenticatedSnid != null && (mLastDAUTimeUtc.Add(BetweenVisitLogTimeSpan)) <= nowUtcDateTime)
            {
                // mAfterStartInteractive tells the facade whether OnStartInteractive has run yet;
                // the last argument is null, so no completion callback is attached.
                mSharedState.TrackServiceFacade.LogVisit(mAuthenticatedSnid.ToString(), mAfterStartInteractive, null);
                mLastDAUTimeUtc = nowUtcDateTime;
            }
        }

        /// <summary>Log the SKU.</summary>
        private void LogSku()
        {
            // mSkuLogged lives only in memory, so the SKU is logged at most once per service
            // instance, at its first authentication.
            if (!mSkuLogged)
            {
                string categoryVersion = mSharedState.Settings.AppVersion;
                string categoryOS = DeviceInfo.OperatingSystem;

                // Model and carrier come from values cached in shared state, while OS and
                // connection type are read from DeviceInfo at this moment.
                string categoryModel = mSharedState.CachedDeviceModel;
                string categoryCarrier = mSharedState.CachedCarrierName;
                string categoryConnectionType = DeviceInfo.ConnectionType;

                Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, categoryVersion, categoryOS, categoryModel, categoryCarrier, categoryConnectionType);
                
                mSharedState.TrackServiceFacade.LogCount("sku", 1, taxonomy, mSharedState.SessionId);
                
                mSkuLogged = true;
            }
        }

        /// <summary>Log all the associations the current user should be associated with.</summary>
        private void LogAssociate()
        {
            //
            // Device IDs
            //

            LogDeviceIdentifiers(mSharedState.Settings.Environment.ToString());


            //
            // Screen Details
            //

            int deviceWidth = ScreenInfo.Width;
            int deviceHeight = ScreenInfo.Height;
            // Dpi is truncated to an int before formatting; the resolution is width*height, so
            // 1080 and 1920 give '1080*1920'.
            int dpi = (int)ScreenInfo.Dpi;

            string categoryDPI = dpi.ToString();
            string entityResolution = deviceWidth.ToString() + "*" + deviceHeight.ToString();

            Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, null, null, entityResolution, categoryDPI, null);
            
            // Screen details fill the third and fourth category slots and are associated with an
            // empty entity id.
            mSharedState.TrackServiceFacade.LogAssociate("screen_details", string.Empty, taxonomy, null);


            //
            // Device
            //

            string catDeviceName = DeviceInfo.DeviceName;

            taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, null, null, null, null, catDeviceName);
            
            // The device name goes in the fifth slot and is logged as a count in the current
            // session, not as an association.
            mSharedState.TrackServiceFacade.LogCount("device_name", 1, taxonomy, mSharedState.SessionId);
        }

        /// <summary>Log Device Identifiers.</summary>
        private void LogDeviceIdentifiers(string environment)
        {
            // The ad-tracking label is computed once and attached to both identifiers; both are
            // logged whatever their values.
            string limitAdTracking = IsAdTrackingLimited();

            string androidID = DeviceInfo.AndroidId;
            LogDeviceIdentifier("Android_id", androidID, limitAdTracking, environment);

            string googleAdvertisingId = DeviceInfo.GoogleAdvertisingId;
            LogDeviceIdentifier("Google_aid", googleAdvertisingId, limitAdTracking, environment);
        }

        /// <summary>Figure out if Limit Ad Tracking is enabled or not.</summary>
        private string IsAdTrackingLimited()
        {
            var isAdTrackingEnabled = DeviceInfo.IsAdTrackingEnabled;

            // Anything other than True or False leaves 'unknown'.
            string adTrackingLimited = "unknown";
            switch (isAdTrackingEnabled)
            {
                case DeviceInfo.TriState.False: adTrackingLimited = "true"; break;  // if IsAdTrackingEnabled == false, then the tracking is limited, and user does NOT want it.
                case DeviceInfo.TriState.True:  adTrackingLimited = "false"; break; // if IsAdTrackingEnabled == true, then the tracking is NOT limited, and user does want it.
            }

            return adTrackingLimited;
        }

        /// <summary>Log a device identifier.</summary>
        private void LogDeviceIdentifier(string deviceIdCategory, string deviceId, string limitAdTracking, string environment)
        {
            // Slots, in order: ad-tracking-limited label, ClientVersion, environment, identifier
            // kind, then 'Client'.
            Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, limitAdTracking, ClientVersion, environment, deviceIdCategory, "Client");
            
            mSharedState.TrackServiceFacade.LogAssociate("unique_device_identifier", deviceId, taxonomy, null);
        }

        /// <summary>Get the OS Locale.</summary>
        private string GetOSLocale()
        {
            return DeviceInfo.LocaleCode;
        }

        /// <summary>Check a locale name from ISO 639-3, "-", ISO-3166 or ISO 15924.</summary>
        private bool CheckLocale(string locale)
        {
            // code for language is required
            int languageIndex = locale.IndexOf('-');
            // A locale with no '-' is rejected, so a bare language code such as 'en' fails.
            if (languageIndex < 0)
            {
                return false;
            }

            // a language code must have 2 or 3 letters
            if (languageIndex != 3 && languageIndex != 2 /* deprecated */)
            {
                return false;
            }

            // languageEnd allows exactly two characters after the dash: for 'en-US' the dash is at
            // 2, languageEnd is 5 and equals the length, so it is accepted.
            int languageEnd = languageIndex + 3;
            if (locale.Length == languageEnd)
            {
                return true;
            }

            // a database-specific variant can be added using the IANA variant subtag name form,
            // that is, a '-' followed by between 3 and 8 characters
            if (locale.Length < (languageEnd + 1 + 3) || locale.Length > (languageEnd + 1 + 8))
            {
                // Only total lengths from languageEnd + 4 to languageEnd + 9 pass; 'en-US-POSIX'
                // has length 11, inside 9 to 14, so it goes on to the separator check.
                return false;
            }

            // Only the separator position is checked; the characters of the variant are not
            // examined.
            if (locale[languageEnd] != '-')
            {
                return false;
            }

            return true;
        }

        #endregion

        #region When localization starts for the user

        /// <summary>OnSetGameLocale.</summary>
        public override bool OnSetGameLanguage(string inGameLocale)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnSetGameLanguage"))
            {
                return false;
            }

            // An empty locale is rejected before sampling, so no hook or heartbeat runs for it.
            if (string.IsNullOrEmpty(inGameLocale))
            {
                mSharedState.LogError("OnSetGameLanguage() has been called with an empty or null inGameLocale.");
                return false;
            }

            // When the sampler declines, nothing is sent but the hook and heartbeat still run; the
            // other tracking methods follow the same pattern.
            if (mSampler.ShouldTrackGameLanguage())
            {
                Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, "game_locale", ((string) (null)), ((string) (null)), ((string) (null)), ((string) (null)));
                // The true flag separates the game locale from the OS locale logged with false; no
                // callback is passed, so nothing is persisted for it.
                mSharedState.TrackServiceFacade.LogLanguage(inGameLocale, true, taxonomy);
            }

            mHooks.RaiseSetGameLanguage(inGameLocale);
            InternalHeartBeat(false);

            return true;
        }
        #endregion

        #region When starting interactive

        /// <summary>OnStartInteractive.</summary>
        public override bool OnStartInteractive(string userData)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnStartInteractive"))
            {
                return false;
            }

            // Special case resume from pause (single 'StartInteractive' game -- no level loads)
            if (mIsAppInteractive && mLastState != GameState.ResumedApp)
            {
                // Reached when the app is already interactive and the last state change was not a
                // resume; after a pause and resume with no stop in between, a second start is
                // accepted.
                mSharedState.LogError("OnStartInteractive() has been called twice.");
                return false;
            }

            // Stored before reporting so the hook and later frame tracking through the no-argument
            // overload use this user data.
            mSharedState.CurrentUserData = userData;

            // A load is pending from cold boot, resume or stop-interactive; its total is reported
            // once and then cleared.
            if (LoadType.None != mLoadType)
            {
                // Adds the stretch since the load start, or since the last resume, to any time
                // banked at a pause.
                mLoadTimeAccumulatedInSeconds += mSharedState.UtcNow.Subtract(mLastStartLoadTimeUtc).TotalSeconds;

                string loadCategory = string.Empty;
                // Each pending load type maps to its category label; None cannot reach this switch
                // because of the check above.
                switch (mLoadType)
                {
                    case LoadType.ColdBoot: loadCategory = "cold_boot"; break;
                    case LoadType.AfterResume: loadCategory = "after_resume"; break;
                    case LoadType.AfterStopInteractive: loadCategory = "phase_transition"; break;
                }

                // With a log facade the exact seconds go into a LogLoadTimeBuilder filled from
                // shared state; otherwise the track facade gets a rounded count. Example: 8.6 s is
                // sent as 8.6 in the first case and as 9 in the second.
                if (mSharedState.LogServiceFacade != null)
                {
                    double loadTime = mLoadTimeAccumulatedInSeconds;
                    Wellezo.Metrics.Analytics.ExternalFacades.LogLoadTimeBuilder logLoadTimeBuilder = new Wellezo.Metrics.Analytics.ExternalFacades.LogLoadTimeBuilder();
                    mSharedState.FillBuilder(logLoadTimeBuilder);

                    logLoadTimeBuilder.Category = loadCategory;
                    logLoadTimeBuilder.LoadTime = loadTime;

                    mSharedState.LogServiceFacade.LogLoadTime(logLoadTimeBuilder);
                }
                else
                {
                    string categoryVersion = mSharedState.Settings.AppVersion;
                    int roundedLoadTime = (int)Math.Round(mLoadTimeAccumulatedInSeconds);
                    Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, "load_time", "load_screen", "total_time", loadCategory, categoryVersion);

                    mSharedState.TrackServiceFacade.LogCount("performance", roundedLoadTime, taxonomy, userData, null);
                }

                // avoid any duplicate start interactive holding to a start load time
                mLoadTimeAccumulatedInSeconds = -1;
                // None makes later OnStartInteractive calls skip reporting until a resume or
                // OnStopInteractive starts a new load.
                mLoadType = LoadType.None;
            }

            ChangeState(GameState.StartedInteractive);

            // The active time is taken only at the first interactive start of the instance; later
            // starts keep it, while OnRenewSession and session restore set it themselves.
            if (!mAfterStartInteractive)
            {
                mActiveSessionUtc = mSharedState.UtcNow;
            }

            mAfterStartInteractive = true;
            mIsAppInteractive = true;

            LogVisit();
            mHooks.RaiseStartInteractive(mSharedState.CurrentUserData);
            InternalHeartBeat(false);

            return true;
        }

        #endregion

        #region When stopping interactive

        /// <summary>OnStopInteractive.</summary>
        public override bool OnStopInteractive()
        {
            if (!mSharedState.CheckStarted("OnStopInteractive"))
            {
                return false;
            }

            // A stop needs a matching start, and mIsAppInteractive is cleared below, so a second
            // stop in a row is rejected too.
            if (!mIsAppInteractive)
            {
                mSharedState.LogError("OnStopInteractive() has been called, but OnStartInteractive() was not called.");
                return false;
            }

            // A 'phase_transition' load starts only when nothing is pending; a load begun by
            // resume or cold boot keeps its type and timing.
            if (LoadType.None == mLoadType)
            {
                mLoadTimeAccumulatedInSeconds = 0;
                mLastStartLoadTimeUtc = mSharedState.UtcNow;
                mLoadType = LoadType.AfterStopInteractive;
            }

            ChangeState(GameState.StoppedInteractive);
            mIsAppInteractive = false;

            mHooks.RaiseStopInteractive();
            InternalHeartBeat(false);

            return true;
        }

        #endregion

        #region When change states

        /// <summary>ChangeState.</summary>
        private void ChangeState(GameState state)
        {
            // Every lifecycle transition stamps the time; resume measures inactivity from this
            // stamp, so adding a ChangeState call between pause and resume would move that
            // baseline.
            mLastState = state;
            mLastStateTimeUtc = mSharedState.UtcNow;
        }

        #endregion

        #region When heartbeat updates

        /// <summary>InternalHeartBeat.</summary>
        internal bool InternalHeartBeat(bool raiseEvent)
        {
            // updating periodically the potential session end
            {
                // Rewrites the four stored keys when the stored end (0 if absent) is at least
                // AutoSaveEndSessionAfterTimeSpan old. Example with the 1 minute default: stored
                // end 1000, so at now 1059 nothing is written, and at now 1060 the keys are
                // rewritten.
                int prevPotentialEndUtcTimestamp = mSharedState.Preferences.GetInt(PrefsPreviousEndUtcTimestampKey, 0);
                DateTime nowUtc = mSharedState.UtcNow;

                if ((prevPotentialEndUtcTimestamp + AutoSaveEndSessionAfterTimeSpan.TotalSeconds)
                    <= DateTimeToTimestampUtc(nowUtc))
                {
                    // Written without Save, so persisting these values relies on a later Save by
                    // another path.
                    RecordPotentialEndOfSession(false);
                }
            }

            // Telemetry gets its own heartbeat on every call, whether or not the end time was
            // rewritten.
            mTelemetry.InternalHeartBeat();

            // Only the public OnHeartBeat passes true; internal callers refresh state without
            // raising the hook.
            if (raiseEvent)
            {
                mHooks.RaiseHeartBeat();
            }
            return true;
        }
        #endregion

        #region Track FPS

        /// <summary>Average frame time from which the frame rate is considered low.</summary>
        public float mLowFrameRateInMs = /* 15 FPS */ 1000.0f / 15.0f;

        /// <summary>When we send the FPS data, we want to limit it if the user has a consistently low FrameRate.</summary>
        public float FrameRateLimiterMultiplier = 2.0f;

        /// <summary>How often do we send the FPS to the backend</summary>
        public System.TimeSpan SendFpsToBackendForHighFrameRatesTimeSpan = System.TimeSpan.FromSeconds(60);

        /// <summary>How often do we send the FPS to the backend when the frame rate is low.</summary>
        public System.TimeSpan SendFpsToBackendForLowFrameRatesTimeSpan = System.TimeSpan.FromSeconds(15);

        /// <summary>The maximum bucket for serving FPS data to the backend.</summary>
        public int MaxFrameTimeStored = 250;

        /// <summary>60 FPS frame time in milliseconds.</summary>
        private const float FrameTime60 = 1000.0f / 60.0f;

        /// <summary>30 FPS frame time in milliseconds.</summary>
        private const float FrameTime30 = 1000.0f / 30.0f;

        /// <summary>20 FPS frame time in milliseconds.</summary>
        private const float FrameTime20 = 1000.0f / 20.0f;

        /// <summary>15 FPS frame time in milliseconds.</summary>
        private const float FrameTime15 = 1000.0f / 15.0f;

        /// <summary>10 FPS frame time in milliseconds.</summary>
        private const float FrameTime10 = 1000.0f / 10.0f;

        /// <summary>60 FPS in milliseconds</summary>
        private readonly int FrameTime60C = (int)Math.Ceiling(/* 60 FPS */ 1000.0f / 60.0f);

        /// <summary>30 FPS in milliseconds</summary>
        private readonly int FrameTime30C = (int)Math.Ceiling(/* 30 FPS */ 1000.0f / 30.0f);

        /// <summary>15 FPS in milliseconds</summary>
        private readonly int FrameTime15C = (int)Math.Ceiling(/* 15 FPS */ 1000.0f / 15.0f);

        /// <summary>Last time the FPS data was sent to the backend.</summary>
        private DateTime mLastTimeSentFpsUtc = ZeroUtcValue;

        /// <summary>Frame time buckets per game phase and user data.</summary>
        private SortedDictionary<FrameKey, FrameData> TotalFrameTimes = new SortedDictionary<FrameKey, FrameData>();

        /// <summary>Keeps track of the total number of samples collected.</summary>
        private int mNumberOfPerfSamples;

        /// <summary>Keeps track of the cumulative amount of the samples.</summary>
        private double mAccumulatedFrameTime;

        /// <summary>If we collect too much data for a low frame rate user, we need to limit how much data the client sends</summary>
        private float CurrentFrameRateLimiter = 1.0f;

        #region subclass FrameKey

        /// <summary>Holds game phase and user data.</summary>
        private struct FrameKey : IComparable<FrameKey>, IEquatable<FrameKey>
        {
            /// <summary>The game phase.</summary>
            public readonly Metrics.Analytics.GamePhase Phase;
            
            /// <summary>The user data.</summary>
            public readonly string UserData;

            /// <summary>Initializes a new instance of the FrameKey struct.</summary>
            /// <param name="phase">The game phase.</param>
            /// <param name="userData">The user data.</param>
            public FrameKey(Metrics.Analytics.GamePhase phase, string userData)
            {
                Phase = phase;
                // Null user data becomes empty so hashing, equality and CompareTo never meet a
                // null string; null and empty therefore share one bucket set.
                UserData = userData ?? string.Empty;
            }

            /// <summary>Gets the hashcode.</summary>            
            public override int GetHashCode()
            {
                return Phase.GetHashCode() ^ UserData.GetHashCode();
            }

            /// <summary>Equals?</summary>
            public override bool Equals(object other)
            {
                if (other is FrameKey)
                {
                    FrameKey frameKeyOther = (FrameKey)other;
                    return Phase == frameKeyOther.Phase && UserData == frameKeyOther.UserData;
                }

                return false;
            }

            /// <summary>Compare this to another object.</summary>
            public int CompareTo(FrameKey other)
            {
                // Orders by the phase's enum value first, then by UserData through
                // String.CompareTo; SortedDictionary uses this order, so sends walk the keys phase
                // by phase.
                int comparePhase = (int)Phase - (int)other.Phase;

                if (comparePhase != 0)
                {
                    return comparePhase;
                }

                return UserData.CompareTo(other.UserData);          
            }

            /// <summary>Equals?</summary>
            public bool Equals(FrameKey otherKey)
            {
                return Phase == otherKey.Phase && UserData == otherKey.UserData;
            }
        }

        #endregion

        #region subclass FrameData
        
        /// <summary>Frame data.</summary>
        private class FrameData
        {
            /// <summary>The buckets.</summary>
            public readonly ushort[] Buckets;

            /// <summary>The maximum frame time.</summary>
            public float MaxFrameTime;

            /// <summary>Initializes a new instance of the FrameData class.</summary>
            /// <param name="bucketSize">Size of the bucket.</param>
            public FrameData(int bucketSize)
            {
                // One ushort counter per millisecond bucket, so a bucket saturates at 65535
                // samples, which triggers the halving in InternalDoTrackFrameTime.
                Buckets = new ushort[bucketSize];
                MaxFrameTime = 0.0f;
            }
        }

        #endregion

        #region InternalDoTrackFrameTime

        /// <summary>InternalDoTrackPerfTime.</summary>
        internal bool InternalDoTrackFrameTime(GamePhase phase, string userData, double frameTimeInMs)
        {
            // Zero is accepted and lands in bucket 0; only negative times are rejected.
            if (frameTimeInMs < 0)
            {
                mSharedState.LogError("Passed frame time is negative.");
                return false;
            }

            mSharedState.CurrentUserData = userData;

            // The sampler decides per phase and user data; a declined sample is not bucketed, does
            // not count toward the average, and cannot trigger a send.
            if (mSampler.ShouldTrackFrameTime(phase, mSharedState.CurrentUserData))
            {
                FrameKey frameKey = new FrameKey(phase, userData);

                FrameData frameData;
                // Each phase and user-data pair gets its own bucket array on its first sample;
                // entries are not removed afterwards, only cleared after each send.
                if (!TotalFrameTimes.TryGetValue(frameKey, out frameData))
                {
                    frameData = new FrameData(MaxFrameTimeStored);
                    TotalFrameTimes.Add(frameKey, frameData);
                }

                // The bucket index is the frame time rounded up to whole milliseconds, so 20.2 ms
                // goes to bucket 21.
                int timeBucket = (int)Math.Ceiling(frameTimeInMs);

                // Perform some corrections because our buckets won't exactly line up like Ceil(1000/60) = 17, when it should really be 16.
                if (timeBucket == FrameTime60C && frameTimeInMs < FrameTime60)
                {
                    // Example: 16.4 ms ceils to 17, which equals FrameTime60C, and 16.4 is below
                    // 16.67, so it moves to bucket 16; 16.8 ms stays in 17.
                    timeBucket -= 1;
                }
                else if (timeBucket == FrameTime30C && frameTimeInMs < FrameTime30)
                {
                    // Same for 30 FPS: 33.1 ms ceils to 34, equal to FrameTime30C, and moves to
                    // 33.
                    timeBucket -= 1;
                }
                else if (timeBucket == FrameTime15C && frameTimeInMs < FrameTime15)
                {
                    // Same for 15 FPS: 66.5 ms ceils to 67, equal to FrameTime15C, and moves to
                    // 66.
                    timeBucket -= 1;
                }

                // Frames of MaxFrameTimeStored ms or longer share the last bucket, 249 with the
                // default 250; MaxFrameTime below still keeps the true maximum.
                if (timeBucket >= MaxFrameTimeStored)
                {
                    timeBucket = MaxFrameTimeStored - 1;
                }

                ushort currentTimeInBucket = frameData.Buckets[timeBucket];

                // If reached limit of the size of bucket, downgrade everything
                if (currentTimeInBucket == ushort.MaxValue) 
                {
                    // Halving every bucket keeps their ratios, so percentiles stay about the same
                    // while freeing room: 65535 becomes 32767 and the increment below makes it
                    // 32768.
                    for (int i = 0; i < MaxFrameTimeStored; i++) 
                    {
                        frameData.Buckets[i] >>= 1;
                    }
                }

                frameData.Buckets[timeBucket]++;
                if (frameTimeInMs > frameData.MaxFrameTime)
                {
                    frameData.MaxFrameTime = (float)frameTimeInMs;
                }

                // These totals are shared by all keys and reset after each send; their running
                // average chooses the send interval.
                mNumberOfPerfSamples++;
                mAccumulatedFrameTime += frameTimeInMs;
                double avgFrameTimeSinceLastDump = mAccumulatedFrameTime / mNumberOfPerfSamples;

                TimeSpan desiredTimeDiff;              
                // Example: an average of 70 ms, at or above the 66.67 ms threshold, uses the 15 s
                // low-frame-rate interval; an average of 20 ms uses 60 s.
                if (avgFrameTimeSinceLastDump >= this.mLowFrameRateInMs)
                {
                    desiredTimeDiff = SendFpsToBackendForLowFrameRatesTimeSpan;
                }
                else
                {
                    desiredTimeDiff = SendFpsToBackendForHighFrameRatesTimeSpan;
                }

                // The interval is scaled by CurrentFrameRateLimiter, which is multiplied by
                // FrameRateLimiterMultiplier after each send: at a steady high frame rate with the
                // defaults, sends come 60 s, then 120 s, then 240 s apart until OnAppStarted
                // resets it to 1.
                desiredTimeDiff = TimeSpan.FromTicks((long)(desiredTimeDiff.Ticks * this.CurrentFrameRateLimiter));

                if (mLastTimeSentFpsUtc.Add(desiredTimeDiff) <= mSharedState.UtcNow)
                {
                    // Sends and clears the buckets of every key, not only the one that received
                    // this sample.
                    CalculateFrameTimesAndSend();
                    this.CurrentFrameRateLimiter *= this.FrameRateLimiterMultiplier;
                    // The timer restarts from the send time; OnAppStarted gives it its first
                    // value.
                    mLastTimeSentFpsUtc = mSharedState.UtcNow;
                }

            }

            // The hook and heartbeat run for every non-negative sample, sampled or not.
            mHooks.RaiseTrackFrameTime(phase, mSharedState.CurrentUserData, frameTimeInMs);
            InternalHeartBeat(false);
            return true;
        }

        /// <summary>InternalDoTrackFrameTime.</summary>
        internal bool InternalDoTrackFrameTime(double frameTimeInMs)
        {
            // Uses the phase and user data currently held in shared state; the main overload
            // overwrites that user data on each call.
            return InternalDoTrackFrameTime(mSharedState.CurrentGamePhase, mSharedState.CurrentUserData, frameTimeInMs);
        }

        #endregion

        #region Frame Times

        /// <summary>Calculates the average frame times and send.</summary>
        private void CalculateFrameTimesAndSend()
        {
            // Walks keys in FrameKey order; keys with no samples since the last send return early
            // in the per-key method.
            foreach (KeyValuePair<FrameKey, FrameData> pair in TotalFrameTimes)
            {
                CalculateFrameTimesAndSend(pair.Key, pair.Value);
            }

            // Reset after all keys are sent, so the next interval choice starts from a fresh
            // average.
            mNumberOfPerfSamples = 0;
            mAccumulatedFrameTime = 0;
        }
        
        /// <summary>Calculates the average frame times and send.</summary>
        /// <param name="frameKey">Key for the frame.</param>
        /// <param name="frameData">Information describing the frame.</param>
        private void CalculateFrameTimesAndSend(FrameKey frameKey, FrameData frameData)
        {
            int totalEntriesRecorded = 0;
            int totalFrameTimeInMs = 0;
            int bucketSize = this.MaxFrameTimeStored;
                  
            // Count all the samples and sum up their frame times
            for (int samples = 0; samples < bucketSize; samples++)
            {
                int numEntries = frameData.Buckets[samples];
                totalEntriesRecorded += numEntries;
                // Each bucket index counts as its millisecond value, so clamped frames add
                // MaxFrameTimeStored - 1 ms each and the rounding up of the bucket carries into
                // the sum.
                totalFrameTimeInMs += samples * numEntries;
            }

            // Not enough data to compute anything
            if (totalEntriesRecorded == 0) 
            {
                return;
            }

            // Target positions use integer division; with 10 samples they are 5, 9, 9 and 9.
            int medianPos = totalEntriesRecorded / 2;
            int ninetyPos = (totalEntriesRecorded * 9) / 10;
            int ninetyFivePos = (totalEntriesRecorded * 95) / 100;
            int ninetyNinePos = (totalEntriesRecorded * 99) / 100;

            int accumulatedSamples = 1; // specs say that the first element is at position 1 not 0
            int percentile50;           // store here the value that represents that position
            int percentile90;           // store here the value that represents that position
            int percentile95;           // store here the value that represents that position
            int percentile99;           // store here the value that represents that position

            {   // -1 until the position is found
                percentile50 = -1;
                percentile90 = -1;
                percentile95 = -1;
                percentile99 = -1;
            }

            // With one sample medianPos is 0 while the scan below numbers positions from 1, so it
            // could never match; the else branch uses that single sample for every percentile
            // instead.
            if (totalEntriesRecorded != 1)
            {
                // if we have more than 1 value, iterate all the buckets
                for (int i = 0; i < bucketSize; ++i)
                {
                    int numEntries = frameData.Buckets[i];

                    int nextSamples = accumulatedSamples + numEntries;

                    // Bucket i covers positions accumulatedSamples up to nextSamples - 1. Example:
                    // 6 samples in bucket 16 and 4 in bucket 33 give ranges 1-6 and 7-10, so p50
                    // (position 5) is 16 and p90, p95 and p99 (position 9) are 33.
                    if (percentile50 == -1 && accumulatedSamples <= medianPos && medianPos < nextSamples)
                    {
                        percentile50 = i;
                    }

                    if (percentile90 == -1 && accumulatedSamples <= ninetyPos && ninetyPos < nextSamples)
                    {
                        percentile90 = i;
                    }

                    if (percentile95 == -1 && accumulatedSamples <= ninetyFivePos && ninetyFivePos < nextSamples)
                    {
                        percentile95 = i;
                    }

                    if (percentile99 == -1 && accumulatedSamples <= ninetyNinePos && ninetyNinePos < nextSamples)
                    {
                        percentile99 = i;
                    }

                    // After the last bucket accumulatedSamples is N + 1; with N at least 2 every
                    // target lies between 1 and N - 1, so each percentile gets set.
                    accumulatedSamples = nextSamples;
                }
            }
            else
            {
                // only one value found. Find it
                for (int sample = 0; sample < bucketSize; sample++)
                {
                    int numEntries = frameData.Buckets[sample];
                    if (numEntries != 0)
                    {
                        int onlySample = sample;

                        // use that merged value for all fields
                        percentile99 = onlySample;
                        percentile95 = onlySample;
                        percentile90 = onlySample;
                        percentile50 = onlySample;
                        break;
                    }
                }
            }

            // Integer division truncates: the example above sums 16*6 + 33*4 = 228 ms over 10
            // samples, giving 22.
            int averageTime = totalFrameTimeInMs / totalEntriesRecorded;

            GamePhase phase = frameKey.Phase;
            string userData = frameKey.UserData;

            // the real maximum frame time, not clamped to the last bucket
            int actualMaxFrameTime = (int)(frameData.MaxFrameTime + 0.5);

            // With a log facade the six values go out in one batch on a reused builder, changing
            // only Category and FrameTime between calls; otherwise six separate performance counts
            // go to the track facade.
            if (mSharedState.LogServiceFacade != null)
            {
                Wellezo.Metrics.Analytics.ExternalFacades.LogPerformanceBuilder logPerformanceBuilder = new Wellezo.Metrics.Analytics.ExternalFacades.LogPerformanceBuilder();
                mSharedState.FillBuilder(logPerformanceBuilder, phase, userData);

                logPerformanceBuilder.NumberOfSamples = totalEntriesRecorded;
                
                // StartBatch and EndBatch bracket all six LogPerformance calls for this key.
                mSharedState.LogServiceFacade.StartBatch();

                logPerformanceBuilder.Category = "fps_average";
                logPerformanceBuilder.FrameTime = averageTime;
                mSharedState.LogServiceFacade.LogPerformance(logPerformanceBuilder);

                logPerformanceBuilder.Category = "fps_p50";
                logPerformanceBuilder.FrameTime = percentile50;
                mSharedState.LogServiceFacade.LogPerformance(logPerformanceBuilder);

                logPerformanceBuilder.Category = "fps_p90";
                logPerformanceBuilder.FrameTime = percentile90;
                mSharedState.LogServiceFacade.LogPerformance(logPerformanceBuilder);

                logPerformanceBuilder.Category = "fps_p95";
                logPerformanceBuilder.FrameTime = percentile95;
                mSharedState.LogServiceFacade.LogPerformance(logPerformanceBuilder);

                logPerformanceBuilder.Category = "fps_p99";
                logPerformanceBuilder.FrameTime = percentile99;
                mSharedState.LogServiceFacade.LogPerformance(logPerformanceBuilder);

                logPerformanceBuilder.Category = "fps_p100";
                logPerformanceBuilder.FrameTime = actualMaxFrameTime;
                mSharedState.LogServiceFacade.LogPerformance(logPerformanceBuilder);
               
                mSharedState.LogServiceFacade.EndBatch();
            }
            else
            {
                // The sample count travels as an invariant-culture string in the fourth slot, with
                // the phase label from GetCurrentGamePhase in the second.
                string samplesString = WellezoConvert.ToStringInvariant(totalEntriesRecorded);
                string currentGamePhase = mSharedState.GetCurrentGamePhase(phase, userData);

                Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, "fps", currentGamePhase, "average", samplesString, null);
                mSharedState.TrackServiceFacade.LogCount("performance", averageTime, taxonomy, mSharedState.SessionId);

                taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, "fps_p50", currentGamePhase, "p50", samplesString, null);
                mSharedState.TrackServiceFacade.LogCount("performance", percentile50, taxonomy, mSharedState.SessionId);

                taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, "fps_p90", currentGamePhase, "p90", samplesString, null);
                mSharedState.TrackServiceFacade.LogCount("performance", percentile90, taxonomy, mSharedState.SessionId);

                taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, "fps_p95", currentGamePhase, "p95", samplesString, null);
                mSharedState.TrackServiceFacade.LogCount("performance", percentile95, taxonomy, mSharedState.SessionId);

                taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, "fps_p99", currentGamePhase, "p99", samplesString, null);
                mSharedState.TrackServiceFacade.LogCount("performance", percentile99, taxonomy, mSharedState.SessionId);

                taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, "fps_p100", currentGamePhase, "p100", samplesString, null);
                mSharedState.TrackServiceFacade.LogCount("performance", actualMaxFrameTime, taxonomy, mSharedState.SessionId);
            }

            // Clear frame data after sending data
            for (int i = 0; i < bucketSize; i++)
            {
                // Buckets are zeroed but the key stays in TotalFrameTimes, so the same array is
                // reused by the next sample for this key.
                frameData.Buckets[i] = 0;
            }

            frameData.MaxFrameTime = 0.0f;
        }

        #endregion

        /// <summary>Gets the internal session identifier.</summary>   
        public override string SessionId
        {
            get 
            {
                // Null before the first start and after shutdown; TrackSessionStart assigns a new
                // GUID string for each session.
                CheckNotDisposed();
                return mSharedState.SessionId;
            }
        }

        #endregion

        #region Track Purchase

        #region CheckCurrency

        /// <summary>Check a currency name from ISO 4217.</summary>
        private bool CheckCurrency(string currency)
        {
            // Null or empty fails before the currency set is built.
            if (string.IsNullOrEmpty(currency))
            {
                return false;
            }

            // The set is built on the first non-empty check and reused by every later call.
            if (IsoCurrencies != null)
            {
                return IsoCurrencies.Contains(currency);
            }

            const string isoCurrenciesString =
                // Official 3 letters ISO4217 (from http://www.currency-iso.org/dl_iso_table_a1.xml)
                "AED AFN ALL AMD ANG AOA ARS AUD AWG AZN BAM BBD BDT BGN BHD BIF BMD BND BOB BOV " +
                "BRL BSD BTN BWP BYR BZD CAD CDF CHE CHF CHW CLF CLP CNY COP COU CRC CUC CUP CVE " +
                "CZK DJF DKK DOP DZD EGP ERN ETB EUR FJD FKP GBP GEL GHS GIP GMD GNF GTQ GYD HKD " +
                "HNL HRK HTG HUF IDR ILS INR IQD IRR ISK JMD JOD JPY KES KGS KHR KMF KPW KRW KWD " +
                "KYD KZT LAK LBP LKR LRD LSL LYD MAD MDL MGA MKD MMK MNT MOP MRO MUR MVR MWK MXN " +
                "MXV MYR MZN NAD NGN NIO NOK NPR NZD OMR PAB PEN PGK PHP PKR PLN PYG QAR RON RSD " +
                "RUB RWF SAR SBD SCR SDG SEK SGD SHP SLL SOS SRD SSP STD SYP SZL THB TJS TMT TND " +
                "TOP TRY TTD TWD TZS UAH UGX USD USN USS UYI UYU UZS VEF VND VUV WST XAF XAG XAU " +
                "XBA XBB XBC XBD XCD XDR XFU XOF XPD XPF XPT XSU XTS XUA XXX YER ZAR ZMW " +
            
                // Unofficial ISO, but officially used in countries or samples of currency used by companies
                "CNH CNT GGP JEP IMP KID SLS PRB TVD BTC XBT ";

            IsoCurrencies = new HashSet<string>();

            int length = isoCurrenciesString.Length;
            StringBuilder value = new StringBuilder(3);

            // 4 characters needed per currency (3 letters and a space)
            for (int i = 0; i < length; i += 4)
            {
                // Each step copies 3 characters at offsets 0, 4, 8 and so on; every code in the
                // list is followed by a space, so the length is a multiple of 4 and each code is
                // read whole.
                value.Length = 0;
                value.Append(isoCurrenciesString, i, 3); // Omit the space

                IsoCurrencies.Add(value.ToString());
            }

            // The lookup is case-sensitive, so 'usd' fails while 'USD' passes.
            return IsoCurrencies.Contains(currency);
        }

        /// <summary>List of Currencies. DO NOT ACCESS DIRECTLY. Instead use CheckCurrency().</summary>
        private HashSet<string> IsoCurrencies;

        #endregion

        /// <summary>OnSuccessfulPurchase.</summary>
        public override bool OnSuccessfulPurchase(TransactionInfo transactionInfo,
                                                  string localCurrency, double priceInLocalCurrency,
                                                  string gameCurrency, double amountOfGameCurrencyPurchased)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnSuccessfulPurchase"))
            {
                return false;
            }

            // Checks run in order and stop at the first failure, each logging one error; on
            // failure no event, hook or heartbeat follows.
            if (transactionInfo == null || string.IsNullOrEmpty(transactionInfo.TransactionId))
            {
                mSharedState.LogError("Transaction info or transaction Id has not been set during OnSuccessfulPurchase() call.");
                return false;
            }

            if (!CheckCurrency(localCurrency))
            {
                mSharedState.LogError("Currency '{0}' is not correct during OnSuccessfulPurchase() call.", localCurrency);
                return false;
            }

            if (priceInLocalCurrency <= 0)
            {
                mSharedState.LogError("Local currency price '{0}' must be strictly positive.", priceInLocalCurrency);
                return false;
            }

            if (string.IsNullOrEmpty(gameCurrency))
            {
                mSharedState.LogError("Game currency has not been set during OnSuccessfulPurchase() call.");
                return false;
            }

            if (amountOfGameCurrencyPurchased <= 0)
            {
                mSharedState.LogError("Amount of game currency '{0}' must be strictly positive.", amountOfGameCurrencyPurchased);
                return false;
            }

            // Payments bypass the sampler, so every valid purchase is sent to the facade.
            mSharedState.TrackServiceFacade.LogPayment(transactionInfo.TransactionId, gameCurrency,
                amountOfGameCurrencyPurchased, localCurrency, priceInLocalCurrency);

            mHooks.RaiseSuccessfulPurchase(transactionInfo, localCurrency, priceInLocalCurrency,
                                           gameCurrency, amountOfGameCurrencyPurchased);
            InternalHeartBeat(false);

            return true;
        }

        #endregion 

        /// <summary>OnRenewSession.</summary>
        public override bool OnRenewSession(bool isOffline)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnRenewSession"))
            {
                return false;
            }

            // Renewal requires a user authenticated earlier through OnUserAuthenticated.
            if (mAuthenticatedSnid == null)
            {
                mSharedState.LogError("OnRenewSession() has been called without calling OnUserAuthenticated() first.");
                return false;
            }

            DateTime nowTimeUtc = mSharedState.UtcNow;

            // track the 'end' of the session
            mPotentialEndSessionUtc = nowTimeUtc;

            // The old session ends with the offline flag it had, because IsOffline is updated only
            // after this call.
            TrackSessionEnd(true, mStartSessionUtc, mActiveSessionUtc,
                            mPotentialEndSessionUtc, mSharedState.SessionId);

            // track the 'start' of the session
            mStartSessionUtc = nowTimeUtc;
            // Set before TrackSessionStart so the new session's eventual end reports this online
            // or offline state.
            mSharedState.IsOffline = isOffline;

            TrackSessionStart(false, mStartSessionUtc);
            
            // The renewed session's active time equals its start, whereas after OnAppStarted it
            // waits for the first OnStartInteractive.
            mActiveSessionUtc = mStartSessionUtc;

            // track the potential end of session in case we got tabbed out forever
            RecordPotentialEndOfSession(true);

            mHooks.RaiseRenewSession(isOffline);
            InternalHeartBeat(false);

            return true;
        }

        #region Change Level Up

        #region OnCrash

        /// <summary>On an crash.</summary>
        /// <param name="crashInfo">Information describing the crash.</param>
        public override bool OnCrash(string crashInfo)
        {
            // Runs without the disposal and started checks, so a crash can be reported at any
            // time; empty info is replaced by 'None'.
            if (string.IsNullOrEmpty(crashInfo))
            {
                crashInfo = "None";
            }

            DateTime startSessionUtc = mStartSessionUtc;
            DateTime nowUtc = mSharedState.UtcNow;

            double sessionDuration = 0;
            // Duration stays 0 when no session start is known; otherwise start 10:00:00 and now
            // 10:05:30 give 330 seconds.
            if (startSessionUtc != ZeroUtcValue)
            {
                sessionDuration = nowUtc.Subtract(startSessionUtc).TotalSeconds;
            }

            if (mSharedState.LogServiceFacade != null)
            {
                Wellezo.Metrics.Analytics.ExternalFacades.LogCrashBuilder logCrashBuilder = new Wellezo.Metrics.Analytics.ExternalFacades.LogCrashBuilder();
                mSharedState.FillBuilder(logCrashBuilder);

                logCrashBuilder.Category = "crash";
                logCrashBuilder.CrashInfo = crashInfo;
                logCrashBuilder.SessionDuration = sessionDuration;

                mSharedState.LogServiceFacade.LogCrash(logCrashBuilder);
            }
            else
            {
                string categoryVersion = mSharedState.Settings.AppVersion;
                Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, "error", ((string) (null)), ((string) (null)), ((string) (null)), categoryVersion);

                // Duration is truncated to whole seconds, and crashInfo fills the position where
                // most counts here pass a session id.
                mSharedState.TrackServiceFacade.LogCount("crash", (int)sessionDuration, taxonomy, crashInfo, ((System.Action) (null)));
            }

            // track the potential end of session in case a crash happens just after
            RecordPotentialEndOfSession(true);

            mHooks.RaiseCrash(crashInfo);

            // heartbeat only once the app has started
            if (mSharedState.HasStarted)
            {
                InternalHeartBeat(false);
            }

            return true;
        }

        #endregion

        #region OnLevelUp

        /// <summary>On level up for world_map categories.</summary>
        /// <param name="level">The level.</param>
        public override bool OnLevelUp(string level)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnLevelUp"))
            {
                return false;
            }

            if (string.IsNullOrEmpty(level))
            {
                mSharedState.LogError("OnLevelUp() has been called with an empty or null level.");
                return false;
            }

            // The level string is passed to the facade as given, without trimming.
            if (mSampler.ShouldTrackLevelUp())
            {
                mSharedState.TrackServiceFacade.LogLevel(level);
            }

            mHooks.RaiseLevelUp(level);
            InternalHeartBeat(false);

            return true;
        }
        #endregion
        #endregion

        #region Track FTUE

        /// <summary>On FTUE completed.</summary>
        public override bool OnFtueCompleted()
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnFtueCompleted"))
            {
                return false;
            }

            if (mSampler.ShouldTrackFtueCompleted())
            {
                // No taxonomy is attached; the last argument is the fixed label 'FTUEComplete'.
                mSharedState.TrackServiceFacade.LogCount("game_actions", 1, (Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy)null, "FTUEComplete");
            }

            mHooks.RaiseFtueCompleted();
            InternalHeartBeat(false);

            return true;
        }

        #endregion

        #region Track Tutorial

        /// <summary>On played the tutorial.</summary>
        /// <param name="tutorialName">Name of the tutorial.</param>
        public override bool OnTutorialCompleted(string tutorialName)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnTutorialCompleted"))
            {
                return false;
            }

            // tutorialName is not checked for empty here; it goes to the sampler and becomes the
            // first category slot.
            if (mSampler.ShouldTrackTutorialCompleted(tutorialName))
            {
                Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, tutorialName, ((string) (null)), ((string) (null)), ((string) (null)), ((string) (null)));
                mSharedState.TrackServiceFacade.LogCount("game_actions", 1, taxonomy, "TutorialComplete");
            }

            mHooks.RaiseTutorialCompleted(tutorialName);
            InternalHeartBeat(false);

            return true;
        }

        #endregion

        #region Registration

        /// <summary>Tracks the user registration.</summary>
        public override bool OnUserRegistered(Wellezo.Core.Util.Snid snid)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnUserRegistered"))
            {
                return false;
            }

            // Registration bypasses the sampler; the Snid's string form fills the first category
            // slot.
            Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, snid.ToString(), ((string) (null)), ((string) (null)), ((string) (null)), ((string) (null)));
            mSharedState.TrackServiceFacade.LogCount("game_actions", 1, taxonomy, "Registration");
            
            mHooks.RaiseUserRegistered(snid);
            InternalHeartBeat(false);

            return true;
        }
        #endregion
        #endregion

        #region Track Game Actions

        #region OnGameAction
        /// <summary>
        /// A shared empty array so a null params argument does not allocate.
        /// </summary>
        private static readonly string[] NoParameters = new string[0];

        /// <summary>Set some game action(s) for a given category.</summary>
        public override bool OnGameAction(string gameAction, int value, params string[] parameters)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnGameAction"))
            {
                return false;
            }

            if (string.IsNullOrEmpty(gameAction))
            {
                mSharedState.LogError("OnGameAction() has been called with an empty or null gameAction.");
                return false;
            }

            // An explicit null for params becomes the empty array, so the sampler and hook receive
            // an array.
            if (null == parameters)
            {
                parameters = NoParameters;
            }

            if (mSampler.ShouldTrackGameAction(gameAction, parameters))
            {
                // Get each item in an reproductible way, assuming 'synchronous' code, we don't need to have copy.
                string categoryPart0 = GetSafeParameter(parameters, 0);
                // Only the first four parameters reach the taxonomy; extra ones are still passed
                // to the sampler and the hook.
                string categoryPart1 = GetSafeParameter(parameters, 1);
                string categoryPart2 = GetSafeParameter(parameters, 2);
                string categoryPart3 = GetSafeParameter(parameters, 3);

                Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, gameAction, categoryPart0, categoryPart1, categoryPart2, categoryPart3);
                // value is sent as the count, so an action can carry amounts other than 1.
                mSharedState.TrackServiceFacade.LogCount("game_actions", value, taxonomy, mSharedState.SessionId);
            }

            mHooks.RaiseGameAction(gameAction, value, parameters);
            InternalHeartBeat(false);
            return true;
        }

        /// <summary>Gets a safe parameter.</summary>
        /// <param name="parameters">Options for controlling the operation.</param>
        /// <param name="index">    Zero-based index of the.</param>
        private string GetSafeParameter(string[] parameters, int index)
        {
            // An index past the end yields null. Examples: ' sword ' gives 'sword', '   ' gives
            // null, and a null entry gives null.
            if (parameters != null && index < parameters.Length)
            {
                // Empty values are not handled by the service, need trimming to avoid empty strings
                string value = parameters[index];
                if (null != value)
                {
                    value = value.Trim();
                    if (string.Empty != value)
                    {
                        return value;
                    }
                }
            }
            return null;
        }

        #endregion
        #region RetrieveCategories

        /// <summary>Split a category.</summary>
        private bool RetrieveCategories(string categoryPath, out string kingdom, out string phylum, out string clazz, out string family)
        {
            // 'Undef' value for output parameters in case of an error
            kingdom = null;
            phylum = null;
            clazz = null;
            family = null;

            if (string.IsNullOrEmpty(categoryPath))
            {
                mSharedState.LogError("Non empty category should be provided.");
                return false;
            }

            // Standard '\' is not valid.
            if (categoryPath.IndexOf('\\') >= 0)
            {
                mSharedState.LogError("Category should be using '/' and not '\\'.");
                return false;
            }

            // Split keeps empty parts and GetSafeParameter turns them into null: 'shop//gems'
            // gives kingdom 'shop', phylum null and clazz 'gems'.
            string[] categoryParts = categoryPath.Split(SlashArray);
            
            // 'shop/gems/pack' gives 'shop', 'gems', 'pack' with family null, parts after the
            // fourth are ignored, and '/gems' fails because its empty first part becomes null.
            kingdom = GetSafeParameter(categoryParts, 0);
            if (kingdom == null)
            {
                // Kingdom must be provided -- set here.
                mSharedState.LogError("Non empty top category should be provided.");
                return false;
            }

            phylum = GetSafeParameter(categoryParts, 1);
            clazz = GetSafeParameter(categoryParts, 2);
            family = GetSafeParameter(categoryParts, 3);

            return true;
        }

        /// <summary>Separator used to split a category.</summary>
        private static readonly char[] SlashArray = { '/' };

        #endregion
        #region Local Notification

        /// <summary>Gets the local notification taxonomy.</summary>
        /// <param name="templateName">Name of the template.</param>
        /// <param name="notificationId">Identifier for the notification.</param>
        private Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy GetLocalNotificationTaxonomy(string templateName, string notificationId)
        {
            // Template and id are joined with '|', so 'daily' and '42' give 'daily|42', placed in
            // the fourth slot under 'game_client'.
            string categoryPart2 = templateName + "|" + notificationId;
            Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy ret = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, "game_client", ((string) (null)), ((string) (null)), categoryPart2, ((string) (null)));
            return ret;
        }

        /// <summary>On local notification scheduled.</summary>
        public override bool OnLocalNotificationScheduled(string templateName, string notificationId, DateTime utcDeliveryTime)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnLocalNotificationScheduled"))
            {
                return false;
            }

            if (string.IsNullOrEmpty(templateName) || string.IsNullOrEmpty(notificationId))
            {
                mSharedState.LogError("OnLocalNotificationScheduled() has been called with an empty or null templateName or notificationId.");
                return false;
            }

            // Delivery must be strictly after now and of Kind Utc; a Local or Unspecified DateTime
            // is rejected even when it names a future instant.
            if (utcDeliveryTime <= mSharedState.UtcNow || utcDeliveryTime.Kind != DateTimeKind.Utc)
            {
                mSharedState.LogError("OnLocalNotificationScheduled() has been called with a deliveryTime not in the future or not UTC.");
                return false;
            }

            if (mSampler.ShouldTrackLocalNotification(templateName))
            {
                Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = GetLocalNotificationTaxonomy(templateName, notificationId);
                // 'c:scheduled' carries the delivery time; cancellation uses 'd:canceled' with no
                // time and clicks use LogMessageClick.
                mSharedState.TrackServiceFacade.LogMessage("local_notif", "c:scheduled", utcDeliveryTime, taxonomy);
            }

            mHooks.RaiseLocalNotificationScheduled(templateName, notificationId, utcDeliveryTime);
            InternalHeartBeat(false);

            return true;
        }

        /// <summary>On local notification canceled.</summary>
        public override bool OnLocalNotificationCanceled(string templateName, string notificationId)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnLocalNotificationCanceled"))
            {
                return false;
            }

            if (string.IsNullOrEmpty(templateName) || string.IsNullOrEmpty(notificationId))
            {
                mSharedState.LogError("OnLocalNotificationCanceled() has been called with an empty or null templateName or notificationId.");
                return false;
            }

            // Cancel and click use the same sampler check and taxonomy as scheduling, keyed by
            // template name.
            if (mSampler.ShouldTrackLocalNotification(templateName))
            {
                Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = GetLocalNotificationTaxonomy(templateName, notificationId);
                mSharedState.TrackServiceFacade.LogMessage("local_notif", "d:canceled", default(DateTime?), taxonomy);
            }

            mHooks.RaiseLocalNotificationCanceled(templateName, notificationId);
            InternalHeartBeat(false);

            return true;
        }

        /// <summary>On local notification clicked.</summary>
        public override bool OnLocalNotificationClicked(string templateName, string notificationId)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnLocalNotificationClicked"))
            {
                return false;
            }

            if (string.IsNullOrEmpty(templateName) || string.IsNullOrEmpty(notificationId))
            {
                mSharedState.LogError("OnLocalNotificationClicked() has been called with an empty or null templateName or notificationId.");
                return false;
            }

            if (mSampler.ShouldTrackLocalNotification(templateName))
            {
                Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = GetLocalNotificationTaxonomy(templateName, notificationId);
                mSharedState.TrackServiceFacade.LogMessageClick("local_notif", "click", taxonomy);
            }

            mHooks.RaiseLocalNotificationClicked(templateName, notificationId);
            InternalHeartBeat(false);

            return true;
        }

        /// <summary>On push notification clicked.</summary>
        public override bool OnPushNotificationClicked(string sendKey)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnPushNotificationClicked"))
            {
                return false;
            }

            if (string.IsNullOrEmpty(sendKey))
            {
                mSharedState.LogError("OnPushNotificationClicked() has been called with an empty or null sendKey.");
                return false;
            }

            if (mSampler.ShouldTrackPushNotification())
            {
                // The send key alone identifies the push notification; no taxonomy is built.
                mSharedState.TrackServiceFacade.LogMessageClickSendKey(sendKey, "click");
            }

            mHooks.RaisePushNotificationClicked(sendKey);
            InternalHeartBeat(false);

            return true;
        }
        #endregion
        #endregion

        #region Track Game Economy

        #region OnGameEconomyAction

        /// <summary>On game economy action.</summary>
        public override bool OnGameEconomyAction(string currency, string categoryAndFeaturePath, GameEconomy gameEconomy,
                                                 double amount, double balanceAfter, double? paidAmountIfMixedSpend)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnGameEconomyAction"))
            {
                return false;
            }

            if (string.IsNullOrEmpty(currency))
            {
                mSharedState.LogError("Currency can't be null or empty.");
                return false;
            }

            if (string.IsNullOrEmpty(categoryAndFeaturePath))
            {
                mSharedState.LogError("Category can't be null or empty.");
                return false;
            }

            // Trimmed before the '@' checks, so ' @x' is rejected like '@x'; the trimmed path is
            // also what the sampler and hook receive.
            categoryAndFeaturePath = categoryAndFeaturePath.Trim();
            if (categoryAndFeaturePath.StartsWith("@"))
            {
                mSharedState.LogError("Category should be set, even if there is an @feature name.");
                return false;
            }

            // 'shop/gems@sale' splits into 'shop/gems' and 'sale', giving feature '@sale'; 'a@b@c'
            // has three parts and is rejected.
            string[] categoryAndFeature = categoryAndFeaturePath.Split(AtArray);
            int categoryAndFeatureCount = categoryAndFeature.Length;
            if (categoryAndFeatureCount > 2)
            {
                mSharedState.LogError("Category can contain only at most one '@featureName'.");
                return false;
            }

            // The feature keeps its '@' prefix and fills the fifth taxonomy slot; without one the
            // slot is null.
            string feature = categoryAndFeatureCount == 2 ? "@" + categoryAndFeature[1] : null;
            string categoryPath = categoryAndFeature[0];

            string kingdom;
            string phylum;
            string clazz;
            string family;
            // RetrieveCategories logs its own error before returning false.
            if (!RetrieveCategories(categoryPath, out kingdom, out phylum, out clazz, out family))
            {
                return false;
            }

            string categoryAndFeatureStr = feature;

            string eventName;
            int fromFree = 0;
            int fromPaid = 0;
            switch (gameEconomy)
            {
                case GameEconomy.Free:
                {
                    if (paidAmountIfMixedSpend.HasValue)
                    {
                        mSharedState.LogError("paidAmountIfMixed can only be set for GameEconomy.MixedSpend.");
                        return false;
                    }

                    // The sign chooses credit or spend, with 0 counting as a credit; the int cast
                    // truncates toward zero, so -12.7 becomes -12.
                    eventName = amount >= 0.0 ? "free_credit" : "free_spend";
                    fromFree = (int) amount;
                    break;
                }
                case GameEconomy.Paid:
                {
                    if (paidAmountIfMixedSpend.HasValue)
                    {
                        mSharedState.LogError("paidAmountIfMixed can only be set for GameEconomy.MixedSpend.");
                        return false;
                    }

                    eventName = amount >= 0.0 ? "paid_credit" : "paid_spend";
                    fromPaid = (int) amount;
                    break;
                }
                case GameEconomy.MixedSpend:
                {
                    // A mixed spend needs the paid share, while Free and Paid reject one.
                    if (!paidAmountIfMixedSpend.HasValue)
                    {
                        mSharedState.LogError("paidAmountIfMixed should be set for GameEconomy.MixedSpend.");
                        return false;
                    }

                    eventName = "mixed_spend";
                    fromPaid = (int)paidAmountIfMixedSpend.Value;
                    // The free share is the rest of the amount: amount 50 with a paid share of 20
                    // gives fromFree 30 and fromPaid 20.
                    int fromFreeMixed = (int)(amount - paidAmountIfMixedSpend);

                    fromFree = fromFreeMixed;
                    break;
                }
                
                // An undefined enum value throws instead of returning false.
                default: throw new ArgumentOutOfRangeException("gameEconomy");
            }
            
            // All validation runs before sampling, so invalid input is reported even when the
            // sampler would have skipped the event.
            if (mSampler.ShouldTrackGameEconomyAction(currency, categoryAndFeaturePath))
            {
                Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, kingdom, phylum, clazz, family, categoryAndFeatureStr);
                // amount and balanceAfter are truncated to int, as the free and paid shares were.
                mSharedState.TrackServiceFacade.LogEconomy((int)amount, currency, eventName, (int)balanceAfter, fromPaid, fromFree, taxonomy);
            }

            mHooks.RaiseGameEconomyAction(currency, categoryAndFeaturePath, gameEconomy, amount, balanceAfter, paidAmountIfMixedSpend);
            InternalHeartBeat(false);

            return true;
        }

        #endregion
        #endregion

        #region Track recorded events

        /// <summary>Begins the recorded event.</summary>
        /// <param name="eventName">     The name of the event.</param>
        /// <param name="eventUserData"> Information describing the event user.</param>
        /// <param name="eventId">       [out] Identifier for the event.</param>
        [Obsolete("Use AnalyticsTelemetry.BeginRecordedEvent() instead.")]
        public override bool BeginRecordedEvent(string eventName, string eventUserData, out RecordedEventId eventId)
        {
            // Forwards straight to telemetry; this class adds no disposal or started check.
            return mTelemetry.BeginRecordedEvent(eventName, eventUserData, out eventId);
        }

        /// <summary>Ends a recorded event.</summary>
        /// <param name="eventId">Identifier for the event.</param>
        [Obsolete("Use AnalyticsTelemetry.EndRecordedEvent() instead.")]
        public override bool EndRecordedEvent(RecordedEventId eventId)
        {
            return mTelemetry.EndRecordedEvent(eventId);
        }

        /// <summary>Records the event.</summary>
        /// <param name="eventName">     The name of the event.</param>
        /// <param name="eventUserData"> Information describing the event user.</param>
        /// <param name="eventDuration"> Duration of the event.</param>
        [Obsolete("Use AnalyticsTelemetry.OnRecordedEvent() instead.")]
        public override bool OnRecordedEvent(string eventName, string eventUserData,
                                     TimeSpan eventDuration)
        {
            return mTelemetry.OnRecordedEvent(eventName, eventUserData, eventDuration);
        }

        #endregion

        #region IDisposable

        /// <summary>Releases the unmanaged resources used by this object and optionally releases the
        /// managed resources.</summary>
        public override void Dispose()
        {
            // A second Dispose does nothing; after the first, each method that calls
            // CheckNotDisposed throws ObjectDisposedException.
            if (mDisposed)
            {
                return;
            }

            DisposeAutoTrack();
            mDisposed = true;
        }

        /// <summary>True if disposing.</summary>
        private bool mDisposed;

        #endregion

        #region Utils

        /// <summary>Track a session start.</summary>
        private void TrackSessionStart(bool coldStart, DateTime startSessionUtc)
        {
            // Each start gets a fresh GUID as its session id, so a renewed or restarted session
            // gets a new id.
            mSharedState.SessionId = WellezoConvert.ToStringInvariant(Guid.NewGuid());

            Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, "started", coldStart ? "cold_start" : "warm_start", ((string) (null)), ((string) (null)), ((string) (null)));
            mSharedState.TrackServiceFacade.LogCount("session", 1, taxonomy, mSharedState.SessionId);
        }

        /// <summary>Track a session end.</summary>
        private void TrackSessionEnd(bool normalClose,
                                     DateTime startSessionUtc,
                                     DateTime activeSessionUtc,
                                     DateTime endSessionUtc,
                                     string sessionId)
        {
            // Read once so both events below report the same offline flag.
            bool offlineSession = mSharedState.IsOffline;

            {
                // END
                Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, "ended", normalClose ? "cold_close" : "background", ((string) (null)), ((string) (null)), ((string) (null)));

                // Whole seconds, truncated: 10:00:00 to 10:14:59.9 gives 899.
                int diffTime = (int)endSessionUtc.Subtract(startSessionUtc).TotalSeconds;
                mSharedState.TrackServiceFacade.LogCount("session", diffTime, taxonomy, endSessionUtc, sessionId);
            }

            {
                // SESSION IN ONE EVENT
                string categoryOfflineOnline = offlineSession ? "offline" : "online";

                Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy taxonomy = new Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy(Wellezo.Metrics.Analytics.ExternalFacades.Taxonomy.ParamEnforcer.UseNamedParameters, ((string) (null)), ((string) (null)), ((string) (null)), categoryOfflineOnline, ((string) (null)));

                // The same session is also sent as a single LogSession event with its start, end
                // and active times and the online or offline label in the fourth slot.
                mSharedState.TrackServiceFacade.LogSession(startSessionUtc, endSessionUtc, activeSessionUtc, taxonomy, sessionId);
            }
        }

        /// <summary>Check not disposed.</summary>
        private void CheckNotDisposed()
        {
            if (mDisposed)
            {
                throw new ObjectDisposedException("AnalyticsService");
            }
        }

        /// <summary>Convert a datetime in utc for sending to a timestamp in utc.</summary>
        public static int DateTimeToTimestampUtc(DateTime dateTimeUtc)
        {
            // ZeroUtcValue maps to 0 here and back in TimestampToDateTimeUtc, so an unset time
            // survives a round trip through the int preferences as not set.
            if (dateTimeUtc == ZeroUtcValue)
            {
                return 0;
            }
            else
            {
                // Cast to int to fit the int preference slots used for the session times.
                return (int)Utils.TimeUtil.DateTimeToTimestamp(dateTimeUtc);
            }
        }

        /// <summary>Convert a timestamp in utc to a datetime in utc for sending.</summary>
        public static DateTime TimestampToDateTimeUtc(int timestamp)
        {
            if (timestamp == 0)
            {
                return ZeroUtcValue;
            }
            else
            {
                return Utils.TimeUtil.TimestampToDateTime(timestamp);
            }
        }

        /// <summary>Zero value useful for tests</summary>
        public static readonly DateTime ZeroUtcValue = new DateTime(0L, DateTimeKind.Utc);

        /// <summary>Separator of the feature name inside a category.</summary>
        private static readonly char[] AtArray = { '@' };

        #endregion

        #region App lifecycle entry points

        /// <summary>OnAppPaused.</summary>
        public override bool OnAppPaused()
        {
            CheckNotDisposed();

            // Before OnAppStarted a pause returns false directly, without going through
            // CheckStarted.
            if (!mSharedState.HasStarted)
            {
                return false;
            }

            return InternalOnAppPaused();
        }

        /// <summary>OnAppResumed.</summary>
        public override bool OnAppResumed()
        {
            CheckNotDisposed();

            if (!mSharedState.HasStarted)
            {
                return false;
            }

            return InternalOnAppResumed();
        }

        /// <summary>OnHeartBeat.</summary>
        public override bool OnHeartBeat()
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("OnHeartBeat"))
            {
                return false;
            }

            // true also raises the heartbeat hook, on top of the periodic end-time refresh.
            return InternalHeartBeat(true);
        }

        /// <summary>DoTrackFrameTime.</summary>
        public override bool DoTrackFrameTime(GamePhase phase, string userData, double frameTimeInMs)
        {
            CheckNotDisposed();
            if (!mSharedState.CheckStarted("DoTrackFrameTime"))
            {
                return false;
            }

            return InternalDoTrackFrameTime(phase, userData, frameTimeInMs);
        }

        #endregion

        #region Data

        /// <summary>Values that represent game states.</summary>
        private enum GameState
        {
            /// <summary>An enum constant representing the started application option.</summary>
            StartedApp,
            /// <summary>An enum constant representing the shut down application option.</summary>
            ShutDownApp,
            /// <summary>An enum constant representing the paused application option.</summary>
            PausedApp,
            /// <summary>An enum constant representing the resumed application option.</summary>
            ResumedApp,
            /// <summary>An enum constant representing the started interactive option.</summary>
            StartedInteractive,
            /// <summary>An enum constant representing the stopped interactive option.</summary>
            StoppedInteractive,
        }

        /// <summary>
        /// Which load, if any, is being timed until the next OnStartInteractive reports it.
        /// </summary>
        private enum LoadType
        {
            /// <summary>
            /// Nothing pending; set after a load has been reported.
            /// </summary>
            None,
            /// <summary>
            /// Set by OnAppStarted and reported as 'cold_boot'.
            /// </summary>
            ColdBoot,
            /// <summary>
            /// Set by a resume when nothing was pending and reported as 'after_resume'.
            /// </summary>
            AfterResume,
            /// <summary>
            /// Set by OnStopInteractive and reported as 'phase_transition'.
            /// </summary>
            AfterStopInteractive,
        }

        /// <summary>The shared state.</summary>
        private readonly SharedState mSharedState;

        /// <summary>The hooks.</summary>
        private readonly AnalyticsHooks mHooks;

        /// <summary>The sampler.</summary>
        private readonly AnalyticsSampler mSampler;

        /// <summary>The telemetry.</summary>
        private readonly AnalyticsTelemetry mTelemetry;

        /// <summary>The automatic tracking.</summary>
        private AutoTrack mAutoTrack;

        /// <summary>The authenticated user, if any.</summary>
        private Utils.Snid? mAuthenticatedSnid;

        /// <summary>True once the SKU has been logged.</summary>
        private bool mSkuLogged;

        /// <summary>True while the app is paused.</summary>
        private bool mAppPaused;

        /// <summary>True once OnStartInteractive() has been called.</summary>
        private bool mAfterStartInteractive;

        /// <summary>True while the app is interactive.</summary>
        private bool mIsAppInteractive;

        /// <summary>The last game state.</summary>
        private GameState mLastState;

        /// <summary>The start time of the current load.</summary>
        private DateTime mLastStartLoadTimeUtc;

        /// <summary>Local copy of the session start time.</summary>
        private DateTime mStartSessionUtc = ZeroUtcValue;

        /// <summary>Local copy of the active time in utc time.</summary>
        private DateTime mActiveSessionUtc = ZeroUtcValue;

        /// <summary>Potential end of the session in utc time.</summary>
        private DateTime mPotentialEndSessionUtc = ZeroUtcValue;

        /// <summary>Last time a DAU was sent.</summary>
        private DateTime mLastDAUTimeUtc = ZeroUtcValue;

        /// <summary>The playtime for the AppLoad to OnStartInteractive().</summary>
        private double mLoadTimeAccumulatedInSeconds = -1;

        /// <summary>The type of the current load.</summary>
        private LoadType mLoadType = LoadType.ColdBoot;

        /// <summary>When did the last OnXXX() method called.</summary>
        private DateTime mLastStateTimeUtc = ZeroUtcValue;

        /// <summary>The session limit time.</summary>
        public TimeSpan NewSessionAfterInactivityTimeSpan = TimeSpan.FromMinutes(15);

        /// <summary>The next time the end of session is recorder.</summary>
        public TimeSpan AutoSaveEndSessionAfterTimeSpan = TimeSpan.FromMinutes(1);

        /// <summary>The interval between each language log.</summary>
        public TimeSpan BetweenLanguageLogTimeSpan = TimeSpan.FromDays(7);

        /// <summary>The interval between each notification log.</summary>
        public TimeSpan BetweenNotificationLogTimeSpan = TimeSpan.FromDays(7);

        /// <summary>The interval between each visit log.</summary>
        public TimeSpan BetweenVisitLogTimeSpan = TimeSpan.FromHours(12);

        #endregion
    }
}
