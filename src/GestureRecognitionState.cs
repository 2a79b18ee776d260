/// <summary>
/// Recognition states of a gesture
/// </summary>
public enum GestureRecognitionState {
	
	Ready,
	Started, 
	InProgress, 
	Failed, 
	Ended, 
	/// <summary>
	/// This is an alias of Ended, value 4; ToString may print either name.
	/// </summary>
	Recognized = Ended,
}
