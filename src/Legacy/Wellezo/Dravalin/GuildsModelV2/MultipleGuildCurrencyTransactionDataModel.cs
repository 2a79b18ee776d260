using System;
using System.Collections.Generic;
using System.Linq;

namespace Legacy.Wellezo.Dravalin.GuildsModelV2 {
	/// <summary>
	/// Unwraps the nested reply shape objects[0].object, which holds a list of transactions.
	/// </summary>
	public class MultipleGuildCurrencyTransactionDataModel : ILoadJson {
		public List<GuildCurrencyTransactionDataModel> Transactions;

		public MultipleGuildCurrencyTransactionDataModel()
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

			var objects = values.GetList<object>("objects");
			// A missing or empty "objects" list counts as a failed load, and Transactions keeps
			// its old value.
			if ((objects == null) || (objects.Count < 1)) {
				return false;
			}

			// Only the first wrapper is read; any further wrappers are ignored.
			var innerValues = objects[0] as Dictionary<string, object>;
			if (innerValues == null) {
				return false;
			}

			var entries = innerValues.GetList<object>("object");
			Transactions = DataModelHelpers.ListFromJsonOrDefault<GuildCurrencyTransactionDataModel>(entries);
			return true;
		}
	}
}
