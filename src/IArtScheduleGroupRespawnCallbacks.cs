/// <summary>
/// ArtSchedule group respawn callbacks
/// These callbacks are completely optional as ArtScheduleGroup is intended to be as standalone as possible
/// This may be useful though for some cases when you want some logic to run for a respawn using ArtScheduleGroup that is no direct to do with the ArtSchedule
/// </summary>
public interface IArtScheduleGroupRespawnCallbacks
{
	/// <summary>
	/// This callback allows you to decide whether despawn is allowed in a particular circumstance
	/// Defaults to true and is even if there is no callback
	/// </summary>
	/// <returns>Whether despawn is allowed at this time, false if not</returns>
	bool AllowDespawn();
}
