// Stands in for TapRecognizer of the FingerGestures input library.
using UnityEngine;

/// <summary>
/// Recognizes a tap: one finger down and up within MaxDuration seconds, never further than
/// MoveTolerance pixels from where it went down.
/// </summary>
public class TapRecognizer : DiscreteGestureRecognizer<TapGesture>
{
	/// <summary>
	/// The longest a tap may be held, in seconds.
	/// </summary>
	public float MaxDuration = 0.5f;

	/// <summary>
	/// How far the finger may move, in screen pixels.
	/// </summary>
	public float MoveTolerance = 10f;

	protected override bool OnBegin(TapGesture gesture, FingerGestures.IFingerList touches)
	{
		return CanBegin(gesture, touches);
	}

	protected override GestureRecognitionState Recognize(TapGesture gesture, FingerGestures.IFingerList touches)
	{
		FingerGestures.Finger finger = gesture.Fingers[0];
		gesture.Position = finger.Position;
		if ((finger.Position - gesture.StartPosition).magnitude > MoveTolerance || gesture.ElapsedTime > MaxDuration)
		{
			return GestureRecognitionState.Failed;
		}
		if (touches.Count > 1)
		{
			return GestureRecognitionState.Failed;
		}
		if (!finger.IsDown)
		{
			return GestureRecognitionState.Ended;
		}
		return GestureRecognitionState.Ready;
	}
}
