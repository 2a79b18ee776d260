using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// The Facebook channel of WellezoMiSocial, on the Facebook SDK: read access logs the player in
	/// to Facebook; login makes the Facebook session (the user's zid, id and access token) while the
	/// SDK is logged in; a story is posted to the player's feed through the Graph API.
	/// </summary>
	public class WellezoMiSocialFacebook : WellezoMiSocial.IConnectChannel, WellezoMiSocial.IStoryChannel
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
			FB.LogInWithReadPermissions(permissions, result =>
			{
				if (result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.AccessToken == null)
				{
					DRAVALINComponent.Singleton.CallbackError(callbackId);
					return;
				}
				DRAVALINComponent.Singleton.CallbackComplete(callbackId);
			});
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
			FB.LogInWithPublishPermissions(new List<string> { FB_PUBLISH_PERMISSION }, result =>
			{
				if (result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.AccessToken == null)
				{
					DRAVALINComponent.Singleton.CallbackError(callbackId);
					return;
				}
				DRAVALINComponent.Singleton.CallbackComplete(callbackId);
			});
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
	}
}
