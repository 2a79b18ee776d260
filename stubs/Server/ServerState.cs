// Stands in for the game's server: what it keeps in memory, and which part answers which path.
using System;
using System.Collections.Generic;

namespace Server
{
	/// <summary>
	/// The server's memory, one part per service, and the routing of a request to its part.
	/// Requests are answered one at a time (the caller locks the state).
	/// </summary>
	public class ServerState
	{
		public readonly DapiService Dapi = new DapiService();
		public readonly BlobService Blobs = new BlobService();
		public readonly StorageService Storage = new StorageService();
		public readonly MessageService Messages = new MessageService();
		public readonly LeaderboardService Leaderboards = new LeaderboardService();
		public readonly PlayerGraphService Graph = new PlayerGraphService();
		public readonly GuildService Guilds = new GuildService();
		public readonly TradeService Trades;
		public readonly MarketService Market = new MarketService();
		public readonly ClientLogService Logs = new ClientLogService();
		public readonly FunctionService Functions;

		/// <summary>
		/// Runtime settings by name, as the service would send them; none are set here.
		/// </summary>
		public readonly Dictionary<string, object> RuntimeSettings = new Dictionary<string, object>();

		/// <summary>
		/// Words the profanity check refuses; none are set here.
		/// </summary>
		public readonly List<string> ProfaneWords = new List<string>();

		public ServerState()
		{
			Trades = new TradeService(Dapi, Guilds);
			Functions = new FunctionService(Dapi, Guilds, Market);
		}

		public void Route(ServerExchange exchange)
		{
			string root = exchange.Part(0);
			string service = exchange.Part(1);
			if (root == "dapi" && service == null)
			{
				Dapi.Answer(exchange);
			}
			else if (root == "dapi" && service == "blob")
			{
				Blobs.Answer(exchange);
			}
			else if (root == "dapi" && service == "storage")
			{
				Storage.Answer(exchange);
			}
			else if (root == "dapi" && service == "zoom")
			{
				Messages.Answer(exchange);
			}
			else if (root == "dapi" && service == "leaderboards")
			{
				Leaderboards.Answer(exchange);
			}
			else if (root == "dapi" && service == "time")
			{
				exchange.ReplyJson(200, new Dictionary<string, object> { { "timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds() } });
			}
			else if (root == "dapi" && service == "profanity")
			{
				AnswerProfanity(exchange);
			}
			else if (root == "pbr" && service == "graph")
			{
				Graph.Answer(exchange);
			}
			else if (root == "pbr" && service == "auction")
			{
				Trades.Answer(exchange);
			}
			else if (root == "pbr" && service == "log")
			{
				Logs.Answer(exchange);
			}
			else if (root == "auction")
			{
				Market.Answer(exchange);
			}
			else if (root == "lambda")
			{
				Functions.Answer(exchange);
			}
			else if (root == "guilds")
			{
				Guilds.Answer(exchange);
			}
			else if (root == "zruntime")
			{
				exchange.ReplyJson(200, RuntimeSettings);
			}
			else
			{
				exchange.ReplyError(404, "no such service: " + string.Join("/", exchange.Path));
			}
		}

		/// <summary>
		/// {"profane": bool, "filtered": text}: each profane word in the text is starred out.
		/// </summary>
		void AnswerProfanity(ServerExchange exchange)
		{
			string text = exchange.QueryValue("text") ?? string.Empty;
			string filtered = text;
			foreach (string word in ProfaneWords)
			{
				filtered = System.Text.RegularExpressions.Regex.Replace(filtered, System.Text.RegularExpressions.Regex.Escape(word), new string('*', word.Length), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			}
			exchange.ReplyJson(200, new Dictionary<string, object> { { "profane", filtered != text }, { "filtered", filtered } });
		}
	}
}
