using System;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// Analytics hooks is responsible for coordinating the various components in the analytics package.
    /// Internal components raise events on the hooks to notify observers of situations that may require
    /// some kind of action. AnalyticsHooks does not care who is observing.
    /// </summary>
    public abstract class AnalyticsHooksBase : IDisposable
    {
        #region Events

        /// <summary>
        /// Occurs when app started.
        /// </summary>
        public abstract event EventHandler<AppStartedEventArgs> AppStarted;

        /// <summary>
        /// Occurs when app shutdown.
        /// </summary>
        public abstract event EventHandler<AppShutdownEventArgs> AppShutdown;

        /// <summary>
        /// Occurs when app paused.
        /// </summary>
        public abstract event EventHandler<AppPausedEventArgs> AppPaused;

        /// <summary>
        /// Occurs when app resumed.
        /// </summary>
        public abstract event EventHandler<AppResumedEventArgs> AppResumed;

        /// <summary>
        /// Occurs when user authenticated.
        /// </summary>
        public abstract event EventHandler<UserAuthenticatedEventArgs> UserAuthenticated;

        /// <summary>
        /// Occurs when set game language.
        /// </summary>
        public abstract event EventHandler<SetGameLanguageEventArgs> SetGameLanguage;

        /// <summary>
        /// Occurs when start interactive.
        /// </summary>
        public abstract event EventHandler<StartInteractiveEventArgs> StartInteractive;

        /// <summary>
        /// Occurs when stop interactive.
        /// </summary>
        public abstract event EventHandler<StopInteractiveEventArgs> StopInteractive;

        /// <summary>
        /// Occurs when heart beat.
        /// </summary>
        public abstract event EventHandler<HeartBeatEventArgs> HeartBeat;

        /// <summary>
        /// Occurs when track frame time.
        /// </summary>
        public abstract event EventHandler<TrackFrameTimeEventArgs> TrackFrameTime;

        /// <summary>
        /// Occurs when recorded event.
        /// </summary>
        public abstract event EventHandler<RecordedEventArgs> RecordedEvent;

        /// <summary>
        /// Occurs when discarded recorded event.
        /// </summary>
        public abstract event EventHandler<DiscardedRecordedEventArgs> DiscardedRecordedEvent;

        /// <summary>
        /// Occurs when code flow.
        /// </summary>
        public abstract event EventHandler<CodeFlowEventArgs> CodeFlow;

        /// <summary>
        /// Occurs when missing code flow.
        /// </summary>
        public abstract event EventHandler<MissingCodeFlowEventArgs> MissingCodeFlow;

        /// <summary>
        /// Occurs when successful purchase.
        /// </summary>
        public abstract event EventHandler<SuccessfulPurchaseEventArgs> SuccessfulPurchase;

        /// <summary>
        /// Occurs when renew session.
        /// </summary>
        public abstract event EventHandler<RenewSessionEventArgs> RenewSession;

        /// <summary>
        /// Occurs when crash.
        /// </summary>
        public abstract event EventHandler<CrashEventArgs> Crash;

        /// <summary>
        /// Occurs when level up.
        /// </summary>
        public abstract event EventHandler<LevelUpEventArgs> LevelUp;

        /// <summary>
        /// Occurs when ftue completed.
        /// </summary>
        public abstract event EventHandler<FtueCompletedEventArgs> FtueCompleted;

        /// <summary>
        /// Occurs when tutorial completed.
        /// </summary>
        public abstract event EventHandler<TutorialCompletedEventArgs> TutorialCompleted;

        /// <summary>
        /// Occurs when user registered.
        /// </summary>
        public abstract event EventHandler<UserRegisteredEventArgs> UserRegistered;

        /// <summary>
        /// Occurs when game action.
        /// </summary>
        public abstract event EventHandler<GameActionEventArgs> GameAction;

        /// <summary>
        /// Occurs when local notification scheduled.
        /// </summary>
        public abstract event EventHandler<LocalNotificationScheduledEventArgs> LocalNotificationScheduled;

        /// <summary>
        /// Occurs when local notification canceled.
        /// </summary>
        public abstract event EventHandler<LocalNotificationCanceledEventArgs> LocalNotificationCanceled;

        /// <summary>
        /// Occurs when local notification clicked.
        /// </summary>
        public abstract event EventHandler<LocalNotificationClickedEventArgs> LocalNotificationClicked;

        /// <summary>
        /// Occurs when push notification clicked.
        /// </summary>
        public abstract event EventHandler<PushNotificationClickedEventArgs> PushNotificationClicked;

        /// <summary>
        /// Occurs when game economy action.
        /// </summary>
        public abstract event EventHandler<GameEconomyActionEventArgs> GameEconomyAction;
        #endregion

        #region API

        /// <summary>
        /// Allow clients to release resources held by analytics package.
        /// </summary>
        public abstract void Dispose();
        #endregion
    }
}
