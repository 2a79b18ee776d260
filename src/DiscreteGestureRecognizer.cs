/// <summary>
/// Base class for discrete gesture recognizers
/// </summary>
public abstract class DiscreteGestureRecognizer<T> : GestureRecognizer<T> where T : DiscreteGesture, new()
{	
	protected override void OnStateChanged( Gesture sender )
	{
		base.OnStateChanged( sender );
		
		T gesture = (T)sender;
		// Only Ended raises an event. Started, InProgress and Failed pass without one.
		if( gesture.State == GestureRecognitionState.Ended )
			RaiseEvent( gesture );
	}
}
