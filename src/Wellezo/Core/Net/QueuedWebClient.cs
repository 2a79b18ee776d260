/*
 * Wraps another IWebClient so that its requests go through a FIFO queue, with at most
 * MaxConcurrentRequests in flight and nothing sent while the network status is offline.
 * CreateRequest wraps each inner request in a QueuedRequest, and calling Send on that wrapper
 * enqueues it. PumpQueue dequeues and sends while slots are free, and each finished send calls
 * CompleteRequest, which frees its slot and pumps again. Queued delayed requests are callbacks
 * that are invoked instead of sent and take no slot. When offline, the queue waits up to
 * WebQueueWaitForInternetTimeoutTimeSpan for the status to return and otherwise fails every queued
 * item.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Core.Net
{
    /// <summary>
    /// Web client which queues requests if there are too many active concurrent requests(defined by MaxConcurrentRequests),
    /// or if there is no internet presently
    /// </summary>
    public class QueuedWebClient : IWebClient
    {
        /// <summary>
        /// Items waiting to be sent, in the order Send or QueueDelayedRequest was called.
        /// </summary>
        Queue<RequestQueueItem> requestQueue = new Queue<RequestQueueItem>();
        /// <summary>
        /// Number of sends started by PumpQueue and not yet ended by CompleteRequest. Delayed
        /// requests are not counted.
        /// </summary>
        int activeRequests = 0;
        /// <summary>
        /// Set while a wait for internet is pending, so later pumps while offline do not start a
        /// second wait.
        /// </summary>
        bool waitingForInternet = false;
        /// <summary>
        /// Re-entrancy guard. A send that completes synchronously calls CompleteRequest, and so
        /// PumpQueue, from inside the pump loop. The guard makes that nested call return at once
        /// and leaves the outer loop to continue.
        /// </summary>
        bool pumpingQueue = false;
        bool disposed = false;
        readonly INetStatus netStatus;
        readonly NetSettings settings;
        readonly IWebClient wrappedClient;
        readonly ThreadDispatcherBase threadDispatcher;
        
        public QueuedWebClient(IWebClient wrappedClient, INetStatus netStatus, NetSettings settings, ThreadDispatcherBase threadDispatcher = null)
        {
            this.threadDispatcher = threadDispatcher;
            this.netStatus = netStatus;
            this.settings = settings;
            this.wrappedClient = wrappedClient;
        }

        /// <summary>
        /// indicates whether or not we have active slots avaliable for this webclient
        ///  as well as whether we have internet, if true, then no new requests should be queued
        /// </summary>
        public bool IsClearAndOnline
        {
            get
            {
                // Example: with MaxConcurrentRequests 4 and 4 sends active this is false, and
                // queued items wait until CompleteRequest brings the count down to 3.
                return (activeRequests < settings.MaxConcurrentRequests) && netStatus.IsOnline;
            }
        }

        /// <summary>
        /// Delegate that that performs manipulations on URLs that made using query strings with the
        /// WebClientUtil instance. This allows for common manipulation of queries, usually for OAuth
        /// purposes. Because every underlying implementation has different purposes and identities, only
        /// the final class has meaningful access to the query.
        ///
        /// See IWebRequest.RewriteQueryWith()
        /// </summary>
        public Action<IWebRequest> RewriteHook
        {
            get
            {
                return wrappedClient.RewriteHook;
            }
            set
            {
                wrappedClient.RewriteHook = value;
            }
        }

        public event EventHandler<WebRequestEventArgs> OnRequestStarted;
        public event EventHandler<WebRequestEventArgs> OnError;
        public event EventHandler<WebRequestEventArgs> OnSuccess;

        /// <summary>
        /// Whether or not requests using this client should hold
        ///   succes/error notifications. Great for tests
        /// </summary>
        public bool HoldCompletion { get; set; }

        public IWebRequest CreateRequest(string url, Dictionary<string, string> parameters)
        {
            IWebRequest webRequest = wrappedClient.CreateRequest(url, parameters);
            // HoldCompletion is copied when the request is created, so changing it on the client
            // later does not affect requests already made.
            webRequest.HoldCompletion = this.HoldCompletion;
            // The request is only wrapped here. Nothing is queued until Send is called on the
            // returned QueuedRequest.
            return this.AddEventHandlers(new QueuedRequest(this, webRequest));
        }

        public IWebRequest CreateRequest(WebMethod method, string url, byte[] payload)
        {
            IWebRequest webRequest = wrappedClient.CreateRequest(method, url, payload);
            webRequest.HoldCompletion = this.HoldCompletion;
            return this.AddEventHandlers(new QueuedRequest(this, webRequest));
        }

        private QueuedRequest AddEventHandlers(QueuedRequest request)
        {
            // Each handler unsubscribes itself the first time it fires. A request therefore
            // forwards at most one error, one success and one start event to this client's events,
            // with the client as sender.
            EventHandler<WebRequestEventArgs> errHandler = null;
            errHandler = (sender, requestArgs) =>
            {
                request.OnError -= errHandler;
                if (OnError != null)
                {
                    OnError(this, requestArgs);
                }
            };

            request.OnError += errHandler;

            EventHandler<WebRequestEventArgs> successHandler = null;
            successHandler = (sender, requestArgs) =>
            {
                request.OnSuccess -= successHandler;
                if (OnSuccess != null)
                {
                    OnSuccess(this, requestArgs);
                }
            };
            request.OnSuccess += successHandler;

            EventHandler<WebRequestEventArgs> startedHandler = null;
            startedHandler = (sender, requestArgs) =>
            {
                request.OnRequestStarted -= startedHandler;
                if (OnRequestStarted != null)
                {
                    OnRequestStarted(this, requestArgs);
                }
            };
            request.OnRequestStarted += startedHandler;
            return request;
        }

        public void QueueDelayedRequest(DelayedWebRequest requestFunc)
        {
            // Delayed requests keep their place in the queue alongside normal ones, but they are
            // run as callbacks when their turn comes.
            ScheduleRequest(new RequestQueueItem(requestFunc));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // Dispose of managed resources
            if (disposing)
            {
                // Only queued items are failed; sends already in flight are left to finish.
                PurgeRequests("The QueuedWebClient is being disposed.");
            }

            disposed = true;
        }

        private void PurgeRequests(string message)
        {
            // Each item is failed rather than dropped. A waiting Send task completes with an error
            // result, and a delayed request callback gets true.
            while (requestQueue.Count > 0)
            {
                RequestQueueItem item = requestQueue.Dequeue();
                item.FailRequest("Purging all web requests: " + message);
            }
        }

        private void ScheduleRequest(RequestQueueItem queueItem)
        {
            requestQueue.Enqueue(queueItem);
            PumpQueue();
        }

        private void PumpQueue()
        {
            // A nested call from inside the send loop returns here; see pumpingQueue.
            if (pumpingQueue)
            {
                return;
            }

            if (!netStatus.IsOnline)
            {
                if (!waitingForInternet)
                {
                    // A zero wait timeout means queued work fails at once while offline instead of
                    // waiting.
                    if (settings.WebQueueWaitForInternetTimeoutTimeSpan != TimeSpan.Zero)
                    {
                        waitingForInternet = true;
                        netStatus.WaitUntilOnline().CallbackWithTimeout((task, timedOut) =>
                        {
                            // Cleared first, so that the PumpQueue below or a later one can start
                            // a new wait if the status drops again.
                            waitingForInternet = false;

                            // The timed-out flag is not used; the current status decides. If back
                            // online, the queue is pumped. If still offline, everything queued is
                            // failed, including items added during the wait.
                            if (netStatus.IsOnline)
                            {
                                PumpQueue();
                            }
                            else
                            {
                                PurgeRequests("No Internet connection after " + settings.WebQueueWaitForInternetTimeoutTimeSpan);
                            }
                        }, settings.WebQueueWaitForInternetTimeoutTimeSpan, threadDispatcher);
                    }
                    else
                    {
                        PurgeRequests("No Internet connection, failing immediately.");
                    }
                }
                // Returning while a wait is pending leaves new items in the queue for the wait's
                // callback to handle.
                return;
            }

            try
            {
                pumpingQueue = true;
                // IsClearAndOnline is checked on each pass, so the loop stops as soon as every
                // slot is taken or the status goes offline.
                while (IsClearAndOnline && requestQueue.Count > 0)
                {
                    RequestQueueItem queueItem = requestQueue.Dequeue();
                    // A delayed item runs its callback here and returns null, so it neither takes
                    // a slot nor is sent.
                    QueuedRequest request = queueItem.GetRequestOrRun();
                    if (request != null)
                    {
                        // The slot is counted before sending, because DoActualSend may finish and
                        // call CompleteRequest before it returns.
                        activeRequests++;
                        request.DoActualSend();
                    }
                }
            }
            finally
            {
                // Reset in finally, so an exception thrown by a send cannot leave the guard set
                // and block later pumps.
                pumpingQueue = false;
            }
        }

        private void CompleteRequest()
        {
            // Called once per DoActualSend to match the increment in PumpQueue, then pumps to fill
            // the freed slot.
            activeRequests--;
            PumpQueue();
        }

        /// <summary>
        /// Wrapper handed to callers. Property access passes straight through to the inner request,
        /// while Send goes through the queue and the result arrives through sendTaskSrc, which is
        /// the same task on every call.
        /// </summary>
        public class QueuedRequest : IWebRequest
        {
            private readonly QueuedWebClient webClient;
            /// <summary>
            /// Completed either by the forwarded inner result or by the error result from Fail.
            /// Send returns its task in both cases.
            /// </summary>
            private readonly TaskCompletionSource<WebResult> sendTaskSrc;
            private bool failed = false;
            public event EventHandler<WebRequestEventArgs> OnRequestStarted;
            public event EventHandler<WebRequestEventArgs> OnError;
            public event EventHandler<WebRequestEventArgs> OnSuccess;

            public QueuedRequest(QueuedWebClient webClient, IWebRequest request)
            {
                WrappedRequest = request;
                this.webClient = webClient;
                sendTaskSrc = new TaskCompletionSource<WebResult>();
                // Inner request events are raised again with this wrapper as sender and as the
                // result's request. Dispose removes these handlers.
                request.OnRequestStarted += HandleOnRequestStarted;
                request.OnSuccess += HandleOnSuccess;
                request.OnError += HandleOnError;
            }

            public IWebRequest WrappedRequest { get; private set; }

            public bool HoldCompletion
            {
                get { return WrappedRequest.HoldCompletion; }
                set { WrappedRequest.HoldCompletion = value; }
            }

            public string Url
            {
                get { return WrappedRequest.Url; }
                set { WrappedRequest.Url = value; }
            }

            public WebMethod Method
            {
                get { return WrappedRequest.Method; }
                set { WrappedRequest.Method = value; }
            }

            public Dictionary<string, string> Headers
            {
                get { return WrappedRequest.Headers; }
            }

            public float Age
            {
                get { return (float)WrappedRequest.AgeTimeSpan.TotalSeconds; }
            }

            public TimeSpan AgeTimeSpan
            {
                get { return WrappedRequest.AgeTimeSpan; }
            }

            public float Timeout
            {
                get { return (float)WrappedRequest.TimeoutTimeSpan.TotalSeconds; }
                set { WrappedRequest.TimeoutTimeSpan = TimeSpan.FromSeconds(value); }
            }

            public TimeSpan TimeoutTimeSpan
            {
                get { return WrappedRequest.TimeoutTimeSpan; }
                set { WrappedRequest.TimeoutTimeSpan = value; }
            }

            public float ProgressTimeout
            {
                get { return (float)WrappedRequest.ProgressTimeoutTimeSpan.TotalSeconds; }
                set { WrappedRequest.ProgressTimeoutTimeSpan = TimeSpan.FromSeconds(value); }
            }

            public TimeSpan ProgressTimeoutTimeSpan
            {
                get { return WrappedRequest.ProgressTimeoutTimeSpan; }
                set { WrappedRequest.ProgressTimeoutTimeSpan = value; }
            }

            public byte[] Bytes
            {
                get { return WrappedRequest.Bytes; }
                set { WrappedRequest.Bytes = value; }
            }

            public string Text
            {
                get { return WrappedRequest.Text; }
                set { WrappedRequest.Text = value; }
            }

            public float Progress
            {
                get { return WrappedRequest.Progress; }
            }

            public float UploadProgress
            {
                get { return WrappedRequest.UploadProgress; }
            }

            public Task<WebResult> Send()
            {
                // sendTaskSrc will be set to the result when the queued request is completed
                if (!failed)
                {
                    // A failed request is not queued again; the returned task already holds the
                    // error result.
                    webClient.ScheduleRequest(new RequestQueueItem(this));
                }

                return sendTaskSrc.Task;
            }

            public void DoActualSend()
            {
                // The request was failed after it was queued, so it is not sent. CompleteRequest
                // still runs to release the slot that PumpQueue counted for it.
                if (failed)
                {
                    webClient.CompleteRequest();
                    return;
                }

                // The inner send's outcome is passed into sendTaskSrc through
                // CallbackOrForwardErrors, with a successful result rewrapped by WrapResult so
                // that it refers to this QueuedRequest.
                var task = WrappedRequest.Send().CallbackOrForwardErrors(sendTaskSrc, task1 =>
                {
                    return WrapResult(task1.Result);
                });

                task.Callback(task1 =>
                {
                    // Frees the concurrency slot and pumps the queue once the forwarding step is
                    // done.
                    webClient.CompleteRequest();
                });
            }

            public void Dispose()
            {
                WrappedRequest.OnRequestStarted -= HandleOnRequestStarted;
                WrappedRequest.OnSuccess -= HandleOnSuccess;
                WrappedRequest.OnError -= HandleOnError;
                WrappedRequest.Dispose();
            }

            public bool HasSent()
            {
                return WrappedRequest.HasSent();
            }

            public void Fail(string message)
            {
                // A request whose inner send has already started is left to finish normally and is
                // not failed.
                if (WrappedRequest.HasSent())
                {
                    return;
                }

                failed = true;
                // The error result is marked retryable (third argument true) and carries
                // WebError.UnknownError and the given message.
                sendTaskSrc.SetResult(new WebResult(this, null, true, WebError.UnknownError, message, null, null));
            }

            public override string ToString()
            {
                return WrappedRequest.ToString();
            }

            private void HandleOnRequestStarted(object sender, WebRequestEventArgs e)
            {
                if (OnRequestStarted != null)
                {
                    OnRequestStarted(this, new WebRequestEventArgs(ResultHelper.DropErrors<WebResult>(WrapResult(e.Result)), this));
                }
            }

            private void HandleOnSuccess(object sender, WebRequestEventArgs e)
            {
                if (OnSuccess != null)
                {
                    OnSuccess(this, new WebRequestEventArgs(ResultHelper.DropErrors<WebResult>(WrapResult(e.Result)), this));
                }
            }

            private void HandleOnError(object sender, WebRequestEventArgs e)
            {
                if (OnError != null)
                {
                    OnError(this, new WebRequestEventArgs(ResultHelper.DropErrors<WebResult>(WrapResult(e.Result)), this));
                }
            }

            /// <summary>
            /// Rebuilds the result with this wrapper as its request. It keeps the response and, on
            /// failure, the retry flag and error details; a null result stays null.
            /// </summary>
            private WebResult WrapResult(WebResult origResult)
            {
                if (origResult != null)
                {
                    if (origResult.IsSuccessful)
                    {
                        return new WebResult(this, origResult.Response);
                    }
                    else
                    {
                        return new WebResult(this, origResult.Response, origResult.IsRetryable, origResult.ErrorInfo.Error.ErrorType,
                            origResult.ErrorInfo.Message, origResult.ErrorInfo.InnerError, origResult.ErrorInfo.Exception);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// One queue entry: either a QueuedRequest to send or a DelayedWebRequest callback, told
        /// apart by delayedRequest.
        /// </summary>
        private class RequestQueueItem
        {
            private QueuedRequest request;
            private DelayedWebRequest requestFunc;
            private bool delayedRequest;

            public RequestQueueItem(QueuedRequest request)
            {
                this.request = request;
                this.delayedRequest = false;
            }

            public RequestQueueItem(DelayedWebRequest requestFunc)
            {
                this.requestFunc = requestFunc;
                this.delayedRequest = true;
            }

            // Returns a QueuedRequest if it's time to process the request, or
            // runs a delayed web request function to create a live request and returns null.
            public QueuedRequest GetRequestOrRun()
            {
                if (delayedRequest)
                {
                    // The callback gets false when its turn comes to run, and true from
                    // FailRequest when the queue is purged.
                    requestFunc(false);
                    return null;
                }
                else
                {
                    return request;
                }
            }

            // Respond to the callers like the HTTP request failed, to allow
            // the callers to potentially reenqueue the request.
            public void FailRequest(string message)
            {
                if (delayedRequest)
                {
                    requestFunc(true);
                }
                else
                {
                    // Fail does nothing if the inner request has already been sent.
                    request.Fail(message);
                }
            }
        }
    }
}
