using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.GuildsModelV2 {
	/// <summary>
	/// A guild's own record: its id and the attributes the game keeps on it.
	/// </summary>
	public class GuildDataModel : ILoadJson {
		public string GuildId;									// Guild ID
		public Dictionary<string, object> Attributes;			// Arbitrary attributes provided by the game

		public bool LoadJson(object obj) {

			Dictionary<string, object> json = obj as Dictionary<string, object>;

			if (json == null) {
				return false;
			}

			GuildId = json.GetOrDefault("guildId", GuildId);
			Attributes = json.GetDictionary("attributes");

			return true;
		}
	}
}
