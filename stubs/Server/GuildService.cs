// Stands in for the game's server: the guilds ({GuildsUrlV2}/app/{appId}/...): guilds, their
// members and roles, meta, currencies and transactions, the players' guild records, the search.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Server
{
	/// <summary>
	/// Guilds kept in memory. Every answer is {"status": "success" | "error", "code": a result
	/// code (CREATE_SUCCESS, SUCCESS, UPDATE_SUCCESS, GUILD_NOT_FOUND, ...), "message", "data"}.
	/// POST guild {"name", "description", "creatorPlayerId", "meta", "inviteStatus"} makes a guild
	/// led by its creator (role "leader"; its attributes are the meta with the name and description)
	/// and answers {"objects": [{"id", "location"}]}; GET guild/{id}/full, GET guild/{id}/members;
	/// PUT and DELETE guild/{id}/members/player/{pid}; PUT .../player/{pid}/role/{role};
	/// GET guild/{id}/meta/{keys} and PUT guild/{id}/meta; GET guild/{id}/currencies/{names} and POST
	/// guild/{id}/currencies/transaction [{"name", "amount", "description"}]; GET
	/// player/{pid}/guildid; PUT player/{pid}/guild/{id}/attributes; GET
	/// player/{pid}/guild/{id}/currencies and POST .../currencies/transaction; GET
	/// guild/search?search&amp;offset&amp;limit&amp;sortFields&amp;customFields.
	/// </summary>
	public class GuildService
	{
		const string kLeaderRole = "leader";
		const string kMemberRole = "member";

		class Member
		{
			public long JoinDate;
			public List<string> Roles = new List<string>();
			public long LastActivity;
			public Dictionary<string, object> Attributes = new Dictionary<string, object>();
			public Dictionary<string, object> Meta = new Dictionary<string, object>();
			public Dictionary<string, long> Currencies = new Dictionary<string, long>();
		}

		class Guild
		{
			public string Id;
			public long Created;
			public Dictionary<string, object> Attributes = new Dictionary<string, object>();
			public Dictionary<string, object> Meta = new Dictionary<string, object>();
			public Dictionary<string, long> Currencies = new Dictionary<string, long>();
			public List<string> MemberOrder = new List<string>();
			public Dictionary<string, Member> Members = new Dictionary<string, Member>();
		}

		readonly Dictionary<string, Guild> m_guilds = new Dictionary<string, Guild>();
		readonly List<string> m_guildOrder = new List<string>();
		readonly Dictionary<string, string> m_playerGuild = new Dictionary<string, string>();
		long m_lastGuild;
		long m_lastTransaction;

		public void Answer(ServerExchange exchange)
		{
			string appId = exchange.Part(2);
			string kind = exchange.Part(3);
			if (exchange.Part(1) != "app" || appId == null)
			{
				Reply(exchange, "INVALID_PARAMETERS", "guilds/app/{appId}/...", null);
			}
			else if (kind == "guild" && exchange.Part(4) == "search")
			{
				Search(exchange);
			}
			else if (kind == "guild" && exchange.Part(4) == null && exchange.Method == "POST")
			{
				Create(exchange, appId);
			}
			else if (kind == "guild" && exchange.Part(4) != null)
			{
				Guild guild;
				if (!m_guilds.TryGetValue(exchange.Part(4), out guild))
				{
					Reply(exchange, "GUILD_NOT_FOUND", "no guild " + exchange.Part(4), null);
					return;
				}
				AnswerGuild(exchange, guild);
			}
			else if (kind == "player" && exchange.Part(4) != null)
			{
				AnswerPlayer(exchange, exchange.Part(4));
			}
			else
			{
				Reply(exchange, "NOT_IMPLEMENTED", exchange.Method + " " + string.Join("/", exchange.Path), null);
			}
		}

		void Create(ServerExchange exchange, string appId)
		{
			Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
			string name = ServerJson.Text(body, "name");
			string creator = ServerJson.Text(body, "creatorPlayerId");
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(creator))
			{
				Reply(exchange, "INVALID_PARAMETERS", "a name and a creator are needed", null);
				return;
			}
			if (GuildOf(creator) != null)
			{
				Reply(exchange, "PLAYER_IN_ANOTHER_GUILD", creator + " is in a guild", null);
				return;
			}
			foreach (Guild other in m_guilds.Values)
			{
				if (string.Equals(ServerJson.Text(other.Attributes, "name"), name, StringComparison.OrdinalIgnoreCase))
				{
					Reply(exchange, "GUILD_NAME_IN_USE", name, null);
					return;
				}
			}
			Guild guild = new Guild { Id = "g" + (++m_lastGuild).ToString(CultureInfo.InvariantCulture), Created = Now() };
			object meta;
			if (body.TryGetValue("meta", out meta) && meta is Dictionary<string, object>)
			{
				foreach (KeyValuePair<string, object> entry in (Dictionary<string, object>)meta)
				{
					guild.Meta[entry.Key] = entry.Value;
					guild.Attributes[entry.Key] = entry.Value;
				}
			}
			guild.Attributes["name"] = name;
			guild.Attributes["description"] = ServerJson.Text(body, "description");
			m_guilds[guild.Id] = guild;
			m_guildOrder.Add(guild.Id);
			Join(guild, creator).Roles.Add(kLeaderRole);
			string location = "/app/" + appId + "/guild/" + guild.Id;
			Reply(exchange, "CREATE_SUCCESS", null, new Dictionary<string, object> { { "objects", new List<object> { new Dictionary<string, object> { { "id", guild.Id }, { "location", location } } } } });
		}

		void AnswerGuild(ServerExchange exchange, Guild guild)
		{
			string part = exchange.Part(5);
			string method = exchange.Method;
			if (part == "full" && method == "GET")
			{
				Reply(exchange, "SUCCESS", null, new Dictionary<string, object>
				{
					{ "assets", new Dictionary<string, object> { { "guildId", guild.Id }, { "assets", new Dictionary<string, object>() } } },
					{ "guild", GuildData(guild) },
					{ "members", MembersData(guild) }
				});
			}
			else if (part == "members" && exchange.Part(6) == null && method == "GET")
			{
				Reply(exchange, "SUCCESS", null, MembersData(guild));
			}
			else if (part == "members" && exchange.Part(6) == "player" && exchange.Part(7) != null)
			{
				AnswerMember(exchange, guild, exchange.Part(7));
			}
			else if (part == "meta" && method == "GET")
			{
				Reply(exchange, "SUCCESS", null, Subset(guild.Meta, exchange.Part(6)));
			}
			else if (part == "meta" && exchange.Part(6) == null && method == "PUT")
			{
				Merge(guild.Meta, exchange.Json() as Dictionary<string, object>);
				Reply(exchange, "UPDATE_SUCCESS", null, GuildData(guild));
			}
			else if (part == "currencies" && exchange.Part(6) == "transaction" && method == "POST")
			{
				List<object> applied = Transact(exchange, guild.Currencies, null, guild.Id, "guild");
				if (applied != null)
				{
					Reply(exchange, "SUCCESS", null, new Dictionary<string, object> { { "objects", new List<object> { new Dictionary<string, object> { { "object", applied } } } } });
				}
			}
			else if (part == "currencies" && method == "GET")
			{
				Reply(exchange, "SUCCESS", null, Amounts(guild.Currencies, exchange.Part(6)));
			}
			else
			{
				Reply(exchange, "NOT_IMPLEMENTED", method + " guild/" + guild.Id + "/" + part, null);
			}
		}

		/// <summary>
		/// PUT adds the player (answers the membership), PUT .../role/{role} gives a role, DELETE
		/// removes the player (both answer the members).
		/// </summary>
		void AnswerMember(ServerExchange exchange, Guild guild, string playerId)
		{
			Member member;
			guild.Members.TryGetValue(playerId, out member);
			if (exchange.Part(8) == "role" && exchange.Part(9) != null && exchange.Method == "PUT")
			{
				if (member == null)
				{
					Reply(exchange, "GUILD_MEMBER_NOT_FOUND", playerId, null);
					return;
				}
				if (member.Roles.Contains(exchange.Part(9)))
				{
					Reply(exchange, "PLAYER_ROLE_EXISTS", exchange.Part(9), null);
					return;
				}
				member.Roles.Add(exchange.Part(9));
				Reply(exchange, "UPDATE_SUCCESS", null, MembersData(guild));
			}
			else if (exchange.Part(8) == null && exchange.Method == "PUT")
			{
				if (member != null)
				{
					Reply(exchange, "PLAYER_ALREADY_IN_GUILD", playerId, null);
					return;
				}
				if (GuildOf(playerId) != null)
				{
					Reply(exchange, "PLAYER_IN_ANOTHER_GUILD", playerId, null);
					return;
				}
				member = Join(guild, playerId);
				member.Roles.Add(kMemberRole);
				Reply(exchange, "UPDATE_SUCCESS", null, MembershipData(guild, member));
			}
			else if (exchange.Part(8) == null && exchange.Method == "DELETE")
			{
				if (member == null)
				{
					Reply(exchange, "PLAYER_NOT_IN_GUILD", playerId, null);
					return;
				}
				guild.Members.Remove(playerId);
				guild.MemberOrder.Remove(playerId);
				m_playerGuild[playerId] = null;
				Reply(exchange, "UPDATE_SUCCESS", null, MembersData(guild));
			}
			else
			{
				Reply(exchange, "NOT_IMPLEMENTED", exchange.Method + " member " + exchange.Part(8), null);
			}
		}

		/// <summary>
		/// player/{pid}/guildid; player/{pid}/guild/{id}/attributes (PUT) and .../currencies (GET,
		/// POST transaction).
		/// </summary>
		void AnswerPlayer(ServerExchange exchange, string playerId)
		{
			string guildId;
			if (exchange.Part(5) == "guildid" && exchange.Method == "GET")
			{
				if (!m_playerGuild.TryGetValue(playerId, out guildId))
				{
					Reply(exchange, "PLAYER_NOT_FOUND", playerId, null);
					return;
				}
				Dictionary<string, object> data = new Dictionary<string, object> { { "playerId", playerId } };
				if (guildId != null)
				{
					data["guildId"] = guildId;
				}
				Reply(exchange, "SUCCESS", null, data);
				return;
			}
			Guild guild;
			Member member;
			if (exchange.Part(5) != "guild" || exchange.Part(6) == null || !m_guilds.TryGetValue(exchange.Part(6), out guild))
			{
				Reply(exchange, "GUILD_NOT_FOUND", exchange.Part(6), null);
				return;
			}
			if (!guild.Members.TryGetValue(playerId, out member))
			{
				Reply(exchange, "PLAYER_NOT_IN_GUILD", playerId, null);
				return;
			}
			member.LastActivity = Now();
			string part = exchange.Part(7);
			if (part == "attributes" && exchange.Method == "PUT")
			{
				Merge(member.Attributes, exchange.Json() as Dictionary<string, object>);
				Reply(exchange, "UPDATE_SUCCESS", null, PlayerData(playerId, guild, member));
			}
			else if (part == "currencies" && exchange.Part(8) == "transaction" && exchange.Method == "POST")
			{
				if (Transact(exchange, member.Currencies, playerId, guild.Id, "player") != null)
				{
					Reply(exchange, "SUCCESS", null, PlayerData(playerId, guild, member));
				}
			}
			else if (part == "currencies" && exchange.Method == "GET")
			{
				Reply(exchange, "SUCCESS", null, Amounts(member.Currencies, exchange.Part(8)));
			}
			else
			{
				Reply(exchange, "NOT_IMPLEMENTED", exchange.Method + " player/" + playerId + "/guild/" + guild.Id + "/" + part, null);
			}
		}

		/// <summary>
		/// Guilds whose name holds the search text and whose attributes equal the custom fields,
		/// sorted by the sort fields ([{key: "ASC" | "DESC"}]; "created" is the creation time), then
		/// offset and limit: {"offset", "limit", "resultSet": [guild]}.
		/// </summary>
		void Search(ServerExchange exchange)
		{
			string search = exchange.QueryValue("search");
			Dictionary<string, object> fields = ServerJson.Parse(exchange.QueryValue("customFields") ?? "{}") as Dictionary<string, object>;
			bool escaped = exchange.QueryValue("escape") == "true";
			List<Guild> found = new List<Guild>();
			foreach (string id in m_guildOrder)
			{
				Guild guild = m_guilds[id];
				string name = ServerJson.Text(guild.Attributes, "name") ?? string.Empty;
				if (!string.IsNullOrEmpty(search) && name.IndexOf(search, StringComparison.OrdinalIgnoreCase) < 0)
				{
					continue;
				}
				bool matches = true;
				if (fields != null)
				{
					foreach (KeyValuePair<string, object> field in fields)
					{
						string wanted = Convert.ToString(field.Value, CultureInfo.InvariantCulture);
						if (escaped)
						{
							wanted = System.Text.RegularExpressions.Regex.Replace(wanted, @"\\(.)", "$1");
						}
						matches &= string.Equals(ServerJson.Text(guild.Attributes, field.Key), wanted, StringComparison.OrdinalIgnoreCase);
					}
				}
				if (matches)
				{
					found.Add(guild);
				}
			}
			List<object> sortFields = ServerJson.Parse(exchange.QueryValue("sortFields") ?? "[]") as List<object> ?? new List<object>();
			found.Sort((a, b) =>
			{
				foreach (object sortField in sortFields)
				{
					Dictionary<string, object> criteria = sortField as Dictionary<string, object>;
					if (criteria == null)
					{
						continue;
					}
					foreach (KeyValuePair<string, object> criterion in criteria)
					{
						int order = Compare(SortValue(a, criterion.Key), SortValue(b, criterion.Key));
						if (order != 0)
						{
							return "DESC".Equals(criterion.Value) ? -order : order;
						}
					}
				}
				return 0;
			});
			int offset = Math.Max(0, Number(exchange.QueryValue("offset"), 0));
			int limit = Number(exchange.QueryValue("limit"), found.Count);
			List<object> resultSet = new List<object>();
			for (int i = offset; i < found.Count && resultSet.Count < limit; i++)
			{
				resultSet.Add(GuildData(found[i]));
			}
			Reply(exchange, "SUCCESS", null, new Dictionary<string, object> { { "offset", offset }, { "limit", limit }, { "resultSet", resultSet } });
		}

		/// <summary>
		/// Applies [{"name", "amount", "description"}] to the balances, all or none (no balance may
		/// go below zero); the applied transactions, or null once an error is answered.
		/// </summary>
		List<object> Transact(ServerExchange exchange, Dictionary<string, long> balances, string playerId, string guildId, string scope)
		{
			List<object> actions = exchange.Json() as List<object>;
			if (actions == null)
			{
				Reply(exchange, "INVALID_PARAMETERS", "a list of transactions is needed", null);
				return null;
			}
			Dictionary<string, long> after = new Dictionary<string, long>(balances);
			foreach (object actionValue in actions)
			{
				Dictionary<string, object> action = actionValue as Dictionary<string, object>;
				string name = ServerJson.Text(action, "name");
				long amount;
				if (string.IsNullOrEmpty(name) || !long.TryParse(ServerJson.Text(action, "amount"), NumberStyles.Integer, CultureInfo.InvariantCulture, out amount))
				{
					Reply(exchange, "INVALID_PARAMETERS", "each transaction needs a name and an amount", null);
					return null;
				}
				long balance;
				after.TryGetValue(name, out balance);
				if (balance + amount < 0)
				{
					Reply(exchange, "TRANSACTION_INVALID_INSUFFICIENT_FUNDS", name, null);
					return null;
				}
				after[name] = balance + amount;
			}
			List<object> applied = new List<object>();
			Dictionary<string, long> running = new Dictionary<string, long>(balances);
			foreach (object actionValue in actions)
			{
				Dictionary<string, object> action = (Dictionary<string, object>)actionValue;
				string name = ServerJson.Text(action, "name");
				long amount = long.Parse(ServerJson.Text(action, "amount"), CultureInfo.InvariantCulture);
				long balance;
				running.TryGetValue(name, out balance);
				running[name] = balance + amount;
				Dictionary<string, object> transaction = new Dictionary<string, object>
				{
					{ "transactionId", "t" + (++m_lastTransaction).ToString(CultureInfo.InvariantCulture) },
					{ "name", name },
					{ "amount", amount },
					{ "comment", ServerJson.Text(action, "description") },
					{ "targetGuildId", guildId },
					{ "targetScope", scope },
					{ "applied", true },
					{ "transactionDate", Now() },
					{ "resultingBalance", balance + amount }
				};
				if (playerId != null)
				{
					transaction["targetPlayerId"] = playerId;
				}
				applied.Add(transaction);
			}
			foreach (KeyValuePair<string, long> balance in after)
			{
				balances[balance.Key] = balance.Value;
			}
			return applied;
		}

		Member Join(Guild guild, string playerId)
		{
			long now = Now();
			Member member = new Member { JoinDate = now, LastActivity = now };
			guild.Members[playerId] = member;
			guild.MemberOrder.Add(playerId);
			m_playerGuild[playerId] = guild.Id;
			return member;
		}

		/// <summary>
		/// The guild the player is in, or null.
		/// </summary>
		public string GuildOf(string playerId)
		{
			string guildId;
			return m_playerGuild.TryGetValue(playerId, out guildId) ? guildId : null;
		}

		/// <summary>
		/// The guild's members, or none.
		/// </summary>
		public List<string> MembersOf(string guildId)
		{
			Guild guild;
			return guildId != null && m_guilds.TryGetValue(guildId, out guild) ? new List<string>(guild.MemberOrder) : new List<string>();
		}

		/// <summary>
		/// The meta the guild's members keep on it (a copy of its top level), or null when there is
		/// no such guild.
		/// </summary>
		public Dictionary<string, object> MetaOf(string guildId)
		{
			Guild guild;
			return guildId != null && m_guilds.TryGetValue(guildId, out guild) ? new Dictionary<string, object>(guild.Meta) : null;
		}

		static Dictionary<string, object> GuildData(Guild guild)
		{
			return new Dictionary<string, object> { { "guildId", guild.Id }, { "attributes", guild.Attributes } };
		}

		static Dictionary<string, object> MembersData(Guild guild)
		{
			List<object> members = new List<object>();
			foreach (string playerId in guild.MemberOrder)
			{
				Member member = guild.Members[playerId];
				members.Add(new Dictionary<string, object> { { "playerId", playerId }, { "joinDate", member.JoinDate }, { "roles", member.Roles } });
			}
			return new Dictionary<string, object> { { "guildId", guild.Id }, { "memberCount", members.Count }, { "members", members } };
		}

		static Dictionary<string, object> MembershipData(Guild guild, Member member)
		{
			return new Dictionary<string, object>
			{
				{ "guildId", guild.Id },
				{ "roles", member.Roles },
				{ "lastActivity", member.LastActivity },
				{ "currencies", member.Currencies },
				{ "attributes", member.Attributes },
				{ "meta", member.Meta }
			};
		}

		static Dictionary<string, object> PlayerData(string playerId, Guild guild, Member member)
		{
			return new Dictionary<string, object>
			{
				{ "playerId", playerId },
				{ "guilds", new List<object> { MembershipData(guild, member) } },
				{ "currencies", new Dictionary<string, long>() },
				{ "attributes", new Dictionary<string, object>() },
				{ "meta", new Dictionary<string, object>() }
			};
		}

		/// <summary>
		/// The named entries ("a,b"; all when none are named) that are kept.
		/// </summary>
		static Dictionary<string, object> Subset(Dictionary<string, object> values, string names)
		{
			Dictionary<string, object> subset = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> entry in values)
			{
				if (names == null || Array.IndexOf(names.Split(','), entry.Key) >= 0)
				{
					subset[entry.Key] = entry.Value;
				}
			}
			return subset;
		}

		static Dictionary<string, object> Amounts(Dictionary<string, long> balances, string names)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			foreach (KeyValuePair<string, long> entry in balances)
			{
				values[entry.Key] = entry.Value;
			}
			return Subset(values, names);
		}

		static void Merge(Dictionary<string, object> into, Dictionary<string, object> values)
		{
			if (values == null)
			{
				return;
			}
			foreach (KeyValuePair<string, object> entry in values)
			{
				into[entry.Key] = entry.Value;
			}
		}

		static object SortValue(Guild guild, string key)
		{
			if (key == "created")
			{
				return guild.Created;
			}
			object value;
			return guild.Attributes.TryGetValue(key, out value) ? value : null;
		}

		static int Compare(object a, object b)
		{
			if (a == null || b == null)
			{
				return a == null ? (b == null ? 0 : -1) : 1;
			}
			double x;
			double y;
			if (double.TryParse(Convert.ToString(a, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(Convert.ToString(b, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out y))
			{
				return x.CompareTo(y);
			}
			return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
		}

		static int Number(string text, int fallback)
		{
			int value;
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
		}

		static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		static void Reply(ServerExchange exchange, string code, string message, object data)
		{
			bool ok = code.EndsWith("SUCCESS", StringComparison.Ordinal);
			Dictionary<string, object> answer = new Dictionary<string, object> { { "status", ok ? "success" : "error" }, { "code", code }, { "message", message ?? code } };
			if (data != null)
			{
				answer["data"] = data;
			}
			exchange.ReplyJson(200, answer);
		}
	}
}
