// Stands in for the Unity engine's Keyframe: one key of an AnimationCurve (time, value and the
// slopes in and out of it).
namespace UnityEngine
{
	public struct Keyframe
	{
		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		internal Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}

		internal float time { get; set; }

		internal float value { get; set; }

		internal float inTangent { get; set; }

		internal float outTangent { get; set; }
	}
}
