using System;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Track {

    /// <summary>
    /// This is the base call factory that provides the factory methods for creating track calls.
    /// </summary>
    public abstract class TrackCallFactoryBase : ITrackCallFactory {
        /// <summary>
        /// This method will take a string of the call from the call object and load in the call from string using method below.
        /// </summary>
        public abstract ITrackCall FromString(string source, string type);
        
        /// <summary>
        /// This method builds the count track call.
        /// </summary>
        /// <returns>The count track tall object.</returns>
        /// <param name="counter">The counter name of the count track call.</param>
        /// <param name="value">The value for the count track call.</param>
        /// <param name="taxonomy">The taxonomy attribute for the count track call.</param>
        /// <param name="attribute">Any string attribute that the client wants to track. Can be null.</param>
        /// <param name="sampleByUser">Flag to denote whether to sample by user.</param>
        /// <param name="sampleRate">The sample rate to apply for the track call.</param>
        /// <param name="abstractFromTime">(Internal Interface) Overrides the fromTime field for the track call. 
        ///     This is useful if you are queueing up analytics client side and are sending them at a later time.</param>
        public abstract ITrackCall CreateCountTrack(string counter, int? value = null, Taxonomy taxonomy = null,
            string attribute = null, bool? sampleByUser = null, double? sampleRate = null, 
            DateTime? abstractFromTime = null);
        
        /// <summary>
        /// This method builds the count detail track call.
        /// </summary>
        /// <returns>The count track tall object.</returns>
        /// <param name="stringValues">Array of string attributes to track.</param>
        /// <param name="numberValues">Array of int attributes to track</param>
        /// <param name="sampleByUser">Flag to denote whether to sample by user.</param> 
        /// <param name="sampleRate">The sample rate to apply for the track call.</param>
        public abstract ITrackCall CreateCountDetailTrack(string[] stringValues = null, int[] numberValues = null, bool? sampleByUser = null, double? sampleRate = null);
        
        /// <summary>
        /// This method builds the perf track call.
        /// </summary>
        /// <returns>The perf track call object.</returns>
        /// <param name="metric">The perf metric enum.</param>
        /// <param name="value">The value for the perf track call.</param>
        /// <param name="taxonomy">The taxonomy attribute for the perf track call.</param>
        /// <param name="sampleByUser">Flag to denote whether to sample by user.</param>
        /// <param name="sampleRate">The system to apply for the track call.</param>
        public abstract ITrackCall CreatePerfTrack(PerfMetric metric, int? value = null, Taxonomy taxonomy = null, bool? sampleByUser = null, double? sampleRate = null);
        
        /// <summary>
        /// This method builds the language track call.
        /// </summary>
        /// <returns>The language track call object.</returns>
        /// <param name="language">The name of the language to log. Required.</param>
        /// <param name="value1">Number first digit.</param>
        /// <param name="value2">Number second digit.</param>
        /// <param name="taxonomy">The taxonomy attribute for the language track call. Optional.</param>
        /// <param name="isChanged">To denote whether the language was changed by client.</param>
        public abstract ITrackCall CreateLanguageTrack(string language, int? value1 = null, int? value2 = null, 
            Taxonomy taxonomy = null, bool? isChanged = null);

        /// <summary>
        /// This method builds the numFriends track call.
        /// </summary>
        /// <returns>The numFriends track call object.</returns>
        /// <param name="metric">The NumFriendsMetric enum. Required.</param>
        /// <param name="numFriends">The numFriends value.</param> Required.
        /// <param name="experimentName">To denote the experiment name that the numFriends log represents.</param>
        public abstract ITrackCall CreateNumFriendsTrack(NumFriendsMetric metric, int numFriends, 
            string experimentName = null);

        /// <summary>
        /// This method builds the demographics track call.
        /// </summary>
        /// <returns>The demographics track call object.</returns>
        public abstract ITrackCall CreateDemographicTrack(int age, string firstName, string lastName, 
            string userName, Gender gender, string email, string locale, string timezone, int? ageMax = null, 
            int? ageMin = null, DateTime? birthdate = null, string city = null, string state = null, 
            string country = null, string zip = null, string ip = null, string ipCountry = null, string phone = null, 
            string pictureUrl = null, bool? emailStatus = null, string education = null);

        /// <summary>
        /// This method build the auth track call.
        /// </summary>
        /// <returns>The auth track call object.</returns>
        public abstract ITrackCall CreateAuthTrack(string authFlow = null, DateTime? authTime = null, 
            string ip = null, bool? ssoStatus = null, Snuid? connectedSnUid = null, Snid? connectedSnid = null, 
            Zid? connectedZid = null, string sessionId = null);

        /// <summary>
        /// This method build the associate track call.
        /// </summary>
        /// <returns>The associate track call object.</returns>
        public abstract ITrackCall CreateAssociateTrack(string attribute, string value1, Taxonomy taxonomy = null, 
            long? value2 = null, long? value3 = null, string value4 = null);

        /// <summary>
        /// This method build the visit track call.
        /// </summary>
        /// <returns>The visit track call object.</returns>
        public abstract ITrackCall CreateVisitTrack(bool? isActive = null, Taxonomy taxonomy = null, 
            string channel = null, Zid? fromZid = null, Snid? fromSnid = null, DateTime? fromTs = null, 
            int? externalSendId = null);
        
        /// <summary>
        /// This method build the session track call.
        /// </summary>
        /// <returns>The session track call object.</returns>
        public abstract ITrackCall CreateSessionTrack(DateTime startTs, DateTime endTs, 
            DateTime? activeTime = null, Taxonomy taxonomy = null, string attribute1 = null);

        /// <summary>
        /// This method build the install track call.
        /// </summary>
        /// <returns>The install track call object.</returns>
        public virtual ITrackCall CreateInstallTrack(string channel, string sendKey, 
            Taxonomy taxonomy, int? externalSendId, DateTime? overrideFromTime) {
            // optional overriding of time is only supported on runtime call
            return CreateInstallTrack(channel, sendKey, taxonomy, externalSendId);
        }

        /// <summary>
        /// This method build the install track call.
        /// </summary>
        /// <returns>The install track call object.</returns>
        public abstract ITrackCall CreateInstallTrack(string channel, string sendKey = null, 
            Taxonomy taxonomy = null, int? externalSendId = null);

        /// <summary>
        /// This method build the install send key track call.
        /// </summary>
        /// <returns>The install send key track call object.</returns>
        public abstract ITrackCall CreateInstallSendKeyTrack(string sendKey, int? externalSendId);

        /// <summary>
        /// This method build the pre install track call.
        /// </summary>
        /// <returns>The pre install track call object.</returns>
        public abstract ITrackCall CreatePreInstallTrack(Taxonomy taxonomy = null);

        /// <summary>
        /// This method build the pre install send key track call.
        /// </summary>
        /// <returns>The pre install track call object.</returns>
        public abstract ITrackCall CreatePreinstallSendkeyTrack(string sendKey, int? externalSendId);

        /// <summary>
        /// This method build the uninstall track call.
        /// </summary>
        /// <returns>The uninstall track call object.</returns>
        public abstract ITrackCall CreateUninstallTrack();

        /// <summary>
        /// This method build the social track call.
        /// </summary>
        /// <returns>The social track call object.</returns>
        public abstract ITrackCall CreateSocialTrack(string action, Zid[] targetZidList, 
            Taxonomy taxonomy = null, string actionObject = null, int? amount = null, string attribute1 = null, 
            bool? sampleByUser = null, double? sampleRate = null, ClientId? targetClientId = null, int? targetGameId = 
            null, Snid? targetSnid = null);

        /// <summary>
        /// This method build the social network track call.
        /// </summary>
        /// <returns>The social network track call object.</returns>
        public abstract ITrackCall CreateSocialNetworkTransitionTrack(Snid priorSnid, Zid priorZid);

        /// <summary>
        /// This method build the milestone track call.
        /// </summary>
        /// <returns>The milestone track call object.</returns>
        public abstract ITrackCall CreateMilestoneTrack(string milestone, string value);

        /// <summary>
        /// This method build the level track call.
        /// </summary>
        /// <returns>The level track call object.</returns>
        public abstract ITrackCall CreateLevelTrack(int level);

        /// <summary>
        /// This method build the purchase goods track call.
        /// </summary>
        /// <returns>The purchase goods track call object.</returns>
        public abstract ITrackCall CreateGoodsPurchaseTrack(string goodsName, GoodsType goodsType, 
            GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, 
            string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, 
            string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, 
            double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null,
            double? freeBalance = null, double? sampleRate = null, string itemCode = null, 
            string imageUrl = null);

        /// <summary>
        /// This method build the use goods track call.
        /// </summary>
        /// <returns>The use goods track call object.</returns>
        public abstract ITrackCall CreateGoodsUseTrack(string goodsName, GoodsType goodsType, 
            GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null,
            string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null,
            string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, 
            double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null,
            double? freeBalance = null, double? sampleRate = null, string useType = null);

        /// <summary>
        /// This method build the economy track call.
        /// </summary>
        /// <returns>The economy track call object.</returns>
        public abstract ITrackCall CreateEconomyTrack(int amount1, string currency1, Taxonomy taxonomy = null, 
            string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, 
            int? amount2 = null, int? amount3 = null, int? amount4 = null, int? totalAmount = null);

        /// <summary>
        /// This method build the economy track call from fractional amounts.
        /// </summary>
        /// <returns>The economy track call object.</returns>
        public virtual ITrackCall CreateEconomyTrack(double amount1, string currency1, Taxonomy taxonomy = null, 
            string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, 
            double? amount2 = null, double? amount3 = null, double? amount4 = null, double? totalAmount = null) {
            // The fractional amounts are cast to int, which truncates toward zero and does not
            // round. For example, 2.9 becomes 2 and -2.9 becomes -2, so any fractional part never
            // reaches the integer overload. A null amount2, amount3, amount4 or totalAmount stays
            // null through the (int?) cast, so an omitted optional amount remains omitted rather
            // than becoming zero. Values outside the int range are not checked here, and the
            // explicit conversion of such a double gives an unspecified int result in unchecked
            // context. Callers that need cents or other fractional units should scale the amounts
            // before calling this overload. The integer overload alone decides how the call is
            // built, so overriding it changes both paths, while overriding only this method
            // changes just the fractional path.
            return CreateEconomyTrack((int) amount1, currency1, taxonomy, currency2, currency3, currency4, currencyFlow,
                (int?) amount2, (int?) amount3, (int?) amount4, (int?) totalAmount);
        }

        /// <summary>
        /// This method build the payment track call.
        /// </summary>
        /// <returns>The payment track call object.</returns>
        public abstract ITrackCall CreatePaymentTrack(int amount1, string currency1, Provider provider, 
            string transId = null, string status = null, string kingdom = null, string phylum = null, int? amount2 = null);

        /// <summary>
        /// This method build the user agent track call.
        /// </summary>
        /// <returns>The user agent track call object.</returns>
        public abstract ITrackCall CreateUserAgentTrack(string userAgent, string browser = null, 
            string version = null, string os = null, string locale = null);

        /// <summary>
        /// This method build the message track call.
        /// </summary>
        /// <returns>The message track call object.</returns>
        public abstract ITrackCall CreateMessageTrack(Zid[] toZidList, string channel, 
            string sendKey = null, string abstractKey1 = null, string abstractKey2 = null, string abstractKey3 = null, 
            string abstractKey4 = null, string abstractKey5 = null, DateTime? abstractFromTime = null, 
            int? abstractExternalSendId = null, Taxonomy abstractTaxonomy = null, ClientId? abstractToClientId = null, 
            int? abstractToGameId = null, Snid? abstractToSnid = null, string status = null);

        /// <summary>
        /// This method build the message click send key track call.
        /// </summary>
        /// <returns>The message click send key track call object.</returns>
        public abstract ITrackCall CreateMessageClickSendKeyTrack(string sendKey, string clickType1 = null, 
            string clickType2 = null, string clickType3 = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null);
            
        /// <summary>
        /// This method build the message click track call.
        /// </summary>
        /// <returns>The message click track call object.</returns>
        public abstract ITrackCall CreateMessageClickTrack(string sendKey = null, string abstractChannel = null,
            string abstractKey1 = null, string abstractKey2 = null, string abstractKey3 = null, string abstractKey4 = null,
            string abstractKey5 = null, string clickType1 = null, string clickType2 = null, 
            string clickType3 = null, Taxonomy abstractTaxonomy = null, int? abstractExternalSendId = null, 
            Snid? abstractFromSnid = null, Zid? abstractFromZid = null, Snid? sendPrimarySnid = null, 
            Zid? sendPrimaryZid = null);

        /// <summary>
        /// This method build the message send key track call.
        /// </summary>
        /// <returns>The message send key track call object.</returns>
        public abstract ITrackCall CreateMessageSendKeyTrack(string sendKey, string status, Zid[] toZidList = null);
    }
}
