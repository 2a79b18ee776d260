// Stands in for the Unity engine's Keyframe: one key of an AnimationCurve (time, value and the
// slopes in and out of it).
namespace UnityEngine
{
	public struct Keyframe
	{
		internal float time;
		internal float value;
		internal float inTangent;
		internal float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}
	}
}
