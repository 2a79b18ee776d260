using System;
using Wellezo.Core.Util;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// AnalyticsHooks acts as the central event aggregator for the analytics package.
    /// </summary>
    public class AnalyticsHooks : AnalyticsHooksBase
    {
        #region Internal implementation
        /// <summary>
        /// The shared state.
        /// </summary>
        private SharedState mSharedState;

        /// <summary>
        /// The disposed flag.
        /// </summary>
        private bool mDisposed;
        #endregion

        #region  Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Wellezo.Metrics.Analytics.AnalyticsHooks"/> class.
        /// </summary>
        public AnalyticsHooks()
        {
        }
        #endregion

        #region Implementation

        /// <summary>
        /// Raises the <see cref="AppStarted"/> event.
        /// </summary>
        internal void RaiseAppStarted()
        {
            // Every Raise method checks disposal first, so raising after Dispose throws
            // ObjectDisposedException even when nobody is subscribed.
            CheckNotDisposed();
            // A null event field means no subscribers; without this check, invoking it would throw
            // NullReferenceException.
            if (AppStarted != null)
            {
                // A fresh args object is built on every raise, so each raise has its own instance
                // and one listener's mutations cannot carry into the next raise.
                AppStarted(this, new AppStartedEventArgs());
            }
        }

        /// <summary>
        /// Raises the <see cref="AppShutdown"/> event.
        /// </summary>
        internal void RaiseAppShutdown()
        {
            // Shutdown is refused once disposed, so the package must raise AppShutdown before it
            // disposes the hooks.
            CheckNotDisposed();
            if (AppShutdown != null)
            {
                // Handlers run synchronously in subscription order, and an exception from one
                // stops the handlers after it.
                AppShutdown(this, new AppShutdownEventArgs());
            }
        }

        /// <summary>
        /// Raises the <see cref="AppPaused"/> event.
        /// </summary>
        internal void RaiseAppPaused()
        {
            // Raising on a disposed instance throws here rather than silently dropping the pause.
            CheckNotDisposed();
            if (AppPaused != null)
            {
                // Listeners run on the caller's thread before this method returns.
                AppPaused(this, new AppPausedEventArgs());
            }
        }

        /// <summary>
        /// Raises the <see cref="AppResumed"/> event.
        /// </summary>
        internal void RaiseAppResumed()
        {
            // Same disposal rule as the other raises: resume after Dispose throws.
            CheckNotDisposed();
            if (AppResumed != null)
            {
                // The field is read twice, once to test and once to invoke, so a handler removed
                // between them on another thread can still leave a null here.
                AppResumed(this, new AppResumedEventArgs());
            }
        }

        /// <summary>
        /// Raises the <see cref="UserAuthenticated"/> event.
        /// </summary>
        /// <param name="snid">Snid.</param>
        internal void RaiseUserAuthenticated(Snid snid)
        {
            // The snid is passed through unchecked, so listeners see whatever value the caller
            // supplied.
            CheckNotDisposed();
            if (UserAuthenticated != null)
            {
                // The args hold the snid in a readonly field, so listeners cannot swap it for
                // later handlers.
                UserAuthenticated(this, new UserAuthenticatedEventArgs(snid));
            }
        }

        /// <summary>
        /// Raises the <see cref="SetGameLanguage"/> event.
        /// </summary>
        /// <param name="inGameLanguage">In game language.</param>
        internal void RaiseSetGameLanguage(string inGameLanguage)
        {
            // The language string is forwarded as given; null or empty values reach listeners
            // unchanged.
            CheckNotDisposed();
            if (SetGameLanguage != null)
            {
                // The sampler is not consulted here, so any tracking decision for the language
                // rests with the caller.
                SetGameLanguage(this, new SetGameLanguageEventArgs(inGameLanguage));
            }
        }

        /// <summary>
        /// Raises the <see cref="StartInteractive"/> event.
        /// </summary>
        /// <param name="userData">User data.</param>
        internal void RaiseStartInteractive(string userData)
        {
            // The userData string is passed through verbatim.
            CheckNotDisposed();
            if (StartInteractive != null)
            {
                // Each raise carries its own StartInteractiveEventArgs instance.
                StartInteractive(this, new StartInteractiveEventArgs(userData));
            }
        }

        /// <summary>
        /// Raises the <see cref="StopInteractive"/> event.
        /// </summary>
        internal void RaiseStopInteractive()
        {
            // Stop carries no payload, so listeners must pair it with the earlier start
            // themselves.
            CheckNotDisposed();
            if (StopInteractive != null)
            {
                // An empty args object is still allocated on every stop.
                StopInteractive(this, new StopInteractiveEventArgs());
            }
        }

        /// <summary>
        /// Raises the <see cref="HeartBeat"/> event.
        /// </summary>
        internal void RaiseHeartBeat()
        {
            // Heartbeats allocate one args object per raise while someone is subscribed; with no
            // subscribers nothing is allocated.
            CheckNotDisposed();
            if (HeartBeat != null)
            {
                // Listeners run synchronously, so a slow handler delays the caller of every
                // heartbeat.
                HeartBeat(this, new HeartBeatEventArgs());
            }
        }

        /// <summary>
        /// Raises the <see cref="TrackFrameTime"/> event.
        /// </summary>
        /// <param name="gamePhase">Game phase.</param>
        /// <param name="userData">User data.</param>
        /// <param name="frameTimeInMs">Frame time in milliseconds.</param>
        internal void RaiseTrackFrameTime(GamePhase gamePhase, string userData, double frameTimeInMs)
        {
            // The frame time is passed as a double in milliseconds with no range check; negative
            // or NaN values reach listeners unchanged.
            CheckNotDisposed();
            if (TrackFrameTime != null)
            {
                // Raising does not consult the sampler, so any sampling must happen before this
                // call.
                TrackFrameTime(this, new TrackFrameTimeEventArgs(gamePhase, userData, frameTimeInMs));
            }
        }

        /// <summary>
        /// Raises the <see cref="RecordedEvent"/> event.
        /// </summary>
        /// <param name="gamePhase">Game phase.</param>
        /// <param name="userData">User data.</param>
        /// <param name="eventName">Event name.</param>
        /// <param name="eventUserData">Event user data.</param>
        /// <param name="duration">The duration.</param>
        internal void RaiseRecordedEvent(GamePhase gamePhase, string userData, string eventName, string eventUserData, TimeSpan duration)
        {
            // The duration TimeSpan is forwarded as given; a zero or negative span is not
            // rejected.
            CheckNotDisposed();
            if (RecordedEvent != null)
            {
                // These args leave Discarded at its default of false, which separates them from
                // the discarded path.
                RecordedEvent(this, new RecordedEventArgs(gamePhase, userData, eventName, eventUserData, duration));
            }
        }

        /// <summary>
        /// Raises the <see cref="DiscardedRecordedEvent"/> event.
        /// </summary>
        /// <param name="gamePhase">Game phase.</param>
        /// <param name="userData">User data.</param>
        /// <param name="eventName">Event name.</param>
        /// <param name="eventUserData">Event user data.</param>
        internal void RaiseDiscardedRecordedEvent(GamePhase gamePhase, string userData, string eventName, string eventUserData)
        {
            // The discarded path carries no duration; its args always have a zero TimeSpan and
            // Discarded set to true.
            CheckNotDisposed();
            if (DiscardedRecordedEvent != null)
            {
                // DiscardedRecordedEventArgs derives from RecordedEventArgs, so a listener that
                // accepts the base type can treat both alike.
                DiscardedRecordedEvent(this, new DiscardedRecordedEventArgs(gamePhase, userData, eventName, eventUserData));
            }
        }

        /// <summary>
        /// Raises the <see cref="CodeFlow"/> event.
        /// </summary>
        /// <param name="gamePhase">Game phase.</param>
        /// <param name="userData">The user data.</param>
        /// <param name="codeFlowName">Code flow name.</param>
        /// <param name="codeFlowUserData">Code flow user data.</param>
        /// <param name="state">State.</param>
        /// <param name="codeFlowInfo">Info.</param>
        internal void RaiseCodeFlow(GamePhase gamePhase, string userData, string codeFlowName, string codeFlowUserData, CodeZaldeLin state, string codeFlowInfo)
        {
            // The state and info are passed unchecked; codeFlowInfo may be null.
            CheckNotDisposed();
            if (CodeFlow != null)
            {
                // Listeners receive the state exactly as given, so any check of state order is
                // left to them.
                CodeFlow(this, new CodeFlowEventArgs(gamePhase, userData, codeFlowName, codeFlowUserData, state, codeFlowInfo));
            }
        }

        /// <summary>
        /// Raises the <see cref="MissingCodeFlow"/> event.
        /// </summary>
        /// <param name="gamePhase">Game phase.</param>
        /// <param name="userData">The user data.</param>
        /// <param name="codeFlowName">Code flow name.</param>
        /// <param name="codeFlowUserData">Code flow user data.</param>
        internal void RaiseMissingCodeFlow(GamePhase gamePhase, string userData, string codeFlowName, string codeFlowUserData)
        {
            // Missing flows carry no info string; their args always have state Missing and a null
            // CodeFlowInfo.
            CheckNotDisposed();
            if (MissingCodeFlow != null)
            {
                // MissingCodeFlowEventArgs derives from CodeFlowEventArgs, so a plain code-flow
                // listener can read it the same way.
                MissingCodeFlow(this, new MissingCodeFlowEventArgs(gamePhase, userData, codeFlowName, codeFlowUserData));
            }
        }

        /// <summary>
        /// Raises the <see cref="SuccessfulPurchase"/> event.
        /// </summary>
        /// <param name="transactionInfo">Transaction info.</param>
        /// <param name="localCurrency">Local currency.</param>
        /// <param name="priceInLocalCurrency">Price in local currency.</param>
        /// <param name="gameCurrency">Game currency.</param>
        /// <param name="amountOfGameCurrencyPurchased">Amount of game currency purchased.</param>
        internal void RaiseSuccessfulPurchase(TransactionInfo transactionInfo, string localCurrency, double priceInLocalCurrency, string gameCurrency, double amountOfGameCurrencyPurchased)
        {
            // Purchases bypass the sampler entirely and are raised whenever this method is called.
            CheckNotDisposed();
            if (SuccessfulPurchase != null)
            {
                // Price and amount are doubles, passed through with no rounding or currency
                // validation.
                SuccessfulPurchase(this, new SuccessfulPurchaseEventArgs(transactionInfo, localCurrency, priceInLocalCurrency, gameCurrency, amountOfGameCurrencyPurchased));
            }
        }

        /// <summary>
        /// Raises the <see cref="RenewSession"/> event.
        /// </summary>
        /// <param name="isOffline">If set to <c>true</c> is offline.</param>
        internal void RaiseRenewSession(bool isOffline)
        {
            // The offline flag is stored as given for listeners to branch on.
            CheckNotDisposed();
            if (RenewSession != null)
            {
                // Session renewal is raised without consulting the sampler.
                RenewSession(this, new RenewSessionEventArgs(isOffline));
            }
        }

        /// <summary>
        /// Raises the <see cref="Crash"/> event.
        /// </summary>
        /// <param name="crashInfo">Crash info.</param>
        internal void RaiseCrash(string crashInfo)
        {
            // A crash raised after Dispose throws ObjectDisposedException, which could mask the
            // original failure at the call site.
            CheckNotDisposed();
            if (Crash != null)
            {
                // The crash info string is forwarded as is and may be null.
                Crash(this, new CrashEventArgs(crashInfo));
            }
        }

        /// <summary>
        /// Raises the <see cref="LevelUp"/> event.
        /// </summary>
        /// <param name="level">The level.</param>
        internal void RaiseLevelUp(string level)
        {
            // Level is a string, so the hub does no numeric ordering or validation.
            CheckNotDisposed();
            if (LevelUp != null)
            {
                // Sampling for level-ups is a separate step in AnalyticsSampler; this raise does
                // not consult it.
                LevelUp(this, new LevelUpEventArgs(level));
            }
        }

        /// <summary>
        /// Raises the <see cref="FtueCompleted"/> event.
        /// </summary>
        internal void RaiseFtueCompleted()
        {
            // Nothing here blocks repeat raises, so duplicate completions reach listeners.
            CheckNotDisposed();
            if (FtueCompleted != null)
            {
                // This event carries no payload.
                FtueCompleted(this, new FtueCompletedEventArgs());
            }
        }

        /// <summary>
        /// Raises the <see cref="TutorialCompleted"/> event.
        /// </summary>
        /// <param name="tutorialName">The name of the tutorial.</param>
        internal void RaiseTutorialCompleted(string tutorialName)
        {
            // The tutorial name is passed through unchanged, including null.
            CheckNotDisposed();
            if (TutorialCompleted != null)
            {
                // Raising here is independent of ShouldTrackTutorialCompleted.
                TutorialCompleted(this, new TutorialCompletedEventArgs(tutorialName));
            }
        }

        /// <summary>
        /// Raises the <see cref="UserRegistered"/> event.
        /// </summary>
        /// <param name="snid">SNID of the user who has registered.</param>
        internal void RaiseUserRegistered(Snid snid)
        {
            // Registration and authentication are separate events, even though both carry only a
            // snid.
            CheckNotDisposed();
            if (UserRegistered != null)
            {
                // The snid is stored readonly in the args.
                UserRegistered(this, new UserRegisteredEventArgs(snid));
            }
        }

        /// <summary>
        /// Raises the <see cref="GameAction"/> event.
        /// </summary>
        /// <param name="gameAction">Game action.</param>
        /// <param name="value">Value.</param>
        /// <param name="parameters">Parameters.</param>
        internal void RaiseGameAction(string gameAction, int value, string[] parameters)
        {
            // The parameters array is not copied, so later changes by the caller show through the
            // args' Parameters.
            CheckNotDisposed();
            if (GameAction != null)
            {
                // Args expose the array as IEnumerable<string>, but a listener could still cast it
                // back and mutate it.
                GameAction(this, new GameActionEventArgs(gameAction, value, parameters));
            }
        }

        /// <summary>
        /// Raises the <see cref="LocalNotificationScheduled"/> event.
        /// </summary>
        /// <param name="templateName">Template name.</param>
        /// <param name="notificationId">Notification identifier.</param>
        /// <param name="utcDeliveryTime">Utc delivery time.</param>
        internal void RaiseLocalNotificationScheduled(string templateName, string notificationId, DateTime utcDeliveryTime)
        {
            // The delivery time is taken as given; nothing here checks that its Kind is Utc.
            CheckNotDisposed();
            if (LocalNotificationScheduled != null)
            {
                // The args store the DateTime unchanged.
                LocalNotificationScheduled(this, new LocalNotificationScheduledEventArgs(templateName, notificationId, utcDeliveryTime));
            }
        }

        /// <summary>
        /// Raises the <see cref="LocalNotificationCanceled"/> event.
        /// </summary>
        /// <param name="templateName">Template name.</param>
        /// <param name="notificationId">Notification identifier.</param>
        internal void RaiseLocalNotificationCanceled(string templateName, string notificationId)
        {
            // Cancel and click carry the same two fields and differ only by event.
            CheckNotDisposed();
            if (LocalNotificationCanceled != null)
            {
                // The notification id is not looked up against any scheduled one.
                LocalNotificationCanceled(this, new LocalNotificationCanceledEventArgs(templateName, notificationId));
            }
        }

        /// <summary>
        /// Raises the <see cref="LocalNotificationClicked"/> event.
        /// </summary>
        /// <param name="templateName">Template name.</param>
        /// <param name="notificationId">Notification identifier.</param>
        internal void RaiseLocalNotificationClicked(string templateName, string notificationId)
        {
            // Click reports follow the same pass-through rule as cancel.
            CheckNotDisposed();
            if (LocalNotificationClicked != null)
            {
                // Each click allocates new args.
                LocalNotificationClicked(this, new LocalNotificationClickedEventArgs(templateName, notificationId));
            }
        }

        /// <summary>
        /// Raises the <see cref="PushNotificationClicked"/> event.
        /// </summary>
        /// <param name="sendKey">Send key.</param>
        internal void RaisePushNotificationClicked(string sendKey)
        {
            // The send key is forwarded verbatim.
            CheckNotDisposed();
            if (PushNotificationClicked != null)
            {
                // The push sampler takes no arguments, so any filtering by key must happen in
                // listeners.
                PushNotificationClicked(this, new PushNotificationClickedEventArgs(sendKey));
            }
        }

        /// <summary>
        /// Raises the <see cref="GameEconomyAction"/> event.
        /// </summary>
        /// <param name="currency">Currency.</param>
        /// <param name="categoryAndFeaturePath">Category and feature path.</param>
        /// <param name="gameEconomy">Game economy.</param>
        /// <param name="amount">Amount.</param>
        /// <param name="balanceAfter">Balance after.</param>
        /// <param name="paidAmountIfMixedSpend">Paid amount if mixed spend.</param>
        internal void RaiseGameEconomyAction(string currency, string categoryAndFeaturePath, GameEconomy gameEconomy, double amount, double balanceAfter, double? paidAmountIfMixedSpend)
        {
            // A null paidAmountIfMixedSpend means no paid part; it stays null through to the args.
            CheckNotDisposed();
            if (GameEconomyAction != null)
            {
                // Amount and balance are passed unchecked; the hub does not verify that
                // balanceAfter matches any earlier balance.
                GameEconomyAction(this, new GameEconomyActionEventArgs(currency,
                    categoryAndFeaturePath,
                    gameEconomy,
                    amount,
                    balanceAfter,
                    paidAmountIfMixedSpend));
            }
        }
        #endregion

        #region AnalyticsHooksBase    implementation

        /// <inheritdoc/>
        public override event EventHandler<AppStartedEventArgs> AppStarted;

        /// <inheritdoc/>
        public override event EventHandler<AppShutdownEventArgs> AppShutdown;

        /// <inheritdoc/>
        public override event EventHandler<AppPausedEventArgs> AppPaused;

        /// <inheritdoc/>
        public override event EventHandler<AppResumedEventArgs> AppResumed;

        /// <inheritdoc/>
        public override event EventHandler<UserAuthenticatedEventArgs> UserAuthenticated;

        /// <inheritdoc/>
        public override event EventHandler<SetGameLanguageEventArgs> SetGameLanguage;

        /// <inheritdoc/>
        public override event EventHandler<StartInteractiveEventArgs> StartInteractive;

        /// <inheritdoc/>
        public override event EventHandler<StopInteractiveEventArgs> StopInteractive;

        /// <inheritdoc/>
        public override event EventHandler<HeartBeatEventArgs> HeartBeat;

        /// <inheritdoc/>
        public override event EventHandler<TrackFrameTimeEventArgs> TrackFrameTime;

        /// <inheritdoc/>
        public override event EventHandler<RecordedEventArgs> RecordedEvent;
            
        /// <inheritdoc/>
        public override event EventHandler<DiscardedRecordedEventArgs> DiscardedRecordedEvent;

        /// <inheritdoc/>
        public override event EventHandler<CodeFlowEventArgs> CodeFlow;

        /// <inheritdoc/>
        public override event EventHandler<MissingCodeFlowEventArgs> MissingCodeFlow;

        /// <inheritdoc/>
        public override event EventHandler<SuccessfulPurchaseEventArgs> SuccessfulPurchase;

        /// <inheritdoc/>
        public override event EventHandler<RenewSessionEventArgs> RenewSession;

        /// <inheritdoc/>
        public override event EventHandler<CrashEventArgs> Crash;

        /// <inheritdoc/>
        public override event EventHandler<LevelUpEventArgs> LevelUp;

        /// <inheritdoc/>
        public override event EventHandler<FtueCompletedEventArgs> FtueCompleted;

        /// <inheritdoc/>
        public override event EventHandler<TutorialCompletedEventArgs> TutorialCompleted;

        /// <inheritdoc/>
        public override event EventHandler<UserRegisteredEventArgs> UserRegistered;

        /// <inheritdoc/>
        public override event EventHandler<GameActionEventArgs> GameAction;

        /// <inheritdoc/>
        public override event EventHandler<LocalNotificationScheduledEventArgs> LocalNotificationScheduled;

        /// <inheritdoc/>
        public override event EventHandler<LocalNotificationCanceledEventArgs> LocalNotificationCanceled;

        /// <inheritdoc/>
        public override event EventHandler<LocalNotificationClickedEventArgs> LocalNotificationClicked;

        /// <inheritdoc/>
        public override event EventHandler<PushNotificationClickedEventArgs> PushNotificationClicked;

        /// <inheritdoc/>
        public override event EventHandler<GameEconomyActionEventArgs> GameEconomyAction;

        /// <inheritdoc/>
        public override void Dispose()
        {
            // Dispose only sets the flag and does not clear subscribers, so later raises throw
            // instead of reaching them.
            mDisposed = true;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Checks not disposed.
        /// </summary>
        private void CheckNotDisposed()
        {
            // This is a plain bool read with no locking; a raise on another thread may not see a
            // concurrent Dispose.
            if (mDisposed)
            {
                // The name passed here becomes the ObjectDisposedException's object name.
                throw new ObjectDisposedException("AnalyticsHooks");
            }
        }
        #endregion
    }
}
