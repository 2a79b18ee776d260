using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// Checks names for words that may not be shown, on the game server at
	/// {DapiUrl}/profanity?text=...&amp;lang=..., which answers {"profane": bool, "filtered": text}.
	/// </summary>
	public static class ProfanityFilter
	{
		public class Response
		{
			public bool profane;
			public string filtered;
		}

		/// <summary>
		/// Reports whether text is profane and its filtered form; without an answer nothing is
		/// reported.
		/// </summary>
		public static void IsProfaneID(string text, Action<Response> callback, string language)
		{
			string url = WellezoConstants.DapiUrl.TrimEnd('/') + "/profanity?text=" + Uri.EscapeDataString(text ?? string.Empty) + "&lang=" + Uri.EscapeDataString(language ?? string.Empty);
			new HTTP.Request("GET", url).Send(r =>
			{
				Dictionary<string, object> json = r.response != null && r.response.status == 200 ? ZMiniJSON.Json.Deserialize(r.response.Text) as Dictionary<string, object> : null;
				if (json != null && callback != null)
				{
					callback(new Response { profane = json.GetOrDefault("profane", false), filtered = json.GetOrDefault("filtered", text) });
				}
			});
		}
	}
}
