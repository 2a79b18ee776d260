using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Core.Net.UnityWebRequestImplementation;
using Wellezo.Core.Net.WWWImplementation;
using WWWRequest = Wellezo.Core.Net.WWWImplementation.UnityWebRequest;
using UWRRequest = Wellezo.Core.Net.UnityWebRequestImplementation.UnityWebRequest;

namespace Wellezo.Core.Net
{
	/// <summary>
	/// Client that builds requests on one of two engine backends and re-raises each request's
	/// start, success and error events as its own, with itself as sender.
	/// </summary>
	public class UnityWebClient : IWebClient
	{
		public UnityWebClient(NetSettings settings, ThreadDispatcherBase threadDispatcher = null)
		{
			this.settings = settings;
			this.threadDispatcher = threadDispatcher;
		}

		/// @brief An event which fires when the request starts.
		/// Every request will fire this event, whether or not it succeeds.
		public event EventHandler<WebRequestEventArgs> OnRequestStarted;

		/// @brief An event which fires if there is an error with *any* request from this factory.
		/// Errors include request failures and non-2xx HTTP status codes.
		/// Jitter will create a new client for a few critical requests,
		/// so you should **always** check if error.Request == myRequest before
		/// doing anything related to the error. This also fires before your
		/// source fires.
		public event EventHandler<WebRequestEventArgs> OnError;

		/// @brief An event which fires if there is a success with *any* request from this factory.
		/// Success implies a 2xx status code.
		/// Jitter will create a new client for a few critical requests,
		/// so you should **always** check if error.Request == myRequest before
		/// doing anything related to the error. This also fires before your
		/// source fires.
		public event EventHandler<WebRequestEventArgs> OnSuccess;

		/// @brief A hook to rewrite the URL and other aspects of a request. This will be called once per-request, just before it is dispatched.
		public Action<IWebRequest> RewriteHook { get; set; }

		/// <summary>
		/// Determines whether the completion event for the HTTP request gets held.  Generally you will want this to
		/// be false unless you want full control of the contents of the HTTP request in the completion event.
		/// </summary>
		/// <value>
		/// The hold completion.
		/// </value>
		public bool HoldCompletion { get; set; }

		/// <summary>
		/// Builds a POST whose body and headers come from a Unity form; with null parameters the
		/// request has no body and no extra headers.
		/// </summary>
		public IWebRequest CreateRequest(string url, Dictionary<string, string> parameters)
		{
			IWebRequest request = CreateRequest(WebMethod.Post, url, null);
			if (parameters != null)
			{
				var form = new UnityEngine.WWWForm();
				foreach (var kvp in parameters)
				{
					form.AddField(kvp.Key, kvp.Value);
				}

				// The form supplies both the encoded body and its matching content-type header, so
				// the two must be copied together.
				request.Bytes = form.data;

				foreach (var kvp in form.headers)
				{
					// Null keys or values are skipped so the header dictionary never holds a null
					// entry.
					if (kvp.Key != null && kvp.Value != null)
					{
						request.Headers[WellezoConvert.ToStringInvariant(kvp.Key)] = WellezoConvert.ToStringInvariant(kvp.Value);	
					}
				}
			}

			return request;
		}

		public IWebRequest CreateRequest(WebMethod method, string url, byte[] payload)
		{
			IWebRequest request;
			// Any setting other than UnityWebRequest falls through to the WWW-based backend.
			switch (settings.RequestImplementation)
			{
				case NetSettings.Implementation.WWW:
				default:
					request = new WWWRequest(this.RewriteHook, settings, threadDispatcher);
					break;
				case NetSettings.Implementation.UnityWebRequest:
					request = new UWRRequest(this.RewriteHook, settings, threadDispatcher);
					break;
			}
			request.Method = method;
			request.Url = url;
			request.Bytes = payload;
			// Copied only at creation, so later changes to this client's HoldCompletion do not
			// reach requests already made.
			request.HoldCompletion = HoldCompletion;

			// Hook up events
			EventHandler<WebRequestEventArgs> errHandler = null;
			// The handler is declared before it is assigned so the lambda can name itself when it
			// unsubscribes.
			errHandler = (sender, requestArgs) => {
				request.OnError -= errHandler;
				if (OnError != null)
				{
					this.OnError(this, requestArgs);
				}
			};
			request.OnError += errHandler;

			EventHandler<WebRequestEventArgs> successHandler = null;
			successHandler = (sender, requestArgs) => {
				request.OnSuccess -= successHandler;
				if (OnSuccess != null)
				{
					this.OnSuccess(this, requestArgs);
				}
			};
			request.OnSuccess += successHandler;

			EventHandler<WebRequestEventArgs> startedHandler = null;
			startedHandler = (sender, requestArgs) => {
				request.OnRequestStarted -= startedHandler;
				if (OnRequestStarted != null)
				{
					this.OnRequestStarted(this, requestArgs);
				}
			};
			request.OnRequestStarted += startedHandler;

			return request;
		}

		/// <summary>
		/// Requests are not tracked here, so each caller disposes its own requests.
		/// </summary>
		public void Dispose()
		{
			// Do nothing
		}

		private readonly NetSettings settings;
		private readonly ThreadDispatcherBase threadDispatcher;
	}
}
