using System;
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// Hooks base event arguments.
    /// </summary>
    public abstract class HooksBaseEventArgs : EventArgs
    {
        #region Implementation

        /// <summary>
        /// Initializes a new instance of the <see cref="HooksBaseEventArgs"/> class.
        /// </summary>
        protected HooksBaseEventArgs()
        {            
        }
        #endregion
    }

    /// <summary>
    /// App started event arguments.
    /// </summary>
    public class AppStartedEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppStartedEventArgs"/> class.
        /// </summary>
        public AppStartedEventArgs()
            : base()
        {            
        }
    }

    /// <summary>
    /// App shutdown event arguments.
    /// </summary>
    public class AppShutdownEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppShutdownEventArgs"/> class.
        /// </summary>
        public AppShutdownEventArgs()
            : base()
        {            
        }
    }

    /// <summary>
    /// App paused event arguments.
    /// </summary>
    public class AppPausedEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppPausedEventArgs"/> class.
        /// </summary>
        public AppPausedEventArgs()
            : base()
        {            
        }
    }

    /// <summary>
    /// App resumed event arguments.
    /// </summary>
    public class AppResumedEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppResumedEventArgs"/> class.
        /// </summary>
        public AppResumedEventArgs()
            : base()
        {            
        }
    }

    /// <summary>
    /// User authenticated event arguments.
    /// </summary>
    public class UserAuthenticatedEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The snid.
        /// </summary>
        public readonly Snid Snid;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserAuthenticatedEventArgs"/> class.
        /// </summary>
        /// <param name="snid">Snid.</param>
        public UserAuthenticatedEventArgs(Snid snid)
            : base()
        {
            // Snid is stored as given.
            Snid = snid;
        }
    }

    /// <summary>
    /// Set game language event arguments.
    /// </summary>
    public class SetGameLanguageEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The in game language.
        /// </summary>
        public readonly string InGameLanguage;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetGameLanguageEventArgs"/> class.
        /// </summary>
        /// <param name="inGameLanguage">In game language.</param>
        public SetGameLanguageEventArgs(string inGameLanguage)
            : base()
        {
            // The language string is stored unchanged.
            InGameLanguage = inGameLanguage;
        }
    }

    /// <summary>
    /// Start interactive event arguments.
    /// </summary>
    public class StartInteractiveEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The user data.
        /// </summary>
        public readonly string UserData;

        /// <summary>
        /// Initializes a new instance of the <see cref="StartInteractiveEventArgs"/> class.
        /// </summary>
        /// <param name="userData">User data.</param>
        public StartInteractiveEventArgs(string userData)
            : base()
        {
            // UserData is stored unchanged.
            UserData = userData;
        }
    }

    /// <summary>
    /// Stop interactive event arguments.
    /// </summary>
    public class StopInteractiveEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StopInteractiveEventArgs"/> class.
        /// </summary>
        public StopInteractiveEventArgs()
            : base()
        {            
        }
    }

    /// <summary>
    /// Heart beat event arguments.
    /// </summary>
    public class HeartBeatEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HeartBeatEventArgs"/> class.
        /// </summary>
        public HeartBeatEventArgs()
            : base()
        {            
        }
    }

    /// <summary>
    /// Track frame time event arguments.
    /// </summary>
    public class TrackFrameTimeEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The game phase.
        /// </summary>
        public readonly GamePhase GamePhase;

        /// <summary>
        /// The user data.
        /// </summary>
        public readonly string UserData;

        /// <summary>
        /// The frame time in milliseconds.
        /// </summary>
        public readonly double FrameTimeInMs;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrackFrameTimeEventArgs"/> class.
        /// </summary>
        /// <param name="gamePhase">Game phase.</param>
        /// <param name="userData">User data.</param>
        /// <param name="frameTimeInMs">Frame time in milliseconds.</param>
        public TrackFrameTimeEventArgs(GamePhase gamePhase, string userData, double frameTimeInMs)
            : base()
        {
            // The this prefix marks the field apart from the GamePhase type name of the same
            // spelling.
            this.GamePhase = gamePhase;
            // UserData may be null.
            UserData = userData;
            // The frame time is stored without validation.
            FrameTimeInMs = frameTimeInMs;
        }
    }

    /// <summary>
    /// Recorded event event arguments.
    /// </summary>
    public class RecordedEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The game phase.
        /// </summary>
        public readonly GamePhase GamePhase;

        /// <summary>
        /// The user data.
        /// </summary>
        public readonly string UserData;

        /// <summary>
        /// Name of the event.
        /// </summary>
        public readonly string EventName;

        /// <summary>
        /// The event user data.
        /// </summary>
        public readonly string EventUserData;

        /// <summary>
        /// The duration.
        /// </summary>
        public readonly TimeSpan Duration;

        /// <summary>
        /// The discarded flag. True if this recorded event has been discarded.
        /// </summary>
        public readonly bool Discarded;

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordedEventArgs"/> class.
        /// </summary>
        /// <param name="gamePhase">Game phase.</param>
        /// <param name="userData">User data.</param>
        /// <param name="eventName">Event name.</param>
        /// <param name="eventUserData">Event user data.</param>
        /// <param name="duration">Duration.</param>
        public RecordedEventArgs(GamePhase gamePhase, string userData, string eventName, string eventUserData, TimeSpan duration, bool discarded = false)
            : base()
        {
            // The this prefix marks the field apart from the GamePhase type name.
            this.GamePhase = gamePhase;
            // UserData is stored unchanged.
            UserData = userData;
            // The event name is stored unchanged.
            EventName = eventName;
            // The event user data is stored unchanged.
            EventUserData = eventUserData;
            // Duration is zero for discarded events because the subclass passes a zero TimeSpan.
            Duration = duration;
            // Only the discarded subclass passes true; direct construction defaults to false.
            Discarded = discarded;
        }
    }

    /// <summary>
    /// Discarded recorded event event arguments.
    /// </summary>
    public class DiscardedRecordedEventArgs : RecordedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiscardedRecordedEventArgs"/> class.
        /// </summary>
        /// <param name="gamePhase">Game phase.</param>
        /// <param name="userData">User data.</param>
        /// <param name="eventName">Event name.</param>
        /// <param name="eventUserData">Event user data.</param>
        public DiscardedRecordedEventArgs(GamePhase gamePhase, string userData, string eventName, string eventUserData)
            : base(gamePhase, userData, eventName,eventUserData, new TimeSpan(0), true)
        {            
        }
    }

    /// <summary>
    /// Code flow event arguments.
    /// </summary>
    public class CodeFlowEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The game phase.
        /// </summary>
        public readonly GamePhase GamePhase;

        /// <summary>
        /// The user data.
        /// </summary>
        public readonly string UserData;

        /// <summary>
        /// Name of the code flow.
        /// </summary>
        public readonly string CodeFlowName;

        /// <summary>
        /// The code flow user data.
        /// </summary>
        public readonly string CodeFlowUserData;

        /// <summary>
        /// The state.
        /// </summary>
        public readonly CodeZaldeLin State;

        /// <summary>
        /// The info.
        /// </summary>
        public readonly string CodeFlowInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeFlowEventArgs"/> class.
        /// </summary>
        /// <param name="gamePhase">Game phase.</param>
        /// <param name="userData">The user data.</param>
        /// <param name="codeFlowName">Code flow name.</param>
        /// <param name="codeFlowUserData">Code flow user data.</param>
        /// <param name="state">State.</param>
        /// <param name="codeFlowInfo">Code flow info.</param>
        public CodeFlowEventArgs(GamePhase gamePhase, string userData, string codeFlowName, string codeFlowUserData, CodeZaldeLin state, string codeFlowInfo)
            : base()
        {
            // The this prefix marks the field apart from the GamePhase type name.
            this.GamePhase = gamePhase;
            // UserData is stored unchanged.
            UserData = userData;
            // The flow name is stored unchanged.
            CodeFlowName = codeFlowName;
            // The flow user data is stored unchanged.
            CodeFlowUserData = codeFlowUserData;
            // The missing subclass always passes CodeZaldeLin.Missing.
            State = state;
            // The info is null for missing flows.
            CodeFlowInfo = codeFlowInfo;
        }
    }

    /// <summary>
    /// Missing code flow event arguments.
    /// </summary>
    public class MissingCodeFlowEventArgs : CodeFlowEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MissingCodeFlowEventArgs"/> class.
        /// </summary>
        /// <param name="gamePhase">Game phase.</param>
        /// <param name="userData">User data.</param>
        /// <param name="codeFlowName">Code flow name.</param>
        /// <param name="codeFlowUserData">Code flow user data.</param>
        public MissingCodeFlowEventArgs(GamePhase gamePhase, string userData, string codeFlowName, string codeFlowUserData)
            : base(gamePhase, userData, codeFlowName, codeFlowUserData, CodeZaldeLin.Missing, null)
        {            
        }
    }

    /// <summary>
    /// Successful purchase event arguments.
    /// </summary>
    public class SuccessfulPurchaseEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The transaction info.
        /// </summary>
        public readonly TransactionInfo TransactionInfo;

        /// <summary>
        /// The local currency.
        /// </summary>
        public readonly string LocalCurrency;

        /// <summary>
        /// The price in local currency.
        /// </summary>
        public readonly double PriceInLocalCurrency;

        /// <summary>
        /// The game currency.
        /// </summary>
        public readonly string GameCurrency;

        /// <summary>
        /// The amount of game currency purchased.
        /// </summary>
        public readonly double AmountOfGameCurrencyPurchased;

        /// <summary>
        /// Initializes a new instance of the <see cref="SuccessfulPurchaseEventArgs"/> class.
        /// </summary>
        /// <param name="transactionInfo">Transaction info.</param>
        /// <param name="localCurrency">Local currency.</param>
        /// <param name="priceInLocalCurrency">Price in local currency.</param>
        /// <param name="gameCurrency">Game currency.</param>
        /// <param name="amountOfGameCurrencyPurchased">Amount of game currency purchased.</param>
        public SuccessfulPurchaseEventArgs(TransactionInfo transactionInfo, string localCurrency, double priceInLocalCurrency, string gameCurrency, double amountOfGameCurrencyPurchased)
            : base()
        {
            // The this prefix marks the field apart from the TransactionInfo type name.
            this.TransactionInfo = transactionInfo;
            // The currency code string is not validated.
            LocalCurrency = localCurrency;
            // The price is stored as a double, so fractional amounts may carry binary rounding
            // error.
            PriceInLocalCurrency = priceInLocalCurrency;
            // The game currency name is stored unchanged.
            GameCurrency = gameCurrency;
            // The purchased amount is stored unchanged.
            AmountOfGameCurrencyPurchased = amountOfGameCurrencyPurchased;
        }
    }

    /// <summary>
    /// Renew session event arguments.
    /// </summary>
    public class RenewSessionEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The is offline.
        /// </summary>
        public readonly bool IsOffline;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenewSessionEventArgs"/> class.
        /// </summary>
        /// <param name="isOffline">Is offline.</param>
        public RenewSessionEventArgs(bool isOffline)
            : base()
        {
            // IsOffline is stored as given.
            IsOffline = isOffline;
        }
    }

    /// <summary>
    /// Crash event arguments.
    /// </summary>
    public class CrashEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The crash info.
        /// </summary>
        public readonly string CrashInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="CrashEventArgs"/> class.
        /// </summary>
        /// <param name="crashInfo">Crash info.</param>
        public CrashEventArgs(string crashInfo)
            : base()
        {
            // Crash info may be null.
            CrashInfo = crashInfo;
        }
    }

    /// <summary>
    /// Level up event arguments.
    /// </summary>
    public class LevelUpEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The level.
        /// </summary>
        public readonly string Level;

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelUpEventArgs"/> class.
        /// </summary>
        /// <param name="level">Level.</param>
        public LevelUpEventArgs(string level)
            : base()
        {
            // The level is stored as a string.
            Level = level;
        }
    }

    /// <summary>
    /// Ftue completed event arguments.
    /// </summary>
    public class FtueCompletedEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FtueCompletedEventArgs"/> class.
        /// </summary>
        public FtueCompletedEventArgs()
            : base()
        {            
        }
    }

    /// <summary>
    /// Tutorial completed event arguments.
    /// </summary>
    public class TutorialCompletedEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The name of the tutorial.
        /// </summary>
        public readonly string TutorialName;

        /// <summary>
        /// Initializes a new instance of the <see cref="TutorialCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="tutorialName">Tutorial name.</param>
        public TutorialCompletedEventArgs(string tutorialName)
            : base()
        {
            // The tutorial name is stored unchanged.
            TutorialName = tutorialName;
        }
    }

    /// <summary>
    /// User registered event arguments.
    /// </summary>
    public class UserRegisteredEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The SNID of the user who has registered.
        /// </summary>
        public readonly Snid Snid;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserRegisteredEventArgs"/> class.
        /// </summary>
        /// <param name="snid">SNID of the user who has registered.</param>
        public UserRegisteredEventArgs(Snid snid)
            : base()
        {
            // Snid is stored as given.
            Snid = snid;
        }
    }

    /// <summary>
    /// Game action event arguments.
    /// </summary>
    public class GameActionEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The game action.
        /// </summary>
        public readonly string GameAction;

        /// <summary>
        /// The value.
        /// </summary>
        public readonly int Value;

        /// <summary>
        /// The parameters.
        /// </summary>
        public readonly IEnumerable<string> Parameters;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameActionEventArgs"/> class.
        /// </summary>
        /// <param name="gameAction">Game action.</param>
        /// <param name="value">Value.</param>
        /// <param name="parameters">Parameters.</param>
        public GameActionEventArgs(string gameAction, int value, string[] parameters)
            : base()
        {
            // The action name is stored unchanged.
            GameAction = gameAction;
            // Value is an int, so it takes the range of Int32.
            Value = value;
            // The array is stored by reference, not copied, so the readonly field still exposes
            // caller-mutable contents.
            Parameters = parameters;
        }
    }

    /// <summary>
    /// Local notification scheduled event arguments.
    /// </summary>
    public class LocalNotificationScheduledEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The name of the template.
        /// </summary>
        public readonly string TemplateName;

        /// <summary>
        /// The notification identifier.
        /// </summary>
        public readonly string NotificationId;

        /// <summary>
        /// The utc delivery time.
        /// </summary>
        public readonly DateTime UtcDeliveryTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalNotificationScheduledEventArgs"/> class.
        /// </summary>
        /// <param name="templateName">Template name.</param>
        /// <param name="notificationId">Notification identifier.</param>
        /// <param name="utcDeliveryTime">Utc delivery time.</param>
        public LocalNotificationScheduledEventArgs(string templateName, string notificationId, DateTime utcDeliveryTime)
            : base()
        {
            // The template name is stored unchanged.
            TemplateName = templateName;
            // The id is stored unchanged.
            NotificationId = notificationId;
            // The DateTime keeps whatever Kind the caller gave it.
            UtcDeliveryTime = utcDeliveryTime;
        }
    }

    /// <summary>
    /// Local notification canceled event arguments.
    /// </summary>
    public class LocalNotificationCanceledEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The name of the template.
        /// </summary>
        public readonly string TemplateName;

        /// <summary>
        /// The notification identifier.
        /// </summary>
        public readonly string NotificationId;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalNotificationCanceledEventArgs"/> class.
        /// </summary>
        /// <param name="templateName">Template name.</param>
        /// <param name="notificationId">Notification identifier.</param>
        public LocalNotificationCanceledEventArgs(string templateName, string notificationId)
            : base()
        {
            // The template name is stored unchanged.
            TemplateName = templateName;
            // The id is stored unchanged.
            NotificationId = notificationId;
        }
    }

    /// <summary>
    /// Local notification clicked event arguments.
    /// </summary>
    public class LocalNotificationClickedEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The name of the template.
        /// </summary>
        public readonly string TemplateName;

        /// <summary>
        /// The notification identifier.
        /// </summary>
        public readonly string NotificationId;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalNotificationClickedEventArgs"/> class.
        /// </summary>
        /// <param name="templateName">Template name.</param>
        /// <param name="notificationId">Notification identifier.</param>
        public LocalNotificationClickedEventArgs(string templateName, string notificationId)
            : base()
        {
            // The template name is stored unchanged.
            TemplateName = templateName;
            // The id is stored unchanged.
            NotificationId = notificationId;
        }
    }

    /// <summary>
    /// Push notification clicked event arguments.
    /// </summary>
    public class PushNotificationClickedEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The send key.
        /// </summary>
        public readonly string SendKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="PushNotificationClickedEventArgs"/> class.
        /// </summary>
        /// <param name="sendKey">Send key.</param>
        public PushNotificationClickedEventArgs(string sendKey)
            : base()
        {
            // The send key is stored unchanged.
            SendKey = sendKey;
        }
    }

    /// <summary>
    /// Game economy action event arguments.
    /// </summary>
    public class GameEconomyActionEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// The currency.
        /// </summary>
        public readonly string Currency;

        /// <summary>
        /// Category and feature path.
        /// </summary>
        public readonly string CategoryAndFeaturePath;

        /// <summary>
        /// Game economy.
        /// </summary>
        public readonly GameEconomy GameEconomy;

        /// <summary>
        /// Amount.
        /// </summary>
        public readonly double Amount;

        /// <summary>
        /// The balance after.
        /// </summary>
        public readonly double BalanceAfter;

        /// <summary>
        /// The paid amount if mixed spend.
        /// </summary>
        public readonly double? PaidAmountIfMixedSpend;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameEconomyActionEventArgs"/> class.
        /// </summary>
        /// <param name="currency">Currency.</param>
        /// <param name="categoryAndFeaturePath">Category and feature path.</param>
        /// <param name="gameEconomy">Game economy.</param>
        /// <param name="amount">Amount.</param>
        /// <param name="balanceAfter">Balance after.</param>
        /// <param name="paidAmountIfMixedSpend">Paid amount if mixed spend.</param>
        public GameEconomyActionEventArgs(string currency, string categoryAndFeaturePath, GameEconomy gameEconomy, double amount, double balanceAfter, double? paidAmountIfMixedSpend)
        {
            // Unlike the other args, this constructor omits : base(), though the parameterless
            // base still runs implicitly.
            Currency = currency;
            // The feature path string is stored unchanged.
            CategoryAndFeaturePath = categoryAndFeaturePath;
            // The economy kind is stored unchanged.
            GameEconomy = gameEconomy;
            // Amount is stored with no sign convention enforced here.
            Amount = amount;
            // The resulting balance is stored unchanged.
            BalanceAfter = balanceAfter;
            // Null means the action had no paid part.
            PaidAmountIfMixedSpend = paidAmountIfMixedSpend;
        }
    }
}
