using System;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// The Facebook channel of WellezoMiSocial. There is no Facebook here: it never signs in, so
	/// login and read access fail and no permission is granted.
	/// </summary>
	public class WellezoMiSocialFacebook : WellezoMiSocial.IConnectChannel
	{
		/// <summary>
		/// The permission to read the player's friends list.
		/// </summary>
		public const string FB_FRIENDSLIST_PERMISSION = "user_friends";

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
			DRAVALINComponent.Singleton.CallbackError(callbackId);
		}

		public void EnsureRead(string callbackId)
		{
			DRAVALINComponent.Singleton.CallbackError(callbackId);
		}

		public void Logout(string callbackId)
		{
			DRAVALINComponent.Singleton.CallbackComplete(callbackId);
		}

		/// <summary>
		/// Reports whether the player granted the permission; never, as nobody is signed in.
		/// </summary>
		public void HasPermission(string permission, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}
	}
}
