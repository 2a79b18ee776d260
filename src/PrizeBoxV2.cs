/*
 * Drives one box visual. Setup marks the box ready for clicks either at once or when its entrance
 * tween finishes, raising OnPrizeBoxV2ReadyForClick for the click controller. OnDoneRevealing
 * reverses that tween and plays the closing animator clips and sounds.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Inspector pairing of an Animator with the clip whose name is played as a state on it.
/// </summary>
[System.Serializable]
public class AnimAnimClipPair
{
	public Animator Anim;
	public AnimationClip AnimClip;
}

public class PrizeBoxV2 : MonoBehaviour 
{
	public AnimAnimClipPair[] DoneRevealingAnims;
	public TweenPosition WaitForTween;
	public bool ReverseTweenOnDoneReveal;
	private bool _isReadyForClick;
	public ParticleSystem[] ClickEffect;
	public string[] DoneRevealSFX;
	
	public event System.Action OnPrizeBoxV2ReadyForClick;

	public void RaiseOnPrizeBoxV2ReadyForClick()
	{
		if(OnPrizeBoxV2ReadyForClick != null)
		{
			OnPrizeBoxV2ReadyForClick();
		}
	}
	
	public bool IsReadyForClick
	{
		get {return _isReadyForClick;}
	}
	
	public void Setup()
	{
		// Without an entrance tween the box is ready at once and the event fires synchronously,
		// before any listener that subscribes after this call can hear it.
		if(WaitForTween == null)
		{
			_isReadyForClick = true;
			RaiseOnPrizeBoxV2ReadyForClick();
			return;
		}
		
		EventDelegate.Add(WaitForTween.onFinished, OnTweenFinished);
	}
	
	private void OnTweenFinished()
	{
		_isReadyForClick = true;	
		RaiseOnPrizeBoxV2ReadyForClick();
	}
	public void PlayClickEffect()
	{
		if(ClickEffect!= null && ClickEffect.Length > 0)
		{
			foreach(ParticleSystem Effect in ClickEffect)
			{
				if(Effect != null)
				{
					Effect.Play();	
				}			
			}
		}
	}

	private void OnDestroy()
	{
		if(WaitForTween != null)
		{
			EventDelegate.Remove(WaitForTween.onFinished, OnTweenFinished);
		}
	}
	
	public void OnDoneRevealing()
	{
		if(ReverseTweenOnDoneReveal && WaitForTween != null)
		{
			// Clearing onFinished first keeps the reversed tween from calling OnTweenFinished
			// again and announcing the box as ready a second time.
			WaitForTween.onFinished = null;
			WaitForTween.Play(false);
		}
		
		if(DoneRevealingAnims != null)
		{
			foreach(AnimAnimClipPair pair in DoneRevealingAnims)
			{
				if(pair.Anim != null && pair.AnimClip != null)
				{
					// Plays by clip name, so the Animator needs a state with exactly that name.
					pair.Anim.Play(pair.AnimClip.name);
				}
			}
		}
		
		if(DoneRevealSFX != null)
		{
			foreach(string sound in DoneRevealSFX)
			{
				if(!string.IsNullOrEmpty(sound))
				{
					SVSoundManager.Instance.PlaySoundEvent(sound);
				}
			}
		}
	}
}
