/*
 * Holds a queued DAPI call as a `DapiCallV2` (method name, arguments, category, callback and retry
 * counters), and a tracking subclass that retries failed calls. In `Update`, the subclass fills
 * missing `zid` and `primaryZid` arguments from the client's current session and the anonymous
 * session. `CanSendNow` holds the call back until its retry time passes and both client and call
 * have a player identity. Responses reach an interceptor that resubmits the same object on error,
 * with a growing delay, before the caller's callback sees a response.
 */
using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin
{
    public class DapiCallV2
    {
        public DapiCallV2(string methodName, Dictionary<string, object> arguments, string category, DapiResponseCallback callback)
        {
            MethodName = methodName;
            Arguments = arguments;
            Category = category;
            Callback = callback;
            RetryCount = 0;
            // A fresh call has no retry delay, so `CanSendNow` is not held back by a timestamp
            // until the first failure.
            NextRetryTimeStamp = 0;
        }

        public string MethodName { get; protected set; }
        public Dictionary<string, object> Arguments { get; protected set; }
        public DapiResponseCallback Callback { get; protected set; }
        public string Category { get; set; }
        public int RetryCount { get; set; }
        public long NextRetryTimeStamp { get; set; }

        public virtual void Update(DapiClientV2 client) { }

        public virtual bool CanSendNow(DapiClientV2 client) { return true; }
    }

    public class DAPICallV2_Track : DapiCallV2
    {
        public static bool UseOldFacebookCodePath = false;
        /// <summary>
        /// A failed call is resubmitted at most this many times; on the next failure the caller
        /// gets the error response.
        /// </summary>
        public static int MaxRetry = 5;
        /// <summary>
        /// Step of the linear backoff: the nth retry waits n times this value.
        /// </summary>
        public static int RetryIntervalInc = 10;

        /// <summary>
        /// Set only by `Update`; while null, an error response goes straight to the caller and is
        /// not retried.
        /// </summary>
        private DapiClientV2 client;
        /// <summary>
        /// The caller's callback, kept apart because the base `Callback` property is replaced by
        /// the interceptor.
        /// </summary>
        private DapiResponseCallback callback;
        public string Zid = string.Empty;

        public DAPICallV2_Track(string methodName, Dictionary<string, object> arguments, string category, DapiResponseCallback callback)
            : base(methodName, arguments, category, null)
        {
            // The client calls this interceptor, which decides between retrying and forwarding to
            // `callback`.
            Callback = new DapiResponseCallback(CallbackInterceptor);
            this.callback = callback;
        }

        public override void Update(DapiClientV2 client)
        {
            this.client = client;

            // Existing non-null `zid` values are kept; the session ids are added only when
            // missing, together with a fixed `overrideSnid`.
            if (!Arguments.ContainsKey("zid") || Arguments["zid"] == null)
            {
                if (client.CurrentSessionObject != null
                    && ZidEx.IsValidZid(client.CurrentSessionObject.PlayerId))
                {
                    Arguments["overrideSnid"] = "18";
                    Arguments["zid"] = client.CurrentSessionObject.PlayerId;
                }
            }

            if (!Arguments.ContainsKey("primaryZid") || Arguments["primaryZid"] == null)
            {
                var session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Anonymous, true);
                if (session != null && session.Zid != 0)
                {
                    Arguments["primarySn"] = 24;
                    Arguments["primaryZid"] = session.Zid;
                }
            }

            // Cached as a string so `CanSendNow` can refuse the call while no `zid` could be
            // found.
            if (Arguments.ContainsKey("zid"))
                Zid = WellezoConvert.ToStringInvariant(Arguments["zid"]);

        }

        public override bool CanSendNow(DapiClientV2 client)
        {
            if (NextRetryTimeStamp > WellezoUtil.CurrentUnix())
                return false;

            if (client == null || client.Zid <= 0 || String.IsNullOrEmpty(client.PlayerId) || client.PlayerId == "0")
            {
                return false;
            }

            return (Zid != string.Empty);
        }

        private void CallbackInterceptor(DapiResponse response)
        {
            // Check for error situation and retry, if not completed the call.
            if (response.Error && client != null && RetryCount < MaxRetry)
            {
                ++RetryCount;
                // Example with the defaults: retries 1 to 5 wait 10, 20, 30, 40 and 50 units of
                // `CurrentUnix` after each failure.
                NextRetryTimeStamp = WellezoUtil.CurrentUnix() + (RetryIntervalInc * RetryCount);

                // Re-queues this same object, so the retry count and arguments carry over.
                client.Call(this, false);
            }
            else if (callback != null)
            {
                callback(response);
            }
        }
    }
}
