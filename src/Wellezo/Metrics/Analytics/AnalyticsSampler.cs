using System;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// Analytics sampler is responsible for sampling events.
    /// </summary>
    public class AnalyticsSampler : AnalyticsSamplerBase
    {
        #region Internal implementation
        /// <summary>
        /// The disposed flag.
        /// </summary>
        private bool mDisposed;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Wellezo.Metrics.Analytics.AnalyticsSampler"/> class.
        /// </summary>
        /// <param name="trackNonCritical">True if non-critical analytics should be tracked by default, otherwise false.</param>
        public AnalyticsSampler(bool trackNonCritical)
        {
            // This is only the starting value; callers may change it later through the public
            // setter.
            DefaultTrackNonCritical = trackNonCritical;
        }
        #endregion

        #region Sampling

        /// <summary>
        /// Whether or not the game language needs to be tracked.
        /// </summary>
        /// <returns>True to track, otherwise false.</returns>
        internal bool ShouldTrackGameLanguage()
        {
            CheckNotDisposed();
            // With no subscribers the result is the default itself.
            bool tracked = DefaultTrackNonCritical;
            // Subscribers are consulted in order, and each sees and may overwrite the Tracked
            // value left by the one before it.
            if (GameLanguage != null)
            {
                GameLanguageSamplerEventArgs eventArgs = new GameLanguageSamplerEventArgs(tracked);
                GameLanguage(this, eventArgs);
                // The last handler's value wins.
                tracked = eventArgs.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// Whether or not the level up needs to be tracked.
        /// </summary>
        /// <returns>True to track, otherwise false.</returns>
        internal bool ShouldTrackLevelUp()
        {
            CheckNotDisposed();
            // The default is read per call, so changes to it take effect immediately.
            bool tracked = DefaultTrackNonCritical;
            if (LevelUp != null)
            {
                LevelUpSamplerEventArgs eventArgs = new LevelUpSamplerEventArgs(tracked);
                LevelUp(this, eventArgs);
                // Handlers may override the default either way.
                tracked = eventArgs.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// Whether or not ftue completed needs to be tracked.
        /// </summary>
        /// <returns>True to track, otherwise false.</returns>
        internal bool ShouldTrackFtueCompleted()
        {
            CheckNotDisposed();
            // The default applies when no one is subscribed.
            bool tracked = DefaultTrackNonCritical;
            if (FtueCompleted != null)
            {
                FtueCompletedSamplerEventArgs eventArgs = new FtueCompletedSamplerEventArgs(tracked);
                FtueCompleted(this, eventArgs);
                // The final Tracked value from the handler chain decides the result.
                tracked = eventArgs.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// Whether or not tutorial completed needs to be tracked.
        /// </summary>
        /// <param name="tutorialName">The tutorial name.</param>
        /// <returns>True to track, otherwise false.</returns>
        internal bool ShouldTrackTutorialCompleted(string tutorialName)
        {
            CheckNotDisposed();
            // The tutorial name is given to handlers so they can decide per tutorial.
            bool tracked = DefaultTrackNonCritical;
            if (TutorialCompleted != null)
            {
                TutorialCompletedSamplerEventArgs eventArgs = new TutorialCompletedSamplerEventArgs(tracked, tutorialName);
                TutorialCompleted(this, eventArgs);
                // The last handler's choice is returned.
                tracked = eventArgs.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// Whether or not the game action needs to be tracked.
        /// </summary>
        /// <param name="gameAction">Game action.</param>
        /// <param name="parameters">Parameters.</param>
        /// <returns>True to track, otherwise false.</returns>
        internal bool ShouldTrackGameAction(string gameAction, string[] parameters)
        {
            CheckNotDisposed();
            // The parameters array is shared with handlers, not copied.
            bool tracked = DefaultTrackNonCritical;
            if (GameAction != null)
            {
                GameActionSamplerEventArgs eventArgs = new GameActionSamplerEventArgs(tracked, gameAction, parameters);
                GameAction(this, eventArgs);
                // The last handler's choice is returned.
                tracked = eventArgs.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// Whether or not the local notification needs to be tracked.
        /// </summary>
        /// <param name="templateName">Template name.</param>
        /// <returns>True to track, otherwise false.</returns>
        internal bool ShouldTrackLocalNotification(string templateName)
        {
            CheckNotDisposed();
            // Only the template name is passed, so handlers cannot tell scheduled, canceled and
            // clicked apart.
            bool tracked = DefaultTrackNonCritical;
            if (LocalNotification != null)
            {
                LocalNotificationSamplerEventArgs eventArgs = new LocalNotificationSamplerEventArgs(tracked, templateName);
                LocalNotification(this, eventArgs);
                // The last handler's choice is returned.
                tracked = eventArgs.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// Whether or not push notification needs to be tracked.
        /// </summary>
        /// <returns>True to track, otherwise false.</returns>
        internal bool ShouldTrackPushNotification()
        {
            CheckNotDisposed();
            // Handlers get no key, so the decision can only be global.
            bool tracked = DefaultTrackNonCritical;
            if (PushNotification != null)
            {
                PushNotificationSamplerEventArgs eventArgs = new PushNotificationSamplerEventArgs(tracked);
                PushNotification(this, eventArgs);
                // The last handler's choice is returned.
                tracked = eventArgs.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// Whether or not the game economy action needs to be tracked.
        /// </summary>
        /// <param name="currency">Currency.</param>
        /// <param name="categoryAndFeaturePath">Category and feature path.</param>
        /// <returns>True to track, otherwise false.</returns>
        internal bool ShouldTrackGameEconomyAction(string currency, string categoryAndFeaturePath)
        {
            CheckNotDisposed();
            // The decision can depend on the currency and the feature path.
            bool tracked = DefaultTrackNonCritical;
            if (GameEconomyAction != null)
            {
                GameEconomyActionSamplerEventArgs eventArgs = new GameEconomyActionSamplerEventArgs(tracked, currency, categoryAndFeaturePath);
                GameEconomyAction(this, eventArgs);
                // The last handler's choice is returned.
                tracked = eventArgs.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// Whether or not the track frame time needs to be tracked.
        /// </summary>
        /// <param name="gamePhase">Game phase.</param>
        /// <param name="userData">User data.</param>
        /// <returns>True to track, otherwise false.</returns>
        internal bool ShouldTrackFrameTime(GamePhase gamePhase, string userData)
        {
            CheckNotDisposed();
            // This is called per frame sample, so handlers run on a hot path.
            bool tracked = DefaultTrackNonCritical;
            if (TrackFrameTime != null)
            {
                TrackFrameTimeSamplerEventArgs eventArgs = new TrackFrameTimeSamplerEventArgs(tracked, gamePhase, userData);
                TrackFrameTime(this, eventArgs);
                // The last handler's choice is returned.
                tracked = eventArgs.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// Whether or not the recorded event needs to be tracked.
        /// </summary>
        /// <param name="gamePhase">Game phase.</param>
        /// <param name="userData">User data.</param>
        /// <param name="eventName">Event name.</param>
        /// <returns>True to track, otherwise false.</returns>
        internal bool ShouldTrackRecordedEvent(GamePhase gamePhase, string userData, string eventName)
        {
            CheckNotDisposed();
            // Handlers see the phase, user data and name, but not the duration.
            bool tracked = DefaultTrackNonCritical;
            if (RecordedEvent != null)
            {
                RecordedEventSamplerEventArgs eventArgs = new RecordedEventSamplerEventArgs(tracked, gamePhase, userData, eventName);
                RecordedEvent(this, eventArgs);
                // The last handler's choice is returned.
                tracked = eventArgs.Tracked;
            }
            return tracked;
        }
        #endregion

        #region AnalyticsSamplerBase implementation

        /// <summary>
        /// The default track non critical property
        /// </summary>
        /// <value>The default track non critical.</value>
        public override bool DefaultTrackNonCritical { get; set; }

        /// <inheritdoc/>
        public override void Dispose()
        {
            // Dispose keeps subscribers; later Should calls throw ObjectDisposedException.
            mDisposed = true;
        }
        #endregion

        #region API events

        /// <inheritdoc/>
        public override event EventHandler<GameLanguageSamplerEventArgs> GameLanguage;

        /// <inheritdoc/>
        public override event EventHandler<LevelUpSamplerEventArgs> LevelUp;

        /// <inheritdoc/>
        public override event EventHandler<FtueCompletedSamplerEventArgs> FtueCompleted;

        /// <inheritdoc/>
        public override event EventHandler<TutorialCompletedSamplerEventArgs> TutorialCompleted;

        /// <inheritdoc/>
        public override event EventHandler<GameActionSamplerEventArgs> GameAction;

        /// <inheritdoc/>
        public override event EventHandler<LocalNotificationSamplerEventArgs> LocalNotification;

        /// <inheritdoc/>
        public override event EventHandler<PushNotificationSamplerEventArgs> PushNotification;

        /// <inheritdoc/>
        public override event EventHandler<GameEconomyActionSamplerEventArgs> GameEconomyAction;

        /// <inheritdoc/>
        public override event EventHandler<TrackFrameTimeSamplerEventArgs> TrackFrameTime;

        /// <inheritdoc/>
        public override event EventHandler<RecordedEventSamplerEventArgs> RecordedEvent;
        #endregion

        #region Helpers

        /// <summary>
        /// Checks not disposed.
        /// </summary>
        private void CheckNotDisposed()
        {
            // The disposal check comes before the default is read in every Should method.
            if (mDisposed)
            {
                // The name here becomes the exception's object name.
                throw new ObjectDisposedException("AnalyticsSampler");
            }
        }
        #endregion
    }
}
