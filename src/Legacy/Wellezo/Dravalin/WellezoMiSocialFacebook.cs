using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// The Facebook channel of WellezoMiSocial, on the Facebook SDK: read access logs the player in
	/// to Facebook; login makes the Facebook session (the user's zid, id and access token) while the
	/// SDK is logged in. Its friends are the user's Facebook friends; its requests are Facebook's
	/// app requests; a story is posted to the player's feed through the Graph API.
	/// </summary>
	public class WellezoMiSocialFacebook : WellezoMiSocial.IFriendChannel, WellezoMiSocial.IInvitableFriendChannel, WellezoMiSocial.IRequestChannel, WellezoMiSocial.IStoryChannel
	{
		/// <summary>
		/// The permission to read the player's friends list.
		/// </summary>
		public const string FB_FRIENDSLIST_PERMISSION = "user_friends";

		/// <summary>
		/// The permission to post stories for the player.
		/// </summary>
		public const string FB_PUBLISH_PERMISSION = "publish_actions";

		/// <summary>
		/// The setting that caps how often the player is asked for the friends list permission.
		/// </summary>
		public const string FB_FRIENDSLIST_MAX_REQUEST_SETTING = "FBFriendsListMaxRequests";

		/// <summary>
		/// Whether the next login also asks for publishing rights.
		/// </summary>
		public static bool AskForPublish;

		public static bool FBFriendsPermission;

		/// <summary>
		/// How often the player has been asked for the friends list permission.
		/// </summary>
		public static int FBFriendsRequestCount;

		/// <summary>
		/// The experiment variant that decides whether the email permission is asked for.
		/// </summary>
		public static int FB_Email_Permission_Variant;

		/// <summary>
		/// Raised with the status and message when loading the friends list fails.
		/// </summary>
		public static event Action<int, string> FacebookFriendsError;

		public void Login(string callbackId)
		{
			AccessToken token = AccessToken.CurrentAccessToken;
			if (!FB.IsLoggedIn || token == null)
			{
				DRAVALINComponent.Singleton.CallbackError(callbackId);
				return;
			}
			string snuid = token.UserId;
			Dictionary<string, Dictionary<string, string>> ret = new Dictionary<string, Dictionary<string, string>>();
			ret[snuid] = new Dictionary<string, string>();
			ret[snuid]["me"] = "true";
			WellezoMiSocial.GetZids(ZDKSNID.Facebook, ret, () =>
			{
				long zid;
				string zidString;
				ret[snuid].TryGetValue("zid", out zidString);
				if (!long.TryParse(zidString, out zid))
				{
					DRAVALINComponent.Singleton.CallbackError(callbackId);
					return;
				}
				WellezoUsersession session = new WellezoUsersession(ZDKSNID.Facebook, WellezoConstants.AppId);
				session.Zid = zid;
				session.UserId = snuid;
				session.SessionToken = token.TokenString;
				session.Expires = WellezoConvert.ToStringInvariant(new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds());
				WellezoUsersessionManager.Singleton.AddSession(session);
				FBFriendsPermission = token.Permissions.Contains(FB_FRIENDSLIST_PERMISSION);
				FB.API("/me?fields=name", HttpMethod.GET, result =>
				{
					if (string.IsNullOrEmpty(result.Error) && result.ResultDictionary.ContainsKey("name"))
					{
						WellezoMiSocial.PlayerName = WellezoConvert.ToStringInvariant(result.ResultDictionary["name"]);
					}
				});
				DRAVALINComponent.Singleton.CallbackComplete(callbackId);
			},
			() => DRAVALINComponent.Singleton.CallbackError(callbackId));
		}

		/// <summary>
		/// Logs the player in to Facebook, asking for the profile, the friends list and, by the
		/// experiment's variant, the email; a declined or failed login is an error.
		/// </summary>
		public void EnsureRead(string callbackId)
		{
			List<string> permissions = new List<string> { "public_profile", FB_FRIENDSLIST_PERMISSION };
			if (FB_Email_Permission_Variant > 1)
			{
				permissions.Add("email");
			}
			FB.LogInWithReadPermissions(permissions, LoginAnswer(callbackId));
		}

		/// <summary>
		/// Completes the callback once the player logged in; a declined or failed login is an error.
		/// </summary>
		static FacebookDelegate<ILoginResult> LoginAnswer(string callbackId)
		{
			return result =>
			{
				if (result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.AccessToken == null)
				{
					DRAVALINComponent.Singleton.CallbackError(callbackId);
					return;
				}
				DRAVALINComponent.Singleton.CallbackComplete(callbackId);
			};
		}

		public void Logout(string callbackId)
		{
			FB.LogOut();
			DRAVALINComponent.Singleton.CallbackComplete(callbackId);
		}

		/// <summary>
		/// Makes sure the player granted the publishing permission, asking for it when not; a
		/// declined or failed login is an error.
		/// </summary>
		public void EnsurePost(string callbackId)
		{
			if (FB.IsLoggedIn && AccessToken.CurrentAccessToken.Permissions.Contains(FB_PUBLISH_PERMISSION))
			{
				DRAVALINComponent.Singleton.CallbackComplete(callbackId);
				return;
			}
			FB.LogInWithPublishPermissions(new List<string> { FB_PUBLISH_PERMISSION }, LoginAnswer(callbackId));
		}

		/// <summary>
		/// Posts the story, the action (its path) on the object (its type and address), with the
		/// optional arguments; the callback hears whether it was posted.
		/// </summary>
		public void PostStory(string actionPath, string objectType, string objectPath, Action<bool> callback = null, Dictionary<string, string> optionalArgs = null)
		{
			Dictionary<string, string> formData = optionalArgs == null ? new Dictionary<string, string>() : new Dictionary<string, string>(optionalArgs);
			formData[objectType] = objectPath;
			FB.API(actionPath, HttpMethod.POST, result =>
			{
				if (callback != null)
				{
					callback(result != null && string.IsNullOrEmpty(result.Error));
				}
			}, formData);
		}

		/// <summary>
		/// Reports whether the player granted the permission to the logged-in token.
		/// </summary>
		public void HasPermission(string permission, Action<bool> callback)
		{
			AccessToken token = AccessToken.CurrentAccessToken;
			if (callback != null)
			{
				callback(FB.IsLoggedIn && token.Permissions.Contains(permission));
			}
		}

		/// <summary>
		/// Loads a page of the user's Facebook friends, each by its user id with its network id and
		/// whether it plays the game ("installed"); a full page asks for the next.
		/// </summary>
		public void Friends(int offset, int limit, WellezoMiSocial.CacheFriendsCallback cacheFriends)
		{
			FB.API("/me/friends?fields=id,name,installed&offset=" + offset + "&limit=" + limit, HttpMethod.GET, result =>
			{
				if (!string.IsNullOrEmpty(result.Error))
				{
					if (FacebookFriendsError != null)
					{
						FacebookFriendsError(0, result.Error);
					}
					cacheFriends(ZDKSNID.Facebook, null, null);
					return;
				}
				List<object> page = (List<object>)result.ResultDictionary["data"];
				Dictionary<string, Dictionary<string, string>> data = new Dictionary<string, Dictionary<string, string>>();
				foreach (Dictionary<string, object> friend in page)
				{
					string id = WellezoConvert.ToStringInvariant(friend["id"]);
					data[id] = new Dictionary<string, string> { { "snUid", WellezoConvert.ToStringInvariant((int)ZDKSNID.Facebook) + ":" + id } };
					if (friend.ContainsKey("name"))
					{
						data[id]["name"] = WellezoConvert.ToStringInvariant(friend["name"]);
					}
					if (friend.ContainsKey("installed"))
					{
						data[id]["installed"] = "true";
					}
				}
				cacheFriends(ZDKSNID.Facebook, data, page.Count < limit ? (Action)null : () => Friends(offset + limit, limit, cacheFriends));
			});
		}

		/// <summary>
		/// Loads the user's Facebook friends who do not play, each by its id (the code an invite is
		/// sent to) with its network id and name.
		/// </summary>
		public void InvitableFriends(int limit, WellezoMiSocial.CacheInvitableFriendsCallback cacheInvitableFriends)
		{
			FB.API("/me/invitable_friends?fields=id,name&limit=" + limit, HttpMethod.GET, result =>
			{
				Dictionary<string, Dictionary<string, string>> data = new Dictionary<string, Dictionary<string, string>>();
				foreach (Dictionary<string, object> friend in string.IsNullOrEmpty(result.Error) ? (List<object>)result.ResultDictionary["data"] : new List<object>())
				{
					string id = WellezoConvert.ToStringInvariant(friend["id"]);
					data[id] = new Dictionary<string, string> { { "snUid", WellezoConvert.ToStringInvariant((int)ZDKSNID.Facebook) + ":" + id }, { "inviteCode", id }, { "name", friend.ContainsKey("name") ? WellezoConvert.ToStringInvariant(friend["name"]) : null } };
				}
				cacheInvitableFriends(ZDKSNID.Facebook, data);
			});
		}

		/// <summary>
		/// Sends an app request to the friends (by user id); the callback gets those it went to.
		/// </summary>
		public void Request(string[] snuids, string title, string body, Dictionary<string, string> mapOfArgs, Action<List<string>> reqCb, Action errCb)
		{
			string data = mapOfArgs == null ? string.Empty : ZMiniJSON.Json.Serialize(mapOfArgs);
			FB.AppRequest(body, snuids, null, null, null, data, title, result =>
			{
				if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
				{
					errCb();
					return;
				}
				reqCb(result.To.ToList());
			});
		}

		/// <summary>
		/// The app requests sent to the user.
		/// </summary>
		public void GetRequests(Action<List<object>> callback)
		{
			FB.API("/me/apprequests", HttpMethod.GET, result => callback(string.IsNullOrEmpty(result.Error) ? (List<object>)result.ResultDictionary["data"] : null));
		}

		public void DeleteRequest(string requestId)
		{
			FB.API("/" + requestId, HttpMethod.DELETE, null);
		}
	}
}
