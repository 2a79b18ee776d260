// Stands in for PlayGamesPlatform of the Google Play Games plugin for Unity. There is no Play Games service here: sign-in never succeeds and no server auth code is given.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	/// <summary>
	/// The Play Games social platform: its local user and its server auth codes.
	/// </summary>
	public class PlayGamesPlatform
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
		/// Makes the platform the one in use and returns it.
		/// </summary>
		public static PlayGamesPlatform Activate()
		{
			if (DebugLogEnabled)
			{
				UnityEngine.Debug.Log("[Play Games] Activated");
			}
			return Instance;
		}

		/// <summary>
		/// The player signed in to Play Games (never signed in here).
		/// </summary>
		public ILocalUser localUser
		{
			get { return user; }
		}

		/// <summary>
		/// Asks for a one-time code the game's server trades for a token. Only a signed-in player
		/// gets one, so the callback gets NotAuthorized and no code.
		/// </summary>
		public void GetServerAuthCode(Action<ResponseStatus, string> callback)
		{
			if (callback != null)
			{
				callback(ResponseStatus.NotAuthorized, null);
			}
		}
	}
}
