// Stands in for PinchGesture of the FingerGestures input library.

/// <summary>
/// A pinch: two fingers moving closer together or further apart.
/// </summary>
public class PinchGesture : ContinuousGesture
{
	/// <summary>
	/// The change of the distance between the two fingers since the last frame, in screen pixels
	/// (positive when they move apart).
	/// </summary>
	public float Delta { get; internal set; }
}
