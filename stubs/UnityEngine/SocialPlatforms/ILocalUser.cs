// Stands in for the Unity engine's ILocalUser (social platforms): the player signed in to the
// platform's social service.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }

		string id { get; }

		void Authenticate(Action<bool> callback);
	}
}
