// Stands in for the game's server: the trading market ({PbrHostURI}auction/v1/...): players'
// offers, bought, collected, claimed, closed, canceled and advertised, and the searches of them.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Server
{
	/// <summary>
	/// Offers kept in memory, each answered as the offer's record {"marketId", "ownerId",
	/// "buyerId", "state", "startTime", "endTime", "rank", "rankEndTime", "purchase", "buyPrice",
	/// "entity"}; the seller is the player whose token the request carries. PUT offers/{id}
	/// {"purchase", "rank", "span", "entity"} posts an offer (open for span seconds); POST
	/// offers/{id}/buy {"buyerId"}, /collect (the seller takes the proceeds), /claim (the buyer takes
	/// the goods), /close (the seller takes back an unsold offer), /advertise {"rank", "span"};
	/// DELETE offers/{id} cancels an unsold offer. POST offers/advertised and offers/random {"me",
	/// "level", "minSegment", "maxSegment", "from", "size", "reserve"} answer {"offers": {id:
	/// record}}: open offers of other sellers in the segments whose level the player has reached
	/// (advertised ones, or all in random order); with reserve their sellers are kept for that
	/// player until POST sellers/{id}/release.
	/// </summary>
	public class TradeService
	{
		const int kCanceled = 0;
		const int kActive = 2;
		const int kClosed = 3;
		const int kClaimed = 5;
		const int kRewarded = 6;

		class Offer
		{
			public string Id;
			public string Owner;
			public string Buyer = string.Empty;
			public int State = kActive;
			public long Start;
			public long End;
			public long Rank;
			public long RankEnd;
			public long Purchase;
			public long BuyPrice;
			public bool Collected;
			public bool Claimed;
			public Dictionary<string, object> Entity = new Dictionary<string, object>();
		}

		readonly DapiService m_dapi;
		readonly GuildService m_guilds;
		readonly Dictionary<string, Offer> m_offers = new Dictionary<string, Offer>();
		readonly List<string> m_order = new List<string>();
		readonly Dictionary<string, string> m_reservedSellers = new Dictionary<string, string>();
		readonly Random m_random = new Random();

		public TradeService(DapiService dapi, GuildService guilds)
		{
			m_dapi = dapi;
			m_guilds = guilds;
		}

		public void Answer(ServerExchange exchange)
		{
			string kind = exchange.Part(3);
			string id = exchange.Part(4);
			string action = exchange.Part(5);
			string caller = m_dapi.PlayerOf(exchange, null);
			if (exchange.Part(2) != "v1" || id == null)
			{
				exchange.ReplyError(404, "auction/v1/offers/{id} or auction/v1/sellers/{id}/release");
			}
			else if (caller == null)
			{
				exchange.ReplyError(401, "no session");
			}
			else if (kind == "sellers" && action == "release" && exchange.Method == "POST")
			{
				string holder;
				if (m_reservedSellers.TryGetValue(id, out holder) && holder == caller)
				{
					m_reservedSellers.Remove(id);
				}
				exchange.ReplyJson(200, new Dictionary<string, object> { { "released", id } });
			}
			else if (kind == "offers" && (id == "advertised" || id == "random") && action == null && exchange.Method == "POST")
			{
				Search(exchange, caller, id == "advertised");
			}
			else if (kind == "offers" && action == null && exchange.Method == "PUT")
			{
				Post(exchange, id, caller);
			}
			else if (kind == "offers")
			{
				Offer offer;
				if (!m_offers.TryGetValue(id, out offer))
				{
					exchange.ReplyError(404, "no offer " + id);
					return;
				}
				Change(exchange, offer, action, caller);
			}
			else
			{
				exchange.ReplyError(404, "no such call: " + string.Join("/", exchange.Path));
			}
		}

		void Post(ServerExchange exchange, string id, string caller)
		{
			Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
			Offer offer;
			if (m_offers.TryGetValue(id, out offer) && offer.Owner != caller)
			{
				exchange.ReplyError(409, "the offer " + id + " is another player's");
				return;
			}
			if (offer != null && offer.State != kActive)
			{
				exchange.ReplyError(409, "the offer " + id + " is no longer open");
				return;
			}
			long now = Now();
			long span = Number(ServerJson.Text(body, "span"));
			if (offer == null)
			{
				offer = new Offer { Id = id, Owner = caller, Start = now };
				m_offers[id] = offer;
				m_order.Add(id);
			}
			offer.End = now + span;
			offer.Purchase = Number(ServerJson.Text(body, "purchase"));
			offer.Rank = Number(ServerJson.Text(body, "rank"));
			offer.RankEnd = offer.Rank > 0 ? offer.End : 0;
			object entity;
			if (body != null && body.TryGetValue("entity", out entity) && entity is Dictionary<string, object>)
			{
				offer.Entity = (Dictionary<string, object>)entity;
			}
			exchange.ReplyJson(200, Record(offer));
		}

		void Change(ServerExchange exchange, Offer offer, string action, string caller)
		{
			bool sold = !string.IsNullOrEmpty(offer.Buyer);
			long now = Now();
			if (action == "buy" && exchange.Method == "POST")
			{
				string buyer = ServerJson.Text(exchange.Json() as Dictionary<string, object>, "buyerId") ?? caller;
				if (offer.State != kActive || offer.End <= now)
				{
					exchange.ReplyError(409, "the offer is not open");
					return;
				}
				if (buyer == offer.Owner)
				{
					exchange.ReplyError(409, "a seller does not buy their own offer");
					return;
				}
				offer.Buyer = buyer;
				offer.BuyPrice = offer.Purchase;
				offer.State = kClosed;
			}
			else if (action == "collect" && exchange.Method == "POST")
			{
				if (caller != offer.Owner || !sold || offer.Collected)
				{
					exchange.ReplyError(409, "nothing to collect");
					return;
				}
				offer.Collected = true;
				offer.State = kRewarded;
			}
			else if (action == "claim" && exchange.Method == "POST")
			{
				if (caller != offer.Buyer || offer.Claimed)
				{
					exchange.ReplyError(409, "nothing to claim");
					return;
				}
				offer.Claimed = true;
				offer.State = kClaimed;
			}
			else if ((action == "close" && exchange.Method == "POST") || (action == null && exchange.Method == "DELETE"))
			{
				if (caller != offer.Owner || sold)
				{
					exchange.ReplyError(409, sold ? "the offer was bought" : "the offer is another player's");
					return;
				}
				offer.State = kCanceled;
				m_offers.Remove(offer.Id);
				m_order.Remove(offer.Id);
			}
			else if (action == "advertise" && exchange.Method == "POST")
			{
				Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
				if (caller != offer.Owner || offer.State != kActive)
				{
					exchange.ReplyError(409, "the offer is not the player's open offer");
					return;
				}
				offer.Rank = Number(ServerJson.Text(body, "rank"));
				offer.RankEnd = offer.Rank > 0 ? now + Number(ServerJson.Text(body, "span")) : 0;
			}
			else
			{
				exchange.ReplyError(404, "no such call: " + exchange.Method + " " + action);
				return;
			}
			exchange.ReplyJson(200, Record(offer));
		}

		void Search(ServerExchange exchange, string caller, bool advertised)
		{
			Dictionary<string, object> query = exchange.Json() as Dictionary<string, object> ?? new Dictionary<string, object>();
			string me = ServerJson.Text(query, "me") ?? caller;
			long level = Number(ServerJson.Text(query, "level"));
			string minText = ServerJson.Text(query, "minSegment");
			string maxText = ServerJson.Text(query, "maxSegment");
			long from = Number(ServerJson.Text(query, "from"));
			string sizeText = ServerJson.Text(query, "size");
			bool reserve = "True".Equals(ServerJson.Text(query, "reserve"), StringComparison.OrdinalIgnoreCase);
			long now = Now();
			string myGuild = m_guilds.GuildOf(me);

			List<Offer> found = new List<Offer>();
			foreach (string id in m_order)
			{
				Offer offer = m_offers[id];
				string holder;
				if (offer.State != kActive || offer.End <= now || offer.Owner == me)
				{
					continue;
				}
				if (advertised && (offer.Rank <= 0 || offer.RankEnd <= now))
				{
					continue;
				}
				if (m_reservedSellers.TryGetValue(offer.Owner, out holder) && holder != me)
				{
					continue;
				}
				long segment = Number(ServerJson.Text(offer.Entity, "segment"));
				if ((minText != null && segment < Number(minText)) || (maxText != null && segment > Number(maxText)))
				{
					continue;
				}
				if (Number(ServerJson.Text(offer.Entity, "level")) > level)
				{
					continue;
				}
				if ("True".Equals(ServerJson.Text(offer.Entity, "allianceOnly"), StringComparison.OrdinalIgnoreCase) && (myGuild == null || m_guilds.GuildOf(offer.Owner) != myGuild))
				{
					continue;
				}
				found.Add(offer);
			}
			if (!advertised)
			{
				for (int i = found.Count - 1; i > 0; i--)
				{
					int j = m_random.Next(i + 1);
					Offer swap = found[i];
					found[i] = found[j];
					found[j] = swap;
				}
			}
			long size = sizeText != null ? Number(sizeText) : found.Count;
			Dictionary<string, object> offers = new Dictionary<string, object>();
			for (int i = (int)Math.Max(0, from); i < found.Count && offers.Count < size; i++)
			{
				offers[found[i].Id] = Record(found[i]);
				if (reserve)
				{
					m_reservedSellers[found[i].Owner] = me;
				}
			}
			exchange.ReplyJson(200, new Dictionary<string, object> { { "offers", offers } });
		}

		static Dictionary<string, object> Record(Offer offer)
		{
			return new Dictionary<string, object>
			{
				{ "marketId", offer.Id },
				{ "ownerId", offer.Owner },
				{ "buyerId", offer.Buyer },
				{ "state", offer.State },
				{ "startTime", offer.Start },
				{ "endTime", offer.End },
				{ "rank", offer.Rank },
				{ "rankEndTime", offer.RankEnd },
				{ "purchase", offer.Purchase },
				{ "buyPrice", offer.BuyPrice },
				{ "entity", offer.Entity }
			};
		}

		static long Number(string text)
		{
			double value;
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (long)value : 0;
		}

		static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
	}
}
