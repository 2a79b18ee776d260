/// <summary>
/// The entities an art schedule placed that come back together, and when they next come back.
/// </summary>
public class ArtScheduleRespawnGroup
{
	/// <summary>
	/// When the group next respawns, in the game's timestamp seconds.
	/// </summary>
	public long RespawnTimestamp { get; set; }

	public long GetRespawnTimestamp()
	{
		return RespawnTimestamp;
	}
}
