using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// The track service: one call per analytics event type, sent to the track endpoints. Optional
	/// arguments may be left out when calling through this interface.
	/// </summary>
	public interface ITrackService
	{
		/// <summary>
		/// This method logs a count call.
		/// </summary>
		Task<Result> LogCount(string counter, int? value = null, Taxonomy taxonomy = null, string attribute = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? overrideFromTime = null);

		/// <summary>
		/// This method logs a count detail call.
		/// </summary>
		Task<Result> LogCountDetail(string[] stringValues, int[] numberValues = null, bool? sampleByUser = null, double? sampleRate = null);

		/// <summary>
		/// This method logs a perf call.
		/// </summary>
		Task<Result> LogPerf(PerfMetric metric, int? value = null, Taxonomy taxonomy = null, bool? sampleByUser = null, double? sampleRate = null);

		/// <summary>
		/// This method logs a language call.
		/// </summary>
		Task<Result> LogLanguage(string language, int? value1 = null, int? value2 = null, Taxonomy taxonomy = null, bool? isChanged = null);

		/// <summary>
		/// This method logs a numFriends call.
		/// </summary>
		Task<Result> LogNumFriends(NumFriendsMetric metric, int numFriends, string experimentName = null);

		/// <summary>
		/// This method logs the demographics data.
		/// </summary>
		Task<Result> LogDemographic(int age, string firstName, string lastName, string userName, Gender gender, string email = null, string locale = null, string timezone = null, int? ageMax = null, int? ageMin = null, DateTime? birthdate = null, string city = null, string state = null, string country = null, string zip = null, string ip = null, string ipCountry = null, string phone = null, string pictureUrl = null, bool? emailStatus = null, string education = null);

		/// <summary>
		/// This method logs the auth call.
		/// </summary>
		Task<Result> LogAuth(string authFlow, DateTime? authTime = null, string ip = null, bool? ssoStatus = null, Snuid? connectedSnUid = null, Snid? connectedSnid = null, Zid? connectedZid = null, string sessionId = null);

		/// <summary>
		/// This method logs the visit call.
		/// </summary>
		Task<Result> LogVisit(bool? isActive, Taxonomy taxonomy = null, string startChannel = null, Zid? fromZid = null, Snid? fromSnid = null, DateTime? fromTs = null, int? externalSendId = null);

		/// <summary>
		/// This method logs the session call.
		/// </summary>
		Task<Result> LogSession(DateTime startTs, DateTime endTs, DateTime? activeTime = null, Taxonomy taxonomy = null, string attribute1 = null);

		/// <summary>
		/// This method logs the install call.
		/// </summary>
		Task<Result> LogInstall(string channel, string sendKey, Taxonomy taxonomy, int? externalSendId, DateTime? overrideFromTime);

		/// <summary>
		/// This method logs the install call.
		/// </summary>
		Task<Result> LogInstall(string channel, string sendKey = null, Taxonomy taxonomy = null, int? externalSendId = null);

		/// <summary>
		/// This method logs the install sendkey call.
		/// </summary>
		Task<Result> LogInstallSendKey(string sendKey, int? externalSendId = null);

		/// <summary>
		/// This method logs the pre-install call.
		/// </summary>
		Task<Result> LogPreInstall(Taxonomy taxonomy);

		/// <summary>
		/// This method logs the pre-install sendkey call.
		/// </summary>
		Task<Result> LogPreinstallSendkey(string sendKey, int? externalSendId = null);

		/// <summary>
		/// This method logs the uninstall call.
		/// </summary>
		Task<Result> LogUninstall();

		/// <summary>
		/// This method logs the associate call.
		/// </summary>
		Task<Result> LogAssociate(string attribute, string value1 = null, Taxonomy taxonomy = null, long? value2 = null, long? value3 = null, string value4 = null);

		/// <summary>
		/// This method logs the social network call.
		/// </summary>
		Task<Result> LogSocialNetworkTransition(Snid priorSnid, Zid priorZid);

		/// <summary>
		/// This method logs the milestone call.
		/// </summary>
		Task<Result> LogMilestone(string milestone, string value = null);

		/// <summary>
		/// This method logs the level call.
		/// </summary>
		Task<Result> LogLevel(int level);

		/// <summary>
		/// This method builds the send key.
		/// </summary>
		Task<SendKeyResult> BuildSendKey(string channel, Taxonomy taxonomy = null, int? externalSendId = null, ClientId? fromClientId = null, ClientId? toClientId = null, int? toGameId = null, Snid? toSnid = null, Zid? toZid = null);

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
		Task<SendKeyResult> RebuildSendKey(string sendKeyOld, string overrideChannel = null, Taxonomy overrideTaxonomy = null, int? overrideExternalSendId = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, bool? setNewSendTime = null, ClientId? overrideFromClientId = null, ClientId? overrideToClientId = null, int? overrideToGameId = null, Snid? overrideToSnid = null, Zid? overrideToZid = null);

		/// <summary>
		/// This method logs the message sendkey call.
		/// </summary>
		Task<Result> LogMessageSendKey(string sendKey, string status = null, Zid[] toZidList = null);

		/// <summary>
		/// This method logs the message call.
		/// </summary>
		Task<Result> LogMessage(Zid[] toZidList, string channel = null, string sendKey = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, DateTime? overrideFromTime = null, int? overrideExternalSendId = null, Taxonomy overrideTaxonomy = null, ClientId? overrideToClientId = null, int? overrideToGameId = null, Snid? overrideToSnid = null, string status = null);

		/// <summary>
		/// This method logs the message click send key call.
		/// </summary>
		Task<Result> LogMessageClickSendKey(string sendKey, string clickType1 = null, string clickType2 = null, string clickType3 = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null);

		/// <summary>
		/// This method logs the message click call.
		/// </summary>
		Task<Result> LogMessageClick(string sendKey, string overrideChannel = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, string clickType1 = null, string clickType2 = null, string clickType3 = null, Taxonomy overrideTaxonomy = null, int? overrideExternalSendId = null, Snid? overrideFromSnid = null, Zid? overrideFromZid = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null);

		/// <summary>
		/// This method logs the social call.
		/// </summary>
		Task<Result> LogSocial(string action, Zid[] targetZidList = null, Taxonomy taxonomy = null, string actionObject = null, int? amount = null, string attribute1 = null, bool? sampleByUser = null, double? sampleRate = null, ClientId? targetClientId = null, int? targetGameId = null, Snid? targetSnid = null);

		/// <summary>
		/// This method logs the goods call.
		/// </summary>
		Task<Result> LogGoodsPurchase(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null, double? sampleRate = null, string itemCode = null, string imageUrl = null);

		/// <summary>
		/// This method logs the goods call.
		/// </summary>
		Task<Result> LogGoodsUse(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null, double? sampleRate = null, string useType = null);

		/// <summary>
		/// This method logs the economy call.
		/// </summary>
		Task<Result> LogEconomy(int amount1, string currency1 = null, Taxonomy taxonomy = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, int? amount2 = null, int? amount3 = null, int? amount4 = null, int? totalAmount = null);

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
		Task<Result> LogEconomy(double amount1, string currency1 = null, Taxonomy taxonomy = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? amount2 = null, double? amount3 = null, double? amount4 = null, double? totalAmount = null);

		/// <summary>
		/// This method logs the payment call.
		/// </summary>
		Task<Result> LogPayment(int amount1, string currency1, Provider provider, string transId = null, string status = null, string kingdom = null, string phylum = null, int? amount2 = null);

		/// <summary>
		/// This method logs the user agent call.
		/// </summary>
		Task<Result> LogUserAgent(string userAgent, string browser = null, string version = null, string os = null, string locale = null);

		/// <summary>
		/// This method returns a result object containing flow of analytics.
		/// </summary>
		Task<AnalyticsFlowResult> GetAnalyticsFlow(string appId);

		/// <summary>
		/// This method returns a result object containing flow of analytics for regular app as well as its assigned sandbox.
		/// </summary>
		Task<AnalyticsFlowResult> GetSandboxAndAnalyticsFlow(string appId);

		/// <summary>
		/// This method is used to log multiple track calls.
		/// </summary>
		Task<TrackMultiResult> LogMulti(IEnumerable<ITrackCall> trackCalls);

		/// <summary>
		/// This method is used to log multiple strings count track calls.
		/// </summary>
		Task<TrackMultiResult> LogMultiCount(IEnumerable<ITrackCall> track);

		/// <summary>
		/// This method initializes the deffered track call.
        /// As described in Analytics API, all track calls are immediate by default. In many cases, this means that clients must do their own batching
        /// and supply large enough sample rates to separate noise from signal. Deferred or batched track calls are buffered on a per client basis which
        /// allows for more accurate sampling rates. Deferred or batched track calls may be buffered and the SDK may perform deduplication to reduce
        /// the request payload size.
		/// </summary>
		Task<DeferredTrackResult> InitDeferredTrack(int batchUpdateFrequency, int batchFlushFrequency);

		/// <summary>
		/// This method is used to set key that will be used for the batched track calls.
		/// </summary>
		Task<Result> SetDeferredTrack(string batchKey, IEnumerable<ITrackCall> trackCalls);

		/// <summary>
		/// This method returns the factory object.
		/// </summary>
		ITrackCallFactory GetTrackCallFactory();

		/// <summary>
		/// This method returns the factory object.
		/// </summary>
		TrackCallFactoryBase GetTrackCallFactoryBase();
	}
}
