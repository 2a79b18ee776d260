using System.Collections.Generic;
using System.Linq;

namespace Legacy.Wellezo.Dravalin.GuildsModelV2 {
	/// <summary>
	/// Users waiting to join one guild.
	/// </summary>
	public class GuildPendingUsersDataModel : ILoadJson {
		public int? UserCount;
		public List<GuildMemberDataModel> Users;
		public string GuildId;

		public GuildPendingUsersDataModel()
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

			UserCount = values.GetNullableInt32("userCount", default(int?));
			// A missing or malformed "users" list becomes the default from ListFromJsonOrDefault,
			// so callers should not assume the list is non-null.
			Users = DataModelHelpers.ListFromJsonOrDefault<GuildMemberDataModel>(values.GetList<object>("users"));
			GuildId = values.GetOrDefault("guildId", GuildId);
			return true;
		}
	}
}
