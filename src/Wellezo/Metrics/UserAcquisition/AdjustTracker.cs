/*
 * Connects the Adjust SDK and its purchase-verification extension to the tracker framework.
 * InitializeInternal checks the app token and the required event tokens, then creates a GameObject
 * holding the Adjust components. It starts both SDKs with log level and environment mapped from
 * the inherited init options. TrackEvent maps an event name to its configured token, attaches
 * identifying parameters, revenue, receipt data and caller parameters, and sends the event. When
 * purchase verification is on, a purchase is verified first and then re-enters TrackEvent under a
 * result-specific name, while SDK callbacks are forwarded to static events.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.ZLogger;
using UnityEngine;

// Adjust SDK
using com.adjust.sdk;
using com.adjust.sdk.purchase;

namespace Wellezo.Metrics.UserAcquisition
{
    public class AdjustTracker : TrackerBase
    {
        /// <summary>
        /// A deep clone of the options passed in, so that later changes to the caller's instance do
        /// not reach this tracker.
        /// </summary>
        private InitializationOptions.AdjustOptions options;
        private GameObject adjustObject;
        private Wellezo.Core.ZLogger.Logger log = new Wellezo.Core.ZLogger.Logger(typeof(AdjustTracker));

        public AdjustTracker(InitializationOptions.AdjustOptions options)
        {
            this.options = options.DeepClone();
        }

        public override bool IsEnabled
        {
            // Both conditions are needed because initialization also succeeds when Adjust is
            // disabled, so initialized alone would not stop TrackEvent.
            get { return initialized && initOptions.AdjustEnabled; }
        }

        public override void OnApplicationPaused()
        {
            // Nothing required
        }

        public override void OnApplicationResumed()
        {
            // Nothing required
        }

        public override bool TearDown()
        {
            // The base teardown runs first, and if it reports failure the Adjust object is left in
            // place.
            if (!base.TearDown())
                return false;

            GameObject.Destroy(adjustObject);

            return true;
        }

        protected override bool InitializeInternal()
        {
            // With Adjust disabled, initialization counts as done without creating any SDK object,
            // and IsEnabled stays false.
            if (!initOptions.AdjustEnabled)
            {
                initialized = true;
                return true;
            }

            // Repeat calls after success return early so that the GameObject and SDKs are not
            // created a second time.
            if (initialized)
            {
                return true;
            }

            if (string.IsNullOrEmpty(options.AppToken))
            {
                log.Error("Adjust failed to initialize: Invalid app token.");
                return false; // No app token, cannot initialize.
            }

            // Every missing required token is logged before this check fails, so a single run
            // reports all of them.
            if (!CheckForRequiredEventTokens())
            {
                log.Error("Adjust failed to initialize: Not all of the required events have had their tokens defined.");
                return false;
            }

            // The Adjust and AdjustPurchase components live on this object, which TearDown
            // destroys.
            adjustObject = new GameObject("Adjust");
            adjustObject.AddComponent<Adjust>();
            adjustObject.AddComponent<AdjustPurchase>();

            // These mapping helpers throw NotImplementedException for any value they do not list,
            // which ends initialization with initialized still false.
            AdjustLogLevel adjustLogLevel = GetAdjustLogLevel(initOptions.LogLevel);
            AdjustEnvironment adjustEnvironment = GetAdjustEnvironment(initOptions.Environment);

            AdjustConfig adjustConfig = new AdjustConfig(options.AppToken, adjustEnvironment);
            adjustConfig.setLogLevel(adjustLogLevel);
            adjustConfig.setEventBufferingEnabled(options.EventBufferingEnabled);
            adjustConfig.setSendInBackground(options.SendInBackground);
            // The handlers registered here belong to this instance and forward to the static
            // events declared below.
            adjustConfig.setEventSuccessDelegate(HandleEventSuccess);
            adjustConfig.setEventFailureDelegate(HandleEventFailure);
            adjustConfig.setAttributionChangedDelegate(HandleAttributionChange);

            Adjust.start(adjustConfig);
            Adjust.setEnabled(true);

            ADJPLogLevel adjustPurchaseLogLevel = GetAdjustPurchaseLogLevel(initOptions.LogLevel);
            ADJPEnvironment adjustPurchaseEnvironment = GetAdjustPurchaseEnvironment(initOptions.Environment);

            // The purchase extension gets its own config, with the same app token and the mapped
            // log level and environment.
            ADJPConfig adjustPurchaseConfig = new ADJPConfig(options.AppToken, adjustPurchaseEnvironment);
            adjustPurchaseConfig.SetLogLevel(adjustPurchaseLogLevel);
            AdjustPurchase.Init(adjustPurchaseConfig);

            initialized = true;
            return true;
        }

        public override bool TrackEvent(string eventName, string currencyCode, double revenue, TransactionInfo transactionInfo, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            if (!IsEnabled)
            {
                return false;
            }

            // With verification on, a Purchase event is not sent here. VerifyPurchase reports back
            // by calling TrackEvent again with PurchasePassed, PurchaseFailed, PurchaseUnknown or
            // PurchaseNotVerified. None of those names equals Purchase, so the purchase is never
            // verified twice.
            if (options.UsingPurchaseVerification)
            {
                if (eventName == TrackerEvent.Purchase.ToString())
                {
                    VerifyPurchase(currencyCode, revenue, transactionInfo, parameters);
                    return true;
                }
            }

            // A passed purchase is sent under the Purchase name and token, so a PurchasePassed
            // call looks up the Purchase token. The other outcomes keep their own names and
            // tokens.
            if (eventName == TrackerEvent.PurchasePassed.ToString())
            {
                eventName = TrackerEvent.Purchase.ToString();
            }

            string eventToken = options.GetEventToken(eventName);
            // No token configured for the name means the event is logged as an error and not sent.
            if (eventToken == null)
            {
                log.Error("TrackCustomEvent call failed, no token defined for event \"" + eventName + "\".");
                return false;
            }

            AdjustEvent adjustEvent = new AdjustEvent(eventToken);

            // These four identifying parameters are added to every event, ahead of any transaction
            // or caller parameters.
            adjustEvent.addCallbackParameter("event_name", eventName);
            adjustEvent.addCallbackParameter("gameID", initOptions.GameID);
            adjustEvent.addCallbackParameter("ZID", initOptions.ZID);
            adjustEvent.addCallbackParameter("android_id", initOptions.AndroidID);

            // Revenue is attached only when both a currency and a nonzero amount are given. For
            // example, revenue 4.99 with an empty currency sends no revenue.
            if (!string.IsNullOrEmpty(currencyCode) && revenue != 0F)
            {
                adjustEvent.setRevenue(revenue, currencyCode);
            }

            if (transactionInfo != null)
            {
                adjustEvent.addCallbackParameter("transaction_id", transactionInfo.TransactionId);
                adjustEvent.addCallbackParameter("receipt_data", transactionInfo.ReceiptData);
                adjustEvent.addCallbackParameter("receipt_signature", transactionInfo.ReceiptSignature);
            }

            if (parameters != null)
            {
                // Caller parameters are added after the built-in ones, in enumeration order.
                foreach (var pair in parameters)
                {
                    adjustEvent.addCallbackParameter(pair.Key, pair.Value);
                }
            }

            Adjust.trackEvent(adjustEvent);

            return true;
        }

        public override bool HasCustomEventDefinition(string eventName)
        {
            return options.HasEventDefinition(eventName);
        }

        private void VerifyPurchase(string currencyCode, double revenue, TransactionInfo transactionInfo, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            // The result callback captures the original purchase arguments, so the outcome is
            // tracked with the same revenue, transaction and parameters.
            Action<ADJPVerificationInfo> adjustVerificationResultAction = (ADJPVerificationInfo verificationInfo) =>
            {
                switch (verificationInfo.VerificationState)
                {
                    case ADJPVerificationState.ADJPVerificationStatePassed:
                        TrackEvent(TrackerEvent.PurchasePassed.ToString(), currencyCode, revenue, transactionInfo, parameters);
                        break;

                    case ADJPVerificationState.ADJPVerificationStateFailed:
                        TrackEvent(TrackerEvent.PurchaseFailed.ToString(), currencyCode, revenue, transactionInfo, parameters);
                        break;

                    case ADJPVerificationState.ADJPVerificationStateUnknown:
                        TrackEvent(TrackerEvent.PurchaseUnknown.ToString(), currencyCode, revenue, transactionInfo, parameters);
                        break;

                    // Any state not listed above, as well as NotVerified, is tracked as
                    // PurchaseNotVerified.
                    default:
                    case ADJPVerificationState.ADJPVerificationStateNotVerified:
                        TrackEvent(TrackerEvent.PurchaseNotVerified.ToString(), currencyCode, revenue, transactionInfo, parameters);
                        break;
                }
            };

            // Disable this feature if we don't have sufficient information, just pass
            if (transactionInfo == null || transactionInfo.ItemSku == null || transactionInfo.DeveloperPayload == null || transactionInfo.PurchaseToken == null)
            {
                // Here the callback runs synchronously with a Passed state, so the purchase is
                // tracked before VerifyPurchase returns.
                adjustVerificationResultAction.Invoke(new ADJPVerificationInfo() { VerificationState = ADJPVerificationState.ADJPVerificationStatePassed });
                return;
            }

            // In this path, the outcome arrives through the callback once the SDK finishes
            // verifying.
            AdjustPurchase.VerifyPurchaseAndroid(
                transactionInfo.ItemSku,
                transactionInfo.PurchaseToken,
                transactionInfo.DeveloperPayload,
                adjustVerificationResultAction);
        }

        // Adjust callbacks that we optionally pass onto the client
        public delegate void AdjustEventSuccessful(AdjustEventSuccess e);

        /// <summary>
        /// Static, so handlers attached here receive callbacks from every AdjustTracker instance.
        /// </summary>
        public static event AdjustEventSuccessful OnEventSuccess;

        private void HandleEventSuccess(AdjustEventSuccess e)
        {
            // Forwards only when at least one handler is subscribed; otherwise the SDK callback is
            // dropped.
            if (OnEventSuccess != null)
            {
                OnEventSuccess(e);
            }
        }

        // Adjust callbacks that we optionally pass onto the client
        public delegate void AdjustEventUnsuccesful(AdjustEventFailure e);

        public static event AdjustEventUnsuccesful OnEventFailure;

        private void HandleEventFailure(AdjustEventFailure e)
        {
            if (OnEventFailure != null)
            {
                OnEventFailure(e);
            }
        }

        // Adjust callbacks that we optionally pass onto the client
        public delegate void AdjustAttributionChanged(AdjustAttribution a);

        public static event AdjustAttributionChanged OnAttributionChange;

        private void HandleAttributionChange(AdjustAttribution a)
        {
            if (OnAttributionChange != null)
            {
                OnAttributionChange(a);
            }
        }

        /// <summary>
        /// Walks every TrackerEvent value. Values at or below the __Optional marker are not
        /// required, and neither are the three verification-outcome events when purchase
        /// verification is off.
        /// </summary>
        private bool CheckForRequiredEventTokens()
        {
            bool success = true;
            string[] eventNames = Enum.GetNames(typeof(TrackerEvent));

            foreach (string eventName in eventNames)
            {
                // Converts the name back to its enum value so it can be compared against
                // __Optional.
                TrackerEvent trackerEvent = (TrackerEvent)Enum.Parse(typeof(TrackerEvent), eventName);

                if (trackerEvent <= TrackerEvent.__Optional)
                {
                    continue;
                }

                // If we aren't using purchase verification, skip checking for these event tokens because we aren't using them
                if (!options.UsingPurchaseVerification && 
                    (trackerEvent == TrackerEvent.PurchaseFailed || 
                     trackerEvent == TrackerEvent.PurchaseNotVerified || 
                     trackerEvent == TrackerEvent.PurchaseUnknown))
                {
                    continue;
                }

                if (options.GetEventToken(trackerEvent) == null)
                {
                    log.Error("Required event \"" + eventName + "\" has not been given a specified token in the Adjust options instance.");
                    success = false;
                }
            }

            return success;
        }

        private static AdjustLogLevel GetAdjustLogLevel(TrackerLogLevel trackerLogLevel)
        {
            // Warning maps to Warn, and the other names carry over one to one.
            switch (trackerLogLevel)
            {
                case TrackerLogLevel.Verbose:
                    return AdjustLogLevel.Verbose;
                case TrackerLogLevel.Debug:
                    return AdjustLogLevel.Debug;
                case TrackerLogLevel.Info:
                    return AdjustLogLevel.Info;
                case TrackerLogLevel.Warning:
                    return AdjustLogLevel.Warn;
                case TrackerLogLevel.Error:
                    return AdjustLogLevel.Error;
                case TrackerLogLevel.Assert:
                    return AdjustLogLevel.Assert;
                default:
                    throw new NotImplementedException();
            }
        }

        private static AdjustEnvironment GetAdjustEnvironment(TrackerEnvironment trackerEnvironment)
        {
            switch (trackerEnvironment)
            {
                case TrackerEnvironment.Production:
                    return AdjustEnvironment.Production;
                case TrackerEnvironment.Sandbox:
                    return AdjustEnvironment.Sandbox;
                default:
                    throw new NotImplementedException();
            }
        }

        private static ADJPLogLevel GetAdjustPurchaseLogLevel(TrackerLogLevel trackerLogLevel)
        {
            switch (trackerLogLevel)
            {
                case TrackerLogLevel.Verbose:
                    return ADJPLogLevel.Verbose;
                case TrackerLogLevel.Debug:
                    return ADJPLogLevel.Debug;
                case TrackerLogLevel.Info:
                    return ADJPLogLevel.Info;
                case TrackerLogLevel.Warning:
                    return ADJPLogLevel.Warn;
                case TrackerLogLevel.Error:
                    return ADJPLogLevel.Error;
                case TrackerLogLevel.Assert:
                    return ADJPLogLevel.Assert;
                default:
                    throw new NotImplementedException();
            }
        }

        private static ADJPEnvironment GetAdjustPurchaseEnvironment(TrackerEnvironment trackerEnvironment)
        {
            switch (trackerEnvironment)
            {
                case TrackerEnvironment.Production:
                    return ADJPEnvironment.Production;
                case TrackerEnvironment.Sandbox:
                    return ADJPEnvironment.Sandbox;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
