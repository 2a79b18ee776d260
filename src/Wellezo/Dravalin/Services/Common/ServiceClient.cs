/*
 * Sends JSON requests to the configured service over an IWebClient and turns each transport
 * outcome into a ServiceClientResult<string>. DoRequest builds the auth headers from the app
 * secret, the additional headers and the session token, then hands them to DoSimpleRequest.
 * DoSimpleRequest encodes the body, joins the path onto the service URL, sends the request and
 * settles a TaskCompletionSource from a callback that enforces the configured timeout.
 */
using System;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Common
{
    public class ServiceClient : ServiceClientCommon
	{
		/// <summary>
		/// Supplies the app id for app-secret auth, the base service URL and the request timeout.
		/// </summary>
		private readonly ServicesSettings settings;

		private readonly IWebClient webClient;

		/// <summary>
		/// Incremented once per DoSimpleRequest call; each request takes the value it had before
		/// the increment.
		/// </summary>
		private int currentRequestId;

		// Construction ==============================================================================
		public ServiceClient(IWebClient webClient, ServicesSettings settings)
		{
			this.webClient = webClient;
			this.settings = settings;
		}

		// Service methods: JSON requests =================================================
		protected override Task<ServiceClientResult<string>> DoRequest(string uri, WebMethod method, string jsonStr, ServiceSession overrideSession = null)
		{
			var headers = new Dictionary<string, string>();

			// With an app secret set, the request is sent with app credentials instead of a user
			// token.
			if (AppSecret != null)
			{
				headers["app-id"] = settings.WellezoAppId;
				headers["auth-type"] = "app";
				headers["app-secret"] = AppSecret;
			}

			// These are copied after the app headers, so an entry with the same key replaces them.
			if (additionalHeaders != null){
				foreach (KeyValuePair<string, string> entry in additionalHeaders)
				{   
					headers[entry.Key] = entry.Value;
				}
			}

			// A caller-supplied session takes precedence over the client's current session for
			// this one request.
			ServiceSession session = overrideSession ?? Session;
			if(session != null && session.HasToken && AppSecret == null)
			{
				// The token header is set last, so it replaces any Authorization entry from the
				// additional headers, and it is skipped whenever app auth is active.
				headers["Authorization"] = "token " + session.Token;
			}
			return DoSimpleRequest(uri, method, jsonStr, headers);
		}

		protected override Task<ServiceClientResult<string>> DoSimpleRequest (string uri, WebMethod method, string jsonStr, Dictionary<string, string> headers) 
        {	
			// A null body stays null, so the request is created with no payload.
			byte[] jsonBytes = null;
			if (jsonStr != null)
			{
				jsonBytes = System.Text.Encoding.UTF8.GetBytes(jsonStr);
			}

            // The service URL is joined by plain concatenation, so a leading slash is dropped to
            // avoid a doubled one: with a base ending in "/", "/users" becomes "users", and "/"
            // alone becomes an empty path.
            if(uri.StartsWith("/"))
            {
                // chop leading "/" if it's there
                uri = uri.Length > 1 ? uri.Substring(1) : string.Empty;
            }

            IWebRequest request = webClient.CreateRequest(method, settings.WellezoServiceUrl + uri, jsonBytes);

			// Caller headers are applied after this, so a "Content-Type" entry in them replaces
			// the JSON default.
			request.Headers["Content-Type"] = "application/json";

			if (headers != null)
			{
				foreach (KeyValuePair<string, string> entry in headers)
				{   
				    request.Headers[entry.Key] = entry.Value;
	            }
			}
			int requestId = currentRequestId++;

            TaskCompletionSource<ServiceClientResult<string>> src = new TaskCompletionSource<ServiceClientResult<string>>();
            

            // The branches are checked in order: a fault rethrows the inner exception through the
            // returned task, and a timeout, a cancellation or an unsuccessful response each
            // complete it with an error result instead.
            request.Send().CallbackWithTimeout((task, timedOut) =>
			{
                
            
				if (task.IsFaulted)
				{	
					src.SetException(task.Exception.InnerException);

				}
				else if (timedOut)
				{
					src.SetResult(new ServiceClientResult<string>(TransportError.Timeout, request, null, null, null, false));
				}
				else if (task.IsCanceled)
				{

					src.SetResult(new ServiceClientResult<string>(TransportError.Unknown, request, null, "Web request canceled.", null, false));
				}
				else if (!task.Result.IsSuccessful)
				{
					src.SetResult(new ServiceClientResult<string>(TransportError.InternalError, request, task.Result.Response, "Web request error.", task.Result.ErrorInfo, false));
				}
				else
				{

					// Only this branch yields a successful result carrying the response text.
					src.SetResult(new ServiceClientResult<string>(task.Result.Response.Text, request, task.Result.Response));
				}
			}, settings.ServiceTimeoutTimeSpan);
            return src.Task;
		}

    }
}
