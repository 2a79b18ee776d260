using System.Collections.Generic;
using System.Linq;

namespace Legacy.Wellezo.Dravalin.GuildsModelV2 {
	/// <summary>
	/// One page of search results: Offset and Limit describe the page, and ResultSet holds the
	/// entries as T.
	/// </summary>
	public class SearchResultSet<T>
		: ILoadJson
		where T : ILoadJson, new()
	{
		public int? Limit;
		public List<T> ResultSet;
		public int? Offset;

		public SearchResultSet()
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
			// essentially ignoring it.  Bugs or weirdness resulting from a JO API that doesn't return
			// a value should be addressed through updates to the server, not by compensation in the DRAVALIN.

			Limit = values.GetNullableInt32("limit", default(int?));
			// Each entry is loaded through T.LoadJson; a missing list becomes the helper's default
			// value.
			ResultSet = DataModelHelpers.ListFromJsonOrDefault<T>(values.GetList<object>("resultSet"));
			Offset = values.GetNullableInt32("offset", default(int?));
			return true;
		}
	}
}
