// Stands in for the Unity engine's (legacy) Animation. No pose is applied here: an animation
// holds its clips, one AnimationState each, and which of them play; the states' time runs on
// with the game clock (see AnimationState), so a clip played once ends after its length.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		AnimationClip m_clip;
		AnimationClip[] m_clips = new AnimationClip[0];
		// A field-by-field copy of this animation (Instantiate) holds the states of the original,
		// which belong to it: the copy makes its own from the clips.
		List<AnimationState> m_states;

		public Animation()
		{
			playAutomatically = true;
		}

		/// <summary>The default clip (played by Play()).</summary>
		public AnimationClip clip
		{
			get { return m_clip; }
			set
			{
				m_clip = value;
				if (value != null && GetState(value.name) == null)
				{
					AddClip(value, value.name);
				}
			}
		}

		public bool playAutomatically { get; set; }

		/// <summary>How states without a wrap mode of their own go on past their end.</summary>
		public WrapMode wrapMode { get; set; }

		List<AnimationState> States
		{
			get
			{
				if (m_states == null || m_states.Exists(state => !state.BelongsTo(this)))
				{
					m_states = new List<AnimationState>();
					if (m_clip != null)
					{
						m_states.Add(new AnimationState(this, m_clip, m_clip.name));
					}
					foreach (AnimationClip c in m_clips)
					{
						if (c != null && GetState(c.name) == null)
						{
							m_states.Add(new AnimationState(this, c, c.name));
						}
					}
				}
				return m_states;
			}
		}

		AnimationState GetState(string name)
		{
			foreach (AnimationState state in States)
			{
				if (state.name == name)
				{
					return state;
				}
			}
			return null;
		}

		public AnimationState this[string name]
		{
			get { return GetState(name); }
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(States).GetEnumerator();
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = GetState(name);
			return state != null ? state.clip : null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			List<AnimationClip> clips = new List<AnimationClip>(m_clips);
			clips.Add(clip);
			m_clips = clips.ToArray();
			AnimationState old = GetState(newName);
			if (old != null)
			{
				States.Remove(old);
			}
			States.Add(new AnimationState(this, clip, newName));
		}

		/// <summary>Ends the states playing once that have passed their end, and starts the queued
		/// states whose turn has come.</summary>
		internal void Refresh()
		{
			float lastEnd = float.NegativeInfinity;
			bool anyPlaying = false;
			foreach (AnimationState state in States)
			{
				float endedAt;
				if (state.EndIfDone(out endedAt) && endedAt > lastEnd)
				{
					lastEnd = endedAt;
				}
				if (state.RawEnabled)
				{
					anyPlaying = true;
				}
			}
			if (anyPlaying)
			{
				return;
			}
			foreach (AnimationState state in States)
			{
				if (state.queued)
				{
					state.StartAt(lastEnd > float.NegativeInfinity ? lastEnd : Time.time);
					Refresh();
					return;
				}
			}
		}

		public bool isPlaying
		{
			get
			{
				Refresh();
				foreach (AnimationState state in States)
				{
					if (state.RawEnabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = GetState(name);
			return state != null && state.enabled;
		}

		public bool Play()
		{
			return m_clip != null && Play(m_clip.name, PlayMode.StopSameLayer);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		/// <summary>Plays a state from its start, or on from where it is if it already plays, and
		/// stops the others (all of them: every state is on one layer here).</summary>
		bool Play(string animation, PlayMode mode)
		{
			AnimationState target = GetState(animation);
			if (target == null)
			{
				return false;
			}
			Refresh();
			foreach (AnimationState state in States)
			{
				state.queued = false;
				if (state != target && state.RawEnabled)
				{
					state.enabled = false;
					state.time = 0f;
				}
			}
			if (!target.RawEnabled)
			{
				// A state played backwards starts from its end.
				target.time = target.speed < 0f ? target.length : 0f;
				target.enabled = true;
			}
			return true;
		}

		/// <summary>Blends into a state over a time: no pose is blended here, the state plays at once.</summary>
		public void CrossFade(string animation)
		{
			Play(animation, PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation, PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Play(animation, mode);
		}

		public AnimationState CrossFadeQueued(string animation)
		{
			return PlayQueued(animation, QueueMode.CompleteOthers);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			return PlayQueued(animation, queue);
		}

		/// <summary>Plays a state after the playing ones have finished (CompleteOthers), or now (PlayNow).</summary>
		AnimationState PlayQueued(string animation, QueueMode queue)
		{
			AnimationState target = GetState(animation);
			if (target == null)
			{
				return null;
			}
			if (queue == QueueMode.PlayNow || !isPlaying)
			{
				Play(animation, PlayMode.StopSameLayer);
				target.time = target.speed < 0f ? target.length : 0f;
				return target;
			}
			target.queued = true;
			return target;
		}

		public void Stop()
		{
			foreach (AnimationState state in States)
			{
				state.queued = false;
				state.enabled = false;
				state.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in States)
			{
				state.time = 0f;
			}
		}

		public void Rewind(string name)
		{
			AnimationState state = GetState(name);
			if (state != null)
			{
				state.time = 0f;
			}
		}

		/// <summary>Applies the current pose of the playing states: no pose is applied here.</summary>
		public void Sample()
		{
		}
	}
}
