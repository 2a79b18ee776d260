using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Track
{
    /// <summary>
    /// Track Call Factory.
    /// </summary>
    public interface ITrackCallFactory
    {
      /// <summary>
      /// Creates a track call from the string value and stored type.
      /// </summary>
      /// <returns>The string.</returns>
      /// <param name="source">Storagre string.</param>
      /// <param name="type">track call type.</param>
      ITrackCall FromString(string source, string type);

      /// <summary>
      /// Creates a count track.
      /// </summary>
      /// <param name="counter">Counter.</param>
      /// <param name="value">Value.</param>
      /// <param name="taxonomy">Taxonomy.</param>
      /// <param name="attribute">Attribute.</param>
      /// <param name="sampleByUser">Sample by user.</param>
      /// <param name="sampleRate">Sample rate.</param>
      /// <param name="overrideFromTime">Override from time.</param>
      ITrackCall CreateCountTrack(string counter, int? value = null, Taxonomy taxonomy = null, string attribute = null,
        bool? sampleByUser = null, double? sampleRate = null, System.DateTime? overrideFromTime = null);

      /// <summary>
      /// Creates a count detail track.
      /// </summary>
      /// <param name="stringValues">String values.</param>
      /// <param name="numberValues">Number values.</param>
      /// <param name="sampleByUser">Sample by user.</param>
      /// <param name="sampleRate">Sample rate.</param>
      ITrackCall CreateCountDetailTrack(string[] stringValues = null, int[] numberValues = null, bool? sampleByUser = null,
        double? sampleRate = null);

      /// <summary>
      /// Creates a performance track.
      /// </summary>
      /// <param name="metric">Metric.</param>
      /// <param name="value">Value.</param>
      /// <param name="taxonomy">Taxonomy.</param>
      /// <param name="sampleByUser">Sample by user.</param>
      /// <param name="sampleRate">Sample rate.</param>
      ITrackCall CreatePerfTrack(PerfMetric metric, int? value = null, Taxonomy taxonomy = null, bool? sampleByUser = null,
        double? sampleRate = null);

      /// <summary>
      /// Creates a language track.
      /// </summary>
      /// <param name="language">Language.</param>
      /// <param name="value1">Value1.</param>
      /// <param name="value2">Value2.</param>
      /// <param name="taxonomy">Taxonomy.</param>
      /// <param name="isChanged">Specifies if the language was changed or just logged.</param>
      ITrackCall CreateLanguageTrack(string language, int? value1 = null, int? value2 = null, Taxonomy taxonomy = null,
        bool? isChanged = null);

      /// <summary>
      /// Creates the number friends track.
      /// </summary>
      /// <returns>The number friends track.</returns>
      /// <param name="metric">Metric.</param>
      /// <param name="numFriends">Number of friends.</param>
      /// <param name="experimentName">Experiment name.</param>
      ITrackCall CreateNumFriendsTrack(NumFriendsMetric metric, int numFriends, string experimentName = null);

      /// <summary>
      /// Creates the demographic track.
      /// </summary>
      /// <returns>The demographic track.</returns>
      /// <param name="age">Age.</param>
      /// <param name="firstName">First name.</param>
      /// <param name="lastName">Last name.</param>
      /// <param name="userName">User name.</param>
      /// <param name="gender">Gender.</param>
      /// <param name="email">Email.</param>
      /// <param name="locale">Locale.</param>
      /// <param name="timezone">Timezone.</param>
      /// <param name="ageMax">Age max.</param>
      /// <param name="ageMin">Age minimum.</param>
      /// <param name="birthdate">Birthdate.</param>
      /// <param name="city">City.</param>
      /// <param name="state">State.</param>
      /// <param name="country">Country.</param>
      /// <param name="zip">Zip.</param>
      /// <param name="ip">Ip.</param>
      /// <param name="ipCountry">Ip country.</param>
      /// <param name="phone">Phone.</param>
      /// <param name="pictureUrl">Picture URL.</param>
      /// <param name="emailStatus">Email status.</param>
      /// <param name="education">Education.</param>
      ITrackCall CreateDemographicTrack(int age, string firstName, string lastName, string userName, Gender gender, string email, string locale, string timezone,
        int? ageMax = null, int? ageMin = null, System.DateTime? birthdate = null, string city = null, string state = null, string country = null,
        string zip = null, string ip = null, string ipCountry = null, string phone = null, string pictureUrl = null, bool? emailStatus = null, string education = null);

      /// <summary>
      /// Creates the auth track.
      /// </summary>
      /// <returns>The auth track.</returns>
      /// <param name="authFlow">Auth flow.</param>
      /// <param name="authTime">Auth time.</param>
      /// <param name="ip">Ip.</param>
      /// <param name="ssoStatus">Sso status.</param>
      /// <param name="connectedSnUid">Connected sn uid.</param>
      /// <param name="connectedSnid">Connected snid.</param>
      /// <param name="connectedZid">Connected zid.</param>
      /// <param name="sessionId">Session identifier.</param>
      ITrackCall CreateAuthTrack(string authFlow = null, System.DateTime? authTime = null, string ip = null, bool? ssoStatus = null,
        Snuid? connectedSnUid = null, Snid? connectedSnid = null, Zid? connectedZid = null, string sessionId = null);

      /// <summary>
      /// Creates the associate track.
      /// </summary>
      /// <returns>The associate track.</returns>
      /// <param name="attribute">Attribute.</param>
      /// <param name="value1">Value1.</param>
      /// <param name="taxonomy">Taxonomy.</param>
      /// <param name="value2">Value2.</param>
      /// <param name="value3">Value3.</param>
      /// <param name="value4">Value4.</param>
      ITrackCall CreateAssociateTrack(string attribute, string value1, Taxonomy taxonomy = null, long? value2 = null, long? value3 = null, string value4 = null);

      /// <summary>
      /// Creates the visit track.
      /// </summary>
      /// <returns>The visit track.</returns>
      /// <param name="isActive">NULL if unknown</param>
      /// <param name="taxonomy">Taxonomy.</param>
      /// <param name="channel">Channel.</param>
      /// <param name="fromZid">From zid.</param>
      /// <param name="fromSnid">From snid.</param>
      /// <param name="fromTs">From ts.</param>
      /// <param name="externalSendId">External send identifier.</param>
      ITrackCall CreateVisitTrack(bool? isActive = null, Taxonomy taxonomy = null, string channel = null, Zid? fromZid = null, Snid? fromSnid = null, System.DateTime? fromTs = null, int? externalSendId = null);

      /// <summary>
      /// Creates the session track.
      /// </summary>
      /// <returns>The session track.</returns>
      /// <param name="startTs">Start ts.</param>
      /// <param name="endTs">End ts.</param>
      /// <param name="activeTime">Active time.</param>
      /// <param name="taxonomy">Taxonomy.</param>
      /// <param name="attribute1">Attribute.</param>
      ITrackCall CreateSessionTrack(System.DateTime startTs, System.DateTime endTs, System.DateTime? activeTime = null, Taxonomy taxonomy = null, string attribute1 = null);

      /// <summary>
      /// Creates the install track.
      /// </summary>
      /// <returns>The install track.</returns>
      /// <param name="channel">Channel.</param>
      /// <param name="sendKey">Send key.</param>
      /// <param name="taxonomy">Taxonomy.</param>
      /// <param name="externalSendId">External send identifier.</param>
      ITrackCall CreateInstallTrack(string channel, string sendKey = null, Taxonomy taxonomy = null, int? externalSendId = null);

      /// <summary>
      /// Creates the install send key track.
      /// </summary>
      /// <returns>The install send key track.</returns>
      /// <param name="sendKey">Send key.</param>
      /// <param name="externalSendId">External send identifier.</param>
      ITrackCall CreateInstallSendKeyTrack(string sendKey, int? externalSendId);

      /// <summary>
      /// Creates the pre install track.
      /// </summary>
      /// <returns>The pre install track.</returns>
      /// <param name="taxonomy">Taxonomy.</param>
      ITrackCall CreatePreInstallTrack(Taxonomy taxonomy = null);

      /// <summary>
      /// Creates the preinstall sendkey track.
      /// </summary>
      /// <returns>The preinstall sendkey track.</returns>
      /// <param name="sendKey">Send key.</param>
      /// <param name="externalSendId">External send identifier.</param>
      ITrackCall CreatePreinstallSendkeyTrack(string sendKey, int? externalSendId);

      /// <summary>
      /// Creates the uninstall track.
      /// </summary>
      /// <returns>The uninstall track.</returns>
      ITrackCall CreateUninstallTrack();

      /// <summary>
      /// Creates the social track.
      /// </summary>
      /// <returns>The social track.</returns>
      /// <param name="action">Action.</param>
      /// <param name="targetZidList">List of target zids.</param>
      /// <param name="taxonomy">Taxonomy.</param>
      /// <param name="actionObject">Action object.</param>
      /// <param name="amount">Amount.</param>
      /// <param name="attribute1">Attribute.</param>
      /// <param name="sampleByUser">Sample by user.</param>
      /// <param name="sampleRate">Sample rate.</param>
      /// <param name="targetClientId">Target client identifier.</param>
      /// <param name="targetGameId">Target game identifier.</param>
      /// <param name="targetSnid">Target snid.</param>
      ITrackCall CreateSocialTrack(string action, Zid[] targetZidList, Taxonomy taxonomy = null, string actionObject = null, int? amount = null, string attribute1 = null,
        bool? sampleByUser = null, double? sampleRate = null, ClientId? targetClientId = null, int? targetGameId = null, Snid? targetSnid = null);

      /// <summary>
      /// Creates the social network transition track.
      /// </summary>
      /// <returns>The social network transition track.</returns>
      /// <param name="priorSnid">Prior snid.</param>
      /// <param name="priorZid">Prior zid.</param>
      ITrackCall CreateSocialNetworkTransitionTrack(Snid priorSnid, Zid priorZid);

      /// <summary>
      /// Creates the milestone track.
      /// </summary>
      /// <returns>The milestone track.</returns>
      /// <param name="milestone">Milestone.</param>
      /// <param name="value">Value.</param>
      ITrackCall CreateMilestoneTrack(string milestone, string value);

      /// <summary>
      /// Creates the level track.
      /// </summary>
      /// <returns>The level track.</returns>
      /// <param name="level">Level.</param>
      ITrackCall CreateLevelTrack(int level);

      /// <summary>
      /// Creates the goods purchase track.
      /// </summary>
      /// <returns>The goods purchase track.</returns>
      /// <param name="goodsName">Goods name.</param>
      /// <param name="goodsType">Goods type.</param>
      /// <param name="goodsSubtype">Goods subtype.</param>
      /// <param name="taxonomy">Taxonomy.</param>
      /// <param name="amount1">Amount1.</param>
      /// <param name="totalAmount">Total amount.</param>
      /// <param name="currency1">Currency1.</param>
      /// <param name="currency2">Currency2.</param>
      /// <param name="currency3">Currency3.</param>
      /// <param name="currency4">Currency4.</param>
      /// <param name="currencyFlow">Currency flow.</param>
      /// <param name="value1">Value1.</param>
      /// <param name="value2">Value2.</param>
      /// <param name="value3">Value3.</param>
      /// <param name="value4">Value4.</param>
      /// <param name="paidAmount">Paid amount.</param>
      /// <param name="paidBalance">Paid balance.</param>
      /// <param name="freeAmount">Free amount.</param>
      /// <param name="freeBalance">Free balance.</param>
      /// <param name="sampleRate">Sample rate.</param>
      /// <param name="itemCode">Item code.</param>
      /// <param name="imageUrl">Image URL.</param>
      ITrackCall CreateGoodsPurchaseTrack(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null,
        double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null,
        string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null,
        double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null,
        double? freeBalance = null, double? sampleRate = null, string itemCode = null, string imageUrl = null);

      /// <summary>
      /// Creates a goods use track.
      /// </summary>
      /// <returns>The goods use track.</returns>
      /// <param name="goodsName">Goods name.</param>
      /// <param name="goodsType">Goods type.</param>
      /// <param name="goodsSubtype">Goods subtype.</param>
      /// <param name="taxonomy">Taxonomy.</param>
      /// <param name="amount1">Amount1.</param>
      /// <param name="totalAmount">Total amount.</param>
      /// <param name="currency1">Currency1.</param>
      /// <param name="currency2">Currency2.</param>
      /// <param name="currency3">Currency3.</param>
      /// <param name="currency4">Currency4.</param>
      /// <param name="currencyFlow">Currency flow.</param>
      /// <param name="value1">Value1.</param>
      /// <param name="value2">Value2.</param>
      /// <param name="value3">Value3.</param>
      /// <param name="value4">Value4.</param>
      /// <param name="paidAmount">Paid amount.</param>
      /// <param name="paidBalance">Paid balance.</param>
      /// <param name="freeAmount">Free amount.</param>
      /// <param name="freeBalance">Free balance.</param>
      /// <param name="sampleRate">Sample rate.</param>
      /// <param name="useType">use Type.</param>
      ITrackCall CreateGoodsUseTrack(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null,
        double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null,
        string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null,
        double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null,
        double? freeBalance = null, double? sampleRate = null, string useType = null);

      /// <summary>
      /// Creates the economy track.
      /// </summary>
      /// <returns>The economy track.</returns>
      /// <param name="amount1">Amount1.</param>
      /// <param name="currency1">Currency1.</param>
      /// <param name="taxonomy">Taxonomy.</param>
      /// <param name="currency2">Currency2.</param>
      /// <param name="currency3">Currency3.</param>
      /// <param name="currency4">Currency4.</param>
      /// <param name="currencyFlow">Currency flow.</param>
      /// <param name="amount2">Amount2.</param>
      /// <param name="amount3">Amount3.</param>
      /// <param name="amount4">Amount4.</param>
      /// <param name="totalAmount">Total amount.</param>
      ITrackCall CreateEconomyTrack(int amount1, string currency1, Taxonomy taxonomy = null, string currency2 = null, string currency3 = null, string currency4 = null,
        string currencyFlow = null, int? amount2 = null, int? amount3 = null, int? amount4 = null, int? totalAmount = null);

      /// <summary>
      /// Creates the payment track.
      /// </summary>
      /// <returns>The payment track.</returns>
      /// <param name="amount1">Amount1.</param>
      /// <param name="currency1">Currency1.</param>
      /// <param name="provider">Provider.</param>
      /// <param name="transId">Trans identifier.</param>
      /// <param name="status">Status.</param>
      /// <param name="kingdom">Kingdom.</param>
      /// <param name="phylum">Phylum.</param>
      /// <param name="amount2">Amount2.</param>
      ITrackCall CreatePaymentTrack(int amount1, string currency1, Provider provider, string transId = null,
        string status = null, string kingdom = null, string phylum = null, int? amount2 = null);

      /// <summary>
      /// Creates the user agent track.
      /// </summary>
      /// <returns>The user agent track.</returns>
      /// <param name="userAgent">User agent.</param>
      /// <param name="browser">Browser.</param>
      /// <param name="version">Version.</param>
      /// <param name="os">Os.</param>
      /// <param name="locale">Locale.</param>
      ITrackCall CreateUserAgentTrack(string userAgent, string browser = null, string version = null, string os = null, string locale = null);

      /// <summary>
      /// Creates the message track.
      /// </summary>
      /// <returns>The message track.</returns>
      /// <param name="toZidList">List of to zids.</param>
      /// <param name="channel">Channel.</param>
      /// <param name="sendKey">Send key.</param>
      /// <param name="overrideKey1">Override key1.</param>
      /// <param name="overrideKey2">Override key2.</param>
      /// <param name="overrideKey3">Override key3.</param>
      /// <param name="overrideKey4">Override key4.</param>
      /// <param name="overrideKey5">Override key5.</param>
      /// <param name="overrideFromTime">Override from time.</param>
      /// <param name="overrideExternalSendId">Override external send identifier.</param>
      /// <param name="overrideTaxonomy">Override taxonomy.</param>
      /// <param name="overrideToClientId">Override to client identifier.</param>
      /// <param name="overrideToGameId">Override to game identifier.</param>
      /// <param name="overrideToSnid">Override to snid.</param>
      /// <param name="status">Status.</param>
      ITrackCall CreateMessageTrack(Zid[] toZidList, string channel, string sendKey = null,
        string overrideKey1 = null, string overrideKey2 = null,
        string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null,
        System.DateTime? overrideFromTime = null, int? overrideExternalSendId = null, Taxonomy overrideTaxonomy = null,
        ClientId? overrideToClientId = null, int? overrideToGameId = null, Snid? overrideToSnid = null, string status = null);

      /// <summary>
      /// Creates the message click send key track.
      /// </summary>
      /// <returns>The message click send key track.</returns>
      /// <param name="sendKey">Send key.</param>
      /// <param name="clickType1">Click type1.</param>
      /// <param name="clickType2">Click type2.</param>
      /// <param name="clickType3">Click type3.</param>
      /// <param name="sendPrimarySnid">Send primary snid.</param>
      /// <param name="sendPrimaryZid">Send primary zid.</param>
      ITrackCall CreateMessageClickSendKeyTrack(string sendKey,
        string clickType1 = null, string clickType2 = null, string clickType3 = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null);

      /// <summary>
      /// Creates the message click track.
      /// </summary>
      /// <returns>The message click track.</returns>
      /// <param name="sendKey">Send key.</param>
      /// <param name="overrideChannel">Override channel.</param>
      /// <param name="overrideKey1">Override key1.</param>
      /// <param name="overrideKey2">Override key2.</param>
      /// <param name="overrideKey3">Override key3.</param>
      /// <param name="overrideKey4">Override key4.</param>
      /// <param name="overrideKey5">Override key5.</param>
      /// <param name="clickType1">Click type1.</param>
      /// <param name="clickType2">Click type2.</param>
      /// <param name="clickType3">Click type3.</param>
      /// <param name="overrideTaxonomy">Override taxonomy.</param>
      /// <param name="overrideExternalSendId">Override external send identifier.</param>
      /// <param name="overrideFromSnid">Override from snid.</param>
      /// <param name="overrideFromZid">Override from zid.</param>
      /// <param name="sendPrimarySnid">Send primary snid.</param>
      /// <param name="sendPrimaryZid">Send primary zid.</param>
      ITrackCall CreateMessageClickTrack(string sendKey = null, string overrideChannel = null,
        string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null,
        string clickType1 = null, string clickType2 = null, string clickType3 = null, Taxonomy overrideTaxonomy = null,
        int? overrideExternalSendId = null, Snid? overrideFromSnid = null, Zid? overrideFromZid = null,
        Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null);

      /// <summary>
      /// Creates the message send key track.
      /// </summary>
      /// <returns>The message send key track.</returns>
      /// <param name="sendKey">Send key.</param>
      /// <param name="status">Status.</param>
      /// <param name="toZidList">List of to zids.</param>
      ITrackCall CreateMessageSendKeyTrack(string sendKey, string status, Zid[] toZidList = null);
    }
}
