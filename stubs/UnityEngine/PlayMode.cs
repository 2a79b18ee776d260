// Stands in for the Unity engine's PlayMode: which other animations playing an animation stops.
namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer,
		StopAll
	}
}
