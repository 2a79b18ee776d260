/*
 * A static client for a market web service. Each public call in the nested groups builds a request
 * path, and sometimes a payload dictionary, then hands both to ServiceCall. ServiceCall picks the
 * URL form, the client and the auth headers, sends the request, and passes the raw string result
 * (or null on failure) to CommonCallback. CommonCallback parses the body into a
 * ResponseContainer<T> and wraps it in CallbackArgs<T> for the caller's delegate. Shared static
 * state matters for every call: UseAppAuthentication and AppAuthPlayerId decide the headers, the
 * client and the player id placed into paths, and OnServiceCall is raised for each ServiceCall.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using Legacy.Wellezo.Dravalin.MarketV2Model;
using WebMethod = Wellezo.Core.Net.WebMethod;

namespace Legacy.Wellezo.Dravalin
{
    public static class MarketV2
    {
        private const string kLogGroup = "MarketV2";

        /// <summary>
        /// When true, ServiceCall uses the app-auth client, sends app headers instead of the
        /// session token, and proceeds without a user session; LocalPlayerId also prefers
        /// AppAuthPlayerId. Changing it affects every later call, since all calls read it at send
        /// time.
        /// </summary>
        public static bool UseAppAuthentication = false;

        public static bool FailEveryRequest = false;
        public static bool FailNextRequest = false;

        public static int SimulateLatencyMS = 0;


        /// <summary>
        /// T is constrained the same way as ResponseContainer&lt;T&gt;, so any model passed here
        /// can be parsed from the response body by ParseResponseContainer.
        /// </summary>
        public delegate void Callback<T>(CallbackArgs<T> args) where T : ILoadJson, new();

        /// <summary>
        /// CallbackArgs&lt;T&gt; chooses Success only when the parsed container's status code is
        /// "0", MethodFail when a response and container exist but the code differs, and
        /// NetworkFail when the result, its response or the container is missing.
        /// </summary>
        public enum Result
        {
            Success,
            MethodFail,
            NetworkFail,
        }

        /// <summary>The results as the social gift calls spell them.</summary>
        public static class ServiceResult { public const Result SUCCESS = Result.Success; }

        public abstract class CallbackArgs
        {
            /// <summary>
            /// HttpStatus is filled only when the result, its Request and its Response are all
            /// present; otherwise it stays 0. The derived constructor recomputes it afterwards.
            /// </summary>
            protected CallbackArgs(ServiceClientResult<string> result)
            {
                HttpResponse = (result != null) ? result.Response : null;
                HttpStatus = ((result != null) && (result.Request != null) && (HttpResponse != null)) ? HttpResponse.Status : default(int);
            }

            public Result Result { get; protected set; }

            public global::Wellezo.Core.Net.IWebResponse HttpResponse { get; protected set; }

            public int HttpStatus { get; protected set; }

            public string ResponseStatusCode { get; protected set; }
            public string ResponseMessage { get; protected set; }
        }

        /// <summary>
        /// Carries the parsed container alongside the HTTP details and the derived Result for one
        /// completed call.
        /// </summary>
        public class CallbackArgs<T> : CallbackArgs where T : ILoadJson, new()
        {
            public readonly ResponseContainer<T> ResponseContainer;

            public CallbackArgs(ServiceClientResult<string> result, ResponseContainer<T> rc)
                : base(result)
            {
                ResponseContainer = rc;
                // ServiceCall reports failures as a null result, so that case always maps to
                // NetworkFail, even though ParseResponseContainer still supplies a container with
                // status "1". A response with an empty body gets that same "1" container and maps
                // to MethodFail. A body whose status is "0" maps to Success.
                Result = ((result != null) && (result.Response != null) && (rc != null)) ? ((rc.StatusCode == "0") ? Result.Success : Result.MethodFail) : Result.NetworkFail;
                // This recomputes the status without the Request check made in the base
                // constructor. A response whose Request is null therefore still reports its real
                // status here.
                HttpStatus = (HttpResponse != null) ? HttpResponse.Status : default(int);
                // Copies the container's raw status string for callers; it is null only when no
                // container was parsed.
                ResponseStatusCode = (ResponseContainer != null) ? ResponseContainer.StatusCode : null;
            }

            public override string ToString()
            {
                // With no response it gives "(no response)". With a response but no container it
                // gives the HTTP status in parentheses. Otherwise it returns the raw response
                // text.
                return (HttpResponse == null) ? "(no response)" : ((ResponseContainer == null) ? "(no data; HTTP status: " + HttpResponse.Status + ")" : HttpResponse.Text);
            }
        }

        public enum ResultCode
        {
            /// <summary>
			/// The successful ResultCode
			/// </summary>
            SUCCESS = 0,
            /// <summary>
            /// Specifies that we failed to connect to the server
            /// </summary>
            OFFLINE = 1,
            /// <summary>
            /// Undefined/unknown error
            /// </summary>
            UNKNOWN = 2,
        }

        #region Testing

        /// <summary>
        /// Raised once per ServiceCall with typeof(MarketV2). It fires before the session and
        /// maintenance checks, so subscribers also see calls that end in immediate failure.
        /// </summary>
        public static event System.Action<Type> OnServiceCall;

        private static string _appAuthPlayerId;

        public static string AppAuthPlayerId
        {
            get
            {
                return _appAuthPlayerId;
            }
            set
            {
                _appAuthPlayerId = value;
            }
        }

        /// <summary>
        /// Resolution order: the app-auth id, when app auth is on and the id is non-empty; then the
        /// current session's PlayerId; else null. A null id formats into paths as an empty string,
        /// so "player/{0}/watch/markets" becomes "player//watch/markets".
        /// </summary>
        private static string LocalPlayerId
        {
            get
            {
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
        #endregion

        /// <summary>
        /// Reads the runtime flag "maintenance_service_marketv2", defaulting to false. When it is
        /// true, ServiceCall invokes the callback with null and sends nothing.
        /// </summary>
        public static bool IsServiceOff()
        {
            return SVZRuntime.GetOrDefault("maintenance_service_marketv2", false);
        }

        /// <summary>
        /// Builds the URL in one of three ways. With useFullUrl, pathAndQuery is used as-is; Create
        /// and Buy pass URLs formatted from settings. With customSubUrl, the URL is
        /// "{AuctionUrl}/{path}", as used by ViewStyles for "market/style". Otherwise it is
        /// "{AuctionUrl}/app/{AppId}/{path}", so "market/abc" becomes ".../app/{AppId}/market/abc".
        /// </summary>
        private static void ServiceCall(WebMethod method, string pathAndQuery, Dictionary<string, object> payload, Action<ServiceClientResult<string>> callback, bool customSubUrl = false, bool useFullUrl = false)
        {
            string url;
            if (useFullUrl)
            {
                url = pathAndQuery;
            }
            else
                if (customSubUrl)
                {
                    url = string.Format("{0}/{1}", WellezoConstants.AuctionUrl, pathAndQuery);
                }
                else
                {
                    url = string.Format("{0}/app/{1}/{2}", WellezoConstants.AuctionUrl, WellezoConstants.AppId, pathAndQuery);
                }

            // The default client serves user-session calls; app auth swaps in the app-auth client.
            // A null client is caught further down and reported as failure.
            ServiceClientBase flavor = DRAVALINPackageManager.ServicesCommon.Client;
            if (UseAppAuthentication)
            {
                flavor = DRAVALINPackageManager.ServicesCommonAppAuth.Client;
            }
            if (OnServiceCall != null)
            {
                OnServiceCall.Invoke(typeof(MarketV2));
            }

            WellezoUsersession s = DapiClientV2.Singleton.CurrentSessionObject;
            // Without app auth a session is required for its token and ids. This path is the only
            // one that hands the callback a non-null result carrying an InternalError; the other
            // failures pass null.
            if ((s == null) && (!UseAppAuthentication))
            {
                if (callback != null)
                {
                    callback.Invoke(new ServiceClientResult<string>(TransportError.InternalError, null, null, "Current Session is null and not using App Auth", null, false));
                }
                return;
            }

            // Headers are rebuilt for every call from the current auth mode and session, so a
            // changed session token takes effect on the next call.
            Dictionary<string, string> headers = new Dictionary<string, string>();
            if (UseAppAuthentication)
            {
                headers.Add("auth-type", "app");
                headers.Add("app-id", WellezoConstants.AppId);
            }
            else
            {
                // User auth sends the session token with the "Token " prefix plus identity
                // headers. Zid is written with invariant formatting under two header names.
                headers.Add("Authorization", "Token " + s.SessionToken);
                headers.Add("auth-type", "user");
                headers.Add("app-id", WellezoConstants.AppId);
                headers.Add("network-id", "24");
                headers.Add("network-player-id", WellezoConvert.ToStringInvariant(s.Zid));
                headers.Add("zid", WellezoConvert.ToStringInvariant(s.Zid));
                headers.Add("player-id", s.PlayerId);
            }

            // Any exception thrown while checking flags or starting the request is caught below
            // and turned into a null callback, so callers get a failure instead of an exception.
            try
            {
                if (IsServiceOff())
                {
                    if (callback != null)
                    {
                        callback.Invoke(null); // null means failure
                    }
                    return;
                }

                if (flavor == null)
                {
                    if (callback != null)
                    {
                        callback.Invoke(null); // null means failure
                    }
                    return;
                }

                // The request completes asynchronously. A faulted or canceled task becomes a null
                // result, and otherwise the ServiceClientResult is passed through unchanged for
                // CommonCallback to parse.
                flavor.SimpleRequestString(url, method, payload, headers).Callback((res) =>
                {
                    if (res.IsFaulted)
                    {
                        if (callback != null)
                        {
                            callback.Invoke(null); // null means failure
                        }
                        return;
                    }
                    if (res.IsCanceled)
                    {
                        if (callback != null)
                        {
                            callback.Invoke(null); // null means failure
                        }
                        return;
                    }

                    if (callback != null)
                    {
                        callback.Invoke(res.Result);
                    }
                });
            }
            catch (Exception)
            {
                if (callback != null)
                {
                    callback.Invoke(null); // null means failure
                }
            }
        }

        /// <summary>
        /// A null result, a missing response or empty text yields a synthetic container with
        /// StatusCode "1" instead of calling FromJson, so callers always receive a container to
        /// inspect.
        /// </summary>
        private static ResponseContainer<T> ParseResponseContainer<T>(ServiceClientResult<string> result) where T : ILoadJson, new()
        {
            if ((result == null) || (result.Response == null) || string.IsNullOrEmpty(result.Response.Text))
            {
                return new ResponseContainer<T>()
                {
                    StatusCode = "1",
                };
            }

            return ResponseContainer<T>.FromJson(result.Response.Text);
        }

        private static bool DiagnoseFailedCalls = true;
        private static bool DiagnoseAllCalls = false;

        /// <summary>
        /// Every endpoint funnels its raw result through here. Parsing and building the args happen
        /// even when the caller passed no callback.
        /// </summary>
        private static void CommonCallback<T>(ServiceClientResult<string> result, Callback<T> callback) where T : ILoadJson, new()
        {
            ResponseContainer<T> rc = ParseResponseContainer<T>(result);
            CallbackArgs<T> args = new CallbackArgs<T>(result, rc);

            if (callback != null)
            {
                callback.Invoke(args);
            }
        }

        /// <summary>
        /// Null values add nothing. The first argument written starts with '?' and later ones with
        /// '&amp;'. For example, adding ("a", 5) and then ("b", "x") to an empty builder yields
        /// "?a=5&amp;b=x". Values are written through AppendFormat as they are.
        /// </summary>
        private static void AppendQueryArg(StringBuilder sb, string key, object value)
        {
            if (value == null)
            {
                return;
            }
            if (sb.Length == 0)
            {
                sb.AppendFormat("?{0}={1}", key, value);
            }
            else
            {
                sb.AppendFormat("&{0}={1}", key, value);
            }
        }

        /// <summary>
        /// Same '?' and '&amp;' rule, but the argument supplies its own preformatted "key=value"
        /// text through GetQuery.
        /// </summary>
        private static void AppendQueryArg(StringBuilder sb, IQueryArg arg)
        {
            if (arg == null)
            {
                return;
            }
            string val = arg.GetQuery();
            if (sb.Length == 0)
            {
                sb.AppendFormat("?{0}", val);
            }
            else
            {
                sb.AppendFormat("&{0}", val);
            }
        }

        /// <summary>
        /// A null or empty list leaves the builder unchanged. Otherwise each argument is appended
        /// in list order through the single-argument overload.
        /// </summary>
        private static void AppendQueryArg(StringBuilder sb, List<IQueryArg> queryArgs)
        {
            if ((queryArgs == null) || (queryArgs.Count <= 0))
            {
                return;
            }
            foreach (var arg in queryArgs)
            {
                AppendQueryArg(sb, arg);
            }
        }

        /// <summary>
        /// Follow and watch endpoints scoped to LocalPlayerId. Single-target calls put the id in
        /// the path, while bulk calls send a "memberIds" list in the payload.
        /// </summary>
        public static class Track
        {
            public static void FollowPlayer(string playerIdToFollow, Callback<StringDataModel> callback)
            {
                ServiceCall(WebMethod.Put, string.Format("player/{0}/follow/market/member/{1}", LocalPlayerId, playerIdToFollow), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void FollowPlayers(List<string> playerIdsToFollow, Callback<StringDataModel> callback)
            {
                Dictionary<string, object> payload = new Dictionary<string, object>();
                payload["memberIds"] = playerIdsToFollow;
                ServiceCall(WebMethod.Put, string.Format("player/{0}/follow/market/members", LocalPlayerId), payload, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void UnfollowPlayer(string playerIdToUnfollow, Callback<StringDataModel> callback)
            {
                ServiceCall(WebMethod.Delete, string.Format("player/{0}/follow/market/member/{1}", LocalPlayerId, playerIdToUnfollow), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void UnfollowPlayers(List<string> playerIdsToUnfollow, Callback<StringDataModel> callback)
            {
                Dictionary<string, object> payload = new Dictionary<string, object>();
                payload["memberIds"] = playerIdsToUnfollow;
                // Removing a chosen set of followed players uses POST with a body on the same path
                // where DELETE without a body (UnfollowAllPlayers) removes every followed player.
                ServiceCall(WebMethod.Post, string.Format("player/{0}/follow/market/members", LocalPlayerId), payload, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void UnfollowAllPlayers(Callback<StringDataModel> callback)
            {
                ServiceCall(WebMethod.Delete, string.Format("player/{0}/follow/market/members", LocalPlayerId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void WatchItem(string marketItemId, Callback<StringDataModel> callback)
            {
                ServiceCall(WebMethod.Put, string.Format("player/{0}/watch/market/{1}", LocalPlayerId, marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void UnwatchItem(string marketItemId, Callback<StringDataModel> callback)
            {
                ServiceCall(WebMethod.Delete, string.Format("player/{0}/watch/market/{1}", LocalPlayerId, marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void UnwatchAllItems(Callback<StringDataModel> callback)
            {
                ServiceCall(WebMethod.Delete, string.Format("player/{0}/watch/markets", LocalPlayerId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }
        }

        /// <summary>
        /// Create and CreateEvergreen send RANK_DEFAULT as the new item's rank. The owned and
        /// watched fetches build a rank range from RANK_DEFAULT to RANK_MAX.
        /// </summary>
        public const int RANK_MAX = 9999;
        public const int RANK_DEFAULT = 2000;

        public static class Item
        {
            /// <summary>
            /// Incremented by each Create and CreateEvergreen call, so two creates in the same
            /// second on one device still hash to different client ids.
            /// </summary>
            private static int _createdCount = 0;

            /// <summary>
            /// Quantity is sent only when positive, and the entity only when non-null, serialized
            /// through SaveJson. The returned client id is available at once, before the response
            /// arrives, so callers can match the later callback to this request.
            /// </summary>
            public static string Create(string style, int price, int quantity, int duration, MarketV2EntityBase entity, Callback<MarketDataModel> callback)
            {
                Dictionary<string, object> payload = new Dictionary<string, object>();
                payload["style"] = style;
                payload["purchase"] = price;
                if (quantity > 0)
                {
                    payload["qty"] = quantity;
                }
                payload["duration"] = duration;
                payload["rank"] = RANK_DEFAULT;

                if (entity != null)
                {
                    payload["entity"] = entity.SaveJson();
                }

                // The raw id concatenates the device advertising id, the incremented counter and
                // the current Unix time, then hashes the result with Md5Sum. With counter 3 and
                // time 1000, the text hashed is the advertising id followed by "3" and "1000".
                string clientGuid = WellezoConstants.deviceAdvertisingID + (++_createdCount) + SVTime.CurrentUnix();
                string clientId = MobileStorageManager.Md5Sum(clientGuid);
                // The setting's format string receives AppId as {0}, the player as {1} and the
                // client id as {2}. It yields a complete URL, hence useFullUrl is true in the call
                // below.
                string pathAndQuery = string.Format(PelneVexDatabase.GetSetting(TRADING_CREATE_URL).stringValue, WellezoConstants.AppId, LocalPlayerId, clientId);
                ServiceCall(WebMethod.Put, pathAndQuery, payload, (request) =>
                {
                    CommonCallback(request, callback);
                },
                false, true);

                return clientId;
            }

            /// <summary>
            /// Uses the same create URL and client-id scheme as Create, but the style is fixed to
            /// "evergreen" and no quantity or duration is sent.
            /// </summary>
            public static string CreateEvergreen(int price, MarketV2EntityBase entity, Callback<MarketDataModel> callback)
            {
                Dictionary<string, object> payload = new Dictionary<string, object>();
                payload["style"] = "evergreen";
                payload["purchase"] = price;
                payload["rank"] = RANK_DEFAULT;

                if (entity != null)
                {
                    payload["entity"] = entity.SaveJson();
                }

                string clientGuid = WellezoConstants.deviceAdvertisingID + (++_createdCount) + SVTime.CurrentUnix();
                string clientId = MobileStorageManager.Md5Sum(clientGuid);
                string pathAndQuery = string.Format(PelneVexDatabase.GetSetting(TRADING_CREATE_URL).stringValue, WellezoConstants.AppId, LocalPlayerId, clientId);
                ServiceCall(WebMethod.Put, pathAndQuery, payload, (request) =>
                {
                    CommonCallback(request, callback);
                },
                false, true);

                return clientId;
            }

            /// <summary>
            /// Keys looked up in PelneVexDatabase whose string values are format strings for full
            /// request URLs.
            /// </summary>
            private const string BUY_URL_SETTING = "TradingBuyUrl";
            private const string TRADING_CREATE_URL = "TradingCreateUrl";
        
            /// <summary>
            /// The buy URL comes from the BUY_URL_SETTING format with AppId, the player and the
            /// item id. The amount goes in the payload as "buyCount".
            /// </summary>
            public static void Buy(string marketItemId, int buyCount, Callback<MarketDataModel> callback)
            {
                Dictionary<string, object> payload = new Dictionary<string, object>();
                payload["buyCount"] = buyCount;
                string pathAndQuery = string.Format(PelneVexDatabase.GetSetting(BUY_URL_SETTING).stringValue, WellezoConstants.AppId, LocalPlayerId, marketItemId);
                ServiceCall(WebMethod.Put, pathAndQuery, payload, (request) =>
                {
                    CommonCallback(request, callback);
                },               
                false, true);

            }

            /// <summary>
            /// Cancel, Claim, Close and Reward share one pattern: a bodyless POST to
            /// "player/{player}/market/{item}/{action}" under the default app URL.
            /// </summary>
            public static void Cancel(string marketItemId, Callback<MarketDataModel> callback)
            {
                ServiceCall(WebMethod.Post, string.Format("player/{0}/market/{1}/cancel", LocalPlayerId, marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void Claim(string marketItemId, Callback<MarketDataModel> callback)
            {
                ServiceCall(WebMethod.Post, string.Format("player/{0}/market/{1}/claim", LocalPlayerId, marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void Close(string marketItemId, Callback<MarketDataModel> callback)
            {
                ServiceCall(WebMethod.Post, string.Format("player/{0}/market/{1}/close", LocalPlayerId, marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void Reward(string marketItemId, Callback<MarketDataModel> callback)
            {
                ServiceCall(WebMethod.Post, string.Format("player/{0}/market/{1}/reward", LocalPlayerId, marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            /// <summary>
            /// PUT sets the given rank in the payload. Demote issues DELETE on the same rank path
            /// and expects a GenericDataModel instead of a market model.
            /// </summary>
            public static void Promote(string marketItemId, int rank, Callback<MarketDataModel> callback)
            {
                Dictionary<string, object> payload = new Dictionary<string, object>();
                payload["rank"] = rank;
                ServiceCall(WebMethod.Put, string.Format("player/{0}/rank/market/{1}", LocalPlayerId, marketItemId), payload, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void Demote(string marketItemId, Callback<GenericDataModel> callback)
            {
                ServiceCall(WebMethod.Delete, string.Format("player/{0}/rank/market/{1}", LocalPlayerId, marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }
        }

        /// <summary>
        /// Read endpoints. Single items use GET with the id in the path, and multi-item lookups use
        /// POST with id lists in the body.
        /// </summary>
        public static class Fetch
        {
            public static void MarketItem(string marketItemId, Callback<MarketDataModel> callback)
            {
                ServiceCall(WebMethod.Get, string.Format("market/{0}", marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            /// <summary>
            /// Sends the ids under "marketIds" to the selection endpoint instead of issuing one GET
            /// per item.
            /// </summary>
            public static void MarketItems(List<string> marketItemIds, Callback<FetchItemsResult> callback)
            {
                Dictionary<string, object> payload = new Dictionary<string, object>();
                payload["marketIds"] = marketItemIds;
                ServiceCall(WebMethod.Post, "market/select/market", payload, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            /// <summary>
            /// Sends the requested ids under "playerIds" to the player selection endpoint.
            /// </summary>
            public static void PlayerMarketItems(List<string> playerIds, Callback<FetchMultiPlayerItemsResult> callback)
            {
                Dictionary<string, object> payload = new Dictionary<string, object>();
                payload["playerIds"] = playerIds;
                List<string> filters = new List<string>(0);
                filters.Add("range,rank," + RANK_DEFAULT + "," + RANK_MAX);
                ServiceCall(WebMethod.Post, "market/select/player", payload, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            /// <summary>
            /// The caller's filter is appended first, and the rank range from RANK_DEFAULT to
            /// RANK_MAX second. With a null filter, only the range is written and it takes the
            /// leading '?'.
            /// </summary>
            public static void OwnedMarketItems(IQueryArg filter, Callback<FetchItemsResult> callback)
            {
                StringBuilder queryParams = new StringBuilder(128);
                AppendQueryArg(queryParams, filter);
                var qr = new QueryRange("rank", RANK_DEFAULT, RANK_MAX);
                AppendQueryArg(queryParams, qr);
                ServiceCall(WebMethod.Get, string.Format("player/{0}/market{1}", LocalPlayerId, queryParams.ToString()), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            /// <summary>
            /// Same as the single-filter overload. Each list entry is appended in order before the
            /// rank range, and a null or empty list leaves only the range.
            /// </summary>
            public static void OwnedMarketItems(List<IQueryArg> filters, Callback<FetchItemsResult> callback)
            {
                StringBuilder queryParams = new StringBuilder(128);
                AppendQueryArg(queryParams, filters);
                var qr = new QueryRange("rank", RANK_DEFAULT, RANK_MAX);
                AppendQueryArg(queryParams, qr);
                ServiceCall(WebMethod.Get, string.Format("player/{0}/market{1}", LocalPlayerId, queryParams.ToString()), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            /// <summary>
            /// GETs the local player's watched market list from "player/{player}/watch/markets".
            /// </summary>
            public static void WatchedItems(Callback<FetchItemsResult> callback)
            {
                StringBuilder queryParams = new StringBuilder(128);
                var qr = new QueryRange("rank", RANK_DEFAULT, RANK_MAX);
                AppendQueryArg(queryParams, qr);
                ServiceCall(WebMethod.Get, string.Format("player/{0}/watch/markets", LocalPlayerId, queryParams.ToString()), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            /// <summary>
            /// Watcher and follower lookups all parse into FetchFollowersResult; only ItemWatchers
            /// is keyed by item instead of by the local player.
            /// </summary>
            public static void ItemWatchers(string marketItemId, Callback<FetchFollowersResult> callback)
            {
                ServiceCall(WebMethod.Get, string.Format("market/{0}/watchers", marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void FollowedPlayers(Callback<FetchFollowersResult> callback)
            {
                ServiceCall(WebMethod.Get, string.Format("player/{0}/follow/market/members", LocalPlayerId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void Followers(Callback<FetchFollowersResult> callback)
            {
                ServiceCall(WebMethod.Get, string.Format("player/{0}/market/followers", LocalPlayerId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }
        }

        /// <summary>
        /// Every search POSTs to "market/search" with a "queryId" naming the server-side query and
        /// a "params" dictionary of its arguments.
        /// </summary>
        public static class Search
        {
            public static void FeedQuery(Callback<SearchItemsResult> callback)
            {
                // Unix seconds; each "StartTime" parameter below is this minus 86400, one day
                // earlier. With now at 100000, each is sent as "13600".
                long nowUnixTime = SVTime.CurrentUnix();

                Dictionary<string, object> queryParams = new Dictionary<string, object>();
                // The page size comes from the runtime value "MarketV2_GuildQuery_Size",
                // defaulting to 50, and is sent as an invariant string.
                queryParams["size"] = WellezoConvert.ToStringInvariant(SVZRuntime.GetOrDefault("MarketV2_GuildQuery_Size", 50));
                queryParams["hhStartTime"] = WellezoConvert.ToStringInvariant(nowUnixTime - 86400);
                queryParams["hhtyStartTime"] = WellezoConvert.ToStringInvariant(nowUnixTime - 86400);
                queryParams["cfsrStartTime"] = WellezoConvert.ToStringInvariant(nowUnixTime - 86400);
                queryParams["usrStartTime"] = WellezoConvert.ToStringInvariant(nowUnixTime - 86400);
                queryParams["coPeriodId"] = 1;
                queryParams["coStartTime"] = 1;
                // Without a current alliance the guild id is sent as an empty string instead of
                // being omitted.
                queryParams["guildId"] = (AllianceManager.CurrentAlliance == null) ? string.Empty : AllianceManager.CurrentAlliance.Id;
                queryParams["playerId"] = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);

                Dictionary<string, object> payload = new Dictionary<string, object>();
                payload["queryId"] = "market_feed_query";
                payload["params"] = queryParams;
                ServiceCall(WebMethod.Post, "market/search", payload, (results) =>
                {
                    CommonCallback(results, callback);
                });
            }

            /// <summary>
            /// Every numeric argument is converted with invariant formatting, so the values arrive
            /// as strings regardless of device culture.
            /// </summary>
            public static void MarketQuery(int size, long endTime, int level, int minSegment, int maxSegment, Callback<SearchItemsResult> callback)
            {
                Dictionary<string, object> queryParams = new Dictionary<string, object>();
                queryParams["size"] = WellezoConvert.ToStringInvariant(size);
                queryParams["endTime"] = WellezoConvert.ToStringInvariant(endTime);
                queryParams["level"] = WellezoConvert.ToStringInvariant(level);
                queryParams["minSegment"] = WellezoConvert.ToStringInvariant(minSegment);
                queryParams["maxSegment"] = WellezoConvert.ToStringInvariant(maxSegment);

                Dictionary<string, object> payload = new Dictionary<string, object>();
                payload["queryId"] = "market_query";
                payload["params"] = queryParams;
                ServiceCall(WebMethod.Post, "market/search", payload, (results) =>
                {
                    CommonCallback(results, callback);
                });
            }

            /// <summary>
            /// Unlike MarketQuery, these values are placed in the dictionary without string
            /// conversion. The result size is capped by the fixed value 50.
            /// </summary>
            public static void SocialEntityQuery(string playerId, int entityType, Callback<SearchItemsResult> callback)
            {
                Dictionary<string, object> queryParams = new Dictionary<string, object>();
                queryParams["playerId"] = playerId;
                queryParams["entityType"] = entityType;
                queryParams["state"] = 2;
                queryParams["size"] = 50; // Max 50 results

                Dictionary<string, object> payload = new Dictionary<string, object>();
                payload["queryId"] = "socialgift_query";
                payload["params"] = queryParams;
                ServiceCall(WebMethod.Post, "market/search", payload, (results) =>
                {
                    CommonCallback(results, callback);
                });
            }
        }

        /// <summary>
        /// Item actions addressed directly by item id under "market/{id}", with no player segment,
        /// all sent through the default auth and URL rules.
        /// </summary>
        public static class Admin
        {
            public static void RefreshItem(string marketItemId, Callback<MarketDataModel> callback)
            {
                ServiceCall(WebMethod.Post, string.Format("market/{0}/refresh", marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void PublishItem(string marketItemId, Callback<MarketDataModel> callback)
            {
                ServiceCall(WebMethod.Post, string.Format("market/{0}/publish", marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void CancelItem(string marketItemId, Callback<MarketDataModel> callback)
            {
                ServiceCall(WebMethod.Post, string.Format("market/{0}/cancel", marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void CloseItem(string marketItemId, Callback<MarketDataModel> callback)
            {
                ServiceCall(WebMethod.Post, string.Format("market/{0}/close", marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void ClaimItem(string marketItemId, Callback<MarketDataModel> callback)
            {
                ServiceCall(WebMethod.Post, string.Format("market/{0}/claim", marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void RewardItem(string marketItemId, Callback<MarketDataModel> callback)
            {
                ServiceCall(WebMethod.Post, string.Format("market/{0}/reward", marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            /// <summary>
            /// The only admin action that uses DELETE; it targets the same path MarketItem reads
            /// with GET.
            /// </summary>
            public static void DeleteItem(string marketItemId, Callback<MarketDataModel> callback)
            {
                ServiceCall(WebMethod.Delete, string.Format("market/{0}", marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void ReserveItem(string marketItemId, Callback<MarketDataModel> callback)
            {
                ServiceCall(WebMethod.Post, string.Format("market/{0}/reserve", marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }

            public static void ReleaseItem(string marketItemId, Callback<MarketDataModel> callback)
            {
                ServiceCall(WebMethod.Post, string.Format("market/{0}/release", marketItemId), null, (request) =>
                {
                    CommonCallback(request, callback);
                });
            }
        }

        /// <summary>
        /// ViewStyles passes customSubUrl, so the URL is "{AuctionUrl}/market/style" without the
        /// "/app/{AppId}" segment.
        /// </summary>
        public static class Settings
        {
            public static void ViewStyles(Callback<MarketStyleDataModel> callback)
            {
                ServiceCall(WebMethod.Get, "market/style", null, (request) =>
                {
                    CommonCallback(request, callback);
                },
                true);
            }
        }
    }
}
