// Stands in for the game's server: the server-side functions ({LambdaUrl}/...): a boost sent to
// the sender's guild.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Server
{
	/// <summary>
	/// PUT boost/ {"boostId", "meta": {"playerName", "playerLevel"}} from a player in a guild opens
	/// a market item owned by the sender for BoostSeconds, whose entity is {"entityType": 3 (a
	/// boost), "boostId", "activatorId", "meta"}, so that the guild's members find it among each
	/// other's market items; a guild's members hold at most MaxGuildBoosts open boosts. Answers
	/// {"status_code": "0", "data": {"id", "message_detail", "message_status_code"}} or
	/// {"status_code": "1", "error_data": {"category", "code", "message"}} (codes 2100 no boost id,
	/// 2101 no meta, 2102 no guild, 2105 too many).
	/// </summary>
	public class FunctionService
	{
		const long kBoostEntityType = 3;

		/// <summary>
		/// How long a boost lasts (the GAME_SERVER_BOOST_SECONDS setting; a day when unset).
		/// </summary>
		public static long BoostSeconds = ParseSeconds(Environment.GetEnvironmentVariable("GAME_SERVER_BOOST_SECONDS"), 86400);

		/// <summary>
		/// The open boosts a guild's members may hold together (the game shows five slots).
		/// </summary>
		public static int MaxGuildBoosts = 5;

		readonly DapiService m_dapi;
		readonly GuildService m_guilds;
		readonly MarketService m_market;

		public FunctionService(DapiService dapi, GuildService guilds, MarketService market)
		{
			m_dapi = dapi;
			m_guilds = guilds;
			m_market = market;
		}

		public void Answer(ServerExchange exchange)
		{
			if (exchange.Part(1) != "boost" || exchange.Method != "PUT")
			{
				Fail(exchange, 2000, "no such function: " + exchange.Method + " " + string.Join("/", exchange.Path));
				return;
			}
			string appId = exchange.Header("app-id");
			string playerId = m_dapi.PlayerOf(exchange, appId);
			if (playerId == null)
			{
				Fail(exchange, 2002, "no session");
				return;
			}
			Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
			string boostId = ServerJson.Text(body, "boostId");
			object meta = null;
			if (string.IsNullOrEmpty(boostId))
			{
				Fail(exchange, 2100, "no boost id");
				return;
			}
			if (!body.TryGetValue("meta", out meta) || !(meta is Dictionary<string, object>))
			{
				Fail(exchange, 2101, "no meta");
				return;
			}
			string guildId = m_guilds.GuildOf(playerId);
			if (guildId == null)
			{
				Fail(exchange, 2102, playerId + " is in no guild");
				return;
			}
			if (m_market.CountOpen(m_guilds.MembersOf(guildId), kBoostEntityType) >= MaxGuildBoosts)
			{
				Fail(exchange, 2105, "the guild's boost slots are full");
				return;
			}
			Dictionary<string, object> entity = new Dictionary<string, object>
			{
				{ "entityType", kBoostEntityType },
				{ "boostId", boostId },
				{ "activatorId", playerId },
				{ "meta", meta }
			};
			string marketId = m_market.Open(appId, playerId, "boost", entity, BoostSeconds);
			exchange.ReplyJson(200, new Dictionary<string, object>
			{
				{ "status_code", "0" },
				{ "data", new Dictionary<string, object> { { "id", marketId }, { "message_detail", "boost " + boostId + " open in guild " + guildId }, { "message_status_code", "0" } } }
			});
		}

		static long ParseSeconds(string text, long fallback)
		{
			long value;
			return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) && value > 0 ? value : fallback;
		}

		static void Fail(ServerExchange exchange, int code, string message)
		{
			exchange.ReplyJson(200, new Dictionary<string, object>
			{
				{ "status_code", "1" },
				{ "error_data", new Dictionary<string, object> { { "category", "lambda" }, { "code", code }, { "message", message } } }
			});
		}
	}
}
