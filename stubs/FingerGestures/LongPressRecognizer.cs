// Stands in for LongPressRecognizer of the FingerGestures input library.
using UnityEngine;

/// <summary>
/// Recognizes a long press: one finger held for Duration seconds, never further than
/// MoveTolerance pixels from where it went down. It is recognized while the finger is still down.
/// </summary>
public class LongPressRecognizer : DiscreteGestureRecognizer<LongPressGesture>
{
	/// <summary>
	/// How long the finger must be held, in seconds.
	/// </summary>
	public float Duration = 1f;

	/// <summary>
	/// How far the finger may move, in screen pixels.
	/// </summary>
	public float MoveTolerance = 10f;

	protected override bool OnBegin(LongPressGesture gesture, FingerGestures.IFingerList touches)
	{
		return CanBegin(gesture, touches);
	}

	protected override GestureRecognitionState Recognize(LongPressGesture gesture, FingerGestures.IFingerList touches)
	{
		FingerGestures.Finger finger = gesture.Fingers[0];
		gesture.Position = finger.Position;
		if (!finger.IsDown || touches.Count > 1 || (finger.Position - gesture.StartPosition).magnitude > MoveTolerance)
		{
			return GestureRecognitionState.Failed;
		}
		if (gesture.ElapsedTime >= Duration)
		{
			return GestureRecognitionState.Ended;
		}
		return GestureRecognitionState.Ready;
	}
}
