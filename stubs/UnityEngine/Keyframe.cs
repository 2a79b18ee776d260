// Stands in for the Unity engine's Keyframe: one key of an AnimationCurve (time, value and the
// slopes in and out of it).
namespace UnityEngine
{
	public struct Keyframe
	{
		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}

		public float time { get; set; }

		public float value { get; set; }

		public float inTangent { get; set; }

		public float outTangent { get; set; }
	}
}
