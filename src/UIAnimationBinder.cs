/*
 * Plays an animation when the bound bool property turns true, then raises AnimationComplete once
 * it stops. A property change with the matching name, on an active object, runs OnBind; OnBind
 * reads the value, plays the clip and starts a coroutine that polls each frame until playback
 * ends.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays an animation clip on the target when a bool property becomes true, and tells listeners
/// (AnimationComplete, with the bound property and index) once the clip has played out.
/// </summary>
public class UIAnimationBinder : UIBinderBase
{
	public delegate void AnimationCompleteHandler(string bindProperty, Animation animation, int index);

	/// <summary>
	/// Static, so listeners hear every binder and tell them apart by property name and index.
	/// </summary>
	public static event AnimationCompleteHandler AnimationComplete;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;
	public int bindIndex;
	public Animation target;
	public string animationName;

	protected override void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// The active check matters because Unity cannot start the coroutine on an inactive object.
		if (e != null && e.PropertyName == bindProperty && gameObject.activeInHierarchy)
		{
			OnBind();
		}
	}

	protected override void OnBind()
	{
		if (!GetPropertyValue<bool>(bindProperty, bindIndex))
		{
			return;
		}
		Animation animation = target != null ? target : GetComponent<Animation>();
		if (animation == null)
		{
			// Without an Animation, listeners still get the event, with a null animation.
			RaiseAnimationComplete(bindProperty, null, bindIndex);
			return;
		}
		if (string.IsNullOrEmpty(animationName))
		{
			animation.Play();
		}
		else
		{
			animation.Play(animationName);
		}
		StartCoroutine(WaitForAnimation(animation));
	}

	private IEnumerator WaitForAnimation(Animation animation)
	{
		// The loop also ends if the animation is destroyed mid-play.
		while (animation != null && animation.isPlaying)
		{
			yield return null;
		}
		RaiseAnimationComplete(bindProperty, animation, bindIndex);
	}

	private static void RaiseAnimationComplete(string bindProperty, Animation animation, int index)
	{
		if (AnimationComplete != null)
		{
			AnimationComplete(bindProperty, animation, index);
		}
	}
}
