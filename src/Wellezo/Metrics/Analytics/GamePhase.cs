namespace Wellezo.Metrics.Analytics
{
	/// <summary>
	/// Describes the possible phases for a game.
	/// </summary>
	public enum GamePhase
	{
		/// <summary>
		/// Game is in the level.
		/// </summary>
		InGame,
		
		/// <summary>
		/// Game is in the main menu state.
		/// </summary>
		InMainMenu,
		
		/// <summary>
		/// Game is in the level selection state.
		/// </summary>
		InLevelSelection,
		
		/// <summary>
		/// Game is in loading state.
		/// </summary>
		InLoading,
		
		/// <summary>
		/// Game is in a generic dialog state.
		/// </summary>
		InDialog,
		
		/// <summary>
		/// This is the main game phase while playing a game.
		/// </summary>
		InCoreLoop,
		
		/// <summary>
		/// This is the game phase when the app is first loading after a user started the app and is initially loading saved data.
		/// </summary>
		InAppStartLoading,
		
		/// <summary>
		/// This is the game phase when the app is loading after a resume of a running app (calls CView(0,0)).
		/// </summary>
		InAppResumeLoading,
		
		/// <summary>
		/// Game is in store dialog state.
		/// </summary>
		InStoreDialog,
		
		/// <summary>
		/// Game is in chat dialog state.
		/// </summary>
		InChatDialog,
		
		/// <summary>
		/// Game is in trade dialog state.
		/// </summary>
		InTradeDialog,
		
		/// <summary>
		/// Game is in league dialog state.
		/// </summary>
		InLeagueDialog,

		/// <summary>
		/// Game is in leaderboard.
		/// </summary>
		InLeaderboardDialog,

		/// <summary>
		/// Game is in matchmaking.
		/// </summary>
		InMatchmakingDialog,
		
		/// <summary>
		/// Game is in end of game dialog state.
		/// </summary>
		InEndOfGameDialog,

		/// <summary>
		/// Game is in player versus player game loop.
		/// </summary>
		InPvPLoop

	}
}
