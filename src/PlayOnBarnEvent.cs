/*
 * Lets any code broadcast a barn event through the static RaiseBarnEvent. Every live instance
 * reacts by cross-fading its target to the clip mapped to that event, and whenever nothing is
 * playing it falls back to its idle clip.
 */
using UnityEngine;
using System;

public class PlayOnBarnEvent : MonoBehaviour
{
	public enum EventID
	{
		OpenBarn,
		CloseBarn,
		DooberCollect
	}

	public Animation target;
	public AnimationClip idleAnim;
	public AnimationClip openAnim;
	public AnimationClip closeAnim;
	public AnimationClip dooberCollectAnim;

	private EventComponent bakeInstanceEvent;

	private static event Action<EventID> OnBarnEvent;
	public static void RaiseBarnEvent(EventID evt)
	{
		if(OnBarnEvent != null)
			OnBarnEvent(evt);
	}

	public void Awake()
	{
		// Subscribing here and unsubscribing in OnDestroy keeps destroyed instances off the static
		// event.
		OnBarnEvent += BarnEventHandler;
		bakeInstanceEvent = GetComponent<EventComponent>();
	}

	public void OnDestroy()
	{
		OnBarnEvent -= BarnEventHandler;
	}

	void BarnEventHandler(EventID evt)
	{
		AnimationClip animToPlay = null;
		
		switch (evt)
		{
			case EventID.OpenBarn:
				animToPlay = openAnim;
				break;
			case EventID.CloseBarn:
				animToPlay = closeAnim;
				break;
			case EventID.DooberCollect:
				animToPlay = dooberCollectAnim;
				break;
		}

		// Events with no mapped clip, or with no target set, are ignored.
		if (target != null && animToPlay != null)
		{
			if (bakeInstanceEvent != null &&
				idleAnim == null)
			{
				FVAnimationEvent evt1 = FVAnimationEvent.CreateEvent("FVAnimationEvent_AnimationBegin", 2);
				bakeInstanceEvent.FireEvent(evt1);
			}
			
			target.CrossFade(animToPlay.name);
		}
	}

	void Update()
	{
		if (target != null && !target.isPlaying && idleAnim != null)
			target.CrossFade(idleAnim.name);
	}
}
