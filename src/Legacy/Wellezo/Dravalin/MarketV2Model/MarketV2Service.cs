/*
 * Defines the lifecycle states of a market item and the numeric error codes that market operations
 * report. Neither enum has behaviour of its own. The states follow an item from creation through
 * opening, closing, adjudication and reward. The error codes are grouped by the operation that
 * raises them, so the leading digits of a code identify that operation.
 */
namespace Legacy.Wellezo.Dravalin.MarketV2Model
{
	/// <summary>
	/// Each state has an explicit integer, so the numbers stay fixed if members are reordered;
	/// UNKNOWN is -1, outside the 0 to 6 lifecycle range.
	/// </summary>
	public enum MarketV2ItemState {
		UNKNOWN = -1,
		CANCELLED   = 0, // closed without opening
		CREATED     = 1, // not yet opened for ranking
		ACTIVE      = 2, // open for ranking
		CLOSED      = 3, // closed before winners can claim
		RESERVED    = 4, // claims being adjudicated
		CLAIMED     = 5, // claimed, reward delivery pending
		REWARDED    = 6  // claimed and rewarded
	}

	/// <summary>
	/// Codes sit in blocks: 2000 for an unknown market or style, 2100 for creation, 2200 for
	/// buying, steps of ten from 2300 to 2380 for fetch through cancel, 2400 and 2420 for rank and
	/// unrank, and 2500 and 2520 for watch and follow.
	/// </summary>
	public enum MarketV2ErrorCode {
		UNKNOWN_MARKET              = 2000,
		UNKNOWN_STYLE               = 2001,

		/// <summary>
		/// Creation checks five settings (quantity, purchase, rank, span and duration), and each
		/// reports the same four outcomes: disabled, below minimum, above maximum, or no value
		/// given.
		/// </summary>
		CREATE_REJECT_EXISTS        = 2100,
		CREATE_NO_STYLE             = 2101,
		CREATE_NO_ENTITY            = 2102,
		CREATE_QTY_DISABLED         = 2103,
		CREATE_QTY_BELOW_MIN        = 2104,
		CREATE_QTY_ABOVE_MAX        = 2105,
		CREATE_QTY_NO_AMOUNT        = 2106,
		CREATE_PURCHASE_DISABLED    = 2107,
		CREATE_PURCHASE_BELOW_MIN   = 2108,
		CREATE_PURCHASE_ABOVE_MAX   = 2109,
		CREATE_PURCHASE_NO_PRICE    = 2110,
		CREATE_RANK_DISABLED        = 2111,
		CREATE_RANK_BELOW_MIN       = 2112,
		CREATE_RANK_ABOVE_MAX       = 2113,
		CREATE_RANK_NO_AMOUNT       = 2114,
		CREATE_SPAN_DISABLED        = 2115,
		CREATE_SPAN_BELOW_MIN       = 2116,
		CREATE_SPAN_ABOVE_MAX       = 2117,
		CREATE_SPAN_NO_TIME         = 2118,
		CREATE_DURATION_DISABLED    = 2119,
		CREATE_DURATION_BELOW_MIN   = 2120,
		CREATE_DURATION_ABOVE_MAX   = 2121,
		CREATE_DURATION_NO_TIME     = 2122,
		CREATE_MARKET_ID_INVALID    = 2123,

		BUY_ON_OWNED                = 2200,
		BUY_AFTER_END               = 2201,
		BUY_AFTER_CLOSED            = 2202,
		BUY_UNKNOWN_CODE            = 2203,
		BUY_CLOSED                  = 2204,

		FETCH_UNKNOWN_VIEW          = 2300,
		FETCH_NO_COUNT              = 2301,

		DELETE_NO_ROUND             = 2310,
		DELETE_NOT_OWNED            = 2311,
		DELETE_NOT_CLAIMED          = 2312,

		CLOSE_NOT_ACTIVE            = 2320,
		CLOSE_NOT_OWNED             = 2321,
		CLOSE_UNKNOWN_CODE          = 2322,

		RESERVE_NOT_CLOSED          = 2330,
		RESERVE_UNKNOWN_CODE        = 2331,

		RELEASE_NOT_RESERVED        = 2340,
		RELEASE_UNKNOWN_CODE        = 2341,

		CLAIM_NOT_CLOSED            = 2350,
		CLAIM_NOT_WON               = 2351,
		CLAIM_FOR_NO_PLAYER         = 2352,
		CLAIM_FOR_NO_PRICE          = 2353,
		CLAIM_UNKNOWN_CODE          = 2354,

		REWARD_NOT_CLAIMED          = 2360,
		REWARD_NOT_OWNED            = 2361,
		REWARD_UNKNOWN_CODE         = 2362,

		REFRESH_UNKNOWN_CODE        = 2370,
		REFRESH_NOOP                = 2371,
		REFRESH_UNRANKED            = 2372,
		REFRESH_CLOSED              = 2373,

		CANCEL_NOT_ACTIVE           = 2380,
		CANCEL_NOT_OWNED            = 2381,
		CANCEL_UNKNOWN_CODE         = 2382,

		/// <summary>
		/// Ranking repeats the rank and span checks of creation under its own codes.
		/// </summary>
		RANK_NOT_ACTIVE             = 2400,
		RANK_NOT_OWNED              = 2401,
		RANK_RANK_DISABLED          = 2402,
		RANK_RANK_BELOW_MIN         = 2403,
		RANK_RANK_ABOVE_MAX         = 2404,
		RANK_RANK_NO_AMOUNT         = 2405,
		RANK_SPAN_DISABLED          = 2406,
		RANK_SPAN_BELOW_MIN         = 2407,
		RANK_SPAN_ABOVE_MAX         = 2408,
		RANK_SPAN_NO_TIME           = 2409,
		RANK_UNKNOWN_CODE           = 2410,

		UNRANK_NOOP                 = 2420,
		UNRANK_NO_START             = 2421,
		UNRANK_UNKNOWN_CODE         = 2422,

		WATCH_TOO_MANY              = 2500,
		WATCH_UNKNOWN_CODE          = 2501,

		FOLLOW_TOO_MANY             = 2520,
		FOLLOW_UNKNOWN_CODE         = 2521,

		/// <summary>
		/// UNKNOWN and OFFLINE take 2522 and 2523, the numbers straight after the follow block.
		/// </summary>
		UNKNOWN                     = 2522,
		OFFLINE                     = 2523
	}
}
