// Stands in for the Unity engine: the platform the game runs on (here: a Linux player).
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		LinuxPlayer = 13
	}
}
