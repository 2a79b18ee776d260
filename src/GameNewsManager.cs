/*
 * Fetches a news configuration from two places, a remote file over HTTP and a per-player storage
 * blob, and keeps each as static text shared by every instance. Both downloads start when
 * experiments finish initializing or when blob data is restored, and only the HTTP download runs
 * again on new experiment overrides. Each download runs only while the experiment variant
 * "tt_yellowbox_realtime_onoff" is above zero. OnGameNewsDownloaded is raised once either text is
 * non-null. GetYellowboxConfiguration prefers the blob text, falls back to the HTTP text, and
 * parses the result as a JSON object.
 */
using System;
using UnityEngine;
using System.Collections;
using Wellezo.Core.Util;
using System.Collections.Generic;
using Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZMiniJSON;

public class GameNewsManager : MonoBehaviour, IUserBlobCallbacks2
{
	private const string kLogGroup = "GameNewsManager";

	public static event Action OnGameNewsDownloaded;

	private void RaiseGameNewsDownloaded()
	{
		if (OnGameNewsDownloaded != null)
		{
			OnGameNewsDownloaded();
		}
	}

	public static string YellowBoxS3Directory 
	{
        get { return (string)PelneVexDatabase.GetSetting("YellowBoxS3Directory"); }
    }

    public static long YellowBoxS3Version 
	{
        get { return (int)PelneVexDatabase.GetSetting("YellowBoxS3Version"); }
    }

	/// <summary>
	/// Builds the base remote URI from the two settings and appends "yellowbox_" plus the locale,
	/// so locale "en_US" requests a file ending in "yellowbox_en_US".
	/// </summary>
	public static string URL
	{
        get 
		{
            string url = SVAssetManager.GetRemoteYellowboxS3URI(YellowBoxS3Directory, YellowBoxS3Version);
            return url + "yellowbox_" + ZLocManager.Instance.Locale;
        }
    }

	/// <summary>
	/// Null means no attempt has finished yet; an empty string means a download failed or the text
	/// was cleared, which still counts as arrived.
	/// </summary>
	private static string yellowboxText = null;
	private static string yellowboxBlobText = null;

	public void Start() 
	{
		// subscribe to the event
		EosManager.Instance.ExperimentsInitialized += HandleEosInitialized;
		SVExperimentManagerBase.OnNewExperimentOverrides += HandleNewExperimentOverrides;
	}

	public void OnDestroy()
	{
		// unsubscribe from the event
		if (EosManager.Instance != null)
			EosManager.Instance.ExperimentsInitialized -= HandleEosInitialized;
		SVExperimentManagerBase.OnNewExperimentOverrides -= HandleNewExperimentOverrides;
	}

	private void HandleEosInitialized()
	{
		StartCoroutine(DownloadLatestYellowbox());
		StartCoroutine(DownloadYellowboxBlob());
	}

	private void HandleNewExperimentOverrides()
	{
		StartCoroutine(DownloadLatestYellowbox());
	}

	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}
	
	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		StartCoroutine(DownloadLatestYellowbox());
		StartCoroutine(DownloadYellowboxBlob());
	}

	/// <summary>
	/// Starts true and becomes false only when GetYellowboxConfiguration falls back to the HTTP
	/// text; nothing in this class sets it back to true.
	/// </summary>
	static private bool usedBlob = true;
	
	/// <summary>
	/// Returns an empty dictionary, so nothing is saved; the matching restore call ignores its data
	/// and only starts the downloads.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary dict = new BlobSaveDictionary();
		return dict;
	}

	private IEnumerator DownloadYellowboxBlob()
	{
		long profileID = SVGameManager.PlayerID;
		// A player ID of zero skips the blob fetch entirely.
		if (profileID != 0)
		{
			// Waits frame by frame until the storage manager exists and reports itself initialized
			// before asking it for the blob.
			while(MobileStorageManager.Instance == null || !MobileStorageManager.Instance.IsInitialized)
			{
				yield return null;
			}
			
			bool checkForYellowboxBlob = false;
			checkForYellowboxBlob = (EosManager.Instance. GetExperimentVariantAsInt("tt_yellowbox_realtime_onoff") > 0);
			
			if (checkForYellowboxBlob)
			{
				MobileStorageManager.Instance.GetBlob("yellowbox", profileID.ToStringInvariant(), new MobileStorageOpSuccessHandler(this.GetYellowboxSuccessCallback), new MobileStorageOpErrorHandler(this.GetYellowboxFailedCallback));
			}
	  	}
	}

	/// <summary>
	/// Static, so the guard is shared by all instances; a call made while a download is running
	/// returns at once instead of queuing another.
	/// </summary>
	static private bool isDownloadingLatest = false;

	private IEnumerator DownloadLatestYellowbox() 
	{
		if (isDownloadingLatest)
		{
			yield break;
		}

		bool checkForYellowboxDownload = false;

		checkForYellowboxDownload = (EosManager.Instance.
		                             GetExperimentVariantAsInt("tt_yellowbox_realtime_onoff") > 0);	
		
		if (!checkForYellowboxDownload)
		{
			yield break;
		}
		
		isDownloadingLatest = true;
		
		string yellowboxURI =  (URL);
		
		// Random.Range with int arguments excludes the upper bound, so the value runs from 0 to
		// int.MaxValue minus one.
		yellowboxURI += "?t=" + UnityEngine.Random.Range(0,int.MaxValue); // cache busting
		
		HTTP.Request request = new HTTP.Request("get", yellowboxURI);
		request.Send();
		
		// Polls once per frame until the request completes.
		while (!request.isDone)
		{
			yield return null;
		}

		yield return request;
		
		if (request.response != null)
	    {
			// Each failure path sets the text to empty rather than null and clears the guard
			// before exiting, so later triggers can retry.
			if (request.response.status >= 400)
			{
				yellowboxText = string.Empty;
				isDownloadingLatest = false;
				yield break;
			}
			
			// A body beginning "<!" is treated as an HTML page rather than the expected encoded
			// payload.
			if (request.response.Text.StartsWith("<!")) // HTML?
			{
				yellowboxText = string.Empty;
				isDownloadingLatest = false;
	        	yield break;
			}
			try 
			{
				// The Base64-decoded bytes are copied one slot to the right, the first two bytes
				// are then overwritten from Unfold's result, and the decoded text is read back
				// from Contents.
				byte[] uncompressedBytes = System.Convert.FromBase64String(request.response.Text);
				var blobIO = new SVBlobIO_InMemory(); // SVBlobIO_InMemory
				blobIO.CompressedContents = new byte[uncompressedBytes.Length+1];
				System.Array.Copy(uncompressedBytes,0,blobIO.CompressedContents,1,uncompressedBytes.Length);
				var decompressedBytes = SVBlobIO.Unfold(blobIO.CompressedContents[1]);
				blobIO.CompressedContents[0] = decompressedBytes[0];
				blobIO.CompressedContents[1] = decompressedBytes[1];
				yellowboxText = blobIO.Contents;
			}
			catch {}
			if (yellowboxText == null)
			{
				yellowboxText = string.Empty;
			}
	    }
		else
		{
			yellowboxText = string.Empty;
			isDownloadingLatest = false;
			yield break;
		}
		
		if (yellowboxText != null || yellowboxBlobText != null)
		{
			RaiseGameNewsDownloaded();
		}
		isDownloadingLatest = false;
	}

	public static bool HasYellowboxConfigurationArrived()
	{
		return (yellowboxText != null || yellowboxBlobText != null);
	}

	public static GameNewsConfiguration GetYellowboxConfiguration() 
	{
		string json = yellowboxBlobText;

		// A blob text that is empty, such as after DeleteYellowboxBlob, falls back to the HTTP
		// text.
		if (String.IsNullOrEmpty(json)) // plan B
		{
			json = yellowboxText;
			usedBlob = false;
		}
		if (String.IsNullOrEmpty(json))
		{
			return null;
		}
		
		var data = ZMiniJSON.Json.Deserialize(json);
		if (data == null)
		{
			return null;
		}
		
		GameNewsConfiguration config = null;
		
		// Only a top-level JSON object produces a configuration; an array or a scalar returns
		// null.
		var dataAsDict = data as Dictionary<string, object>;
		if (dataAsDict != null)
		{
			var newConfig = new GameNewsConfiguration(dataAsDict);
			if (newConfig != null)
			{
				config = newConfig;
			}
		}

		return config;
	}

	public static object GetYellowboxText ()
	{
		return yellowboxText;
	}

	public static object GetYellowboxBlobText ()
	{
		return yellowboxBlobText;
	}

	public static bool GetUsedBlobBool ()
	{
		return usedBlob;
	}

	private void GetYellowboxSuccessCallback(List<string> targetZids, Dictionary<string, object> blobDataResponse)
	{
		// Each entry under the yellowbox key is checked in turn and skipped if it lacks
		// status_code, data or blob, or if its status_code reads "0.0"; the first usable blob is
		// Base64-decoded, zlib-decompressed, read as UTF-8, and ends the loop.
		var yellowbox = blobDataResponse[EosBlobKeys.yellowbox.ToString()];
		var yellowboxAsDict = (Dictionary<string, object>)yellowbox;

		foreach( string key in yellowboxAsDict.Keys )
		{
			var t = (Dictionary<string, object>)yellowboxAsDict[key];

			if (t.ContainsKey(EosKeys.status_code.ToString()) == false)
			{
				continue;
			}

			if ((t[EosKeys.status_code.ToString()]).ToStringInvariant() == "0.0")
			{
				continue;
			}

			if (t.ContainsKey(EosKeys.data.ToString()) == false)
			{
				continue;
			}

			var t2 = (Dictionary<string, object>)t[EosKeys.data.ToString()];

			if (t2.ContainsKey(EosKeys.blob.ToString()) == false)
			{
				continue;
			}

			byte[] uncompressedBytes = System.Convert.FromBase64String((string)t2[EosKeys.blob.ToString()]);
			byte[] decompressedBytes = SVZip.ConvertBytesZlib(uncompressedBytes, Ionic.Zlib.CompressionMode.Decompress);
			yellowboxBlobText = System.Text.Encoding.UTF8.GetString(decompressedBytes,0,decompressedBytes.Length);

			break;
		}

		if (yellowboxText != null || yellowboxBlobText != null)
		{
		    RaiseGameNewsDownloaded();
		}
	}
	
	private void GetYellowboxFailedCallback(string statusCode, string statusDetail)
    {
    }

	public static void DeleteYellowboxBlob()
	{
		// Clearing the text first makes GetYellowboxConfiguration fall back to the HTTP text
		// before the storage delete completes.
		yellowboxBlobText = string.Empty;
		MobileStorageManager.Instance.DeleteBlob("yellowbox", SVGameManager.PlayerID.ToStringInvariant(), new MobileStorageOpSuccessHandler(DeleteYellowboxSuccessCallback), new MobileStorageOpErrorHandler(DeleteYellowboxErrorCallback));
	}
	
	private void SaveYellowboxSuccessCallback(List<string> targetZids, Dictionary<string, object> blobData)
    {
    }
	
	private void SaveYellowboxErrorCallback(string statusCode, string statusDetail)
    {
    }
	
	private static void DeleteYellowboxSuccessCallback(List<string> targetZids, Dictionary<string, object> blobData)
    {
    }
	
	private static void DeleteYellowboxErrorCallback(string statusCode, string statusDetail)
    {
    }
}
