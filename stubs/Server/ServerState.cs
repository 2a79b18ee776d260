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
		public readonly TrackService Track = new TrackService();
		public readonly FunctionService Functions;
		public readonly RewardService Rewards;
		public readonly BackFortyService BackForty = new BackFortyService();
		public readonly FacebookService Facebook;
		public readonly ContentService Content = new ContentService();
		public readonly StoreCatalogService Catalog = new StoreCatalogService();

		/// <summary>
		/// Runtime settings by name, as the service would send them: the back forty on, its service
		/// here and its web farm's app id, then those set up in the GAME_SERVER_RUNTIME setting
		/// ("name=value;...").
		/// </summary>
		public readonly Dictionary<string, object> RuntimeSettings = new Dictionary<string, object>();

		/// <summary>
		/// Words the profanity check refuses; none are set here.
		/// </summary>
		public readonly List<string> ProfaneWords = new List<string>();

		/// <summary>
		/// How many seconds the server's clock runs ahead of this machine's (as a device whose clock is
		/// set wrong sees it): the GAME_SERVER_CLOCK_OFFSET setting, none when unset.
		/// </summary>
		public readonly long ClockOffset;

		public ServerState(string url)
		{
			Trades = new TradeService(Dapi, Guilds);
			Functions = new FunctionService(Dapi, Guilds, Market);
			Rewards = new RewardService(Dapi);
			Facebook = new FacebookService(Dapi, Graph);
			long.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_CLOCK_OFFSET"), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out ClockOffset);
			RuntimeSettings["BackFortyEnabled"] = true;
			RuntimeSettings["BackFortyURL"] = url + "/backforty";
			RuntimeSettings["BackFortyAppId"] = BackFortyService.WebAppId;
			string runtime = Environment.GetEnvironmentVariable("GAME_SERVER_RUNTIME") ?? string.Empty;
			foreach (string setting in runtime.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int equals = setting.IndexOf('=');
				if (equals > 0)
				{
					RuntimeSettings[setting.Substring(0, equals).Trim()] = setting.Substring(equals + 1);
				}
			}
		}

		public void Route(ServerExchange exchange)
		{
			string root = exchange.Part(0);
			string service = exchange.Part(1);
			if ((root == "dapi" || root == "identity") && service == null)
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
			else if (root == "issueToken")
			{
				// A network's one-time auth code (the auth-code header) traded for an access token.
				exchange.ReplyJson(string.IsNullOrEmpty(exchange.Header("auth-code")) ? 400 : 200, new Dictionary<string, object> { { "accessToken", Guid.NewGuid().ToString("N") } });
			}
			else if (root == "dapi" && service == "time")
			{
				exchange.ReplyJson(200, new Dictionary<string, object> { { "timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ClockOffset } });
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
			else if (root == "pbr" && service == "track")
			{
				Track.Answer(exchange);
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
			else if (root == "networkrewards" && service == "shared")
			{
				Rewards.Answer(exchange);
			}
			else if (root == "backforty")
			{
				BackForty.Answer(exchange);
			}
			else if (root == "facebook")
			{
				Facebook.Answer(exchange);
			}
			else if (root == "content")
			{
				Content.Answer(exchange);
			}
			else if (root == "catalog")
			{
				Catalog.Answer(exchange);
			}
			else if (root == "zruntime")
			{
				AnswerRuntimeSettings(exchange);
			}
			else
			{
				exchange.ReplyError(404, "no such service: " + string.Join("/", exchange.Path));
			}
		}

		/// <summary>
		/// The runtime settings for the asking player (?playerId=): those set here, and for each
		/// co-op event of the game data that names a current-challenge setting, the number of its
		/// challenges the player's guild has finished (the challenges' data its members keep in the
		/// guild's "challenges" meta, finished once a finish time is set), which is the index of the
		/// challenge the guild is on. A player in no guild gets no such setting.
		/// </summary>
		void AnswerRuntimeSettings(ServerExchange exchange)
		{
			Dictionary<string, object> settings = new Dictionary<string, object>(RuntimeSettings);
			string guildId = Guilds.GuildOf(exchange.QueryValue("playerId") ?? string.Empty);
			Dictionary<string, object> meta = Guilds.MetaOf(guildId);
			// The game data's entries are read as loaded (not through the database's searches, whose
			// cache the game fills as it plays).
			PelneVexDatabase data = PelneVexDatabase.instance;
			if (meta != null && data != null && data.datas != null)
			{
				object challenges;
				meta.TryGetValue(AllianceManager.EventMetaKey, out challenges);
				foreach (ProtoData entry in data.datas.Values)
				{
					ProtoCoopEventV2 coopEvent = entry as ProtoCoopEventV2;
					if (coopEvent == null || string.IsNullOrEmpty(coopEvent.currentChallengeZRuntime) || coopEvent.challenges == null)
					{
						continue;
					}
					int finished = 0;
					foreach (ProtoCoopChallenge challenge in coopEvent.challenges)
					{
						object kept = null;
						if (challenges is Dictionary<string, object>)
						{
							((Dictionary<string, object>)challenges).TryGetValue(CoopChallenge.GetChallengeId(coopEvent.id, challenge.challengeId), out kept);
						}
						object finishTime = null;
						if (kept is Dictionary<string, object> && ((Dictionary<string, object>)kept).TryGetValue("finishtime", out finishTime)
							&& Convert.ToInt64(finishTime, System.Globalization.CultureInfo.InvariantCulture) != 0)
						{
							finished++;
						}
					}
					settings[coopEvent.currentChallengeZRuntime] = finished;
				}
			}
			exchange.ReplyJson(200, settings);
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
