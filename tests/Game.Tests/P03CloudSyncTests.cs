using System;
using System.Collections.Generic;
using System.IO;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 56, the cloud side: the started game syncs the player's blob to the server, and another
/// install of the same player (the game's sync with a store of its own) gets it back, or moves it on
/// so that the next sync meets a conflict and resolves it.
/// </summary>
public class P03CloudSyncTests : GameTest
{
	/// <summary>
	/// Syncs the way the game does (SVGameManager.CloudSyncNow); true once the upload is told.
	/// </summary>
	static bool SyncNow()
	{
		bool uploaded = false;
		SVGameManager.Instance.CloudSyncUploadedSuccessfully += () => uploaded = true;
		SVGameManager.CloudSyncNow(null);
		return EngineLoop.RunUntil(() => uploaded, kMaxFrames);
	}

	static SVCloudSyncV2 SecondInstall(SVBlobIO store)
	{
		SVCloudSyncV2 game = SVGameManager.Instance.CloudSyncInstance;
		string playerId = game.PlayerId;
		return game.New(() => playerId, game.BlobType, store, new SVCloudSyncV2.UniqueIDTracker());
	}

	static SVCloudSyncV2.SyncResult Run(Action<SVCloudSyncV2.SyncResultHandler> operation)
	{
		SVCloudSyncV2.SyncResult? result = null;
		operation((r, extraData) => result = r);
		Assert.True(EngineLoop.RunUntil(() => result.HasValue, kMaxFrames), "the sync did not end");
		return result.Value;
	}

	static Dictionary<string, object> MetaData(string contents)
	{
		return (Dictionary<string, object>)((Dictionary<string, object>)Json.Deserialize(contents))["MetaData"];
	}

	/// <summary>
	/// Job 56: the game's sync uploads the saved blob; a second install of the player downloads it.
	/// </summary>
	[Fact]
	public void TheSyncedSaveComesBackOnASecondInstall()
	{
		StartGame();
		Assert.True(SyncNow(), "the sync did not upload");

		SVBlobIO store = new SVBlobIO("SecondInstall", false);
		Assert.Equal(SVCloudSyncV2.SyncResult.Downloaded, Run(done => SecondInstall(store).DownloadOnly(true, done)));

		Assert.Equal(SVGameManager.PlayerIDString, MetaData(store.Contents)["PlayerID"]);
		Assert.True(File.Exists(Path.Combine(EngineLoop.DataPath, "SecondInstall")));
	}

	/// <summary>
	/// Job 56, a conflict: the other install moved the server's copy on with more progress; the
	/// game's next sync meets the moved version and keeps the copy with more XP in the device's save.
	/// </summary>
	[Fact]
	public void AConflictKeepsTheCopyWithMoreProgress()
	{
		StartGame();
		Assert.True(SyncNow(), "the sync did not upload");

		SVBlobIO store = new SVBlobIO("SecondInstall", false);
		SVCloudSyncV2 other = SecondInstall(store);
		Assert.Equal(SVCloudSyncV2.SyncResult.Downloaded, Run(done => other.DownloadOnly(true, done)));
		Dictionary<string, object> blob = (Dictionary<string, object>)Json.Deserialize(store.Contents);
		((Dictionary<string, object>)((Dictionary<string, object>)blob["MetaData"])["Details"])["xp"] = 999999L;
		store.Contents = Json.Serialize(blob);
		store.CompressedContents = null;
		store.WriteContentsToLocalStorageImmediate();
		Assert.Equal(SVCloudSyncV2.SyncResult.Uploaded, Run(done => other.NormalSync(done)));

		SVCloudSyncV2 game = SVGameManager.Instance.CloudSyncInstance;
		SVGameManager.Instance.SaveUserBlob(true);
		object keptXp = null;
		Assert.Equal(SVCloudSyncV2.SyncResult.Downloaded, Run(done => game.NormalSync((result, extraData) =>
		{
			SVBlobIO local = new SVBlobIO();
			local.ReadContentsFromLocalStorageImmediate(true);
			keptXp = ((Dictionary<string, object>)MetaData(local.Contents)["Details"])["xp"];
			done(result, extraData);
		})));
		Assert.Equal(999999L, keptXp);
	}
}
