// Stands in for the game's server: the market of player items ({AuctionUrl}/app/{appId}/...): items
// (the social gifts) created, closed, fetched by player and searched, and the players followed and
// items watched.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Server
{
	/// <summary>
	/// Market items kept in memory. Every answer is {"status_code": "0", "data": ...} or
	/// {"status_code": "1", "error_data": {"category", "code", "message"}}; an item is {"style",
	/// "appId", "marketId", "ownerId", "buyerId", "state", "qty", "buyPrice", "buys", "rank",
	/// "rankStartTime", "rankEndTime", "startTime", "endTime", "entity"}. PUT
	/// player/{pid}/market/{id} {"style", "purchase", "qty", "duration", "rank", "entity"} creates an
	/// open item (no duration: open until closed); POST player/{pid}/market/{id}/close closes it (its
	/// owner, or the player its entity's targetId names); POST market/select/player {"playerIds"}
	/// answers one {"code": 200, "data": [items]} per player; POST market/search {"queryId":
	/// "socialgift_query", "params": {"playerId", "entityType", "state", "size"}} answers {"markets":
	/// [items]} whose entity targets the player with that request type; PUT and DELETE
	/// player/{pid}/follow/market/member/{other}, PUT (follow) and POST (unfollow)
	/// .../members {"memberIds"}, DELETE .../members; PUT and DELETE player/{pid}/watch/market/{id}.
	/// </summary>
	public class MarketService
	{
		const int kClosed = 3;
		const int kActive = 2;
		static readonly string[] s_stateNames = { "CANCELLED", "CREATED", "ACTIVE", "CLOSED", "RESERVED", "CLAIMED", "REWARDED" };

		class Item
		{
			public string Id;
			public string AppId;
			public string Owner;
			public string Style;
			public int State = kActive;
			public long Quantity;
			public long Price;
			public long Rank;
			public long Start;
			public long End;
			public Dictionary<string, object> Entity = new Dictionary<string, object>();
		}

		readonly Dictionary<string, Item> m_items = new Dictionary<string, Item>();
		readonly List<string> m_order = new List<string>();
		readonly Dictionary<string, HashSet<string>> m_follows = new Dictionary<string, HashSet<string>>();
		readonly Dictionary<string, HashSet<string>> m_watches = new Dictionary<string, HashSet<string>>();

		public void Answer(ServerExchange exchange)
		{
			string appId = exchange.Part(2);
			string kind = exchange.Part(3);
			if (exchange.Part(1) != "app" || appId == null)
			{
				Fail(exchange, 2000, "auction/app/{appId}/...");
			}
			else if (kind == "market" && exchange.Part(4) == "select" && exchange.Part(5) == "player" && exchange.Method == "POST")
			{
				SelectByPlayer(exchange);
			}
			else if (kind == "market" && exchange.Part(4) == "search" && exchange.Method == "POST")
			{
				Search(exchange);
			}
			else if (kind == "player" && exchange.Part(4) != null && exchange.Part(5) == "market" && exchange.Part(6) != null)
			{
				AnswerItem(exchange, appId, exchange.Part(4), exchange.Part(6), exchange.Part(7));
			}
			else if (kind == "player" && exchange.Part(4) != null && exchange.Part(5) == "follow" && exchange.Part(6) == "market")
			{
				Track(exchange, m_follows, exchange.Part(4), exchange.Part(7) == "member" ? exchange.Part(8) : null, exchange.Part(7) == "members");
			}
			else if (kind == "player" && exchange.Part(4) != null && exchange.Part(5) == "watch" && exchange.Part(6) == "market" && exchange.Part(7) != null)
			{
				Track(exchange, m_watches, exchange.Part(4), exchange.Part(7), false);
			}
			else
			{
				Fail(exchange, 2000, "no such call: " + exchange.Method + " " + string.Join("/", exchange.Path));
			}
		}

		void AnswerItem(ServerExchange exchange, string appId, string playerId, string itemId, string action)
		{
			Item item;
			m_items.TryGetValue(itemId, out item);
			if (action == null && exchange.Method == "PUT")
			{
				if (item != null)
				{
					Fail(exchange, 2100, "the item " + itemId + " exists");
					return;
				}
				Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
				long now = Now();
				long duration = Number(ServerJson.Text(body, "duration"));
				item = new Item
				{
					Id = itemId,
					AppId = appId,
					Owner = playerId,
					Style = ServerJson.Text(body, "style"),
					Quantity = Number(ServerJson.Text(body, "qty")),
					Price = Number(ServerJson.Text(body, "purchase")),
					Rank = Number(ServerJson.Text(body, "rank")),
					Start = now,
					End = duration > 0 ? now + duration : 0
				};
				object entity;
				if (body != null && body.TryGetValue("entity", out entity) && entity is Dictionary<string, object>)
				{
					item.Entity = (Dictionary<string, object>)entity;
				}
				m_items[itemId] = item;
				m_order.Add(itemId);
				Succeed(exchange, Record(item));
			}
			else if (action == "close" && exchange.Method == "POST")
			{
				if (item == null)
				{
					Fail(exchange, 2001, "no item " + itemId);
					return;
				}
				if (playerId != item.Owner && playerId != ServerJson.Text(item.Entity, "targetId"))
				{
					Fail(exchange, 2002, "the item is neither the player's nor for the player");
					return;
				}
				if (item.State != kActive)
				{
					Fail(exchange, 2300, "the item is not open");
					return;
				}
				item.State = kClosed;
				Succeed(exchange, Record(item));
			}
			else
			{
				Fail(exchange, 2000, "no such call: " + exchange.Method + " market item " + action);
			}
		}

		void SelectByPlayer(ServerExchange exchange)
		{
			Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
			object ids = null;
			List<object> players = body != null && body.TryGetValue("playerIds", out ids) ? ids as List<object> : null;
			List<object> answers = new List<object>();
			foreach (object playerValue in players ?? new List<object>())
			{
				string playerId = Convert.ToString(playerValue, CultureInfo.InvariantCulture);
				List<object> items = new List<object>();
				foreach (string id in m_order)
				{
					if (m_items[id].Owner == playerId)
					{
						items.Add(Record(m_items[id]));
					}
				}
				answers.Add(new Dictionary<string, object> { { "code", 200 }, { "data", items } });
			}
			Succeed(exchange, answers);
		}

		void Search(ServerExchange exchange)
		{
			Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
			object paramsValue = null;
			Dictionary<string, object> query = body != null && body.TryGetValue("params", out paramsValue) ? paramsValue as Dictionary<string, object> : null;
			if (ServerJson.Text(body, "queryId") != "socialgift_query" || query == null)
			{
				Fail(exchange, 2000, "no such query: " + ServerJson.Text(body, "queryId"));
				return;
			}
			string target = ServerJson.Text(query, "playerId");
			string requestType = ServerJson.Text(query, "entityType");
			string state = ServerJson.Text(query, "state");
			long size = query.ContainsKey("size") ? Number(ServerJson.Text(query, "size")) : long.MaxValue;
			long now = Now();
			List<object> markets = new List<object>();
			foreach (string id in m_order)
			{
				Item item = m_items[id];
				if (markets.Count >= size)
				{
					break;
				}
				if (ServerJson.Text(item.Entity, "targetId") != target || ServerJson.Text(item.Entity, "requestType") != requestType)
				{
					continue;
				}
				if ((state != null && item.State.ToString(CultureInfo.InvariantCulture) != state) || (item.End != 0 && item.End <= now))
				{
					continue;
				}
				markets.Add(Record(item));
			}
			Succeed(exchange, new Dictionary<string, object> { { "markets", markets } });
		}

		/// <summary>
		/// Adds (PUT) or removes (DELETE; POST with a list) the one named, or those the body's
		/// "memberIds" lists; DELETE of the whole list forgets them all. Answers the ones now kept.
		/// </summary>
		void Track(ServerExchange exchange, Dictionary<string, HashSet<string>> lists, string playerId, string one, bool many)
		{
			HashSet<string> kept;
			if (!lists.TryGetValue(playerId, out kept))
			{
				kept = new HashSet<string>();
				lists[playerId] = kept;
			}
			List<string> named = new List<string>();
			if (one != null)
			{
				named.Add(one);
			}
			else if (many && exchange.Method != "DELETE")
			{
				Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
				object ids;
				if (body != null && body.TryGetValue("memberIds", out ids) && ids is List<object>)
				{
					foreach (object id in (List<object>)ids)
					{
						named.Add(Convert.ToString(id, CultureInfo.InvariantCulture));
					}
				}
			}
			else if (!many)
			{
				Fail(exchange, 2000, "nothing named");
				return;
			}
			if (exchange.Method == "PUT")
			{
				kept.UnionWith(named);
			}
			else if (exchange.Method == "DELETE" && one == null)
			{
				kept.Clear();
			}
			else
			{
				kept.ExceptWith(named);
			}
			List<string> sorted = new List<string>(kept);
			sorted.Sort(string.CompareOrdinal);
			Succeed(exchange, string.Join(",", sorted));
		}

		/// <summary>
		/// Opens an item for the owner holding the entity for seconds (the boosts the functions
		/// service sends); its id.
		/// </summary>
		public string Open(string appId, string ownerId, string style, Dictionary<string, object> entity, long seconds)
		{
			long now = Now();
			Item item = new Item { Id = Guid.NewGuid().ToString("N"), AppId = appId, Owner = ownerId, Style = style, Quantity = 1, Start = now, End = now + seconds, Entity = entity };
			m_items[item.Id] = item;
			m_order.Add(item.Id);
			return item.Id;
		}

		/// <summary>
		/// How many open items of the owners hold an entity of the type.
		/// </summary>
		public int CountOpen(ICollection<string> owners, long entityType)
		{
			int count = 0;
			long now = Now();
			foreach (Item item in m_items.Values)
			{
				if (owners.Contains(item.Owner) && item.State == kActive && (item.End == 0 || item.End > now) && Number(ServerJson.Text(item.Entity, "entityType")) == entityType)
				{
					count++;
				}
			}
			return count;
		}

		static Dictionary<string, object> Record(Item item)
		{
			Dictionary<string, object> record = new Dictionary<string, object>
			{
				{ "style", item.Style },
				{ "appId", item.AppId },
				{ "marketId", item.Id },
				{ "ownerId", item.Owner },
				{ "state", s_stateNames[item.State] },
				{ "qty", item.Quantity },
				{ "buyPrice", item.Price },
				{ "buys", 0 },
				{ "rank", item.Rank },
				{ "rankStartTime", item.Start },
				{ "startTime", item.Start },
				{ "entity", item.Entity }
			};
			if (item.End != 0)
			{
				record["endTime"] = item.End;
				record["rankEndTime"] = item.End;
			}
			return record;
		}

		static long Number(string text)
		{
			double value;
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (long)value : 0;
		}

		static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		static void Succeed(ServerExchange exchange, object data)
		{
			exchange.ReplyJson(200, new Dictionary<string, object> { { "status_code", "0" }, { "data", data } });
		}

		static void Fail(ServerExchange exchange, int code, string message)
		{
			exchange.ReplyJson(200, new Dictionary<string, object>
			{
				{ "status_code", "1" },
				{ "error_data", new Dictionary<string, object> { { "category", "market" }, { "code", code }, { "message", message } } }
			});
		}
	}
}
