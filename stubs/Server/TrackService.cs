// Stands in for the game's server: the track service ({PbrHostURI}track/...) that the game's
// analytics send their events to in batches; it keeps what it is sent.
using System.Collections.Generic;

namespace Server
{
	/// <summary>
	/// Track calls kept in memory, in the order they came. POST logMulti {"data": [{fields...,
	/// "ztrackEvent": kind}], standard fields} keeps each call and answers one true per call; POST
	/// logMultiCount {"logs": [{fields...}]} keeps each as a count, answered the same; POST log{Kind}
	/// {fields...} keeps one call of that kind and answers true.
	/// </summary>
	public class TrackService
	{
		/// <summary>
		/// What was tracked: each call's fields, with its kind as "ztrackEvent".
		/// </summary>
		public readonly List<Dictionary<string, object>> Calls = new List<Dictionary<string, object>>();

		public void Answer(ServerExchange exchange)
		{
			// pbr/track/{call}
			string call = exchange.Part(2);
			Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
			if (exchange.Method != "POST" || call == null || !call.StartsWith("log") || body == null)
			{
				exchange.ReplyError(404, "track/log... takes a POST of a JSON object");
			}
			else if (call == "logMulti" || call == "logMultiCount")
			{
				object list;
				List<object> calls = body.TryGetValue(call == "logMulti" ? "data" : "logs", out list) ? list as List<object> : null;
				List<object> answers = new List<object>();
				foreach (object entry in calls ?? new List<object>())
				{
					Dictionary<string, object> fields = entry as Dictionary<string, object>;
					if (fields != null && call == "logMultiCount")
					{
						fields["ztrackEvent"] = "count";
					}
					Keep(fields);
					answers.Add(fields != null);
				}
				exchange.ReplyJson(200, answers);
			}
			else
			{
				body["ztrackEvent"] = char.ToLowerInvariant(call[3]) + call.Substring(4);
				Keep(body);
				exchange.ReplyJson(200, true);
			}
		}

		void Keep(Dictionary<string, object> fields)
		{
			if (fields != null)
			{
				Calls.Add(fields);
			}
		}
	}
}
