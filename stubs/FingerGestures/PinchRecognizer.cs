// Stands in for PinchRecognizer of the FingerGestures input library.
using UnityEngine;

/// <summary>
/// Recognizes a pinch: two fingers whose distance changes by more than MinDistance pixels from
/// when the second went down start it (if the delegate lets it), each frame after updates it,
/// and lifting either finger ends it.
/// </summary>
public class PinchRecognizer : ContinuousGestureRecognizer<PinchGesture>
{
	/// <summary>
	/// How much the distance between the fingers must change to start a pinch, in screen pixels.
	/// </summary>
	public float MinDistance = 10f;

	private float startDistance;

	protected override int RequiredFingerCount
	{
		get { return 2; }
	}

	protected override bool OnBegin(PinchGesture gesture, FingerGestures.IFingerList touches)
	{
		startDistance = (touches[0].Position - touches[1].Position).magnitude;
		gesture.Delta = 0f;
		return true;
	}

	protected override GestureRecognitionState Recognize(PinchGesture gesture, FingerGestures.IFingerList touches)
	{
		FingerGestures.Finger first = gesture.Fingers[0];
		FingerGestures.Finger second = gesture.Fingers[1];
		bool started = gesture.State != GestureRecognitionState.Ready;
		if (!first.IsDown || !second.IsDown || touches.Count != 2)
		{
			return started ? GestureRecognitionState.Ended : GestureRecognitionState.Failed;
		}
		float distance = (first.Position - second.Position).magnitude;
		float previousDistance = (first.PreviousPosition - second.PreviousPosition).magnitude;
		gesture.Position = (first.Position + second.Position) * 0.5f;
		gesture.Delta = distance - previousDistance;
		if (started)
		{
			return GestureRecognitionState.InProgress;
		}
		if (Mathf.Abs(distance - startDistance) <= MinDistance)
		{
			return GestureRecognitionState.Ready;
		}
		return CanBegin(gesture, touches) ? GestureRecognitionState.Started : GestureRecognitionState.Failed;
	}
}
