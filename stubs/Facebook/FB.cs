// Stands in for the Facebook SDK for Unity (Facebook.Unity). There is no Facebook here: a login
// signs the player in as this device's Facebook user (a user id and an access token made for this
// device, with the permissions asked for), and the SDK keeps that access token on the device
// (PlayerPrefs) until it logs out, so a later start is still logged in. A player who declines the
// login dialog gets a cancelled result. The Graph API (the user's friends, the app requests sent
// and received, the stories posted) is asked of the Facebook service at FB.GraphUrl, which the
// server stand-in answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result);

	/// <summary>
	/// How a login ended: cancelled by the player, failed with an error, or with the access token.
	/// </summary>
	public interface ILoginResult
	{
		bool Cancelled { get; }
		string Error { get; }
		AccessToken AccessToken { get; }
	}

	/// <summary>
	/// The signed-in user's access token: the user, the token and the permissions granted.
	/// </summary>
	public class AccessToken
	{
		const string kPrefKey = "FacebookAccessToken";

		public string UserId { get; private set; }
		public string TokenString { get; private set; }
		public DateTime ExpirationTime { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }

		/// <summary>
		/// The token the SDK keeps on the device; null when logged out.
		/// </summary>
		public static AccessToken CurrentAccessToken
		{
			get
			{
				string[] kept = PlayerPrefs.GetString(kPrefKey, string.Empty).Split('\t');
				if (kept.Length < 4)
				{
					return null;
				}
				return new AccessToken
				{
					UserId = kept[0],
					TokenString = kept[1],
					ExpirationTime = new DateTime(long.Parse(kept[2]), DateTimeKind.Utc),
					Permissions = kept[3].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
				};
			}
			internal set
			{
				if (value == null)
				{
					PlayerPrefs.DeleteKey(kPrefKey);
				}
				else
				{
					PlayerPrefs.SetString(kPrefKey, string.Join("\t", value.UserId, value.TokenString, value.ExpirationTime.Ticks.ToString(), string.Join(",", value.Permissions)));
				}
				PlayerPrefs.Save();
			}
		}

		internal static AccessToken ForThisDevice(IEnumerable<string> permissions)
		{
			// This device's Facebook user: a numeric id, as Facebook's are, from the device's id.
			ulong id = Convert.ToUInt64(SystemInfo.deviceUniqueIdentifier.Substring(0, 12), 16);
			return new AccessToken
			{
				UserId = (100000000000000UL + id % 900000000000000UL).ToString(),
				TokenString = Guid.NewGuid().ToString("N"),
				ExpirationTime = DateTime.UtcNow.AddDays(60),
				Permissions = new List<string>(permissions)
			};
		}
	}

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	/// <summary>
	/// A Graph API answer: the error, else the answer's JSON as dictionaries and lists.
	/// </summary>
	public interface IGraphResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	/// <summary>
	/// How the app request dialog ended: the request's id and the users it went to.
	/// </summary>
	public interface IAppRequestResult
	{
		bool Cancelled { get; }
		string Error { get; }
		string RequestID { get; }
		IEnumerable<string> To { get; }
	}

	public static class FB
	{
		class GraphResult : IGraphResult, IAppRequestResult
		{
			public string Error { get; set; }
			public IDictionary<string, object> ResultDictionary { get; set; }
			public bool Cancelled { get; set; }
			public string RequestID { get; set; }
			public IEnumerable<string> To { get; set; }
		}

		/// <summary>
		/// The Facebook service's address; the server stand-in points it at itself.
		/// </summary>
		public static string GraphUrl = "https://graph.facebook.com";

		class LoginResult : ILoginResult
		{
			public bool Cancelled { get; set; }
			public string Error { get; set; }
			public AccessToken AccessToken { get; set; }
		}

		/// <summary>
		/// Whether the player declines the next login dialog.
		/// </summary>
		public static bool PlayerDeclines;

		public static bool IsLoggedIn
		{
			get
			{
				AccessToken token = AccessToken.CurrentAccessToken;
				return token != null && token.ExpirationTime > DateTime.UtcNow;
			}
		}

		/// <summary>
		/// Asks the player to log in and grant the permissions; the player's answer comes back at once.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LoginResult result = new LoginResult { Cancelled = PlayerDeclines };
			PlayerDeclines = false;
			if (!result.Cancelled)
			{
				AccessToken.CurrentAccessToken = AccessToken.ForThisDevice(permissions ?? new string[0]);
				result.AccessToken = AccessToken.CurrentAccessToken;
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		/// <summary>
		/// Asks the player to grant the publishing permissions too: the token keeps those granted before.
		/// </summary>
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			List<string> all = new List<string>(permissions ?? new string[0]);
			if (IsLoggedIn)
			{
				all.AddRange(AccessToken.CurrentAccessToken.Permissions);
			}
			LogInWithReadPermissions(all, callback);
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>
		/// Asks the Graph API (as the logged-in user: "me" is the user's id); the answer comes back at once.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			GraphResult result = Ask(query, method, formData);
			if (callback != null)
			{
				callback(result);
			}
		}

		/// <summary>
		/// The app request dialog, which the player sends to the users named: the request goes to
		/// each, and the answer names it and them.
		/// </summary>
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			List<string> recipients = to == null ? new List<string>() : to.ToList();
			GraphResult result = Ask("/me/apprequests", HttpMethod.POST, new Dictionary<string, string> { { "to", string.Join(",", recipients) }, { "message", message }, { "title", title }, { "data", data ?? string.Empty } });
			if (result.Error == null)
			{
				result.RequestID = Convert.ToString(result.ResultDictionary["request"]);
				result.To = recipients;
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		static GraphResult Ask(string query, HttpMethod method, IDictionary<string, string> formData)
		{
			AccessToken token = AccessToken.CurrentAccessToken;
			if (!IsLoggedIn)
			{
				return new GraphResult { Error = "not logged in" };
			}
			string path = query.TrimStart('/');
			if (path == "me" || path.StartsWith("me/", StringComparison.Ordinal) || path.StartsWith("me?", StringComparison.Ordinal))
			{
				path = token.UserId + path.Substring(2);
			}
			string url = GraphUrl.TrimEnd('/') + "/" + path + (path.Contains("?") ? "&" : "?") + "access_token=" + token.TokenString;
			try
			{
				using (HttpClient http = new HttpClient())
				using (HttpRequestMessage request = new HttpRequestMessage(new System.Net.Http.HttpMethod(method.ToString()), url))
				{
					if (formData != null)
					{
						request.Content = new FormUrlEncodedContent(formData);
					}
					HttpResponseMessage reply = http.Send(request);
					string text = reply.Content.ReadAsStringAsync().Result;
					if (!reply.IsSuccessStatusCode)
					{
						return new GraphResult { Error = text };
					}
					return new GraphResult { ResultDictionary = (IDictionary<string, object>)Plain(JsonDocument.Parse(text).RootElement) };
				}
			}
			catch (HttpRequestException e)
			{
				return new GraphResult { Error = e.Message };
			}
		}

		static object Plain(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					return element.EnumerateObject().ToDictionary(p => p.Name, p => Plain(p.Value));
				case JsonValueKind.Array:
					return element.EnumerateArray().Select(Plain).ToList();
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					return element.GetInt64();
				case JsonValueKind.True:
				case JsonValueKind.False:
					return element.GetBoolean();
				default:
					return null;
			}
		}
	}
}
