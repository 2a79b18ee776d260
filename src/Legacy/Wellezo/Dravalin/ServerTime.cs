using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// The game server's clock, at {DapiUrl}/time, which answers {"timestamp": unix seconds}.
	/// </summary>
	public static class ServerTime
	{
		/// <summary>
		/// Reports the server's time; without an answer nothing is reported.
		/// </summary>
		public static void GetTimestamp(Action<ServerTimeGetTimestampResponse> callback)
		{
			new HTTP.Request("GET", WellezoConstants.DapiUrl.TrimEnd('/') + "/time").Send(r =>
			{
				Dictionary<string, object> json = r.response != null && r.response.status == 200 ? ZMiniJSON.Json.Deserialize(r.response.Text) as Dictionary<string, object> : null;
				if (json != null && callback != null)
				{
					callback(new ServerTimeGetTimestampResponse { timestamp = json.GetOrDefault("timestamp", 0L) });
				}
			});
		}
	}
}
