namespace TrinityProject.Notifications
{
	/// <summary>
	/// The kinds of local notification the farm schedules; a kind is passed as the tier of its
	/// batch, so the first kinds take the first tier floors.
	/// </summary>
	public enum NotificationTypes
	{
		ADVENTURE_READY = 0,
	}
}
