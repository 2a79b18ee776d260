// Stands in for EndpointDetails of the Google Play Games plugin for Unity (only named in IDiscoveryListener).
namespace GooglePlayGames.BasicApi.Nearby
{
	/// <summary>
	/// A nearby device found by discovery.
	/// </summary>
	public struct EndpointDetails
	{
	}
}
