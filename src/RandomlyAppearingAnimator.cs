/*
 * Runs a looping state machine that makes a target animation appear, idle and leave at random
 * times. Each cycle waits a random away time, optionally plays an in-transition, and plays
 * weighted-random idle clips until a random idle time passes. It then optionally plays an
 * out-transition and starts over. Clips are forced to play once, so isPlaying turning false marks
 * the end of a clip and moves the machine on. TapEffect cuts the current wait short when tapping
 * is allowed in that state.
 */
using System;
using UnityEngine;

public class RandomlyAppearingAnimator : MonoBehaviour
{
	public Animation Target;

	public float AwayMinTime;
	public float AwayMaxTime;

	public AnimationClip TransitionInAnim;
	public string TransitionInSound;
	public float TransitionInSoundDelay;
	public ParticleSystem TransitionInParticles;

	public float IdleMinTime;
	public float IdleMaxTime;

	public AnimationClip[] IdleAnims;
	public string[] IdleSounds;
	public float[] IdleSoundDelays;
	public ParticleSystem[] IdleParticles;
	public float[] IdleProbability;

	public AnimationClip TransitionOutAnim;
	public string TransitionOutSound;
	public float TransitionOutSoundDelay;
	public ParticleSystem TransitionOutParticles;

	public bool SummonWhenTapped = true;
	public bool DisperseWhenTapped = true;
	public bool HideOnAway = true;

	public bool IsValid { get; private set; }

	void Awake()
	{
		// Each CheckCount call overwrites IsValid with its own comparison, so the value reflects
		// the last non-empty parallel array compared against IdleAnims.
		IsValid = (IdleAnims != null && IdleAnims.Length > 0);

		if (IdleSounds != null && IdleSounds.Length > 0)
		{ CheckCount("IdleSounds", IdleSounds.Length); }

		if (IdleSoundDelays != null && IdleSoundDelays.Length > 0)
		{ CheckCount("IdleSoundDelays", IdleSoundDelays.Length); }

		if (IdleParticles != null && IdleParticles.Length > 0)
		{ CheckCount("IdleParticles", IdleParticles.Length); }

		if (IdleProbability != null && IdleProbability.Length > 0)
		{ CheckCount("IdleProbability", IdleProbability.Length); }

		if (Target != null && HideOnAway)
		{ Target.gameObject.SetActive(false); }

		_state = State.INIT;
	}

	void CheckCount(string arrayName, int arrayLength)
	{
		if (IdleAnims != null && IdleAnims.Length > 0)
		{
			IsValid = (IdleAnims.Length == arrayLength);
		}
	}

	private enum State
	{
		INIT,
		AWAY,
		TRANSITION_IN,
		IDLE,
		TRANSITION_OUT
	}
	private State _state;
	private int _idleIndex;
	private float _endTime;

	void PlayAnim(AnimationClip clip, bool fade = true)
	{
		if (clip == null)
		{ return; }

		string animName = clip.name;

		// A clip not yet on the Animation component is added under its own name so it can be
		// addressed by that name.
		if (Target[animName] == null)
		{ Target.AddClip(clip, animName); }

		// Playing once lets isPlaying become false at the clip's end, which the Update states wait
		// for.
		Target[animName].wrapMode = WrapMode.Once;

		if (fade)
		{
			Target.CrossFade(animName);
		}
		else
		{
			// Without fading, the clip restarts from its first frame, stops everything else and is
			// sampled at once, so the first shown frame is already posed.
			Target[animName].time = 0.0f;
			Target.CrossFade(animName, 0.0f, PlayMode.StopAll);
			Target.Sample();
		}
	}

	void SelectIdle()
	{
		// Only anims that have a probability entry add weight; for example, weights 1 and 3 give a
		// total of 4.
		float totalProb = 0.0f;

		for (int i = 0; i < IdleAnims.Length; ++i)
		{
			if (i < IdleProbability.Length)
			{ totalProb += IdleProbability[i]; }
		}

		_idleIndex = 0;
		// With that total, a roll of 0.5 scales to 2; subtracting 1 leaves 1 and subtracting 3
		// leaves -2, so index 1 is chosen. If nothing reaches zero, index 0 stays.
		float chosenProb = UnityEngine.Random.value * totalProb;

		for (int i = 0; i < IdleAnims.Length; ++i)
		{
			if (i < IdleProbability.Length)
			{
				chosenProb -= IdleProbability[i];

				if (chosenProb <= 0.0f)
				{
					_idleIndex = i;
					break;
				}
			}
		}

		AnimationClip idle = IdleAnims[_idleIndex];
		PlayAnim(idle, true);

		if (IdleParticles != null && _idleIndex < IdleParticles.Length)
		{
			ParticleSystem particle = IdleParticles[_idleIndex];

			if (particle != null)
			{ particle.Play(); }
		}

		if (IdleSounds != null && _idleIndex < IdleSounds.Length)
		{
			string sound = IdleSounds[_idleIndex];

			float soundDelay = 0.0f;

			if (IdleSoundDelays != null && _idleIndex < IdleSoundDelays.Length)
			{ soundDelay = IdleSoundDelays[_idleIndex]; }

			SVSoundManager.Instance.QueueSoundEvent(sound, soundDelay, gameObject, 0, -1);
		}
	}

	void TransitionIn()
	{
		PlayAnim(TransitionInAnim, false);

		if(!string.IsNullOrEmpty(TransitionInSound))
		{
			SVSoundManager.Instance.QueueSoundEvent(TransitionInSound, TransitionInSoundDelay, gameObject, 0, -1);
		}

		if (TransitionInParticles != null)
		{ TransitionInParticles.Play(); }

		_state = State.TRANSITION_IN;
	}

	void TransitionOut()
	{
		PlayAnim(TransitionOutAnim, true);

		if (!string.IsNullOrEmpty(TransitionOutSound))
		{
			SVSoundManager.Instance.QueueSoundEvent(TransitionOutSound, TransitionOutSoundDelay, gameObject, 0, -1);
		}

		if (TransitionOutParticles != null)
		{ TransitionOutParticles.Play(); }

		_state = State.TRANSITION_OUT;
	}

	void Update()
	{
		if(Target == null)
		{ return; }

		switch (_state)
		{
			case State.INIT:

				_state = State.AWAY;
				// Random.Range with floats includes both ends, so equal min and max give a fixed
				// away time.
				_endTime = Time.time + UnityEngine.Random.Range(AwayMinTime, AwayMaxTime);
				if (HideOnAway)
				{ Target.gameObject.SetActive(false); }

				break;

			case State.AWAY:

				if(Time.time >= _endTime)
				{
					if(HideOnAway)
					{ Target.gameObject.SetActive(true); }

					if (TransitionInAnim != null)
					{ TransitionIn(); }
					else
					{
						SelectIdle();
						_endTime = Time.time + UnityEngine.Random.Range(IdleMinTime, IdleMaxTime);
						_state = State.IDLE;
					}
				}

				break;

			case State.TRANSITION_IN:

				if(!Target.isPlaying)
				{
					SelectIdle();
					_endTime = Time.time + UnityEngine.Random.Range(IdleMinTime, IdleMaxTime);
					_state = State.IDLE;
				}

				break;

			case State.IDLE:

				if(Time.time >= _endTime)
				{
					// Once the idle time is over, leaving waits for the current idle clip to end
					// unless DisperseWhenTapped is set.
					if(DisperseWhenTapped || !Target.isPlaying)
					{
						if (TransitionOutAnim != null)
						{ TransitionOut(); }
						else
						{ _state = State.INIT; }
					}
				}
				else if (!Target.isPlaying)
				{
					SelectIdle();
				}

				break;

			case State.TRANSITION_OUT:

				if(!Target.isPlaying)
				{ _state = State.INIT; }

				break;
		}
	}

	public void TapEffect()
	{
		if(_state == State.AWAY && SummonWhenTapped)
		{
			// Expiring the timer and calling Update directly makes the tap take effect in the same
			// frame.
			_endTime = Time.time;
			Update();
		}
		else if(_state == State.IDLE && DisperseWhenTapped)
		{
			_endTime = Time.time;
			Update();
		}
	}
}
