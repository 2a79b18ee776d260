/*
 * Base for components that react to touches; OnTouch returns true when the component consumes the
 * gesture.
 */
using UnityEngine;

public abstract class SVTouchBehavior : MonoBehaviour
{	
	public abstract bool OnTouch( SVGestureEvent gesture );
}
