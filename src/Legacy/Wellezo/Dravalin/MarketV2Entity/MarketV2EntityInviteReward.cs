using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.MarketV2Model;

namespace Legacy.Wellezo.Dravalin.MarketV2Entity
{
	/// <summary>
	/// The reward a player gets for a friend who joined through an invite. The quest it belongs to
	/// is named by a "quest_" tag ("quest_3" is quest 3); rewards sort by it.
	/// </summary>
	public class MarketV2EntityInviteReward : MarketV2EntitySocial
	{
		private const string QUEST_TAG_PREFIX = "quest_";

		public MarketV2EntityInviteReward(MarketDataModel parentItem) : base(parentItem)
		{
		}

		public MarketV2EntityInviteReward(string ownerId, string targetPlayerId, string itemId, int amount, List<string> tags, int requestType)
			: base(ownerId, targetPlayerId, itemId, amount, tags, requestType)
		{
		}

		/// <summary>
		/// The quest number from the "quest_" tag; 0 without one.
		/// </summary>
		public int GetQuestId()
		{
			string tag = GetTagWithPrefix(QUEST_TAG_PREFIX);
			int questId;
			return tag != null && int.TryParse(tag.Substring(QUEST_TAG_PREFIX.Length), out questId) ? questId : 0;
		}
	}
}
