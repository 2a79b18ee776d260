// Stands in for the Unity engine's TouchPhase: what a finger on the screen did this frame.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}
}
