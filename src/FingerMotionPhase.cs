/// <summary>
/// Finger motion phase. Is a finger currently touching the screen?
/// None - no finger events for a certain gesture
/// Started - finger has touched screen
/// Updated - finger has moved, stationary, and updated
/// Ended - finger has been lifted from screen
/// </summary>
public enum FingerMotionPhase {

	/// <summary>
	/// Same names and numbers as ContinuousGesturePhase, from None 0 to Ended 3.
	/// </summary>
	None,
	Started,
	Updated,
	Ended
}
