// Stands in for PlayGamesHelperObject of the Google Play Games plugin for Unity.
using UnityEngine;

namespace GooglePlayGames.OurUtils
{
	/// <summary>
	/// The plugin's hidden object that lives across scenes; CreateObject makes it once.
	/// </summary>
	public class PlayGamesHelperObject : MonoBehaviour
	{
		private static PlayGamesHelperObject instance;

		public static void CreateObject()
		{
			if (instance != null)
			{
				return;
			}
			GameObject holder = new GameObject("PlayGames_QueueRunner");
			DontDestroyOnLoad(holder);
			instance = holder.AddComponent<PlayGamesHelperObject>();
		}

		private void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
