namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// The SDK's log; it writes only while WellezoDebug.showDebugMessages is on.
	/// </summary>
	public static class DLog
	{
		public static void Log(string message)
		{
			if (WellezoDebug.showDebugMessages)
			{
				UnityEngine.Debug.Log(message);
			}
		}

		public static void LogWarning(string message)
		{
			if (WellezoDebug.showDebugMessages)
			{
				UnityEngine.Debug.LogWarning(message);
			}
		}
	}
}
