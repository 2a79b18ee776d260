using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Core.Net.WWWImplementation
{
    /// <summary>
    /// Web request implementation based on Unity's WWW API.
    /// </summary>
    public class UnityWebRequest : IWebRequest, IDisposable
    {
        // Error strings received from the Unity network API
        internal const string ClientTimeout = "timeout exceeded";
        /// <summary>
        /// Each string is matched against the platform error text: exact constants use equality,
        /// constants ending in a colon or named Pre are prefixes matched with StartsWith.
        /// </summary>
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

        private const string HttpMethodOverrideHeader = "X-HTTP-Method-Override";

        private WWWWrapper request = null;
        private bool disposed = false;
        private float sentTime;
        private Action<IWebRequest> rewriteHook;
        private bool sent;
        private int maxRetries;
        private ThreadDispatcherBase threadDispatcher;
        private bool holdCompletion;

        public UnityWebRequest(Action<IWebRequest> rewriteHook, NetSettings settings, ThreadDispatcherBase threadDispatcher = null)
        {
            this.rewriteHook = rewriteHook;
            TimeoutTimeSpan = settings.DefaultTimeoutTimeSpan;
            ProgressTimeoutTimeSpan = settings.DefaultProgressTimeoutTimeSpan;
            this.threadDispatcher = threadDispatcher;
            Headers = new Dictionary<string, string>();
            sent = false;
            maxRetries = settings.MaxInternalErrorRetries;
        }

        public event EventHandler<WebRequestEventArgs> OnError;
        public event EventHandler<WebRequestEventArgs> OnSuccess;
        public event EventHandler<WebRequestEventArgs> OnRequestStarted;

        [Obsolete("Deprecated in favor of OnInternalWebError")]
        public event EventHandler<WebRequestEventArgs> OnConnectionLost;

        public event EventHandler<InternalWebErrorEventArgs> OnInternalWebError;

        public string Url { get; set; }

        public WebMethod Method { get; set; }

        public float Timeout
        {
            get
            {
                return (float)TimeoutTimeSpan.TotalSeconds;
            }
            set
            {
                TimeoutTimeSpan = TimeSpan.FromSeconds(value);
            }
        }

        public TimeSpan TimeoutTimeSpan { get; set; }

        public float ProgressTimeout
        {
            get
            {
                return (float)ProgressTimeoutTimeSpan.TotalSeconds;
            }
            set
            {
                ProgressTimeoutTimeSpan = TimeSpan.FromSeconds(value);
            }
        }

        public TimeSpan ProgressTimeoutTimeSpan { get; set; }

        public Dictionary<string, string> Headers { get; private set; }

        public float Progress
        {
            get
            {
                return WWW == null ? 0 : WWW.progress;
            }
        }

        public float UploadProgress
        {
            get
            {
                return WWW == null ? 0 : WWW.uploadProgress;
            }
        }

        public float Age
        {
            get
            {
                return (float)AgeTimeSpan.TotalSeconds;
            }
        }

        public TimeSpan AgeTimeSpan
        {
            get
            {
                return TimeSpan.FromSeconds(UnityEngine.Time.realtimeSinceStartup - sentTime);
            }
        }

        public byte[] Bytes { get; set; }

        public string Text
        {
            get
            {
                return Bytes == null ? null : Encoding.UTF8.GetString(Bytes);
            }
            set
            {
                Bytes = Encoding.UTF8.GetBytes(value);
            }
        }

        public WWWWrapper WWW
        {
            get
            {
                return request;
            }
        }

        public bool HoldCompletion
        {
            get
            {
                return holdCompletion;
            }

            set
            {
                holdCompletion = value;
                if (WWW != null)
                {
                    WWW.HoldCompletion = value;
                }
            }
        }

        public Task<WebResult> Send()
        {
            sent = true;
            if (rewriteHook != null)
            {
                rewriteHook(this);
            }

            // Set HttpMethodOverrideHeader when needed. If the call is a plain GET (Bytes == null, Headers.Count == 0 and Method == WebMethod.GET)
            // don't set the method header so the runtime selects the GET operation.
            bool useGetRequest = false;
            // A request counts as a plain GET only when it has no payload, no headers and the GET
            // method; anything else is sent with a payload and the override header, even a GET
            // that has headers.
            if (Bytes == null && Headers.Count == 0 && Method == WebMethod.Get)
            {
                // Setup payload for GET; this setting prevents the request from trying to use POST.
                useGetRequest = true;
            }
            else if (!Headers.ContainsKey(HttpMethodOverrideHeader))
            {
                // Special headers and payload for web methods other than GET.
                Headers[HttpMethodOverrideHeader] = Method.ToString().ToUpperInvariant();
                // This inner check is reached only for non-plain requests, so a GET with headers
                // keeps a null payload while every other method gets the two-byte body.
                if (Method != WebMethod.Get && Bytes == null)
                {
                    // If this method requires a payload but none is present, set an empty JSON object (for the APIs).
                    Bytes = Encoding.UTF8.GetBytes("{}");
                }
            }

            // The send time is taken before any retry, so AgeTimeSpan and the overall timeout
            // cover all attempts together, not each attempt alone.
            sentTime = UnityEngine.Time.realtimeSinceStartup;

            // Adds the flag once; a URL that already has a query string gets it after an
            // ampersand, for example "a?x=1" becomes "a?x=1&$http-200=true".
            if (Url.Contains("api.wellezo.com") && !Url.Contains("$http-200"))
            {
                bool hasQueryStringAlready = Url.Contains("?");
                Url += (hasQueryStringAlready ? "&" : "?") + "$http-200=true";
            }

            Uri filteredUrl;
            try
            {
                // An unparsable URL leaves filteredUrl null, and the private Send then throws on
                // filteredUrl.ToString() before any task result is set.
                filteredUrl = new Uri(Url);
            }
            catch (Exception)
            {
                filteredUrl = null;
            }

            // Listeners run synchronously before the first attempt is created, so anything they
            // change on this request is seen by that attempt.
            if (OnRequestStarted != null)
            {
                OnRequestStarted.Invoke(this, new WebRequestEventArgs(null, this));
            }

            var apiTask = new TaskCompletionSource<WebResult>();

            // It seems the runtime treats payload as an upload even if the request configured as a GET.
            Send(apiTask, filteredUrl, useGetRequest, maxRetries);

            return apiTask.Task;
        }

        /**
         * tries to send an HTTP web request to the remote service. If possible, retries the request if a low-level
         * network error occurred. (Retries only limited times.)
         * 
         * Errors in this method are terminal and cause the web request to fault. If a issue arises, which may merit a
         * retry, this method calls itself again, immediately starting a new request.
         * 
         * @param src - source task for the result of this operation.
         * @param filteredUrl - parsed URL to send the request to.
         * @param useGetRequest - whether to send the request without payload and headers.
         * @param retries - number of retries left. Low level error retries are limited by NetSettings.
         */
        private void Send(TaskCompletionSource<WebResult> src, Uri filteredUrl, bool useGetRequest, int retries)
        {
            if (useGetRequest)
            {
                // For this path the raw Url string is passed instead of the Uri form, so the text
                // reaches WWW exactly as built rather than as Uri renders it.
                if (filteredUrl.ToString().Contains("api.wellezo.com/guilds/v2/app/"))
                {
                    request = new WWWWrapper(Url);
                }
                else
                {
                    request = new WWWWrapper(filteredUrl.ToString());
                }
                request.HoldCompletion = HoldCompletion;
            }
            else
            {
                if (filteredUrl.ToString().Contains("api.wellezo.com/guilds/v2/app/"))
                {
                    request = new WWWWrapper(Url, Bytes, Headers);
                }
                else
                {
                    request = new WWWWrapper(filteredUrl.ToString(), Bytes, Headers);
                }
                request.HoldCompletion = HoldCompletion;
            }

            // Checked on every attempt, including retries: once the total age reaches the timeout
            // the request ends as Timeout instead of starting again. A zero timeout turns this
            // check off.
            if (TimeoutTimeSpan != TimeSpan.Zero && AgeTimeSpan >= TimeoutTimeSpan)
            {
                src.SetResult(new WebResult(this, null, true, WebError.Timeout, "Request timed out after " + TimeoutTimeSpan, null, null));
                return;
            }

            // Abort the request when it makes no progress for this long; the overall timeout is handled by the callback below.
            request.ProgressTimeout = (float)ProgressTimeoutTimeSpan.TotalSeconds;

            // The callback deadline is the time left of the overall budget, for example a 30
            // second timeout after 12 seconds of retries leaves 18 seconds for this attempt.
            request.Run().CallbackWithTimeout(delegate(Task<bool> task, bool timedOut)
            {
                try
                {
                    // Interpret the task result.
                    WebResult result = null;
                    if (task.IsFaulted)
                    {
                        // A fault sets the exception directly and leaves result null, so neither
                        // OnError nor OnSuccess is raised for it.
                        src.SetException(task.Exception.InnerException);
                    }
                    else if (task.IsCanceled)
                    {
                        result = new WebResult(this, null, true, WebError.Canceled, "Request canceled.", null, null);
                    }
                    else if (timedOut)
                    {
                        result = new WebResult(this, null, true, WebError.Timeout, "Request timed out after " + TimeoutTimeSpan, null, null);
                    }
                    else if (!task.Result)
                    {
                        result = new WebResult(this, null, true, WebError.ProgressTimeout, "Request made no progress for " + ProgressTimeoutTimeSpan + " and timed out.", null, null);
                    }
                    else if (request != null && IsRetryableLowLevelNetworkError(request.error))
                    {
                        // The obsolete event is still raised, but only for the exact
                        // ConnectionLost text, while OnInternalWebError is raised for every
                        // retryable low-level error.
                        if (OnConnectionLost != null && request.error == ConnectionLost)
                        {
                            OnConnectionLost(this, new WebRequestEventArgs(null, this));
                        }

                        if (OnInternalWebError != null)
                        {
                            OnInternalWebError(this, new InternalWebErrorEventArgs(this, request.error, retries > 0));
                        }

                        // Record the low level error in case we want to fault instead of retrying again.
                        string error = request.error;
                        // Error text and classification are read before Dispose and the null
                        // assignment below, since the retry replaces request.
                        WebError fallbackResult = GetWebError(request);

                        // Dispose the request before trying again.
                        request.Dispose();
                        request = null;
                        if (retries > 0)
                        {
                            // The retry result is delivered by the nested call into the same src,
                            // so result stays null here and no event is raised at this level.
                            Send(src, filteredUrl, useGetRequest, retries - 1);
                        }
                        else
                        {
                            result = new WebResult(this, null, true, fallbackResult, "Gave up retrying after low-level network error: " + error, null, null);
                        }
                    }
                    else
                    {
                        result = GetResult(request);
                    }

                    // Set the task result and stop.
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
            }, TimeoutTimeSpan - AgeTimeSpan, threadDispatcher);
        }

        /// <summary>
        /// Greedy match keeps the last number on the line, for example "HTTP/1.1 404 Not Found"
        /// gives 404.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex statusRegex = new System.Text.RegularExpressions.Regex("HTTP.* ([0-9]+)");

        private WebResult GetResult(WWWWrapper www)
        {
            Dictionary<string, string> headers;
            int httpStatus = 0;
            string text = null;
            byte[] bytes = null;

            // Replies from this host are a wrapper object holding statusCode, headers and data;
            // the real status comes from the body, not the transport.
            if (www.error == null && Url.Contains("api.wellezo.com"))
            {
                Dictionary<string, object> service = Json.Deserialize(www.text) as Dictionary<string, object>;

                if (service != null)
                {
                    // A missing statusCode reads as 0, which later counts as neither success
                    // status nor error status.
                    httpStatus = CollectionsUtil.GetInt(service, "statusCode", 0);
                    headers = CollectionsUtil.GetDictionaryOrDefault<string>(service, "headers");

                    // The service may deliver data as an already serialized string.
                    // Therefore, when reading data, we need to take care not to serialize strings again.
                    object dataObject = CollectionsUtil.GetObject(service, "data", null);
                    if (dataObject is string)
                    {
                        text = (string)dataObject;
                    }
                    else
                    {
                        // Non-string data is serialized back to JSON so text always holds the
                        // payload as a JSON string; string data is used as is to avoid quoting it
                        // twice.
                        text = Json.Serialize(dataObject);
                    }
                }
                else
                {
                    headers = new Dictionary<string, string>(0);
                    ZLogger.Log<UnityWebRequest>.Error("Could not deserialize Wellezo service to JSON. Will set HTTP status code to 500.\n{0}", www.text);
                    // An unparsable wrapper body becomes status 500, which is at least 400 and so
                    // turns the result into a Status error below.
                    httpStatus = 500;
                }
            }
            else
            {
                // Note: because of limitations of the platform APIs we are handed http headers which are converted to a string name and a
                // corresponding string value.  The trouble is that we only really can expect to parse some headers so we need to handled all
                // of the expected headers or manual parse a header into the correct type
                string status;
                if (www.responseHeaders.TryGetValue("STATUS", out status))
                {
                    Match match = statusRegex.Match(status);
                    if (match.Success && match.Groups.Count >= 1 && match.Groups[1].Success)
                    {
                        status = match.Groups[1].Value;
                    }

                    if (status != null)
                    {
                        int.TryParse(status, out httpStatus);
                    }
                }
                else if (!string.IsNullOrEmpty(request.error) && request.error.Length > 4 && request.error[3] == ':')
                {
                    int.TryParse(request.error.Substring(0, 3), out httpStatus);
                }

                headers = www.responseHeaders;
                if (www.error == null)
                {
                    text = www.text;
                    bytes = www.bytes;
                }
            }

            // None if there was no error, an error type otherwise
            WebError error = GetWebError(request);
            // An HTTP status overrides the classification only when it is nonzero and not 200; a
            // None error with status below 400 stays a success.
            if (error == WebError.UnknownError || httpStatus >= 400)
            {
                if (httpStatus != 200 && httpStatus != 0)
                {
                    error = WebError.Status;
                }
            }

            // Only 502, 503 and 504 among statuses are retryable; 500 and 4xx are not.
            bool retryable = httpStatus == 502 || httpStatus == 503 || httpStatus == 504 || error == WebError.NoDns || error == WebError.NoInternet || error == WebError.NetworkingError || error == WebError.Timeout || error == WebError.ProgressTimeout;
            var httpResponse = new BasicWebResponse(httpStatus, text, bytes, headers);
            if (error == WebError.None)
            {
                return new WebResult(this, httpResponse);
            }

            // The platform error text is passed as the message and may be null when the error
            // comes only from the HTTP status.
            return new WebResult(this, httpResponse, retryable, error, request.error, null, null);
        }


        //
        // All this is to make the IDisposable pattern work.
        //

        public void Dispose()
        {
            Dispose(true);

            // Suppress finalization of this disposed instance.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Dispose managed state
                    if (request != null)
                    {
                        request.Dispose();
                        request = null;
                    }
                }

                disposed = true;
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            if (Bytes != null)
            {
                sb.AppendFormat("{0} {1}" + "  Payload: {2}" + "\n", Method, Url, System.Text.Encoding.UTF8.GetString(Bytes));
            }
            else
            {
                sb.AppendFormat("{0} {1}" + "\n", Method, Url);
            }

            foreach (var kvp in Headers)
            {
                sb.AppendFormat("request.header: {0} = {1}" + "\n", kvp.Key, kvp.Value);
            }

            return sb.ToString();
        }

        public bool HasSent()
        {
            return sent;
        }

        private static bool IsRetryableLowLevelNetworkError(string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                return false;
            }

            // Transient network errors that normally would be encountered during development and testing.
            NSURLError nsError = ParseiOSErrorCodeFromErrorString(error);
            // Strings with no numeric code before a comma fall back to exact text matches for iOS
            // and prefix matches for Android.
            if (nsError == NSURLError.NSURLErrorUnknown)
            {
                // Not an NSURLError code; fall back to the known error strings.
                return error == ConnectionLost || error == SslHandshakeErrorIos
                    || error.StartsWith(SslHandshakeErrorAndroid1) || error.StartsWith(SslHandshakeErrorAndroid2);
            }
            
            switch (nsError)
            {
                // using this switch is safer because it doesn't mandate definition of a quantity of NSURLError codes which need covering
                case NSURLError.NSURLErrorUserAuthenticationRequired:
                case NSURLError.NSURLErrorUserCancelledAuthentication:
                case NSURLError.NSURLErrorNotConnectedToInternet:
                case NSURLError.NSURLErrorResourceUnavailable:
                case NSURLError.NSURLErrorDNSLookupFailed:
                case NSURLError.NSURLErrorNetworkConnectionLost:
                case NSURLError.NSURLErrorCannotConnectToHost:
                case NSURLError.NSURLErrorCannotFindHost:
                case NSURLError.NSURLErrorClientCertificateRejected:
                case NSURLError.NSURLErrorServerCertificateNotYetValid:
                case NSURLError.NSURLErrorServerCertificateHasUnknownRoot:
                case NSURLError.NSURLErrorServerCertificateUntrusted:
                case NSURLError.NSURLErrorServerCertificateHasBadDate:
                case NSURLError.NSURLErrorSecureConnectionFailed:
                return true;
            }

            return false;
        }

        /**
         * iOS errors may be passed back encoded in strings which deliver the NSURLError enum value as an integer
         * followed by the native description of the error.
         */
        private static NSURLError ParseiOSErrorCodeFromErrorString(string error)
        {
            int errorCode = 0;
            // Splits at the first comma only, so a description containing commas stays whole in
            // the second token.
            string[] tokens = error.Split(new char[]{ ',' }, 2);
            // A string with no comma or a non-numeric first token gives NSURLErrorUnknown, which
            // callers treat as not a code.
            if (tokens.Length >= 2 && int.TryParse(tokens[0], out errorCode))
            {
                return (NSURLError)errorCode;
            }
            return NSURLError.NSURLErrorUnknown;
        }

        private static WebError GetWebError(WWWWrapper request)
        {
            if (string.IsNullOrEmpty(request.error))
            {
                return WebError.None;
            }

            // Iff the native errors string is actually the native platform error code key (NSURLError on iOS).
            NSURLError nsError = ParseiOSErrorCodeFromErrorString(request.error);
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

                case NSURLError.NSURLErrorClientCertificateRejected:
                case NSURLError.NSURLErrorServerCertificateNotYetValid:
                case NSURLError.NSURLErrorServerCertificateHasUnknownRoot:
                case NSURLError.NSURLErrorServerCertificateUntrusted:
                case NSURLError.NSURLErrorServerCertificateHasBadDate:
                case NSURLError.NSURLErrorSecureConnectionFailed:
                return WebError.SslError;

                default:
                // Codes that parse but are not listed here are classified by sign: negative values
                // are UnknownError, others fall through to string matching.
                if (nsError != NSURLError.NSURLErrorUnknown && (int)nsError < 0)
                {
                    return WebError.UnknownError; // Fallback for error driven by NSURLError, but not otherwise covered.
                }
                else
                {
                    // Legacy detection by strings.
                    if (request.error == NoDns || request.error.StartsWith(NoDnsPre) || request.error.StartsWith(DnsTimeoutPre) || request.error.StartsWith(DnsAndroidPre))
                    {
                        return WebError.NoDns;
                    }

                    if (request.error == NoInternet || request.error == NoInternet2 || request.error == NoInternet3 || request.error.StartsWith(NoInternetAndroid))
                    {
                        return WebError.NoInternet;
                    }

                    if (request.error == ClientTimeout || request.error.StartsWith(ClientTimeoutAndroid))
                    {
                        return WebError.Timeout;
                    }

                    // Exact match only; this text is also retryable, so it usually reaches here
                    // only after the retries are used up.
                    if (request.error == ConnectionLost)
                    {
                        return WebError.NetworkingError;
                    }

                    return WebError.UnknownError;
                }
            }
        }
    }
}
