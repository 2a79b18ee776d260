using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>
/// The weekly board of the tournament from the start: a board the player has never
/// played opens its week once, and the game saves the week with it.
/// </summary>
public class TournamentBoardTests : GameTest
{
	/// <summary>
	/// A new board is set up once (the week started, the player on it, its period in the history)
	/// and the game's save holds that period.
	/// </summary>
	[Fact]
	public void ANewBoardIsSetUpOnceAndTheGameSavesItsWeek()
	{
		int started = 0;
		LeaderboardManager.OnLeaderboardStarted += (id, board) => started++;
		StartGame();
		RealLeaderboard leaderboard = null;
		Assert.True(EngineLoop.RunUntil(() => (leaderboard = LeaderboardManager.Instance.GetLeaderboardById("weekly_tournament") as RealLeaderboard) != null && leaderboard.IsInitialized, kMaxFrames), "the board did not open");
		EngineLoop.Run(60);

		Assert.Equal(1, started);
		Assert.True(leaderboard.NeedFinalScores());
		Assert.NotNull(leaderboard.GetPlayerMember());
		Assert.Equal("open_league", leaderboard.CurrentLeague.id);

		SVGameManager.Instance.SaveUserBlob(true);
		Assert.Empty(EngineLoop.Exceptions);
		BlobSaveDictionary history = (BlobSaveDictionary)leaderboard.GetBlobDataToSave()["his"];
		Assert.Single((IList)history["history"]);
	}
}
