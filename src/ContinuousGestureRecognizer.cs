/// <summary>
/// Base class for continuous gesture recognizers
/// </summary>
public abstract class ContinuousGestureRecognizer<T> : GestureRecognizer<T> where T : ContinuousGesture, new()
{
	/// <summary>
	/// Only passes the gesture to the base reset; no continuous-specific state is cleared here.
	/// </summary>
	protected override void Reset( T gesture )
	{
		base.Reset( gesture );
	}
	
	/// <summary>
	/// Base handling runs first. Started and Ended always raise the event, a failure straight out
	/// of Ready raises none, and InProgress raises nothing here.
	/// </summary>
	protected override void OnStateChanged( Gesture sender )
	{
		base.OnStateChanged( sender );
		
		T gesture = (T)sender;
		switch( gesture.State )
		{
			case GestureRecognitionState.Started:
				RaiseEvent( gesture );
				break;
				
			case GestureRecognitionState.Ended:
				RaiseEvent( gesture );
				break;
				
			case GestureRecognitionState.Failed:
				if( gesture.PreviousState != GestureRecognitionState.Ready )
					RaiseEvent( gesture );
				break;
		}
	}	
}
