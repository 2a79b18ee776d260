namespace Legacy.Wellezo.Dravalin
{
	public static class WellezoDebug
	{
		/// <summary>
		/// Whether the SDK writes its debug messages (DLog).
		/// </summary>
		public static bool showDebugMessages = false;
	}
}
