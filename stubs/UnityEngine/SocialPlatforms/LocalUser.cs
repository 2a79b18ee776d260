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

		public string id
		{
			get { return "0"; }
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
