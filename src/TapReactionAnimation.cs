/*
 * Plays a tap reaction on legacy Animation, Animator and AnimationPlayer components using the clip
 * name of defaultAnimation, then fires particles, a delayed sound and spawned effect prefabs.
 * Inactive or null targets are skipped. On legacy Animation, whatever was playing is queued back
 * after the reaction, so the object resumes its earlier clip.
 */
using System.Collections;
using UnityEngine;

public class TapReactionAnimation : TapReactionBehaviour
{
	public AnimationClip defaultAnimation;
	public Animation[] animComponents;
	public AnimationPlayer[] animPlayerComponents;
	public Animator[] simpleAnimatorComponents;
	public ParticleSystem[] particleSystems;
	public GameObject[] effectPrefabs;
	public Transform effectAnchor;
	public string soundEffectID;
	public float soundDelay;
	
	public override bool PlayEffect()
	{
		StartCoroutine(PlayEffectAfterDelay());
		return true;
	}
	
	public override bool existsEffect()
	{
		// Only animation targets count, so particles, sounds or prefabs alone do not make an
		// effect exist.
		return (animComponents.Length > 0 || animPlayerComponents.Length > 0 || simpleAnimatorComponents.Length > 0);
	}
	
	private IEnumerator PlayEffectAfterDelay(float delayTime = 0f)
	{
		yield return new WaitForSeconds(delayTime);
		
		// Play the animations.
		foreach (Animation anim in this.animComponents)
		{
			// If default animation is specified and object is referenced.
			if (anim != null && anim.gameObject.activeSelf && this.defaultAnimation != null && anim[this.defaultAnimation.name] != null)
			{
				// If default animation is not playing.
				if (anim.IsPlaying(this.defaultAnimation.name) == false)
				{
					// The first playing state found is remembered; an empty name means nothing was
					// playing, so nothing is queued.
					string playingAnimationName = string.Empty;
					foreach (AnimationState state in anim)
					{
						if (anim.IsPlaying(state.name) == true)
						{
							playingAnimationName = state.name;
							break;
						}
					}
					
					anim.CrossFade(this.defaultAnimation.name);
					if (playingAnimationName != string.Empty)
					{
						// CompleteOthers starts the old clip only after the reaction ends, with a
						// 0.3 second blend.
						anim.CrossFadeQueued(playingAnimationName, 0.3f, QueueMode.CompleteOthers);
					}
				}
			}
		}
		
		
		foreach (Animator animator in this.simpleAnimatorComponents)
		{
			if (animator != null && animator.gameObject.activeSelf && this.defaultAnimation != null)
			{
				// Animator.Play needs a state whose name equals the clip name.
				animator.Play(this.defaultAnimation.name);
			}
		}
		
		foreach (AnimationPlayer anim in this.animPlayerComponents)
		{
			// If default animation is specified and object is referenced.
			if (anim != null && anim.gameObject.activeSelf && this.defaultAnimation != null && anim.IsPlayingInterrupt() == false && anim.IsWaitingForFinish(this.defaultAnimation.name) == false)
			{
				// Players already in an interrupt, or waiting on this clip, are left alone so
				// repeated taps do not restart it.
				anim.CrossFadeInterrupt(this.defaultAnimation.name, 0.025f, 0);
			}
		}
		
		// Play the particle systems.
		foreach (ParticleSystem particle in this.particleSystems)
		{
			particle.Play();
		}
		
		// Play the sound effect.
		if (string.IsNullOrEmpty(soundEffectID) == false)
		{
			SVSoundManager.Instance.QueueSoundEvent(soundEffectID, soundDelay, null, 0, -1);
		}
		
		// Instantiate prefabs that contain particle effect emitters or any other content.
		foreach (GameObject go in this.effectPrefabs)
		{
			if (null != go)
			{
				// spawn effect or animation for this fun tap effect
				GameObject instance = (GameObject)Instantiate(go, Vector3.zero, Quaternion.identity);
				
				SVUIFollowTarget followTarget = instance.GetComponent<SVUIFollowTarget>();
				
				if (followTarget == null)
				{
					// The parent is set before the local values so they are relative to the
					// anchor, or to this object when no anchor is set.
					instance.transform.parent = (null != effectAnchor) ? effectAnchor : gameObject.transform;
					instance.transform.localScale = Vector3.one;
					instance.transform.localPosition = Vector3.zero;
					instance.transform.localRotation = Quaternion.identity;
				}
				else
				{
					followTarget.Target = (null != effectAnchor) ? effectAnchor : gameObject.transform;
					// Prefabs with a follow target live under the camera for their layer and track
					// the anchor instead of being parented to it.
					instance.transform.parent = NGUITools.FindCameraForLayer(instance.layer).transform;
				}
			}
		}
	}
}
