using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Server;
using UnityEngine;
using Wellezo.Core.Net;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Graph;
using Legacy.Wellezo.Dravalin.GuildsModelV2;
using Xunit;
using Assert = Xunit.Assert;

/// <summary>
/// The game's server stand-in, reached the way the game reaches it: a player's named blob saved
/// through MobileStorageManager comes back through MobileStorageManager.
/// </summary>
public class P15ServerTests : IDisposable
{
	public P15ServerTests()
	{
		EngineLoop.Reset();
		GameTest.ForgetPackages();
		GameServer.Port = 0;
		GameServer.Start();
	}

	public void Dispose()
	{
		GameServer.Stop();
		EngineLoop.Reset();
	}

	[Fact]
	public void SavedBlobComesBackThroughTheClient()
	{
		MobileStorageManager storage = new GameObject("MobileStorageManager").AddComponent<MobileStorageManager>();
		bool saved = false;
		string error = null;
		storage.SaveBlob("summary", "{\"farmName\":\"Sunny Acres\"}", "1001", (ids, data) => saved = true, (code, text) => error = code + " " + text, null, 0L);
		Assert.True(EngineLoop.RunUntil(() => saved || error != null, 600));
		Assert.Null(error);

		object blob = null;
		storage.GetBlob("summary", "1001", (ids, data) =>
		{
			Dictionary<string, object> entry = (Dictionary<string, object>)((Dictionary<string, object>)data["summary"])[ids[0]];
			blob = ((Dictionary<string, object>)entry["data"])["blob"];
		}, (code, text) => error = code + " " + text);
		Assert.True(EngineLoop.RunUntil(() => blob != null || error != null, 600));
		Assert.Null(error);
		Assert.Equal("{\"farmName\":\"Sunny Acres\"}", blob);
	}

	/// <summary>
	/// The graph client as the game builds it, signed in as one player.
	/// </summary>
	static Wellezo.Dravalin.Services.Graph.GraphService GraphClientOf(string pid)
	{
		NetSettings netSettings = new NetSettings { ActiveCheckPort = new Uri(GameServer.Url).Port };
		NetPackage net = new NetPackage(new UnityWebClient(netSettings), new UnityThreadDispatcher(), netSettings);
		ServicesSettings settings = new ServicesSettings.Builder { WellezoAppId = "5003", WellezoServiceUrl = GameServer.Url + "/pbr/" }.Build();
		ServicesCommonPackage common = new ServicesCommonPackage(net, settings);
		ServiceSession session = new ServiceSession("secret", new Zid(pid), Snid.Anonymous, new Snuid(pid));
		session.SetToken("token", DateTime.UtcNow.AddHours(1));
		session.SetPlayerId(new Pid(pid));
		common.Client.SetSession(session);
		return new Wellezo.Dravalin.Services.Graph.GraphService(common.Client, settings);
	}

	static T Await<T>(Task<T> task)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!task.IsCompleted && clock.Elapsed.TotalSeconds < 20)
		{
			EngineLoop.Step();
			Thread.Sleep(5);
		}
		Assert.True(task.IsCompleted, "no answer from the server");
		return task.Result;
	}

	[Fact]
	public void FriendInvitesAnsweredBothWaysComeBackAsABond()
	{
		Wellezo.Dravalin.Services.Graph.GraphService alice = GraphClientOf("2001");
		Wellezo.Dravalin.Services.Graph.GraphService bob = GraphClientOf("2002");

		SendInviteResult sent = Await(alice.SendInvite(new Pid("2002"), BondType.Friend));
		Assert.True(sent.IsSuccessful);
		Assert.Equal(InviteState.Created, sent.State);
		CombinedInvitesResult invites = Await(bob.GetInvites());
		Assert.Equal(new Pid("2001"), Assert.Single(invites.IncomingInvites).From);

		Assert.Equal(InviteState.Bonded, Await(bob.SendInvite(new Pid("2001"), BondType.Friend)).State);
		BondsResult bonds = Await(alice.GetBonds(BondType.Friend));
		Assert.True(bonds.IsSuccessful);
		Assert.Equal(new Pid("2002"), Assert.Single(bonds.Hits).With);
	}

	static bool RunUntil(Func<bool> condition)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition() && clock.Elapsed.TotalSeconds < 20)
		{
			EngineLoop.Step();
			Thread.Sleep(5);
		}
		return condition();
	}

	[Fact]
	public void GuildCreatedThroughTheClientComesBackWithItsMembers()
	{
		DRAVALINPackageManager.NetSettings.ActiveCheckPort = new Uri(GameServer.Url).Port;
		Legacy.Wellezo.Dravalin.GuildsV2.UseAppAuthentication = true;
		GuildCreateParameters parameters = new GuildCreateParameters("Sunny Acres", "A farm guild");
		parameters.CreatorPlayerId = "3001";
		string guildId = null;
		Legacy.Wellezo.Dravalin.GuildsV2.Guild.Create(parameters, args => guildId = args.ResponseContainer.SingleItem != null ? args.ResponseContainer.SingleItem.GuildId : "none");
		Assert.True(RunUntil(() => guildId != null));
		FullGuildDataModel full = null;
		Legacy.Wellezo.Dravalin.GuildsV2.Guild.GetWithFullInformation(guildId, args => full = args.ResponseContainer.SingleItem ?? new FullGuildDataModel());
		Assert.True(RunUntil(() => full != null));
		Legacy.Wellezo.Dravalin.GuildsV2.UseAppAuthentication = false;
		Assert.Equal("Sunny Acres", full.Guild.Attributes["name"]);
		Assert.Equal("3001", Assert.Single(full.Members.Members).PlayerId);
	}

	/// <summary>
	/// A services client signed in as the player: a device registered and a token issued at the
	/// sign-in batch, the player id assigned to its zid.
	/// </summary>
	internal static ServiceClientBase SignedInClient(string playerId)
	{
		string batch = "{\"c\":[{\"m\":\"auth.registerDevice\",\"al\":{\"password\":\"device-" + playerId + "\"}},{\"m\":\"auth.issueToken\",\"al\":{\"password\":\"device-" + playerId + "\"}}]}";
		Dictionary<string, object> issued = (Dictionary<string, object>)((Dictionary<string, object>)((List<object>)Dapi(batch)["calls"])[1])["data"];
		Dapi("{\"t\":{\"u\":\"" + issued["zid"] + "\"},\"c\":[{\"m\":\"PlayerId.assign\",\"al\":{\"appId\":\"5003\",\"playerId\":\"" + playerId + "\"}}]}");
		NetSettings netSettings = new NetSettings { ActiveCheckPort = new Uri(GameServer.Url).Port };
		NetPackage net = new NetPackage(new UnityWebClient(netSettings), new UnityThreadDispatcher(), netSettings);
		ServicesSettings settings = new ServicesSettings.Builder { WellezoAppId = "5003", WellezoServiceUrl = GameServer.Url + "/pbr/" }.Build();
		ServicesCommonPackage common = new ServicesCommonPackage(net, settings);
		ServiceSession session = new ServiceSession("device-" + playerId, new Zid(issued["zid"].ToString()), Snid.Anonymous, new Snuid(playerId));
		session.SetToken((string)issued["token"], DateTime.UtcNow.AddHours(1));
		session.SetPlayerId(new Pid(playerId));
		common.Client.SetSession(session);
		return common.Client;
	}

	internal static Dictionary<string, object> Dapi(string payload)
	{
		using (HttpClient http = new HttpClient())
		{
			HttpResponseMessage reply = http.PostAsync(GameServer.Url + "/dapi", new StringContent("v=1&p=" + Uri.EscapeDataString(payload), Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
			return (Dictionary<string, object>)ServerJson.Parse(reply.Content.ReadAsStringAsync().Result);
		}
	}

	[Fact]
	public void OfferPostedThroughTheClientIsFoundByAnotherPlayersSearch()
	{
		TradingService seller = new TradingService();
		seller.Initialize(SignedInClient("3101"));
		TradingService buyer = new TradingService();
		buyer.Initialize(SignedInClient("3102"));

		SVGameManager.SetPlayerId("3101");
		TradingOffer offer = TradingOffer.CreateOffer(seller.GetNextOfferID(), null, null, 5, 40, null, false, true, false, 0, 0);
		List<TradingOffer> posted = null;
		seller.PostOffer(offer, (zid, offers) => posted = offers, null, "standard");
		Assert.True(RunUntil(() => posted != null));
		Assert.Equal(TradingOffer.State.ACTIVE, offer.state);

		SVGameManager.SetPlayerId("3102");
		List<TradingOffer> found = null;
		AdvertisedOffersSearch search = new AdvertisedOffersSearch(10, 5, 1, offers => found = offers);
		buyer.Search(search, null, false);
		Assert.True(RunUntil(() => found != null));
		TradingOffer seen = Assert.Single(found);
		Assert.Equal(offer.id, seen.id);
		Assert.Equal("3101", seen.sellerZid);
		Assert.Equal(40, seen.price);
	}
}
