using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using WellezoConstants = Legacy.Wellezo.Dravalin.WellezoConstants;

/// <summary>
/// Job 48, a visit that succeeds: a neighbour whose farm and summary the server holds (saved
/// there as that player's game would) sends the player a gift; from the gift card in the social
/// center's inbox the player opens the neighbour's profile and taps visit: the game shows their
/// farm in the visit state; the profile's like is kept as the player's and its friend request
/// sent (job 47).
/// </summary>
public class P06VisitTests : GameTest
{
	const string kNeighbour = "4801";

	/// <summary>
	/// The neighbour's game, as their cloud sync uploads it (a fence at 7,0,3 on their farm), and
	/// their summary (their farm's name), as their game saves it.
	/// </summary>
	static void SaveNeighboursGame()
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
		using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
		{
			System.Net.Http.StringContent summary = new System.Net.Http.StringContent("{\"blob\": \"{\\\"SummaryData\\\": {\\\"FarmName\\\": \\\"Neighbour Farm\\\"}}\"}");
			Assert.True(client.PutAsync(WellezoConstants.DapiUrl.TrimEnd('/') + "/storage/summary/" + kNeighbour, summary).Result.IsSuccessStatusCode);
		}
	}

	/// <summary>
	/// Job 48: the gift sender's profile (the gift card's picture) has a visit button that takes the
	/// player to the neighbour's farm (visit mode, the visit state, their fence in place of the
	/// player's farm); its like button keeps the like as the player's, its add-friend button sends
	/// the neighbour a friend request.
	/// </summary>
	[Fact]
	public void VisitFromAGiftSendersProfileShowsTheirFarm()
	{
		StartGame();
		SaveNeighboursGame();
		P06JobTests.SendGift(kNeighbour, "wheat", 1);
		// Visits open once the friends' append log was first read and the seeds' payout ran once.
		Assert.True(EngineLoop.RunUntil(() => NeighborVisitManager.VisitsAllowed() && FriendAppendBlobManager.Instance.doneSpinningUp, kMaxFrames), "visits never opened");
		P06JobTests.OpenSocialCenter();
		GameObject card = P06JobTests.ShownGiftCard();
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
		Assert.Null(Entity("p06_mailbox"));
		// The friend request's toast goes by itself.
		Assert.True(EngineLoop.RunUntil(() => SVToaster.ActiveToaster == null, kMaxFrames), "the toast stayed");
		Assert.Empty(EngineLoop.Exceptions);
	}
}
