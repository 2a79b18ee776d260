/// <summary>
/// This interface should be implemented by any class that wants to be an ArtSchedule
/// </summary>
public interface IArtSchedule
{
	/// <summary>
	/// isReactivating tells Activate whether this is a repeat activation.
	/// </summary>
	void Activate(ArtSchedule artSchedule, bool isReactivating);
	void Deactivate(ArtSchedule artSchedule);
	void Cleanup(ArtSchedule artSchedule);
	bool AllowDespawn(ArtSchedule artSchedule);
}
