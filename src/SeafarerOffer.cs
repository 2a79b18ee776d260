/*
 * Holds one marketplace offer and converts it to and from a save dictionary and a TradingOffer.
 * LoadTradingOffer also turns the trade state into one of the three status strings.
 */
using System.Collections.Generic;

public class SeafarerOffer
{
	public const string STATUS_AVALIABLE = "available";
	public const string STATUS_SOLD = "sold";
	public const string STATUS_DELETED = "deleted";
	public const int SEAFARER_ADVERTISE_PADDING = 365;

	public string id = null;
	public string itemId = null;
	public int amount = 0;
	public int price = 0;
	public string costItem = null; //item that offer costs, null or INVALID to ignore.
	public string status = null;
	public string seller = null;
	public string buyer = null;
	public int voyage = 0; //used if item is null, specifies a voyage reward.
	public long createdAt = 0; //real pervasive time
	public bool autoBuy = false;
	public int autobuyTime = 0;
	public int rank = 0;
	public TradingOffer.State tradeState;
	public string errorType;
	public bool allianceOnly;

	public override string ToString ()
	{
		return string.Format ("{0} : {1} {2} @ {3} ({4})", id, itemId, amount, price, status);
	}

	public BlobSaveDictionary Save ()
	{
		var blob = new BlobSaveDictionary ();
		blob.Add ("id", id);
		blob.Add ("item", itemId);
		blob.Add ("quantity", amount);
		blob.Add ("cost_per_each", price);
		blob.Add ("costItem", (costItem));
		blob.Add ("status", (status));
		blob.Add ("seller", (seller));
		blob.Add ("buyer", (buyer));
		blob.Add ("voyage", voyage);
		blob.Add ("created_at", createdAt);
		blob.Add ("autobuy_seconds", autobuyTime);
		// The autobuy key is only written when autoBuy is true, because Load tests whether the key
		// exists, not its value.
		if (autoBuy)
			blob.Add ("autobuy", true);
		blob.Add ("errorType", errorType);
		blob.Add ("alliance_only", allianceOnly);
		// The state is stored as an int, and Load casts it back.
		blob.Add("tradeState", (int)tradeState);
		return blob;
	}

	public void LoadTradingOffer(TradingOffer tradingOffer)
	{
		id = tradingOffer.id;
		itemId = tradingOffer.itemId;
		amount = tradingOffer.amount;
		price = tradingOffer.price;
		costItem = tradingOffer.costItem;
		seller = tradingOffer.sellerZid;
		buyer = tradingOffer.buyerZid;
		voyage = 0; 
		createdAt = tradingOffer.createdAt;
		autoBuy = tradingOffer.autoBuy;
		autobuyTime = tradingOffer.autobuyTime;
		errorType = tradingOffer.errorType;
		allianceOnly = tradingOffer.allianceOnly;
		tradeState = tradingOffer.state;

		rank = tradingOffer.rank;

		// CREATED and ACTIVE map to available, CLOSED maps to sold, and any other state maps to
		// deleted.
		switch(tradingOffer.state)
		{
		case TradingOffer.State.CREATED:
		case TradingOffer.State.ACTIVE:
			status = STATUS_AVALIABLE;
			break;
		case TradingOffer.State.CLOSED:
			status = STATUS_SOLD;
			break;
		default:
			status = STATUS_DELETED;
			break;
		}
	}

	public static SeafarerOffer Load (string id, Dictionary<string, object> dict, Dictionary<string, object> extra)
	{
		var offer = new SeafarerOffer ();
		// Missing keys take defaults: the passed id, quantity 1, price 1, costItem "coin", seller
		// and buyer "0". Any exception during reading makes the method return null instead of a
		// partly filled offer.
		try {
			offer.id = dict.GetOrDefault ("id", id);
			offer.itemId = dict.GetOrDefault ("item", (string)null);
			offer.amount = dict.GetOrDefault ("quantity", 1);
			offer.price = dict.GetOrDefault ("cost_per_each", 1);
			offer.costItem = dict.GetOrDefault ("costItem", "coin");
			offer.status = dict.GetOrDefault ("status", (string)null);
			offer.seller = dict.GetOrDefault ("seller", "0");
			offer.buyer = dict.GetOrDefault ("buyer", "0");
			offer.voyage = dict.GetOrDefault ("voyage", 0);
			offer.autoBuy = dict.ContainsKey ("autobuy");
			offer.createdAt = dict.GetOrDefault ("created_at", 0L); //real pervasive time
			offer.autobuyTime = dict.GetOrDefault ("autobuy_seconds", 0);
			offer.errorType = dict.GetOrDefault ("errorType", string.Empty);
			offer.tradeState = (TradingOffer.State)dict.GetOrDefault("tradeState", 0);
			// alliance_only is read from the separate extra dictionary, not from dict.
			offer.allianceOnly = extra.GetOrDefault ("alliance_only", false);
		} catch {
			offer = null;
		}
		return offer;
	}
}
