/// <summary>
/// Allows for decission when to complete a reset request: immediatly, next frame, or end of a touch lifetime
/// </summary>
public enum GestureResetMode {
	
	/// <summary>
	/// Default is 0, the mode used when none is set.
	/// </summary>
	Default,
	NextFrame,
   EndOfTouchSequence
}
