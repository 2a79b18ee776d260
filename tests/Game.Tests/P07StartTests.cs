using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests that start the game must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game the way host/ does (GameScenes.Start, then the frame loop) in a data folder of
/// its own, so each test is a fresh install unless it writes preferences first.
/// </summary>
public class P07StartTests : IDisposable
{
	const int kMaxFrames = 30 * 120;

	readonly string _dataPath;

	public P07StartTests()
	{
		EngineLoop.Reset();
		_dataPath = Path.Combine(Path.GetTempPath(), "p07-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_dataPath);
		EngineLoop.DataPath = _dataPath;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		EngineLoop.DataPath = null;
		try
		{
			Directory.Delete(_dataPath, true);
		}
		catch (IOException)
		{
		}
	}

	static bool InPlayStateWithHud()
	{
		return SVGameStateManager.Instance != null
			&& SVGameStateManager.Instance.CurrentState() is PlayState
			&& SVUIManager.Instance != null
			&& SVUIManager.Instance.CurrentHud != null;
	}

	/// <summary>
	/// Job 0: from the bootstrap scene, through the game data, the start-up initializers and the
	/// player's game, to the play state with its HUD.
	/// </summary>
	[Fact]
	public void StartReachesPlayStateWithTheHud()
	{
		// The intro was seen before, so the start goes straight to the farm.
		PlayerPrefs.SetInt(SVBootstrap.kFirstTimeFlag, 1);
		PlayerPrefs.Save();

		GameScenes.Start();
		bool reached = EngineLoop.RunUntil(InPlayStateWithHud, kMaxFrames);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(reached, "the start did not reach the play state with its HUD");
		Assert.NotNull(PelneVexDatabase.instance);
		Assert.True(SVStartupManager.Finished);
		Assert.True(SVGameManager.Instance.GameDidLoad);
		Assert.NotNull(SVUIManager.Instance.CurrentHud.GetHudDisplayForResourceName("coin"));
	}

	/// <summary>
	/// Job 35: on a fresh install the preference says the intro was not seen, so the intro plays
	/// after the loading screen; its end is recorded, and the game goes on to play.
	/// </summary>
	[Fact]
	public void FirstTimeIntroPlaysOnAFreshInstallAndIsRecorded()
	{
		Assert.True(SVBootstrap.IsPlayingFirstTimeIntro());
		int started = 0;
		int ended = 0;
		Action<bool> viewed = isStart =>
		{
			if (isStart)
			{
				started++;
			}
			else
			{
				ended++;
			}
		};
		TormeVexNotifications.FirstTimeIntroViewed += viewed;
		try
		{
			GameScenes.Start();
			bool recorded = EngineLoop.RunUntil(() => !SVBootstrap.IsPlayingFirstTimeIntro(), kMaxFrames);

			Assert.Empty(EngineLoop.Exceptions);
			Assert.True(recorded, "the end of the intro was not recorded");
			Assert.Equal(1, started);
			Assert.Equal(1, ended);
			Assert.Equal(1, PlayerPrefs.GetInt(SVBootstrap.kFirstTimeFlag));
			Assert.True(EngineLoop.RunUntil(InPlayStateWithHud, kMaxFrames));
		}
		finally
		{
			TormeVexNotifications.FirstTimeIntroViewed -= viewed;
		}
	}
}
