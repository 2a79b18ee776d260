// Stands in for the game's server: the log service ({PbrHostURI}log/v1/app/{appId}/...) that keeps
// what the client logs and its performance metrics.
using System.Collections.Generic;

namespace Server
{
	/// <summary>
	/// Log entries and performance metrics kept in memory, in the order they came. POST
	/// level/{level} {field: text} keeps one entry at the level; POST levels {"data": [{"level",
	/// field: text}]} keeps each and answers {"data": [{"status_code": 0}]}, one per entry; POST
	/// perf/sn/{snid}/client/{clientId}/metric/{metric} {...} keeps one metric, and .../metrics
	/// {"data": [{"metric", ...}]} each, answered as the entries are. A request the service does not
	/// know is answered {"error_data": {"category", "code", "message"}}.
	/// </summary>
	public class ClientLogService
	{
		/// <summary>
		/// What was logged: each entry or metric with "level" or "metric", and its app, snid and
		/// client where the path names them.
		/// </summary>
		public readonly List<Dictionary<string, object>> Records = new List<Dictionary<string, object>>();

		public void Answer(ServerExchange exchange)
		{
			// pbr/log/v1/app/{appId}/...
			string appId = exchange.Part(4);
			string kind = exchange.Part(5);
			Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
			if (exchange.Method != "POST" || exchange.Part(2) != "v1" || exchange.Part(3) != "app" || appId == null || body == null)
			{
				Fail(exchange, 404, "log/v1/app/{appId}/... takes a POST of a JSON object");
			}
			else if (kind == "level" && exchange.Part(6) != null)
			{
				Keep(body, appId, "level", exchange.Part(6), null, null);
				exchange.ReplyJson(200, new Dictionary<string, object> { { "status_code", 0 } });
			}
			else if (kind == "levels" && exchange.Part(6) == null)
			{
				KeepAll(exchange, body, appId, null, null);
			}
			else if (kind == "perf" && exchange.Part(6) == "sn" && exchange.Part(8) == "client" && exchange.Part(10) == "metric" && exchange.Part(11) != null)
			{
				Keep(body, appId, "metric", exchange.Part(11), exchange.Part(7), exchange.Part(9));
				exchange.ReplyJson(200, new Dictionary<string, object> { { "status_code", 0 } });
			}
			else if (kind == "perf" && exchange.Part(6) == "sn" && exchange.Part(8) == "client" && exchange.Part(10) == "metrics")
			{
				KeepAll(exchange, body, appId, exchange.Part(7), exchange.Part(9));
			}
			else
			{
				Fail(exchange, 404, "no such call: " + string.Join("/", exchange.Path));
			}
		}

		void KeepAll(ServerExchange exchange, Dictionary<string, object> body, string appId, string snid, string clientId)
		{
			object data;
			List<object> entries = body.TryGetValue("data", out data) ? data as List<object> : null;
			if (entries == null)
			{
				Fail(exchange, 400, "no data");
				return;
			}
			List<object> results = new List<object>();
			foreach (object entry in entries)
			{
				Dictionary<string, object> record = entry as Dictionary<string, object>;
				if (record == null)
				{
					results.Add(new Dictionary<string, object>
					{
						{ "status_code", 1 },
						{ "error_data", Error(400, "an entry is not an object") }
					});
					continue;
				}
				Keep(record, appId, null, null, snid, clientId);
				results.Add(new Dictionary<string, object> { { "status_code", 0 } });
			}
			exchange.ReplyJson(200, new Dictionary<string, object> { { "data", results } });
		}

		void Keep(Dictionary<string, object> fields, string appId, string key, string value, string snid, string clientId)
		{
			Dictionary<string, object> record = new Dictionary<string, object>(fields);
			record["appId"] = appId;
			if (key != null)
			{
				record[key] = value;
			}
			if (snid != null)
			{
				record["snid"] = snid;
				record["clientId"] = clientId;
			}
			Records.Add(record);
		}

		static Dictionary<string, object> Error(int code, string message)
		{
			return new Dictionary<string, object> { { "category", "log" }, { "code", code }, { "message", message } };
		}

		static void Fail(ServerExchange exchange, int status, string message)
		{
			exchange.ReplyJson(status, new Dictionary<string, object> { { "error_data", Error(status, message) } });
		}
	}
}
