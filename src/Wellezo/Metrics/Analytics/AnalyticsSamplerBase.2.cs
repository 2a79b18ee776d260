using System;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// Base for samplers that raise one event per tracked analytics category; subclasses own event
    /// storage and raising, and must release subscriptions or resources in Dispose.
    /// </summary>
    public abstract class AnalyticsSamplerBase : IDisposable
    {
        /// <summary>
        /// Kept only as an alias: reads and writes forward to DefaultTrackNonCritical, so both
        /// names always share one value.
        /// </summary>
        [Obsolete("Use DefaultTrackNonCritical instead.")]
        public virtual bool DefaultTrackAll
        {
            get { return DefaultTrackNonCritical; }
            set { DefaultTrackNonCritical = value; }
        }

        /// <summary>
        /// Default for non-critical events when no per-event choice is made.
        /// </summary>
        public abstract bool DefaultTrackNonCritical { get; set; }

        public abstract event EventHandler<GameLanguageSamplerEventArgs> GameLanguage;

        public abstract event EventHandler<LevelUpSamplerEventArgs> LevelUp;

        public abstract event EventHandler<FtueCompletedSamplerEventArgs> FtueCompleted;

        public abstract event EventHandler<TutorialCompletedSamplerEventArgs> TutorialCompleted;

        public abstract event EventHandler<GameActionSamplerEventArgs> GameAction;

        public abstract event EventHandler<LocalNotificationSamplerEventArgs> LocalNotification;

        public abstract event EventHandler<PushNotificationSamplerEventArgs> PushNotification;

        public abstract event EventHandler<GameEconomyActionSamplerEventArgs> GameEconomyAction;

        public abstract event EventHandler<TrackFrameTimeSamplerEventArgs> TrackFrameTime;

        public abstract event EventHandler<RecordedEventSamplerEventArgs> RecordedEvent;

        public abstract void Dispose();
    }
}
