/*
 * Extension methods turn tracking enums into lowercase, underscore-separated strings, and
 * StringToGender parses a gender string back. Every StringValue switch falls back to string.Empty
 * for a value it does not list, such as an integer cast to the enum.
 */
namespace Wellezo.Dravalin.Services.Track
{
	// String conversions for the global track enumerations.
	public static class TrackEnums
	{
		public static string StringValue(this Gender gender)
		{
			switch (gender)
			{
			case Gender.Male: 			return "male";
			case Gender.Female: 		return "female";
			case Gender.Unknown: 		return "unknown";
			}
			// Reached for values outside the three cases, for example (Gender)7, which yields an
			// empty string rather than "unknown".
			return string.Empty;
		}

		/// <summary>
		/// Matching ignores case under the invariant culture, so "MALE" gives Male, while null,
		/// "unknown" or any other text falls through to Unknown; this makes all three StringValue
		/// outputs round-trip.
		/// </summary>
		public static Gender StringToGender(string value)
		{
			if (string.Equals(value, "male", System.StringComparison.InvariantCultureIgnoreCase))
			{
				return Gender.Male;
			}
			else if (string.Equals(value, "female", System.StringComparison.InvariantCultureIgnoreCase))
			{
				return Gender.Female;
			}
			return Gender.Unknown;
		}

		public static string StringValue(this NumFriendsMetric metric)
		{
			switch (metric)
			{
			case NumFriendsMetric.NumNeighbor: 				return "num_neighbor";
			case NumFriendsMetric.NumSnFriends: 			return "num_sn_friends";
			case NumFriendsMetric.NumFriendsWithApp: 		return "num_friends_with_app";
			case NumFriendsMetric.NumNonFriendNeighbors: 	return "num_non_friend_neighbors";
			}
			return string.Empty;
		}

		public static string StringValue(this PerfMetric metric)
		{
			switch (metric)
			{
			case PerfMetric.Api: 			return "api";
			case PerfMetric.Fps: 			return "fps";
			case PerfMetric.Bandwidth: 		return "bandwidth";
			case PerfMetric.MemUsage: 		return "mem_usage";
			case PerfMetric.Transition: 	return "transition";
			case PerfMetric.Request: 		return "request";
			case PerfMetric.Load: 			return "load";
			case PerfMetric.Error: 			return "error";
			case PerfMetric.Timing: 		return "timing";
			}
			return string.Empty;
		}

		/// <summary>
		/// Provider names map to lowercase ids with underscores, for example FbCredits to
		/// "fb_credits".
		/// </summary>
		public static string StringValue(this Provider provider)
		{
			switch (provider)
			{
			case Provider.Android:          return "android";
			case Provider.Att:              return "att";
			case Provider.FbCredits:        return "fb_credits";
			case Provider.GameCard:         return "game_card";
			case Provider.GlobalCollect:    return "global_collect";
			case Provider.Itunes:           return "itunes";
			case Provider.Offerpal:         return "offerpal";
			case Provider.Paymentech:       return "paymentech";
			case Provider.PaypalEco:        return "paypal_eco";
			case Provider.Sprint:           return "sprint";
			case Provider.Tmobile:          return "tmobile";
			}
			return string.Empty;
		}

		public static string StringValue(this GoodsType goodsType)
		{
			switch (goodsType)
			{
			case GoodsType.Consumable:			return "consumable";
			case GoodsType.Durable:				return "durable";
			}
			return string.Empty;
		}

		public static string StringValue(this GoodsSubtype goodsSubtype)
		{
			switch (goodsSubtype)
			{
			// GoodsSubtype.Null maps to the literal text "null", not to a null reference or an
			// empty string.
			case GoodsSubtype.Null:				return "null";
			case GoodsSubtype.Perpetual:		return "perpetual";
			}
			return string.Empty;
		}
	}
}
