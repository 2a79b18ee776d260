namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// Event types of reminder push notifications.
	/// </summary>
	public static class PushNotificationCategory
	{
		public const int REMIND_R3X_SUNSHINE = 2;
	}
}
