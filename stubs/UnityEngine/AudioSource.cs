// Stands in for the Unity engine's AudioSource. Nothing is heard here: a source holds its clip,
// volume, loop and mute settings, and whether it plays; a clip played once ends after its length
// on the game clock (Time.time).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool m_playing;
		bool m_paused;
		float m_playedBefore;
		float m_startTime;

		public AudioSource()
		{
			volume = 1f;
		}

		public AudioClip clip { get; set; }

		public float volume { get; set; }

		public bool loop { get; set; }

		public bool mute { get; set; }

		float Elapsed
		{
			get { return m_paused ? m_playedBefore : m_playedBefore + (Time.time - m_startTime); }
		}

		/// <summary>True from Play until Stop or Pause, or until a clip played once has ended.</summary>
		public bool isPlaying
		{
			get
			{
				if (!m_playing || m_paused || clip == null)
				{
					return false;
				}
				return loop || Elapsed < clip.length;
			}
		}

		/// <summary>Plays the clip from its start (on from where it was, after Pause).</summary>
		public void Play()
		{
			if (!m_paused || !m_playing)
			{
				m_playedBefore = 0f;
			}
			m_playing = true;
			m_paused = false;
			m_startTime = Time.time;
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
			m_playedBefore = 0f;
		}

		public void Pause()
		{
			if (m_playing && !m_paused)
			{
				m_playedBefore = Elapsed;
				m_paused = true;
			}
		}
	}
}
