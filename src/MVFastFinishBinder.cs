using UnityEngine;

/// <summary>
/// Binds a view's tap to the fast finish of its object: a tap while the object is busy (not idle)
/// opens the fast finish prompt.
/// </summary>
public class MVFastFinishBinder : SVTouchBehavior
{
	public FastFinish fastFinish;

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (!(gesture is SVTapEvent))
		{
			return false;
		}
		FastFinish target = fastFinish != null ? fastFinish : GetComponentInParent<FastFinish>();
		if (target == null)
		{
			return false;
		}
		if (target.IsIdle != null)
		{
			bool isIdle;
			target.IsIdle(out isIdle);
			if (isIdle)
			{
				return false;
			}
		}
		target.ShowFastFinishPrompt();
		return true;
	}
}
