// Stands in for Facebook's Graph API (FB.GraphUrl, pointed here): the friends of a Facebook user, the
// app requests sent between them and the stories a user posts. Facebook can't be had; its users are those the game's server
// knows (a network user of Facebook, signed in to the game), friends when their players are bonded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Server
{
	/// <summary>
	/// GET facebook/{uid}/friends (offset=, limit=) answers {"data": [{"id", "installed"}]}: the
	/// Facebook users whose players are bonded with a player of the user, "installed" for those who play; GET facebook/{uid}/invitable_friends
	/// (limit=) answers those who do not play, {"data": [{"id", "name"}]}. POST
	/// facebook/{uid}/apprequests (form to, message, title, data) keeps a request from the user to
	/// each named, answered {"request", "to"}; GET facebook/{uid}/apprequests answers {"data": [{"id",
	/// "from": {"id"}, "message", "data"}]}, those sent to the user; DELETE facebook/{id} removes one.
	/// POST facebook/{uid}/{action} (a story: the action on the object its form names) keeps it,
	/// answered {"id"}. GET facebook/{uid} answers the user's profile, {"id", "name"}: the stand-in's
	/// users (the invitable friends too) are this machine's, named as its user is.
	/// </summary>
	public class FacebookService
	{
		const string kFacebook = "1";

		readonly DapiService m_dapi;
		readonly PlayerGraphService m_graph;
		readonly List<Dictionary<string, object>> m_requests = new List<Dictionary<string, object>>();
		readonly List<KeyValuePair<string, Dictionary<string, string>>> m_posts = new List<KeyValuePair<string, Dictionary<string, string>>>();
		long m_lastRequest;

		public FacebookService(DapiService dapi, PlayerGraphService graph)
		{
			m_dapi = dapi;
			m_graph = graph;
		}

		/// <summary>
		/// The stories the user posted: each action's path (user/action) and its form.
		/// </summary>
		public List<KeyValuePair<string, Dictionary<string, string>>> PostsOf(string user)
		{
			return m_posts.FindAll(p => p.Key.StartsWith(user + "/", StringComparison.Ordinal));
		}

		public void Answer(ServerExchange exchange)
		{
			string user = exchange.Part(1);
			string edge = exchange.Part(2);
			if ((edge == "friends" || edge == "invitable_friends") && exchange.Method == "GET")
			{
				List<string> friends = new List<string>();
				foreach (KeyValuePair<string, string> player in m_dapi.PlayerIdsOfNetworkUser(kFacebook, user))
				{
					foreach (string bonded in m_graph.BondedWith(player.Key, player.Value))
					{
						friends.AddRange(m_dapi.NetworkUsersOf(kFacebook, player.Key, bonded).Where(f => f != user && !friends.Contains(f)));
					}
				}
				int offset;
				int limit;
				int.TryParse(exchange.QueryValue("offset"), out offset);
				if (!int.TryParse(exchange.QueryValue("limit"), out limit))
				{
					limit = friends.Count;
				}
				bool invitable = edge == "invitable_friends";
				exchange.ReplyJson(200, new Dictionary<string, object> { { "data", friends.Where(f => invitable != m_dapi.PlayerIdsOfNetworkUser(kFacebook, f).Any()).Skip(offset).Take(limit).Select(f => (object)(invitable ? new Dictionary<string, object> { { "id", f }, { "name", Environment.UserName } } : new Dictionary<string, object> { { "id", f }, { "installed", true } })).ToList() } });
			}
			else if (edge == "apprequests" && exchange.Method == "POST")
			{
				Dictionary<string, string> form = exchange.Form();
				string id = (++m_lastRequest).ToString(CultureInfo.InvariantCulture);
				List<object> to = form.GetValueOrDefault("to", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Cast<object>().ToList();
				foreach (object recipient in to)
				{
					m_requests.Add(new Dictionary<string, object> { { "id", id + "_" + recipient }, { "to", recipient }, { "from", new Dictionary<string, object> { { "id", user } } }, { "message", form.GetValueOrDefault("message") }, { "data", form.GetValueOrDefault("data") } });
				}
				exchange.ReplyJson(200, new Dictionary<string, object> { { "request", id }, { "to", to } });
			}
			else if (edge == "apprequests" && exchange.Method == "GET")
			{
				exchange.ReplyJson(200, new Dictionary<string, object> { { "data", m_requests.FindAll(r => (string)r["to"] == user).Cast<object>().ToList() } });
			}
			else if (edge != null && exchange.Method == "POST")
			{
				m_posts.Add(new KeyValuePair<string, Dictionary<string, string>>(user + "/" + edge, exchange.Form()));
				exchange.ReplyJson(200, new Dictionary<string, object> { { "id", m_posts.Count.ToString(CultureInfo.InvariantCulture) } });
			}
			else if (edge == null && exchange.Method == "GET")
			{
				exchange.ReplyJson(200, new Dictionary<string, object> { { "id", user }, { "name", Environment.UserName } });
			}
			else if (edge == null && exchange.Method == "DELETE")
			{
				exchange.ReplyJson(200, new Dictionary<string, object> { { "success", m_requests.RemoveAll(r => (string)r["id"] == user) > 0 } });
			}
			else
			{
				exchange.ReplyError(400, "no such Graph API call");
			}
		}
	}
}
