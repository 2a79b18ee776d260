// Stands in for the Unity engine: keeps a UnityWebRequest's response body in memory.
namespace UnityEngine.Networking
{
	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}
}
