/*
 * Sends requests to a remote guild service and hands the parsed replies back to callers. Each
 * public method builds a relative path, and sometimes a query string or a JSON body, then passes
 * it to ServiceCall. ServiceCall adds the base URL and app id, picks the user-authenticated or
 * app-authenticated client, adds auth headers and starts an async request. The raw result goes to
 * CommonCallback, which parses it into a ResponseContainer<T> and wraps it in CallbackArgs<T> for
 * the caller. The static UseAppAuthentication flag and the current session are read on every call,
 * and most failure paths give the callback a null result.
 */
using UnityEngine;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Core.Net;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Wellezo.Core.Tasks;
using Wellezo.Core.Util;

namespace Legacy.Wellezo.Dravalin
{
	public static class GuildsV2
	{
		public static bool FailNextRequest;
		public static bool FailEveryRequest = false;
		public static int SimulateLatencyMS;
		
		/// <summary>
		/// Settings key read by RemovePlayerFromGuild. Its value is used as a complete URL format
		/// string with {0} the app id, {1} the guild id and {2} the player id. It is sent with
		/// usePathAsFull, so no base prefix is added.
		/// </summary>
		private const String GUILD_REMOVE_PLAYER_SETTING = "GuildsRemovePlayerUrl";
	
		private const bool TrackOrigination = false;
		private const bool DiagnoseAllCalls = false;
		private const bool DiagnoseFailedCalls = false;
		private const bool DiagnoseResponseHeaders = false;
		
		/// <summary>
		/// Read on every ServiceCall. When true, the app-auth client is used, only auth-type "app"
		/// and app-id headers are sent, and a missing session is allowed. When false, a session is
		/// required and its token and ids go into the headers. Because it is static, changing it
		/// affects every request started afterwards.
		/// </summary>
		public static bool UseAppAuthentication;
		
		/// <summary>Simple catch-all callback result codes.</summary>
		public enum Result
		{
			Success,
			/// <summary>
			/// An alias with the same underlying value as Success, so a comparison against either
			/// name matches the same results.
			/// </summary>
			OKAY = Success,
			MethodFail,
			NetworkFail
		}

		/// <summary>
		/// The ILoadJson/new() constraint matches the one on CallbackArgs&lt;T&gt; and
		/// ParseResponseContainer&lt;T&gt;, so any T accepted here can flow through the parsing and
		/// wrapping path.
		/// </summary>
		public delegate void Callback<T> (CallbackArgs<T> args) where T : ILoadJson, new ();

		/// <summary>
		/// Holds the request-level outcome. The base constructor fills only the HTTP fields; the
		/// derived CallbackArgs&lt;T&gt; sets Result and the wrapper fields from the parsed
		/// container.
		/// </summary>
		public abstract class CallbackArgs
		{
			protected CallbackArgs (ServiceClientResult<string> result)
			{
				this.HttpResponse = result != null ? result.Response : null;
				// HttpStatus is nonzero only when the result, its Request and its Response are all
				// non-null. A null result or a result without a request gives 0.
				this.HttpStatus = result != null && result.Request != null && this.HttpResponse != null ? this.HttpResponse.Status : 0;
			}

			/// <summary>Indicates the success or failure type associated with this data request.</summary>
			public GuildsV2.Result Result { get; protected set; }

			/// <summary>Access to undecoded response object (headers, raw data).</summary>
			public global::Wellezo.Core.Net.IWebResponse HttpResponse { get; protected set; }

			/// <summary>HTTP status code or zero if not available.</summary>
			public int HttpStatus { get; protected set; }

			/// <summary>Wrapper response status ("success" or "error").</summary>
			public string ResponseStatus { get; protected set; }

			/// <summary>Wrapper response code (the result of validation).</summary>
			public string ResponseCode { get; protected set; }
			
			/// <summary>Wrapper response code (the result of validation).</summary>
			public GuildsModelV2.ResultCode ResponseCodeAsEnum { get; protected set; }

			/// <summary>Wrapper response message.</summary>
			public string ResponseMessage { get; protected set; }
		}

		/// <summary>Event result for a specific data response type.</summary>
		public class CallbackArgs<T> : CallbackArgs where T : ILoadJson, new ()
		{
			/// <summary>The successfully loaded data, or null in case of errors.</summary>
			public readonly GuildsModelV2.ResponseContainer<T> ResponseContainer;

			/// <summary>Construct new arguments containing request and result information.</summary>
			public CallbackArgs (ServiceClientResult<string> result, GuildsModelV2.ResponseContainer<T> rc) : base (result)
			{
				this.ResponseContainer = rc;
				
				// A missing result, response or container gives NetworkFail. Otherwise any
				// container Status other than exactly "success" gives MethodFail. For example, an
				// HTTP reply whose body has status "error" is MethodFail, and a null result from
				// ServiceCall is NetworkFail even though ParseResponseContainer supplied an
				// OFFLINE container.
				this.Result = result == null || result.Response == null || rc == null  ? GuildsV2.Result.NetworkFail
											: rc.Status != "success" ? GuildsV2.Result.MethodFail : GuildsV2.Result.Success;
				
				// Recomputes HttpStatus without the Request check the base constructor applies, so
				// a response with a null Request still reports its status here.
				this.HttpStatus = this.HttpResponse != null ? this.HttpResponse.Status : 0;

				// Without a container, the string fields stay null and ResponseCodeAsEnum falls
				// back to UNKNOWN, so callers can read these fields without checking the container
				// first.
				this.ResponseStatus = this.ResponseContainer != null ? this.ResponseContainer.Status : null;
				this.ResponseCode = this.ResponseContainer != null ? this.ResponseContainer.Code : null;
				this.ResponseCodeAsEnum = this.ResponseContainer != null ? this.ResponseContainer.CodeAsEnum : GuildsModelV2.ResultCode.UNKNOWN;
				this.ResponseMessage = this.ResponseContainer != null ? this.ResponseContainer.Message : null;
			}

			/// <summary>Supports debug display or trace logging.</summary>
			public override string ToString ()
			{
				// Returns a marker text when there is no response, the HTTP status when the body
				// was not parsed, and otherwise the raw response text.
				if (this.HttpResponse == null) return "(no response)";
				if (this.ResponseContainer == null) return "(no data; HTTP status: " + this.HttpResponse.Status + ")";
				return this.HttpResponse.Text;
			}
		}

		/// <summary>
		/// Read at call time, so it reflects whichever session is current when an API method runs.
		/// Methods below use it to fill in a null player id.
		/// </summary>
		private static String PlayerId
		{
			get
			{
				return DapiClientV2.Singleton.CurrentSessionObject.PlayerId;
			}
		}

		/// <summary>Represent a search range for a custom field.</summary>
		public class CustomRange
		{
			/// <summary>
			/// FormatCustomRanges sends each range as a two-element JSON array [LowValue,
			/// HighValue], in that order.
			/// </summary>
			public int LowValue;
			public int HighValue;

			public CustomRange (int lowValue, int highValue)
			{
				this.LowValue = lowValue;
				this.HighValue = highValue;
			}
		}

		/// <summary>Represent a sorting direction for a custom field.</summary>
		public class SortCriteria
		{
			/// <summary>
			/// FormatSortCriteria turns each instance into a single-entry object mapping Key to
			/// "DESC" or "ASC".
			/// </summary>
			public String Key;
			public bool Descending;

			public SortCriteria (String key, bool descending)
			{
				this.Key = key;
				this.Descending = descending;
			}
		}

		/// <summary>
		/// Returns false when the maintenance key is absent. ServiceCall checks it after the
		/// session check; when it is true, the callback receives null and no request is sent.
		/// </summary>
		public static bool IsServiceOff ()
		{
			// disable service if maintenance key is present and value is true
			return SVZRuntime.GetOrDefault("maintenance_service_guildsv2", false);
		}

		/// <summary>
		/// Serializes a map body with ZMiniJSON. A null payload sends no body, which is how plain
		/// GET and DELETE calls reach ServiceCall.
		/// </summary>
		private static void ServiceCallJson (WebMethod method, String pathAndQuery, IDictionary payload, Action<ServiceClientResult<String>> callback)
		{
			String json = payload != null ? ZMiniJSON.Json.Serialize (payload) : null;
			GuildsV2.ServiceCall (method, pathAndQuery, json, callback);
		}

		/// <summary>
		/// List overload, used for array bodies such as batch guild ids, currency transaction lists
		/// and player id lists.
		/// </summary>
		private static void ServiceCallJson (WebMethod method, String pathAndQuery, IList payload, Action<ServiceClientResult<String>> callback)
		{
			String json = payload != null ? ZMiniJSON.Json.Serialize (payload) : null;
			GuildsV2.ServiceCall (method, pathAndQuery, json, callback);
		}
		
		/// <summary>
		/// The single dispatch point for every request. The callback runs exactly once per path:
		/// with a synthetic error result, with null, or with the task's result.
		/// </summary>
		private static void ServiceCall(WebMethod method, String pathAndQuery, String payload, Action<ServiceClientResult<String>> callback, bool usePathAsFull = false)
		{
			String path = pathAndQuery;
			
			if (!usePathAsFull)
			{
				// Example: "guild/abc/members" becomes
				// "{GuildsUrlV2}/app/{AppId}/guild/abc/members". The path is not escaped here, so
				// segments must already be URL-safe or escaped by EncodeCSV or EncodeQuery.
				path = String.Format("{0}/app/{1}/{2}", WellezoConstants.GuildsUrlV2, WellezoConstants.AppId, pathAndQuery);
			}

			ServiceClientBase client = DRAVALINPackageManager.ServicesCommon.Client;

			// The app-auth client replaces the default one only while the static flag is set; the
			// session object below is still read either way.
			if (UseAppAuthentication) {
				client = DRAVALINPackageManager.ServicesCommonAppAuth.Client;
			}
						
			WellezoUsersession session = DapiClientV2.Singleton.CurrentSessionObject;

			// With user auth a session is required, because its token and ids fill the headers.
			// Without one, the caller gets an InternalError result and nothing is sent.
			if (session == null && UseAppAuthentication == false) {
				if (callback != null) { callback(new ServiceClientResult<String>(TransportError.InternalError, null, null, "Current Session is null and not using App Auth", null, false)); }
				return;
			}

			Dictionary<String, String> headers = new Dictionary<string, string>();
			if( UseAppAuthentication){
				headers.Add("auth-type", "app");
				headers.Add("app-id", WellezoConstants.AppId);
			}else{
				// User auth sends the session token as "Token <SessionToken>". The zid is sent
				// under two header names and converted with invariant culture, so its digits do
				// not depend on the device locale.
				headers.Add ("Authorization", "Token " + session.SessionToken);
				headers.Add ("auth-type", "user");
				headers.Add("app-id", WellezoConstants.AppId);
				headers.Add("network-id", "24");
				headers.Add("network-player-id", WellezoConvert.ToStringInvariant(session.Zid));
				headers.Add("zid", WellezoConvert.ToStringInvariant(session.Zid));
				headers.Add("player-id", session.PlayerId);
			}

			// Covers only the synchronous setup and start of the request. Exceptions thrown there
			// are turned into a null callback result instead of reaching the caller.
			try
			{
				// Runs after the session check, so with user auth and no session the caller gets
				// the InternalError result even during maintenance.
				if( IsServiceOff() )
				{
					if( callback != null )
						callback(null);
					return;
				}			
				
				if( client == null)
				{
					if( callback != null )
						callback(null);
					return;
				}
				
				// The continuation maps a faulted or cancelled task to null, which CommonCallback
				// turns into an OFFLINE container with Result NetworkFail.
				ZTaskExtensions.Callback (client.SimpleRequestString (path, method, payload, headers), task =>
				{
					if (task.IsFaulted)
					{
						if (callback != null)
						{
							callback (null);
						}
						return;
					}
					if (task.IsCanceled)
					{
						if (callback != null)
						{
							callback (null);
						}
						return;
					}

					if (callback != null)
					{
						// HTTP error statuses still reach the caller as results; success or
						// failure is decided later from the parsed body in CallbackArgs<T>.
						callback (task.Result);
					}
				});
			}
			catch (Exception)
			{
				if (callback != null)
				{
					callback (null);
				}
				
				return;
			}
		}

		/// <summary>
		/// Joins escaped key=value pairs with '&amp;' in dictionary enumeration order. For example,
		/// {offset:"0", limit:"20"} gives "offset=0&amp;limit=20". An empty dictionary gives "", so
		/// paths built as "...?{0}" then end in a bare '?'.
		/// </summary>
		private static string EncodeQuery (Dictionary<String, String> query)
		{
			StringBuilder result = new StringBuilder ();	// mutable string, no GC thrash

			foreach (KeyValuePair<String, String> pair in query)
			{
				if (result.Length > 0)
				{
					result.Append ('&');
				}
				result.AppendFormat (
					"{0}={1}",
					WWW.EscapeURL (pair.Key),
					WWW.EscapeURL (pair.Value));
			}

			return result.ToString ();
		}

		/// <summary>
		/// Joins the values with commas and escapes the whole string, so the commas are escaped
		/// too: ["gold","gems"] becomes "gold%2Cgems". A null array makes String.Join throw before
		/// ServiceCall is reached, so the exception goes to the caller.
		/// </summary>
		private static string EncodeCSV (String[] values)
		{
			return WWW.EscapeURL (String.Join (",", values));
		}

		/// <summary>
		/// Never returns null. A null result, null response or empty body gives a container with
		/// Code OFFLINE and Status "fail". With a non-null but empty response,
		/// CallbackArgs&lt;T&gt; then reports MethodFail rather than NetworkFail.
		/// </summary>
		private static GuildsModelV2.ResponseContainer<T> ParseResponseContainer<T>(ServiceClientResult<String> result) where T : ILoadJson, new ()
		{
			if (result == null || result.Response == null || String.IsNullOrEmpty (result.Response.Text))
			{
				return new GuildsModelV2.ResponseContainer<T>
				{
					Code = "OFFLINE",
					CodeAsEnum = GuildsModelV2.ResultCode.OFFLINE,
					Status = "fail"
				};
			}
            return GuildsModelV2.ResponseContainer<T>.FromJson(result.Response.Text);
		}

		/// <summary>
		/// When queryMode is false, each value is escaped for ElasticSearch syntax into a new
		/// dictionary, leaving the caller's dictionary unchanged. When it is true, values go out
		/// raw so query syntax is kept. The JSON is URL-escaped later by EncodeQuery.
		/// </summary>
		private static String FormatCustomFields (Dictionary<String, String> customFields, bool queryMode)
		{
			if (!queryMode)
			{
				Dictionary<String, String> escapedCustomFields = new Dictionary<String, String> ();
				foreach (KeyValuePair<String, String> pair in customFields)
				{
					escapedCustomFields [pair.Key] = GuildsV2.EscapeStringForElasticSearch (pair.Value);
				}
				customFields = escapedCustomFields;
			}

			return ZMiniJSON.Json.Serialize (customFields);
		}
		
		/// <summary>
		/// Puts a backslash before every listed special character: "a-b" becomes "a\-b" and
		/// "x&amp;&amp;y" becomes "x\&amp;\&amp;y". The builder capacity is twice the input length,
		/// which covers the case where every character is escaped. A null value throws on
		/// value.Length.
		/// </summary>
		private static String EscapeStringForElasticSearch (String value)
		{
			StringBuilder builder = new StringBuilder (value.Length * 2);
			
			foreach (char c in value)
			{
				switch (c)
				{
					// These have specific meaning in ElasticSearch query syntax
				case '+':
				case '-':
				case '&':
				case '|':
				case '!':
				case '(':
				case ')':
				case '{':
				case '}':
				case '[':
				case ']':
				case '^':
				case '"':
				case '~':
				case '*':
				case '?':
				case '\\':
				case '/':
					builder.Append ('\\');
					break;
				}
				builder.Append (c);
			}
			
			return builder.ToString ();
		}

		/// <summary>
		/// Example: {"level": CustomRange(5, 10)} serializes to {"level":[5,10]}. Low and high
		/// values are sent exactly as given, with no ordering check.
		/// </summary>
		private static String FormatCustomRanges (Dictionary<String, CustomRange> customRanges)
		{
			var posted = new Dictionary<String, List<int>> ();
			foreach (KeyValuePair<String, CustomRange> pair in customRanges)
			{
				var range = new List<int> (2);
				posted [pair.Key] = range;
				range.Add (pair.Value.LowValue);
				range.Add (pair.Value.HighValue);
			}

			return ZMiniJSON.Json.Serialize (posted);
		}

		/// <summary>
		/// Builds an ordered array of single-key objects, e.g. [{"members":"DESC"},{"name":"ASC"}].
		/// Sort priority follows list order, and a key may appear more than once.
		/// </summary>
		private static String FormatSortCriteria (List<SortCriteria> sortCriteria)
		{
			// v. awkward Service API structure
			var sortFields = new List<object> (0);
			foreach (SortCriteria pair in sortCriteria)
			{
				var criteria = new Dictionary<String, String> ();
				sortFields.Add (criteria);
				criteria.Add (pair.Key, pair.Descending ? "DESC" : "ASC");
			}
			
			return ZMiniJSON.Json.Serialize (sortFields);
		}

		/// <summary>
		/// Parsing and wrapping always happen, even when no callback is given. Because
		/// ParseResponseContainer never returns null, the args always have a container, and Result
		/// alone tells a network failure from a method failure.
		/// </summary>
		private static void CommonCallback<T> (ServiceClientResult<String> result, Callback<T> callback, params GuildsModelV2.ResultCode[] silentFailures) where T : ILoadJson, new ()
		{
			GuildsModelV2.ResponseContainer<T> container = GuildsV2.ParseResponseContainer<T> (result);
			CallbackArgs<T> args = new CallbackArgs<T> (result, container);
			
			if (callback != null)
			{
				callback (args);
			}
		}

		#region Utility

		/// <summary>
		/// Unlike the other endpoints, this passes the raw ServiceClientResult straight to the
		/// caller without parsing, so the caller must handle the null results that ServiceCall
		/// gives on failure.
		/// </summary>
		public static void GetBatchMeta(IList guildIds, Action<ServiceClientResult<String>> callback)
		{
			ServiceCallJson (WebMethod.Post, "batch/meta", guildIds, callback);
		}

		#endregion

		#region API - Guild

		/// <summary>Guild domain.</summary>
		public static class Guild
		{
			/// <summary>Get Guild</summary>
			/// <param name="guildId"></param>
			/// <param name="callback"></param>
			public static void Get (String guildId, Callback<GuildsModelV2.GuildDataModel> callback)
			{
				// guildId is inserted into the path unescaped, as in the other single-id paths in
				// this class.
				GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}", guildId), null, delegate (ServiceClientResult<String> result) {
					CommonCallback(result, callback);
				});
			}

			/// <summary>Delete Guild</summary>
			/// <param name="guildId"></param>
			/// <param name="callback"></param>
			public static void Delete (String guildId, Callback<GuildsModelV2.GenericDataModel> callback)
			{
				GuildsV2.ServiceCall (WebMethod.Delete, string.Format ("guild/{0}", guildId), null, delegate (ServiceClientResult<String> result) {
					CommonCallback(result, callback);
				});
			}

			/// <summary>Create Guild</summary>
			/// <param name="createParameters"></param>
			/// <param name="callback"></param>
			public static void Create (GuildsModelV2.GuildCreateParameters createParameters, Callback<GuildsModelV2.GuildCreateResponseDataModel> callback)
			{
				// Fills in the local player as creator by writing to the caller's parameter
				// object, so the change is visible to the caller after the call.
				if (createParameters.CreatorPlayerId == null) {
					// Optional creator player ID, use local player ID
					createParameters.CreatorPlayerId = GuildsV2.PlayerId;
				}

				// The body is whatever ToJson returns; the serialization overload is chosen from
				// its static type.
				GuildsV2.ServiceCallJson (WebMethod.Post, "guild", createParameters.ToJson (), delegate (ServiceClientResult<String> result) {
					CommonCallback(result, callback);
				});
			}

			/// <summary>Guild Full Information</summary>
			/// <param name="guildId"></param>
			/// <param name="callback"></param>
			public static void GetWithFullInformation (String guildId, Callback<GuildsModelV2.FullGuildDataModel> callback)
			{
				GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/full", guildId), null, delegate (ServiceClientResult<String> result) {
					CommonCallback(result, callback);
				});
			}

			#region Guild Attributes
			/// <summary>Guild Attributes</summary>
			public static class Attributes
			{
				public static void Get (String guildId, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/attributes", guildId), null, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}

				public static void Put (String guildId, Dictionary<String, object> attributes, Callback<GuildsModelV2.GuildDataModel> callback)
				{
					GuildsV2.ServiceCallJson (WebMethod.Put, string.Format ("guild/{0}/attributes", guildId), attributes, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}

				public static void GetSubset (String guildId, String[] attributeKeysToGet, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					// The requested keys become one escaped comma-separated path segment.
					GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/attributes/{1}", guildId, EncodeCSV (attributeKeysToGet)), null, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}
			}
			#endregion

			#region Guild Currencies
			/// <summary>Guild Currencies</summary>
			public static class Currencies
			{
				public static void GetAmount (String guildId, String currencyName, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/currencies/{1}", guildId, currencyName), null, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}

				public static void GetAmounts (String guildId, String[] currencyNames, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/currencies/{1}", guildId, EncodeCSV (currencyNames)), null, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}

				public static void PutValues (String guildId, Dictionary<String, long> currencyValues, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					GuildsV2.ServiceCallJson (WebMethod.Put, string.Format ("guild/{0}/currencies", guildId), currencyValues, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}

				public static void PostTransaction (String guildId, GuildsModelV2.CurrencyActionParameters action, Callback<GuildsModelV2.MultipleGuildCurrencyTransactionDataModel> callback)
				{
					// A single action is wrapped in a one-element list so it goes to the same
					// array-taking transaction endpoint as PostTransactions.
					var vanillaList = new List<object> (0);
					vanillaList.Add (action.ToJson ());

					GuildsV2.ServiceCallJson (WebMethod.Post, string.Format ("guild/{0}/currencies/transaction", guildId), vanillaList, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}

				public static void PostTransactions (String guildId, IEnumerable<GuildsModelV2.CurrencyActionParameters> actions, Callback<GuildsModelV2.MultipleGuildCurrencyTransactionDataModel> callback)
				{
					// The actions are enumerated once, before the request. An empty sequence sends
					// "[]", and a null sequence throws before any request is made.
					var vanillaList = new List<object> (0);
					foreach (GuildsModelV2.CurrencyActionParameters action in actions)
					{
						vanillaList.Add (action.ToJson ());
					}

					GuildsV2.ServiceCallJson (WebMethod.Post, string.Format ("guild/{0}/currencies/transaction", guildId), vanillaList, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}
			}
			#endregion

			#region Guild Meta
			/// <summary>Guild Meta</summary>
			public static class Meta
			{
				public static void Get (String guildId, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/meta", guildId), null, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}

				public static void Put (String guildId, Dictionary<String, object> meta, Callback<GuildsModelV2.GuildDataModel> callback)
				{
					GuildsV2.ServiceCallJson (WebMethod.Put, string.Format ("guild/{0}/meta", guildId), meta, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}

				public static void GetSubset (String guildId, String metaKey, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					// A single key is inserted raw, while the array overload below escapes its
					// list through EncodeCSV.
					GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/meta/{1}", guildId, metaKey), null, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}

				public static void GetSubset (String guildId, String[] metaKeys, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/meta/{1}", guildId, EncodeCSV (metaKeys)), null, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}

				public static void Delete (String guildId, String metaKey, Callback<GuildsModelV2.GuildDataModel> callback)
				{
					GuildsV2.ServiceCall (WebMethod.Delete, string.Format ("guild/{0}/meta/{1}", guildId, metaKey), null, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}

				public static void Delete (String guildId, String[] metaKeys, Callback<GuildsModelV2.GuildDataModel> callback)
				{
					GuildsV2.ServiceCall (WebMethod.Delete, string.Format ("guild/{0}/meta/{1}", guildId, EncodeCSV (metaKeys)), null, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}
			}
			#endregion

			#region Guild Meta Group
			/// <summary>Guild Meta Group</summary>
			public static class MetaGroup
			{
				public static void Get (String guildId, String metaGroup, String[] metaKeys, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					// The path is guild/{guildId}/meta/{metaGroup}/{escaped keys}. The group name
					// itself is not escaped.
					GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/meta/{1}/{2}", guildId, metaGroup, EncodeCSV (metaKeys)), null, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}

				public static void Put (String guildId, String metaGroup, Dictionary<String, object> meta, Callback<GuildsModelV2.GuildDataModel> callback)
				{
					// Writes a whole map into the group; the keys come from the body, not the
					// path.
					GuildsV2.ServiceCallJson (WebMethod.Put, string.Format ("guild/{0}/meta/{1}", guildId, metaGroup), meta, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}

				public static void Delete (String guildId, String metaGroup, String metaKey, Callback<GuildsModelV2.GuildDataModel> callback)
				{
					GuildsV2.ServiceCall (WebMethod.Delete, string.Format ("guild/{0}/meta/{1}/{2}", guildId, metaGroup, metaKey), null, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}

				public static void Delete (String guildId, String metaGroup, String[] metaKeys, Callback<GuildsModelV2.GuildDataModel> callback)
				{
					GuildsV2.ServiceCall (WebMethod.Delete, string.Format ("guild/{0}/meta/{1}/{2}", guildId, metaGroup, EncodeCSV (metaKeys)), null, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}
			}
			#endregion
		}
		#endregion

		#region API - Guild Pending
		public static class Pending
		{
			public static void Get (String guildId, int? offset, int? limit, bool? excludeOtherGuildMembers, Callback<GuildsModelV2.GuildPendingUsersDataModel> callback)
			{
				// Only options that are set appear in the query. With all three null, the path
				// ends in "pending?".
				Dictionary<string, string> query = new Dictionary<string, string> ();

				if (offset != null) {
					query ["offset"] = WellezoConvert.ToStringInvariant (offset.Value);
				}
				if (limit != null) {
					query ["limit"] = WellezoConvert.ToStringInvariant (limit.Value);
				}
				if (excludeOtherGuildMembers != null) {
					// Written as lowercase literals because bool.ToString gives "True" and
					// "False".
					query ["excludeOtherGuildMembers"] = (excludeOtherGuildMembers.Value) ? "true" : "false";
				}

				GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/pending?{1}", guildId, GuildsV2.EncodeQuery (query)), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			public static void PostRequestOrInvite (String guildId, String playerId, Callback<GuildsModelV2.GuildMembersDataModel> callback)
			{
				// A null playerId means the local player: the local player can request to join, or
				// a given player can be invited, on the same path.
				if (playerId == null) {
					// Optional playerId, use local player ID
					playerId = GuildsV2.PlayerId;
				}

				GuildsV2.ServiceCall (WebMethod.Post, string.Format ("guild/{0}/pending/player/{1}", guildId, playerId), null, delegate (ServiceClientResult<String> request) {
					// PLAYER_ALREADY_REQUESTED is passed as a silent-failure code. The callback
					// still always runs, with Result MethodFail if the service reports
					// non-success.
					CommonCallback(request, callback, GuildsModelV2.ResultCode.PLAYER_ALREADY_REQUESTED);
				});
			}

			public static void DeleteRequestOrInvite (String guildId, String playerId, Callback<GuildsModelV2.GenericDataModel> callback)
			{
				if (playerId == null) {
					// Optional playerId, use local player ID
					playerId = GuildsV2.PlayerId;
				}

				GuildsV2.ServiceCall (WebMethod.Delete, string.Format ("guild/{0}/pending/player/{1}", guildId, playerId), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}
		}
		#endregion

		#region API - Guild Members
		public static class Members
		{
			public static void Get (String guildId, Callback<GuildsModelV2.GuildMembersDataModel> callback)
			{
				GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/members", guildId), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			public static void RemoveRole (String guildId, String playerId, String role, Callback<GuildsModelV2.GuildMembersDataModel> callback)
			{
				if (playerId == null) {
					// Optional playerId, use local player ID
					playerId = GuildsV2.PlayerId;
				}

				// Same path as AddRole; the HTTP verb (DELETE here, PUT there) decides whether the
				// role is removed or granted.
				GuildsV2.ServiceCall (WebMethod.Delete, string.Format ("guild/{0}/members/player/{1}/role/{2}", guildId, playerId, role), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			public static void AddRole (String guildId, String playerId, String role, Callback<GuildsModelV2.GuildMembersDataModel> callback)
			{
				if (playerId == null) {
					// Optional playerId, use local player ID
					playerId = GuildsV2.PlayerId;
				}

				GuildsV2.ServiceCall (WebMethod.Put, string.Format ("guild/{0}/members/player/{1}/role/{2}", guildId, playerId, role), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			public static void GetPlayersWithRole (String guildId, String role, Callback<GuildsModelV2.GuildMembersDataModel> callback)
			{
				GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/members/roles/{1}", guildId, role), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			public static void GetPlayersWithRoles (String guildId, String[] roles, Callback<GuildsModelV2.GuildMembersDataModel> callback)
			{
				// Several roles are sent as one escaped comma-separated path segment.
				GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/members/roles/{1}", guildId, EncodeCSV (roles)), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			public static void GetPlayerData (String guildId, String playerId, Callback<GuildsModelV2.GuildMembershipDataModel> callback)
			{
				if (playerId == null) {
					// Optional playerId, use local player ID
					playerId = GuildsV2.PlayerId;
				}

				GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/members/player/{1}", guildId, playerId), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			public static void AddPlayerToGuild (String guildId, String playerId, Callback<GuildsModelV2.GuildMembershipDataModel> callback)
			{
				if (playerId == null) {
					// Optional playerId, use local player ID
					playerId = GuildsV2.PlayerId;
				}

				// Adds the player with PUT on the member path; GetPlayerData uses GET on the same
				// path.
				GuildsV2.ServiceCall (WebMethod.Put, string.Format ("guild/{0}/members/player/{1}", guildId, playerId), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			public static void RemovePlayerFromGuild (String guildId, String playerId, Callback<GuildsModelV2.GuildMembersDataModel> callback)
			{
				if (playerId == null) {
					// Optional playerId, use local player ID
					playerId = GuildsV2.PlayerId;
				}

				// Reads a settings value and casts it to String. If it yields null, String.Format
				// throws ArgumentNullException before ServiceCall, and the exception goes to the
				// caller.
				String removeUrl = (String)PelneVexDatabase.GetSetting(GUILD_REMOVE_PLAYER_SETTING);
				
				// The final true makes ServiceCall use the formatted URL as is, without the base
				// and app prefix. Auth headers are still added.
				GuildsV2.ServiceCall(WebMethod.Delete, String.Format(removeUrl, WellezoConstants.AppId, guildId, playerId), null, delegate(ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				}, true); // Path is full
			}

			#region Ban User Methods

			public static void GetBannedPlayers (String guildId, Callback<GuildsModelV2.GuildBannedUsersDataModel> callback)
			{
				GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/{0}/members/banned", guildId), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			public static void Ban (String guildId, String playerId, Callback<GuildsModelV2.GuildBannedUsersDataModel> callback)
			{
				// Unlike most player methods here, a null playerId is not replaced by the local
				// player; it goes into the path as given.
				GuildsV2.ServiceCall (WebMethod.Put, string.Format ("guild/{0}/members/player/{1}/banned", guildId, playerId), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			public static void Unban (String guildId, String playerId, Callback<GuildsModelV2.GuildBannedUsersDataModel> callback)
			{
				GuildsV2.ServiceCall (WebMethod.Delete, string.Format ("guild/{0}/members/player/{1}/banned", guildId, playerId), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			#endregion
		}

		#endregion

		#region API - Guild Search
		public static class Search
		{
			/// <summary>Search Guild Summaries</summary>
			/// <param name="search">Search String</param>
			/// <param name="callback">Callback handler</param>
			public static void SearchByGuildName (
				String search,
				bool queryMode,
				String resultFormat,
				int? offset,
				int? limit,
				Dictionary<String, String> customFields,
				Dictionary<String, CustomRange> customRanges,
				List<SortCriteria> sortCriteria,
				String flags,
				Callback<GuildsModelV2.SearchResultSet<GuildsModelV2.GuildDataModel>> callback)
			{
				// Collects only the filters that are set into one query string and sends it as a
				// GET. An empty or null search term is left out entirely.
				var query = new Dictionary<String, String> ();

				// required parameter with externally acceptable default value
				if (!String.IsNullOrEmpty (search))
				{
					query ["search"] = search;
				}

				if (!String.IsNullOrEmpty (resultFormat))
				{
					query ["resultFormat"] = resultFormat;
				}

				if (offset != null)
				{
					query ["offset"] = WellezoConvert.ToStringInvariant(offset.Value);
				}

				if (limit != null)
				{
					query ["limit"] = WellezoConvert.ToStringInvariant(limit.Value);
				}

				if (customFields != null)
				{
					// The filter maps are JSON-encoded here and then URL-escaped as query values
					// by EncodeQuery.
					query ["customFields"] = GuildsV2.FormatCustomFields (customFields, queryMode);
				}

				if (customRanges != null)
				{
					query ["customRanges"] = GuildsV2.FormatCustomRanges (customRanges);
				}

				if (sortCriteria != null)
				{
					query ["sortFields"] = GuildsV2.FormatSortCriteria (sortCriteria);
				}
				
				if (!String.IsNullOrEmpty (flags))
				{
					query ["flags"] = flags;
				}

				// setting to TRUE enables escaping
				if(!queryMode)
				{
					// Goes with the backslash escaping FormatCustomFields applies when queryMode
					// is false; in query mode neither the escaping nor this flag is sent.
					query ["escape"] = "true";
				}
				
				// All filters travel in the URL; this search sends no body.
				GuildsV2.ServiceCall (WebMethod.Get, string.Format ("guild/search?{0}", GuildsV2.EncodeQuery (query)), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			/// <summary>Search Guild Summaries by Player ID(s)</summary>
			/// <param name="playerIds"></param>
			/// <param name="callback"></param>
			public static void SearchByPlayerIds (
				List<String> playerIds,
				bool queryMode,
				String resultFormat,
				int? offset,
				int? limit,
				Dictionary<String, String> customFields,
				Dictionary<String, CustomRange> customRanges,
				List<SortCriteria> sortCriteria,
				String flags,
				Callback<GuildsModelV2.SearchResultSet<GuildsModelV2.FullGuildDataModel>> callback)
			{
				// Filters go in the query string while the player ids go as a JSON array body via
				// POST. There is no search text or escape parameter, and results come back as full
				// guild models.
				var query = new Dictionary<String, String> ();
			
				if (!String.IsNullOrEmpty (resultFormat))
				{
					query ["resultFormat"] = resultFormat;
				}

				if (offset != null)
				{
					query ["offset"] = WellezoConvert.ToStringInvariant(offset.Value);
				}

				if (limit != null)
				{
					query ["limit"] = WellezoConvert.ToStringInvariant(limit.Value);
				}

				if (customFields != null)
				{
					query ["customFields"] = GuildsV2.FormatCustomFields (customFields, queryMode);
				}

				if (customRanges != null)
				{
					query ["customRanges"] = GuildsV2.FormatCustomRanges (customRanges);
				}

				if (sortCriteria != null)
				{
					query ["sortFields"] = GuildsV2.FormatSortCriteria (sortCriteria);
				}
				
				if (!String.IsNullOrEmpty (flags))
				{
					query ["flags"] = flags;
				}
				
				GuildsV2.ServiceCallJson (WebMethod.Post, string.Format ("guild/search/byplayerid?{0}", GuildsV2.EncodeQuery (query)), playerIds, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}
		}
		#endregion

		#region API - Guild Player
		/// <summary>Guild Player</summary>
		public static class Player
		{
			public static void Get (String playerId, Callback<GuildsModelV2.PlayerDataModel> callback)
			{
				if (playerId == null) {
					// Optional playerId, use local player ID
					playerId = GuildsV2.PlayerId;
				}
				GuildsV2.ServiceCall (WebMethod.Get, string.Format ("player/{0}", playerId), null, delegate (ServiceClientResult<String> request) {
					// PLAYER_NOT_FOUND is passed as a silent-failure code; the callback still
					// receives the args with whatever Result the body produced.
					CommonCallback(request, callback, GuildsModelV2.ResultCode.PLAYER_NOT_FOUND);
				});
			}

			public static void Start (String playerId, Callback<GuildsModelV2.SessionStartDataModel> callback)
			{
				if (playerId == null) {
					// Optional playerId, use local player ID
					playerId = GuildsV2.PlayerId;
				}

				GuildsV2.ServiceCall (WebMethod.Get, string.Format ("player/{0}/start", playerId), null, delegate (ServiceClientResult<String> request) {
					// Both codes are passed as silent-failure codes; a player not in a guild is
					// reported through the same args as any other reply.
					CommonCallback(request, callback, GuildsModelV2.ResultCode.PLAYER_NOT_FOUND, GuildsModelV2.ResultCode.PLAYER_NOT_IN_GUILD);
				});
			}

			public static void GetGuildId (String playerId, Callback<GuildsModelV2.GuildIdDataModel> callback)
			{
				if (playerId == null) {
					// Optional playerId, use local player ID
					playerId = GuildsV2.PlayerId;
				}

				GuildsV2.ServiceCall (WebMethod.Get, string.Format ("player/{0}/guildid", playerId), null, delegate (ServiceClientResult<String> request) {
					// GUILD_NOT_FOUND and PLAYER_NOT_FOUND are passed as silent-failure codes to
					// CommonCallback.
					CommonCallback(request, callback, GuildsModelV2.ResultCode.PLAYER_NOT_FOUND, GuildsModelV2.ResultCode.GUILD_NOT_FOUND);
				});
			}

			public static void GetInvites (String playerId, Callback<GuildsModelV2.GenericDataModel> callback)
			{
				if (playerId == null) {
					// Optional playerId, use local player ID
					playerId = GuildsV2.PlayerId;
				}

				GuildsV2.ServiceCall (WebMethod.Get, string.Format ("player/{0}/invites", playerId), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			public static void GetRequests (String playerId, Callback<GuildsModelV2.StringDataModel> callback)
			{
				if (playerId == null) {
					// Optional playerId, use local player ID
					playerId = GuildsV2.PlayerId;
				}

				GuildsV2.ServiceCall (WebMethod.Get, string.Format ("player/{0}/requests", playerId), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			public static void SystemBan (String playerId, Callback<GuildsModelV2.GenericDataModel> callback)
			{
				// SystemBan uses PUT and SystemUnban uses DELETE on the same systemban path. A
				// null playerId is not defaulted here.
				GuildsV2.ServiceCall (WebMethod.Put, string.Format ("player/{0}/systemban", playerId), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			public static void SystemUnban (String playerId, Callback<GuildsModelV2.GenericDataModel> callback)
			{
				GuildsV2.ServiceCall (WebMethod.Delete, string.Format ("player/{0}/systemban", playerId), null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			#region Guild Player Attributes
			/// <summary>Player Attributes</summary>
			public static class Attributes
			{
				public static void Put (String playerId, String guildId, Dictionary<String, object> attributes, Callback<GuildsModelV2.PlayerDataModel> callback)
				{
					if (playerId == null) {
						// Optional playerId, use local player ID
						playerId = GuildsV2.PlayerId;
					}
					// A null guildId selects player-wide attributes, otherwise guild-scoped ones.
					// Example: "p1" with "g9" gives "player/p1/guild/g9/attributes"; "p1" with
					// null gives "player/p1/attributes".
					String path = guildId == null ? string.Format ("player/{0}/attributes", playerId) : string.Format ("player/{0}/guild/{1}/attributes", playerId, guildId);
					GuildsV2.ServiceCallJson (WebMethod.Put, path, attributes, delegate (ServiceClientResult<String> request) {
						CommonCallback(request, callback);
					});
				}

				public static void Get (String playerId, String guildId, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					if (playerId == null) {
						// Optional playerId, use local player ID
						playerId = GuildsV2.PlayerId;
					}
					String path = guildId == null ? string.Format ("player/{0}/attributes", playerId) : string.Format ("player/{0}/guild/{1}/attributes", playerId, guildId);
					GuildsV2.ServiceCall (WebMethod.Get, path, null, delegate (ServiceClientResult<String> request) {
						CommonCallback(request, callback);
					});
				}

				public static void Delete (String playerId, String guildId, String[] attributes, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					if (playerId == null) {
						// Optional playerId, use local player ID
						playerId = GuildsV2.PlayerId;
					}
					// The attribute names to delete become an escaped comma-separated final
					// segment on either the player-wide or the guild-scoped path.
					String path = guildId == null ? string.Format ("player/{0}/attributes/{1}", playerId, EncodeCSV (attributes)) : string.Format ("player/{0}/guild/{1}/attributes/{2}", playerId, guildId, EncodeCSV (attributes));
					GuildsV2.ServiceCall (WebMethod.Delete, path, null, delegate (ServiceClientResult<String> request) {
						CommonCallback(request, callback);
					});
				}

				public static void GetSubset (String playerId, String guildId, String[] attributes, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					if (playerId == null) {
						// Optional playerId, use local player ID
						playerId = GuildsV2.PlayerId;
					}
					String path = guildId == null ? string.Format ("player/{0}/attributes/{1}", playerId, EncodeCSV (attributes)) : string.Format ("player/{0}/guild/{1}/attributes/{2}", playerId, guildId, EncodeCSV (attributes));
					GuildsV2.ServiceCall (WebMethod.Get, path, null, delegate (ServiceClientResult<String> request) {
						CommonCallback(request, callback);
					});
				}
			}
			#endregion
			#region Guild Player Currencies
			/// <summary>Player Currencies</summary>
			public static class Currencies
			{
				public static void Get (String playerId, String guildId, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					if (playerId == null) {
						// Optional playerId, use local player ID
						playerId = GuildsV2.PlayerId;
					}
					// Same player-wide or guild-scoped path choice as the attribute methods, based
					// only on whether guildId is null.
					String path = guildId == null ? string.Format ("player/{0}/currencies", playerId) : string.Format ("player/{0}/guild/{1}/currencies", playerId, guildId);
					GuildsV2.ServiceCall (WebMethod.Get, path, null, delegate (ServiceClientResult<String> request) {
						CommonCallback(request, callback);
					});
				}

				public static void Put (String playerId, String guildId, Dictionary<String, object> currencies, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					if (playerId == null) {
						// Optional playerId, use local player ID
						playerId = GuildsV2.PlayerId;
					}
					String path = guildId == null ? string.Format ("player/{0}/currencies", playerId) : string.Format ("player/{0}/guild/{1}/currencies", playerId, guildId);
					GuildsV2.ServiceCallJson (WebMethod.Put, path, currencies, delegate (ServiceClientResult<String> request) {
						CommonCallback(request, callback);
					});
				}

				public static void GetSubset (String playerId, String guildId, String[] currencies, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					if (playerId == null) {
						// Optional playerId, use local player ID
						playerId = GuildsV2.PlayerId;
					}
					// The currency names form one escaped comma-separated segment; GET reads that
					// subset and Delete removes it using the same path.
					String path = guildId == null ? string.Format ("player/{0}/currencies/{1}", playerId, EncodeCSV (currencies)) : string.Format ("player/{0}/guild/{1}/currencies/{2}", playerId, guildId, EncodeCSV (currencies));
					GuildsV2.ServiceCall (WebMethod.Get, path, null, delegate (ServiceClientResult<String> request) {
						CommonCallback(request, callback);
					});
				}

				public static void Delete (String playerId, String guildId, String[] currencies, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					if (playerId == null) {
						// Optional playerId, use local player ID
						playerId = GuildsV2.PlayerId;
					}
					String path = guildId == null ? string.Format ("player/{0}/currencies/{1}", playerId, EncodeCSV (currencies)) : string.Format ("player/{0}/guild/{1}/currencies/{2}", playerId, guildId, EncodeCSV (currencies));
					GuildsV2.ServiceCall (WebMethod.Delete, path, null, delegate (ServiceClientResult<String> request) {
						CommonCallback(request, callback);
					});
				}

				public static void PostTransaction (String playerId, String guildId, IEnumerable<GuildsModelV2.CurrencyActionParameters> actions, Callback<GuildsModelV2.PlayerDataModel> callback)
				{
					if (playerId == null) {
						// Optional playerId, use local player ID
						playerId = GuildsV2.PlayerId;
					}

					// Every action is converted to its JSON form up front. A null actions sequence
					// throws NullReferenceException before any request is sent.
					var vanillaList = new List<object> (0);
					foreach (GuildsModelV2.CurrencyActionParameters action in actions)
					{
						vanillaList.Add (action.ToJson ());
					}

					// A null guildId posts to the player-wide transaction endpoint, otherwise to
					// the guild-scoped one.
					String path = guildId == null ? string.Format ("player/{0}/currencies/transaction", playerId) : string.Format ("player/{0}/guild/{1}/currencies/transaction", playerId, guildId);
					GuildsV2.ServiceCallJson (WebMethod.Post, path, vanillaList, delegate (ServiceClientResult<String> result) {
						CommonCallback(result, callback);
					});
				}
			}
			#endregion
			#region Guild Player Meta
			/// <summary>Player Meta</summary>
			public static class Meta
			{
				public static void Get (String playerId, String guildId, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					if (playerId == null) {
						// Optional playerId, use local player ID
						playerId = GuildsV2.PlayerId;
					}
					// Same null-guildId path choice as the other player sub-resources, here for
					// meta.
					String path = guildId == null ? string.Format ("player/{0}/meta", playerId) : string.Format ("player/{0}/guild/{1}/meta", playerId, guildId);
					GuildsV2.ServiceCall (WebMethod.Get, path, null, delegate (ServiceClientResult<String> request) {
						CommonCallback(request, callback);
					});
				}

				public static void Put (String playerId, String guildId, Dictionary<String, object> meta, Callback<GuildsModelV2.PlayerDataModel> callback)
				{
					if (playerId == null) {
						// Optional playerId, use local player ID
						playerId = GuildsV2.PlayerId;
					}
					String path = guildId == null ? string.Format ("player/{0}/meta", playerId) : string.Format ("player/{0}/guild/{1}/meta", playerId, guildId);
					GuildsV2.ServiceCallJson (WebMethod.Put, path, meta, delegate (ServiceClientResult<String> request) {
						CommonCallback(request, callback);
					});
				}

				public static void GetSubset (String playerId, String guildId, String[] meta, Callback<GuildsModelV2.GenericDataModel> callback)
				{
					if (playerId == null) {
						// Optional playerId, use local player ID
						playerId = GuildsV2.PlayerId;
					}
					// The meta key list is escaped by EncodeCSV into the final path segment.
					String path = guildId == null ? string.Format ("player/{0}/meta/{1}", playerId, EncodeCSV (meta)) : string.Format ("player/{0}/guild/{1}/meta/{2}", playerId, guildId, EncodeCSV (meta));
					GuildsV2.ServiceCall (WebMethod.Get, path, null, delegate (ServiceClientResult<String> request) {
						CommonCallback(request, callback);
					});
				}

				public static void Delete (String playerId, String guildId, String[] meta, Callback<GuildsModelV2.PlayerDataModel> callback)
				{
					if (playerId == null) {
						// Optional playerId, use local player ID
						playerId = GuildsV2.PlayerId;
					}
					String path = guildId == null ? string.Format ("player/{0}/meta/{1}", playerId, EncodeCSV (meta)) : string.Format ("player/{0}/guild/{1}/meta/{2}", playerId, guildId, EncodeCSV (meta));
					GuildsV2.ServiceCall (WebMethod.Delete, path, null, delegate (ServiceClientResult<String> request) {
						CommonCallback(request, callback);
					});
				}
			}
			#endregion
		}
		#endregion

		#region API - Guild Configuration
		/// <summary>Guild Configuration</summary>
		public static class Config
		{
			/// <summary>Set Guild Configuration</summary>
			public static void Post (GuildsModelV2.GuildApplicationConfigDataModel config, Callback<GuildsModelV2.GuildApplicationConfigDataModel> callback)
			{
				// Sends the config model's ToJson output as the body and parses the reply as the
				// same config model type.
				GuildsV2.ServiceCallJson (WebMethod.Post, "config", config.ToJson (), delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}

			/// <summary>Get Guild Configuration</summary>
			public static void Get (Callback<GuildsModelV2.GuildApplicationConfigDataModel> callback)
			{
				// The config path has no id segment, so it addresses the settings of the app set
				// by WellezoConstants.AppId.
				GuildsV2.ServiceCall (WebMethod.Get, "config", null, delegate (ServiceClientResult<String> request) {
					CommonCallback(request, callback);
				});
			}
		}
		#endregion
	}
}
