/// <summary>
/// A running art schedule: its game data, when it ends, a forced on/off state set by the game's
/// actions, and the respawn group of the entities it placed.
/// </summary>
public class ArtSchedule
{
	public string id { get; private set; }

	public ProtoArtSchedule Data { get; private set; }

	/// <summary>
	/// When the schedule ends, in the game's timestamp seconds.
	/// </summary>
	public long endTime { get; set; }

	/// <summary>
	/// When set, OverrideState decides whether the schedule is on, whatever its requirements say.
	/// </summary>
	public bool IsOverrideState { get; set; }

	public bool OverrideState { get; set; }

	public ArtScheduleRespawnGroup RespawnGroup { get; set; }

	public ArtSchedule(ProtoArtSchedule data)
	{
		Data = data;
		id = data == null ? null : data.id;
	}
}
