/*
 * Makes a prize box clickable once its entry tween finishes, or at once if it has none, and raises
 * static events when it becomes ready and when it is clicked. Only the first click counts, and it
 * plays the click particles. When either prize box dialog reports that revealing is done, it can
 * play the tweens backwards and play a closing animation clip.
 */
using UnityEngine;

public class PrizeBoxClick : MonoBehaviour
{
	
	public UnityEngine.Animator DoneRevealingAnim;
	public AnimationClip DoneRevealingClip;
	public TweenPosition[] WaitForTween;
	public bool ReverseTweenOnDoneReveal;

	
	private bool tweenFinished = false;
	
	public ParticleSystem[] ClickEffect;
	
	private bool hasClicked;

    /// <summary>
    /// Static, so any subscriber hears clicks from every instance.
    /// </summary>
    public static event System.Action OnPrizeBoxClicked;
    private void RaiseOnPrizeBoxClicked()
	{
        if (null != OnPrizeBoxClicked)
		{
            OnPrizeBoxClicked();
		}
	}	
	
	public static event System.Action OnPrizeBoxReadyForClick;
	private void RaiseOnPrizeBoxReadyForClick()
	{
        if (null != OnPrizeBoxReadyForClick)
		{
             OnPrizeBoxReadyForClick();
		}
	}		
	
	
	void Awake()
    {
        PrizeBoxDialog.OnPrizeBoxDoneRevealing += OnDoneRevealing;
        PrizeBoxV2BaseDialog.OnPrizeBoxV2DoneRevealing += OnDoneRevealing;
		
		// With no tweens to wait for, the box is ready as soon as it wakes.
		if(WaitForTween == null || WaitForTween.Length == 0)
		{
			RaiseOnPrizeBoxReadyForClick();
			tweenFinished = true;
			return;
		}
		
		// Only the first tween's completion is watched. The others are assumed to finish with it.
		EventDelegate.Add(WaitForTween[0].onFinished, OnTweenFinished);
	}
	
	void OnTweenFinished()
	{
		tweenFinished = true;
		RaiseOnPrizeBoxReadyForClick();	
	}	
	
	void OnDestroy()
    {		
        PrizeBoxDialog.OnPrizeBoxDoneRevealing -= OnDoneRevealing;
        PrizeBoxV2BaseDialog.OnPrizeBoxV2DoneRevealing -= OnDoneRevealing;
		if(WaitForTween != null && WaitForTween.Length > 0)
		{
			EventDelegate.Remove(WaitForTween[0].onFinished, OnTweenFinished);
		}
	}
	
	void OnClick()
	{
		// Clicks before the tween ends, and every click after the first, are ignored.
		if(tweenFinished && !hasClicked)
		{
			hasClicked = true;
			RaiseOnPrizeBoxClicked();
			if(ClickEffect != null && ClickEffect.Length > 0)
			{
				foreach(ParticleSystem ps in ClickEffect)
				{
					if(ps != null)
						ps.Play();
				}
			}
		}
	}
	
	void OnDoneRevealing()
	{
		if(ReverseTweenOnDoneReveal && WaitForTween != null && WaitForTween.Length > 0)
		{
			// Clearing the finish list before reversing keeps the reversed tween from calling
			// OnTweenFinished and raising the ready event again.
			WaitForTween[0].onFinished = null;
			foreach(TweenPosition tp in WaitForTween)
			{
				if(tp != null)
					tp.Play(false);
			}
		}
		if(DoneRevealingAnim != null && DoneRevealingClip != null)
		{

			DoneRevealingAnim.Play(DoneRevealingClip.name);
		}
		
	}
}
