using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The base of the tests that start the game: each test gets a data folder of its own (a fresh
/// install unless it writes preferences first) and a reset engine, and StartGame starts the game
/// the way host/ does (the server stand-in, GameScenes.Start, then the frame loop) up to the play state.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected const int kMaxFrames = 30 * 120;

	readonly string _dataPath;

	protected GameTest()
	{
		EngineLoop.Reset();
		_dataPath = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_dataPath);
		EngineLoop.DataPath = _dataPath;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		EngineLoop.DataPath = null;
		Server.GameServer.Stop();
		try
		{
			Directory.Delete(_dataPath, true);
		}
		catch (IOException)
		{
		}
	}

	/// <summary>
	/// Starts the game (intro already seen). Game data added by addData goes in once the game data
	/// is loaded, before the managers start; then the game runs to the play state.
	/// </summary>
	protected static void StartGame(Action addData = null)
	{
		PlayerPrefs.SetInt(SVBootstrap.kFirstTimeFlag, 1);
		PlayerPrefs.Save();
		Server.GameServer.Start();
		GameScenes.Start();
		Assert.True(EngineLoop.RunUntil(() => PelneVexDatabase.instance != null, kMaxFrames), "the game data did not load");
		if (addData != null)
		{
			addData();
		}
		bool reached = EngineLoop.RunUntil(() => SVGameStateManager.Instance != null
			&& SVGameStateManager.Instance.CurrentState() is PlayState
			&& SVGameManager.Instance.GameDidLoad, kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(reached, "the start did not reach the play state");
	}
}
