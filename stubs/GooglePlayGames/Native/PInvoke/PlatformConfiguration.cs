// Stands in for PlatformConfiguration of the Google Play Games plugin for Unity (only named in IClientImpl).
namespace GooglePlayGames.Native.PInvoke
{
	/// <summary>
	/// The native Play Games client's settings for one platform.
	/// </summary>
	public class PlatformConfiguration
	{
	}
}
