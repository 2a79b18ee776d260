using System.Collections.Generic;
using System.Linq;

namespace Legacy.Wellezo.Dravalin.GuildsModelV2 {
	/// <summary>
	/// Holds one member's standing in one guild. LoadJson overwrites every field, so a key missing
	/// from the reply leaves that field null, except GuildId, which keeps its old value.
	/// </summary>
	public class GuildMembershipDataModel : ILoadJson {
		public Dictionary<string, long> Currencies;
		public long? LastActivity;
		public List<string> Roles;
		public string GuildId;
		public Dictionary<string, object> Attributes;
		public Dictionary<string, object> Meta;

		public GuildMembershipDataModel()
		{
		}

		// See ILoadJson.LoadJson().
		public bool LoadJson(object obj) {
			var values = obj as Dictionary<string, object>;
			// Anything other than a JSON object is rejected without touching the fields, so a
			// failed load leaves the previous state intact.
			if (values == null) {
				return false;
			}

			// NOTE: Unlike in many other similarly-organized data models, LoadJson() here responds to
			// "the server would omit values that were not set during the creation of the object" by
			// essentially ignoring it.  Bugs or weirdness resulting from a JO API that doesn't return a
			// value should be addressed through updates to the server, not by compensation in the DRAVALIN.

			Currencies = DataModelHelpers.ConvertDictionaryValuesToLong(values.GetDictionary("currencies"));
			LastActivity = values.GetNullableInt64("lastActivity", default(long?));
			Roles = values.GetList<string>("roles");
			// GuildId falls back to its current value, so a reload without "guildId" does not
			// clear it.
			GuildId = values.GetOrDefault("guildId", GuildId);
			Attributes = values.GetDictionary("attributes");
			Meta = values.GetDictionary("meta");
			return true;
		}
	}
}
