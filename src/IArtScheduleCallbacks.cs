/// <summary>
/// ArtSchedule callbacks
/// These callbacks are completely optional as ArtSchedule is intended to be as standalone as possible
/// This may be useful though for some cases when you want some logic to run on the activate and cleanup of an ArtSchedule that is no direct to do with the ArtSchedule
/// </summary>
public interface IArtScheduleCallbacks
{
	/// <summary>
	/// Sent when the ArtSchedule is activated
	/// </summary>
	/// <param name="artSchedule">The instance of the ArtSchedule that activated it</param>
	/// <param name="parameters">any parameters required for the receiver of the message</param>
	void ArtScheduleActivate(ArtSchedule artSchedule, params object[] parameters);
	
	/// <summary>
	/// Sent when the ArtSchedule is cleaned up
	/// </summary>
	void ArtScheduleCleanup();
}
