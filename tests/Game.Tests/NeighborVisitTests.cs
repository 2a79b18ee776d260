using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using WellezoConstants = Legacy.Wellezo.Dravalin.WellezoConstants;

/// <summary>
/// A visit that succeeds: a neighbour whose farm and summary the server holds (saved
/// there as that player's game would) sends the player a gift; from the gift card in the social
/// center's inbox the player opens the neighbour's profile and taps visit: the game shows their
/// farm in the visit state; the profile's like is kept as the player's and its friend request
/// sent.
/// </summary>
public class NeighborVisitTests : GameTest
{
	const string kNeighbour = "4801";

	/// <summary>
	/// The neighbour's game, as their cloud sync uploads it (a fence at 7,0,3 on their farm, wheat
	/// growing on a plot at -30,0,0), and their summary (their farm's name), as their game saves it.
	/// </summary>
	static void SaveNeighboursGame()
	{
		SVCloudSyncV2 game = SVGameManager.Instance.CloudSyncInstance;
		SVBlobIO store = new SVBlobIO("NeighbourInstall", false);
		store.Contents = "{\"MetaData\":{\"PlayerID\":\"" + kNeighbour + "\",\"Details\":{\"xp\":40,\"level\":2}},"
			+ "\"Entities\":{\"static\":[{\"id\":\"deco_fence\",\"x\":7.0,\"y\":0.0,\"z\":3.0,\"data\":{}},"
			+ "{\"id\":\"plot\",\"x\":-30.0,\"y\":0.0,\"z\":0.0,\"data\":{\"GenericCropStage\":{\"state\":1,\"recipe\":0,\"startTime\":" + SVTime.CurrentUnix() + ",\"crop\":\"crop_wheat\"}}}]}}";
		store.WriteContentsToLocalStorageImmediate();
		SVCloudSyncV2.SyncResult? result = null;
		game.New(() => kNeighbour, game.BlobType, store, new SVCloudSyncV2.UniqueIDTracker()).NormalSync((r, extraData) => result = r);
		Assert.True(EngineLoop.RunUntil(() => result.HasValue, kMaxFrames), "the neighbour's farm was not saved");
		Assert.Equal(SVCloudSyncV2.SyncResult.Uploaded, result.Value);
		using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
		{
			System.Net.Http.StringContent summary = new System.Net.Http.StringContent("{\"blob\": \"{\\\"SummaryData\\\": {\\\"FarmName\\\": \\\"Neighbour Farm\\\"}}\"}");
			Assert.True(client.PutAsync(WellezoConstants.DapiUrl.TrimEnd('/') + "/storage/summary/" + kNeighbour, summary).Result.IsSuccessStatusCode);
		}
	}

	/// <summary>
	/// A friend's row in the social center's buddies tab visits their farm, whose HUD shows
	/// them; a tap on their card opens their profile, whose like counts on the card; a speed seed
	/// used from the pick of their growing wheat grows it; the player's own row takes the player home.
	/// </summary>
	[Fact]
	public void FriendVisitedFromTheBuddiesTabGetsALikeAndASpeedSeedThenHome()
	{
		StartGame();
		SaveNeighboursGame();
		Assert.True(EngineLoop.RunUntil(() => NeighborVisitManager.VisitsAllowed() && FriendAppendBlobManager.Instance.doneSpinningUp, kMaxFrames), "visits never opened");
		GameObject center = SocialTests.OpenSocialCenter();
		GiftTests.Befriend(kNeighbour, "Neighbour Farm");
		Transform buddies = center.transform.Find("Contents/BuddiesContent");
		SocialCenterBuddyCell row = null;
		Assert.True(RunUntilAnswered(() => (row = Row(buddies, kNeighbour)) != null), "the friend's row did not show");
		Tap(row.transform.Find("VisitButton").gameObject);
		Assert.True(EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() == VisitState.Instance && SVEntityChunkManager.AllEntitiesLoaded, kMaxFrames), "the visit did not begin");
		GameObject card = Shown("VisitFriendCell");
		Assert.True(EngineLoop.RunUntil(() => card.transform.Find("Name").GetComponent<UILabel>().text == "Neighbour Farm", kMaxFrames), "the HUD did not show the neighbour");

		Tap(card);
		Tap(Shown("RichProfileDialog(Clone)").transform.Find("LikeButton").gameObject);
		Assert.True(RunUntilAnswered(() => SocialManager.Instance.IsLiked(long.Parse(kNeighbour))), "the like was not kept");
		Tap(Shown("RichProfileDialog(Clone)").transform.Find("CloseButton").gameObject);
		EngineLoop.RunSeconds(1);

		GameObject plot = Assert.Single(SVEntitiesManager.GetWorldEntitiesByProtoId("plot"));
		int seeds = NeighborVisitManager.MySpeedSeed;
		TapEntity(plot);
		Tap(Shown("btn-seed"));
		Assert.Equal(seeds - 1, NeighborVisitManager.MySpeedSeed);

		Tap(Shown("ButtonOpenNeighborBar"));
		Tap(Shown("BuddiesTab"));
		Assert.True(RunUntilAnswered(() => (row = Row(Shown("SocialCenterDialog(Clone)").transform.Find("Contents/BuddiesContent"), SVGameManager.PlayerIDString)) != null), "the player's own row did not show");
		Tap(row.transform.Find("VisitButton").gameObject);
		Assert.True(EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() is PlayState && SVEntityChunkManager.AllEntitiesLoaded && Entity("mailbox") != null, kMaxFrames), "the player did not come home");
		Assert.False(SVGameManager.VisitMode);
		Assert.True(EngineLoop.RunUntil(() => SVToaster.ActiveToaster == null, kMaxFrames), "the toast stayed");
		Assert.Empty(EngineLoop.Exceptions);
	}

	static SocialCenterBuddyCell Row(Transform buddies, string playerId)
	{
		return buddies.GetComponentsInChildren<SocialCenterBuddyCell>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.Friend != null && c.Friend.PlayerID == playerId);
	}

	/// <summary>
	/// The gift sender's profile (the gift card's picture) has a visit button that takes the
	/// player to the neighbour's farm (visit mode, the visit state, their fence in place of the
	/// player's farm and its construction sites); its like button keeps the like as the player's,
	/// its add-friend button sends the neighbour a friend request.
	/// </summary>
	[Fact]
	public void VisitFromAGiftSendersProfileShowsTheirFarm()
	{
		StartGame();
		SaveNeighboursGame();
		SocialTests.SendGift(kNeighbour, "wheat", 1);
		// Visits open once the friends' append log was first read and the seeds' payout ran once.
		Assert.True(EngineLoop.RunUntil(() => NeighborVisitManager.VisitsAllowed() && FriendAppendBlobManager.Instance.doneSpinningUp, kMaxFrames), "visits never opened");
		SocialTests.OpenSocialCenter();
		GameObject card = SocialTests.ShownGiftCard();
		Assert.True(RunUntilAnswered(() => card.GetComponent<SocialCenterGiftCard>().Friend != null), "the sender was not known");
		Tap(card.transform.Find("Picture").gameObject);
		GameObject profile = Shown("RichProfileDialog(Clone)");
		Assert.NotNull(profile);

		Tap(profile.transform.Find("LikeButton").gameObject);
		Assert.True(RunUntilAnswered(() => SocialManager.Instance.IsLiked(long.Parse(kNeighbour))), "the like was not kept");
		Tap(profile.transform.Find("AddFriendButton").gameObject);
		Assert.True(RunUntilAnswered(() => GraphManager.Instance.Invites.SentInviteTo(kNeighbour)), "no friend request was sent");
		Tap(profile.transform.Find("VisitButton").gameObject);
		Assert.True(EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() == VisitState.Instance && SVEntityChunkManager.AllEntitiesLoaded, kMaxFrames), "the visit did not begin");
		Assert.True(SVGameManager.VisitMode);
		Assert.Equal(long.Parse(kNeighbour), NeighborVisitManager.NeighborPlayerID);
		Vector3 fence = Assert.Single(SVEntitiesManager.GetWorldEntitiesByProtoId("deco_fence")).transform.position;
		Assert.Equal(new Vector3(7, 0, 3), fence);
		Assert.Null(Entity("mailbox"));
		Assert.Null(GameObject.Find("Construction_Farmhouse_01"));
		// The friend request's toast goes by itself.
		Assert.True(EngineLoop.RunUntil(() => SVToaster.ActiveToaster == null, kMaxFrames), "the toast stayed");
		Assert.Empty(EngineLoop.Exceptions);
	}
}
