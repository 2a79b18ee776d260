/*
 * Forwards a gesture to its behaviors in list order and stops at the first one that consumes it.
 * It returns false when disabled, when in visit mode without visitEnabled, or when no behavior
 * consumes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SVTouchDelegate : MonoBehaviour
{
	public List<SVTouchBehavior> TouchBehaviors;
	public TouchDelegateType Type;
	
	public bool visitEnabled = false;

	public bool OnTouch( SVGestureEvent gesture )
	{
		if (this.enabled == false){
			return false;
		}

		if (SVGameManager.VisitMode || SVGameManager.VisitModeLoading) {
			if (visitEnabled == false){
				return false;
			}
		}

		foreach( SVTouchBehavior item in TouchBehaviors )
		{
			if ( item != null && item.OnTouch( gesture ) )
			{
				return true;
			}
		}
		
		return false;
	}
}
