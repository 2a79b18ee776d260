using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;
using UnityTime = UnityEngine.Time;

namespace Wellezo.Core.Net.UnityWebRequestImplementation
{
	/// @class WebRequest
   /// @brief Represents and can execute an HTTP request.
   ///
   /// You shouldn't construct these yourself - @ref WebClient will do it for you.
	/// @ingroup WebAbstraction
	public class UnityWebRequest : IWebRequest
	{
		/// @brief An event which fires when the request starts.
		public event EventHandler<WebRequestEventArgs> OnRequestStarted;

		/// @brief An event which fires if there is an error.
		/// Errors include request failures and non-2xx HTTP status codes.
		public event EventHandler<WebRequestEventArgs> OnError;

		/// @brief An event which fires if there is a success.
		/// Success implies a 2xx status code.
		public event EventHandler<WebRequestEventArgs> OnSuccess;

		/// @brief An event which fires if there is an internal error that may be retried.
		/// Errors include low-level DNS/SSL errors that will be retried internally.
		/// Errors reported via this event may or may not be passed through to `OnError`.
		public event EventHandler<InternalWebErrorEventArgs> OnInternalWebError;

		/// <summary>
		/// Timeouts and the retry budget are read from the settings once, when the request is
		/// built.
		/// </summary>
		public UnityWebRequest(Action<IWebRequest> rewriteHook, NetSettings settings, ThreadDispatcherBase threadDispatcher)
		{
			this.rewriteHook = rewriteHook;
			this.TimeoutTimeSpan = settings.DefaultTimeoutTimeSpan;
			this.ProgressTimeoutTimeSpan = settings.DefaultProgressTimeoutTimeSpan;
			this.threadDispatcher = threadDispatcher;

			Headers = new Dictionary<string, string>();
			sent = false;
			maxRetries = settings.MaxInternalErrorRetries;
		}

		/// @brief The underlying UnityEngine WWW request.
		/// You may use this to enable Unity-specific functionality.
		/// As you use this functionality, you increase the chances of something
		/// going wrong.
		///
		/// Note that this value may be null if you call this before the request
		/// completes or errors.
		public UnityWebRequestWrapper WrappedRequest { get { return request; } }

		/// @brief Send the current request.
		///
		/// Generally, REST-style URLs use POST for creating new objects,
		/// PUT for updating, GET for requesting, and DELETE. Many Wellezo servers
		/// will still respond to POST for creation and GET for updating,
		/// so you probably shouldn't worry. But do keep in mind that you shouldn't use
		/// a GET for a creation or an update consider using a POST or PUT.
		///
		/// We'll handle parsing the result of the request on it's own thread, so avoid
		/// reading properties until the task has returned. If you do anyways, we may
		/// throw an exception, though we can't make any promises. If we throw an
		/// exception while computing the result of the request, you will know about it, since
		/// the task we returned to you will throw an exception when you call .Result.
		///
		/// The underlying request WILL be discarded, so you will need to create
		/// a new one to resend your request.
		///
		/// @return The asynchronous task of the request.
		public Task<WebResult> Send()
		{
			sent = true;
			if (this.rewriteHook != null)
			{
				this.rewriteHook(this);
			}
			// Service URLs get a flag appended once; the response then carries the real status
			// inside a JSON envelope that GetResult unpacks. Example: "a?x=1" becomes
			// "a?x=1&$http-200=true".
			if (this.Url.Contains("api.service.example") && !this.Url.Contains("$http-200"))
			{
				bool urlHasParams = this.Url.Contains("?");
				this.Url += urlHasParams ? "&" : "?";
				this.Url += "$http-200=true";
			}

			// As of 2017-04-09 we are observing totally bonkers DNS and SSL errors.
			// Some of these errors will not occur on a subsequent retry, so we are retrying
			// these requests before reporting any failure.
			// Doing this in Unity, rather than the underlying platform SDK's.
			// Retry implementations per platform are provided below `Send()`
			sentTime = UnityTime.realtimeSinceStartup;
			// A malformed URL leaves this null, and the private Send then throws at
			// filteredUrl.ToString().
			Uri filteredUrl;
			try
			{
				filteredUrl = new Uri(this.Url);
			}
			catch (Exception)
			{
				filteredUrl = null;
			}

			// Raised before any network work, and raised only once however many retries follow.
			if (OnRequestStarted != null)
			{
				OnRequestStarted(this, new WebRequestEventArgs(null, this));
			}

			var src = new TaskCompletionSource<WebResult>();
			// The first attempt starts with the whole retry budget, so a request runs at most
			// maxRetries + 1 times.
			Send(src, filteredUrl, maxRetries);

			return src.Task;
		}

		/// <summary>
		/// Runs one attempt and either completes src or calls itself again with one fewer retry.
		/// </summary>
		private void Send(TaskCompletionSource<WebResult> src, Uri filteredUrl, int retries)
		{
			// Create the underlying WWW request
			request = new UnityWebRequestWrapper(filteredUrl.ToString(), Method, Headers, Bytes);

			// Create the timeout
			var timeLeft = Timeout == 0 ? 0 : Timeout - Age;
			// If the deadline has already passed, no attempt is made and the result is a timeout.
			if (Timeout != 0 && timeLeft <= 0)
			{
				var result = new WebResult(this, null, true, WebError.Timeout, "Request timed out after " + Timeout + " seconds.");
				src.SetResult(result);
				return;
			}

			// Provide the progressTimeout in seconds
			request.ProgressTimeout = (float)ProgressTimeoutTimeSpan.TotalSeconds;

			request.Run().CallbackWithTimeout((task, timedOut) =>
			{
				try
				{
					WebResult result = null;
					
					if (task.IsFaulted)
					{
						// The inner exception is passed on, not the AggregateException around it.
						src.SetException(task.Exception.InnerException);
						return;
					}
					else if (task.IsCanceled)
					{
						result = new WebResult(this, null, true, WebError.Canceled, "Request canceled.");
					}
					else if (timedOut)
					{
						result = new WebResult(this, null, true, WebError.Timeout, "Request timed out after " + Timeout + " seconds.");
					}
					else if (!task.Result)
					{
						result = new WebResult(this, null, true, WebError.ProgressTimeout, "Request made no progress for " + ProgressTimeout +
							   " seconds and timed out.");
					}
					else if (request != null && IsRetryableLowLevelNetworkError(request.Error))
					{
						// We got a retryable low-level network error...retry: 
						if (OnInternalWebError != null)
						{
							OnInternalWebError(this, new InternalWebErrorEventArgs(this, request.Error, (retries > 0)));
						}
						var rawError = request.Error;
						var webError = GetWebError(request);
						// The failed wrapper is released and cleared before the retry replaces it.
						request.Dispose();
						request = null;
						if (retries > 0)
						{
							// No result is set on this path, so src stays pending until a later
							// attempt completes it.
							Send(src, filteredUrl, retries - 1);
						}
						else
						{
							result = new WebResult(this, null, true, webError,
								string.Format("Gave up retrying after low-level network error: {0}", rawError));
						}
					}
					else
					{
						result = GetResult(request);
					}
					
					// The task is completed before the events fire, so event handlers see it
					// already finished.
					if (result != null)
					{
						src.SetResult(result);

						if (!result.PeekSuccessful() && OnError != null)
						{
							OnError(this, new WebRequestEventArgs(result, this));
						}
						else if (result.PeekSuccessful() && OnSuccess != null)
						{
							OnSuccess(this, new WebRequestEventArgs(result, this));
						}
					}
				}
				catch (Exception e)
				{
					src.SetException(e);
				}
			}, TimeSpan.FromSeconds(timeLeft), this.threadDispatcher);

		}

		/// <summary>
		/// Turns a finished wrapper into a WebResult with a status code, body, headers and error
		/// kind.
		/// </summary>
		private WebResult GetResult(UnityWebRequestWrapper response)
		{
			Dictionary<string, string> headers;
			var statusCode = 0;
			string text = null;
			byte[] bytes = null;

			// For service URLs the real status, headers and data are read from the JSON body, not
			// from the HTTP response.
			if (response.Error == null && Url.Contains("api.service.example"))
			{
				var payload = Json.Deserialize(response.Text) as Dictionary<string, object>;
				if (payload != null)
				{
					statusCode = CollectionsUtil.GetInt(payload, "statusCode");
					headers = CollectionsUtil.GetDictionaryOrDefault<string>(payload, "headers");
					object data = CollectionsUtil.GetObject(payload, "data");
					if (data is string)
					{
						// Handle true Text
						text = (string)data;
					}
					else
					{
						// Handle deserialized structures by reserializing them
						text = Json.Serialize(data);
					}
					
				}
				else
				{
					// If this fails deserialization, e.g. if we get the occasional HTML status return, return an
					// HTTP 500 to be safe.
					headers = new Dictionary<string, string>(0);
					Log<UnityWebRequest>.Error("Could not deserialize Wellezo service to JSON. Will set HTTP status code to 500.\n{0}", response.Text);
					// A body that is not a JSON object, such as an HTML page, is treated as a 500.
					statusCode = 500;
				}
			}
			else
			{
				statusCode = response.ResponseCode;
				// With no usable status code, a status is looked for first in a STATUS header and
				// then in an error string of the form "NNN:...".
				if (statusCode <= 0)
				{
					// Occasionally iOS fails without a status code. Passing a `statusCode` property like this, gleened from the response text,
					// from our server side code is a bit naughty. A custom server-side routine returns the error info and HTTP code.
					// We'll expect this sort of information here because it's easy to marshal the data, it's standard HTTP and easy to debug/revere-engineer.
					if (response.ResponseHeaders != null && response.ResponseHeaders.TryGetValue("STATUS", out var s))
					{
						// Ignore any publisher server supplied headers for now it only works with a NGIN server, but also doesn't seem to work with android
						var match = statusRegex.Match(s);
						// Example: "HTTP/1.1 503 Service Unavailable" becomes "503". If nothing
						// matches, the whole header value is parsed.
						if (match.Success && match.Groups.Count >= 1 && match.Groups[1].Success)
						{
							s = match.Groups[1].Value;
						}
						if (s != null)
						{
							int.TryParse(s, out statusCode);
						}
					}
					else if (!string.IsNullOrEmpty(response.Error) && response.Error.Length > 4 && response.Error[3] == ':')
					{
						int.TryParse(response.Error.Substring(0, 3), out statusCode);
					}
				}
				headers = response.ResponseHeaders;
				// The body is kept only when there is no error; failed responses carry null text
				// and bytes.
				if (response.Error == null)
				{
					text = response.Text;
					bytes = response.Bytes;
				}
			}

			// A negative code is stored as 0, which means unknown.
			if (statusCode < 0)
			{
				statusCode = 0;
			}

			// If we have an unknown error we handle edge case where web errors are not set properly
			var error = GetWebError(response);
			// 502 and 503 are "bad gateway" errors, which we should retry.
			// Curl doesn't appear to understand non-200 status codes aside from 206 and 207,
			// so we don't need to check things like 404 -- those will fail by default.
			// 504 is apparently what we get for DNS problems in Unity too.

			if ((error == WebError.UnknownError || statusCode >= 400) && statusCode != 0)
			{
				if (statusCode != 200)
				{
					error = WebError.Status;
				}
			}

			// 502, 503 and 504, and connection, lookup and timeout errors, are marked retryable
			// for the caller; this class does not retry on them itself.
			var canRetry =
				statusCode == 502 ||
				statusCode == 503 ||
				statusCode == 504 ||
				error == WebError.NoDns ||
				error == WebError.NoInternet ||
				error == WebError.NetworkingError ||
				error == WebError.Timeout ||
				error == WebError.ProgressTimeout;

			var responseObj = new BasicWebResponse(statusCode, text, bytes, headers);
			if (error == WebError.None)
			{
				return new WebResult(this, responseObj);
			}
			else
			{
				// Error results keep the response object, so callers can still read the status
				// code and headers.
				return new WebResult(this, responseObj, canRetry, error, response.Error);
			}
		}

		/// @brief Has the task been sent yet.
		///
		/// @return True if the task has been sent.
		public bool HasSent()
		{
			return sent;
		}

		/// @brief The base URL this request is sent to.
		/// Format is an internet hostname, optionally with a port
		/// and leading URL path.
		///
		/// {https://google.com/search, http://google.com:80/, google.com/api/}
		///
		/// If a path is provided, it will be used as the "base" path for
		/// a request. This base path will not be appended to any trailing path
		/// from a particular request.
		///
		/// @return The base URL, without leading slash.
		public string Url { get; set; }

		/// @brief An HTTP method verb, e.g. GET or POST.
		///
		/// @return The request method.
		/// @see RequestMethod
		public WebMethod Method { get; set; }

		/// @brief The HTTP headers of the request.
		///
		/// @return The headers.
		public Dictionary<string, string> Headers { get; private set; }

		/// @brief The number of seconds since this request was
		/// sent by SendRequest.
		///
		/// @return Seconds since startRequest. 
		public float Age
		{
			get
			{
				return (float)AgeTimeSpan.TotalSeconds;
			}
		}

		/// @brief The timespan since this request was sent
		/// by SendRequest.
		/// @return Timespan since startRequest
		public TimeSpan AgeTimeSpan
		{
			get
			{
				return TimeSpan.FromSeconds(UnityTime.realtimeSinceStartup - sentTime);
			}
		}

		/// @brief The number of seconds to wait before erroring
		/// due to a lack of response.
		///
		/// If set to zero, we will not timeout on this request.
		///
		/// @return The number of seconds to time out a request
		/// after it was initiated.
		public float Timeout
		{
			get
			{
				return (float) TimeoutTimeSpan.TotalSeconds;
			}
			set
			{
				TimeoutTimeSpan = TimeSpan.FromSeconds((double) value);
			}
		}

		/// @brief The timespan to wait before resetting
		/// due to a lack of response.
		///
		/// If set to zero, we will not timeout on this request.
		///
		/// @return The timespan to wait before resetting a request
		/// after it was initiated.
		public TimeSpan TimeoutTimeSpan { get; set; }

		/// @brief The number of seconds to wait before erroring
		/// due to no progress updates.
		public float ProgressTimeout
		{
			get
			{
				return (float) ProgressTimeoutTimeSpan.TotalSeconds;
			}
			set
			{
				ProgressTimeoutTimeSpan = TimeSpan.FromSeconds(value);
			}
		}

		/// @brief The timespan to wait before timing out due to no progress updates.
		public TimeSpan ProgressTimeoutTimeSpan { get; set; }

		/// @brief An array of bytes to send as the request body.
		///
		/// This is a little tricky to set. We will overwrite any value you
		/// previously set with this function. You can access the entire byte
		/// array with this property, though use of Text is generally recommended.
		public byte[] Bytes { get; set; }

		/// @brief The message body of the request.
		///
		/// If you des not set this, the response body will be null.
		/// This property uses a UTF8 encoding.
		/// If you pass null to this, we'll overwrite the payload body
		/// with a null one.
		public string Text
		{
			get
			{
				if (Bytes != null)
				{
					return Encoding.UTF8.GetString(Bytes);
				}

				return null;
			}
			set
			{
				Bytes = value == null ? null : Encoding.UTF8.GetBytes(value);
			}
		}

		/// <summary>
		/// Determines whether the completion event for the HTTP request gets held.  Generally you will want this to
		/// be false unless you want full control of the contents of the HTTP request in the completion event.
		/// </summary>
		/// <value>
		/// The hold completion.
		/// </value>
		public bool HoldCompletion
		{
			get { return holdCompletion; }
			set
			{
				holdCompletion = value;
				
				if (request != null)
				{
					request.HoldCompletion = value;
				}
			}
		}

		/// @brief The progress between 0.0 and 1.0 of the request
		///
		/// @return The progress.
		public float Progress
		{
			get
			{
				// Throws if read before Send, because the wrapper is created only when a request
				// is sent.
				return request.DownloadProgress;
			}
		}

		/// @brief The progress between 0.0 and 1.0 of an upload (if any)
		///
		/// @return The progress.
		public float UploadProgress
		{
			get
			{
				return request.UploadProgress;
			}
		}

		public void Dispose()
		{
			if (request != null)
			{
				request.Dispose();
			}
			// Dispose can be called more than once: the wrapper's Dispose does nothing.
			GC.SuppressFinalize(this);
		}

		/// @brief The string representation of the request.
		/// @return The string of this object.
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();

			if (Bytes != null)
			{
				builder.AppendFormat("{0} {1}  Payload: {2}\n", Method, Url, Encoding.UTF8.GetString(Bytes));
			}
			else
			{
				builder.AppendFormat("{0} {1}\n", Method, Url);
			}

			foreach (var kvp in Headers)
			{
				builder.AppendFormat("request.header: {0} = {1}\n", kvp.Key, kvp.Value);
			}
			
			return builder.ToString();
		}

		/// Return whether the given error string indicates a low-level network error that should be retried.
		private static bool IsRetryableLowLevelNetworkError(string error)
		{
			if (string.IsNullOrEmpty(error))
			{
				return false;
			}

			var nsError = ParseiOSErrorCodeFromErrorString(error);
			if (nsError == NSURLError.NSURLErrorUnknown)
			{
				// Errors without a code are retried only on a lost connection or a known iOS or
				// Android SSL handshake message.
				return error == ConnectionLost || error == SslHandshakeErrorIos || error.StartsWith(SslHandshakeErrorAndroid1) || error.StartsWith(SslHandshakeErrorAndroid2);
			}
			
			switch (nsError)
			{
				// Codes that will guarantee an error response, i.e. we need not do anything special, just retry:
				case NSURLError.NSURLErrorUserAuthenticationRequired:
				case NSURLError.NSURLErrorUserCancelledAuthentication:
				case NSURLError.NSURLErrorNotConnectedToInternet:
				case NSURLError.NSURLErrorResourceUnavailable:
				case NSURLError.NSURLErrorDNSLookupFailed:
				case NSURLError.NSURLErrorNetworkConnectionLost:
				case NSURLError.NSURLErrorCannotConnectToHost:
				case NSURLError.NSURLErrorCannotFindHost:

				// Apple still provides these, for now...
				case NSURLError.NSURLErrorClientCertificateRejected:
				case NSURLError.NSURLErrorServerCertificateNotYetValid:
				case NSURLError.NSURLErrorServerCertificateHasUnknownRoot:
				case NSURLError.NSURLErrorServerCertificateUntrusted:
				case NSURLError.NSURLErrorServerCertificateHasBadDate:
				case NSURLError.NSURLErrorSecureConnectionFailed:
				
					return true;

				default:
					break;
			}

			return false;
		}

		/// <summary>
		/// Reads a leading integer code before the first comma, e.g. "-1009, offline" gives -1009.
		/// A text with no comma, or a non-numeric first part, gives NSURLErrorUnknown.
		/// </summary>
		private static NSURLError ParseiOSErrorCodeFromErrorString(string error)
		{
			var errorCode = 0;
			var errorParts = error.Split(new[]{','}, 2);
			if (errorParts.Length >= 2 && int.TryParse(errorParts[0], out errorCode))
			{
				return (NSURLError)errorCode;
			}
			return NSURLError.NSURLErrorUnknown;
		}
		
		/// @brief Converts the message in the error of the WWW request to a WebError
		///
		/// @param request A reference to the WWW request
		///
		/// @return The converted error
		private static WebError GetWebError(UnityWebRequestWrapper request)
		{
			if (string.IsNullOrEmpty(request.Error))
			{
				return WebError.None;
			}

			var nsError = ParseiOSErrorCodeFromErrorString(request.Error);
			
			switch (nsError)
			{
				case NSURLError.NSURLErrorTimedOut:
					return WebError.Timeout;

				case NSURLError.NSURLErrorZeroByteResource:
				case NSURLError.NSURLErrorUserAuthenticationRequired:
				case NSURLError.NSURLErrorUserCancelledAuthentication:
				case NSURLError.NSURLErrorBadServerResponse:
				case NSURLError.NSURLErrorRedirectToNonExistentLocation:
				case NSURLError.NSURLErrorResourceUnavailable:
				case NSURLError.NSURLErrorHTTPTooManyRedirects:
				case NSURLError.NSURLErrorCancelled:
				case NSURLError.NSURLErrorDownloadDecodingFailedToComplete:
				case NSURLError.NSURLErrorDownloadDecodingFailedMidStream:
				case NSURLError.NSURLErrorCannotMoveFile:
				case NSURLError.NSURLErrorCannotRemoveFile:
				case NSURLError.NSURLErrorCannotWriteToFile:
				case NSURLError.NSURLErrorCannotCloseFile:
				case NSURLError.NSURLErrorCannotOpenFile:
				case NSURLError.NSURLErrorCannotCreateFile:
				case NSURLError.NSURLErrorNoPermissionsToReadFile:
				case NSURLError.NSURLErrorFileIsDirectory:
				case NSURLError.NSURLErrorFileDoesNotExist:
				case NSURLError.NSURLErrorCannotLoadFromNetwork:
					return WebError.UnknownError;

				case NSURLError.NSURLErrorUnsupportedURL:
				case NSURLError.NSURLErrorBadURL:
					return WebError.BadRequest;

				case NSURLError.NSURLErrorDNSLookupFailed:
				case NSURLError.NSURLErrorCannotFindHost:
					return WebError.NoDns;

				case NSURLError.NSURLErrorNotConnectedToInternet:
				case NSURLError.NSURLErrorNetworkConnectionLost:
				case NSURLError.NSURLErrorCannotConnectToHost:
					return WebError.NoInternet;

				// Apple still provides these, for now...
				case NSURLError.NSURLErrorClientCertificateRejected:
				case NSURLError.NSURLErrorServerCertificateNotYetValid:
				case NSURLError.NSURLErrorServerCertificateHasUnknownRoot:
				case NSURLError.NSURLErrorServerCertificateUntrusted:
				case NSURLError.NSURLErrorServerCertificateHasBadDate:
				case NSURLError.NSURLErrorSecureConnectionFailed:
					return WebError.SslError;

				default:
					break;
			}

			// Just shove known ranges into UnknownError
			if (nsError != NSURLError.NSURLErrorUnknown && nsError < 0)
			{
				return WebError.UnknownError;
			}
			else if (request.Error == NoDns || 
				request.Error.StartsWith(NoDnsPre) || 
				request.Error.StartsWith(DnsTimeoutPre) || 
				request.Error.StartsWith(DnsAndroidPre))
			{
				return WebError.NoDns;
			}
			else if (request.Error == NoInternet || 
					request.Error == NoInternet2 || 
					request.Error == NoInternet3 ||
					request.Error.StartsWith(NoInternetAndroid))
			{
				return WebError.NoInternet;
			}
			else if (request.Error == ClientTimeout || 
				request.Error.StartsWith(ClientTimeoutAndroid))
			{
				return WebError.Timeout;
			}
			else if (request.Error == ConnectionLost)
			{
				return WebError.NetworkingError;
			}
				
			// Can't specify other errors back from Unity

			return WebError.UnknownError;
		}
		
		private Action<IWebRequest> rewriteHook;
		
		private bool disposed;
		private float sentTime;

		private bool holdCompletion;
		private static readonly Regex statusRegex = new Regex("HTTP.* ([0-9]+)");
		
		bool sent;
		int maxRetries;
		
		ThreadDispatcherBase threadDispatcher;
		
		private UnityWebRequestWrapper request;

		internal const string ClientTimeout = "timeout exceeded";
		internal const string ClientTimeoutAndroid = "java.net.SocketTimeoutException:";
		internal const string CorruptResponse = "corrupt response";
		internal const string ApiError = "api error";
		internal const string NoInternet = "No internet connection found.";
		internal const string NoInternet2 = "The Internet connection appears to be offline.";
		internal const string NoInternet3 = "Network is unreachable";
		internal const string NoInternetAndroid = "java.net.NoRouteToHostException:";
		internal const string NoDnsPre = "Could not resolve host:";
		internal const string NoDns = "A server with the specified hostname could not be found.";
		internal const string DnsTimeoutPre = "Resolving host timed out:";
		internal const string DnsAndroidPre = "java.net.UnknownHostException:";
		internal const string ConnectionLost = "The network connection was lost.";
		internal const string SslHandshakeErrorIos = "An SSL error has occurred and a secure connection to the server cannot be made.";
		internal const string SslHandshakeErrorAndroid1 = "javax.net.ssl.SSLHandshakeException:";
		internal const string SslHandshakeErrorAndroid2 = "javax.net.ssl.SSLException: SSL handshake";
	}}
