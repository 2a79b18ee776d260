// Stands in for the game's server: the shared rewards service ({rewardServiceUrl},
// networkrewards/shared/v1/) that keeps the rewards the maker's other games share with a player,
// each redeemed once, and the partner games a player installed from the game.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Server
{
	/// <summary>
	/// The shared rewards kept for each player ({appKey, id, quantity}). GET rewards answers the
	/// caller's rewards as {"data": {"queue": [{"item": reward, "sender": its appKey}]}}. POST
	/// rewards/redeem {"items": [{appKey, id, quantity}]} answers {"data": {"results": [...]}}, one
	/// result per item in order: "success" for an item that matches a reward kept for the caller
	/// (which is then gone), "failure" otherwise. POST installs/register {appKey, platform} keeps the
	/// partner game as installed by the caller; GET installs answers {"data": {"other": {appKey:
	/// {"installed": true}}}} for each.
	/// </summary>
	public class RewardService
	{
		readonly DapiService m_dapi;
		readonly Dictionary<string, List<Dictionary<string, object>>> m_rewards = new Dictionary<string, List<Dictionary<string, object>>>();
		readonly Dictionary<string, HashSet<string>> m_installs = new Dictionary<string, HashSet<string>>();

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
			// networkrewards/shared/v1/{rewards[/redeem] | installs[/register]}
			string caller = m_dapi.PlayerOf(exchange, null);
			string call = exchange.Method + " " + exchange.Part(3) + "/" + exchange.Part(4);
			Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
			object items = null;
			if (caller == null)
			{
				exchange.ReplyError(401, "not signed in");
				return;
			}
			List<Dictionary<string, object>> kept;
			m_rewards.TryGetValue(caller, out kept);
			HashSet<string> installs;
			if (!m_installs.TryGetValue(caller, out installs))
			{
				installs = m_installs[caller] = new HashSet<string>();
			}
			if (call == "GET rewards/")
			{
				List<object> queue = new List<object>();
				foreach (Dictionary<string, object> reward in kept ?? new List<Dictionary<string, object>>())
				{
					queue.Add(new Dictionary<string, object> { { "item", reward }, { "sender", reward["appKey"] } });
				}
				exchange.ReplyJson(200, new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "queue", queue } } } });
				return;
			}
			if (call == "GET installs/" || (call == "POST installs/register" && body != null && body.ContainsKey("appKey")))
			{
				if (body != null)
				{
					installs.Add(Convert.ToString(body["appKey"], CultureInfo.InvariantCulture));
				}
				Dictionary<string, object> other = new Dictionary<string, object>();
				foreach (string appKey in installs)
				{
					other[appKey] = new Dictionary<string, object> { { "installed", true } };
				}
				exchange.ReplyJson(200, new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "other", other } } } });
				return;
			}
			if (call != "POST rewards/redeem" || body == null || !body.TryGetValue("items", out items) || !(items is List<object>))
			{
				exchange.ReplyError(404, "rewards takes a GET, rewards/redeem a POST of {\"items\": [...]}, installs a GET, installs/register a POST of {\"appKey\": ...}");
				return;
			}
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
