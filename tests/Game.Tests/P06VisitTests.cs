using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 48, a visit that succeeds: a neighbour whose farm the server holds (saved there through
/// the game's cloud sync as that player) is visited from their profile; the game shows their farm
/// in the visit state, where the player likes them and uses a speed seed that is paid out back
/// home, and going home brings the player's own farm back.
/// </summary>
public class P06VisitTests : GameTest
{
	const string kNeighbour = "4801";

	/// <summary>
	/// The neighbour's game, as their cloud sync uploads it: a fence at 7,0,3 on their farm.
	/// </summary>
	static void SaveNeighboursFarm()
	{
		SVCloudSyncV2 game = SVGameManager.Instance.CloudSyncInstance;
		SVBlobIO store = new SVBlobIO("NeighbourInstall", false);
		store.Contents = "{\"MetaData\":{\"PlayerID\":\"" + kNeighbour + "\",\"Details\":{\"xp\":40,\"level\":2}},"
			+ "\"Entities\":{\"static\":[{\"id\":\"deco_fence\",\"x\":7.0,\"y\":0.0,\"z\":3.0,\"data\":{}}]}}";
		store.WriteContentsToLocalStorageImmediate();
		SVCloudSyncV2.SyncResult? result = null;
		game.New(() => kNeighbour, game.BlobType, store, new SVCloudSyncV2.UniqueIDTracker()).NormalSync((r, extraData) => result = r);
		Assert.True(EngineLoop.RunUntil(() => result.HasValue, kMaxFrames), "the neighbour's farm was not saved");
		Assert.Equal(SVCloudSyncV2.SyncResult.Uploaded, result.Value);
	}

	static Vector3[] Fences()
	{
		return SVEntitiesManager.GetWorldEntitiesByProtoId("deco_fence").Select(e => e.transform.position).ToArray();
	}

	/// <summary>
	/// Job 48: the profile's visit button takes the player to the neighbour's farm (visit mode, the
	/// visit state, their entities); the profile's like is kept as the player's; a speed seed used
	/// on the farm counts down there and is taken from the stock back home; the player's own
	/// profile button takes them home to their own farm.
	/// </summary>
	[Fact]
	public void VisitShowsTheNeighboursFarmAndTheSeedIsPaidOutAtHome()
	{
		StartGame();
		AddEntity("deco_fence", new Vector3(1, 0, 1));
		SaveNeighboursFarm();
		// Visits open once the friends' append log was first read and the seeds' payout ran once.
		Assert.True(EngineLoop.RunUntil(() => NeighborVisitManager.VisitsAllowed() && FriendAppendBlobManager.Instance.doneSpinningUp, kMaxFrames), "visits never opened");
		EngineLoop.RunSeconds(0.5f);
		SVInventory currency = SVPlayer.Instance.GetInventory("currency");
		int seeds = currency.GetCount("speedseedvisit");
		Assert.Equal(3, seeds);

		Friend neighbour = new Friend(new Dictionary<string, string> { { "playerId", kNeighbour }, { "zid", kNeighbour }, { "name", "Neighbour" } });
		RichProfileDialog profile = new GameObject("RichProfile").AddComponent<RichProfileDialog>();
		profile.Initialize(null, neighbour);
		profile.HandleButtonClick();
		Assert.True(EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() == VisitState.Instance && SVEntityChunkManager.AllEntitiesLoaded, kMaxFrames), "the visit did not begin");
		Assert.True(SVGameManager.VisitMode);
		Assert.Equal(long.Parse(kNeighbour), NeighborVisitManager.NeighborPlayerID);
		Assert.Equal(new Vector3(7, 0, 3), Assert.Single(Fences()));

		profile.AddLike();
		Assert.True(EngineLoop.RunUntil(() => SocialManager.Instance.IsLiked(long.Parse(kNeighbour)), kMaxFrames), "the like was not kept");
		Assert.True(NeighborVisitManager.Instance.UseSpeedSeed("crop_1", "crop_wheat", Vector3.zero));
		Assert.Equal(seeds - 1, NeighborVisitManager.MySpeedSeed);

		RichProfileDialog own = new GameObject("OwnProfile").AddComponent<RichProfileDialog>();
		own.Initialize(null, SocialManager.Instance.PlayerAsFriend);
		own.HandleButtonClick();
		Assert.True(EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() is PlayState && currency.GetCount("speedseedvisit") == seeds - 1, kMaxFrames), "the seed was not paid out at home");
		Assert.False(SVGameManager.VisitMode);
		Assert.Equal(new Vector3(1, 0, 1), Assert.Single(Fences()));
		Assert.Empty(EngineLoop.Exceptions);
	}
}
