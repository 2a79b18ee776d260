using System;
using Wellezo.Core.Util;
using Wellezo.Metrics.Analytics.ExternalFacades;

namespace Wellezo.Metrics.Analytics
{
	/// <summary>
	/// Transaction details coming from completed purchase.
	/// </summary>
	public class TransactionInfo
	{
	    /// <summary>
	    /// Stores the three values as given, with no check for null or empty. Consumers of the
	    /// receipt fields must handle missing data themselves.
	    /// </summary>
	    public TransactionInfo(string transactionId, string receiptData, string receiptSignature)
	    {
	        TransactionId = transactionId;
	        ReceiptData = receiptData;
	        ReceiptSignature = receiptSignature;
	    }

	    /// <summary>
	    /// Setters are private and assigned only in the constructor, so an instance never changes
	    /// after creation.
	    /// </summary>
	    public string TransactionId { get; private set; }

	    public string ReceiptData { get; private set; }

	    public string ReceiptSignature { get; private set; }
	}

    /// <summary>
    /// Abstract contract for an analytics backend. Every event method returns a bool, and the
    /// overloads with fewer arguments are virtual and fill in defaults before delegating to one
    /// abstract overload. A subclass that overrides a convenience overload must keep those
    /// defaults, or callers of the short form will get different behaviour from callers of the full
    /// form.
    /// </summary>
    public abstract class AnalyticsServiceBase : IDisposable
    {

        /// <summary>
        /// Sets the host program callback on application started.
        /// The callback will be triggered when the host program starts certain modules.
        /// </summary>
        public abstract bool OnAppStarted();

        /// <summary>
        /// Sets the host program callback when application shuts down.
        /// The callback will be triggered when the host program is shutting down.
        /// </summary>
        public abstract bool OnAppShutdown();

        /// <summary>
        /// Sets the host program callback when application is paused.
        /// The callback will be triggered when the host program is paused.
        /// </summary>
        public abstract bool OnAppPaused();

        /// <summary>
        /// Sets the host program callback when application is resumed.
        /// The callback will be triggered when the host program is resumed.
        /// </summary>
        public abstract bool OnAppResumed();

        /// <summary>
        /// Triggered periodically while the application is running.
        /// </summary>
        public abstract bool OnHeartBeat();

        /// <summary>
        /// Sets the host program callback to update session Id.
        /// The callback will be triggered when the host is updating its current session Id
        /// and the library needs to sync its own session Id with the host application.
        /// </summary>
        public abstract string SessionId { get; }

        /// <summary>
        /// Sets the host program callback on user authenticated.
        /// This call could be triggered multiple times in one session.
        /// </summary>
        public abstract bool OnUserAuthenticated(Snid snid);

        /// <summary>
        /// Sets the host program callback on game language set.
        /// </summary>
        public abstract bool OnSetGameLanguage(string inGameLanguage);

        /// <summary>
        /// Starts the interactive session, which includes establishing the sessionId and logging this start event.
        /// Note that if startup is failed, all the other external interaction with this instance is basically ignored
        /// with no actions taken.
        /// </summary>
        public virtual bool OnStartInteractive()
        {
            // Forwards a null userData, so implementations of OnStartInteractive(string) must
            // accept null as "no user data" rather than treat it as an error.
            return OnStartInteractive(null);
        }

        /// <summary>
        /// Only this overload is abstract, so it is the single place an implementation handles
        /// interactive startup. The parameterless overload routes here unless a subclass overrides
        /// it.
        /// </summary>
        public abstract bool OnStartInteractive(string userData);

        /// <summary>
        /// Triggered when interactive session has been ended.
        /// </summary>
        public abstract bool OnStopInteractive();

        /// <summary>
        /// Triggered when a cash payment is successful.
        /// </summary>
        /// <param name="transactionInfo">Information about the completed purchase and any accompanying data.</param>
        /// <param name="localCurrency">The ISO 4217 currency code or a custom currency code that was
        /// used for the payment.</param>
        /// <param name="priceInLocalCurrency"> The amount that was spent on the payment.</param>
        /// <param name="gameCurrency"> The overall in-game currency that was purchased through the payment.</param>
        /// <param name="amountOfGameCurrencyPurchased"> The amount in game currency the user got.</param>
        public abstract bool OnSuccessfulPurchase(TransactionInfo transactionInfo, string localCurrency, double priceInLocalCurrency,
            string gameCurrency, double amountOfGameCurrencyPurchased
            );

        /// <summary>
        /// Beginning a new analytics gameplay session, ending the previous one.
        /// </summary>
        public abstract bool OnRenewSession(bool isOffline);

        /// <summary>
        /// Triggered when an unexpected crashing exception is raised.
        /// </summary>
        /// <returns>true when crash report has been stored locally for later upload, or false otherwise.</returns>
        /// <param name="crashInfo">Description with stack trace for this unexpected exception.</param>
        public abstract bool OnCrash(string crashInfo);

        /// <summary>
        /// Triggered when a player has leveled up in the game.
        /// </summary>
        /// <param name="level"> The player’s current level</param>
        public abstract bool OnLevelUp(string level);

        /// <summary>
        /// Used when the player has finished the FTUE, first-time user experience
        /// </summary>
        public abstract bool OnFtueCompleted();

        /// <summary>
        /// Used when the player has finished the specified tutorial.
        /// </summary>
        /// <param name="tutorialName"> The name of the tutorial, such as initialTutorial.</param>
        public abstract bool OnTutorialCompleted(string tutorialName);

        /// <summary>
        /// Used when the player has registered.
        /// </summary>
        public abstract bool OnUserRegistered(Snid snid);

        /// <summary>
        /// Triggered when specified user makes certain game action
        /// </summary>
        /// <param name="gameAction">the action name, which is from the predefined list in the analytics
        /// </param>
        /// <param name="value">the amount of the action raised, for example pulled the spin a good amount of times</param>
        /// <param name="parameters">the optional parameters, which are usually the properties for that account, for
        /// example the specified collect item in the event.</param>
        public abstract bool OnGameAction(string gameAction, int value, params string[] parameters);

        /// <summary>
        /// Triggered when specified user makes certain game action
        /// </summary>
        /// <param name="gameAction">the action name, which is from the predefined list in the analytics</param>
        /// <param name="parameters">the optional parameters, which are usually the properties for that account, for
        /// example the specified collect item in the event.</param>
        public virtual bool OnGameAction(string gameAction, params string[] parameters)
        {
            // Defaults the action value to 1, so a call with only a name and parameters counts as
            // one occurrence of the action.
            return OnGameAction(gameAction, 1, parameters);
        }

        /// <summary>
        /// Triggered when specified user makes certain game action
        /// </summary>
        /// <param name="gameAction">the action name, which is from the predefined list in the analytics</param>
        public virtual bool OnGameAction(string gameAction)
        {
            // Passes null as the params array, not an empty array. Implementations of the abstract
            // overload must therefore handle a null parameters argument as well as an empty one.
            return OnGameAction(gameAction, 1, null);
        }

        /// <summary>
        /// Triggered when a local notification has been scheduled to be delivered. 
        /// </summary>
        /// <param name="templateName">The template name assigned to this notification, or null if the template name is empty or does not exists</param>
        /// <param name="notificationId">the id assigned to this notification, or null if the id is empty or does not exists</param>
        /// <param name="utcDeliveryTime">Date and time to schedule the notification</param>
        public abstract bool OnLocalNotificationScheduled(string templateName, string notificationId, DateTime utcDeliveryTime);

        /// <summary>
        /// Triggered when a scheduled local notification has been canceled and will not be delivered.
        /// 
        /// A scheduled local notification could be canceled for a number of reasons.
        /// Cancel all events - Occurs when user cancels all local notifications
        /// Cancel event - Occurs when a specific local notification is canceled
        /// Remove event - Occurs when a local notification is no longer needed or is expired
        /// 
        /// </summary>
        /// <param name="templateName">The template name assigned to this notification, or null if the template name is empty or does not exists</param>
        /// <param name="notificationId">The id assigned to this notification, or null if the id is empty or does not exists</param>
        public abstract bool OnLocalNotificationCanceled(string templateName, string notificationId);

        /// <summary>
        /// Triggered when the local notification was shown due to the user's action (user started the game by tapping the notification).
        /// </summary>
        /// <param name="templateName">The template name assigned to this notification, or null if the template name is empty or does not exists</param>
        /// <param name="notificationId">the id assigned to this notification, or null if the id is empty or does not exists</param>
        public abstract bool OnLocalNotificationClicked(string templateName, string notificationId);

        /// <summary>
        /// Triggered when the push notification was shown due to the user's action (user started the game by tapping the push notification).
        /// </summary>
        /// <param name="sendKey">Value sent by the server indicating what the notification was for.</param>
        public abstract bool OnPushNotificationClicked(string sendKey);

        /// <summary>
        /// Triggered when a user acquires or spends currency.
        /// </summary>
        /// <param name="currency">The currency being awarded/spent (e.g. Coins/Stars).</param>
        /// <param name="categoryAndFeaturePath">The hierarchical location specifying where the action takes place inside the game, constructed as a string with period-delimited values e.g. CategoryActivity.Feature.Subfeature</param>
        /// <param name="gameEconomy">The category of the notification from within the GameEconomic enum.</param>
        /// <param name="amount">How much currency being awarded/spent (number of coins/stars).</param>
        /// <param name="balanceAfter">Total amount of the given currency the user has after this action.</param>
        public virtual bool OnGameEconomyAction(string currency, string categoryAndFeaturePath, GameEconomy gameEconomy, double amount, double balanceAfter)
        {
            // Passes null for paidAmountIfMixedSpend, meaning the spend is not split between
            // premium and secondary currency. The abstract overload must accept null.
            return OnGameEconomyAction(currency, categoryAndFeaturePath, gameEconomy, amount, balanceAfter, null);
        }

        /// <summary>
        /// Triggered when a user acquires or spends currency.
        /// </summary>
        /// <param name="currency">The currency being awarded/spent (e.g. Coins/Stars).</param>
        /// <param name="categoryAndFeaturePath">The hierarchical location specifying where the action takes place inside the game, constructed as a string with period-delimited values e.g. CategoryActivity.Feature.Subfeature</param>
        /// <param name="gameEconomy">The category of the notification from within the GameEconomic enum.</param>
        /// <param name="amount">How much currency being awarded/spent (number of coins/stars).</param>
        /// <param name="balanceAfter">Total amount of the given currency the user has after this action.</param>
        /// <param name="paidAmountIfMixedSpend">Only for spending of premium currency. Sets amount of the action paid with premium currency. Amount paid with secondary currency will be calculated and sent separately.</param>
        public abstract bool OnGameEconomyAction(string currency, string categoryAndFeaturePath, GameEconomy gameEconomy, double amount, double balanceAfter, double? paidAmountIfMixedSpend);

        /// <summary>
        /// Triggers an event which has been initiated, typically to measure how long it takes until the event completes.
        /// For example, this can be called to measure how long it takes for the game to load (both for the app as a whole and for various scenes in the game).
        /// This method is asynchronous, and will return back as soon as the analytics library has made a copy of the eventName and userData.
        /// </summary>
        /// <param name="eventName">Name of the event to track. This must be kept alphanumeric and without special characters.
        /// String can be any length up to LibIPMetricaRequestMaxLength in RecordedEvents.h.
        /// No curses or swearwords or any suggestive content is allowed in this naming.
        /// There are no other limits on what this value can be, meaning it is completely up to you.
        /// However, one suggestion is the following format: “load_scene_tournaments_large”.
        /// This highlights that tournaments scene load completed within 500 ms.
        /// These generic names are important if you want to track things on a per-byte basis,
        /// such as when we limit events to one per 100 events, per user, per play session.</param>
        [Obsolete("Use AnalyticsTelemetry.BeginRecordedEvent() instead.")]
        public virtual bool BeginRecordedEvent(string eventName, out RecordedEventId eventId)
        {
            // Forwards a null eventUserData. Any implementation that needs user data for a
            // recorded event must treat null as absent.
            return BeginRecordedEvent(eventName, null, out eventId);
        }

        /// <summary>
        /// Triggers an event which has been initiated, typically to measure how long it takes until the event completes.
        /// For example, this can be called to measure how long it takes for the game to load (both for the app as a whole and for various scenes in the game).
        /// This method is asynchronous, and will return back as soon as the analytics library has made a copy of the eventName and userData.
        /// </summary>
        /// <param name="eventName">Name of the event to track. This must be kept alphanumeric and without special characters.
        /// String can be any length up to LibIPMetricaRequestMaxLength in RecordedEvents.h.
        /// No curses or swearwords or any suggestive content is allowed in this naming.
        /// There are no other limits on what this value can be, meaning it is completely up to you.
        /// However, one suggestion is the following format: “load_scene_tournaments_large”.
        /// This highlights that tournaments scene load completed within 500 ms.
        /// These generic names are important if you want to track things on a per-byte basis,
        /// such as when we limit events to one per 100 events, per user, per play session.</param>
        /// <param name="eventUserData">Implementation specific data passed by host game to be associated the recorded event.
        /// This could be optional for any game. For MATE, this data is required so as to correlate which Mate experiment triggered
        /// from the host game, and allow LI tracking library to generate proper event.</param>
        [Obsolete("Use AnalyticsTelemetry.BeginRecordedEvent() instead.")]
        public abstract bool BeginRecordedEvent(string eventName, string eventUserData, out RecordedEventId eventId);

        /// <summary>
        /// Ends an event wherein this tells the analytics library that the event has completed, and returns back the duration of the event.
        /// </summary>
        /// <param name="eventId">Recorded event ID that had been started by BeginRecordedEvent.</param>
        [Obsolete("Use AnalyticsTelemetry.EndRecordedEvent() instead.")]
        public abstract bool EndRecordedEvent(RecordedEventId eventId);

        /// <summary>
        /// Triggers an event which has been completed, typically to measure how long it takes until the event completes.
        /// For example, this can be called to measure how long it takes for the game to load (both for the app as a whole and for various scenes in the game).
        /// This method is asynchronous, and will return back as soon as the analytics library has made a copy of the eventName and userData.
        /// </summary>
        /// <param name="eventName">Name of the event to track. This must be kept alphanumeric and without special characters.
        /// String can be any length up to LibIPMetricaRequestMaxLength in RecordedEvents.h.
        /// No curses or swearwords or any suggestive content is allowed in this naming.
        /// There are no other limits on what this value can be, meaning it is completely up to you.
        /// However, one suggestion is the following format: “load_scene_tournaments_large”.
        /// This highlights that tournaments scene load completed within 500 ms.
        /// These generic names are important if you want to track things on a per-byte basis,
        /// such as when we limit events to one per 100 events, per user, per play session.</param>
        /// <param name="eventDuration">Duration of the given recorded event.</param>
        [Obsolete("Use AnalyticsTelemetry.OnRecordedEvent() instead.")]
        public virtual bool OnRecordedEvent(string eventName, TimeSpan eventDuration)
        {
            // Forwards a null eventUserData to the abstract overload while keeping the duration
            // unchanged.
            return OnRecordedEvent(eventName, null, eventDuration);
        }

        /// <summary>
        /// Triggers an event which has been completed, typically to measure how long it takes until the event completes.
        /// For example, this can be called to measure how long it takes for the game to load (both for the app as a whole and for various scenes in the game).
        /// This method is asynchronous, and will return back as soon as the analytics library has made a copy of the eventName and userData.
        /// </summary>
        /// <param name="eventName">Name of the event to track. This must be kept alphanumeric and without special characters.
        /// String can be any length up to LibIPMetricaRequestMaxLength in RecordedEvents.h.
        /// No curses or swearwords or any suggestive content is allowed in this naming.
        /// There are no other limits on what this value can be, meaning it is completely up to you.
        /// However, one suggestion is the following format: “load_scene_tournaments_large”.
        /// This highlights that tournaments scene load completed within 500 ms.
        /// These generic names are important if you want to track things on a per-byte basis,
        /// such as when we limit events to one per 100 events, per user, per play session.</param>
        /// <param name="eventUserData">Implementation specific data passed by host game to be associated the recorded event.
        /// This could be optional for any game. For MATE, this data is required so as to correlate which Mate experiment triggered
        /// from the host game, and allow LI tracking library to generate proper event.</param>
        /// <param name="eventDuration">Duration of the given recorded event.</param>
        [Obsolete("Use AnalyticsTelemetry.OnRecordedEvent() instead.")]
        public abstract bool OnRecordedEvent(string eventName, string eventUserData, TimeSpan eventDuration);

        /// <summary>
        /// Triggers an event which has been completed, typically to capture the interval with which the game indicates the frame has been updated at certain stage.
        /// For example, this can be called to measure the time between each frame during the menu states.
        /// </summary>
        /// <param name="phase">Value indicating which phase the game was in while rendering the frame.</param>
        /// <param name="frameTimeInMs">Interval of the frame time, from the last frame to the frame that is triggering this event.</param>
        public virtual bool DoTrackFrameTime(GamePhase phase, double frameTimeInMs)
        {
            // Forwards a null userData to the abstract overload, so frame time samples recorded
            // through this overload carry no implementation-specific data.
            return DoTrackFrameTime(phase, null, frameTimeInMs);
        }

        /// <summary>
        /// Triggers an event which has been completed, typically to capture the interval with which the game indicates the frame has been updated at certain stage.
        /// For example, this can be called to measure the time between each frame during the menu states.
        /// </summary>
        /// <param name="phase">Value indicating which phase the game was in while rendering the frame.</param>
        /// <param name="userData">Implementation specific data passed by host game to be associated the recorded event.
        /// This could be optional for any game. For MATE, this data is required so as to correlate which Mate experiment triggered
        /// from the host game, and allow LI tracking library to generate proper event.</param>
        /// <param name="frameTimeInMs">Interval of the frame time, from the last frame to the frame that is triggering this event.</param>
        public abstract bool DoTrackFrameTime(GamePhase phase, string userData, double frameTimeInMs);

        /// <summary>
        /// Sets the host program callback instead of having library call it when library needs to log events.
        /// This callback is passing a full url to service and callback function then can sent it as POST or GET.
        /// To make sure it's secure and private, we are using POST here.
        /// </summary>
        [Obsolete("Update the value in Settings instead.")]
        public abstract LogServiceBase LogServiceWrapper { get; set; } // Sets the callback to execute when fire an event.

        #region IDisposable implementation

        /// <summary>
        /// All necessary clean-up work should be handled here.
        /// </summary>
        public abstract void Dispose();

        #endregion
    }
}
