/*
 * Handles taps on a scene prop by panning the camera to the event board, passing a callback that
 * opens the board's dialog; non-tap gestures return false as unhandled.
 */
using System;
using UnityEngine;

public class EventBoardProp : SVTouchBehavior
{
	EventBoardEvent _event;

	void Start()
	{
		EventBoardManager manager = EventBoardManager.Instance;
		if (manager != null)
		{
			_event = manager.CurrentEvent;
		}
	}
	
	public override bool OnTouch (SVGestureEvent gesture)
	{
		if (!(gesture is SVTapEvent))
		{
			return false;
		}
		float nonNormalizedDistance = SVRtsCameraController.GetNonNormalizedDistance(0.15f);
		GameActionUtils.PanCameraUninterrupted(EventBoard.Instance.transform.position, nonNormalizedDistance, new Action(() =>
        {
			EventBoard.Instance.SpawnDialog();
        }));
		return true;
	}
}
