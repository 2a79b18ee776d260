// Stands in for the Unity engine's Social: the platform's social service (sign-in, achievements).
// This stand-in never signs in: the local user stays signed out, no achievements load and no
// progress is reported.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static readonly ILocalUser user = new LocalUser();

		public static ILocalUser localUser
		{
			get { return user; }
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
