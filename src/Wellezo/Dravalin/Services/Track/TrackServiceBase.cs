using System.Collections.Generic;
using System;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using System.Threading.Tasks;
using UnityEngine;
using System.Linq;

namespace Wellezo.Dravalin.Services.Track {
    /// <summary>
    /// This class provides all the methods.
    /// </summary>
    public abstract class TrackServiceBase : ITrackService {
        /// <summary>
        /// This method logs a count call.
        /// </summary>
        /// <returns></returns>
        /// <param name="counter">The counter name for the count call.</param>
        /// <param name="value">The Value of the count call.</param>
        /// <param name="taxonomy">The taxonomy for the count call.</param>
        /// <param name="attribute">The attribute for the count call.</param>
        /// <param name="sampleByUser">If set to <c>true</c> sample rate.</param>
        /// <param name="sampleRate">The sample rate to apply for the track call.</param>
        /// <param name="overrideFromTime">(Internal Interface) Overrides the fromTime field for the track call. This is useful if you are queueing up analytics client side and are sending them at a later time.</param>
        public abstract Task<Result> LogCount(string counter, int? value = null, Taxonomy taxonomy = null,
            string attribute = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? overrideFromTime = null);

        /// <summary>
        /// This method logs a count detail call.
        /// </summary>
        /// <returns></returns>
        /// <param name="stringValues">Array of string attributes to track.</param>
        /// <param name="numberValues">Array of int attributes to track</param>
        /// <param name="sampleByUser">Flag to denote whether to sample by user.</param>
        /// <param name="sampleRate">The sample rate to apply for the track call.</param>
        public abstract Task<Result> LogCountDetail(string[] stringValues, int[] numberValues, 
            bool? sampleByUser, double? sampleRate);

        /// <summary>
        /// This method logs a perf call.
        /// </summary>
        /// <returns>Result object.</returns>
        /// <param name="metric">The perfMetric enum value.</param>
        /// <param name="value">The Value of the perf call.</param>
        /// <param name="taxonomy">The taxonomy for the count call.</param>
        /// <param name="sampleByUser">If set to <c>true</c> sample rate.</param>
        /// <param name="sampleRate">The sample rate to apply for the track call.</param>
        public abstract Task<Result> LogPerf(PerfMetric metric, int? value, Taxonomy taxonomy, 
            bool? sampleByUser, double? sampleRate);

        /// <summary>
        /// This method logs a language call.
        /// </summary>
        /// <returns>The result object.</returns>
        /// <param name="language">The language name of the language call. Required.</param>
        /// <param name="value1">Number first digit.</param>
        /// <param name="value2">Number second digit.</param>
        /// <param name="taxonomy">The taxonomy for the count call.</param>
        /// <param name="isChanged">To denote whether the language was changed by client.</param>
        public abstract Task<Result> LogLanguage(string language, int? value1, int? value2, Taxonomy taxonomy, 
            bool? isChanged);

        /// <summary>
        /// This method logs a numFriends call.
        /// </summary>
        /// <returns>The Result object.</returns>
        /// <param name="metric">The NumFriendsMetric enum. Required.</param>
        /// <param name="numFriends">The numFriends value.</param> Required.
        /// <param name="experimentName">To denote the experiment name that the numFriends log represents.</param>
        public abstract Task<Result> LogNumFriends(NumFriendsMetric metric, int numFriends, 
            string experimentName);

        /// <summary>
        /// This method logs the demographics data.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogDemographic(int age, string firstName, string lastName, 
            string userName, Gender gender, string email, string locale, string timezone, int? ageMax, int? ageMin, 
            DateTime? birthdate, string city, string state, string country, string zip, string ip, 
            string ipCountry, string phone, string pictureUrl, bool? emailStatus, string education);

        /// <summary>
        /// This method logs the auth call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogAuth(string authFlow = null, DateTime? authTime = null, 
            string ip = null, bool? ssoStatus = null, Snuid? connectedSnUid = null, Snid? connectedSnid = null, 
            Zid? connectedZid = null, string sessionId = null);

        /// <summary>
        /// This method logs the visit call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogVisit(bool? isActive, Taxonomy taxonomy, string channel, 
            Zid? fromZid, Snid? fromSnid, DateTime? fromTs, int? externalSendId);

        /// <summary>
        /// This method logs the session call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogSession(DateTime startTs, DateTime endTs, 
            DateTime? activeTime, Taxonomy taxonomy, string attribute1);

        /// <summary>
        /// This method logs the install call.
        /// </summary>
        /// <returns>The result object.</returns>
        public virtual Task<Result> LogInstall(string channel, string sendKey, Taxonomy taxonomy, 
            int? externalSendId, DateTime? overrideFromTime) 
                // optional overriding of time is only supported on runtime call
                => LogInstall(channel, sendKey, taxonomy, externalSendId);

        /// <summary>
        /// This method logs the install call.
        /// </summary>
        /// <returns>The result object.</returns>
        /// 
        public abstract Task<Result> LogInstall(string channel, string sendKey, Taxonomy taxonomy, 
            int? externalSendId);

        /// <summary>
        /// This method logs the install sendkey call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogInstallSendKey(string sendKey, int? externalSendId);

        /// <summary>
        /// This method logs the pre-install call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogPreInstall(Taxonomy taxonomy);

        /// <summary>
        /// This method logs the pre-install sendkey call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogPreinstallSendkey(string sendKey, int? externalSendId);

        /// <summary>
        /// This method logs the uninstall call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogUninstall();

        /// <summary>
        /// This method logs the associate call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogAssociate(string attribute, string value1, Taxonomy taxonomy, 
            long? value2, long? value3, string value4);

        /// <summary>
        /// This method logs the social network call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogSocialNetworkTransition(Snid priorSnid, Zid priorZid);

        /// <summary>
        /// This method logs the milestone call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogMilestone(string milestone, string value);

        /// <summary>
        /// This method logs the level call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogLevel(int level);

        /// <summary>
        /// This method builds the send key.
        /// </summary>
        /// <returns>SendKeyResult containing the sendkey on success.</returns>
        public abstract Task<SendKeyResult> BuildSendKey(string channel, Taxonomy taxonomy,
            int? externalSendId, ClientId? fromClientId, ClientId? toClientId,
            int? toGameId, Snid? toSnid, Zid? toZid);

        /// <summary>
        /// This method wraps the sendkey to create a rebuilt key with the new fields passed.
        /// All override fields are OPTIONAL. To reset a given field back to None then pass in empty string or 0
        /// depending on the type of field.
        /// Any override fields not passed will be copied from the current sendkey.
        ///
        /// For KEY FIELDS(key1-5 of sendkey), to allow overriding with null set them to empty string, if you would like the
        /// value to remain the same then give it null.
        ///
        /// This operation only works on logged send keys so the sendKeyOld must have been logged prior
        /// to logging a message with it or using it it log a message click.
        /// </summary>
        /// <returns>SendKeyResult containing the sendkey on success.</returns>
        public abstract Task<SendKeyResult> RebuildSendKey(string sendKeyOld,
            string overrideChannel, Taxonomy overrideTaxonomy,
            int? overrideExternalSendId, string overrideKey1, string overrideKey2, string overrideKey3,
            string overrideKey4, string overrideKey5, bool? setNewSendTime, ClientId? overrideFromClientId,
            ClientId? overrideToClientId, int? overrideToGameId, Snid? overrideToSnid, Zid? overrideToZid);
        /// <summary>
        /// This method logs the message sendkey call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogMessageSendKey(string sendKey, string status, Zid[] toZidList);
        
        /// <summary>
        /// This method logs the message call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogMessage(Zid[] toZidList, string channel, 
            string sendKey, string overrideKey1, string overrideKey2, string overrideKey3, 
            string overrideKey4, string overrideKey5, DateTime? overrideFromTime, int? overrideExternalSendId, 
            Taxonomy overrideTaxonomy, ClientId? overrideToClientId, int? overrideToGameId, 
            Snid? overrideToSnid, string status);

        /// <summary>
        /// This method logs the message click send key call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogMessageClickSendKey(string sendKey, string clickType1, string clickType2,
            string clickType3, Snid? sendPrimarySnid, Zid? sendPrimaryZid);
        
        /// <summary>
        /// This method logs the message click call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogMessageClick(string sendKey, string overrideChannel, 
            string overrideKey1, string overrideKey2, string overrideKey3,
            string overrideKey4, string overrideKey5, string clickType1, string clickType2,
            string clickType3, Taxonomy overrideTaxonomy, int? overrideExternalSendId, Snid? overrideFromSnid,
            Zid? overrideFromZid, Snid? sendPrimarySnid, Zid? sendPrimaryZid);

        /// <summary>
        /// This method logs the social call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogSocial(string action, Zid[] targetZidList, Taxonomy taxonomy,
            string actionObject, int? amount, string attribute1, bool? sampleByUser,
            double? sampleRate, ClientId? targetClientId, int? targetGameId, Snid? targetSnid);

        /// <summary>
        /// This method logs the goods call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogGoodsPurchase(string goodsName, GoodsType goodsType,
            GoodsSubtype goodsSubtype, Taxonomy taxonomy, double? amount1, double? totalAmount,
            string currency1, string currency2, string currency3, string currency4, string currencyFlow,
            double? value1, double? value2, double? value3, double? value4, double? paidAmount,
            double? paidBalance, double? freeAmount, double? freeBalance, double? sampleRate,
            string itemCode, string imageUrl);

        /// <summary>
        /// This method logs the goods call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogGoodsUse(string goodsName, GoodsType goodsType,
            GoodsSubtype goodsSubtype, Taxonomy taxonomy, double? amount1, double? totalAmount,
            string currency1, string currency2, string currency3, string currency4, string currencyFlow,
            double? value1, double? value2, double? value3, double? value4, double? paidAmount,
            double? paidBalance, double? freeAmount, double? freeBalance, double? sampleRate,
            string useType);

        /// <summary>
        /// This method logs the economy call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogEconomy(int amount1, string currency1, Taxonomy taxonomy,
            string currency2, string currency3, string currency4, string currencyFlow, int? amount2,
            int? amount3, int? amount4, int? totalAmount);

        /// <summary>
        /// This fractional overload forwards to the integer LogEconomy by casting each amount to
        /// int, and the cast truncates toward zero. For example, an amount1 of 9.99 is logged as 9
        /// and -0.5 is logged as 0, so sub-unit currency amounts are lost unless the caller scales
        /// them first. Nullable amounts keep their null state through the (int?) cast, so an
        /// omitted amount2, amount3, amount4 or totalAmount is forwarded as null and not as zero.
        /// No range check is done, so a double beyond int.MaxValue or below int.MinValue gives an
        /// unspecified int under the default unchecked conversion. Subclasses that override only
        /// the integer overload automatically cover this path as well, because every double call
        /// ends up there.
        /// </summary>
        public virtual Task<Result> LogEconomy(double amount1, string currency1, Taxonomy taxonomy,
            string currency2, string currency3, string currency4, string currencyFlow, double? amount2,
            double? amount3, double? amount4, double? totalAmount)
                => LogEconomy((int) amount1, currency1, taxonomy, currency2, currency3, currency4, currencyFlow,
                    (int?) amount2, (int?) amount3, (int?) amount4, (int?) totalAmount);

        /// <summary>
        /// This method logs the payment call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogPayment(int amount1, string currency1, Provider provider,
            string transId, string status, string kingdom, string phylum, int? amount2);

        /// <summary>
        /// This method logs the user agent call.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> LogUserAgent(string userAgent, string browser, string version,
            string os, string locale);

        /// <summary>
        /// This method returns a result object containing flow of analytics.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<AnalyticsFlowResult> GetAnalyticsFlow(string appId);

        /// <summary>
        /// This method returns a result object containing flow of analytics for regular app as well as its assigned sandbox.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<AnalyticsFlowResult> GetSandboxAndAnalyticsFlow(string appId);

        /// <summary>
        /// This method is used to log multiple track calls.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<TrackMultiResult> LogMulti(IEnumerable<ITrackCall> trackCalls);

        /// <summary>
        /// This method is used to log multiple strings count track calls.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<TrackMultiResult> LogMultiCount(IEnumerable<ITrackCall> track);

        /// <summary>
        /// This method initializes the deffered track call.
        /// As described in Analytics API, all track calls are immediate by default. In many cases, this means that clients must do their own batching
        /// and supply large enough sample rates to separate noise from signal. Deferred or batched track calls are buffered on a per client basis which
        /// allows for more accurate sampling rates. Deferred or batched track calls may be buffered and the SDK may perform deduplication to reduce
        /// the request payload size.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<DeferredTrackResult> InitDeferredTrack(int batchUpdateFrequency, int batchFlushFrequency);

        /// <summary>
        /// This method is used to set key that will be used for the batched track calls.
        /// </summary>
        /// <returns>The result object.</returns>
        public abstract Task<Result> SetDeferredTrack(string batchKey, IEnumerable<ITrackCall> trackCalls);

        /// <summary>
        /// This method returns the factory object.
        /// </summary>
        /// <returns>The ITrackCallFactory object.</returns>
        public abstract ITrackCallFactory GetTrackCallFactory();

        /// <summary>
        /// This method returns the factory object.
        /// </summary>
        /// <returns>The TrackCallFactoryBase.</returns>
        public virtual TrackCallFactoryBase GetTrackCallFactoryBase() {
            // The explicit cast requires GetTrackCallFactory to return an instance derived from
            // TrackCallFactoryBase. A factory that implements only ITrackCallFactory makes this
            // method throw InvalidCastException. The cast is repeated on every call, so the
            // concrete factory type must stay consistent for the lifetime of the service. A null
            // factory passes through the cast and comes back as null, so callers still have to
            // check the return value if the subclass can return null.
            return (TrackCallFactoryBase) GetTrackCallFactory();
        }
    }

    /// <summary>
    /// This class extends the Result class to include the sendkey string.
    /// </summary>
    public class SendKeyResult : Result {
        /// <summary>
        /// This constructor is used to create an object on success.
        /// </summary>
        /// <param name="sendKey">The send key string.</param>
        public SendKeyResult(string sendKey) {
            // The success constructor relies on the parameterless Result base constructor, so the
            // error state is whatever that constructor sets. SendKey is not validated, and a null
            // or empty key is stored as given. The setter is private, so the key cannot change
            // after construction. On the failure path SendKey is left at its default of null,
            // which means callers should check the result before they use the key.
            SendKey = sendKey;
        }

        /// <summary>
        /// This constructor is used to create an object on failure.
        /// </summary>
        public SendKeyResult(ErrorInfo error) : base(error) {}
        
        /// <summary>
        /// This method returns the sendkey string.
        /// </summary>
        /// <value>The send key.</value>
        public string SendKey { get; private set; }
    }

    /// <summary>
    /// This class extends the Result class to include the callResults.
    /// </summary>
    public class TrackMultiResult : Result {
        /// <summary>
        /// This constructor is used to create an object on success.
        /// </summary>
        /// <param name="callResults">The list of results from the tracks that were called.</param>
        public TrackMultiResult(List<bool> callResults) {
            // The list reference is stored as given without copying, so later changes the caller
            // makes to that list show up in CallResults. A null list is accepted and kept as null.
            // Nothing ties the length or order of the list to the calls passed to LogMulti; any
            // mapping between them is left to the implementation that builds this result.
            CallResults = callResults;
            // A successful multi call is always marked non-retryable, so callers deciding whether
            // to resend only need to inspect IsRetryable on failure results.
            IsRetryable = false;
        }

        /// <summary>
        /// This constructor is used to create an object on failure.
        /// </summary>
        public TrackMultiResult(ErrorInfo error, bool isRetryable) : base(error) {
            // Only the failure path lets the caller choose retryability. CallResults is left null
            // here, so code must not index per-call results when the call failed as a whole.
            IsRetryable = isRetryable;
        }
        
        /// <summary>
        /// This method returns the list of call results.
        /// </summary>
        /// <value>The call results.</value>
        public List<bool> CallResults { get; private set; }

        /// <summary>
        /// This is set by both constructors: false on success, and the given value on failure. It
        /// is read-only after construction.
        /// </summary>
        public bool IsRetryable { get; private set; }
    }

    /// <summary>
    /// This class extends the Result class to include the batchkey for the client.
    /// </summary>
    public class DeferredTrackResult : Result {
        /// <summary>
        /// This constructor is used to create an object on success.
        /// </summary>
        /// <param name="batchKey">The batch key string.</param>
        public DeferredTrackResult(string batchKey) {
            // The batch key is stored as given without validation, and it becomes read-only after
            // construction. On the failure path BatchKey stays null. This is the key that
            // SetDeferredTrack takes as its batchKey argument, so a failed InitDeferredTrack
            // leaves no key to pass on.
            BatchKey = batchKey;
        }

        /// <summary>
        /// This constructor is used to create an object on failure.
        /// </summary>
        public DeferredTrackResult(ErrorInfo error) : base(error) {}
        
        /// <summary>
        /// This method returns the batch key from the deffered track call.
        /// </summary>
        /// <value>The batch key.</value>
        public string BatchKey { get; private set; }
    }

    /// <summary>
    /// This class extends the result base class to include the flow directions.
    /// </summary>
    public class AnalyticsFlowResult : Result {
        /// <summary>
        /// This constructor is used to create an object on success.
        /// </summary>
        /// <param name="analyticsFlow">The flow direction for normal track calls.</param>
        /// <param name="isSandbox">Flag to determine the sandbox.</param>
        public AnalyticsFlowResult(string analyticsFlow, bool isSandbox) {
            // The flow string is stored unvalidated and may be null. AnalyticsFlow and IsSandbox
            // are set together and only here, so a failure result leaves AnalyticsFlow null and
            // IsSandbox false. That IsSandbox false cannot be told apart from a real non-sandbox
            // answer unless the error state is checked first.
            AnalyticsFlow = analyticsFlow;
            // Both GetAnalyticsFlow and GetSandboxAndAnalyticsFlow return this type. The flag
            // records which flow was reported, while the string alone does not.
            IsSandbox = isSandbox;
        }

        /// <summary>
        /// This constructor is used to create an object on failure.
        /// </summary>
        public AnalyticsFlowResult(ErrorInfo error) : base(error) {}
        
        /// <summary>
        /// This method returns the analytics flow.
        /// </summary>
        /// <value>The analytics flow.</value>
        public string AnalyticsFlow { get; private set; }

        /// <summary>
        /// This method returns the flag to determine to the sandbox.
        /// </summary>
        /// <value>To determine if the flow for sandbox.</value>
        public bool IsSandbox { get; private set; }
    }
}
