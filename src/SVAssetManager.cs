using System;
using System.Collections.Generic;
using System.IO;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;

/// <summary>
/// Loads the game's assets by path from Resources, and the downloadable content (DLC): the newer
/// game data and locale files a download leaves under the data folder, which replace the ones
/// that ship. The content server's address is the ContentServerUrl setting (this machine unless
/// set otherwise); the start downloads from it what is newer than what it downloaded before.
/// </summary>
public static class SVAssetManager
{
	const string kDlcFolder = "dlc";
	const string kProtoDBFolder = "ProtoDB";
	const string kLocaleFolder = "Locale";
	const string kManifestFile = "manifest.json";

	/// <summary>
	/// What a content download did.
	/// </summary>
	public enum DownloadResult
	{
		Downloaded,
		UpToDate,
		Failed,
		TimedOut
	}

	/// <summary>
	/// How a content download runs.
	/// </summary>
	public class DLCDownloaderOptions
	{
		public float TimeoutInSeconds = 30f;
		public bool CheckMDI;
	}

	/// <summary>
	/// The description of the downloaded content that was loaded.
	/// </summary>
	public class Manifest
	{
		/// <summary>
		/// When the content was built, in DateTime ticks.
		/// </summary>
		public long BuildTime;
	}

	/// <summary>
	/// Set once the downloaded content loaded; it is used only then.
	/// </summary>
	public static bool DlcEnabled { get; set; }

	/// <summary>
	/// The base address of the content server; this machine unless set otherwise.
	/// </summary>
	public static string ContentServerUrl = "http://localhost:8080/content/";

	/// <summary>
	/// The downloaded content's manifest, or null when none was loaded.
	/// </summary>
	public static Manifest LoadedManifest { get; private set; }

	static readonly List<string> _downloadedProtoDBPaths = new List<string>();
	static readonly List<string> _downloadedLocalePaths = new List<string>();

	/// <summary>
	/// The downloaded game data files, in load order.
	/// </summary>
	public static List<string> DownloadedProtoDBPaths
	{
		get { return _downloadedProtoDBPaths; }
	}

	/// <summary>
	/// The downloaded locale files.
	/// </summary>
	public static List<string> DownloadedLocalePaths
	{
		get { return _downloadedLocalePaths; }
	}

	/// <summary>
	/// Loads the asset at the path under Resources; a component type is looked up on the loaded
	/// prefab. Null when there is none.
	/// </summary>
	public static T Load<T>(string path) where T : UnityEngine.Object
	{
		if (string.IsNullOrEmpty(path))
		{
			return null;
		}
		if (typeof(Component).IsAssignableFrom(typeof(T)))
		{
			GameObject prefab = Resources.Load<GameObject>(path);
			return prefab == null ? null : prefab.GetComponent(typeof(T)) as T;
		}
		return Resources.Load<T>(path);
	}

	/// <summary>
	/// Asks the content server for its manifest ({"files": {path: version}}) and downloads each file
	/// whose version is newer than the one downloaded before (the versions kept in the data folder's
	/// manifest) into the data folder, one after the other. The callback hears Downloaded once they
	/// are there, UpToDate when none is newer, Failed when the manifest or a file can't be had.
	/// </summary>
	public static void DownloadLatestContentCore(DLCDownloaderOptions options, Action<DownloadResult> callback)
	{
		string keptPath = Path.Combine(Application.persistentDataPath, kDlcFolder, kManifestFile);
		new HTTP.Request("GET", ContentServerUrl + "manifest").Send(request =>
		{
			Dictionary<string, object> manifest = request.response != null && request.response.status == 200 ? Json.Deserialize(request.response.Text) as Dictionary<string, object> : null;
			object files = null;
			if (manifest == null || !manifest.TryGetValue("files", out files) || !(files is Dictionary<string, object>))
			{
				callback(DownloadResult.Failed);
				return;
			}
			Dictionary<string, object> kept = (File.Exists(keptPath) ? Json.Deserialize(File.ReadAllText(keptPath)) as Dictionary<string, object> : null) ?? new Dictionary<string, object>();
			List<string> newer = new List<string>();
			foreach (KeyValuePair<string, object> file in (Dictionary<string, object>)files)
			{
				object version;
				if (!kept.TryGetValue(file.Key, out version) || Convert.ToInt64(version) < Convert.ToInt64(file.Value))
				{
					newer.Add(file.Key);
				}
			}
			Download(newer, 0, (Dictionary<string, object>)files, kept, keptPath, callback);
		});
	}

	/// <summary>
	/// Downloads the files from index on into the data folder, keeping each one's version in the
	/// manifest there once it is written.
	/// </summary>
	static void Download(List<string> paths, int index, Dictionary<string, object> files, Dictionary<string, object> kept, string keptPath, Action<DownloadResult> callback)
	{
		if (index == paths.Count)
		{
			callback(paths.Count == 0 ? DownloadResult.UpToDate : DownloadResult.Downloaded);
			return;
		}
		new HTTP.Request("GET", ContentServerUrl + paths[index]).Send(request =>
		{
			try
			{
				if (request.response == null || request.response.status != 200)
				{
					throw new IOException(paths[index] + " can't be had");
				}
				string target = Path.Combine(Path.GetDirectoryName(keptPath), paths[index]);
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.WriteAllBytes(target, request.response.bytes);
				kept[paths[index]] = files[paths[index]];
				File.WriteAllText(keptPath, Json.Serialize(kept));
			}
			catch (IOException e)
			{
				Debug.LogWarning("SVAssetManager: content download failed: " + e.Message);
				callback(DownloadResult.Failed);
				return;
			}
			Download(paths, index + 1, files, kept, keptPath, callback);
		});
	}

	/// <summary>
	/// Finds the downloaded content under the data folder (game data files and locale files) and
	/// tells the callback whether it could be read.
	/// </summary>
	public static void LoadDownloadedContent(Action<bool> callback)
	{
		bool success = true;
		_downloadedProtoDBPaths.Clear();
		_downloadedLocalePaths.Clear();
		LoadedManifest = null;
		try
		{
			string root = Path.Combine(Application.persistentDataPath, kDlcFolder);
			AddFiles(Path.Combine(root, kProtoDBFolder), _downloadedProtoDBPaths);
			AddFiles(Path.Combine(root, kLocaleFolder), _downloadedLocalePaths);
			if (_downloadedProtoDBPaths.Count > 0 || _downloadedLocalePaths.Count > 0)
			{
				LoadedManifest = new Manifest { BuildTime = Directory.GetLastWriteTimeUtc(root).Ticks };
			}
		}
		catch (IOException e)
		{
			Debug.LogWarning("SVAssetManager: downloaded content unreadable: " + e.Message);
			success = false;
		}
		if (callback != null)
		{
			callback(success);
		}
	}

	static void AddFiles(string folder, List<string> paths)
	{
		if (Directory.Exists(folder))
		{
			string[] files = Directory.GetFiles(folder);
			Array.Sort(files, StringComparer.Ordinal);
			paths.AddRange(files);
		}
	}

	/// <summary>
	/// Assets here come from Resources, not bundles, so there is no bundle to unload.
	/// </summary>
	public static void UnloadAssetBundle(string bundleName)
	{
	}

	/// <summary>
	/// The address of the news ("yellow box") files of the given folder and version.
	/// </summary>
	public static string GetRemoteYellowboxS3URI(string directory, long version)
	{
		return ContentServerUrl + directory + "/" + version.ToStringInvariant() + "/";
	}

	/// <summary>
	/// The address of the required-version ("oops") files for the given app version.
	/// </summary>
	public static string GetRemoteOopsS3URI(string appVersion)
	{
		return ContentServerUrl + "oops/" + appVersion + "/";
	}
}
