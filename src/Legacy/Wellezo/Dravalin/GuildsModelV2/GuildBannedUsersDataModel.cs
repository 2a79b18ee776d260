using System.Collections.Generic;
using System.Linq;

namespace Legacy.Wellezo.Dravalin.GuildsModelV2 {
	/// <summary>
	/// List of users banned from one guild; the count is read separately from the list.
	/// </summary>
	public class GuildBannedUsersDataModel : ILoadJson {
		public List<string> BannedUsers;
		public int? BannedUserCount;
		public string GuildId;

		public GuildBannedUsersDataModel()
		{
		}

		/// <summary>
		/// See ILoadJson.LoadJson().
		/// </summary>
		public bool LoadJson(object obj) {
			var values = obj as Dictionary<string, object>;
			if (values == null) {
				return false;
			}

			// NOTE: Unlike in many other similarly-organized data models, LoadJson() here responds to
			// "the server would omit values that were not set during the creation of the object" by
			// essentially ignoring it.  Bugs or weirdness resulting from a JO API that doesn't return a
			// value should be addressed through updates to the server, not by compensation in the DRAVALIN.

			BannedUsers = values.GetList<string>("bannedUsers");
			// The count comes from its own key, so a missing key leaves it null rather than
			// falling back to the list length.
			BannedUserCount = values.GetNullableInt32("bannedUserCount", default(int?));
			// Keeps the existing GuildId when the reply omits it.
			GuildId = values.GetOrDefault("guildId", GuildId);
			return true;
		}
	}
}
