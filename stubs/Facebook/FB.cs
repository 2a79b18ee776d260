// Stands in for the Facebook SDK for Unity (Facebook.Unity). There is no Facebook here: a login
// signs the player in as this device's Facebook user (a user id and an access token made for this
// device, with the permissions asked for), and the SDK keeps that access token on the device
// (PlayerPrefs) until it logs out, so a later start is still logged in. A player who declines the
// login dialog gets a cancelled result. The Graph API posts for the logged-in user and keeps each
// post (FB.Posts); logged out, it answers an error.
using System;
using System.Collections.Generic;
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

	public enum HttpMethod
	{
		POST
	}

	/// <summary>
	/// A Graph API call's answer: its error, or the raw answer.
	/// </summary>
	public interface IGraphResult
	{
		string Error { get; }
		string RawResult { get; }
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

	public static class FB
	{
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

		class GraphResult : IGraphResult
		{
			public string Error { get; set; }
			public string RawResult { get; set; }
		}

		/// <summary>
		/// What the player posted through the Graph API: each post's path and its form data.
		/// </summary>
		public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Posts = new List<KeyValuePair<string, Dictionary<string, string>>>();

		/// <summary>
		/// Posts to the Graph API as the logged-in user: the post is kept and answered with its id.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			GraphResult result = new GraphResult();
			if (!IsLoggedIn)
			{
				result.Error = "An active access token must be used.";
			}
			else
			{
				Posts.Add(new KeyValuePair<string, Dictionary<string, string>>(query, new Dictionary<string, string>(formData ?? new Dictionary<string, string>())));
				result.RawResult = "{\"id\":\"" + Posts.Count + "\"}";
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}
	}
}
