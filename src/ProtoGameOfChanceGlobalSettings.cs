/*
 * Holds the global game of chance settings as a ProtoData subtype under tag 251. It contains
 * leaderboard search ranges, special items keyed by name, and credit packages whose price maps
 * item ids to amounts.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoDerivedFromData(251, typeof(ProtoData))]
[ProtoContract]
public class ProtoGameOfChanceGlobalSettings : ProtoData
{
	/// <summary>
	/// The id string under which this single settings record is stored.
	/// </summary>
	public const string GLOBAL_SETTINGS_PROTO_ID = "game_of_chance_global_settings";

	[ProtoMember(1, IsRequired = false)]
	public List<Range> leaderboardSearchRanges;

	[ProtoMember(2, IsRequired = true)]
	public Dictionary<string, SpecialItem> specialItems;

	[ProtoMember(3, IsRequired = true)]
	public List<CreditPackage> creditPackages;

	[ProtoContract]
	public class Range
	{
		[ProtoMember(1, IsRequired = true)]
		public float min;

		[ProtoMember(2, IsRequired = true)]
		public float max;

		/// <summary>
		/// Each private Fields enum repeats the ProtoMember tag numbers of its class, with LAST set
		/// one above the highest tag.
		/// </summary>
		private enum Fields
		{
			MIN = 1,
			MAX = 2,
			LAST = 3,
		}
	}

	[ProtoContract]
	public class SpecialItem
	{
		[ProtoMember(1, IsRequired = true)]
		public int minRequiredAmount;

		[ProtoMember(2, IsRequired = true)]
		public int leaderboardItemValue;

		private enum Fields
		{
			MIN_AMOUNT_TO_BE_SPECIAL = 1,
			LEADERBOARD_ITEM_VALUE = 2,
			LAST = 3,
		}
	}

	[ProtoContract]
	public class CreditPackage
	{
		/// <summary>
		/// Price is a map from string keys to int amounts, and it is required, as is creditAmount.
		/// </summary>
		[ProtoMember(1, IsRequired = true)]
		public Dictionary<string, int> price;

		[ProtoMember(2, IsRequired = true)]
		public int creditAmount;

		private enum Fields
		{
			PRICE = 1,
			CREDIT_AMOUNT = 2,
			LAST = 3,
		}
	}

	private enum Fields
	{
		LEADERBOARD_SEARCH_RANGES = 1,
		SPECIAL_ITEMS = 2,
		CREDIT_PACKAGES = 3,
		LAST = 4,
	}
}
