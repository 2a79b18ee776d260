/// <summary>
/// Gesture listener. Receives gesture events
/// </summary>
public interface IGestureListener
{
	/// <summary>
	/// Returns a bool, letting a listener report whether it handled the gesture.
	/// </summary>
	bool HandleGesture(SVGestureEvent gesture);
}
