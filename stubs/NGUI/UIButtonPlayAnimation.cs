// Stands in for the NGUI interface kit's UIButtonPlayAnimation: a click plays an animation.
using UnityEngine;

/// <summary>
/// Plays clipName (the default clip when empty) of target (this object's animation when not
/// set) when its object is clicked, while enabled.
/// </summary>
public class UIButtonPlayAnimation : MonoBehaviour
{
	public Animation target;
	public string clipName;

	private void OnClick()
	{
		if (!enabled)
		{
			return;
		}
		Animation anim = target != null ? target : GetComponent<Animation>();
		if (anim == null)
		{
			return;
		}
		if (string.IsNullOrEmpty(clipName))
		{
			anim.Play();
		}
		else
		{
			anim.Play(clipName);
		}
	}
}
