/*
 * Holds the session, the readiness signal and the extra headers, and adds request shapes on top of
 * the two abstract senders a subclass supplies. A dictionary body is serialized to JSON before it
 * reaches DoRequest, and the JSON methods deserialize a successful string response into a
 * dictionary. The "Simple" variants go straight to DoSimpleRequest, so they send only the headers
 * the caller passes. SetSession and the session's TokenSet event both drive BroadcastIfReady,
 * which raises Ready and completes or resets the task that WaitForReady returns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;

namespace Wellezo.Dravalin.Services.Common
{
    public abstract class ServiceClientCommon : ServiceClientBase
	{
		private ServiceSession session;

		/// <summary>
		/// Read by the subclass when it builds each authenticated request; the dictionary is stored
		/// by reference, not copied.
		/// </summary>
		protected Dictionary<string, string> additionalHeaders;

		/// <summary>
		/// Completed once user auth exists, and replaced with a fresh source when auth is lost or
		/// on Dispose, so WaitForReady hands out a task tied to the current readiness.
		/// </summary>
		private TaskCompletionSource<bool> waitForReadySrc = new TaskCompletionSource<bool>();

		// Construction ==============================================================================
		protected ServiceClientCommon() { }

		// Service methods ===============================================

		protected string AppSecret { get; private set; }

		protected abstract Task<ServiceClientResult<string>> DoRequest(string uri, WebMethod method, string jsonStr, ServiceSession overrideSession = null);

		protected abstract Task<ServiceClientResult<string>> DoSimpleRequest (string uri, WebMethod method, string jsonStr, Dictionary<string, string> headers);

		// Session management ========================================================================

		public override event EventHandler SessionIsSet;

		public override event EventHandler Ready;

		public override bool HasUserAuth
		{
			get { return Session != null && Session.HasToken; }
		}

		public override ServiceSession Session
		{
			get { return this.session; }
		}

		/// <summary>
		/// The task is taken from whichever source is current, so a task obtained before a reset
		/// stays completed while later callers wait again.
		/// </summary>
		public override Task WaitForReady()
		{
			return this.waitForReadySrc.Task;
		}

		/// <summary>
		/// Raises SessionIsSet before checking readiness, and subscribes to the new session's
		/// TokenSet so a token that arrives later still triggers Ready.
		/// </summary>
		public override void SetSession(ServiceSession session)
		{
			this.session = session;

			SessionIsSet?.Invoke(this, EventArgs.Empty);

			if (!waitForReadySrc.Task.IsCompleted && HasUserAuth)
			{
				waitForReadySrc.SetResult(true);
			}
			// After the check above has completed the source, BroadcastIfReady only raises Ready;
			// with a null or token-less session it resets a completed source instead.
			BroadcastIfReady();

			if (this.session != null)
			{
				this.session.TokenSet += (sender, e) => {
					BroadcastIfReady();
				};
			}
		}

		/// <summary>
		/// Only replaces the readiness source; the session and its event handlers are left as they
		/// are.
		/// </summary>
		public override void Dispose()
		{
			waitForReadySrc = new TaskCompletionSource<bool>();
		}

		private void BroadcastIfReady()
		{
			if (Ready != null && HasUserAuth)
			{
				Ready(this, EventArgs.Empty);
			}
			
			if (!waitForReadySrc.Task.IsCompleted && HasUserAuth)
			{
				waitForReadySrc.SetResult(true);
			}
			else if (waitForReadySrc.Task.IsCompleted && !HasUserAuth)
			{
				// Auth was lost after readiness had been signalled, so a new uncompleted source
				// makes later WaitForReady calls wait for a token again.
				waitForReadySrc = new TaskCompletionSource<bool>();
			}
		}

		/// <summary>
		/// A non-null secret switches DoRequest to app auth and stops it sending the session token.
		/// </summary>
		public override void SetInternalAuth(string appSecret)
		{
			AppSecret = appSecret;
		}

		public override Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, string jsonStr)
		{
			return DoRequest(uri, method, jsonStr);
		}

		public override Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, Dictionary<string, object> requestParams)
		{
			return RequestString(uri, method, requestParams, null);
		}

		/// <summary>
		/// The dictionary argument makes this call bind to the private serializing overload of
		/// DoRequest, not the abstract string one.
		/// </summary>
		public override Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, Dictionary<string, object> requestParams, ServiceSession overrideSession)
		{
			return DoRequest(uri, method, requestParams, overrideSession);
		}

		public override void SetAdditionnalHeaders(Dictionary<string, string> headers)
		{
			this.additionalHeaders = headers;
		}

		public override Task<ServiceClientResult<Dictionary<string, object>>> RequestJson(string uri, WebMethod method, Dictionary<string, object> requestParams)
		{
			return RequestJson(uri, method, requestParams, null);
		}

		/// <summary>
		/// Same deserialization as RequestJson, but the body is sent as given without serializing
		/// it.
		/// </summary>
		public override Task<ServiceClientResult<Dictionary<string, object>>> RequestJsonWithString(string uri, WebMethod method, string jsonStr)
		{
			return DoRequest(uri, method, jsonStr, null).CallbackOrForwardErrors(task =>
			{

				if (task.Result.IsSuccessful)
				{
					// Anything that does not deserialize to a JSON object, such as an array or a
					// bare value, gives null here and is reported as CouldNotDeserializeResponse.
					var response = Json.Deserialize(task.Result.ResponseValue) as Dictionary<string, object>;
					if (response == null)
					{
						return new ServiceClientResult<Dictionary<string, object>>(TransportError.CouldNotDeserializeResponse, task.Result.Request, task.Result.Response);
					}
					return new ServiceClientResult<Dictionary<string, object>>(response, task.Result.Request, task.Result.Response);
				}
				// Carries the error info and retryable flag of the failed string result over to
				// the dictionary result.
				return new ServiceClientResult<Dictionary<string, object>>(task.Result.ErrorInfo, task.Result.Request, task.Result.Response, task.Result.IsRetryable);
			});
		}

		public override Task<ServiceClientResult<Dictionary<string, object>>> RequestJson(string uri, WebMethod method, Dictionary<string, object> requestParams, ServiceSession overrideSession)
		{
			return RequestString(uri, method, requestParams, overrideSession).CallbackOrForwardErrors(task =>
			{

				if (task.Result.IsSuccessful)
				{
					var response = Json.Deserialize(task.Result.ResponseValue) as Dictionary<string, object>;
					if (response == null)
					{
						return new ServiceClientResult<Dictionary<string, object>>(TransportError.CouldNotDeserializeResponse, task.Result.Request, task.Result.Response);
					}
					return new ServiceClientResult<Dictionary<string, object>>(response, task.Result.Request, task.Result.Response);
				}

				return new ServiceClientResult<Dictionary<string, object>>(task.Result.ErrorInfo, task.Result.Request, task.Result.Response, task.Result.IsRetryable);
			});
		}

		/// <summary>
		/// A null requestParams sends no body; a serializer that returns null ends with
		/// CouldNotSerializeRequest before anything is sent.
		/// </summary>
		private Task<ServiceClientResult<string>> DoRequest(string uri, WebMethod method, Dictionary<string, object> requestParams, ServiceSession overrideSession = null)
		{
			string serialized = null;
			if (requestParams != null)
			{
				serialized = Json.Serialize(requestParams);
				if (serialized == null)
				{
					return Task.FromResult(new ServiceClientResult<string>(TransportError.CouldNotSerializeRequest, null, null, null, null, false));
				}
			}

			return DoRequest(uri, method, serialized, overrideSession);
		}

		/// <summary>
		/// Neither the app secret, the additional headers nor the session token is added here; only
		/// the headers passed in are sent.
		/// </summary>
		public override Task<ServiceClientResult<Dictionary<string, object>>> SimpleRequestJson(string uri, WebMethod method, Dictionary<string, object> requestParams, Dictionary<string, string> headers)
		{
			return SimpleRequestString(uri, method, requestParams, headers).CallbackOrForwardErrors(task =>
			{

				if (task.Result.IsSuccessful)
				{
					var response = Json.Deserialize(task.Result.ResponseValue) as Dictionary<string, object>;
					if (response == null)
					{
						return new ServiceClientResult<Dictionary<string, object>>(TransportError.CouldNotDeserializeResponse, task.Result.Request, task.Result.Response);
					}
					return new ServiceClientResult<Dictionary<string, object>>(response, task.Result.Request, task.Result.Response);
				}

				return new ServiceClientResult<Dictionary<string, object>>(task.Result.ErrorInfo, task.Result.Request, task.Result.Response, task.Result.IsRetryable);
			});
		}

		/// <summary>
		/// Serialization follows the same rules as the private DoRequest overload, but the request
		/// skips the session and app-auth headers.
		/// </summary>
		public override Task<ServiceClientResult<string>> SimpleRequestString(string uri, WebMethod method, Dictionary<string, object> requestParams, Dictionary<string, string> headers)
		{
			string serialized = null;
			if (requestParams != null)
			{
				serialized = Json.Serialize(requestParams);
				if (serialized == null)
				{
					return Task.FromResult(new ServiceClientResult<string>(TransportError.CouldNotSerializeRequest, null, null, null, null, false));
				}
			}

			return DoSimpleRequest(uri, method, serialized, headers);
		}

		public override Task<ServiceClientResult<string>> SimpleRequestString(string uri, WebMethod method, string request, Dictionary<string, string> headers)
		{
			return DoSimpleRequest(uri, method, request, headers);
		}

	}
}
