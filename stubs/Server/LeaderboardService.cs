// Stands in for the game's server: the leaderboards ({DapiUrl}/leaderboards/{name}).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Server
{
	/// <summary>
	/// Scores per board, bucket, tier and period (a period is a week counted from the Unix epoch).
	/// PUT or POST leaderboards/{name}/scores/{playerId} {"score", "extra", "bucket", "tier"} keeps
	/// a player's score for the current period; DELETE .../scores/{playerId}?bucket= removes it; GET
	/// leaderboards/{name}?bucket&amp;start&amp;count&amp;tier&amp;periodOffset&amp;extra&amp;meta reads a
	/// page, highest score first. Answers are {"status_code": "0" | "1", "data": {"periodNumber",
	/// "players": [{"playerId", "score", "rank", "extra"}], "meta": {name: {"start_time",
	/// "end_time", "period_number"}}}}.
	/// </summary>
	public class LeaderboardService
	{
		const long kPeriodSeconds = 7 * 24 * 3600;

		class Score
		{
			public string PlayerId;
			public long Value;
			public string Extra;
		}

		readonly Dictionary<string, Dictionary<string, Score>> m_boards = new Dictionary<string, Dictionary<string, Score>>();

		public void Answer(ServerExchange exchange)
		{
			string name = exchange.Part(2);
			if (string.IsNullOrEmpty(name))
			{
				exchange.ReplyError(400, "leaderboards/{name}");
				return;
			}
			long period = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / kPeriodSeconds;
			if (exchange.Part(3) == "scores" && exchange.Part(4) != null)
			{
				string playerId = exchange.Part(4);
				if (exchange.Method == "DELETE")
				{
					bool removed = Board(name, exchange.QueryValue("bucket"), exchange.QueryValue("tier"), period).Remove(playerId);
					Reply(exchange, removed, new Dictionary<string, object> { { "playerId", playerId } });
					return;
				}
				Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
				long value;
				if (!long.TryParse(ServerJson.Text(body, "score"), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				{
					Reply(exchange, false, new Dictionary<string, object>());
					return;
				}
				Board(name, ServerJson.Text(body, "bucket"), ServerJson.Text(body, "tier"), period)[playerId] = new Score { PlayerId = playerId, Value = value, Extra = ServerJson.Text(body, "extra") };
				Reply(exchange, true, new Dictionary<string, object> { { "playerId", playerId }, { "score", value } });
				return;
			}
			if (exchange.Method != "GET")
			{
				exchange.ReplyError(405, exchange.Method);
				return;
			}

			long periodNumber = period - Number(exchange.QueryValue("periodOffset"), 0);
			List<Score> scores = new List<Score>(Board(name, exchange.QueryValue("bucket"), exchange.QueryValue("tier"), periodNumber).Values);
			scores.Sort((a, b) => b.Value != a.Value ? b.Value.CompareTo(a.Value) : string.CompareOrdinal(a.PlayerId, b.PlayerId));
			int start = (int)Math.Max(1, Number(exchange.QueryValue("start"), 1));
			int count = (int)Number(exchange.QueryValue("count"), scores.Count);
			bool extra = exchange.QueryValue("extra") == "true";
			List<object> players = new List<object>();
			for (int i = start - 1; i < scores.Count && players.Count < count; i++)
			{
				Dictionary<string, object> player = new Dictionary<string, object> { { "playerId", scores[i].PlayerId }, { "score", scores[i].Value }, { "rank", i + 1 } };
				if (extra && scores[i].Extra != null)
				{
					player["extra"] = scores[i].Extra;
				}
				players.Add(player);
			}
			Dictionary<string, object> data = new Dictionary<string, object> { { "periodNumber", periodNumber }, { "players", players } };
			if (exchange.QueryValue("meta") == "true")
			{
				data["meta"] = new Dictionary<string, object>
				{
					{ name, new Dictionary<string, object> { { "start_time", periodNumber * kPeriodSeconds }, { "end_time", (periodNumber + 1) * kPeriodSeconds }, { "period_number", periodNumber } } }
				};
			}
			Reply(exchange, true, data);
		}

		Dictionary<string, Score> Board(string name, string bucket, string tier, long period)
		{
			string key = name + "|" + (bucket ?? "0") + "|" + (tier ?? string.Empty) + "|" + period.ToString(CultureInfo.InvariantCulture);
			Dictionary<string, Score> board;
			if (!m_boards.TryGetValue(key, out board))
			{
				board = new Dictionary<string, Score>();
				m_boards[key] = board;
			}
			return board;
		}

		static long Number(string text, long fallback)
		{
			long value;
			return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
		}

		static void Reply(ServerExchange exchange, bool ok, Dictionary<string, object> data)
		{
			exchange.ReplyJson(200, new Dictionary<string, object> { { "status_code", ok ? "0" : "1" }, { "data", data } });
		}
	}
}
