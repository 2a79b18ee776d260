/*
 * Models one trading offer and its lifecycle state. An offer is built locally for a new listing
 * (CreateOffer with arguments, or CreateReverseOffer), or rebuilt from a server dictionary
 * (CreateOffer(id, dict) or the static Load). Save turns the offer into a payload with top-level
 * purchase, rank and span keys and a nested entity dictionary. Load reads the same keys back, and
 * any key that is missing leaves the field's current value in place. The State enum drives the Is*
 * status properties, and times use the clock of SVTime.CurrentUnix.
 */
using System.Collections.Generic;

public class TradingOffer
{
	private const string ZRT_OFFER_TTL = "Auction_Offer_TTL";

	/// <summary>
	/// CreateOffer adds the literal 10800 itself, so changing this constant alone does not change
	/// the advertise window.
	/// </summary>
	public const int DEFAULT_ADVERTISE_TIME = 10800;

	private int _level = 1;

	private int _rank = 1;

	private bool _allianceOnly;

	/// <summary>
	/// When this is non-empty the offer counts as a reverse auction, and Save writes it under
	/// reverseData.
	/// </summary>
	public string _reverseAuctionData;

	private bool _autoBuy;

	/// <summary>
	/// If this is non-zero, Save sends it as span in place of the runtime TTL.
	/// </summary>
	private int _spanOverride;

	private int _autobuyTime;

	public string _errorType;

	private string _id;

	private string _itemId;

	private long _amount;

	private string _costItem;

	private int _price;

	private State _state;

	private string _seller;

	private string _buyer;

	private long _createdAt;

	private long _advertiseEndTime;

	private List<string> _tags;

	private long _segment;

	private bool _watched;

	public bool allianceOnly => _allianceOnly;

	public bool IsReverseAuction => !string.IsNullOrEmpty(_reverseAuctionData);

	public bool autoBuy => _autoBuy;

	public int autobuyTime
	{
		get
		{
			return _autobuyTime;
		}
		set
		{
			_autobuyTime = value;
		}
	}

	public string errorType
	{
		get
		{
			return _errorType;
		}
		set
		{
			_errorType = value;
		}
	}

	public string id
	{
		get
		{
			return _id;
		}
		set
		{
			_id = value;
		}
	}

	public string itemId => _itemId;

	public string costItem => _costItem;

	/// <summary>
	/// The value is stored as a long but the getter casts it to int, so values beyond the int range
	/// do not come back as stored.
	/// </summary>
	public int amount
	{
		get
		{
			return (int)_amount;
		}
		set
		{
			_amount = value;
		}
	}

	public int price => _price;

	public int rank => _rank;

	public int level => _level;

	public State state
	{
		get
		{
			return _state;
		}
		set
		{
			_state = value;
		}
	}

	public string sellerZid => _seller;

	public string buyerZid
	{
		get
		{
			return _buyer;
		}
		set
		{
			_buyer = value;
		}
	}

	public long createdAt
	{
		get
		{
			return _createdAt;
		}
		set
		{
			_createdAt = value;
		}
	}

	public long advertiseEndTime
	{
		get
		{
			return _advertiseEndTime;
		}
		set
		{
			_advertiseEndTime = value;
		}
	}

	public bool watched
	{
		get
		{
			return _watched;
		}
		set
		{
			_watched = value;
		}
	}

	public bool IsPurchased => _state == State.CLOSED;

	/// <summary>
	/// CreateOffer stores 0 for offers that are not advertised, so for them this is false at any
	/// positive current time.
	/// </summary>
	public bool IsAdvertised => _advertiseEndTime > SVTime.CurrentUnix();

	/// <summary>
	/// True only for a CLOSED offer whose buyer id equals its seller id.
	/// </summary>
	public bool IsAutoBought => IsPurchased && buyerZid == sellerZid;

	/// <summary>
	/// Both CREATED and ACTIVE count as active. Every other state returns false.
	/// </summary>
	public bool IsActive
	{
		get
		{
			if (_state != State.ACTIVE)
			{
				return _state == State.CREATED;
			}
			return true;
		}
	}

	public bool IsRewarded => _state == State.REWARDED;

	public bool IsDeleted => _state == State.CANCELED;

	/// <summary>
	/// The constructor is private, so instances come only from the factory methods and Load.
	/// </summary>
	private TradingOffer()
	{
	}

	public override string ToString()
	{
		// Only four arguments are passed and "(@4)" is literal text, so an offer prints like "a1 :
		// wood 5 @ 20 (@4)".
		return string.Format("{0} : {1} {2} @ {3} (@4)", _id, itemId, amount, price);
	}

	/// <summary>
	/// The id is set before Load, so a marketId key in dict replaces it.
	/// </summary>
	public static TradingOffer CreateOffer(string id, Dictionary<string, object> dict)
	{
		TradingOffer tradingOffer = new TradingOffer();
		tradingOffer._id = id;
		tradingOffer.Load(dict);
		return tradingOffer;
	}

	/// <summary>
	/// Builds a new local listing in state CREATED. The seller is the current player, the buyer is
	/// empty and createdAt is the current time.
	/// </summary>
	public static TradingOffer CreateOffer(string offerId, string itemId, List<string> tags, int amount, int price, string costItem, bool allianceOnly, bool advertised, bool autoBuy, int autoBuyTime, int segment)
	{
		TradingOffer tradingOffer = new TradingOffer();
		tradingOffer._id = offerId;
		tradingOffer._itemId = itemId;
		tradingOffer._amount = amount;
		tradingOffer._price = price;
		tradingOffer._state = State.CREATED;
		tradingOffer._seller = TradingService.PlayerId;
		tradingOffer._buyer = string.Empty;
		tradingOffer._createdAt = SVTime.CurrentUnix();
		tradingOffer._tags = tags;
		// For example, an advertised offer created at 1000 gets an end of 11800. An offer that is
		// not advertised gets 0.
		tradingOffer._advertiseEndTime = ((!advertised) ? 0 : (tradingOffer._createdAt + 10800));
		tradingOffer._autoBuy = autoBuy;
		tradingOffer._autobuyTime = autoBuyTime;
		tradingOffer._segment = segment;
		tradingOffer._allianceOnly = allianceOnly;
		tradingOffer._costItem = costItem;
		// Level comes from the item's levelUnlock when the item is found. Otherwise it keeps its
		// default of 1.
		if (itemId.IsNotNullOrEmpty())
		{
			ProtoInventoryItem dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
			if (dataByTypeAndId != null)
			{
				tradingOffer._level = dataByTypeAndId.levelUnlock;
			}
		}
		return tradingOffer;
	}

	public void SetSpanOverride(int spanOverride)
	{
		_spanOverride = spanOverride;
	}

	/// <summary>
	/// A reverse offer stores expires as advertiseEndTime and has a price of 0. Tags, segment and
	/// level are left at their defaults.
	/// </summary>
	public static TradingOffer CreateReverseOffer(string offerId, long expires, string itemId, int amount, string reverseData, bool allianceOnly, int spanOverride)
	{
		return new TradingOffer
		{
			_id = offerId,
			_advertiseEndTime = expires,
			_itemId = itemId,
			_amount = amount,
			_price = 0,
			_state = State.CREATED,
			_seller = TradingService.PlayerId,
			_buyer = string.Empty,
			_createdAt = SVTime.CurrentUnix(),
			_autoBuy = false,
			_allianceOnly = allianceOnly,
			_reverseAuctionData = reverseData,
			_spanOverride = spanOverride
		};
	}

	public const string ID_KEY = "marketId";

	public const string OWNER_ID_KEY = "ownerId";

	public const string ADVERTISED_KEY = "rank";

	private const string BUYER_ID_KEY = "buyerId";

	private const string STATE_KEY = "state";

	private const string PURCHASE_KEY = "purchase";

	private const string ENTITY_PRICE_KEY = "price";

	private const string ENTITY_LEVEL_KEY = "level";

	private const string BUY_PRICE_KEY = "buyPrice";

	private const string CREATE_TIME_KEY = "startTime";

	private const string AUTO_TIME_KEY = "endTime";

	private const string ENTITY_TAGS_KEY = "tags";

	private const string ENTITY_SEGMENT_KEY = "segment";

	private const string ENTITY_ITEM_ID_KEY = "item";

	private const string ENTITY_ALLIANCE_ONLY_KEY = "allianceOnly";

	private const string ENTITY_REVERSE_DATA_KEY = "reverseData";

	private const string ENTITY_COST_ITEM_KEY = "costItem";

	private const string ADVERTISED_END_KEY = "rankEndTime";

	private const string ADVERTISED_DURATION_KEY = "span";

	private const string ENTITY_DICT_KEY = "entity";

	private const string ENTITY_AMOUNT_KEY = "amount";

	private const string ENTITY_AUTO_BUY_KEY = "autoBuy";

	private const string WATCHED_KEY = "watched";

	/// <summary>
	/// Id, seller, buyer, state and times are not written. Rank is always 1, and span is the
	/// override or the Auction_Offer_TTL runtime value (default 604800).
	/// </summary>
	public Dictionary<string, object> Save()
	{
		Dictionary<string, object> payload = new Dictionary<string, object>();
		payload.Add("purchase", _price);
		_ = SVTime.CurrentUnix();
		payload.Add("rank", 1);
		payload.Add("span", (_spanOverride != 0) ? _spanOverride : SVZRuntime.GetOrDefault("Auction_Offer_TTL", 604800));
		Dictionary<string, object> entity = new Dictionary<string, object>();
		payload.Add("entity", entity);
		entity.Add("item", _itemId);
		entity.Add("price", _price);
		entity.Add("level", _level);
		entity.Add("segment", _segment);
		entity.Add("amount", _amount);
		entity.Add("allianceOnly", _allianceOnly);
		entity.Add("costItem", _costItem);
		entity.Add("autoBuy", _autoBuy);
		if (!string.IsNullOrEmpty(_reverseAuctionData))
		{
			entity.Add("reverseData", _reverseAuctionData);
		}
		// A null tag list is sent as an empty list, so the tags key is always present.
		entity.Add("tags", (_tags != null) ? _tags : new List<string>());
		return payload;
	}

	/// <summary>
	/// Any exception while loading returns null, so callers never get a partly filled offer.
	/// </summary>
	public static TradingOffer Load(string id, Dictionary<string, object> dict)
	{
		TradingOffer tradingOffer = new TradingOffer();
		try
		{
			tradingOffer.id = id;
			tradingOffer.Load(dict);
			return tradingOffer;
		}
		catch
		{
			return null;
		}
	}

	public void Load(Dictionary<string, object> dict)
	{
		// Each read passes the current field as its default, so calling Load on an existing offer
		// applies only the keys present.
		_id = dict.GetOrDefault("marketId", _id);
		_seller = dict.GetOrDefault("ownerId", _seller);
		_buyer = dict.GetOrDefault("buyerId", _buyer);
		_state = (State)dict.GetOrDefault("state", (int)_state);
		_createdAt = dict.GetOrDefault("startTime", _createdAt);
		_autobuyTime = dict.GetOrDefault("endTime", _autobuyTime);
		_rank = dict.GetOrDefault("rank", _rank);
		_price = dict.GetOrDefault("purchase", _price);
		// buyPrice is read after purchase, so it wins when both keys are present. An entity price,
		// if present, overrides both.
		_price = dict.GetOrDefault("buyPrice", _price);
		_watched = dict.GetOrDefault("watched", _watched);
		_advertiseEndTime = dict.GetOrDefault("rankEndTime", _advertiseEndTime);
		object value = null;
		if (dict.TryGetValue("entity", out value))
		{
			Dictionary<string, object> dictionary = null;
			dictionary = value as Dictionary<string, object>;
			// Unlike the other fields, tags gets no fallback to its current value.
			_tags = dictionary.GetList<string>("tags");
			_segment = dictionary.GetOrDefault("segment", _segment);
			_itemId = dictionary.GetOrDefault("item", _itemId);
			_level = dictionary.GetOrDefault("level", _level);
			_amount = dictionary.GetOrDefault("amount", _amount);
			_price = dictionary.GetOrDefault("price", _price);
			_costItem = dictionary.GetOrDefault("costItem", _costItem);
			_allianceOnly = dictionary.GetOrDefault("allianceOnly", _allianceOnly);
			_autoBuy = dictionary.GetOrDefault("autoBuy", _autoBuy);
			// reverseData is read only when the key exists, so an earlier value is kept otherwise.
			if (dictionary.ContainsKey("reverseData"))
			{
				_reverseAuctionData = dictionary.GetOrDefault("reverseData", _reverseAuctionData);
			}
		}
	}

	/// <summary>
	/// Sets the buyer and the state together, for example to record who bought a CLOSED offer.
	/// </summary>
	public void UpdateState(string buyerId, State state)
	{
		_buyer = buyerId;
		_state = state;
	}

	public void setSeller(string seller)
	{
		_seller = seller;
	}

	/// <summary>
	/// Load casts the integer under the state key to these values, so the numbers must match the
	/// server's encoding.
	/// </summary>
	public enum State
	{
		CANCELED = 0,
		CREATED = 1,
		ACTIVE = 2,
		CLOSED = 3,
		RESERVED = 4,
		CLAIMED = 5,
		REWARDED = 6
	}
}
