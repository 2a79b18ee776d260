// Stands in for the Unity engine: the running application (folders, platform, network, URLs).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static int s_targetFrameRate = 30;

		static Application()
		{
			EngineLoop.OnReset(() => s_targetFrameRate = 30);
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		/// <summary>The game's version: the version of its assembly.</summary>
		public static string version
		{
			get
			{
				Version v = typeof(Application).Assembly.GetName().Version;
				return v == null ? "0.0" : v.ToString(3);
			}
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		/// <summary>The folder kept between runs: EngineLoop.DataPath, else the GAME_DATA_PATH environment
		/// variable, else "game-data" under the temp folder. It is created when asked for.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = EngineLoop.DataPath;
				if (string.IsNullOrEmpty(path))
				{
					path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				}
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Path.GetTempPath(), "game-data");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>The folder of the game's files: where the assembly is.</summary>
		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		public static NetworkReachability internetReachability
		{
			get { return EngineLoop.InternetReachability; }
		}

		public static int targetFrameRate
		{
			get { return s_targetFrameRate; }
			set { s_targetFrameRate = value; }
		}

		public static bool isLoadingLevel
		{
			get { return SceneManagement.SceneManager.IsLoading; }
		}

		/// <summary>No browser here: the URL is written to the log.</summary>
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		/// <summary>Nothing is drawn, so there is no picture to save.</summary>
		public static void CaptureScreenshot(string filename)
		{
		}

		public static void CaptureScreenshot(string filename, int superSize)
		{
		}
	}
}
