/// <summary>
/// Defines the phases of a gesture. Note that for continuous gestures a state begans and ends
/// </summary>
public enum GesturePhase {
	
	None, // The gesture was in an initial state, or has ended without being recognized
	Begin, // The gesture was in began state
	InProgress, // The gesture was in updated state
	End, // The gesture has ended and was successfully recognized
	/// <summary>
	/// Instant is 4, after End, so it lies outside the Begin-to-End range.
	/// </summary>
	Instant, // The gesture is a one-off
}
