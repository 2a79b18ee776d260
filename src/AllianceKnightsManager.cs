/// <summary>
/// Knights and farmhands that alliance members (or the game, for a free knight) send to visit the
/// player's farm: how long a visit lasts, and whether a spawn is under way.
/// </summary>
public static class AllianceKnightsManager
{
	/// <summary>
	/// The setting that holds a visit's length in seconds.
	/// </summary>
	public const string KnightVisitDurationSetting = "KnightVisitDurationSeconds";

	/// <summary>
	/// A visit's length when the game data has no setting: one day.
	/// </summary>
	public const int DefaultKnightVisitDurationSeconds = SVTime.SECONDS_PER_DAY;

	/// <summary>
	/// How long a visiting knight or farmhand stays, in seconds.
	/// </summary>
	public static long KnightVisitDurationSeconds
	{
		get { return PelneVexDatabase.GetSettingOrDefault(KnightVisitDurationSetting, DefaultKnightVisitDurationSeconds); }
	}

	/// <summary>
	/// True while a visiting farmhand is being spawned; visits wait until it is done.
	/// </summary>
	public static bool FarmHandSpawnInFlight { get; set; }
}
