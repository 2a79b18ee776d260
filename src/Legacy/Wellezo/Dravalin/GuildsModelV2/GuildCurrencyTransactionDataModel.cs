using System.Collections.Generic;
using System.Linq;

namespace Legacy.Wellezo.Dravalin.GuildsModelV2 {
	/// <summary>
	/// One currency change applied to a player or a guild. Nullable numbers and flags become null
	/// when their key is absent, while the string fields keep their previous values.
	/// </summary>
	public class GuildCurrencyTransactionDataModel : ILoadJson {
		public long? Amount;
		public string TargetPlayerId;
		public string TransactionId;
		public string TargetGuildId;
		public string TargetScope;
		public bool? Applied;
		public string Name;
		public string Comment;
		public long? TransactionDate;
		public long? ResultingBalance;

		public GuildCurrencyTransactionDataModel()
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

			Amount = values.GetNullableInt64("amount", default(long?));
			TargetPlayerId = values.GetOrDefault("targetPlayerId", TargetPlayerId);
			TransactionId = values.GetOrDefault("transactionId", TransactionId);
			TargetGuildId = values.GetOrDefault("targetGuildId", TargetGuildId);
			TargetScope = values.GetOrDefault("targetScope", TargetScope);
			// A null Applied means the reply said nothing either way; it does not mean false.
			Applied = values.GetNullableBoolean("applied", default(bool?));
			Name = values.GetOrDefault("name", Name);
			Comment = values.GetOrDefault("comment", Comment);
			TransactionDate = values.GetNullableInt64("transactionDate", default(long?));
			// ResultingBalance is the balance after this transaction, as given by the server.
			ResultingBalance = values.GetNullableInt64("resultingBalance", default(long?));
			return true;
		}
	}
}
