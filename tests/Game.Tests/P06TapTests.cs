using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using UnityEngine;
using Wellezo.Core.Net;
using Wellezo.Dravalin.Services.Common;
using WellezoConstants = Legacy.Wellezo.Dravalin.WellezoConstants;
using Xunit;

public class P06TapTests : GameTest
{
	static GameObject OpenSocialCenter()
	{
		for (int i = 0; i < 10; i++)
		{
			Tap(Shown("ButtonOpenNeighborBar"));
			EngineLoop.Run(5);
			GameObject center = Shown("SocialCenterDialog(Clone)");
			if (center != null)
			{
				return center;
			}
			Tap(Shown("GenericDialog(Clone)").transform.Find("Button").gameObject);
			EngineLoop.RunSeconds(2);
		}
		return null;
	}

	static ServiceClientBase SendGift(string from, string item, int amount)
	{
		string me = SVGameManager.PlayerIDString;
		ServiceClientBase sender = P15ServerTests.SignedInClient(from);
		MarketV2EntitySocial sent = new MarketV2EntitySocial(from, me, item, amount, new List<string> { SocialGiftManager.kDestinationTagPrefix + "0" }, (int)SocialGiftManager.RequestType.SendGift);
		Dictionary<string, object> entry = new Dictionary<string, object>
		{
			{ "style", "limited" }, { "purchase", 1 }, { "qty", 1 }, { "duration", SocialGiftManager.ServerExpirySeconds }, { "entity", sent.SaveJson() }
		};
		string url = string.Format(PelneVexDatabase.GetSetting("TradingCreateUrl").stringValue, WellezoConstants.AppId, from, "gift" + from);
		P06GiftTests.Request(sender, url, WebMethod.Put, entry);
		return sender;
	}

	static void SaveNeighboursFarm(string neighbour)
	{
		SVCloudSyncV2 game = SVGameManager.Instance.CloudSyncInstance;
		SVBlobIO store = new SVBlobIO("NeighbourInstall", false);
		store.Contents = "{\"MetaData\":{\"PlayerID\":\"" + neighbour + "\",\"Details\":{\"xp\":40,\"level\":2}},"
			+ "\"Entities\":{\"static\":[{\"id\":\"deco_fence\",\"x\":7.0,\"y\":0.0,\"z\":3.0,\"data\":{}}]}}";
		store.WriteContentsToLocalStorageImmediate();
		SVCloudSyncV2.SyncResult? result = null;
		game.New(() => neighbour, game.BlobType, store, new SVCloudSyncV2.UniqueIDTracker()).NormalSync((r, extraData) => result = r);
		Assert.True(EngineLoop.RunUntil(() => result.HasValue, kMaxFrames), "the neighbour's farm was not saved");
		using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
		{
			var body = new System.Net.Http.StringContent("{\"blob\": \"{\\\"SummaryData\\\": {\\\"FarmName\\\": \\\"Neighbour Farm\\\"}}\"}");
			Assert.True(client.PutAsync(WellezoConstants.DapiUrl.TrimEnd('/') + "/storage/summary/" + neighbour, body).Result.IsSuccessStatusCode);
		}
	}

	[Fact]
	public void Visit()
	{
		StartGame();
		SaveNeighboursFarm("4801");
		SendGift("4801", "wheat", 2);
		Assert.NotNull(OpenSocialCenter());
		Tap(Shown("InboxTab"));
		Assert.True(RunUntilAnswered(() => Shown("SocialCenterGiftCard(Clone)") != null), "no gift card");
		GameObject card = Shown("SocialCenterGiftCard(Clone)");
		EngineLoop.RunSeconds(2);
		Tap(card.transform.Find("Picture").gameObject);
		using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
		{
			System.Console.WriteLine("GET " + client.GetStringAsync(WellezoConstants.DapiUrl.TrimEnd('/') + "/storage/summary?ids=4801").Result);
		}
		System.Console.WriteLine("friend: " + card.GetComponent<SocialCenterGiftCard>().Friend + SocialManager.Instance.GetFriendByPID("4801") + " " + MobileStorageManager.Instance.IsInitialized);
		System.Console.WriteLine("after picture: " + string.Join(",", System.Linq.Enumerable.Select(SVUIManager.Instance.GetOpenDialogs(), d => d.name)));
		Tap(Shown("VisitButton"));
		Assert.True(EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() == VisitState.Instance && SVEntityChunkManager.AllEntitiesLoaded, kMaxFrames), "the visit did not begin");
		foreach (var e in EngineLoop.Exceptions) System.Console.WriteLine("EXC " + e);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Explore()
	{
		StartGame();
		SendGift("3401", "wheat", 2);
		int wheat = InventoryHelper.Currency.GetCount("wheat");
		Assert.NotNull(OpenSocialCenter());
		Tap(Shown("InboxTab"));
		Assert.True(RunUntilAnswered(() => Shown("SocialCenterGiftCard(Clone)") != null), "no gift card");
		GameObject card = Shown("SocialCenterGiftCard(Clone)");
		Tap(card.transform.Find("AcceptButton").gameObject);
		Assert.Equal(wheat + 2, InventoryHelper.Currency.GetCount("wheat"));
		Tap(card.transform.Find("Picture").gameObject);
		using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
		{
			System.Console.WriteLine("GET " + client.GetStringAsync(WellezoConstants.DapiUrl.TrimEnd('/') + "/storage/summary?ids=4801").Result);
		}
		System.Console.WriteLine("friend: " + card.GetComponent<SocialCenterGiftCard>().Friend + SocialManager.Instance.GetFriendByPID("4801") + " " + MobileStorageManager.Instance.IsInitialized);
		System.Console.WriteLine("after picture: " + string.Join(",", System.Linq.Enumerable.Select(SVUIManager.Instance.GetOpenDialogs(), d => d.name)));
		foreach (var e in EngineLoop.Exceptions) System.Console.WriteLine("EXC " + e);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Screenshot()
	{
		StartGame();
		System.Console.WriteLine("S0 " + SVGameStateManager.Instance.CurrentState() + " " + SVUIManager.Instance.CurrentHud);
		Tap(Shown("HudScreenshotButton"));
		System.Console.WriteLine("S1 " + SVGameStateManager.Instance.CurrentState() + " " + SVUIManager.Instance.CurrentHud);
		EngineLoop.Run(5);
		System.Console.WriteLine("S2 " + SVGameStateManager.Instance.CurrentState() + " " + SVUIManager.Instance.CurrentHud);
		Assert.NotNull(Shown("TakeScreenshotDialog(Clone)"));
		Assert.Same(ScreenshotState.Instance, SVGameStateManager.Instance.CurrentState());
		Assert.Null(Shown("HudScreenshotButton"));
		Tap(Shown("ShutterButton"));
		Tap(Shown("TakeScreenshotDialog(Clone)").transform.Find("CloseButton").gameObject);
		EngineLoop.RunSeconds(2);
		Assert.Null(Shown("TakeScreenshotDialog(Clone)"));
		foreach (var e in EngineLoop.Exceptions) System.Console.WriteLine("EXC " + e);
		System.Console.WriteLine("KEYS " + string.Join(",", SVUIManager.Instance.HudList.Keys) + " STATE " + SVGameStateManager.Instance.CurrentState() + " " + SVUIManager.Instance.CurrentHud + " " + SVUIManager.Instance.CurrentHud.gameObject.activeInHierarchy+ " " + SVUIManager.Instance.CurrentHud.gameObject.activeSelf);
		Assert.IsType<PlayState>(SVGameStateManager.Instance.CurrentState());
		Assert.NotNull(Shown("HudScreenshotButton"));
		foreach (var e in EngineLoop.Exceptions) System.Console.WriteLine("EXC " + e);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Requery()
	{
		StartGame();
		SendGift("3401", "wheat", 2);
		Assert.NotNull(OpenSocialCenter());
		Tap(Shown("InboxTab"));
		Assert.True(RunUntilAnswered(() => Shown("SocialCenterGiftCard(Clone)") != null), "no gift card");
		SendGift("3402", "corn", 5);
		Tap(Shown("SocialCenterGiftCard(Clone)").transform.Find("AcceptButton").gameObject);
		int builds = 0;
		System.Action onBuilt = () => builds++;
		SocialCenterCacheManager.OnInboxMessagesUpdated += onBuilt;
		SocialCenterCacheManager.Instance.CheckUpdateInboxList();
		Assert.True(RunUntilAnswered(() => builds >= 3), "the gift query got no answer");
		foreach (var m in SocialCenterCacheManager.Instance.GetInboxMessages())
		{
			var mm = m as MarketItemInboxMessage;
			System.Console.WriteLine("MSG " + m.GetType().Name + " " + m.IsActive + " " + (mm != null ? mm.MarketItem.ItemId + " " + mm.MarketItem.Amount: ""));
		}
	}
}
