/*
 * Abstract base that declares, without implementing, the asynchronous request surface of a service
 * client. JSON and string requests take a parameter dictionary or a prebuilt body, optionally with
 * a session override or per-call headers. Each request yields a ServiceClientResult that holds
 * either the value or error information. It also declares session, authentication and readiness
 * members plus Dispose, and leaves all state and behaviour to subclasses.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Net;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    public abstract class ServiceClientBase : IServiceClient
    {
        #region Public Methods

        /// <summary>
        /// Only this overload lets requestParams be omitted, in which case it is null.
        /// </summary>
        public abstract Task<ServiceClientResult<Dictionary<string, object>>> RequestJson(string uri, WebMethod method, Dictionary<string, object> requestParams = null);

        /// <summary>
        /// Same result type as above, but an explicit ServiceSession travels with the call instead
        /// of relying on the one set through SetSession.
        /// </summary>
        public abstract Task<ServiceClientResult<Dictionary<string, object>>> RequestJson(string uri, WebMethod method, Dictionary<string, object> requestParams, ServiceSession overrideSession);

        /// <summary>
        /// Sends a prebuilt string body rather than a parameter dictionary, yet still expects a
        /// JSON dictionary back.
        /// </summary>
        public abstract Task<ServiceClientResult<Dictionary<string, object>>> RequestJsonWithString(string uri, WebMethod method, string request);

        /// <summary>
        /// The string variants hand back the raw response text instead of a parsed dictionary.
        /// </summary>
        public abstract Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, Dictionary<string, object> requestParams);

        public abstract Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, string request);

        public abstract Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, Dictionary<string, object> requestParams, ServiceSession overrideSession);

        /// <summary>
        /// The Simple variants take a header dictionary per call and no session argument.
        /// </summary>
        public abstract Task<ServiceClientResult<string>> SimpleRequestString(string uri, WebMethod method, Dictionary<string, object> requestParams, Dictionary<string, string> headers);

        public abstract Task<ServiceClientResult<string>> SimpleRequestString(string uri, WebMethod method, string request, Dictionary<string, string> headers);

        public abstract Task<ServiceClientResult<Dictionary<string, object>>> SimpleRequestJson(string uri, WebMethod method, Dictionary<string, object> requestParams, Dictionary<string, string> headers);

        /// <summary>
        /// Returns a task so callers can await readiness rather than poll for it.
        /// </summary>
        public abstract Task WaitForReady();

        public abstract void SetAdditionnalHeaders(Dictionary<string, string> headers);

        public abstract void SetInternalAuth(string appSecret);

        /// <summary>
        /// Paired with the Session property and the SessionIsSet event declared below.
        /// </summary>
        public abstract void SetSession(ServiceSession session);
        #endregion //Public Methods

        #region Public Properties

        public abstract bool HasUserAuth { get; }
        public abstract ServiceSession Session { get; }
        public abstract event EventHandler SessionIsSet;
        public abstract event EventHandler Ready;

        #endregion //Public Properties

        #region Disposable

        ///<summary>
        ///Dispose should be called when the client is no longer needed.
        ///</summary>
        public abstract void Dispose();

        #endregion //Disposable
    }
}
