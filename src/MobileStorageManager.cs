using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;

/// <summary>
/// Named blobs kept per player on the game server (summaries for friends, news, append logs
/// between friends). The server keeps them at {DapiUrl}/storage/{name}/{playerId}: GET reads,
/// PUT writes ({"blob": text, "ttl": seconds}), DELETE removes; .../append adds text to an
/// append log (POST {"blob": text}) or reads it (GET, ?clear=true empties it); GET
/// {DapiUrl}/storage/{name}?ids=a,b reads several players' blobs. Every answer is JSON
/// {name: {playerId: {"status_code": ..., "data": {"blob": ...}}}}, which the success handler
/// gets with the player ids asked for.
/// </summary>
public class MobileStorageManager : MonoBehaviour
{
	const float kConnectionCheckSeconds = 5f;

	public static MobileStorageManager Instance;

	/// <summary>
	/// True while the device is online, so storage calls can reach the server.
	/// </summary>
	public bool IsInitialized { get; private set; }

	void Awake()
	{
		Instance = this;
		IsInitialized = NetStatus.IsOnline();
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Keeps IsInitialized in step with the connection.
	/// </summary>
	public IEnumerator ConnectionWatcher()
	{
		while (true)
		{
			NetStatus.CheckNow();
			IsInitialized = NetStatus.IsOnline();
			yield return new WaitForSeconds(kConnectionCheckSeconds);
		}
	}

	/// <summary>
	/// Lower-case hex MD5 of the UTF-8 text.
	/// </summary>
	public static string Md5Sum(string text)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
			StringBuilder hex = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				hex.Append(b.ToString("x2"));
			}
			return hex.ToString();
		}
	}

	/// <summary>
	/// Stores content as the player's blob; ttlSeconds 0 keeps it for good. extraParams are sent
	/// along in the body.
	/// </summary>
	public void SaveBlob(string blobName, string content, string playerId, MobileStorageOpSuccessHandler onSuccess, MobileStorageOpErrorHandler onError, Dictionary<string, object> extraParams, long ttlSeconds)
	{
		Dictionary<string, object> body = extraParams != null ? new Dictionary<string, object>(extraParams) : new Dictionary<string, object>();
		body["blob"] = content;
		body["ttl"] = ttlSeconds;
		Send("PUT", Url(blobName, playerId), body, new List<string> { playerId }, onSuccess, onError);
	}

	public void GetBlob(string blobName, string playerId, MobileStorageOpSuccessHandler onSuccess, MobileStorageOpErrorHandler onError)
	{
		Send("GET", Url(blobName, playerId), null, new List<string> { playerId }, onSuccess, onError);
	}

	public void DeleteBlob(string blobName, string playerId, MobileStorageOpSuccessHandler onSuccess, MobileStorageOpErrorHandler onError)
	{
		Send("DELETE", Url(blobName, playerId), null, new List<string> { playerId }, onSuccess, onError);
	}

	public void GetMultipleIdBlobs(string blobName, List<string> playerIds, MobileStorageOpSuccessHandler onSuccess, MobileStorageOpErrorHandler onError)
	{
		string url = StorageUrl + "/" + Uri.EscapeDataString(blobName) + "?ids=" + Uri.EscapeDataString(string.Join(",", playerIds));
		Send("GET", url, null, new List<string>(playerIds), onSuccess, onError);
	}

	public void SaveAppendBlob(string blobName, string appendData, string playerId, MobileStorageOpSuccessHandler onSuccess, MobileStorageOpErrorHandler onError)
	{
		Dictionary<string, object> body = new Dictionary<string, object> { { "blob", appendData } };
		Send("POST", Url(blobName, playerId) + "/append", body, new List<string> { playerId }, onSuccess, onError);
	}

	/// <summary>
	/// Reads the player's append log; clear empties it once read.
	/// </summary>
	public void GetAppendBlob(string blobName, string playerId, bool clear, MobileStorageOpSuccessHandler onSuccess, MobileStorageOpErrorHandler onError)
	{
		Send("GET", Url(blobName, playerId) + "/append" + (clear ? "?clear=true" : string.Empty), null, new List<string> { playerId }, onSuccess, onError);
	}

	static string StorageUrl
	{
		get { return WellezoConstants.DapiUrl.TrimEnd('/') + "/storage"; }
	}

	static string Url(string blobName, string playerId)
	{
		return StorageUrl + "/" + Uri.EscapeDataString(blobName) + "/" + Uri.EscapeDataString(playerId ?? string.Empty);
	}

	static void Send(string method, string url, Dictionary<string, object> body, List<string> playerIds, MobileStorageOpSuccessHandler onSuccess, MobileStorageOpErrorHandler onError)
	{
		HTTP.Request request = body != null ? new HTTP.Request(method, url, Encoding.UTF8.GetBytes(Json.Serialize(body))) : new HTTP.Request(method, url);
		if (body != null)
		{
			request.headers.Add("Content-Type", "application/json");
		}
		request.Send(r =>
		{
			if (r.response == null)
			{
				if (onError != null)
				{
					onError("0", r.exception != null ? r.exception.Message : "no response");
				}
				return;
			}

			Dictionary<string, object> data = Json.Deserialize(r.response.Text) as Dictionary<string, object>;
			if (r.response.status >= 200 && r.response.status < 300 && data != null)
			{
				if (onSuccess != null)
				{
					onSuccess(playerIds, data);
				}
			}
			else if (onError != null)
			{
				onError(r.response.status.ToString(), r.response.Text);
			}
		});
	}
}
