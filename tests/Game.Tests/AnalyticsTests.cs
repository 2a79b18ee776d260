using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Analytics: the game's events go through StatManager to the track service the SDK's
/// track package gives (DRAVALINPackageManager), which sends them in batches to the server.
/// </summary>
public class AnalyticsTests : GameTest
{
	/// <summary>
	/// The batcher waits in real time (its delay is in milliseconds of the clock), so the frame
	/// loop runs with the clock going on.
	/// </summary>
	internal static bool RunUntilTracked(System.Predicate<Dictionary<string, object>> call, double seconds)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < seconds)
		{
			if (Server.GameServer.TrackCalls().Exists(call))
			{
				return true;
			}
			EngineLoop.Step();
			Thread.Sleep(5);
		}
		return Server.GameServer.TrackCalls().Exists(call);
	}

	internal static string Field(Dictionary<string, object> call, string name)
	{
		object value;
		return call.TryGetValue(name, out value) && value != null ? value.ToString() : null;
	}

	/// <summary>
	/// The player opens the notification settings; the dialog's view count reaches the server's
	/// track service as a count, with its taxonomy and the player's id.
	/// </summary>
	[Fact]
	public void AViewCountReachesTheTrackService()
	{
		StartGame();
		Tap(Shown("SettingsButton"));
		Tap(Shown("NotificationSettingsButton"));

		Assert.True(RunUntilTracked(call => Field(call, "counter") == "hud_clicks" && Field(call, "kingdom") == "custom_notif_dialog"
			&& Field(call, "phylum") == "view" && Field(call, "ztrackEvent") == "count", 20), "the count never reached the track service");
	}
}
