// Stands in for the Unity engine's Animator. No pose is applied here: an animator holds its
// controller, speed and parameters, and the state it was told to play; the time in that state
// runs on with the game clock (Time.time) times the speed. A state plays the controller's clip of
// the same name (one second when there is none).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		const string BaseLayerName = "Base Layer";

		// Replaced, never changed in place: a copy of this animator may share the dictionary.
		Dictionary<string, int> m_integers = new Dictionary<string, int>();
		int m_stateHash;
		float m_stateLength = 1f;
		float m_startNormalizedTime;
		float m_startTime;
		float m_speed = 1f;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		/// <summary>How fast the state's time runs (0: it stands still).</summary>
		public float speed
		{
			get { return m_speed; }
			set
			{
				m_startNormalizedTime = CurrentNormalizedTime();
				m_startTime = Time.time;
				m_speed = value;
			}
		}

		/// <summary>A stable number for a state or parameter name.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (char c in name)
			{
				crc ^= c;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			return (int)(crc ^ 0xFFFFFFFF);
		}

		public string GetLayerName(int layerIndex)
		{
			return BaseLayerName;
		}

		public void SetInteger(string name, int value)
		{
			Dictionary<string, int> integers = new Dictionary<string, int>(m_integers);
			integers[name] = value;
			m_integers = integers;
		}

		float CurrentNormalizedTime()
		{
			return m_startNormalizedTime + (Time.time - m_startTime) * m_speed / m_stateLength;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(m_stateHash, CurrentNormalizedTime(), m_stateLength);
		}

		/// <summary>Plays a state by name ("Layer.State" or a state of the base layer).</summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			string fullPath = stateName.Contains(".") ? stateName : BaseLayerName + "." + stateName;
			Play(StringToHash(fullPath), layer, normalizedTime);
		}

		/// <summary>Plays a state by the hash of its full path; a normalized time of negative
		/// infinity keeps the time of the state already playing.</summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (float.IsNegativeInfinity(normalizedTime))
			{
				normalizedTime = stateNameHash == m_stateHash ? CurrentNormalizedTime() : 0f;
			}
			m_stateHash = stateNameHash;
			m_stateLength = StateLength(stateNameHash);
			m_startNormalizedTime = normalizedTime;
			m_startTime = Time.time;
		}

		/// <summary>Blends into a state over a time: no pose is blended here, the state starts at once.</summary>
		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(stateNameHash, layer, normalizedTime);
		}

		float StateLength(int stateNameHash)
		{
			if (runtimeAnimatorController != null)
			{
				foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
				{
					if (clip != null && clip.length > 0f && StringToHash(BaseLayerName + "." + clip.name) == stateNameHash)
					{
						return clip.length;
					}
				}
			}
			return 1f;
		}
	}
}
