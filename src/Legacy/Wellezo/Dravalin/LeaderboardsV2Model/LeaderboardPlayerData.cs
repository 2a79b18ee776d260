using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.LeaderboardsV2Model
{
	/// <summary>
	/// One player's entry on a leaderboard: {"playerId", "score", "rank", "extra"}, where extra is
	/// the JSON text the game stored with the score.
	/// </summary>
	public class LeaderboardPlayerData : ILoadJson
	{
		public string PlayerId;
		public long Score;
		public int Rank;
		public string Extra;

		public bool LoadJson(object obj)
		{
			Dictionary<string, object> json = obj as Dictionary<string, object>;
			if (json == null)
			{
				return false;
			}

			PlayerId = json.GetOrDefault("playerId", PlayerId);
			Score = json.GetOrDefault("score", 0L);
			Rank = json.GetOrDefault("rank", 0);
			Extra = json.GetOrDefault("extra", (string)null);
			return PlayerId != null;
		}
	}
}
