// Stands in for the Unity engine's Social: the platform's social service (sign-in, achievements).
// Its own local user never signs in; once a platform is made the active one (Social.Active), the
// local user is that platform's. No achievements load and no progress is reported.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static readonly ILocalUser user = new LocalUser();

		/// <summary>
		/// The social platform in use; null for the engine's own.
		/// </summary>
		public static ISocialPlatform Active { get; set; }

		public static ILocalUser localUser
		{
			get { return Active != null ? Active.localUser : user; }
		}

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			if (callback != null)
			{
				callback(new IAchievement[0]);
			}
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}
	}
}
