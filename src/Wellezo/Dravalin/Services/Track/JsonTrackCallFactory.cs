/*
 * Builds track calls whose payload is a JSON fragment. Every Create method allocates a new
 * JsonFragment and hands it, with its arguments, to the matching TrackUtils writer. It then wraps
 * the filled fragment in a JsonTrackCall tagged with a fixed type name. FromString takes the
 * reverse path for stored calls, turning text that was already serialized back into a call with
 * the type it was saved under. The type names are the link to later handling:
 * PreferencesTrackStorage saves them after the last comma of each stored line, and
 * TrackPackage.IsHighPriorityTrackCall picks the high-priority queue by an exact, case-sensitive
 * match on them.
 */
using System;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Track {
	/// <summary>
	/// Track call factory that produces track calls that write JSON.
	/// </summary>
	public class JsonTrackCallFactory : TrackCallFactoryBase {
		public JsonTrackCallFactory() : base() {
		}
	
		/// <summary>
		/// Rebuilds a call from storage, where source is the text a call's SerializeData produced
		/// and type is the name stored beside it. PreferencesTrackStorage.Init splits each stored
		/// line at its last comma, so a line ending in ",install" gives everything before that
		/// comma as source and "install" as type. The type passed in has to match a name the Create
		/// methods use, or the rebuilt call will not be routed as high priority.
		/// </summary>
		public override ITrackCall FromString(string source, string type) {
			JsonFragment frag = new JsonFragment();
			// The stored text goes into the fragment as already-serialized content instead of
			// being rebuilt field by field through a TrackUtils writer.
			frag.WriteSerialized(source);
			return new JsonTrackCall(frag, type);
		}

		/// <summary>
		/// Each Create method follows the same three steps. A fresh fragment per call keeps one
		/// call's fields out of another's. Optional arguments are passed straight through, so
		/// TrackUtils decides what a null argument writes. "count" is not in TrackPackage's
		/// high-priority list, so these calls take the normal queue.
		/// </summary>
		public override ITrackCall CreateCountTrack(string counter, int? value = null, Taxonomy taxonomy = null, string attribute = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? overrideFromTime = null) {
			JsonFragment frag = new JsonFragment();
			TrackUtils.WriteCount(frag, counter, value, taxonomy, attribute, sampleByUser, sampleRate, overrideFromTime);
			return new JsonTrackCall(frag, "count");
		}

		/// <summary>
		/// Both arrays may be null by default and are forwarded as given, with no length or null
		/// check here; "countDetail" calls go to the normal queue.
		/// </summary>
		public override ITrackCall CreateCountDetailTrack(string[] stringValues = null, int[] numberValues = null, bool? sampleByUser = null, double? sampleRate = null) {
			JsonFragment frag = new JsonFragment();
			TrackUtils.WriteCountDetail(frag, stringValues, numberValues, sampleByUser, sampleRate);
			return new JsonTrackCall(frag, "countDetail");
		}

		/// <summary>
		/// "perf" is not a high-priority name, so performance calls are batched with the normal
		/// queue.
		/// </summary>
		public override ITrackCall CreatePerfTrack(PerfMetric metric, int? value = null, Taxonomy taxonomy = null,bool? sampleByUser = null, double? sampleRate = null) {
			JsonFragment frag = new JsonFragment();
			TrackUtils.WritePerf(frag, metric, value, taxonomy, sampleByUser, sampleRate);
			return new JsonTrackCall(frag, "perf");
		}
		
		/// <summary>
		/// "language" is one of the eleven type names TrackPackage treats as high priority;
		/// renaming it here would silently move these calls to the normal queue.
		/// </summary>
		public override ITrackCall CreateLanguageTrack(string language, int? value1 = null, int? value2 = null, Taxonomy taxonomy = null, bool? isChanged = null) {
			JsonFragment frag = new JsonFragment();
			TrackUtils.WriteLanguage(frag, language, value1, value2, taxonomy, isChanged);
			return new JsonTrackCall(frag, "language");
		}

		public override ITrackCall CreateNumFriendsTrack(NumFriendsMetric metric, int numFriends, string experimentName = null) {
			JsonFragment frag = new JsonFragment();
			TrackUtils.WriteNumFriends(frag, metric, numFriends, experimentName);
			return new JsonTrackCall(frag, "numFriends");
		}

		/// <summary>
		/// Every argument is forwarded to WriteDemographic in declaration order, and many are
		/// strings. If a parameter is added or reordered here without the same change there, values
		/// can land in the wrong fields with no compile error. "demographic" is high priority.
		/// </summary>
		public override ITrackCall CreateDemographicTrack(int age, string firstName, string lastName, string userName, Gender gender, string email, string locale, string timezone, int? ageMax = null, int? ageMin = null, DateTime? birthdate = null, string city = null, string state = null, string country = null, string zip = null, string ip = null, string ipCountry = null, string phone = null, string pictureUrl = null, bool? emailStatus = null, string education = null) {
			JsonFragment frag = new JsonFragment();
			TrackUtils.WriteDemographic(frag, age, firstName, lastName, userName, gender, email, locale, timezone, ageMax, ageMin, birthdate, city, state, country, zip, ip, ipCountry, phone, pictureUrl, emailStatus, education);
			return new JsonTrackCall(frag, "demographic");
		}

		/// <summary>
		/// Every argument is optional, so a call with none still produces an "auth" call carrying
		/// only what WriteAuth writes for all-null input; it goes to the normal queue.
		/// </summary>
		public override ITrackCall CreateAuthTrack(string authFlow = null, DateTime? authTime = null, string ip = null, bool? ssoStatus = null, Snuid? connectedSnUid = null, Snid? connectedSnid = null, Zid? connectedZid = null, string sessionId = null) {
			JsonFragment frag = new JsonFragment();
			TrackUtils.WriteAuth(frag, authFlow, authTime, ip, ssoStatus, connectedSnUid, connectedSnid, connectedZid, sessionId);
			return new JsonTrackCall(frag, "auth");
		}
		
		public override ITrackCall CreateAssociateTrack(string attribute, string value1, Taxonomy taxonomy = null, long? value2 = null, long? value3 = null, string value4 = null) {
			JsonFragment frag = new JsonFragment();
			TrackUtils.WriteAssociate(frag, attribute, value1, taxonomy, value2, value3, value4);
			return new JsonTrackCall(frag, "associate");
		}
		
		/// <summary>
		/// "visit" is routed to the normal queue even though it shares channel and externalSendId
		/// arguments with the high-priority install call.
		/// </summary>
		public override ITrackCall CreateVisitTrack(bool? isActive = null, Taxonomy taxonomy = null, string channel = null, Zid? fromZid = null, Snid? fromSnid = null, DateTime? fromTs = null, int? externalSendId = null) {
			JsonFragment frag = new JsonFragment();
			TrackUtils.WriteVisit(frag, isActive, taxonomy, channel, fromZid, fromSnid, fromTs, externalSendId);
			return new JsonTrackCall(frag, "visit");
		}
		
		/// <summary>
		/// "session" is high priority; startTs and endTs are required and passed through without
		/// any check that start precedes end.
		/// </summary>
		public override ITrackCall CreateSessionTrack(DateTime startTs, DateTime endTs, DateTime? activeTime = null, Taxonomy taxonomy = null, string attribute1 = null) {
			JsonFragment frag = new JsonFragment();
			TrackUtils.WriteSession(frag, startTs, endTs, activeTime, taxonomy, attribute1);
			return new JsonTrackCall(frag, "session");
		}

		/// <summary>
		/// Passes null for overrideFromTime, so it writes the same call as the five-argument
		/// overload with that argument left null. Both tag the call "install", which is high
		/// priority.
		/// </summary>
		public override ITrackCall CreateInstallTrack(string channel, string sendKey = null, Taxonomy taxonomy = null, int? externalSendId = null) {
			JsonFragment frag = new JsonFragment();
			TrackUtils.WriteInstall(frag, channel, sendKey, taxonomy, externalSendId, null /* overrideFromTime */);
			return new JsonTrackCall(frag, "install");
		}

		public override ITrackCall CreateInstallTrack(string channel, string sendKey = null, Taxonomy taxonomy = null, int? externalSendId = null, DateTime? overrideFromTime = null) {
		    JsonFragment frag = new JsonFragment();
		    TrackUtils.WriteInstall(frag, channel, sendKey, taxonomy, externalSendId, overrideFromTime);
		    return new JsonTrackCall(frag, "install");
		}

		/// <summary>
		/// "installSendKey" is high priority, unlike the preinstall send-key call further down.
		/// </summary>
		public override ITrackCall CreateInstallSendKeyTrack(string sendKey, int? externalSendId) {
			JsonFragment frag = new JsonFragment();
			TrackUtils.WriteInstallSendKey(frag, sendKey, externalSendId);
			return new JsonTrackCall(frag, "installSendKey");
		}

		/// <summary>
		/// "preInstall" and "preinstallSendkey" are not in TrackPackage's list, so these calls go
		/// to the normal queue. Their capitals differ from "install" and "installSendKey", and the
		/// priority check compares names exactly.
		/// </summary>
		public override ITrackCall CreatePreInstallTrack(Taxonomy taxonomy = null) {
		    JsonFragment frag = new JsonFragment();
		    TrackUtils.WritePreinstall(frag, taxonomy);
		    return new JsonTrackCall(frag, "preInstall");
		}

		public override ITrackCall CreatePreinstallSendkeyTrack(string sendKey, int? externalSendId) {
            JsonFragment frag = new JsonFragment();
            TrackUtils.WritePreinstallSendKey(frag, sendKey, externalSendId);
            return new JsonTrackCall(frag, "preinstallSendkey");
		}

        /// <summary>
        /// Takes no arguments, so the fragment holds only what WriteUninstall writes; "uninstall"
        /// is high priority.
        /// </summary>
        public override ITrackCall CreateUninstallTrack() {
            JsonFragment frag = new JsonFragment();
            TrackUtils.WriteUninstall(frag);
            return new JsonTrackCall(frag, "uninstall");
        }

        /// <summary>
        /// targetZidList is required but is forwarded as given, with no null or empty check here;
        /// "social" calls use the normal queue.
        /// </summary>
        public override ITrackCall CreateSocialTrack(string action, Zid[] targetZidList, Taxonomy taxonomy = null, string actionObject = null, int? amount = null, string attribute1 = null, bool? sampleByUser = null, double? sampleRate = null, ClientId? targetClientId = null, int? targetGameId = null, Snid? targetSnid = null) {
            JsonFragment frag = new JsonFragment();
            TrackUtils.WriteSocial(frag, action, targetZidList, taxonomy, actionObject, amount, attribute1, sampleByUser, sampleRate, targetClientId, targetGameId, targetSnid);
            return new JsonTrackCall(frag, "social");
        }

		/// <summary>
		/// "socialNetworkTransition" is high priority, so prior network and user ids are sent ahead
		/// of ordinary calls.
		/// </summary>
		public override ITrackCall CreateSocialNetworkTransitionTrack(Snid priorSnid, Zid priorZid) {
			JsonFragment frag = new JsonFragment();
			TrackUtils.WriteSocialNetworkTransition(frag, priorSnid, priorZid);
			return new JsonTrackCall(frag, "socialNetworkTransition");
		}

		/// <summary>
		/// "milestone" here and "level" below are both high priority; value is sent as a string,
		/// while level is an int.
		/// </summary>
		public override ITrackCall CreateMilestoneTrack(string milestone, string value) {
            JsonFragment frag = new JsonFragment();
            TrackUtils.WriteMilestone(frag, milestone, value);
            return new JsonTrackCall(frag, "milestone");
		}

        public override ITrackCall CreateLevelTrack(int level) {
            JsonFragment frag = new JsonFragment();
            TrackUtils.WriteLevel(frag, level);
            return new JsonTrackCall(frag, "level");
        }

        /// <summary>
        /// The long positional list is forwarded in the same order. currency1 to currency4 are all
        /// strings and value1 to value4 are all doubles, so a swap between neighbours would still
        /// compile. "goodsPurchase" and "goodsUse" both go to the normal queue.
        /// </summary>
        public override ITrackCall CreateGoodsPurchaseTrack(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null, double? sampleRate = null, string itemCode = null, string imageUrl = null) {
            JsonFragment frag = new JsonFragment();
            TrackUtils.WriteGoodsPurchase(frag, goodsName, goodsType, goodsSubtype, taxonomy, amount1, totalAmount, currency1, currency2, currency3, currency4, currencyFlow, value1, value2, value3, value4, paidAmount, paidBalance, freeAmount, freeBalance, sampleRate, itemCode, imageUrl);
            return new JsonTrackCall(frag, "goodsPurchase");
        }

        /// <summary>
        /// Matches the purchase call except that it ends with useType instead of itemCode and
        /// imageUrl.
        /// </summary>
        public override ITrackCall CreateGoodsUseTrack(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null, double? sampleRate = null, string useType = null) {
            JsonFragment frag = new JsonFragment();
            TrackUtils.WriteGoodsUse(frag, goodsName, goodsType, goodsSubtype, taxonomy, amount1, totalAmount, currency1, currency2, currency3, currency4, currencyFlow, value1, value2, value3, value4, paidAmount, paidBalance, freeAmount, freeBalance, sampleRate, useType);
            return new JsonTrackCall(frag, "goodsUse");
        }

        /// <summary>
        /// Converts to the double overload so both write through one WriteEconomy path. For
        /// example, amount1 5 becomes 5.0, and each nullable amount stays null when null or becomes
        /// its double value (amount2 3 becomes 3.0). Every int fits exactly in a double, so nothing
        /// is rounded.
        /// </summary>
        public override ITrackCall CreateEconomyTrack(int amount1, string currency1, Taxonomy taxonomy = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, int? amount2 = null, int? amount3 = null, int? amount4 = null, int? totalAmount = null) {
			return CreateEconomyTrack((double)amount1, currency1, taxonomy, currency2, currency3, currency4, currencyFlow, amount2 == null ? null : (double?)amount2, amount3 == null ? null : (double?)amount3, amount4 == null ? null : (double?)amount4, totalAmount == null ? null : (double?)totalAmount);
		}

        public override ITrackCall CreateEconomyTrack(double amount1, string currency1, Taxonomy taxonomy = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? amount2 = null, double? amount3 = null, double? amount4 = null, double? totalAmount = null) {
            JsonFragment frag = new JsonFragment();
            TrackUtils.WriteEconomy(frag, amount1, currency1, taxonomy, currency2, currency3, currency4, currencyFlow, amount2, amount3, amount4, totalAmount);
            return new JsonTrackCall(frag, "economy");
        }

        /// <summary>
        /// Payment amounts stay int and there is no double overload; "payment" is high priority.
        /// </summary>
        public override ITrackCall CreatePaymentTrack(int amount1, string currency1, Provider provider, string transId = null, string status = null, string kingdom = null, string phylum = null, int? amount2 = null) {
            JsonFragment frag = new JsonFragment();
            TrackUtils.WritePayment(frag, amount1, currency1, provider, transId, status, kingdom, phylum, amount2);
            return new JsonTrackCall(frag, "payment");
        }

        public override ITrackCall CreateUserAgentTrack(string userAgent, string browser = null, string version = null, string os = null, string locale = null) {
            JsonFragment frag = new JsonFragment();
            TrackUtils.WriteUserAgent(frag, userAgent, browser, version, os, locale);
            return new JsonTrackCall(frag, "userAgent");
        }

        /// <summary>
        /// Every override argument is passed through as given, so null means that field is left to
        /// WriteMessage's handling; "message" uses the normal queue.
        /// </summary>
        public override ITrackCall CreateMessageTrack(Zid[] toZidList, string channel, string sendKey = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, DateTime? overrideFromTime = null, int? overrideExternalSendId = null, Taxonomy overrideTaxonomy = null, ClientId? overrideToClientId = null, int? overrideToGameId = null, Snid? overrideToSnid = null, string status = null) {
            JsonFragment frag = new JsonFragment();
            TrackUtils.WriteMessage(frag, toZidList, channel, sendKey, overrideKey1, overrideKey2, overrideKey3, overrideKey4, overrideKey5, overrideFromTime, overrideExternalSendId, overrideTaxonomy, overrideToClientId, overrideToGameId, overrideToSnid, status);
            return new JsonTrackCall(frag, "message");
        }

        public override ITrackCall CreateMessageClickSendKeyTrack(string sendKey, string clickType1 = null, string clickType2 = null, string clickType3 = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null) {
            JsonFragment frag = new JsonFragment();
            TrackUtils.WriteMessageClickSendKey(frag, sendKey, clickType1, clickType2, clickType3, sendPrimarySnid, sendPrimaryZid);
            return new JsonTrackCall(frag, "messageClickSendKey");
        }

        /// <summary>
        /// All sixteen arguments are optional and forwarded in order; "messageClick",
        /// "messageClickSendKey" and "messageSendKey" all use the normal queue.
        /// </summary>
        public override ITrackCall CreateMessageClickTrack(string sendKey = null, string overrideChannel = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, string clickType1 = null, string clickType2 = null, string clickType3 = null, Taxonomy overrideTaxonomy = null, int? overrideExternalSendId = null, Snid? overrideFromSnid = null, Zid? overrideFromZid = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null) {
            JsonFragment frag = new JsonFragment();
            TrackUtils.WriteMessageClick(frag, sendKey, overrideChannel, overrideKey1, overrideKey2, overrideKey3, overrideKey4, overrideKey5, clickType1, clickType2, clickType3, overrideTaxonomy, overrideExternalSendId, overrideFromSnid, overrideFromZid, sendPrimarySnid, sendPrimaryZid);
            return new JsonTrackCall(frag, "messageClick");
        }

        public override ITrackCall CreateMessageSendKeyTrack(string sendKey, string status, Zid[] toZidList = null) {
            JsonFragment frag = new JsonFragment();
            TrackUtils.WriteMessageSendKey(frag, sendKey, status, toZidList);
            return new JsonTrackCall(frag, "messageSendKey");
        }
    }
}
