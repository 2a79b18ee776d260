using UnityEngine;

// Forwards touch events to a single object found by name, so the EntityTouchController can handle the gesture on it.
// This is primarily used for tap to progress.

public class ForwardTouchBehavior : SVTouchBehavior
{
	public string gameObjectName;
	private GameObject target;

	/// <summary>
	/// The lookup repeats on each touch until the name resolves, then the result is reused; returns
	/// false on every touch.
	/// </summary>
	public override bool OnTouch(SVGestureEvent gesture)
	{
		if(target == null)
		{
			target = GameActionUtils.FindObjectByName(gameObjectName);
		}
		if(target != null)
		{
			EntityTouchController.Instance.HandleGestureOnObject(gesture, target);
		}
		return false;
	}

}
