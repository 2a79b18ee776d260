// Stands in for the game's server: the shared rewards service ({rewardServiceUrl},
// networkrewards/shared/v1/) that keeps the rewards the maker's other games share with a player,
// each redeemed once.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Server
{
	/// <summary>
	/// The shared rewards kept for each player ({appKey, id, quantity}). POST rewards/redeem
	/// {"items": [{appKey, id, quantity}]} answers {"data": {"results": [...]}}, one result per item
	/// in order: "success" for an item that matches a reward kept for the caller (which is then
	/// gone), "failure" otherwise.
	/// </summary>
	public class RewardService
	{
		readonly DapiService m_dapi;
		readonly Dictionary<string, List<Dictionary<string, object>>> m_rewards = new Dictionary<string, List<Dictionary<string, object>>>();

		public RewardService(DapiService dapi)
		{
			m_dapi = dapi;
		}

		public void Share(string playerId, Dictionary<string, object> reward)
		{
			if (!m_rewards.ContainsKey(playerId))
			{
				m_rewards[playerId] = new List<Dictionary<string, object>>();
			}
			m_rewards[playerId].Add(reward);
		}

		public void Answer(ServerExchange exchange)
		{
			// networkrewards/shared/v1/rewards/redeem
			string caller = m_dapi.PlayerOf(exchange, null);
			Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
			object items = null;
			if (exchange.Method != "POST" || exchange.Part(3) != "rewards" || exchange.Part(4) != "redeem" || body == null
				|| !body.TryGetValue("items", out items) || !(items is List<object>))
			{
				exchange.ReplyError(404, "rewards/redeem takes a POST of {\"items\": [...]}");
				return;
			}
			if (caller == null)
			{
				exchange.ReplyError(401, "not signed in");
				return;
			}
			List<Dictionary<string, object>> kept;
			m_rewards.TryGetValue(caller, out kept);
			List<object> results = new List<object>();
			foreach (object item in (List<object>)items)
			{
				int index = kept == null ? -1 : kept.FindIndex(reward => Key(reward) == Key(item as Dictionary<string, object>));
				if (index >= 0)
				{
					kept.RemoveAt(index);
				}
				results.Add(index >= 0 ? "success" : "failure");
			}
			exchange.ReplyJson(200, new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "results", results } } } });
		}

		static string Key(Dictionary<string, object> reward)
		{
			if (reward == null)
			{
				return null;
			}
			object appKey, id, quantity;
			reward.TryGetValue("appKey", out appKey);
			reward.TryGetValue("id", out id);
			reward.TryGetValue("quantity", out quantity);
			return string.Join("|", Convert.ToString(appKey, CultureInfo.InvariantCulture), Convert.ToString(id, CultureInfo.InvariantCulture),
				Convert.ToString(quantity, CultureInfo.InvariantCulture));
		}
	}
}
