// Stands in for the Unity engine's AnimationState: one clip of an Animation and where it is in
// it. No pose is applied; while enabled, the state's time runs on with the game clock (Time.time)
// times its speed (backwards for a negative speed). A state that plays once stops and rewinds at
// the clip's end (at its start, backwards); ClampForever stays on at the end; Loop runs on.
namespace UnityEngine
{
	public class AnimationState
	{
		readonly Animation m_animation;
		bool m_enabled;
		float m_time;
		float m_stamp;
		float m_speed = 1f;
		WrapMode m_wrapMode;

		internal AnimationState(Animation animation, AnimationClip clip, string name)
		{
			m_animation = animation;
			this.clip = clip;
			this.name = name;
			m_wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		/// <summary>True for a state that exists.</summary>
		public static implicit operator bool(AnimationState state)
		{
			return state != null;
		}

		internal bool BelongsTo(Animation animation)
		{
			return ReferenceEquals(m_animation, animation);
		}

		public AnimationClip clip { get; private set; }

		public string name { get; set; }

		/// <summary>Set by CrossFadeQueued/PlayQueued: starts when the others have finished.</summary>
		internal bool queued { get; set; }

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public WrapMode wrapMode
		{
			get { return m_wrapMode; }
			set { m_wrapMode = value; }
		}

		WrapMode EffectiveWrapMode
		{
			get { return m_wrapMode != WrapMode.Default ? m_wrapMode : m_animation.wrapMode; }
		}

		internal bool PlaysOnce
		{
			get
			{
				WrapMode mode = EffectiveWrapMode;
				return mode == WrapMode.Default || mode == WrapMode.Once;
			}
		}

		public bool enabled
		{
			get
			{
				m_animation.Refresh();
				return m_enabled;
			}
			set
			{
				m_time = RawTime;
				m_stamp = Time.time;
				m_enabled = value;
			}
		}

		internal bool RawEnabled
		{
			get { return m_enabled; }
		}

		float RawTime
		{
			get { return m_enabled ? m_time + (Time.time - m_stamp) * m_speed : m_time; }
		}

		public float speed
		{
			get { return m_speed; }
			set
			{
				m_time = RawTime;
				m_stamp = Time.time;
				m_speed = value;
			}
		}

		public float time
		{
			get
			{
				m_animation.Refresh();
				return RawTime;
			}
			set
			{
				m_time = value;
				m_stamp = Time.time;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		/// <summary>The game time at which a state playing once reaches its end (its start, when
		/// played backwards).</summary>
		internal float EndsAt
		{
			get
			{
				if (m_speed > 0f)
				{
					return m_stamp + (length - m_time) / m_speed;
				}
				return m_speed < 0f ? m_stamp + m_time / -m_speed : float.PositiveInfinity;
			}
		}

		/// <summary>Stops a state playing once that has passed its end; answers the time it ended.</summary>
		internal bool EndIfDone(out float endedAt)
		{
			endedAt = 0f;
			if (!m_enabled || !PlaysOnce || m_speed == 0f)
			{
				return false;
			}
			if (m_speed > 0f ? RawTime < length : RawTime > 0f)
			{
				return false;
			}
			endedAt = EndsAt;
			m_enabled = false;
			m_time = 0f;
			m_stamp = Time.time;
			return true;
		}

		/// <summary>Starts a queued state as if it had started at the given game time.</summary>
		internal void StartAt(float startTime)
		{
			queued = false;
			m_enabled = true;
			m_time = m_speed < 0f ? length : 0f;
			m_stamp = startTime;
		}
	}
}
