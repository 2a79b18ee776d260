// Stands in for the Unity engine's Touch: one finger on the screen (see Input; there are none).
namespace UnityEngine
{
	public struct Touch
	{
		public TouchPhase phase { get; set; }

		public Vector2 deltaPosition { get; set; }
	}
}
