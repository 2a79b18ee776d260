using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The start and the first-time intro, from the bootstrap scene as host/ starts it.
/// </summary>
public class StartTests : GameTest
{
	static bool InPlayStateWithHud()
	{
		return SVGameStateManager.Instance != null && SVUIManager.Instance != null
			&& SVGameStateManager.Instance.CurrentState() is PlayState
			&& SVUIManager.Instance.CurrentHud != null;
	}

	/// <summary>
	/// From the bootstrap scene, through the game data, the start-up initializers and the
	/// player's game, to the play state with its HUD.
	/// </summary>
	[Fact]
	public void StartReachesPlayStateWithTheHud()
	{
		StartGame();

		Assert.True(InPlayStateWithHud(), "the play state has no HUD");
		Assert.NotNull(PelneVexDatabase.instance);
		Assert.True(SVStartupManager.Finished);
	}

	/// <summary>
	/// The start's content check of the game data: the content server holds newer game data (a copy
	/// of the game's own), which the start downloads into the data folder and loads in place of the
	/// data that ships; at the next start nothing is newer, so nothing is downloaded again.
	/// </summary>
	[Fact]
	public void TheStartDownloadsNewerGameDataAndLoadsIt()
	{
		string content = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N"));
		string served = Path.Combine(content, "ProtoDB", "ProtoDB.bytes");
		Directory.CreateDirectory(Path.GetDirectoryName(served));
		File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", "ProtoDB", "ProtoDB.bytes"), served);
		Environment.SetEnvironmentVariable("GAME_SERVER_CONTENT", content);
		try
		{
			StartGame();
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_CONTENT", null);
		}
		string downloaded = Assert.Single(SVAssetManager.DownloadedProtoDBPaths);
		Assert.StartsWith(Application.persistentDataPath, downloaded);
		Assert.Equal(File.ReadAllBytes(served), File.ReadAllBytes(downloaded));
		DateTime written = File.GetLastWriteTimeUtc(downloaded);
		Restart();

		Assert.True(InPlayStateWithHud(), "the play state has no HUD");
		Assert.Equal(downloaded, Assert.Single(SVAssetManager.DownloadedProtoDBPaths));
		Assert.Equal(written, File.GetLastWriteTimeUtc(downloaded));
		Directory.Delete(content, true);
	}

	/// <summary>
	/// On a fresh install the preference says the intro was not seen, so the intro plays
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
			Server.GameServer.Start();
			GameScenes.Start();
			bool recorded = EngineLoop.RunUntil(() => !SVBootstrap.IsPlayingFirstTimeIntro(), kMaxFrames);

			Assert.Empty(EngineLoop.Exceptions);
			Assert.True(recorded, "the end of the intro was not recorded");
			Assert.Equal(1, started);
			Assert.Equal(1, ended);
			Assert.Equal(1, PlayerPrefs.GetInt(SVBootstrap.kFirstTimeFlag));
			Assert.True(EngineLoop.RunUntil(InPlayStateWithHud, kMaxFrames), "the game did not go on to play");
		}
		finally
		{
			TormeVexNotifications.FirstTimeIntroViewed -= viewed;
		}
	}
}
