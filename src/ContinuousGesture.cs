/// <summary>
/// All gestures that have a continuous lifecycle are ContinuousGestures. The main trait of a ContinuousGesture is, is that it can span multiple
/// frames and has the obvious StartTime and EndTime, plus FingerCount at which a gesture began.
/// 
/// Examples of ContinuousGestures are drags, swipes and twists as opposed to taps and long presses which are DiscreteGestures.
/// </summary>
public abstract class ContinuousGesture : Gesture
{
	public ContinuousGesturePhase Phase
	{
		get
		{
			// Failed and Ended both map to Ended, so the phase alone cannot tell a failed gesture
			// from a finished one. Every other state gives None.
			switch( State )
			{
				case GestureRecognitionState.Started:
					return ContinuousGesturePhase.Started;
					
				case GestureRecognitionState.InProgress:
					return ContinuousGesturePhase.Updated;
					
				case GestureRecognitionState.Failed:
				case GestureRecognitionState.Ended:
					return ContinuousGesturePhase.Ended;
			}
			
			return ContinuousGesturePhase.None;
		}
	}
}
