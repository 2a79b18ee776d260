/*
 * Fills a leaderboard page from a parsed JSON dictionary. Any other input returns false and leaves
 * every field unchanged.
 */
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.LeaderboardsV2Model
{
	/// <summary>
	/// A page of a leaderboard: {"periodNumber", "players": [...], "meta": {...}}.
	/// </summary>
	public class LeaderboardData : ILoadJson
	{
		public int periodNumber;
		public List<LeaderboardPlayerData> PlayerData;
		public Dictionary<string, object> MetaData;

		public bool LoadJson(object obj)
		{
			Dictionary<string, object> json = obj as Dictionary<string, object>;
			if (json == null)
			{
				return false;
			}

			// Missing entries fall back: the period becomes 0, and the player list is empty when
			// none can be read.
			periodNumber = json.GetOrDefault("periodNumber", 0);
			PlayerData = DataModelHelpers.ListFromJsonOrDefault<LeaderboardPlayerData>(json.GetList<object>("players")) ?? new List<LeaderboardPlayerData>();
			MetaData = json.GetDictionary("meta");
			return true;
		}
	}
}
