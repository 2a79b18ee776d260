using System;
using System.Collections.Generic;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// Analytics samplers event arguments base
    /// </summary>
    public abstract class SamplerBaseEventArgs : EventArgs
    {
        #region Implementation

        /// <summary>
        /// Initializes a new instance of the <see cref="SamplerBaseEventArgs"/> class.
        /// </summary>
        /// <param name="tracked">True to track, otherwise false.</param>
        protected SamplerBaseEventArgs(bool tracked)
        {
            // This seeds the value with the current default so handlers only need to change it
            // when they disagree.
            Tracked = tracked;
        }

        /// <summary>
        /// True to track, otherwise false.
        /// </summary>
        /// <value>True to track, otherwise false.</value>
        public bool Tracked { get; set; }
        #endregion
    }

    /// <summary>
    /// Analytics samplers game language event arguments.
    /// </summary>
    public class GameLanguageSamplerEventArgs : SamplerBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GameLanguageSamplerEventArgs"/> class.
        /// </summary>
        /// <param name="tracked">True to tracked, otherwise false.</param>
        public GameLanguageSamplerEventArgs(bool tracked)
            : base(tracked)
        {
        }
    }

    /// <summary>
    /// Analytics samplers level up event arguments.
    /// </summary>
    public class LevelUpSamplerEventArgs : SamplerBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LevelUpSamplerEventArgs"/> class.
        /// </summary>
        /// <param name="tracked">True to tracked, otherwise false.</param>
        public LevelUpSamplerEventArgs(bool tracked)
            : base(tracked)
        {
        }
    }

    /// <summary>
    /// Analytics samplers ftue completed event arguments.
    /// </summary>
    public class FtueCompletedSamplerEventArgs : SamplerBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FtueCompletedSamplerEventArgs"/> class.
        /// </summary>
        /// <param name="tracked">True to tracked, otherwise false.</param>
        public FtueCompletedSamplerEventArgs(bool tracked)
            : base(tracked)
        {
        }
    }

    /// <summary>
    /// Analytics samplers tutorial completed event arguments.
    /// </summary>
    public class TutorialCompletedSamplerEventArgs : SamplerBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TutorialCompletedSamplerEventArgs"/> class.
        /// </summary>
        /// <param name="tracked">True to track, otherwise false.</param>
        /// <param name="tutorialName">Tutorial name.</param>
        public TutorialCompletedSamplerEventArgs(bool tracked, string tutorialName)
            : base(tracked)
        {
            // The setter is private, so handlers can change only Tracked.
            TutorialName = tutorialName;
        }

        /// <summary>
        /// The name of the tutorial.
        /// </summary>
        /// <value>The name of the tutorial.</value>
        public string TutorialName { get; private set; }
    }

    /// <summary>
    /// Analytics samplers game action event arguments.
    /// </summary>
    public class GameActionSamplerEventArgs : SamplerBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GameActionSamplerEventArgs"/> class.
        /// </summary>
        /// <param name="tracked">True to tracked, otherwise false.</param>
        /// <param name="gameAction">Game action.</param>
        /// <param name="parameters">Parameters.</param>
        public GameActionSamplerEventArgs(bool tracked, string gameAction, string[] parameters)
            : base(tracked)
        {
            // The action name is read-only to handlers.
            GameAction = gameAction;
            // The array is exposed as IEnumerable but is the caller's own array.
            Parameters = parameters;
        }

        /// <summary>
        /// The game action.
        /// </summary>
        /// <value>The game action.</value>
        public string GameAction { get; private set; }

        /// <summary>
        /// The parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public IEnumerable<string> Parameters { get; private set; }
    }

    /// <summary>
    /// Analytics samplers local notification event arguments.
    /// </summary>
    public class LocalNotificationSamplerEventArgs : SamplerBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalNotificationSamplerEventArgs"/> class.
        /// </summary>
        /// <param name="tracked">True to tracked, otherwise false.</param>
        /// <param name="templateName">Template name.</param>
        public LocalNotificationSamplerEventArgs(bool tracked, string templateName)
                     : base(tracked)
        {
            // The template name is read-only to handlers.
            TemplateName = templateName;
        }

        /// <summary>
        /// The name of the template.
        /// </summary>
        /// <value>The name of the template.</value>
        public string TemplateName { get; private set; }
    }

    /// <summary>
    /// Analytics samplers push notification event arguments.
    /// </summary>
    public class PushNotificationSamplerEventArgs : SamplerBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PushNotificationSamplerEventArgs"/> class.
        /// </summary>
        /// <param name="tracked">True to tracked, otherwise false.</param>
        public PushNotificationSamplerEventArgs(bool tracked)
            : base(tracked)
        {
        }
    }

    /// <summary>
    /// Analytics samplers game economy action event arguments.
    /// </summary>
    public class GameEconomyActionSamplerEventArgs : SamplerBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GameEconomyActionSamplerEventArgs"/> class.
        /// </summary>
        /// <param name="tracked">True to tracked, otherwise false.</param>
        /// <param name="currency">Currency.</param>
        /// <param name="categoryAndFeaturePath">Category and feature path.</param>
        public GameEconomyActionSamplerEventArgs(bool tracked, string currency, string categoryAndFeaturePath)
            : base(tracked)
        {
            // The currency is read-only to handlers.
            Currency = currency;
            // The feature path is read-only to handlers.
            CategoryAndFeaturePath = categoryAndFeaturePath;
        }

        /// <summary>
        /// The currency.
        /// </summary>
        /// <value>The currency.</value>
        public string Currency { get; private set; }

        /// <summary>
        /// The category and feature path.
        /// </summary>
        /// <value>The category and feature path.</value>
        public string CategoryAndFeaturePath { get; private set; }
    }

    /// <summary>
    /// Analytics samplers track frame time event arguments.
    /// </summary>
    public class TrackFrameTimeSamplerEventArgs : SamplerBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrackFrameTimeSamplerEventArgs"/> class.
        /// </summary>
        /// <param name="tracked">True to tracked, otherwise false.</param>
        /// <param name="gamePhase">Game phase.</param>
        /// <param name="userData">User data.</param>
        public TrackFrameTimeSamplerEventArgs(bool tracked, GamePhase gamePhase, string userData)
            : base(tracked)
        {
            // The this prefix marks the property apart from the GamePhase type name.
            this.GamePhase = gamePhase;
            // User data is read-only to handlers.
            UserData = userData;
        }

        /// <summary>
        /// The game phase.
        /// </summary>
        /// <value>The game phase.</value>
        public GamePhase GamePhase { get; private set; }

        /// <summary>
        /// The user data.
        /// </summary>
        /// <value>The user data.</value>
        public string UserData { get; private set; }
    }

    /// <summary>
    /// Analytics samplers recorded events event arguments.
    /// </summary>
    public class RecordedEventSamplerEventArgs : SamplerBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecordedEventSamplerEventArgs"/> class.
        /// </summary>
        /// <param name="tracked">True to sample, otherwise false.</param>
        /// <param name="gamePhase">Game phase.</param>
        /// <param name="userData">User data.</param>
        /// <param name="eventName">Event name.</param>
        public RecordedEventSamplerEventArgs(bool tracked, GamePhase gamePhase, string userData, string eventName)
            : base(tracked)
        {   
            // The this prefix marks the property apart from the GamePhase type name.
            this.GamePhase = gamePhase;
            // User data is read-only to handlers.
            UserData = userData;
            // The event name is read-only to handlers.
            EventName = eventName;
        }

        /// <summary>
        /// The name of the event.
        /// </summary>
        /// <value>The name of the event.</value>
        public string EventName { get; private set; }

        /// <summary>
        /// The game phase.
        /// </summary>
        /// <value>The game phase.</value>
        public GamePhase GamePhase { get; private set; }

        /// <summary>
        /// The user data.
        /// </summary>
        /// <value>The user data.</value>
        public string UserData { get; private set; }
    }

    /// <summary>
    /// Analytics sampler base.
    /// </summary>
    public abstract partial class AnalyticsSamplerBase : IDisposable
    {
        #region API

        /// <summary>
        /// Gets or sets the default track non critical.
        /// </summary>
        /// <remarks>Default for non-critical events when no per-event choice is made.</remarks>
        /// <value>The default track non critical.</value>
        public abstract bool DefaultTrackNonCritical { get; set; }

        /// <summary>
        /// Occurs when game language.
        /// </summary>
        public abstract event EventHandler<GameLanguageSamplerEventArgs> GameLanguage;

        /// <summary>
        /// Occurs when level up.
        /// </summary>
        public abstract event EventHandler<LevelUpSamplerEventArgs> LevelUp;

        /// <summary>
        /// Occurs when ftue completed.
        /// </summary>
        public abstract event EventHandler<FtueCompletedSamplerEventArgs> FtueCompleted;

        /// <summary>
        /// Occurs when tutorial completed.
        /// </summary>
        public abstract event EventHandler<TutorialCompletedSamplerEventArgs> TutorialCompleted;

        /// <summary>
        /// Occurs when game action.
        /// </summary>
        public abstract event EventHandler<GameActionSamplerEventArgs> GameAction;

        /// <summary>
        /// Occurs when local notification.
        /// </summary>
        public abstract event EventHandler<LocalNotificationSamplerEventArgs> LocalNotification;

        /// <summary>
        /// Occurs when push notification.
        /// </summary>
        public abstract event EventHandler<PushNotificationSamplerEventArgs> PushNotification;

        /// <summary>
        /// Occurs when game economy action.
        /// </summary>
        public abstract event EventHandler<GameEconomyActionSamplerEventArgs> GameEconomyAction;

        /// <summary>
        /// Occurs when track frame time.
        /// </summary>
        public abstract event EventHandler<TrackFrameTimeSamplerEventArgs> TrackFrameTime;

        /// <summary>
        /// Occurs when recorded event.
        /// </summary>
        public abstract event EventHandler<RecordedEventSamplerEventArgs> RecordedEvent;

        /// <summary>
        /// Releases the resources held by the sampler.
        /// </summary>
        public abstract void Dispose();
        #endregion
    }
}
