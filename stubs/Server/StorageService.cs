// Stands in for the game's server: named blobs kept per player ({DapiUrl}/storage/{name}/{playerId}).
using System;
using System.Collections.Generic;

namespace Server
{
	/// <summary>
	/// Named text blobs per player, with a time to live, and append logs. PUT {"blob", "ttl"}
	/// stores, GET reads, DELETE removes; .../append adds text (POST {"blob"}) or reads it (GET,
	/// ?clear=true empties it); GET storage/{name}?ids=a,b reads several players'. Every answer is
	/// {name: {playerId: {"status_code": 200 | 404, "data": {"blob": text}}}}.
	/// </summary>
	public class StorageService
	{
		class StoredText
		{
			public string Text;
			public DateTime Expires;
		}

		readonly Dictionary<string, StoredText> m_blobs = new Dictionary<string, StoredText>();
		readonly Dictionary<string, string> m_appendLogs = new Dictionary<string, string>();

		public void Answer(ServerExchange exchange)
		{
			string name = exchange.Part(2);
			string playerId = exchange.Part(3);
			bool append = exchange.Part(4) == "append";
			if (string.IsNullOrEmpty(name))
			{
				exchange.ReplyError(400, "storage/{name}/{playerId}");
				return;
			}
			Dictionary<string, object> byPlayer = new Dictionary<string, object>();
			if (playerId == null)
			{
				if (exchange.Method != "GET")
				{
					exchange.ReplyError(405, exchange.Method);
					return;
				}
				foreach (string id in (exchange.QueryValue("ids") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					byPlayer[id] = Entry(Read(name + "/" + id));
				}
			}
			else if (append)
			{
				string key = name + "/" + playerId;
				string log;
				m_appendLogs.TryGetValue(key, out log);
				if (exchange.Method == "POST")
				{
					log = (log ?? string.Empty) + ServerJson.Text(exchange.Json() as Dictionary<string, object>, "blob");
					m_appendLogs[key] = log;
				}
				else if (exchange.QueryValue("clear") == "true")
				{
					m_appendLogs.Remove(key);
				}
				byPlayer[playerId] = Entry(log);
			}
			else
			{
				string key = name + "/" + playerId;
				if (exchange.Method == "PUT")
				{
					Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
					string ttl = ServerJson.Text(body, "ttl");
					double seconds;
					StoredText stored = new StoredText
					{
						Text = ServerJson.Text(body, "blob"),
						Expires = double.TryParse(ttl, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds) && seconds > 0 ? DateTime.UtcNow.AddSeconds(seconds) : DateTime.MaxValue
					};
					m_blobs[key] = stored;
					byPlayer[playerId] = Entry(stored.Text);
				}
				else if (exchange.Method == "DELETE")
				{
					m_blobs.Remove(key);
					byPlayer[playerId] = Entry(null);
				}
				else
				{
					byPlayer[playerId] = Entry(Read(key));
				}
			}
			exchange.ReplyJson(200, new Dictionary<string, object> { { name, byPlayer } });
		}

		string Read(string key)
		{
			StoredText stored;
			if (!m_blobs.TryGetValue(key, out stored))
			{
				return null;
			}
			if (stored.Expires <= DateTime.UtcNow)
			{
				m_blobs.Remove(key);
				return null;
			}
			return stored.Text;
		}

		static Dictionary<string, object> Entry(string text)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			if (text != null)
			{
				data["blob"] = text;
			}
			return new Dictionary<string, object> { { "status_code", text != null ? 200 : 404 }, { "data", data } };
		}
	}
}
