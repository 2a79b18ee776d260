// Stands in for PlayGamesPlatform of the Google Play Games plugin for Unity. There is no Play Games service here: the local user signs in as this device's player, who then gets a one-time server auth code (made here) for each asking.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	/// <summary>
	/// The Play Games social platform: its local user and its server auth codes.
	/// </summary>
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform instance;

		private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

		private PlayGamesPlatform()
		{
		}

		/// <summary>
		/// Whether the plugin writes its debug log.
		/// </summary>
		public static bool DebugLogEnabled { get; set; }

		/// <summary>
		/// The platform; made on first use.
		/// </summary>
		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayGamesPlatform();
				}
				return instance;
			}
		}

		/// <summary>
		/// Makes the platform the one in use (Social's) and returns it.
		/// </summary>
		public static PlayGamesPlatform Activate()
		{
			UnityEngine.Social.Active = Instance;
			if (DebugLogEnabled)
			{
				UnityEngine.Debug.Log("[Play Games] Activated");
			}
			return Instance;
		}

		/// <summary>
		/// The player on Play Games.
		/// </summary>
		public ILocalUser localUser
		{
			get { return user; }
		}

		/// <summary>
		/// Asks for a one-time code the game's server trades for a token. Only a signed-in player
		/// gets one; otherwise the callback gets NotAuthorized and no code.
		/// </summary>
		public void GetServerAuthCode(Action<ResponseStatus, string> callback)
		{
			if (callback != null)
			{
				if (user.authenticated)
				{
					callback(ResponseStatus.Success, Guid.NewGuid().ToString("N"));
				}
				else
				{
					callback(ResponseStatus.NotAuthorized, null);
				}
			}
		}
	}
}
