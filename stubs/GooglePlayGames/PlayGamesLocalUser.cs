// Stands in for PlayGamesLocalUser of the Google Play Games plugin for Unity. Sign-in signs in this device's player (an id made from the device's id); there is no avatar.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	/// <summary>
	/// The player on Play Games: signed out until Authenticate, which signs in this device's
	/// player and answers true.
	/// </summary>
	public class PlayGamesLocalUser : ILocalUser
	{
		private bool signedIn;

		internal PlayGamesLocalUser()
		{
		}

		public bool authenticated
		{
			get { return signedIn; }
		}

		public string id
		{
			get { return signedIn ? "g" + SystemInfo.deviceUniqueIdentifier.Substring(0, 20) : string.Empty; }
		}

		public string userName
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// The address of the player's avatar; none here.
		/// </summary>
		public string AvatarURL
		{
			get { return null; }
		}

		public void Authenticate(Action<bool> callback)
		{
			signedIn = true;
			if (callback != null)
			{
				callback(true);
			}
		}
	}
}
