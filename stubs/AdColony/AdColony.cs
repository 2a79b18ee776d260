// Stands in for AdColony of the AdColony SDK for Unity. There is no ad network here: it keeps its configuration and has no ad to show.
/// <summary>
/// The AdColony video ad network: Configure sets the app and its ad zones.
/// </summary>
public static class AdColony
{
	private static string appVersion;
	private static string appId;
	private static string[] zoneIds = new string[0];

	/// <summary>
	/// Sets the app version, the app id and the ad zones (copied).
	/// </summary>
	public static void Configure(string version, string id, params string[] zones)
	{
		appVersion = version;
		appId = id;
		zoneIds = zones == null ? new string[0] : (string[])zones.Clone();
	}
}
