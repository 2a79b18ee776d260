// Stands in for the Unity engine's RigidbodyInterpolation2D: how a 2D body's motion is smoothed between physics steps.
namespace UnityEngine
{
	public enum RigidbodyInterpolation2D
	{
		None
	}
}
