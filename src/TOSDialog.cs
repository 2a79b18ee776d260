using UnityEngine;

/// <summary>
/// The terms-of-service notice. It is due while the player has not acknowledged the latest
/// version; the acknowledged version is kept on the device.
/// </summary>
public class TOSDialog : SVDialog
{
	private const string HIGHEST_ACKED_VERSION_KEY = "TOSHighestAckedVersion";

	/// <summary>
	/// The version of the terms this build ships.
	/// </summary>
	public static int latestVersion = 1;

	public static int highestAckedVersion
	{
		get
		{
			return PlayerPrefs.GetInt(HIGHEST_ACKED_VERSION_KEY, 0);
		}
		set
		{
			PlayerPrefs.SetInt(HIGHEST_ACKED_VERSION_KEY, value);
			PlayerPrefs.Save();
		}
	}

	public static bool ShouldShowTOS()
	{
		return highestAckedVersion < latestVersion;
	}
}
