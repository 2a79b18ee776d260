// Stands in for the web farm's back forty service (the address the BackFortyURL runtime setting
// gives: {server}/backforty), which can't be had: the calls the game makes, by action, keeping what
// the game sends and handing out the packages put there for a player.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Server
{
	/// <summary>
	/// Each player (zid) has a web farm (WebAppId) at the level the game gives for the player, which
	/// takes every good kept in the barn or the silo (web level 1, the client's default limit). Messages are kept by id,
	/// each {"id", "srcGameId", "acknowledged", "body": {"items": [{"name", "quantity"}]}}: those the
	/// game sends (action=sendMessage, body in the query) wait until the web farm takes them
	/// (TakeSent); those put for the player (Put) wait until the game acknowledges them
	/// (action=acknowledgeMessages&amp;ids=[...]). getInitData answers the config, the web farm, the
	/// sent goods still waiting and the messages; getMessages the messages;
	/// getPendingOutgoingMessages the sent messages under itemPackage.{WebAppId}.
	/// </summary>
	public class BackFortyService
	{
		/// <summary>
		/// The web farm's app id, which the runtime setting BackFortyAppId gives the game.
		/// </summary>
		public const string WebAppId = "webfarm";

		int m_nextId = 1;
		readonly Dictionary<string, Dictionary<string, object>> m_toPlayer = new Dictionary<string, Dictionary<string, object>>();
		readonly Dictionary<string, Dictionary<string, object>> m_sent = new Dictionary<string, Dictionary<string, object>>();

		public void Answer(ServerExchange exchange)
		{
			string zid = exchange.QueryValue("zid");
			string action = exchange.QueryValue("action");
			if (string.IsNullOrEmpty(zid))
			{
				exchange.ReplyError(400, "no zid");
			}
			else if (action == "getInitData")
			{
				Dictionary<string, object> pending = new Dictionary<string, object>();
				foreach (object message in Pending(zid))
				{
					pending[(string)((Dictionary<string, object>)message)["id"]] = message;
				}
				Dictionary<string, object> data = new Dictionary<string, object>
				{
					{ "config", new Dictionary<string, object> { { "active", true }, { "itemLevels", ItemLevels() } } },
					{ "installedApps", new List<object> { WebAppId } },
					{ "appLevels", new Dictionary<string, object> { { WebAppId, int.TryParse(exchange.QueryValue("level"), out int level) ? level : 1 } } },
					{ "pendingOutgoingMessages", pending },
					{ "messages", Box(m_toPlayer, zid) },
				};
				exchange.ReplyJson(200, new Dictionary<string, object> { { "data", data } });
			}
			else if (action == "getMessages")
			{
				exchange.ReplyJson(200, new Dictionary<string, object> { { "data", Box(m_toPlayer, zid) } });
			}
			else if (action == "getPendingOutgoingMessages")
			{
				Dictionary<string, object> itemPackage = new Dictionary<string, object> { { WebAppId, Pending(zid) } };
				exchange.ReplyJson(200, new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "itemPackage", itemPackage } } } });
			}
			else if (action == "acknowledgeMessages")
			{
				Dictionary<string, object> box = Box(m_toPlayer, zid);
				foreach (object id in ServerJson.Parse(exchange.QueryValue("ids") ?? "[]") as List<object> ?? new List<object>())
				{
					object message;
					if (box.TryGetValue(Convert.ToString(id, CultureInfo.InvariantCulture), out message))
					{
						((Dictionary<string, object>)message)["acknowledged"] = true;
					}
				}
				exchange.ReplyJson(200, new Dictionary<string, object> { { "data", new Dictionary<string, object>() } });
			}
			else if (action == "sendMessage" && ServerJson.Parse(exchange.QueryValue("body") ?? string.Empty) is Dictionary<string, object>)
			{
				Dictionary<string, object> message = Keep(m_sent, zid, ServerJson.Parse(exchange.QueryValue("body")));
				message["srcGameId"] = exchange.QueryValue("srcGameId");
				exchange.ReplyJson(200, new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "id", message["id"] } } } });
			}
			else
			{
				exchange.ReplyError(404, "no such back forty action: " + action);
			}
		}

		/// <summary>
		/// The web farm sends the player a package of goods (item id and amount each).
		/// </summary>
		public void Put(string zid, Dictionary<string, int> goods)
		{
			List<object> items = new List<object>();
			foreach (KeyValuePair<string, int> good in goods)
			{
				items.Add(new Dictionary<string, object> { { "name", good.Key }, { "quantity", good.Value } });
			}
			Keep(m_toPlayer, zid, new Dictionary<string, object> { { "items", items } });
		}

		/// <summary>
		/// The web farm takes the goods the player sent that wait there: their amounts by item id.
		/// </summary>
		public Dictionary<string, int> TakeSent(string zid)
		{
			Dictionary<string, int> taken = new Dictionary<string, int>();
			foreach (object waiting in Pending(zid))
			{
				Dictionary<string, object> message = (Dictionary<string, object>)waiting;
				message["acknowledged"] = true;
				foreach (object item in (List<object>)((Dictionary<string, object>)message["body"])["items"])
				{
					string name = ServerJson.Text((Dictionary<string, object>)item, "name");
					int quantity = Convert.ToInt32(((Dictionary<string, object>)item)["quantity"], CultureInfo.InvariantCulture);
					taken[name] = taken.TryGetValue(name, out int before) ? before + quantity : quantity;
				}
			}
			return taken;
		}

		Dictionary<string, object> Keep(Dictionary<string, Dictionary<string, object>> boxes, string zid, object body)
		{
			string id = (m_nextId++).ToString(CultureInfo.InvariantCulture);
			Dictionary<string, object> message = new Dictionary<string, object> { { "id", id }, { "acknowledged", false }, { "body", body } };
			Box(boxes, zid)[id] = message;
			return message;
		}

		static Dictionary<string, object> Box(Dictionary<string, Dictionary<string, object>> boxes, string zid)
		{
			Dictionary<string, object> box;
			if (!boxes.TryGetValue(zid, out box))
			{
				box = new Dictionary<string, object>();
				boxes[zid] = box;
			}
			return box;
		}

		List<object> Pending(string zid)
		{
			List<object> pending = new List<object>();
			foreach (object message in Box(m_sent, zid).Values)
			{
				if (!(bool)((Dictionary<string, object>)message)["acknowledged"])
				{
					pending.Add(message);
				}
			}
			return pending;
		}

		/// <summary>
		/// The goods the web farm takes, each at web level 1: the game data's items kept in the barn
		/// or the silo.
		/// </summary>
		static Dictionary<string, object> ItemLevels()
		{
			Dictionary<string, object> levels = new Dictionary<string, object>();
			PelneVexDatabase data = PelneVexDatabase.instance;
			if (data != null && data.datas != null)
			{
				foreach (ProtoData entry in data.datas.Values)
				{
					ProtoInventoryItem item = entry as ProtoInventoryItem;
					if (item != null && (item.showInBarn || item.showInSilo))
					{
						levels[item.id] = new Dictionary<string, object> { { "web", 1 } };
					}
				}
			}
			return levels;
		}
	}
}
