/*
 * Static client for a rewards web service and an identity service. Each public call builds an
 * optional JSON payload, and ServiceCall attaches the current session token and sends the request.
 * When the response arrives, CommonCallback wraps it in CallbackArgs<T>, which reads the HTTP
 * status, the error header and the body. On status 200 it loads the "data" field into a T before
 * the caller's callback runs. Every call needs DapiClientV2.Singleton to hold a session; without
 * one, the request is handed straight back without being sent.
 */
using UnityEngine;
using System.Collections;
using Legacy.Wellezo.Dravalin;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZMiniJSON;

public class VilleRewardService {
	/// <summary>
	/// Unlike the other addresses this one is a mutable static, so it can be reassigned at runtime;
	/// the reward and install paths below are appended to whatever it holds when each call is made.
	/// </summary>
	public static string rewardServiceUrl = "https://api.rewards.example/networkrewards/shared/v1/";
	public const string identityServiceUrl = "https://api.rewards.example/networkidentity/v1/";
	public const string rewardAdminUrl = "http://internal.api.rewards.example/networkrewards/shared/v1/admin/";
	public const string configUrl = rewardAdminUrl + "rewards/config/";

	public const string logGroup = "VilleReward";
	private const bool logOn = true;
	
	/// <summary>
	/// Sent as the "platform" field when registering an install.
	/// </summary>
	public const string platform = "android";	

	// enums -----------
	
	public enum Result {
		Success,
		NetworkFail,
		CallFail,
		BadData		
	};
	
	// delegates ---------
	
	public delegate void Callback<T>(CallbackArgs<T> args) where T : ILoadJson, new();
	
	// public classes ----
	
	public class CallbackArgs<T> where T : ILoadJson, new() {
		public HTTP.Request HttpRequest;
		public int HttpStatus;
		public string ErrorMessage;
		public string ErrorDetails;
		
		public Result Result;		
		public string RawResponse;
		public T ResponseData;
		
		/// <summary>
		/// No response gives NetworkFail with status 0. A non-200 status gives CallFail, plus the
		/// "details" string when the body holds an "error_data" dictionary. A 200 with a "data"
		/// field gives Success or BadData, depending on whether T loads from it. A 200 with an
		/// empty body, non-dictionary JSON or no "data" key leaves Result at Success and
		/// ResponseData at its default.
		/// </summary>
		public CallbackArgs(HTTP.Request request) {
			this.HttpRequest = request;
			if (request.response == null) {
				Log("no response");
				this.Result = Result.NetworkFail;
				this.HttpStatus = 0;
				this.ErrorMessage = "No Response";
				return;
			} else {
				this.HttpStatus = request.response.status;
				// Read from the response header whether or not the status is 200.
				this.ErrorMessage = request.response.headers.Get("Error-Message");
				
				Log("response status: {0} {1}", HttpStatus.ToString(), request.response.message);
				if (HttpStatus != 200) {
					this.Result = Result.CallFail;
					Log("error message: " + this.ErrorMessage);
				}
				
				Log("response data: " + request.response.Text);
				if (!string.IsNullOrEmpty(request.response.Text)) {
					this.RawResponse = request.response.Text;
					
					var dict = Json.Deserialize(request.response.Text) as Dictionary<string, object>;
					if (dict != null) {
						if (HttpStatus == 200) {
							object data;
							if (dict.TryGetValue("data", out data)) {
								T d;
								if (DataModelHelpers.LoadJsonOrDefault<T>(data, out d)) {
									this.ResponseData = d;
									this.Result = Result.Success;
								} else {
									this.Result = Result.BadData;
								}
							}
						} else {
							object errorData;
							if (dict.TryGetValue("error_data", out errorData)) {
								var eDict = errorData as Dictionary<string, object>;
								if (eDict != null) {
									this.ErrorDetails = eDict.GetOrDefault("details", string.Empty);
									
									Log("error details: " + this.ErrorDetails);
								}
							}
						}
					}
				}
			}
			
			return;
		}
		
		/// <summary>
		/// Produces text such as "result: BadData, raw response: " followed by the body.
		/// </summary>
		public string GetDiagnosticStr() {
			return string.Format("result: {0}, raw response: {1}", this.Result, this.RawResponse);
		}
	}
	
	public static class Session {
		/// <summary>
		/// If session is null, an empty payload is posted. Otherwise the token is keyed by the
		/// numeric network id as a string, so an SnId of 1 gives {"1": token}; experiments are sent
		/// only when the list is non-empty, and the client id is added.
		/// </summary>
		public static void Register(WellezoUsersession session, List<string> experiments, Callback<SessionDataModel> callback) {
			var payload = new Dictionary<string, object>();
			
			var tokensList = new Dictionary<string, string>();
			if (session != null) {
				tokensList[((int)session.SnId).ToString()] = session.SessionToken;
				payload["authTokens"] = tokensList;
				
				if (experiments != null && experiments.Count > 0) {
					payload["experiments"] = experiments;
				}
				
				payload["clientID"] = (int)WellezoConstants.ClientId;
			}
			
			ServiceCall("POST", identityServiceUrl + "session", payload, (request) => CommonCallback<SessionDataModel>(request, callback));
		}
	}
	
	public static class Rewards {
		/// <summary>
		/// Fetch and Grant send no body, so ServiceCall adds no Content-Type for them.
		/// </summary>
		public static void Fetch(Callback<RewardDataModel> callback) {
			ServiceCall("GET", rewardServiceUrl + "rewards", null, (request) => CommonCallback<RewardDataModel>(request, callback));
		}
		
		public static void Grant(Callback<NoDataModel> callback) {
			ServiceCall("POST", rewardServiceUrl + "rewards/grant", null, (request) => CommonCallback<NoDataModel>(request, callback));
		}
		
		/// <summary>
		/// rewards must be non-null because it is enumerated; each reward's ToDictionary output
		/// becomes one element of "items", in list order.
		/// </summary>
		public static void Redeem(List<VilleReward> rewards, Callback<RedeemResultModel> callback) {
			var payload = new Dictionary<string, object>();
			
			var itemsList = new List<System.Collections.IDictionary>();
			foreach (var reward in rewards) {
				itemsList.Add(reward.ToDictionary());
			}
			payload["items"] = itemsList;
			
			ServiceCall("POST", rewardServiceUrl + "rewards/redeem", payload, (request) => CommonCallback<RedeemResultModel>(request, callback));
		}
	}
	
	public static class Installs {
		public static void Fetch(Callback<InstallDataModel> callback) {
			ServiceCall("GET", rewardServiceUrl + "installs", null, (request) => CommonCallback<InstallDataModel>(request, callback));
		}
		
		public static void Grant(Callback<NoDataModel> callback) {
			ServiceCall("POST", rewardServiceUrl + "installs/grant", null, (request) => CommonCallback<NoDataModel>(request, callback));
		}
		
		public static void Register(string targetAppKey, Callback<NoDataModel> callback) {
			// Built from string pairs, which ServiceCall accepts through the non-generic
			// IDictionary it serializes.
			var payload = new Dictionary<string, string>();
			payload["appKey"] = targetAppKey;
			payload["platform"] = platform;
			
			ServiceCall("POST", rewardServiceUrl + "installs/register", payload, (request) => CommonCallback<NoDataModel>(request, callback));
		}
		
		public static void Redeem(List<VilleReward> rewards, Callback<RedeemResultModel> callback) {
			var payload = new Dictionary<string, object>();
			
			var itemsList = new List<System.Collections.IDictionary>();
			foreach (var reward in rewards) {
				itemsList.Add(reward.ToDictionary());
			}
			payload["items"] = itemsList;
			
			ServiceCall("POST", rewardServiceUrl + "installs/redeem", payload, (request) => CommonCallback<RedeemResultModel>(request, callback));
		}
	}
	
	// private helpers -------- 	
	
	private static void CommonCallback<T>(HTTP.Request request, Callback<T> callback) where T : ILoadJson, new() {
		// CallbackArgs is built even when callback is null, so the response is still parsed.
		var args = new CallbackArgs<T>(request);
		if (callback != null) {
			callback(args);
		}
	}
	
	private static void Log(string logFormat, params string[] args) {
	}
	
	private static void ServiceCall(string method, string url, IDictionary payload, System.Action<HTTP.Request> callback) {
		Log("calling: method: " + method + " url: " + url);
		Log("payload: " + Json.Serialize(payload));
		var request = new HTTP.Request(method, url);
		// The session is read at send time, so the header carries whichever token is current when
		// each call is made.
		var session = DapiClientV2.Singleton.CurrentSessionObject;
		if (session == null) {
			// With no session, the callback runs synchronously with the unsent request, and no
			// Authorization header or body is set.
			callback(request);
			return;
		}

		Log("token: " + session.SessionToken);
		request.headers.Add("Authorization", "token " + session.SessionToken);
		
		if (payload != null) {
			// The JSON content type and the UTF-8 body are added only for calls that pass a
			// payload.
			request.headers.Add("Content-Type", "application/json");
			request.bytes = System.Text.Encoding.UTF8.GetBytes(Json.Serialize(payload));
		}
		request.Send(callback);
	}
}
