// Stands in for the Unity engine's local user of the social platform: this stand-in never signs
// in, so every sign-in attempt reports false.
using System;

namespace UnityEngine.SocialPlatforms
{
	internal class LocalUser : ILocalUser
	{
		public bool authenticated
		{
			get { return false; }
		}

		/// <summary>Empty: no player is signed in.</summary>
		public string id
		{
			get { return string.Empty; }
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
