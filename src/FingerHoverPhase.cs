/// <summary>
/// Finger hover phase. Is the mouse hovering a particular object
/// None - default, no hover information
/// Enter - mouse entered object
/// Exit - mouse exited object
/// </summary>
public enum FingerHoverPhase {

	/// <summary>
	/// Mirrors HoverPhase member for member: None 0, Enter 1, Exit 2.
	/// </summary>
	None,
	Enter,
	Exit,
}
