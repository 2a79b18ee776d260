/*
 * Represents a leaderboard member built from server player data, whose Extra JSON string supplies
 * name, level, picture, guild and three boost ids. GetExtraDataPredicate builds that same JSON for
 * the local player, escaping each string field, so the keys it writes match those Setup reads.
 * Boost ids also round-trip through the base class's blob data under short keys.
 */
using System.Collections.Generic;

public class RealLeaderboardMember : BaseLeaderboardMember
{
	private string _name;
	private int _level;
	private string _picURL;
	private string _guildId;

	private const string NAME_KEY = "name";
	private const string LEVEL_KEY = "Level";
	private const string PIC_KEY = "Picture";
	private const string GUILD_KEY = "Guild";

	/// <summary>
	/// These short keys are used only for blob save and restore; the Extra JSON uses the longer
	/// *_KEY names.
	/// </summary>
	public const string MEMBER_DATA_BOOST = "b";
	public const string MEMBER_DATA_BOOST2 = "b2";
	public const string MEMBER_DATA_BOOST3 = "b3";

	private const string BOOST_KEY = "BoostId";
	private const string BOOST2_KEY = "BoostId2";
	private const string BOOST3_KEY = "BoostId3";

	/// <summary>
	/// String placeholders (farm name, picture URL, guild id and boost ids) are JSON-escaped
	/// before insertion. Level is unquoted and is read
	/// back as a number.
	/// </summary>
	private const string EXTRA_DATA_FORMAT = "{{\"name\":\"{0}\",\"Level\":{1},\"Picture\":\"{2}\",\"Guild\":\"{3}\",\"BoostId\":\"{4}\",\"BoostId2\":\"{5}\",\"BoostId3\":\"{6}\"}}";

	public string BoostId { get; set; }
	public string BoostId2 { get; set; }
	public string BoostId3 { get; set; }

	public RealLeaderboardMember() : base()
	{
	}

	public RealLeaderboardMember(string playerId) : base(playerId)
	{
	}

	/// <summary>
	/// The base receives only the player id; every other field comes from Setup parsing Extra.
	/// </summary>
	public RealLeaderboardMember(Legacy.Wellezo.Dravalin.LeaderboardsV2Model.LeaderboardPlayerData data) : base(data.PlayerId)
	{
		Setup(data);
	}

	public RealLeaderboardMember(RealLeaderboardMember member) : base(member)
	{
		_name = member._name;
		_level = member._level;
		_picURL = member._picURL;
		_guildId = member._guildId;
		BoostId = member.BoostId;
		BoostId2 = member.BoostId2;
		BoostId3 = member.BoostId3;
	}

	public void Setup(Legacy.Wellezo.Dravalin.LeaderboardsV2Model.LeaderboardPlayerData data)
	{
		// A null Extra, or a key missing from it, keeps the field's current value, because each
		// current value is passed as the default.
		if (data.Extra != null)
		{
			var dict = (Dictionary<string, object>)Legacy.Wellezo.Dravalin.ZMiniJSON.Json.Deserialize(data.Extra);
			if (dict != null)
			{
				_name = dict.GetOrDefault(NAME_KEY, _name);
				_level = dict.GetOrDefault(LEVEL_KEY, _level);
				_picURL = dict.GetOrDefault(PIC_KEY, _picURL);
				_guildId = dict.GetOrDefault(GUILD_KEY, _guildId);
				BoostId = dict.GetOrDefault(BOOST_KEY, BoostId);
				BoostId2 = dict.GetOrDefault(BOOST2_KEY, BoostId2);
				BoostId3 = dict.GetOrDefault(BOOST3_KEY, BoostId3);
			}
		}
	}

	public override string GetDisplayName()
	{
		return _name;
	}

	public override string GetPlayerImage()
	{
		// Always null, so this type never supplies its own image.
		return null;
	}

	public override BlobSaveDictionary GetBlobDataToSave()
	{
		var dict = base.GetBlobDataToSave();
		dict.Add(MEMBER_DATA_BOOST, BoostId);
		dict.Add(MEMBER_DATA_BOOST2, BoostId2);
		dict.Add(MEMBER_DATA_BOOST3, BoostId3);
		return dict;
	}

	public override void RestoreFromBlobData(Dictionary<string, object> ht)
	{
		base.RestoreFromBlobData(ht);
		// A missing boost key becomes an empty string, unlike Setup, which keeps the previous
		// value.
		BoostId = ht.GetOrDefault(MEMBER_DATA_BOOST, string.Empty);
		BoostId2 = ht.GetOrDefault(MEMBER_DATA_BOOST2, string.Empty);
		BoostId3 = ht.GetOrDefault(MEMBER_DATA_BOOST3, string.Empty);
	}

	public static string GetExtraDataPredicate()
	{
		// Returns null when any manager it reads from is missing, so callers must handle a null
		// result.
		if (SocialManager.Instance == null || SVLevelManager.Instance == null || BoostManager.Instance == null || InventoryHelper.Currency == null)
		{
			return null;
		}

		// Indexes 0 to 2 are read, so GetPlayerBoosts must return at least three entries or
		// indexing throws.
		var boosts = PlayerLeaderboardMember.GetPlayerBoosts();

		return string.Format(EXTRA_DATA_FORMAT,
			EscapeJson(SocialManager.Instance.FarmName),
			SVLevelManager.Instance.Level,
			EscapeJson(Legacy.Wellezo.Dravalin.WellezoMiSocial.PictureURL),
			EscapeJson(AllianceManager.InAlliance ? AllianceManager.CurrentAlliance.Id : string.Empty),
			EscapeJson(boosts[0]),
			EscapeJson(boosts[1]),
			EscapeJson(boosts[2]));
	}

	/// <summary>
	/// A null value gives an empty string. Otherwise the value is serialized as a JSON string
	/// literal and its outer quotes are cut off. For example, a"b becomes "a\"b", which is returned
	/// as a\"b, ready to sit inside the quotes in EXTRA_DATA_FORMAT.
	/// </summary>
	internal static string EscapeJson(object value)
	{
		if (value == null)
		{
			return string.Empty;
		}
		// The project's JSON writer escapes the text; the format around it holds the quotes.
		string quoted = Wellezo.Core.JsonUtil.Json.Serialize(value.ToString());
		return quoted.Substring(1, quoted.Length - 2);
	}
}
