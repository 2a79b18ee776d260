// Stands in for the Unity engine's AnimationCurve: a curve through keys, evaluated for real as a
// cubic Hermite spline between neighbouring keys (each key's out slope to the next key's in
// slope), and held at the first and last key's value outside them.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		[SerializeField]
		Keyframe[] m_keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		/// <summary>The keys, in time order.</summary>
		internal Keyframe[] keys
		{
			get { return (Keyframe[])m_keys.Clone(); }
			set
			{
				m_keys = value != null ? (Keyframe[])value.Clone() : new Keyframe[0];
				Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public float Evaluate(float time)
		{
			if (m_keys.Length == 0)
			{
				return 0f;
			}
			if (time <= m_keys[0].time)
			{
				return m_keys[0].value;
			}
			int last = m_keys.Length - 1;
			if (time >= m_keys[last].time)
			{
				return m_keys[last].value;
			}
			int i = 0;
			while (time >= m_keys[i + 1].time)
			{
				i++;
			}
			Keyframe k0 = m_keys[i];
			Keyframe k1 = m_keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}
