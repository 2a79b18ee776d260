using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The cloud side: the started game syncs the player's save to the server when it saves
/// and when it goes to the background; another install of the same player (the game's sync with a
/// store of its own) gets it back, or moves it on so that the game's next sync meets a conflict,
/// which the player settles in the resolve dialog.
/// </summary>
public class CloudSyncTests : GameTest
{
	/// <summary>
	/// The player's other device: the game's sync with a store of its own and no interface of the
	/// running game (a conflict there keeps the copy with more XP).
	/// </summary>
	sealed class OtherDevice : SVCloudSyncV2
	{
		public OtherDevice(Func<string> playerIdPredicate, string blobType, ISVLocalBlobStorageImmediate localBlobStore, UniqueIDTracker idTracker) : base(playerIdPredicate, blobType, localBlobStore, idTracker)
		{
		}

		public override SVCloudSyncV2 New(Func<string> playerIdPredicate, string blobType, ISVLocalBlobStorageImmediate localBlobStore, UniqueIDTracker idTracker)
		{
			return new OtherDevice(playerIdPredicate, blobType, localBlobStore, idTracker);
		}
	}

	static SVCloudSyncV2 SecondInstall(SVBlobIO store)
	{
		SVCloudSyncV2 game = SVGameManager.Instance.CloudSyncInstance;
		string playerId = game.PlayerId;
		return new OtherDevice(() => playerId, game.BlobType, store, new SVCloudSyncV2.UniqueIDTracker());
	}

	static SVCloudSyncV2.SyncResult Run(Action<SVCloudSyncV2.SyncResultHandler> operation)
	{
		SVCloudSyncV2.SyncResult? result = null;
		operation((r, extraData) => result = r);
		Assert.True(RunUntilAnswered(() => result.HasValue), "the sync did not end");
		return result.Value;
	}

	/// <summary>
	/// The second install downloads the player's save once the game has synced it.
	/// </summary>
	static SVCloudSyncV2 DownloadOnSecondInstall(SVBlobIO store)
	{
		SVCloudSyncV2 other = SecondInstall(store);
		Assert.True(RunUntilAnswered(() => Run(done => other.DownloadOnly(true, done)) == SVCloudSyncV2.SyncResult.Downloaded), "the game's save never reached the server");
		return other;
	}

	static Dictionary<string, object> Part(Dictionary<string, object> blob, string key)
	{
		return (Dictionary<string, object>)blob[key];
	}

	/// <summary>
	/// The game's save reaches the server as it goes to the background; a second install of
	/// the player downloads it, with the coins the player had.
	/// </summary>
	[Fact]
	public void TheSavedGameComesBackOnASecondInstall()
	{
		StartGame();
		InventoryHelper.Currency.Add(SVInventory.SoftCurrency, 77, "test");
		int coins = InventoryHelper.Currency.GetCount(SVInventory.SoftCurrency);
		EngineLoop.Run(2);
		EngineLoop.Pause(true);

		SVBlobIO store = new SVBlobIO("SecondInstall", false);
		SVCloudSyncV2 other = SecondInstall(store);
		Func<Dictionary<string, object>> metaData = () => Part((Dictionary<string, object>)Json.Deserialize(store.Contents), "MetaData");
		Assert.True(RunUntilAnswered(() => Run(done => other.DownloadOnly(true, done)) == SVCloudSyncV2.SyncResult.Downloaded
			&& (long)coins == (long)Part(metaData(), "Details")["coins"]), "the second install never got the coins");
		Assert.Equal(SVGameManager.PlayerIDString, metaData()["PlayerID"]);
	}

	/// <summary>
	/// A restart: the game saved and synced, then ended as a backgrounded app ends (no
	/// quit); the next run's syncs go on from its own upload, with no question to the player.
	/// </summary>
	[Fact]
	public void ARestartSyncsOnFromItsOwnUploadWithoutAsking()
	{
		StartGame();
		// The saves the start makes are synced first; then the game goes to the background.
		EngineLoop.RunUntil(() => { System.Threading.Thread.Sleep(10); return false; }, 50);
		bool uploaded = false;
		SVGameManager.Instance.CloudSyncUploadedSuccessfully += () => uploaded = true;
		EngineLoop.Pause(true);
		Assert.True(RunUntilAnswered(() => uploaded), "the save was not uploaded");

		Restart();
		uploaded = false;
		SVGameManager.Instance.CloudSyncUploadedSuccessfully += () => uploaded = true;
		RunUntilAnswered(() =>
		{
			EngineLoop.Pause(true);
			return uploaded || Shown("Farm2CloudSyncResolveDialog(Clone)") != null;
		});
		Assert.Null(Shown("Farm2CloudSyncResolveDialog(Clone)"));
		Assert.True(uploaded, "the next run's save was not uploaded");
	}

	/// <summary>
	/// A conflict: the other install moved the server's copy on with more XP; the game's next
	/// sync (as it goes to the background) meets it and asks, once; the player keeps the online farm,
	/// and the game plays it whole (its inventories, its farm, the merchants and quests, as loaded at
	/// a start) and saves it from then on.
	/// </summary>
	[Fact]
	public void KeepingTheOnlineFarmLoadsItIntoTheRunningGame()
	{
		StartGame();
		SVBlobIO store = new SVBlobIO("SecondInstall", false);
		SVCloudSyncV2 other = DownloadOnSecondInstall(store);
		Dictionary<string, object> blob = (Dictionary<string, object>)Json.Deserialize(store.Contents);
		Part(blob, "SVInventory.currency")["xp"] = 700L;
		Part(blob, "SVInventory.currency")["level"] = 4L;
		Part(blob, "SVInventory.currency")[SVInventory.SoftCurrency] = 322L;
		List<object> farm = (List<object>)Part(blob, "Entities")["static"];
		farm.RemoveAt(farm.Count - 1);
		Part(Part(blob, "MetaData"), "Details")["xp"] = 700L;
		Part(Part(blob, "MetaData"), "Details")["level"] = 4L;
		store.Contents = Json.Serialize(blob);
		store.CompressedContents = null;
		store.WriteContentsToLocalStorageImmediate();
		Assert.Equal(SVCloudSyncV2.SyncResult.Uploaded, Run(done => other.NormalSync(done)));
		Assert.True(SVLevelManager.Instance.XP < 700);

		EngineLoop.Pause(true);
		Assert.True(RunUntilAnswered(() => Shown("Farm2CloudSyncResolveDialog(Clone)") != null), "the conflict was not shown");
		// The saves made while the player chooses sync nothing more: the question is asked once.
		for (int i = 0; i < 3; i++)
		{
			EngineLoop.Pause(true);
			System.Threading.Thread.Sleep(100);
			EngineLoop.Run(5);
		}
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Farm2CloudSyncResolveDialog>());
		Assert.Equal("4", Shown("Remote").transform.Find("Level").GetComponent<UILabel>().text);
		Tap(Shown("Remote").transform.Find("ChooseButton").gameObject);

		Assert.True(EngineLoop.RunUntil(() => Shown("Farm2CloudSyncResolveDialog(Clone)") == null, kMaxFrames), "the dialog stayed");
		Assert.True(EngineLoop.RunUntil(() => SVGameManager.Instance != null && SVGameManager.Instance.GameDidLoad
			&& SVGameStateManager.Instance.CurrentState() is PlayState, kMaxFrames), "the online farm was not played");
		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(700, SVLevelManager.Instance.XP);
		Assert.Equal(322, InventoryHelper.Currency.GetCount(SVInventory.SoftCurrency));
		Assert.Equal(farm.Count, SVEntitiesManager.Instance.GetComponentsInChildren<SVDataScript>(true).Count(d => d.transform.parent == SVEntitiesManager.Instance.transform));
		EngineLoop.Pause(true);
		SVBlobIO saved = new SVBlobIO();
		saved.ReadContentsFromLocalStorageImmediate(true);
		Assert.Equal(700L, Part(Part((Dictionary<string, object>)Json.Deserialize(saved.Contents), "MetaData"), "Details")["xp"]);
	}
}
