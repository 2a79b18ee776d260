// The start of the game: does what the engine does and no more. It registers the game's scenes
// (GameScenes), loads the first one and runs the engine stand-in's frame loop in real time until
// the game quits, or for the seconds of game time given (--seconds N). The game's data folder
// (saved game, preferences) is the engine stand-in's: the GAME_DATA_PATH setting. The game's server
// is the stand-in in stubs/Server, started first on 127.0.0.1 (GAME_SERVER_PORT).
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		float seconds = -1f;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--seconds")
			{
				seconds = float.Parse(args[i + 1], CultureInfo.InvariantCulture);
			}
		}
		Server.GameServer.Start();
		GameScenes.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double frameMs = EngineLoop.FrameTime * 1000.0;
		long frame = 0;
		while (!EngineLoop.QuitRequested && (seconds < 0f || Time.time < seconds))
		{
			EngineLoop.Step();
			frame++;
			double wait = frame * frameMs - clock.Elapsed.TotalMilliseconds;
			if (wait > 0)
			{
				Thread.Sleep((int)wait);
			}
		}
		ReportWhereTheGameIs();
		Server.GameServer.Stop();
		return 0;
	}

	/// <summary>
	/// Logs where the run ended: the game state and the HUD shown.
	/// </summary>
	static void ReportWhereTheGameIs()
	{
		object state = SVGameStateManager.Instance != null ? SVGameStateManager.Instance.CurrentState() : null;
		SVHud hud = SVUIManager.Instance != null ? SVUIManager.Instance.CurrentHud : null;
		bool loaded = SVGameManager.Instance != null && SVGameManager.Instance.GameDidLoad;
		UnityEngine.Debug.Log("Host: after " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s: start-up "
			+ (SVStartupManager.Finished ? "finished" : "not finished") + ", game " + (loaded ? "loaded" : "not loaded") + ", state " + (state != null ? state.GetType().Name : "none")
			+ ", HUD " + (hud != null ? hud.name : "none") + ", " + EngineLoop.Exceptions.Count + " exceptions");
	}
}
