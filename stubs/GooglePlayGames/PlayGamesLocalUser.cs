// Stands in for PlayGamesLocalUser of the Google Play Games plugin for Unity. Sign-in never succeeds here.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	/// <summary>
	/// The player on Play Games. Never signed in: no id, name or avatar, and Authenticate answers
	/// false.
	/// </summary>
	public class PlayGamesLocalUser : ILocalUser
	{
		internal PlayGamesLocalUser()
		{
		}

		public bool authenticated
		{
			get { return false; }
		}

		public string id
		{
			get { return string.Empty; }
		}

		public string userName
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// The address of the player's avatar; null with no player signed in.
		/// </summary>
		public string AvatarURL
		{
			get { return null; }
		}

		public void Authenticate(Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}
	}
}
