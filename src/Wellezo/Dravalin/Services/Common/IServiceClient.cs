/*
 * Asynchronous request contract for a service client. Each request returns a ServiceClientResult
 * that wraps either a parsed JSON dictionary or a raw string. Callers configure auth, session and
 * extra headers through the setters. They can learn that the client is usable from the Ready event
 * or by awaiting WaitForReady.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Net;

namespace Wellezo.Dravalin.Services.Common
{
	public interface IServiceClient
	{
	  /// <summary>
	  /// (Obsolete) use Ready event instead
	  /// </summary>
	  [Obsolete("Use Ready event instead")]
		event EventHandler SessionIsSet;
		event EventHandler Ready;

		bool HasUserAuth { get; }

		ServiceSession Session { get; }

		/// <summary>
		/// The JSON and string request families differ only in how the request is given: a
		/// parameter dictionary or a prebuilt string.
		/// </summary>
		Task<ServiceClientResult<Dictionary<string, object>>> RequestJson(string uri, WebMethod method, Dictionary<string, object> requestParams);

		Task<ServiceClientResult<Dictionary<string, object>>> RequestJsonWithString(string uri, WebMethod method, string request);

		/// <summary>
		/// Same as the three-argument overload, but a ServiceSession is supplied for this call
		/// alone.
		/// </summary>
		Task<ServiceClientResult<Dictionary<string, object>>> RequestJson(string uri, WebMethod method, Dictionary<string, object> requestParams, ServiceSession overrideSession);

		Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, Dictionary<string, object> requestParams);

		Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, string request);

		Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, Dictionary<string, object> requestParams, ServiceSession overrideSession);

		/// <summary>
		/// The Simple variants take a caller-supplied header dictionary with each call.
		/// </summary>
		Task<ServiceClientResult<string>> SimpleRequestString(string uri, WebMethod method, Dictionary<string, object> requestParams, Dictionary<string, string> headers);

		Task<ServiceClientResult<Dictionary<string, object>>> SimpleRequestJson(string uri, WebMethod method, Dictionary<string, object> requestParams, Dictionary<string, string> headers);

		Task WaitForReady();

		void SetInternalAuth(string appSecret);

		void SetSession(ServiceSession session);

		void SetAdditionnalHeaders(Dictionary<string, string> headers);
	}
}
