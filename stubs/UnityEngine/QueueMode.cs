// Stands in for the Unity engine's QueueMode: when a queued animation starts.
namespace UnityEngine
{
	public enum QueueMode
	{
		CompleteOthers,
		PlayNow
	}
}
