// Stands in for the Unity engine: scene loading. A scene is what the host registered under its name
// (SceneManager.Register(name, build)); loading it runs the build, which creates the scene's objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static readonly List<string> s_order = new List<string>();
		static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<string, LoadSceneMode>> s_pending = new List<KeyValuePair<string, LoadSceneMode>>();
		static readonly List<string> s_loaded = new List<string>();

		static SceneManager()
		{
			EngineLoop.OnReset(() =>
			{
				s_pending.Clear();
				s_loaded.Clear();
			});
		}

		/// <summary>Registers a scene: its name (the build index is the order of registration) and what creates its objects.</summary>
		public static void Register(string name, Action build)
		{
			if (!s_builders.ContainsKey(name))
			{
				s_order.Add(name);
			}
			s_builders[name] = build;
		}

		/// <summary>Whether a scene load waits for the next frame.</summary>
		internal static bool IsLoading
		{
			get { return s_pending.Count > 0; }
		}

		internal static int IndexOf(string name)
		{
			return s_order.IndexOf(name);
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(sceneBuildIndex, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			LoadScene(s_order[sceneBuildIndex], mode);
		}

		/// <summary>The scene loads at the start of the next frame, as the engine does.</summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			string name = Resolve(sceneName);
			if (name == null)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			s_pending.Add(new KeyValuePair<string, LoadSceneMode>(name, mode));
		}

		static bool IsPending(string name)
		{
			return s_pending.Exists(p => p.Key == name);
		}

		/// <summary>A registered name, by full name, path or the file name without folder and extension.</summary>
		static string Resolve(string sceneName)
		{
			if (sceneName == null)
			{
				return null;
			}
			if (s_builders.ContainsKey(sceneName))
			{
				return sceneName;
			}
			foreach (string n in s_order)
			{
				if (ShortName(n) == ShortName(sceneName))
				{
					return n;
				}
			}
			return null;
		}

		static string ShortName(string path)
		{
			string s = path.Replace('\\', '/');
			int slash = s.LastIndexOf('/');
			if (slash >= 0)
			{
				s = s.Substring(slash + 1);
			}
			if (s.EndsWith(".unity", StringComparison.OrdinalIgnoreCase))
			{
				s = s.Substring(0, s.Length - 6);
			}
			return s;
		}

		/// <summary>Loads the scenes asked for since the last frame (called by the frame loop; also callable by the host).</summary>
		internal static void ProcessPending()
		{
			while (s_pending.Count > 0)
			{
				KeyValuePair<string, LoadSceneMode> p = s_pending[0];
				s_pending.RemoveAt(0);
				Load(p.Key, p.Value);
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in EngineLoop.Roots())
				{
					if (!go.m_dontDestroy)
					{
						EngineLoop.DestroyNow(go);
					}
				}
				s_loaded.Clear();
			}
			s_loaded.Add(name);
			EngineLoop.s_levelLoadTime = EngineLoop.s_time;
			try
			{
				s_builders[name]();
			}
			catch (Exception e)
			{
				EngineLoop.Report(e, null);
			}
		}
	}
}
