using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Server;
using UnityEngine;
using Wellezo.Core.Net;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Graph;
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
}
