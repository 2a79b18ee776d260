using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Wellezo.Core.Util;
using Wellezo.Dravalin;
using Wellezo.Dravalin.Services.Common;
#if UNITY_IPHONE
#endif
using System.Collections;
using Legacy.Wellezo.Dravalin.GuildsModelV2;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using ZTaskExtensions=Wellezo.Core.Tasks.ZTaskExtensions;

namespace Legacy.Wellezo.Dravalin
{
    /// <summary>
    /// Provides a low-level abstraction for calling the Finder service.
    /// </summary>
    public class FinderV2
    {
        public static event Action<Type> OnServiceCall;
        public static bool FailNextRequest = false;
        public static bool FailEveryRequest = false;
        public static int SimulateLatencyMS = 0;

        private const bool TrackOrigination = false;
        private const bool DiagnoseAllCalls = false;
        private const bool DiagnoseFailedCalls = false;
        private const bool DiagnoseResponseHeaders = false;

        public static bool UseAppAuthentication = false;

        #region Nested Types: Callback, CallbackArgs, CallbackArgs<T>, Result,

        public enum Result
        {
            Success,
            MethodFail,
            NetworkFail
        }

        public abstract class CallbackArgs
        {
            protected CallbackArgs(ServiceClientResult<string> result)
            {
                HttpResponse = result == null ? null : result.Response;
                HttpStatus = (result == null || result.Request == null || HttpResponse == null)
                                 ? 0
                                 : HttpResponse.Status;
            }

            #region Properties

            public Result Result { get; protected set; }

            public global::Wellezo.Core.Net.IWebResponse HttpResponse { get; protected set; }

            public int HttpStatus { get; protected set; }
            public string ResponseStatus { get; protected set; }

            public string ResponseCode { get; protected set; }

            public ResultCode ResponseCodeAsEnum { get; protected set; }

            public string ResponseMessage { get; protected set; }

            #endregion
        }

        public class CallbackArgs<T> : CallbackArgs where T : ILoadJson, new()
        {
            #region Constructors

            public CallbackArgs(ServiceClientResult<string> result, ResponseContainer<T> rc)
                : base(result)
            {
                ResponseContainer = rc;
                Result = result == null || result.Response == null || rc == null
                                 ? Result.NetworkFail
                                 : rc.Status != "success"
                                       ? Result.MethodFail
                                       : Result.Success;

                HttpStatus = HttpResponse == null ? 0 : HttpResponse.Status;
                ResponseStatus = ResponseContainer == null ? null : ResponseContainer.Status;
                ResponseCode = ResponseContainer == null ? null : ResponseContainer.Code;
                ResponseCodeAsEnum = ResponseContainer == null
                                         ? ResultCode.UNKNOWN
                                         : ResponseContainer.CodeAsEnum;
                ResponseMessage = ResponseContainer == null ? null : ResponseContainer.Message;
            }

            #endregion

            #region Instance fields

            public readonly ResponseContainer<T> ResponseContainer;

            #endregion

            #region Methods

            public override string ToString()
            {
                if (HttpResponse == null)
                {
                    return "(no response)";
                }

                return ResponseContainer == null
                           ? "(no data; HTTP status: " + HttpResponse.Status + ")"
                           : HttpResponse.Text;
            }

            #endregion
        }

        public delegate void Callback<T>(CallbackArgs<T> args) where T : ILoadJson, new();

        #endregion

        #region Utility

        private static string PlayerId
        {
            get
            {
                return DapiClientV2.Singleton != null && DapiClientV2.Singleton.CurrentSessionObject != null && DapiClientV2.Singleton.CurrentSessionObject.PlayerId.IsNotNullOrEmpty() ? DapiClientV2.Singleton.CurrentSessionObject.PlayerId : string.Empty;
            }
        }

        private static void ServiceCallJson(WebMethod method, string pathAndQuery, IDictionary payload,
                                            Action<ServiceClientResult<string>> callback)
        {
            string payloadString = payload == null ? null : Json.Serialize(payload);
            ServiceCall(method, pathAndQuery, payloadString, callback);
        }

        private static void ServiceCallJson(WebMethod method, string pathAndQuery, IList payload,
                                            Action<ServiceClientResult<string>> callback)
        {
            string payloadString = payload == null ? null : Json.Serialize(payload);
            ServiceCall(method, pathAndQuery, payloadString, callback);
        }

        public static bool IsServiceOff()
        {
            return SVZRuntime.GetOrDefault("maintenance_finder", false);
        }

        private static void ServiceCall(WebMethod method, string pathAndQuery, string payload,
                                        Action<ServiceClientResult<string>> callback, bool usePathAsFull = false)
        {
            if (IsServiceOff())
            {
                callback(new ServiceClientResult<string>(
                        TransportError.InternalError,
                        null,
                        null,
                        "Finder service is forcibly off! Query=" + pathAndQuery));

                return;
            }

            string requestUrl = string.Format("{0}/app/{1}/{2}",
                                              WellezoConstants.FinderUrl,
                                              WellezoConstants.AppId,
                                              pathAndQuery);

            ServiceClientBase client = DRAVALINPackageManager.ServicesCommon.Client;

            if (UseAppAuthentication)
            {
                client = DRAVALINPackageManager.ServicesCommonAppAuth.Client;
            }

            if (OnServiceCall != null)
            {
                OnServiceCall(typeof(FinderV2));
            }

            WellezoUsersession session = DapiClientV2.Singleton.CurrentSessionObject;
            if (null == session && UseAppAuthentication == false)
            {
                if (callback != null)
                {
                    callback(new ServiceClientResult<string>(
                            TransportError.InternalError,
                            null,
                            null,
                            "Current Session is null and not using App Auth"));
                }

                return;
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();

            if (UseAppAuthentication)
            {
                headers.Add("auth-type", "app");
                headers.Add("app-id", WellezoConstants.AppId);
            }
            else
            {
                headers.Add("Authorization", "Token " + session.SessionToken);

                headers.Add("auth-type", "user");
                headers.Add("app-id", WellezoConstants.AppId);
                headers.Add("network-id", "24");
                headers.Add("network-player-id", WellezoConvert.ToStringInvariant(session.Zid));
                // Keep these other ones temporarily just so that we don't break Public API calls:
                headers.Add("zid", WellezoConvert.ToStringInvariant(session.Zid));
                headers.Add("player-id", session.PlayerId);
            }

            try
            {
                if (IsServiceOff())
                {
                    if (callback != null)
                    {
                        callback(null);
                    }

                    return;
                }

                if (client == null)
                {
                    if (callback != null)
                    {
                        callback(null);
                    }

                    return;
                }

                client.SimpleRequestString(requestUrl, method, payload, headers).Callback(task =>
                {
                    if (task.IsFaulted)
                    {
                        if (callback != null)
                        {
                            callback(null);
                        }

                        return;
                    }

                    if (task.IsCanceled)
                    {
                        if (callback != null)
                        {
                            callback(null);
                        }

                        return;
                    }

                    if (callback != null)
                    {
                        callback(task.Result);
                    }
                });
            }
            catch (Exception)
            {
                if (callback != null)
                {
                    callback(null);
                }
            }
        }

        private static string EncodeQuery(Dictionary<string, string> query)
        {
            StringBuilder urlBuilder = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in query)
            {
                if (urlBuilder.Length > 0)
                {
                    urlBuilder.Append('&');
                }

                urlBuilder.AppendFormat("{0}={1}", HTTP.URL.Encode(pair.Key), HTTP.URL.Encode(pair.Value));
            }

            return WellezoConvert.ToStringInvariant(urlBuilder);
        }

        private static string EncodeCSV(string[] values)
        {
            return HTTP.URL.Encode(string.Join(",", values));
        }

        private static ResponseContainer<T> ParseResponseContainer<T>(ServiceClientResult<string> result)
            where T : ILoadJson, new()
        {
            if (result.Response == null ||
                string.IsNullOrEmpty(result.ResponseValue) ||
                result.ErrorInfo != null)
            {
                return new ResponseContainer<T>
                {
                    Code = "OFFLINE",
                    CodeAsEnum = ResultCode.OFFLINE,
                    Status = "fail"
                };
            }

            return ResponseContainer<T>.FromJson(result.ResponseValue);
        }

        #region Formatting Helpers

        private static string FormatCustomFields(Dictionary<string, string> customFields, bool queryMode)
        {
            if (queryMode == false)
            {
                Dictionary<string, string> escapedCustomFields = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> keyValPair in customFields)
                {
                    escapedCustomFields[keyValPair.Key] = EscapeStringForElasticSearch(keyValPair.Value);
                }

                customFields = escapedCustomFields;
            }

            return Json.Serialize(customFields);
        }

        private static string EscapeStringForElasticSearch(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length*2);

            foreach (char current in value)
            {
                switch (current)
                {
                    case '!':
                    case '"':
                    case '&':
                    case '(':
                    case ')':
                    case '*':
                    case '+':
                    case '-':
                    case '/':
                    case '[':
                    case '\\':
                    case ']':
                    case '^':
                    case '{':
                    case '|':
                    case '}':
                    case '~':
                    case '?':
                        sb.Append('\\');
                        break;

                    default:
                        break;
                }

                sb.Append(current);
            }

            return WellezoConvert.ToStringInvariant(sb);
        }

        #region Internal Nested Types: CustomRange

        public class CustomRange
        {
            public int LowValue;
            public int HighValue;

            public CustomRange(int lowValue, int highValue)
            {
                LowValue = lowValue;
                HighValue = highValue;
            }
        }

        #endregion

        private static string FormatCustomRanges(Dictionary<string, CustomRange> customRanges)
        {
            Dictionary<string, List<int>> toJson = new Dictionary<string, List<int>>();

            foreach (KeyValuePair<string, CustomRange> pair in customRanges)
            {
                List<int> rangeList = new List<int>(2);
                toJson[pair.Key] = rangeList;
                rangeList.Add(pair.Value.LowValue);
                rangeList.Add(pair.Value.HighValue);
            }

            return Json.Serialize(toJson);
        }

        #region Internal Nested Types: SortCriteria

        public class SortCriteria
        {
            public string Key;
            public bool Descending;

            public SortCriteria(string key, bool descending)
            {
                Key = key;
                Descending = descending;
            }
        }

        #endregion

        private static string FormatSortCriteria(List<SortCriteria> sortCriteria)
        {
            List<object> toJson = new List<object>(0);

            foreach (SortCriteria criteria in sortCriteria)
            {
                Dictionary<string, string> criteriaList = new Dictionary<string, string>();
                toJson.Add(criteriaList);
                criteriaList.Add(criteria.Key, criteria.Descending ? "DESC" : "ASC");
            }

            return Json.Serialize(toJson);
        }

        #endregion

        private static void CommonCallback<T>(ServiceClientResult<string> result, Callback<T> callback, params ResultCode[] silentFailures)
            where T : ILoadJson, new()
        {
            ResponseContainer<T> rc = ParseResponseContainer<T>(result);

            CallbackArgs<T> args = new CallbackArgs<T>(result, rc);

            callback(args);
        }

        #endregion

        #region ***   Guild   ***

        public static class Guild
        {
            // Elastic Search
            public static void RecommendedCoOps(
                int playerMADBucket, int playerLoginsBucket,
                int playerLevelBucket, float MADBucketWeight, float loginsBucketWeight, float levelBucketWeight,
                int playerLevel, string inviteStatus, string languageCode,
                int memberMinimum, int memberMaximum, int limit,
                GuildModelsCallback callback)
            {
                Dictionary<string, object> queryParams = new Dictionary<string, object>();
                queryParams["size"] = limit;
                queryParams["playerMADBucket"] = playerMADBucket;
                queryParams["playerLoginsBucket"] = playerLoginsBucket;
                queryParams["playerLevelBucket"] = playerLevelBucket;
                queryParams["MADBucketWeight"] = MADBucketWeight;
                queryParams["LoginsBucketWeight"] = loginsBucketWeight;
                queryParams["LevelBucketWeight"] = levelBucketWeight;
                queryParams["PlayerLevel"] = playerLevel;
                queryParams["inviteStatus"] = inviteStatus.ToLower();
                queryParams["LanguageCode"] = languageCode.ToLower();
                queryParams["MemberMinimum"] = memberMinimum;
                queryParams["MemberMaximum"] = memberMaximum;

                Dictionary<string, object> fullPayload = new Dictionary<string, object>();
                fullPayload["queryId"] = "guilds_suggested_query";
                fullPayload["params"] = queryParams;

                ServiceCallJson(WebMethod.Post, "index/guilds/search", fullPayload,
                                request =>
                                {
                                    if (request == null || request.Response == null || string.IsNullOrEmpty(request.Response.Text) || request.Response.Text == "null")
                                    {
                                        callback(false, null);
                                        return;
                                    }

                                    Dictionary<string, object> parsedResponse = Json.Deserialize(request.Response.Text) as Dictionary<string, object>;
                                    object parsedData;

                                    if (parsedResponse != null && parsedResponse.TryGetValue("data", out parsedData))
                                    {
                                        Dictionary<string, object> dataDict = parsedData as Dictionary<string, object>;
                                        if (dataDict != null && dataDict.ContainsKey("matches"))
                                        {
                                            List<object> matchesArray = dataDict["matches"] as List<object>;
                                            List<FullGuildDataModel> parsedGuildModels = new List<FullGuildDataModel>();
                                            if (matchesArray != null)
                                            {
                                                foreach (object matchObject in matchesArray)
                                                {
                                                    Dictionary<string, object> matchDict = matchObject as Dictionary<string, object>;
                                                    if (matchDict != null &&
                                                        matchDict.ContainsKey("guild") &&
                                                        matchDict.ContainsKey("members"))
                                                    {
                                                        object guildData = matchDict["guild"];
                                                        object membersData = matchDict["members"];
                                                        GuildDataModel guildDataModel = new GuildDataModel();
                                                        guildDataModel.LoadJson(guildData);
                                                        GuildMembersDataModel guildMembersDataModel = new GuildMembersDataModel();
                                                        guildMembersDataModel.LoadJson(membersData);
                                                        FullGuildDataModel fullGuildDataModel = new FullGuildDataModel();
                                                        fullGuildDataModel.Guild = guildDataModel;
                                                        fullGuildDataModel.Members = guildMembersDataModel;
                                                        parsedGuildModels.Add(fullGuildDataModel);
                                                    }
                                                }
                                            }

                                            callback(true, parsedGuildModels);
                                            return;
                                        }
                                    }

                                    callback(false, null);
                                });
            }
        }

        public delegate void GuildModelsCallback(bool success, List<FullGuildDataModel> fullGuildDataModelList);

        #endregion
    }
}
