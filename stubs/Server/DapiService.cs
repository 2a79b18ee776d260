// Stands in for the game's server: the batched API at {DapiUrl} and {ServerUrl}/identity/ (sign-in,
// network users' zids, identities, player ids, tracking, experiments, levels; the conversations,
// see ConversationService).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Server
{
	/// <summary>
	/// POST {DapiUrl} with the form v (version) and p ({"t": token, "c": [{"m": method, "al":
	/// arguments}]}); answers {"calls": [...]} with one {"result": "ok", "data": ...} or
	/// {"result": "error", "error": {"type", "message"}} per call, in the calls' order.
	/// A device registers with its key and gets a user id and a zid; a token is issued for the
	/// key; accounts (email, password) get a zid and log in to a token; player ids are assigned to
	/// zids per app and read back. A social network's user (by network and user id) gets a zid of its
	/// own; associating it with the signed-in player gives that zid the player's ids, and a player
	/// id's network ids are the zids that hold it.
	/// </summary>
	public class DapiService
	{
		const long kTokenSeconds = 24 * 3600;

		class User
		{
			public long Zid;
			public string UserId;
			public string Password;
		}

		readonly Dictionary<string, User> m_devices = new Dictionary<string, User>();
		readonly Dictionary<string, User> m_accounts = new Dictionary<string, User>();
		readonly Dictionary<string, User> m_networkUsers = new Dictionary<string, User>();
		readonly Dictionary<string, string> m_networkOfZid = new Dictionary<string, string>();
		readonly Dictionary<string, long> m_tokens = new Dictionary<string, long>();
		readonly Dictionary<string, Dictionary<string, string>> m_playerIds = new Dictionary<string, Dictionary<string, string>>();
		readonly Dictionary<string, long> m_counts = new Dictionary<string, long>();
		readonly Dictionary<string, object> m_levels = new Dictionary<string, object>();
		readonly Dictionary<string, long> m_variants = new Dictionary<string, long>();
		readonly List<object> m_goals = new List<object>();
		readonly ConversationService m_conversations = new ConversationService();
		/// <summary>
		/// As a real server's, a player id is never given twice (in this process): a late call of a
		/// player of an earlier server (its save still on the way when that server stopped) never
		/// lands on a later player.
		/// </summary>
		static long s_lastZid = 1000;

		/// <summary>
		/// The experiments set up on the server come from the GAME_SERVER_EXPERIMENTS setting
		/// ("name=variant;..."); every other experiment has every player in variant 0 (and in none,
		/// left out, when asked with the others).
		/// </summary>
		public DapiService()
		{
			string experiments = Environment.GetEnvironmentVariable("GAME_SERVER_EXPERIMENTS") ?? string.Empty;
			foreach (string experiment in experiments.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] nameAndVariant = experiment.Split('=');
				m_variants[nameAndVariant[0].Trim()] = long.Parse(nameAndVariant[1], CultureInfo.InvariantCulture);
			}
		}

		public void Answer(ServerExchange exchange)
		{
			Dictionary<string, string> form = exchange.Form();
			string payloadText;
			Dictionary<string, object> payload = form.TryGetValue("p", out payloadText) ? ServerJson.Parse(payloadText) as Dictionary<string, object> : null;
			object callsValue = null;
			if (payload == null || !payload.TryGetValue("c", out callsValue) || !(callsValue is List<object>))
			{
				exchange.ReplyJson(200, new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "type", "badRequest" }, { "message", "no calls" } } } });
				return;
			}
			object token;
			payload.TryGetValue("t", out token);
			List<object> results = new List<object>();
			foreach (object call in (List<object>)callsValue)
			{
				Dictionary<string, object> callObject = call as Dictionary<string, object>;
				string method = ServerJson.Text(callObject, "m");
				object arguments;
				Dictionary<string, object> args = callObject != null && callObject.TryGetValue("al", out arguments) ? arguments as Dictionary<string, object> : null;
				results.Add(Call(method, args ?? new Dictionary<string, object>(), token as Dictionary<string, object>));
			}
			exchange.ReplyJson(200, new Dictionary<string, object> { { "calls", results } });
		}

		Dictionary<string, object> Call(string method, Dictionary<string, object> args, Dictionary<string, object> token)
		{
			switch (method)
			{
				case "auth.registerDevice":
				{
					string key = ServerJson.Text(args, "password");
					if (string.IsNullOrEmpty(key))
					{
						return Error("badArguments", "no device key");
					}
					User user;
					if (!m_devices.TryGetValue(key, out user))
					{
						user = NewUser(key);
						m_devices[key] = user;
					}
					return Ok(new Dictionary<string, object> { { "zid", user.Zid }, { "userId", user.UserId } });
				}
				case "auth.issueToken":
				{
					User user;
					if (!m_devices.TryGetValue(ServerJson.Text(args, "password") ?? string.Empty, out user))
					{
						return Error("authFailed", "unknown device key");
					}
					return Ok(IssueToken(user));
				}
				case "account.createAndLogin":
				{
					string email = ServerJson.Text(args, "email");
					string password = ServerJson.Text(args, "password");
					if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
					{
						return Error("badArguments", "email and password are needed");
					}
					if (m_accounts.ContainsKey(email))
					{
						return Error("accountExists", "an account has this email");
					}
					User user = NewUser(password);
					m_accounts[email] = user;
					m_networkOfZid[user.Zid.ToString(CultureInfo.InvariantCulture)] = "104";
					return Ok(new Dictionary<string, object> { { "zid", user.Zid } });
				}
				case "account.getOrMigrateAndLogin":
				{
					User user;
					if (!m_accounts.TryGetValue(ServerJson.Text(args, "email") ?? string.Empty, out user) || user.Password != ServerJson.Text(args, "password"))
					{
						return Error("authFailed", "wrong email or password");
					}
					return Ok(IssueToken(user));
				}
				case "zids.map":
				{
					// {uid: {"18": zid}}: each user id of the network with its zid, made on first sight.
					string network = ServerJson.Text(args, "fromNetwork") ?? string.Empty;
					Dictionary<string, object> zids = new Dictionary<string, object>();
					object uids;
					foreach (object uid in args.TryGetValue("uids", out uids) && uids is List<object> ? (List<object>)uids : new List<object>())
					{
						string key = network + ":" + uid;
						User user;
						if (!m_networkUsers.TryGetValue(key, out user))
						{
							user = NewUser(null);
							m_networkUsers[key] = user;
							m_networkOfZid[user.Zid.ToString(CultureInfo.InvariantCulture)] = network;
						}
						zids[uid.ToString()] = new Dictionary<string, object> { { "18", user.Zid } };
					}
					return Ok(zids);
				}
				case "Identities.associate":
				{
					// The network's zid gets the signed-in player's ids; the mappings name both zids.
					Dictionary<string, object> identity = args.GetValueOrDefault("token") as Dictionary<string, object>;
					string zid = ServerJson.Text(identity, "userId");
					string player = ServerJson.Text(token, "u");
					if (string.IsNullOrEmpty(zid) || string.IsNullOrEmpty(player) || !m_networkOfZid.ContainsKey(zid))
					{
						return Error("badArguments", "no known network zid or no signed-in player");
					}
					foreach (KeyValuePair<string, string> assigned in PlayerIdsOf(player))
					{
						PlayerIdsOf(zid)[assigned.Key] = assigned.Value;
					}
					return Ok(new Dictionary<string, object> { { "mappings", new Dictionary<string, object> { { player, ServerJson.Text(token, "n") }, { zid, m_networkOfZid[zid] } } } });
				}
				case "playerId.getNetworkIds":
				{
					// For each {appId, playerId}: the zids that hold the player id, with their network.
					List<object> list = new List<object>();
					object playerIds;
					foreach (object asked in args.TryGetValue("playerIds", out playerIds) && playerIds is List<object> ? (List<object>)playerIds : new List<object>())
					{
						string appId = ServerJson.Text(asked as Dictionary<string, object>, "appId");
						string playerId = ServerJson.Text(asked as Dictionary<string, object>, "playerId");
						List<object> networkIds = new List<object>();
						foreach (KeyValuePair<string, Dictionary<string, string>> byApp in m_playerIds)
						{
							string assigned;
							string network;
							if (byApp.Value.TryGetValue(appId ?? string.Empty, out assigned) && assigned == playerId && m_networkOfZid.TryGetValue(byApp.Key, out network))
							{
								networkIds.Add(new Dictionary<string, object> { { "zid", long.Parse(byApp.Key, CultureInfo.InvariantCulture) }, { "snId", network } });
							}
						}
						list.Add(new Dictionary<string, object> { { "playerId", playerId }, { "networkIds", networkIds } });
					}
					return Ok(new Dictionary<string, object> { { "list", list } });
				}
				case "PlayerId.assign":
				{
					string zid = ServerJson.Text(args, "networkId") ?? ServerJson.Text(token, "u");
					string playerId = ServerJson.Text(args, "playerId");
					if (string.IsNullOrEmpty(zid) || string.IsNullOrEmpty(playerId))
					{
						return Error("badArguments", "networkId and playerId are needed");
					}
					PlayerIdsOf(zid)[ServerJson.Text(args, "appId") ?? AppOf(token)] = playerId;
					return Ok(new Dictionary<string, object> { { "zid", zid }, { "playerId", playerId } });
				}
				case "PlayerId.remove":
				{
					string playerId = ServerJson.Text(args, "playerId");
					string appId = ServerJson.Text(args, "appId") ?? AppOf(token);
					foreach (Dictionary<string, string> byApp in m_playerIds.Values)
					{
						string assigned;
						if (byApp.TryGetValue(appId, out assigned) && assigned == playerId)
						{
							byApp.Remove(appId);
						}
					}
					return Ok(new Dictionary<string, object>());
				}
				case "PlayerId.get":
				case "playerId.get":
				{
					List<object> list = new List<object>();
					object networkIds;
					if (args.TryGetValue("networkIds", out networkIds) && networkIds is List<object>)
					{
						foreach (object zidValue in (List<object>)networkIds)
						{
							string zid = Convert.ToString(zidValue, CultureInfo.InvariantCulture);
							Dictionary<string, object> byApp = new Dictionary<string, object>();
							foreach (KeyValuePair<string, string> assigned in PlayerIdsOf(zid))
							{
								byApp[assigned.Key] = new Dictionary<string, object> { { zid, new Dictionary<string, object> { { "playerId", assigned.Value } } } };
							}
							list.Add(new Dictionary<string, object> { { "networkId", new Dictionary<string, object> { { "zid", zid } } }, { "playerIds", byApp } });
						}
					}
					return Ok(new Dictionary<string, object> { { "list", list } });
				}
				case "track.logMultiCount":
				{
					string counter = string.Join("|", ServerJson.Text(args, "counter"), ServerJson.Text(args, "kingdom"), ServerJson.Text(args, "phylum"), ServerJson.Text(args, "zid"));
					long value;
					long.TryParse(ServerJson.Text(args, "value"), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
					long count;
					m_counts.TryGetValue(counter, out count);
					m_counts[counter] = count + Math.Max(1, value);
					return Ok(new Dictionary<string, object>());
				}
				case "UserData.setLevel":
				{
					string zid = ServerJson.Text(args, "zid") ?? ServerJson.Text(token, "u") ?? string.Empty;
					object level;
					args.TryGetValue("level", out level);
					m_levels[zid] = level;
					return Ok(new Dictionary<string, object>());
				}
				case "UserData.getFriendsByApp":
				{
					// {appId: [zid]}: the zids asked that hold a player id of each app asked ("-2": every app).
					string included = ServerJson.Text(args, "includedApps") ?? string.Empty;
					Dictionary<string, object> byApp = new Dictionary<string, object>();
					foreach (string app in included.Split(',').Where(a => a != "-2"))
					{
						byApp[app] = new List<object>();
					}
					object zids;
					foreach (object zid in args.TryGetValue("zids", out zids) && zids is List<object> ? (List<object>)zids : new List<object>())
					{
						foreach (string app in PlayerIdsOf(zid.ToString()).Keys.Where(a => included == "-2" || byApp.ContainsKey(a)))
						{
							if (!byApp.ContainsKey(app))
							{
								byApp[app] = new List<object>();
							}
							((List<object>)byApp[app]).Add(zid.ToString());
						}
					}
					return Ok(byApp);
				}
				case "UserData.getUserAttributes":
					// {zid: {attribute: value}}: the server keeps none of the users' attributes.
					return Ok(new Dictionary<string, object>());
				case "experiment.get":
				case "experiment.logAndGet":
				{
					long variant;
					m_variants.TryGetValue(ServerJson.Text(args, "experimentName") ?? ServerJson.Text(args, "name") ?? string.Empty, out variant);
					return Ok(variant);
				}
				case "experiment.logAndGetMultiWithVariantName":
				{
					// Each asked experiment the player is in, with the player's variant: {name: {"variant": n}}.
					Dictionary<string, object> variants = new Dictionary<string, object>();
					object names;
					foreach (object name in args.TryGetValue("experiments", out names) && names is List<object> ? (List<object>)names : new List<object>())
					{
						long variant;
						if (m_variants.TryGetValue(name.ToString(), out variant))
						{
							variants[name.ToString()] = new Dictionary<string, object> { { "variant", variant } };
						}
					}
					return Ok(variants);
				}
				case "experiment.exists":
					return Ok(m_variants.ContainsKey(ServerJson.Text(args, "experimentName") ?? ServerJson.Text(args, "name") ?? string.Empty));
				case "experiment.logGoal":
					m_goals.Add(args);
					return Ok(new Dictionary<string, object>());
				default:
					if (method != null && method.StartsWith("Conversations.", StringComparison.Ordinal))
					{
						string zid = ServerJson.Text(token, "u");
						return m_conversations.Call(method.Substring("Conversations.".Length), args, zid == null ? null : PlayerIdsOf(zid).GetValueOrDefault(AppOf(token), zid), AppOf(token));
					}
					return Error("methodNotFound", "no such method: " + method);
			}
		}

		/// <summary>
		/// The player a request comes from, by the token its Authorization header carries ("token
		/// X"): the player id assigned to the token's zid in the app, else the zid; null for a
		/// token this server did not issue.
		/// </summary>
		public string PlayerOf(ServerExchange exchange, string appId)
		{
			string header = exchange.Header("Authorization") ?? string.Empty;
			int space = header.IndexOf(' ');
			long zid;
			if (!m_tokens.TryGetValue(space < 0 ? header : header.Substring(space + 1), out zid))
			{
				return null;
			}
			string key = zid.ToString(CultureInfo.InvariantCulture);
			string playerId;
			if (appId != null && PlayerIdsOf(key).TryGetValue(appId, out playerId))
			{
				return playerId;
			}
			foreach (string assigned in PlayerIdsOf(key).Values)
			{
				return assigned;
			}
			return key;
		}

		/// <summary>
		/// The player ids (by app) the social network's user holds; none for a user not seen.
		/// </summary>
		public Dictionary<string, string> PlayerIdsOfNetworkUser(string network, string userId)
		{
			User user;
			return m_networkUsers.TryGetValue(network + ":" + userId, out user) ? PlayerIdsOf(user.Zid.ToString(CultureInfo.InvariantCulture)) : new Dictionary<string, string>();
		}

		/// <summary>
		/// The social network's users whose zids hold the player id in the app, or are the id (a user
		/// with no player is in the player graph by its zid).
		/// </summary>
		public List<string> NetworkUsersOf(string network, string appId, string playerId)
		{
			List<string> users = new List<string>();
			foreach (KeyValuePair<string, User> networkUser in m_networkUsers)
			{
				string assigned;
				if (networkUser.Key.StartsWith(network + ":", StringComparison.Ordinal) && (PlayerIdsOf(networkUser.Value.Zid.ToString(CultureInfo.InvariantCulture)).TryGetValue(appId, out assigned) && assigned == playerId || networkUser.Value.Zid.ToString(CultureInfo.InvariantCulture) == playerId))
				{
					users.Add(networkUser.Key.Substring(network.Length + 1));
				}
			}
			return users;
		}

		User NewUser(string password)
		{
			long zid = System.Threading.Interlocked.Increment(ref s_lastZid);
			return new User { Zid = zid, UserId = "u" + zid.ToString(CultureInfo.InvariantCulture), Password = password };
		}

		Dictionary<string, object> IssueToken(User user)
		{
			string token = Guid.NewGuid().ToString("N");
			m_tokens[token] = user.Zid;
			return new Dictionary<string, object> { { "zid", user.Zid }, { "token", token }, { "expires", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + kTokenSeconds } };
		}

		Dictionary<string, string> PlayerIdsOf(string zid)
		{
			Dictionary<string, string> byApp;
			if (!m_playerIds.TryGetValue(zid, out byApp))
			{
				byApp = new Dictionary<string, string>();
				m_playerIds[zid] = byApp;
			}
			return byApp;
		}

		static string AppOf(Dictionary<string, object> token)
		{
			return ServerJson.Text(token, "a") ?? string.Empty;
		}

		static Dictionary<string, object> Ok(object data)
		{
			return new Dictionary<string, object> { { "result", "ok" }, { "data", data } };
		}

		static Dictionary<string, object> Error(string type, string message)
		{
			return new Dictionary<string, object> { { "result", "error" }, { "error", new Dictionary<string, object> { { "type", type }, { "message", message } } } };
		}
	}
}
