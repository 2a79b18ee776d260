/*
 * Sends authenticated HTTP requests to the Lambda endpoint and turns each reply into typed
 * callback arguments. ServiceCall builds the URL from WellezoConstants.LambdaUrl, picks the user
 * or app-auth service client, attaches identity headers and reports either the raw result or null
 * to its callback. CommonCallback then parses the body through ParseResponseContainer and wraps it
 * in CallbackArgs<T>, whose Result separates network, method and success outcomes.
 * UseAppAuthentication is shared static state that switches the client, the headers and the
 * session requirement for every call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Wellezo.Dravalin.Services.Common;


using Legacy.Wellezo.Dravalin;

using LambdaModel = Legacy.Wellezo.Dravalin.LambdaModel;

using Wellezo.Core.Net;
using Wellezo.Core.Tasks;

public static class LambdaService
{
    public enum ResultCode
    {
        SUCCESS = 0,
        OFFLINE = 1,
        UNKNOWN = 2
    }

    public enum Result
    {
        Success = 0,
        MethodFail = 1,
        NetworkFail = 2,
    }

    public abstract class CallbackArgs
    {
        protected CallbackArgs(ServiceClientResult<string> result)
        {
            this.HttpResponse = result != null ? result.Response : null;
            // HttpStatus is set here only when the result has both a request and a response; the
            // derived constructor later overwrites it from the response alone.
            this.HttpStatus = result != null && result.Request != null && this.HttpResponse != null ? this.HttpResponse.Status : 0;
        }

        public Result Result { get; protected set; }

        public Wellezo.Core.Net.IWebResponse HttpResponse { get; protected set; }

        public int HttpStatus { get; protected set; }

        public string ResponseStatusCode { get; protected set; }

        public string ResponseMessage { get; protected set; }
    }

    public class CallbackArgs<T> : CallbackArgs
    where T : ILoadJson, new()
    {
        public readonly LambdaModel.ResponseContainer<T> ResponseContainer;

        public CallbackArgs(ServiceClientResult<string> result, LambdaModel.ResponseContainer<T> rc)
            : base(result)
        {
            this.ResponseContainer = rc;
            // No response or no parsed container means NetworkFail. Otherwise a status_code of "0"
            // is Success, and any other value, including null, is MethodFail. A null raw result
            // from ServiceCall arrives with no response, so it becomes NetworkFail even though
            // ParseResponseContainer supplied a container with status "1".
            this.Result =  this.HttpResponse == null || rc == null ? Result.NetworkFail : rc.StatusCode != "0" ? Result.MethodFail: Result.Success;
            this.HttpStatus = this.HttpResponse != null ? this.HttpResponse.Status : 0;
            this.ResponseStatusCode = this.ResponseContainer != null ? this.ResponseContainer.StatusCode : null;
        }

        public override string ToString()
        {
            // Returns the raw body text when a container was parsed, and otherwise a short marker
            // saying what was missing.
            if (this.HttpResponse == null)
            {
                return "(no response)";
            }

            if (this.ResponseContainer == null)
            {
                return "(no data; HTTP status: " + this.HttpResponse.Status + ")";
            }

            return this.HttpResponse.Text;
        }
    }

    public delegate void Callback<T>( CallbackArgs<T> args ) where T : ILoadJson, new();

    private const string kLogGroup = "Lambda";

    /// <summary>
    /// Raised before each request, after the client is chosen and before the session check, with
    /// the MarketV2 type as the argument.
    /// </summary>
    public static event Action<Type> OnServiceCall;

    public static bool UseAppAuthentication = false;

    public static string AppAuthPlayerId { get; set; }

    private static string LocalPlayerId
    {
        get
        {
            // The app-auth player id is used only when app authentication is on and the id is
            // non-empty. Otherwise the current session's player id is used, or null when there is
            // no session.
            if (UseAppAuthentication && !string.IsNullOrEmpty(AppAuthPlayerId))
            {
                return AppAuthPlayerId;
            }

            if (DapiClientV2.Singleton.CurrentSessionObject != null)
            {
                return DapiClientV2.Singleton.CurrentSessionObject.PlayerId;
            }

            return null;
        }
    }

    private static bool TrackOrigination = false;
    private static bool DiagnoseAllCalls = false;
    private static bool DiagnoseFailedCalls = true;
    private static bool DiagnoseResponseHeaders = true;

    private static void ServiceCall(global::Wellezo.Core.Net.WebMethod method, string pathAndQuery, Dictionary<string, object> payload, 
        Action<ServiceClientResult<string>> callback)
    {
        // pathAndQuery goes after a single slash and must already carry any query string; a
        // leading slash in it would produce a double slash.
        string fullUrl = string.Format("{0}/{1}", WellezoConstants.LambdaUrl, pathAndQuery);

        ServiceClientBase serviceClient = DRAVALINPackageManager.ServicesCommon.Client;
        if (UseAppAuthentication)
        {
            serviceClient = DRAVALINPackageManager.ServicesCommonAppAuth.Client;
        }

        if ( OnServiceCall != null)
        {
            OnServiceCall(typeof(Legacy.Wellezo.Dravalin.MarketV2) );
        }

        var session = DapiClientV2.Singleton.CurrentSessionObject;
        // User authentication needs a session token, so without a session the call ends early with
        // an internal transport error result instead of null.
        if (session == null && !UseAppAuthentication)
        {
            if (callback != null)
            {
                callback(new ServiceClientResult<string>(TransportError.InternalError, null, null, "Current Session is null and not using App Auth"));
            }

            return;
        }

        var commonHeaders = new Dictionary<string, string>();

        // App auth sends only the auth-type marker; user auth also sends the session token in an
        // Authorization header.
        if (UseAppAuthentication)
        {
            commonHeaders.Add("auth-type", "app");
        }
        else
        {
            commonHeaders.Add("Authorization", "Token " + session.SessionToken);
            commonHeaders.Add("auth-type", "user");
        }

        commonHeaders.Add("app-id", WellezoConstants.AppId);
        commonHeaders.Add("network-id", "24");
        // Under app authentication the session may be null; the session headers are then omitted.
        if (session != null)
        {
            commonHeaders.Add("network-player-id", WellezoConvert.ToStringInvariant(session.Zid));
            commonHeaders.Add("zid", WellezoConvert.ToStringInvariant(session.Zid));
            commonHeaders.Add("player-id", session.PlayerId);
        }

        try
        {
            // The maintenance switch and a missing client both report null, which CommonCallback
            // turns into NetworkFail.
            if(IsServiceOff())
            {
                if (callback != null)
                {
                    callback(null);
                }
                return;
            }

            if (serviceClient == null)
            {
                if (callback != null)
                {
                    callback(null);
                }

                return;
            }

            // The callback runs when the request task finishes. Faulted and cancelled tasks are
            // logged with the URL and reported as null, so callers see the same NetworkFail
            // outcome as when the service is switched off.
            serviceClient.SimpleRequestString(fullUrl, method, payload, commonHeaders).Callback(task =>
            {
                // The task might fault or become incomplete,
                // as the request could produce an exception or be canceled.
                if (task.IsFaulted)
                {
                    SVDebugLog.SplunkLog("Lambda Request faulted: " + task.Exception + " fullUrl=" + fullUrl,
                        string.Empty, string.Empty);

                    if (callback != null)
                    {
                        callback(null);
                    }

                    return;
                }

                if (task.IsCanceled)
                {
                    SVDebugLog.SplunkLog("Lambda Request cancelled fullUrl=" + fullUrl, string.Empty, string.Empty);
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
            // Exceptions thrown while issuing the request are reported as null as well.
            if (callback != null)
            {
                callback(null);
            }

            return;
        }
    }

    public static bool FailEveryRequest = false;
    public static bool FailNextRequest = false;

    public static int SimulateLatencyMS = 0;

    public static bool IsServiceOff() {
        // Reads a runtime switch that defaults to false, so the service counts as on when the
        // switch is absent.
        return SVZRuntime.GetOrDefault("maintenance_service_tt_lambda", false);
    }

    private static Dictionary<HTTP.Request, string> invokeTrace = new Dictionary<HTTP.Request, string>();

    private static LambdaModel.ResponseContainer<T> ParseResponseContainer<T>(ServiceClientResult<string> result)
        where T : ILoadJson, new()
    {
        // A missing result or empty body yields a container with status "1"; CallbackArgs maps
        // that to MethodFail when a response object exists.
        if (result == null || result.Response == null || string.IsNullOrEmpty(result.Response.Text))
        {
            // This should never happen; if it does, we assume something's wrong with the server.
            return new LambdaModel.ResponseContainer<T> { StatusCode = "1" };
        }
        else
        {
            // FromJson returns null for text that is not a JSON object, and CallbackArgs treats a
            // null container as NetworkFail.
            return LambdaModel.ResponseContainer<T>.FromJson(result.Response.Text);
        }
    }

    private static void CommonCallback<T>(ServiceClientResult<string> result, Callback<T> callback) where T : ILoadJson, new()
    {
        // The container is parsed before the callback check, so it is built even when no callback
        // was given.
        LambdaModel.ResponseContainer<T> responseContainer = ParseResponseContainer<T>(result);
        CallbackArgs<T> args = new CallbackArgs<T>(result, responseContainer);

        if (callback != null)
        {
            callback(args);
        }
    }

    private static void AppendQueryArg(StringBuilder sb, string key, object value)
    {
        // Null values are dropped entirely, key included.
        if (value == null)
        {
            return;
        }

        // The first argument opens the query with '?' and later ones use '&', so the builder must
        // hold nothing but query text: keys a=1 then b=2 give "?a=1&b=2".
        if (sb.Length == 0)
        {
            sb.AppendFormat("?{0}={1}", key, value);
        }
        else
        {
            sb.AppendFormat("&{0}={1}", key, value);
        }
    }

    private static void AppendQueryArg(StringBuilder sb, LambdaModel.IQueryArg arg)
    {
        if (arg == null)
        {
            return;
        }

        // The argument supplies its own key=value text, which gets the same '?' or '&' prefix.
        string query = arg.GetQuery();
        if (sb.Length == 0)
        {
            sb.AppendFormat("?{0}", query);
        }
        else
        {
            sb.AppendFormat("&{0}", query);
        }
    }

    private static void AppendQueryArg(StringBuilder sb, List<LambdaModel.IQueryArg> queryArgs)
    {
        // Null or empty lists add nothing; otherwise arguments are appended in list order.
        if (queryArgs == null || queryArgs.Count <= 0)
        {
            return;
        }

        foreach (var q in queryArgs)
        {
            AppendQueryArg(sb, q);
        }
    }

    public static class Boost
    {
        public static void SendBoost(string boostId, Callback<LambdaModel.BoostResponseModel> callback) {
            // The body carries the boost id plus a meta object with the farm name and player
            // level. It is sent as a PUT to boost/, and the reply is parsed as a
            // BoostResponseModel.
            var payload = new Dictionary<string, object>();
            payload["boostId"] = boostId;
            var meta = new Dictionary<string, object>();
            meta["playerName"] = SocialManager.Instance.FarmName;
            meta["playerLevel"] = SVLevelManager.Instance.Level;
            payload["meta"] = meta;

            ServiceCall(WebMethod.Put, "boost/", payload, request => {
                CommonCallback(request, callback);
            });
        }
    }
}
