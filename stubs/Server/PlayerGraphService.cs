// Stands in for the game's server: the player graph ({PbrHostURI}graph/v1.0/app/{appId}/player/{pid}/...):
// links, bonds, invites and blocks between players, and their presence.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Server
{
	/// <summary>
	/// Links (one way: follow, likes, knows, contact), invites (friend, family), bonds (two
	/// players who invited each other) and blocks, kept per app. Per player {pid}:
	/// GET links|bonds|invites|blocks reads them, filtered by the query (to=app,pid and from=app,pid
	/// or to=me / from=me, type=, viewed=0|1, page=start,end, limit=, addition=presence);
	/// PUT links|invites|blocks with [{"appId", "playerId", "type"}] adds them (an invite answered
	/// by the other player's invite becomes a bond); DELETE with the filter, or .../_all, removes
	/// them; PUT .../view marks those sent to the player as viewed. Every answer is {"status": 0,
	/// "data": {"label", "total", "hits": [...]}, "additions": [...]} or {"status": 1, "error":
	/// {"code", "message"}}; a hit is {"type", "created", "viewed", "from": {"playerId"}, "to":
	/// {"playerId"}} (blocks: {"appId", "playerId", "created"}); "viewed" is -1 until viewed.
	/// </summary>
	public class PlayerGraphService
	{
		const int kPlayerIdNotFound = 3;
		const int kFailedPrecondition = 5;
		const long kOnlineSeconds = 5 * 60;

		static readonly string[] s_bondTypes = { "friend", "family" };
		static readonly string[] s_linkTypes = { "follow", "likes", "knows", "contact" };

		class Edge
		{
			public string AppId;
			public string From;
			public string To;
			public string Type;
			public long Created;
			public long ViewedByFrom = -1;
			public long ViewedByTo = -1;
		}

		readonly List<Edge> m_links = new List<Edge>();
		readonly List<Edge> m_invites = new List<Edge>();
		readonly List<Edge> m_bonds = new List<Edge>();
		readonly List<Edge> m_blocks = new List<Edge>();
		readonly Dictionary<string, long> m_lastSeen = new Dictionary<string, long>();

		public void Answer(ServerExchange exchange)
		{
			string appId = exchange.Part(4);
			string me = exchange.Part(6);
			string resource = exchange.Part(7);
			string extra = exchange.Part(8);
			if (exchange.Part(3) != "app" || exchange.Part(5) != "player" || string.IsNullOrEmpty(me) || resource == null)
			{
				ReplyError(exchange, kPlayerIdNotFound, "graph/{version}/app/{appId}/player/{pid}/{resource}");
				return;
			}
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			m_lastSeen[me] = now;
			List<Edge> edges = resource == "links" ? m_links : resource == "bonds" ? m_bonds : resource == "invites" ? m_invites : resource == "blocks" ? m_blocks : null;
			if (edges == null)
			{
				ReplyError(exchange, kPlayerIdNotFound, "no such resource: " + resource);
				return;
			}

			if (exchange.Method == "PUT" && extra == null)
			{
				if (resource == "bonds")
				{
					ReplyError(exchange, kFailedPrecondition, "bonds are made by invites");
					return;
				}
				Add(exchange, resource, edges, appId, me, now);
				return;
			}

			List<Edge> matches;
			if (extra == "_all")
			{
				matches = edges.FindAll(e => e.AppId == appId && Involves(resource, e, me));
			}
			else
			{
				matches = Select(exchange, resource, edges, appId, me);
			}
			int total = matches.Count;

			if (exchange.Method == "DELETE")
			{
				foreach (Edge edge in matches)
				{
					edges.Remove(edge);
				}
			}
			else if (exchange.Method == "PUT" && extra == "view")
			{
				foreach (Edge edge in matches)
				{
					if (edge.To == me)
					{
						edge.ViewedByTo = now;
					}
					else
					{
						edge.ViewedByFrom = now;
					}
				}
			}
			else if (exchange.Method == "GET" && extra == null)
			{
				matches = Page(exchange, matches);
			}
			else
			{
				ReplyError(exchange, kFailedPrecondition, exchange.Method + " " + resource + "/" + extra);
				return;
			}

			List<object> hits = new List<object>();
			List<string> others = new List<string>();
			foreach (Edge edge in matches)
			{
				hits.Add(resource == "blocks" ? BlockHit(edge) : Hit(edge, me));
				others.Add(resource == "blocks" ? edge.To : Other(edge, me));
			}
			Dictionary<string, object> answer = Result(resource, total, hits);
			if (exchange.QueryValues("addition").Contains("presence"))
			{
				List<object> additions = new List<object>();
				foreach (string other in new HashSet<string>(others))
				{
					long seen;
					bool online = m_lastSeen.TryGetValue(other, out seen) && now - seen < kOnlineSeconds;
					additions.Add(new Dictionary<string, object> { { "type", "presence" }, { "appId", appId }, { "playerId", other }, { "data", new Dictionary<string, object> { { "status", online ? "online" : "offline" } } } });
				}
				answer["additions"] = additions;
			}
			exchange.ReplyJson(200, answer);
		}

		/// <summary>
		/// PUT [{"appId", "playerId", "type"}]: one hit per entry, {"status": 0} (invites add
		/// {"data": {"phase"}}: created, pending, bonded, complete or blocked).
		/// </summary>
		void Add(ServerExchange exchange, string resource, List<Edge> edges, string appId, string me, long now)
		{
			List<object> entries = exchange.Json() as List<object>;
			if (entries == null)
			{
				ReplyError(exchange, kFailedPrecondition, "a list of players is needed");
				return;
			}
			List<object> hits = new List<object>();
			foreach (object entryValue in entries)
			{
				Dictionary<string, object> entry = entryValue as Dictionary<string, object>;
				string app = ServerJson.Text(entry, "appId") ?? appId;
				string other = ServerJson.Text(entry, "playerId");
				string type = TypeName(entry, resource == "links" ? s_linkTypes : s_bondTypes);
				if (string.IsNullOrEmpty(other) || other == me || (resource != "blocks" && type == null))
				{
					hits.Add(HitError(kFailedPrecondition, "a player other than the caller, and a type, are needed"));
					continue;
				}
				if (resource == "blocks")
				{
					if (Find(m_blocks, app, me, other, null) == null)
					{
						m_blocks.Add(new Edge { AppId = app, From = me, To = other, Created = now });
					}
					hits.Add(new Dictionary<string, object> { { "status", 0 } });
				}
				else if (resource == "links")
				{
					if (Find(m_links, app, me, other, type) == null)
					{
						m_links.Add(new Edge { AppId = app, From = me, To = other, Type = type, Created = now });
					}
					hits.Add(new Dictionary<string, object> { { "status", 0 } });
				}
				else
				{
					hits.Add(new Dictionary<string, object> { { "status", 0 }, { "data", new Dictionary<string, object> { { "phase", Invite(app, me, other, type, now) } } } });
				}
			}
			exchange.ReplyJson(200, Result(resource, hits.Count, hits));
		}

		/// <summary>
		/// An invite from me to other: refused if either blocked the other; done if they are
		/// bonded; a bond if other had invited me; else kept (pending if it was sent before).
		/// </summary>
		string Invite(string appId, string me, string other, string type, long now)
		{
			if (Find(m_blocks, appId, me, other, null) != null || Find(m_blocks, appId, other, me, null) != null)
			{
				return "blocked";
			}
			if (Find(m_bonds, appId, me, other, type) != null || Find(m_bonds, appId, other, me, type) != null)
			{
				return "complete";
			}
			Edge theirs = Find(m_invites, appId, other, me, type);
			if (theirs != null)
			{
				m_invites.Remove(theirs);
				m_bonds.Add(new Edge { AppId = appId, From = other, To = me, Type = type, Created = now });
				return "bonded";
			}
			if (Find(m_invites, appId, me, other, type) != null)
			{
				return "pending";
			}
			m_invites.Add(new Edge { AppId = appId, From = me, To = other, Type = type, Created = now });
			return "created";
		}

		/// <summary>
		/// The records of the player's that the query's to, from, type and viewed keep. For bonds
		/// and blocks "to" and "from" name the other player; "me" is the caller.
		/// </summary>
		List<Edge> Select(ServerExchange exchange, string resource, List<Edge> edges, string appId, string me)
		{
			List<string> to = Players(exchange.QueryValues("to"), me);
			List<string> from = Players(exchange.QueryValues("from"), me);
			List<string> types = exchange.QueryValues("type");
			string viewed = exchange.QueryValue("viewed");
			bool symmetric = resource == "bonds" || resource == "blocks";
			return edges.FindAll(e =>
			{
				if (e.AppId != appId || !Involves(resource, e, me))
				{
					return false;
				}
				if (symmetric)
				{
					string other = resource == "blocks" ? e.To : Other(e, me);
					if ((to.Count > 0 && !to.Contains(other)) || (from.Count > 0 && !from.Contains(other)))
					{
						return false;
					}
				}
				else if ((to.Count > 0 && !to.Contains(e.To)) || (from.Count > 0 && !from.Contains(e.From)))
				{
					return false;
				}
				if (types.Count > 0 && !types.Contains(e.Type))
				{
					return false;
				}
				if (viewed != null && (ViewedBy(e, me) > 0) != (viewed == "1"))
				{
					return false;
				}
				return true;
			});
		}

		/// <summary>
		/// page=start,end (indexes, end excluded) and then limit= cut the list.
		/// </summary>
		static List<Edge> Page(ServerExchange exchange, List<Edge> matches)
		{
			string page = exchange.QueryValue("page");
			if (page != null)
			{
				string[] bounds = page.Split(',');
				int start;
				int end;
				if (bounds.Length == 2 && int.TryParse(bounds[0], out start) && int.TryParse(bounds[1], out end))
				{
					start = Math.Max(0, Math.Min(start, matches.Count));
					end = Math.Max(start, Math.Min(end, matches.Count));
					matches = matches.GetRange(start, end - start);
				}
			}
			int limit;
			if (int.TryParse(exchange.QueryValue("limit"), out limit) && limit >= 0 && limit < matches.Count)
			{
				matches = matches.GetRange(0, limit);
			}
			return matches;
		}

		/// <summary>
		/// The players bonded with the player in the app.
		/// </summary>
		public List<string> BondedWith(string appId, string me)
		{
			return m_bonds.FindAll(e => e.AppId == appId && Involves("bonds", e, me)).ConvertAll(e => Other(e, me));
		}

		static bool Involves(string resource, Edge edge, string me)
		{
			return resource == "blocks" ? edge.From == me : edge.From == me || edge.To == me;
		}

		static string Other(Edge edge, string me)
		{
			return edge.To == me ? edge.From : edge.To;
		}

		static long ViewedBy(Edge edge, string me)
		{
			return edge.To == me ? edge.ViewedByTo : edge.ViewedByFrom;
		}

		static Edge Find(List<Edge> edges, string appId, string from, string to, string type)
		{
			return edges.Find(e => e.AppId == appId && e.From == from && e.To == to && (type == null || e.Type == type));
		}

		/// <summary>
		/// The players of "appId,pid" values ("me" is the caller).
		/// </summary>
		static List<string> Players(List<string> values, string me)
		{
			List<string> players = new List<string>();
			foreach (string value in values)
			{
				int comma = value.LastIndexOf(',');
				string player = comma < 0 ? value : value.Substring(comma + 1);
				players.Add(player == "me" ? me : player);
			}
			return players;
		}

		/// <summary>
		/// The entry's "type" as its lower-case name (sent as the name, or as the enum's number).
		/// </summary>
		static string TypeName(Dictionary<string, object> entry, string[] names)
		{
			object value;
			if (entry == null || !entry.TryGetValue("type", out value) || value == null)
			{
				return null;
			}
			if (value is long)
			{
				long index = (long)value;
				return index >= 0 && index < names.Length ? names[index] : null;
			}
			string name = Convert.ToString(value, CultureInfo.InvariantCulture).ToLowerInvariant();
			return Array.IndexOf(names, name) >= 0 ? name : null;
		}

		static Dictionary<string, object> Hit(Edge edge, string me)
		{
			return new Dictionary<string, object>
			{
				{ "type", edge.Type },
				{ "created", edge.Created },
				{ "viewed", ViewedBy(edge, me) },
				{ "from", new Dictionary<string, object> { { "appId", edge.AppId }, { "playerId", edge.From } } },
				{ "to", new Dictionary<string, object> { { "appId", edge.AppId }, { "playerId", edge.To } } }
			};
		}

		static Dictionary<string, object> BlockHit(Edge edge)
		{
			return new Dictionary<string, object> { { "appId", edge.AppId }, { "playerId", edge.To }, { "created", edge.Created } };
		}

		static Dictionary<string, object> Result(string label, int total, List<object> hits)
		{
			return new Dictionary<string, object>
			{
				{ "status", 0 },
				{ "data", new Dictionary<string, object> { { "label", label }, { "total", total }, { "hits", hits } } }
			};
		}

		static Dictionary<string, object> HitError(int code, string message)
		{
			return new Dictionary<string, object> { { "status", 1 }, { "error", new Dictionary<string, object> { { "code", code }, { "message", message } } } };
		}

		static void ReplyError(ServerExchange exchange, int code, string message)
		{
			exchange.ReplyJson(200, HitError(code, message));
		}
	}
}
