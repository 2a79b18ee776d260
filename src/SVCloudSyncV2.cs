using System;
using System.Collections.Generic;
using Ionic.Zlib;
using Legacy.Wellezo.Dravalin;

/// <summary>
/// Keeps a player's blob (the zlib-compressed save JSON that an ISVLocalBlobStorageImmediate
/// holds) in step with the game server's copy.
///
/// The server keeps one blob per player and blob type at {DapiUrl}/blob/{playerId}/{blobType}:
/// GET answers 200 with the compressed blob and its version in the X-CAS header, or 404; PUT
/// stores the compressed body when its If-Match header names the current version (none for a
/// player with no blob yet) and answers 200 with the new X-CAS, or 409 when the version moved on.
/// A normal sync uploads; when the server's copy moved on (a CAS failure) the two copies are
/// compared and one of them kept.
/// </summary>
public abstract class SVCloudSyncV2
{
	public enum SyncResult
	{
		NoActionTaken,
		Uploaded,
		Downloaded,
		Failed
	}

	public delegate void SyncResultHandler(SyncResult result, object extraData);

	/// <summary>
	/// What the blob's MetaData says about the save: its progress (MetaData.Details: xp, level,
	/// coins, keys, lastPlayed) and the admin modification counter (MetaData.CloudSyncInfo), which
	/// the server side raises when it edits a player's blob.
	/// </summary>
	public class CloudSyncInfo
	{
		public long? XP;
		public long? Level;
		public long? Coins;
		public long? Keys;
		public long? LastPlayed;
		public long AdminModificationCounter;

		public static CloudSyncInfo FromBlob(Dictionary<string, object> blob)
		{
			CloudSyncInfo info = new CloudSyncInfo();
			Dictionary<string, object> metaData = blob != null ? blob.GetDictionary("MetaData") : null;
			if (metaData == null)
			{
				return info;
			}

			Dictionary<string, object> details = metaData.GetDictionary("Details");
			if (details != null)
			{
				info.XP = details.GetOrDefault<long?>("xp", null);
				info.Level = details.GetOrDefault<long?>("level", null);
				info.Coins = details.GetOrDefault<long?>("coins", null);
				info.Keys = details.GetOrDefault<long?>("keys", null);
				info.LastPlayed = details.GetOrDefault<long?>("lastPlayed", null);
			}

			Dictionary<string, object> cloudSyncInfo = metaData.GetDictionary("CloudSyncInfo");
			if (cloudSyncInfo != null)
			{
				info.AdminModificationCounter = cloudSyncInfo.GetOrDefault("AdminModificationCounter", 0L);
			}
			return info;
		}
	}

	/// <summary>
	/// Remembers the server version (CAS) of the blob this device last uploaded or downloaded, so
	/// an upload only succeeds on top of it.
	/// </summary>
	public class UniqueIDTracker
	{
		public string LastCAS;

		public void Invalidate()
		{
			LastCAS = null;
		}
	}

	sealed class Disabler : IDisposable
	{
		SVCloudSyncV2 _owner;

		public Disabler(SVCloudSyncV2 owner)
		{
			_owner = owner;
		}

		public void Dispose()
		{
			if (_owner != null)
			{
				_owner._disablers--;
				_owner = null;
			}
		}
	}

	const string kCASHeader = "X-CAS";

	readonly Func<string> _playerIdPredicate;
	readonly UniqueIDTracker _idTracker;
	int _disablers;
	bool _syncInProgress;

	/// <summary>
	/// Raised when normal sync has stopped: a disabler is held and no sync is running any more.
	/// </summary>
	public event Action NormalSyncDisabledEvent;

	protected SVCloudSyncV2(Func<string> playerIdPredicate, string blobType, ISVLocalBlobStorageImmediate localBlobStore, UniqueIDTracker idTracker)
	{
		_playerIdPredicate = playerIdPredicate;
		BlobType = blobType;
		LocalBlobStore = localBlobStore;
		_idTracker = idTracker ?? new UniqueIDTracker();
	}

	/// <summary>
	/// A sync of the same kind for another player or store (friend blobs for visits).
	/// </summary>
	public abstract SVCloudSyncV2 New(Func<string> playerIdPredicate, string blobType, ISVLocalBlobStorageImmediate localBlobStore, UniqueIDTracker idTracker);

	public string BlobType { get; private set; }

	protected ISVLocalBlobStorageImmediate LocalBlobStore { get; private set; }

	public string PlayerId
	{
		get { return _playerIdPredicate != null ? _playerIdPredicate() : null; }
	}

	public bool NormalSyncEnabled
	{
		get { return _disablers == 0; }
	}

	/// <summary>
	/// Stops normal syncs until the returned handle is disposed.
	/// </summary>
	public IDisposable AddDisabler()
	{
		_disablers++;
		if (!_syncInProgress)
		{
			RaiseNormalSyncDisabled();
		}
		return new Disabler(this);
	}

	string BlobUrl
	{
		get { return WellezoConstants.DapiUrl.TrimEnd('/') + "/blob/" + Uri.EscapeDataString(PlayerId ?? string.Empty) + "/" + Uri.EscapeDataString(BlobType ?? string.Empty); }
	}

	/// <summary>
	/// Uploads the local blob on top of the version last seen; on a CAS failure the copies are
	/// compared (HandleCASFailure).
	/// </summary>
	public virtual void NormalSync(SyncResultHandler callback)
	{
		if (_syncInProgress)
		{
			// The running sync keeps going (and keeps its in-progress flag); this one does nothing.
			callback?.Invoke(SyncResult.NoActionTaken, null);
			return;
		}

		if (!NormalSyncEnabled)
		{
			OperationComplete(callback, SyncResult.NoActionTaken);
			return;
		}

		if (!LocalBlobStore.IsValid())
		{
			LogVerbose("NormalSync: no valid local blob.");
			OperationComplete(callback, SyncResult.NoActionTaken);
			return;
		}

		LocalBlobStore.ReadContentsFromLocalStorageImmediate(true);
		byte[] compressed = LocalCompressedBlob();
		if (compressed == null)
		{
			OperationComplete(callback, SyncResult.NoActionTaken);
			return;
		}

		_syncInProgress = true;
		Upload(compressed, _idTracker.LastCAS, callback);
	}

	/// <summary>
	/// Fetches the server's blob into the local store, replacing what it holds.
	/// </summary>
	public void DownloadOnly(bool writeToLocalStorage, SyncResultHandler callback)
	{
		_syncInProgress = true;
		Download((status, remote, cas) =>
		{
			if (status == 200 && remote != null && StoreRemote(remote, writeToLocalStorage))
			{
				_idTracker.LastCAS = cas;
				OperationComplete(callback, SyncResult.Downloaded);
			}
			else
			{
				OperationComplete(callback, status == 404 ? SyncResult.NoActionTaken : SyncResult.Failed);
			}
		});
	}

	/// <summary>
	/// The server's blob moved on: fetch it and decide which copy stays. A raised admin
	/// modification counter on the server wins; otherwise ResolveConflict chooses.
	/// </summary>
	protected virtual void HandleCASFailure(SyncResultHandler callback)
	{
		_syncInProgress = true;
		Download((status, remote, cas) =>
		{
			if (status == 404)
			{
				_idTracker.LastCAS = null;
				KeepLocalBlob(callback);
				return;
			}

			if (status != 200 || remote == null)
			{
				OperationComplete(callback, SyncResult.Failed);
				return;
			}

			_remoteCAS = cas;
			_remoteCompressedBlob = remote;

			Dictionary<string, object> remoteJson = Decode(remote);
			if (LocalBlobStore.Contents == null)
			{
				LocalBlobStore.ReadContentsFromLocalStorageImmediate(true);
			}
			Dictionary<string, object> localJson = LocalBlobStore.Contents != null ? Legacy.Wellezo.Dravalin.ZMiniJSON.Json.Deserialize(LocalBlobStore.Contents) as Dictionary<string, object> : null;

			CloudSyncInfo remoteInfo = CloudSyncInfo.FromBlob(remoteJson);
			CloudSyncInfo localInfo = CloudSyncInfo.FromBlob(localJson);

			if (remoteInfo.AdminModificationCounter != localInfo.AdminModificationCounter && HandleAdminModificationCounterDifference(remoteInfo, localInfo, remote, callback))
			{
				return;
			}

			if (remoteInfo.AdminModificationCounter > localInfo.AdminModificationCounter || localJson == null)
			{
				KeepRemoteBlob(callback);
				return;
			}

			ResolveConflict(localInfo, remoteInfo, callback);
		});
	}

	string _remoteCAS;
	byte[] _remoteCompressedBlob;

	/// <summary>
	/// Returns true when it has dealt with the counter difference and finished the operation.
	/// </summary>
	protected virtual bool HandleAdminModificationCounterDifference(CloudSyncInfo remoteBlob, CloudSyncInfo localBlob, byte[] remoteCompressedBlob, SyncResultHandler callback)
	{
		return false;
	}

	/// <summary>
	/// Chooses between the two copies; by default the one with more XP stays.
	/// </summary>
	protected virtual void ResolveConflict(CloudSyncInfo localInfo, CloudSyncInfo remoteInfo, SyncResultHandler callback)
	{
		if ((remoteInfo.XP ?? 0) > (localInfo.XP ?? 0))
		{
			KeepRemoteBlob(callback);
		}
		else
		{
			KeepLocalBlob(callback);
		}
	}

	/// <summary>
	/// Uploads the local blob over the server's current version.
	/// </summary>
	protected virtual void KeepLocalBlob(SyncResultHandler callback)
	{
		byte[] compressed = LocalCompressedBlob();
		if (compressed == null)
		{
			OperationComplete(callback, SyncResult.NoActionTaken);
			return;
		}
		_syncInProgress = true;
		Upload(compressed, _remoteCAS, callback);
	}

	/// <summary>
	/// Replaces the local blob with the server's copy.
	/// </summary>
	protected virtual void KeepRemoteBlob(SyncResultHandler callback)
	{
		if (_remoteCompressedBlob != null && StoreRemote(_remoteCompressedBlob, true))
		{
			_idTracker.LastCAS = _remoteCAS;
			OperationComplete(callback, SyncResult.Downloaded);
		}
		else
		{
			OperationComplete(callback, SyncResult.Failed);
		}
	}

	protected void InvalidateCASAndIdTracker()
	{
		_remoteCAS = null;
		_idTracker.Invalidate();
	}

	protected void OperationComplete(SyncResultHandler callback, SyncResult result, object extraData = null)
	{
		_syncInProgress = false;
		LogVerbose("OperationComplete: " + result);
		if (callback != null)
		{
			callback(result, extraData);
		}
		if (!NormalSyncEnabled)
		{
			RaiseNormalSyncDisabled();
		}
	}

	protected void LogVerbose(string message)
	{
		UnityEngine.Debug.Log("CloudSync: " + message);
	}

	void RaiseNormalSyncDisabled()
	{
		Action handler = NormalSyncDisabledEvent;
		if (handler != null)
		{
			handler();
		}
	}

	byte[] LocalCompressedBlob()
	{
		if (LocalBlobStore.CompressedContents == null && LocalBlobStore.Contents != null)
		{
			LocalBlobStore.CompressedContents = SVZip.ConvertBytesZlib(System.Text.Encoding.UTF8.GetBytes(LocalBlobStore.Contents), CompressionMode.Compress);
		}
		return LocalBlobStore.CompressedContents;
	}

	static Dictionary<string, object> Decode(byte[] compressed)
	{
		byte[] plain = SVZip.ConvertBytesZlib(compressed, CompressionMode.Decompress);
		return plain != null ? Legacy.Wellezo.Dravalin.ZMiniJSON.Json.Deserialize(System.Text.Encoding.UTF8.GetString(plain)) as Dictionary<string, object> : null;
	}

	bool StoreRemote(byte[] compressed, bool write)
	{
		byte[] plain = SVZip.ConvertBytesZlib(compressed, CompressionMode.Decompress);
		if (plain == null)
		{
			return false;
		}
		LocalBlobStore.CompressedContents = compressed;
		LocalBlobStore.Contents = System.Text.Encoding.UTF8.GetString(plain);
		if (write)
		{
			LocalBlobStore.WriteContentsToLocalStorageImmediate();
		}
		return true;
	}

	void Upload(byte[] compressed, string cas, SyncResultHandler callback)
	{
		HTTP.Request request = new HTTP.Request("PUT", BlobUrl, compressed);
		request.headers.Add("Content-Type", "application/octet-stream");
		if (!string.IsNullOrEmpty(cas))
		{
			request.headers.Add("If-Match", cas);
		}
		request.Send(r =>
		{
			int status = r.response != null ? r.response.status : 0;
			if (status == 200)
			{
				_idTracker.LastCAS = r.response.headers.Get(kCASHeader);
				OperationComplete(callback, SyncResult.Uploaded);
			}
			else if (status == 409 || status == 412)
			{
				HandleCASFailure(callback);
			}
			else
			{
				OperationComplete(callback, SyncResult.Failed);
			}
		});
	}

	void Download(Action<int, byte[], string> done)
	{
		HTTP.Request request = new HTTP.Request("GET", BlobUrl);
		request.Send(r =>
		{
			if (r.response == null)
			{
				done(0, null, null);
				return;
			}
			done(r.response.status, r.response.bytes, r.response.headers.Get(kCASHeader));
		});
	}
}
