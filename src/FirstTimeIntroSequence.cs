/*
 * Runs an intro as a timed sequence with music, one-shot and arrow sounds, framed by a transition
 * effect. Awake adds two AudioSource components for each of the three sound channels.
 * StartAudioForIndex fades out whatever is playing on a channel and starts that step's clip on a
 * source that is idle, and CleanupAudio fades everything out at the end. TransitionOut builds a
 * chain of FirstTimeIntroTransition components from TransitionPrefab and keeps its head in a
 * static field, so the next sequence's TransitionIn plays the in half of the effect this one
 * started. Subclasses call TransitionIn, then StartAudioForIndex for each step, then
 * TransitionOut, and finally raise Finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class FirstTimeIntroSequence : MonoBehaviour, IPhaseFinished
{
	public static int introViewed	= -1;
	public float BeginDelay			= 0.5f;
	public float EndDelay			= 0.5f;

	public AudioClip[] IntroMusicAudioClips;
	public int[] IntroMusicFadeInSlots;
	public AudioClip[] IntroOneShotAudioClips;
	public AudioClip[] IntroArrowAudioClips;

	public FirstTimeIntroTransition TransitionPrefab;
	/// <summary>
	/// Static, so it outlives this object's Destroy and is shared by every sequence instance.
	/// </summary>
	private static FirstTimeIntroTransition _currentTransition;

	private AudioSource[] _musicSource;
	private AudioSource[] _oneShotSource;
	private AudioSource[] _transitionSource;
	/// <summary>
	/// Index of the last step given to StartAudioForIndex; PlayTransitionAudio reuses it to choose
	/// the arrow clip.
	/// </summary>
	private int clipSlot;
	private List<int> _activeMusicSlots = new List<int>();
	private List<int> _activeOneShotSlots = new List<int>();
	private int _freeMusicSlot = -1;
	private int _freeOneShotSlot = -1;
	protected bool _cancelled;

	public System.Action Finished { get; set; }

	public static float introDuration;

	virtual protected void Awake()
	{
		// initialize our audio sources for both intro music and oneshots to allow for crossfades
		_musicSource = new AudioSource[2];
		for(int i = 0; i < _musicSource.Length; i++)
		{
			_musicSource[i] = gameObject.AddComponent<AudioSource>();
		}

		_oneShotSource = new AudioSource[2];
		for(int i = 0; i < _oneShotSource.Length; i++)
		{
			_oneShotSource[i] = gameObject.AddComponent<AudioSource>();
		}

		_transitionSource = new AudioSource[2];
		for(int i = 0; i < _transitionSource.Length; i++)
		{
			_transitionSource[i] = gameObject.AddComponent<AudioSource>();
		}
	}

	protected IEnumerator TransitionIn()
	{
		if(_currentTransition != null)
			_currentTransition.TransitionIn();
		yield return new WaitForSeconds(BeginDelay);
	}

	protected IEnumerator TransitionOut()
	{
		if(_currentTransition != null)
		{
			Destroy(_currentTransition.gameObject);
			_currentTransition = null;
		}

		if(TransitionPrefab != null)
		{
			// Parented to this object's parent rather than to this object, so the transition stays
			// alive after the sequence destroys itself.
			GameObject transitionObj = NGUITools.AddChild(gameObject.transform.parent.gameObject, TransitionPrefab.gameObject);
			if(transitionObj != null)
			{
				FirstTimeIntroTransition[] transitions = transitionObj.GetComponents<FirstTimeIntroTransition>();
				foreach(FirstTimeIntroTransition transition in transitions)
				{
					// Each component found becomes the new head and wraps the one before it, so
					// calling TransitionOut on the last component cascades through all of them.
					// With no components the head stays null and the instance is discarded.
					transition.SubTransition = _currentTransition;
					_currentTransition = transition;
				}

				if(_currentTransition == null)
					Destroy(transitionObj);
			}
		}

		if(_currentTransition != null)
			_currentTransition.TransitionOut();

		// The fades run alongside the wait below, so the audio and the out transition both finish
		// within EndDelay.
		CleanupAudio(EndDelay);
		yield return new WaitForSeconds(EndDelay);
	}

	protected IEnumerator StartAudioForIndex(int i)
	{
		_activeMusicSlots = GetActiveAudioSlots(_musicSource);
		_activeOneShotSlots = GetActiveAudioSlots(_oneShotSource);

		clipSlot = i;
		// A negative index starts no audio but is still stored, and PlayTransitionAudio's own
		// check then skips it.
		if(clipSlot >= 0)
		{
			if(IntroMusicAudioClips.Length > clipSlot && IntroMusicAudioClips[clipSlot] != null)
			{
				for(int j = 0; j < _activeMusicSlots.Count; j++)
				{
					// Each fade is awaited in turn, so with both music sources playing the new
					// clip starts about 0.6 seconds later.
					yield return StartCoroutine(FadeOutAudio(_musicSource[_activeMusicSlots[j]], 0.3f));
				}

				_freeMusicSlot = GetFreeAudioSlot(_musicSource);

				bool fadeInMusic = false;
				// Clips whose index is listed here ramp up over 2 seconds; all others start at
				// full volume.
				if(IntroMusicFadeInSlots.Length > 0)
				{
					for(int j = 0; j < IntroMusicFadeInSlots.Length; j++)
					{
						if(IntroMusicFadeInSlots[j] == clipSlot)
						{
							fadeInMusic = true;
						}
					}
				}

				if(fadeInMusic)
				{
					StartCoroutine(FadeInAudio(_musicSource[_freeMusicSlot], true, 1.0f, IntroMusicAudioClips[clipSlot], 2));
				}
				else
				{
					PlaySlot(_musicSource[_freeMusicSlot], true, 1.0f, IntroMusicAudioClips[clipSlot]);
				}
			}

			if(IntroOneShotAudioClips.Length > clipSlot && IntroOneShotAudioClips[clipSlot] != null)
			{
				for(int j = 0; j < _activeOneShotSlots.Count; j++)
				{
					yield return StartCoroutine(FadeOutAudio(_oneShotSource[_activeOneShotSlots[j]], 0.3f));
				}

				_freeOneShotSlot = GetFreeAudioSlot(_oneShotSource);
				// One-shots play once at full volume and are not looped.
				PlaySlot(_oneShotSource[_freeOneShotSlot], false, 1.0f, IntroOneShotAudioClips[clipSlot]);
			}			
		}
	}

	protected void PlayTransitionAudio()
	{
		int _freeTransitionSlot = -1;

		_freeTransitionSlot = GetFreeAudioSlot(_transitionSource);
		// Skipped when both transition sources are still playing, so a rapid third click makes no
		// sound.
		if(clipSlot >= 0 && IntroArrowAudioClips.Length > clipSlot && IntroArrowAudioClips[clipSlot] != null && _freeTransitionSlot != -1)
		{
			PlaySlot(_transitionSource[_freeTransitionSlot], false, 1.0f, IntroArrowAudioClips[clipSlot]);
		}

	}

	protected void CleanupAudio(float duration = 0.3f)
	{
		_activeMusicSlots = GetActiveAudioSlots(_musicSource);
		if(_activeMusicSlots.Count > 0)
		{
			for(int slot = 0; slot < _activeMusicSlots.Count; slot++)
			{
				StartCoroutine(FadeOutAudio(_musicSource[_activeMusicSlots[slot]], duration));
			}
		}

		_activeOneShotSlots = GetActiveAudioSlots(_oneShotSource);
		if(_activeOneShotSlots.Count > 0)
		{
			for(int slot = 0; slot < _activeOneShotSlots.Count; slot++)
			{
				StartCoroutine(FadeOutAudio(_oneShotSource[_activeOneShotSlots[slot]], duration));
			}
		}
	}

	private IEnumerator FadeOutAudio(AudioSource fadeOutSource, float fadeSeconds = 0.5f)
	{
		if(fadeOutSource != null && fadeOutSource.isPlaying)
		{
			float activeRampSeconds = 0.0f;
			// The ramp always starts from 1.0, whatever the current volume is. With fadeSeconds
			// 0.3 and frames of 0.1 seconds it sets 0.67, then 0.33, then 0. The loop also ends
			// early if the clip stops on its own.
			while(fadeOutSource.isPlaying && activeRampSeconds < fadeSeconds)
			{
				activeRampSeconds += Time.deltaTime;
				fadeOutSource.volume = 1.0f - (activeRampSeconds / fadeSeconds);
				yield return new WaitForEndOfFrame();
			}

			if(fadeOutSource.isPlaying)
				fadeOutSource.Stop();
		}
	}

	private IEnumerator FadeInAudio(AudioSource fadeInSource, bool looping, float volume, AudioClip clip, float fadeSeconds = 0.5f)
	{
		if(fadeInSource != null)
		{
			float targetVol = volume;
			fadeInSource.volume = 0;
			fadeInSource.loop = looping;
			fadeInSource.clip = clip;
			fadeInSource.Play();
			float incrementAmount = 0.1f;
			// Time between 0.1 volume steps, scaled so the whole ramp takes about fadeSeconds. For
			// example, volume 1 over 2 seconds gives 0.2 seconds per step and ten steps.
			float updateDelay = incrementAmount * fadeSeconds / targetVol;
			WaitForSeconds wait = new WaitForSeconds(updateDelay);
			float updatedVol = 0.0f;

			while(updatedVol < targetVol && fadeInSource.isPlaying)
			{
				updatedVol += incrementAmount;
				yield return wait;
				fadeInSource.volume = updatedVol;
			}

			// Pins the exact target, because repeated 0.1 additions can overshoot it, and the loop
			// can also end early when the clip stops.
			fadeInSource.volume = targetVol;
		}
	}

	protected void PlaySlot(AudioSource audioSource, bool looping, float volume, AudioClip clip, float delay = 0f)
	{
		audioSource.loop = looping;
		audioSource.volume = volume;
		audioSource.clip = clip;
		if(delay > 0)
		{
			StartCoroutine(PlayAudioSourceDelayed(audioSource, delay));
		}
		else
		{
			audioSource.Play();
		}
	}

	private IEnumerator PlayAudioSourceDelayed(AudioSource audioSource, float delay)
	{
		yield return new WaitForSeconds(delay);
		audioSource.Play();
	}

	private int GetFreeAudioSlot(AudioSource[] source)
	{
		for(int i = 0; i < source.Length; i++)
		{
			if(!source[i].isPlaying)
				return i;
		}
		return -1;
	}

	private List<int> GetActiveAudioSlots(AudioSource[] source)
	{
		List<int> values = new List<int>();
		for(int i = 0; i < source.Length; i++)
		{
			if(source[i].isPlaying)
			{
				values.Add(i);
			}
		}

		return values;
	}

	/// <summary>
	/// The audio sources are components on this object, so destroying it silences them without a
	/// fade.
	/// </summary>
	protected void OnSkipButtonPressed()
	{
		if(Finished != null)
			Finished();

		Destroy(gameObject);
	}

	protected void OnClick()
	{
		PlayTransitionAudio();
		// Ends any wait started under this key, which the slide sequence uses for its per-slide
		// timer; setting _cancelled also releases its wait on the continue prompt.
		CancellableWaitForSeconds.Cancel("FirstTimeIntroSequence");
		_cancelled = true;
	}
}
