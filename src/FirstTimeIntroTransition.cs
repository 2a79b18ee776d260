/*
 * Defines a chain of transitions in which each link runs its own effect and then passes
 * TransitionIn or TransitionOut on to its SubTransition, plus a link type that plays NGUI
 * tweeners. On Awake, the tween link disables every UITweener on TweenerObject and sorts them by
 * tweenGroup into an out set and an in set. Each transition call then re-enables one set to start
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class FirstTimeIntroTransition : MonoBehaviour
{
	/// <summary>
	/// Set by FirstTimeIntroSequence when it builds the chain; a null value ends the chain.
	/// </summary>
	public FirstTimeIntroTransition SubTransition { get; set; }
	public virtual void TransitionOut()
	{
		if(SubTransition != null)
			SubTransition.TransitionOut();
	}
	public virtual void TransitionIn()
	{
		if(SubTransition != null)
			SubTransition.TransitionIn();
	}
}

public class FirstTimeIntroTweenTransition : FirstTimeIntroTransition
{
	public UITweener TweenerObject;
	public int OutGroup;
	public int InGroup;

	private UITweener[] OutTweeners;
	private UITweener[] InTweeners;

	private void Awake()
	{
		UITweener[] tweeners = TweenerObject.gameObject.GetComponents<UITweener>();
		ToggleTweeners(tweeners, false);

		List<UITweener> outsTweeners = new List<UITweener>();
		List<UITweener> insTweeners = new List<UITweener>();
		if(tweeners != null && tweeners.Length > 0)
		{
			for(int i = 0; i < tweeners.Length; i++)
			{
				// Not an else: a tweener whose group matches both numbers joins both sets.
				if(tweeners[i].tweenGroup == OutGroup)
				{
					outsTweeners.Add(tweeners[i]);
				}
				if(tweeners[i].tweenGroup == InGroup)
				{
					insTweeners.Add(tweeners[i]);
				}
			}
		}
		OutTweeners = outsTweeners.ToArray();
		InTweeners = insTweeners.ToArray();
	}

	private void ToggleTweeners(UITweener[] tweeners, bool enable)
	{
		if(tweeners != null && tweeners.Length > 0)
		{
			for(int i = 0; i < tweeners.Length; i++)
			{
				tweeners[i].enabled = enable;
			}
		}
	}

	public override void TransitionOut()
	{
		ToggleTweeners(OutTweeners, true);
		base.TransitionOut();
	}

	public override void TransitionIn()
	{
		ToggleTweeners(InTweeners, true);
		base.TransitionIn();
	}
}
