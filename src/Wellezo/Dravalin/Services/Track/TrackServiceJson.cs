/*
 * Sends tracking events to a remote service as JSON POST requests and turns the replies into
 * result objects. Each public call opens a JsonFragment object, lets a TrackUtils helper write the
 * event fields, adds identity fields taken from the shared serviceClient session and
 * deviceInfoDetector, closes the object, and posts it. Single-event calls go through ServiceCall,
 * which expects a literal "true" body. Batch calls and send-key calls use their own extractors
 * that return per-item booleans or a key string. Batch methods only accept calls made by the
 * factory returned from GetTrackCallFactory.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Net;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Core.Tasks;

namespace Wellezo.Dravalin.Services.Track
{

  /// <summary>
  /// Identity fields are read from serviceClient.Session each time a request body is built. A
  /// session change between two calls is therefore reflected in the next request without recreating
  /// this service.
  /// </summary>
  public class TrackServiceJson : TrackServiceBase
  {
    /// <summary>
    /// Used both to send every request and as the source of the Snid, Zid and PlayerId values
    /// written into request bodies.
    /// </summary>
    private readonly IServiceClient serviceClient;
    /// <summary>
    /// Only its ClientId is read here, and it is always sent as the decimal string of its integer
    /// value.
    /// </summary>
    private readonly IDeviceInfoDetector deviceInfoDetector;
    /// <summary>
    /// Created once per service instance. Batch methods cast each incoming ITrackCall to
    /// JsonTrackCall, so only calls built by this factory, or other JsonTrackCall instances, can be
    /// batched.
    /// </summary>
    private readonly JsonTrackCallFactory trackCallFactory;

    public TrackServiceJson(IServiceClient serviceClient, IDeviceInfoDetector deviceInfoDetector)
    {
      this.serviceClient      = serviceClient;
      this.deviceInfoDetector = deviceInfoDetector;
      this.trackCallFactory   = new JsonTrackCallFactory();
    }

    //
    // Batch track helper.
    //
    public override ITrackCallFactory GetTrackCallFactory()
    {
      // Returns the same factory instance on every call. Callers build batch items with it before
      // passing them to LogMulti, LogMultiCount or SetDeferredTrack.
      return trackCallFactory;
    }

    //
    // Internal calls.
    //
    private Task<Result> ServiceCall(string url, JsonFragment request)
    {
      // Shared send path for every call that only needs a success or failure Result. The request
      // is serialized with ToString at call time and posted. The reply is handed to
      // ServiceUtils.ExtractResponse, whose first lambda interprets a readable body and whose
      // second lambda wraps a transport or service error.
      return serviceClient
        .RequestString(url, WebMethod.Post, request.ToString())
        .CallbackOrForwardErrors(task =>
        {
          return ServiceUtils.ExtractResponse(task.Result, (string json) =>
          {
            string response = task.Result.ResponseValue;
            // The comparison is exact and case-sensitive. Only the four characters true count as
            // success. A body of "True" or " true" falls through to the error branch.
            if (response == "true")
            {
              return Result.Success();
            }

            // Any other body, such as "false" or an empty string, becomes an error whose first
            // argument carries the raw response text, so the caller can see what the server sent.
            return Result.Error(response, "Server returned unrecognized data for track call.");
          }, error => Result.Error(error));
        });
    }

    /// <summary>
    /// Posts a batch of prebuilt calls in a single request and returns one success flag per item
    /// through ExtractTrackMultiResult.
    /// </summary>
    public override Task<TrackMultiResult> LogMulti(IEnumerable<ITrackCall> trackCalls)
    {
      // url
      string url = "/track/logMulti";

      // Create request objects
      JsonFragment request = new JsonFragment();
      // The body takes the shape {"data":[{...call fields..., "ztrackEvent": type}, ...], standard
      // props}. Every Begin must be matched by its End in this order, or the serialized text is
      // unbalanced.
      request.ObjectBegin();
      request.ObjectKey(
          "data");
      request.ArrayBegin();

      // The sequence is enumerated once, synchronously, before the request is sent. An empty
      // sequence still posts a request with "data":[].
      foreach (var trackCall in trackCalls)
      {
        // Throws InvalidCastException for any ITrackCall that is not a JsonTrackCall.
        var jsonTrackCall = (JsonTrackCall)trackCall;
        request.ObjectBegin();
        // The call's stored JSON is written inside the element object opened just above, so each
        // batch item keeps its own fields.
        request.Write(jsonTrackCall.Json);
        // Tags each element with its event type, because the elements of one batch can be of
        // different kinds.
        request.Put("ztrackEvent", jsonTrackCall.TrackType);
        request.ObjectEnd();
      }

      request.ArrayEnd();
      // Runs after ArrayEnd so the identity fields land on the outer object once, and not inside
      // each element.
      WriteStandardProps(request);
      request.ObjectEnd();

      // Invoke request
      return serviceClient
        .RequestString(url, WebMethod.Post, request.ToString())
        .CallbackOrForwardErrors(task => ExtractTrackMultiResult(task.Result));
    }

    /// <summary>
    /// Shared by LogMulti and LogMultiCount. A readable body becomes a list of booleans. An error
    /// becomes a TrackMultiResult that carries the error and the retryable flag that
    /// ExtractResponse supplies.
    /// </summary>
    private TrackMultiResult ExtractTrackMultiResult(ServiceClientResult<string> content)
    {
      return
        ServiceUtils.ExtractResponse(
          content,
          (string stringResponse) =>
      {
        // The body is expected to be a top-level JSON array. The list length comes from that
        // array, not from the number of calls sent.
        List<object> rv = Json.Deserialize(stringResponse) as List<object>;
        var successStatus = new List<bool>(rv.Count);
        rv.ForEach((object value) =>
        {
          var result = false;
          // Each element is converted with ToString and then parsed. Parsing is case-insensitive,
          // so a deserialized boolean true ("True") or the string "true" gives true. Anything
          // unparseable gives false, because TryParse leaves result false. For example, [true,
          // false, 1] becomes [true, false, false].
          bool.TryParse(value.ToString(), out result);
          successStatus.Add(result);
        }
        );

        // Position i in the list matches position i in the server's array.
        return new TrackMultiResult(successStatus);
      },
       (ErrorInfo error, bool retryable) => new TrackMultiResult(error, retryable)
      );
    }

    /// <summary>
    /// Posts a counter event. All counter-specific fields are written by TrackUtils.WriteCount, and
    /// the standard identity fields follow inside the same object.
    /// </summary>
    public override Task<Result> LogCount(string counter, int? value, Taxonomy taxonomy, string attribute, bool? sampleByUser, double? sampleRate, DateTime? overrideFromTime)
    {
      // Create request objects
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      // Null optional arguments are passed through unchanged, so TrackUtils decides which of them
      // appear in the body.
      TrackUtils.WriteCount(request, counter, value, taxonomy, attribute, sampleByUser, sampleRate, overrideFromTime);
      WriteStandardProps(request);
      request.ObjectEnd();

      // url
      string url = "/track/logCount";

      // Success depends only on the server replying with the exact body "true".
      return ServiceCall(url, request);
    }

    /// <summary>
    /// Same batching as LogMulti but under the key "logs", with no "ztrackEvent" tag. Each item's
    /// JSON alone must identify it as a count.
    /// </summary>
    public override Task<TrackMultiResult> LogMultiCount(IEnumerable<ITrackCall> trackCalls)
    {
      // url
      string url = "/track/logMultiCount";

      // Create request objects
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      request.ObjectKey(
          "logs");
      request.ArrayBegin();

      foreach (var trackCall in trackCalls)
      {
        // The same cast rule as LogMulti applies, so a non-JsonTrackCall item throws before
        // anything is sent.
        var jsonTrackCall = (JsonTrackCall)trackCall;
        request.ObjectBegin();
        request.Write(jsonTrackCall.Json);
        request.ObjectEnd();
      }

      request.ArrayEnd();
      WriteStandardProps(request);
      request.ObjectEnd();

      // Invoke request
      return serviceClient
        .RequestString(url, WebMethod.Post, request.ToString())
        .CallbackOrForwardErrors(task => ExtractTrackMultiResult(task.Result));
    }

    /// <summary>
    /// Posts a detailed count built from parallel string and number arrays.
    /// TrackUtils.WriteCountDetail decides how the arrays map to fields.
    /// </summary>
    public override Task<Result> LogCountDetail(string[] stringValues, int[] numberValues, bool? sampleByUser, double? sampleRate)
    {
      // url
      string url = "/track/logCountDetail";

      // Create request objects
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteCountDetail(request, stringValues, numberValues, sampleByUser, sampleRate);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts a performance metric with optional value, taxonomy and sampling fields.
    /// </summary>
    public override Task<Result> LogPerf(PerfMetric metric, int? value, Taxonomy taxonomy, bool? sampleByUser, double? sampleRate)
    {
      // Create request objects
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WritePerf(request, metric, value, taxonomy, sampleByUser, sampleRate);
      WriteStandardProps(request);
      request.ObjectEnd();

      // url
      string url = "/track/logPerf";

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts the player's language together with two optional values and whether it changed.
    /// </summary>
    public override Task<Result> LogLanguage(string language, int? value1, int? value2, Taxonomy taxonomy, bool? isChanged)
    {
      // url
      string url = "/track/logLanguage";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteLanguage(request, language, value1, value2, taxonomy, isChanged);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts a friend-count metric tagged with an experiment name.
    /// </summary>
    public override Task<Result> LogNumFriends(NumFriendsMetric metric, int numFriends, string experimentName)
    {
      // url
      string url = "/track/logNumFriends";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteNumFriends(request, metric, numFriends, experimentName);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts a demographic profile. Every field is forwarded as given to
    /// TrackUtils.WriteDemographic, and the standard identity fields are appended afterwards.
    /// </summary>
    public override Task<Result> LogDemographic(
      int age, string firstName, string lastName, string userName, Gender gender, string email, string locale,
      string timezone, int? ageMax, int? ageMin, DateTime? birthdate, string city, string state, string country,
      string zip, string ip, string ipCountry, string phone, string pictureUrl, bool? emailStatus, string education)
    {
      // url
      string url = "/track/logDemographic";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteDemographic(request, age, firstName, lastName, userName, gender, email, locale, timezone,
        ageMax, ageMin, birthdate, city, state, country, zip, ip, ipCountry, phone, pictureUrl, emailStatus,
        education);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Unlike most events, this sends only zid and clientId from the session, with no overrideSnid,
    /// primarySn or primaryZid.
    /// </summary>
    public override Task<Result> LogAuth(string authFlow, DateTime? authTime, string ip, bool? ssoStatus,
      Snuid? connectedSnUid, Snid? connectedSnid, Zid? connectedZid, string sessionId)
    {
      // url
      string url = "/track/logAuth";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteAuth(request, authFlow, authTime, ip, ssoStatus, connectedSnUid, connectedSnid, connectedZid, sessionId);
      // When the session has a player id, zid carries PlayerId. Otherwise it falls back to the
      // session Zid. Both are sent as strings. The same expression is repeated in every method
      // that writes zid.
      request.Put("zid", this.serviceClient.Session.HasPlayerId ? this.serviceClient.Session.PlayerId.ToString() : this.serviceClient.Session.Zid.ToString());
      request.Put("clientId", ((int)deviceInfoDetector.ClientId).ToString());
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts a visit, optionally attributed to a source channel, user, network, time and external
    /// send id.
    /// </summary>
    public override Task<Result> LogVisit(bool? isActive, Taxonomy taxonomy, string channel, Zid? fromZid, Snid? fromSnid, DateTime? fromTs, Int32? externalSendId)
    {
      // url
      string url = "/track/logVisit";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteVisit(request, isActive, taxonomy, channel, fromZid, fromSnid, fromTs, externalSendId);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts a session span from startTs to endTs, with an optional active time.
    /// </summary>
    public override Task<Result> LogSession(DateTime startTs, DateTime endTs, DateTime? activeTime, Taxonomy taxonomy, string attribute1)
    {
      // url
      string url = "/track/logSession";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteSession(request, startTs, endTs, activeTime, taxonomy, attribute1);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Same as the five-argument overload with overrideFromTime set to null.
    /// </summary>
    public override Task<Result> LogInstall(string channel, string sendKey, Taxonomy taxonomy, int? externalSendId)
    {
      // url
      string url = "/track/logInstall";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteInstall(request, channel, sendKey, taxonomy, externalSendId, null);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts an install event, optionally dated by overrideFromTime.
    /// </summary>
    public override Task<Result> LogInstall(string channel, string sendKey, Taxonomy taxonomy, int? externalSendId, DateTime? overrideFromTime)
    {
      // url
      string url = "/track/logInstall";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteInstall(request, channel, sendKey, taxonomy, externalSendId, overrideFromTime);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts a pre-install event that carries only a taxonomy plus the standard identity fields.
    /// </summary>
    public override Task<Result> LogPreInstall(Taxonomy taxonomy)
    {
      // url
      string url = "/track/logPreInstall";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WritePreinstall(request, taxonomy);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts a send key seen before install.
    /// </summary>
    public override Task<Result> LogPreinstallSendkey(string sendKey, int? externalSendId)
    {
      // url
      string url = "/track/logPreinstallSendkey";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WritePreinstallSendKey(request, sendKey, externalSendId);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts the send key that led to an install.
    /// </summary>
    public override Task<Result> LogInstallSendKey(string sendKey, int? externalSendId)
    {
      // url
      string url = "/track/logInstallSendKey";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteInstallSendKey(request, sendKey, externalSendId);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }
    /// <summary>
    /// Posts an uninstall event. Apart from what WriteUninstall adds, the body holds only the
    /// standard identity fields.
    /// </summary>
    public override Task<Result> LogUninstall()
    {
      // url
      string url = "/track/logUninstall";


      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteUninstall(request);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts an association between an attribute and up to four values.
    /// </summary>
    public override Task<Result> LogAssociate(string attribute, string value1, Taxonomy taxonomy, long? value2, long? value3, string value4)
    {
      // url
      string url = "/track/logAssociate";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteAssociate(request, attribute, value1, taxonomy, value2, value3, value4);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Records a move from a prior network identity to the current one. It writes zid, clientId,
    /// primarySn and primaryZid but not overrideSnid.
    /// </summary>
    public override Task<Result> LogSocialNetworkTransition(Snid priorSnid, Zid priorZid)
    {
      // url
      string url = "/track/logSocialNetworkTransition";


      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteSocialNetworkTransition(request, priorSnid, priorZid);
      request.Put("zid", this.serviceClient.Session.HasPlayerId ? this.serviceClient.Session.PlayerId.ToString() : this.serviceClient.Session.Zid.ToString());
      request.Put("clientId", ((int)deviceInfoDetector.ClientId).ToString());
      request.Put("primarySn", (int)serviceClient.Session.Snid);
      // The session Zid is sent as a JSON number here. Int64.Parse throws FormatException if its
      // text is not a plain integer, and OverflowException if it is beyond the range of a long.
      request.Put("primaryZid", Int64.Parse(serviceClient.Session.Zid.ToString()));
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts a named milestone with a string value.
    /// </summary>
    public override Task<Result> LogMilestone(string milestone, string value)
    {
      // url
      string url = "/track/logMilestone";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteMilestone(request, milestone, value);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts the player's level as a single integer.
    /// </summary>
    public override Task<Result> LogLevel(int level)
    {
      // url
      string url = "/track/logLevel";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteLevel(request, level);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Asks the server to create a send key. Identity is limited to zid and clientId. The reply is
    /// parsed by ExtractSendKeyResult rather than ServiceCall, because success returns the key
    /// itself, not "true".
    /// </summary>
    public override Task<SendKeyResult> BuildSendKey(string channel, Taxonomy taxonomy, int? externalSendId, ClientId? fromClientId,
      ClientId? toClientId, int? toGameId, Snid? toSnid, Zid? toZid)
    {
      // url
      string url = "/track/buildSendKey";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteBuildSendKey(request, channel, taxonomy, externalSendId, fromClientId, toClientId, toGameId, toSnid, toZid);
      request.Put("zid", this.serviceClient.Session.HasPlayerId ? this.serviceClient.Session.PlayerId.ToString() : this.serviceClient.Session.Zid.ToString());
      request.Put("clientId", ((int)deviceInfoDetector.ClientId).ToString());
      request.ObjectEnd();

      return serviceClient
        .RequestString(url, WebMethod.Post, request.ToString())
        .CallbackOrForwardErrors(task => ExtractSendKeyResult(task.Result));
    }

    /// <summary>
    /// Turns a readable reply into a SendKeyResult that carries either a key or null, and turns an
    /// error into a SendKeyResult that carries that error.
    /// </summary>
    private SendKeyResult ExtractSendKeyResult(ServiceClientResult<string> content)
    {
      return ServiceUtils.ExtractResponse(
        content,
        (string stringResponse) =>
        {
          string oldSerializer = stringResponse;
          bool alsoTryBool = false;
          // A body that parses as a boolean means no key was returned. For example, "false" or
          // "true" gives a null key, while "abc123" gives "abc123" as the key.
          if (bool.TryParse(oldSerializer, out alsoTryBool))
          {
            return new SendKeyResult((string)null);
          }
          else
          {
            return new SendKeyResult(oldSerializer);
          }
        },
        error => new SendKeyResult(error));
    }

    /// <summary>
    /// Asks the server to derive a new send key from sendKeyOld with the given overrides. It has
    /// the same identity fields and reply handling as BuildSendKey.
    /// </summary>
    public override Task<SendKeyResult> RebuildSendKey(string sendKeyOld, string overrideChannel, Taxonomy overrideTaxonomy,
      int? overrideExternalSendId, string overrideKey1, string overrideKey2, string overrideKey3, string overrideKey4,
      string overrideKey5, bool? setNewSendTime, ClientId? overrideFromClientId, ClientId? overrideToClientId,
      int? overrideToGameId, Snid? overrideToSnid, Zid? overrideToZid)
    {
      // url
      string url = "/track/rebuildSendKey";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteRebuildSendKey(request, sendKeyOld, overrideChannel, overrideTaxonomy, overrideExternalSendId, overrideKey1, overrideKey2, overrideKey3, overrideKey4, overrideKey5, setNewSendTime, overrideFromClientId, overrideToClientId, overrideToGameId, overrideToSnid, overrideToZid);
      request.Put("zid", this.serviceClient.Session.HasPlayerId ? this.serviceClient.Session.PlayerId.ToString() : this.serviceClient.Session.Zid.ToString());
      request.Put("clientId", ((int)deviceInfoDetector.ClientId).ToString());
      request.ObjectEnd();

      return serviceClient
        .RequestString(url, WebMethod.Post, request.ToString())
        .CallbackOrForwardErrors(task => ExtractSendKeyResult(task.Result));
    }

    /// <summary>
    /// Records a send of a message by key. It writes no zid, and the sender's session network and
    /// Zid go under the fromPrimary* names.
    /// </summary>
    public override Task<Result> LogMessageSendKey(string sendKey, string status, Zid[] toZidList)
    {
      // url
      string url = "/track/logMessageSendKey";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteMessageSendKey(request, sendKey, status, toZidList);
      request.Put("clientId", ((int)deviceInfoDetector.ClientId).ToString());
      request.Put("fromPrimarySn", (int)serviceClient.Session.Snid);
      request.Put("fromPrimaryZid", Int64.Parse(serviceClient.Session.Zid.ToString()));
      request.Put("overrideSnid", ((int)Snid.WEB).ToString());
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Records a sent message to a list of recipients. It adds zid, clientId and overrideSnid, and
    /// identifies the sender under the fromPrimary* names.
    /// </summary>
    public override Task<Result> LogMessage(Zid[] toZidList, string channel, string sendKey, string overrideKey1,
      string overrideKey2, string overrideKey3, string overrideKey4, string overrideKey5, DateTime? overrideFromTime,
      int? overrideExternalSendId, Taxonomy overrideTaxonomy, ClientId? overrideToClientId, int? overrideToGameId,
      Snid? overrideToSnid, string status)
    {
      // url
      string url = "/track/logMessage";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteMessage(request, toZidList, channel, sendKey, overrideKey1, overrideKey2, overrideKey3, overrideKey4, overrideKey5, overrideFromTime, overrideExternalSendId, overrideTaxonomy, overrideToClientId, overrideToGameId, overrideToSnid, status);
      request.Put("zid", this.serviceClient.Session.HasPlayerId ? this.serviceClient.Session.PlayerId.ToString() : this.serviceClient.Session.Zid.ToString());
      request.Put("clientId", ((int)deviceInfoDetector.ClientId).ToString());
      request.Put("overrideSnid", ((int)Snid.WEB).ToString());
      request.Put("fromPrimarySn", (int)serviceClient.Session.Snid);
      request.Put("fromPrimaryZid", Int64.Parse(serviceClient.Session.Zid.ToString()));
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Records a click on a message identified by its send key.
    /// </summary>
    public override Task<Result> LogMessageClickSendKey(string sendKey, string clickType1, string clickType2, string clickType3,
      Snid? sendPrimarySnid, Zid? sendPrimaryZid)
    {
      // url
      string url = "/track/logMessageClickSendKey";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteMessageClickSendKey(request, sendKey, clickType1, clickType2, clickType3, sendPrimarySnid, sendPrimaryZid);
      // The standard identity fields are written first. The clicking user's network and Zid are
      // then repeated under the targetPrimary* names, both inside the same object.
      WriteStandardProps(request);

      // add back some stuff
      request.Put("targetPrimarySn", (int)serviceClient.Session.Snid);
      request.Put("targetPrimaryZid", Int64.Parse(serviceClient.Session.Zid.ToString()));
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Records a message click with channel, key, taxonomy and source overrides. Identity is
    /// written field by field, and the clicking user's session is also sent as the target.
    /// </summary>
    public override Task<Result> LogMessageClick(string sendKey, string overrideChannel, string overrideKey1, string overrideKey2,
      string overrideKey3, string overrideKey4, string overrideKey5, string clickType1, string clickType2, string clickType3,
      Taxonomy overrideTaxonomy, int? overrideExternalSendId, Snid? overrideFromSnid, Zid? overrideFromZid,
      Snid? sendPrimarySnid, Zid? sendPrimaryZid)
    {
      // url
      string url = "/track/logMessageClick";

      // build request
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteMessageClick(request, sendKey, overrideChannel, overrideKey1, overrideKey2, overrideKey3, overrideKey4, overrideKey5, clickType1, clickType2, clickType3, overrideTaxonomy, overrideExternalSendId, overrideFromSnid, overrideFromZid, sendPrimarySnid, sendPrimaryZid);
      request.Put("overrideSnid", ((int)Snid.WEB).ToString());
      request.Put("zid", this.serviceClient.Session.HasPlayerId ? this.serviceClient.Session.PlayerId.ToString() : this.serviceClient.Session.Zid.ToString());
      request.Put("clientId", ((int)deviceInfoDetector.ClientId).ToString());

      // add back some stuff
      request.Put("targetPrimarySn", (int)serviceClient.Session.Snid);
      // Uses the same Int64.Parse conversion as primaryZid, so a non-numeric session Zid throws
      // here before anything is sent.
      request.Put("targetPrimaryZid", Int64.Parse(serviceClient.Session.Zid.ToString()));
      request.Put("overrideSnid", ((int)Snid.WEB).ToString());

      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts a social action aimed at a list of target users, with optional amount, sampling and
    /// target client, game and network.
    /// </summary>
    public override Task<Result> LogSocial(string action, Zid[] targetZidList, Taxonomy taxonomy,
      string actionObject, int? amount, string attribute1, bool? sampleByUser, double? sampleRate,
      ClientId? targetClientId, int? targetGameId, Snid? targetSnid)
    {
      // url
      string url = "/track/logSocial";

      // Create request objects
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteSocial(request, action, targetZidList, taxonomy, actionObject, amount, attribute1, sampleByUser, sampleRate, targetClientId, targetGameId, targetSnid);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts the purchase of goods with its currencies, amounts and balances, and an optional item
    /// code and image URL.
    /// </summary>
    public override Task<Result> LogGoodsPurchase(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype,
      Taxonomy taxonomy, double? amount1, double? totalAmount, string currency1, string currency2, string currency3,
      string currency4, string currencyFlow, double? value1, double? value2, double? value3, double? value4,
      double? paidAmount, double? paidBalance, double? freeAmount, double? freeBalance, double? sampleRate,
      string itemCode, string imageUrl)
    {
      // url
      string url = "/track/logGoodsPurchase";

      // Create request objects
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteGoodsPurchase(request, goodsName, goodsType, goodsSubtype, taxonomy, amount1, totalAmount, currency1, currency2, currency3, currency4, currencyFlow, value1, value2, value3, value4, paidAmount, paidBalance, freeAmount, freeBalance, sampleRate, itemCode, imageUrl);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts the use of goods. The fields match LogGoodsPurchase except that useType replaces the
    /// item code and image URL.
    /// </summary>
    public override Task<Result> LogGoodsUse(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype,
      Taxonomy taxonomy, double? amount1, double? totalAmount, string currency1, string currency2, string currency3,
      string currency4, string currencyFlow, double? value1, double? value2, double? value3, double? value4,
      double? paidAmount, double? paidBalance, double? freeAmount, double? freeBalance, double? sampleRate,
      string useType)
    {
      // url
      string url = "/track/logGoodsUse";

      // Create request objects
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteGoodsUse(request, goodsName, goodsType, goodsSubtype, taxonomy, amount1, totalAmount, currency1, currency2, currency3, currency4, currencyFlow, value1, value2, value3, value4, paidAmount, paidBalance, freeAmount, freeBalance, sampleRate, useType);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Widens every integer to double and delegates to the double overload. A null nullable int
    /// stays null, so optional amounts remain absent.
    /// </summary>
    public override Task<Result> LogEconomy(int amount1, string currency1, Taxonomy taxonomy, string currency2,
      string currency3, string currency4, string currencyFlow, int? amount2, int? amount3, int? amount4, int? totalAmount)
    {
      // api says total amount is required, but don't make them have to pass it if they don't want to
      return LogEconomy((double)amount1, currency1, taxonomy, currency2, currency3, currency4, currencyFlow, (double?)amount2, (double?)amount3, (double?)amount4, (double?)totalAmount);
    }

    /// <summary>
    /// Posts a currency movement. Up to four currencies and amounts are written by
    /// TrackUtils.WriteEconomy.
    /// </summary>
    public override Task<Result> LogEconomy(double amount1, string currency1, Taxonomy taxonomy, string currency2,
          string currency3, string currency4, string currencyFlow, double? amount2, double? amount3, double? amount4, double? totalAmount)
    {
      // url
      string url = "/track/logEconomy";

      // Create request objects
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteEconomy(request, amount1, currency1, taxonomy, currency2, currency3, currency4, currencyFlow, amount2, amount3, amount4, totalAmount);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts a payment with provider, transaction id and status.
    /// </summary>
    public override Task<Result> LogPayment(int amount1, string currency1, Provider provider, string transId,
      string status, string kingdom, string phylum, int? amount2)
    {
      // url
      string url = "/track/logPayment";

      // Create request objects
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WritePayment(request, amount1, currency1, provider, transId, status, kingdom, phylum, amount2);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Posts browser and OS details parsed from a user agent string.
    /// </summary>
    public override Task<Result> LogUserAgent(string userAgent, string browser, string version, string os, string locale)
    {
      // url
      string url = "/track/logUserAgent";

      // Create request objects
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      TrackUtils.WriteUserAgent(request, userAgent, browser, version, os, locale);
      WriteStandardProps(request);
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Starts a deferred batch on the server and returns the batch key that later SetDeferredTrack
    /// calls must pass back.
    /// </summary>
    public override Task<DeferredTrackResult> InitDeferredTrack(int batchUpdateFrequency, int batchFlushFrequency)
    {
      // url
      string url = "/track/initDeferredTrack";

      // A dictionary sent with RequestJson is used here instead of a JsonFragment. The reply
      // therefore arrives already parsed as a dictionary, not as a raw string.
      Dictionary<string, object> request = new Dictionary<string, object>
      {
        { "batchUpdateFrequency", batchUpdateFrequency },
        { "batchFlushFrequency", batchFlushFrequency },
        { "zid", this.serviceClient.Session.HasPlayerId ? this.serviceClient.Session.PlayerId.ToString() : this.serviceClient.Session.Zid.ToString() },
        { "clientId", ((int)deviceInfoDetector.ClientId).ToString() }
      };

      // Invoke request
      return serviceClient
        .RequestJson(url, WebMethod.Post, request)
        .CallbackOrForwardErrors(task =>
        {
          return ServiceUtils.ExtractResponse(task.Result, (Dictionary<string, object> json) =>
          {
            // The batch key is read from the "data" field with GetStringOrThrow, not with a
            // defaulting getter, so a reply without a usable key does not produce a result with an
            // empty batch key.
            string batchKey = CollectionsUtil.GetStringOrThrow(json, "data");
            return new DeferredTrackResult(batchKey);
          }, error => new DeferredTrackResult(error));
        });
    }

    /// <summary>
    /// Sends prebuilt calls into the deferred batch named by batchKey. Each item is wrapped as
    /// {"callback": name, "params": {...call JSON...}}, and only zid and clientId are added as
    /// identity.
    /// </summary>
    public override Task<Result> SetDeferredTrack(string batchKey, IEnumerable<ITrackCall> trackCalls)
    {
      // url
      string url = "/track/setDeferredTrack";

      // Create request objects
      JsonFragment request = new JsonFragment();
      request.ObjectBegin();
      request.Put("batchKey", batchKey);
      request.ObjectKey("batchedTrackCalls");
      request.ArrayBegin();

      foreach (var trackCall in trackCalls)
      {
        var jsonTrackCall = (JsonTrackCall)trackCall;
        request.ObjectBegin();
        // The callback name is "track.log" plus the type with its first character upper-cased. For
        // example, "count" becomes "track.logCount". An empty TrackType throws
        // IndexOutOfRangeException at TrackType[0].
        request.Put("callback", "track.log" + char.ToUpperInvariant(jsonTrackCall.TrackType[0]) + jsonTrackCall.TrackType.Substring(1));
        request.ObjectKey(
            "params");
        // Opens the params object. The two ObjectEnd calls that follow close params first and then
        // the wrapper element.
        request.ObjectBegin();
        request.Write(jsonTrackCall.Json);
        request.ObjectEnd();
        request.ObjectEnd();
      }

      request.ArrayEnd();
      // Written after ArrayEnd so these fields belong to the outer object.
      request.Put("zid", this.serviceClient.Session.HasPlayerId ? this.serviceClient.Session.PlayerId.ToString() : this.serviceClient.Session.Zid.ToString());
      request.Put("clientId", ((int)deviceInfoDetector.ClientId).ToString());
      request.ObjectEnd();

      return ServiceCall(url, request);
    }

    /// <summary>
    /// Both public flow queries share the private helper and differ only in the endpoint they post
    /// to.
    /// </summary>
    public override Task<AnalyticsFlowResult> GetAnalyticsFlow(string appId)
    {
      string url = "/track/getAnalyticsFlow";
      return GetAnalyticsFlow(appId, url);
    }

    /// <summary>
    /// Uses the same request and reply parsing as GetAnalyticsFlow, against the sandbox-aware
    /// endpoint.
    /// </summary>
    public override Task<AnalyticsFlowResult> GetSandboxAndAnalyticsFlow(string appId)
    {
      string url = "/track/getSandboxAndAnalyticsFlow";
      return GetAnalyticsFlow(appId, url);
    }

    /// <summary>
    /// Sends only appId, with no session identity fields, and reads the flow name and sandbox flag
    /// from the reply.
    /// </summary>
    private Task<AnalyticsFlowResult> GetAnalyticsFlow(string appId, string url)
    {
      // Create request objects
      Dictionary<string, object> request = new Dictionary<string, object>
      {
          { "appId", appId }
      };

      // Invoke request
      return serviceClient
        .RequestJson(url, WebMethod.Post, request)
        .CallbackOrForwardErrors(task =>
        {
          return ServiceUtils.ExtractResponse(task.Result, (Dictionary<string, object> json) =>
          {
            // Every lookup in this lambda uses a defaulting getter. A reply whose data lacks the
            // fields gives a null analyticsFlow and isSandbox false instead of failing.
            Dictionary<string, object> data = CollectionsUtil.GetDictionaryOrDefault(json, "data");
            string analyticsFlow = CollectionsUtil.GetString(data, "analyticsFlow", null);
            bool isSandbox = CollectionsUtil.GetBool(data, "isSandbox", false);
            return new AnalyticsFlowResult(analyticsFlow, isSandbox);
          }, error => new AnalyticsFlowResult(error));
        });
    }

    /// <summary>
    /// Appends the five identity fields shared by most events. It must be called after ObjectBegin
    /// and before ObjectEnd of the outer object, and after any array in that object has been
    /// closed.
    /// </summary>
    private void WriteStandardProps(JsonFragment request)
    {
      request.Put("overrideSnid", ((int)Snid.WEB).ToString());
      request.Put("primarySn", (int)serviceClient.Session.Snid);
      // Sends the session Zid as a number, while zid on the next line is sent as a string.
      // Int64.Parse throws if the Zid text is not a plain integer that fits in a long.
      request.Put("primaryZid", Int64.Parse(serviceClient.Session.Zid.ToString()));
      request.Put("zid", this.serviceClient.Session.HasPlayerId ? this.serviceClient.Session.PlayerId.ToString() : this.serviceClient.Session.Zid.ToString());
      request.Put("clientId", ((int)deviceInfoDetector.ClientId).ToString());
    }
  }
}
