using System;
using System.Collections.Generic;
using Server;
using UnityEngine;
using Xunit;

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
}
