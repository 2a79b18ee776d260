// Stands in for DragRecognizer of the FingerGestures input library.
using UnityEngine;

/// <summary>
/// Recognizes a drag: one finger that moves more than MoveTolerance pixels from where it went
/// down starts it (if the delegate lets it), each frame after updates it, and lifting the finger
/// ends it.
/// </summary>
public class DragRecognizer : ContinuousGestureRecognizer<DragGesture>
{
	/// <summary>
	/// How far the finger must move to start a drag, in screen pixels.
	/// </summary>
	public float MoveTolerance = 10f;

	protected override bool OnBegin(DragGesture gesture, FingerGestures.IFingerList touches)
	{
		gesture.DeltaMove = Vector2.zero;
		gesture.TotalMove = Vector2.zero;
		return true;
	}

	protected override GestureRecognitionState Recognize(DragGesture gesture, FingerGestures.IFingerList touches)
	{
		FingerGestures.Finger finger = gesture.Fingers[0];
		bool started = gesture.State != GestureRecognitionState.Ready;
		if (!finger.IsDown || touches.Count != 1)
		{
			return started ? GestureRecognitionState.Ended : GestureRecognitionState.Failed;
		}
		gesture.Position = finger.Position;
		gesture.DeltaMove = finger.Position - finger.PreviousPosition;
		gesture.TotalMove = finger.Position - gesture.StartPosition;
		if (started)
		{
			return GestureRecognitionState.InProgress;
		}
		if (gesture.TotalMove.magnitude <= MoveTolerance)
		{
			return GestureRecognitionState.Ready;
		}
		return CanBegin(gesture, touches) ? GestureRecognitionState.Started : GestureRecognitionState.Failed;
	}
}
