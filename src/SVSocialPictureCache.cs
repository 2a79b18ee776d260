using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Profile pictures downloaded by URL, one handle a URL, kept while shown. Each shown picture
/// raises the shared reference count and lowers it when it goes; with nothing shown and more than
/// the cache limit held, the cache is emptied.
/// </summary>
public static class SVSocialPictureCache
{
	/// <summary>
	/// How many pictures are kept before the cache is emptied (when none is shown).
	/// </summary>
	public const int CacheLimit = 100;

	/// <summary>
	/// One picture: downloaded once, its callbacks called when the download ends (failed or not).
	/// </summary>
	public class Handle
	{
		private static readonly Dictionary<string, Handle> _handles = new Dictionary<string, Handle>();

		private static Loader _loader;

		/// <summary>
		/// How many pictures from the cache are shown.
		/// </summary>
		public static int TextureRefCount;

		private readonly string _url;

		private readonly List<Action> _waiting = new List<Action>();

		private bool _loading;

		private bool _done;

		private Handle(string url)
		{
			_url = url;
		}

		/// <summary>
		/// The picture, null until loaded or when the download failed.
		/// </summary>
		public Texture2D Texture { get; private set; }

		/// <summary>
		/// The handle of this URL, null for an empty URL.
		/// </summary>
		public static Handle GetHandle(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return null;
			}
			Handle handle;
			if (!_handles.TryGetValue(url, out handle))
			{
				handle = new Handle(url);
				_handles[url] = handle;
			}
			return handle;
		}

		/// <summary>
		/// Empties the cache when no picture is shown and it holds more than the limit.
		/// </summary>
		public static void ResetCacheIfNeeded()
		{
			if (TextureRefCount <= 0 && _handles.Count > CacheLimit)
			{
				TextureRefCount = 0;
				_handles.Clear();
			}
		}

		public bool IsLoadComplete()
		{
			return _done;
		}

		/// <summary>
		/// Calls back once the picture is downloaded (at once when it already is).
		/// </summary>
		public void LoadTexture(Action callback)
		{
			if (_done)
			{
				if (callback != null)
				{
					callback();
				}
				return;
			}
			if (callback != null)
			{
				_waiting.Add(callback);
			}
			if (!_loading)
			{
				_loading = true;
				if (_loader == null)
				{
					GameObject go = new GameObject("SVSocialPictureCache");
					UnityEngine.Object.DontDestroyOnLoad(go);
					_loader = go.AddComponent<Loader>();
				}
				_loader.StartCoroutine(Download());
			}
		}

		private IEnumerator Download()
		{
			WWW www = new WWW(_url);
			yield return www;
			Texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
			_loading = false;
			_done = true;
			List<Action> waiting = new List<Action>(_waiting);
			_waiting.Clear();
			foreach (Action callback in waiting)
			{
				callback();
			}
		}
	}

	/// <summary>
	/// Runs the downloads.
	/// </summary>
	private class Loader : MonoBehaviour
	{
	}
}
