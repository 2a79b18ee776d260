// Stands in for DragGesture of the FingerGestures input library.
using UnityEngine;

/// <summary>
/// A drag: a finger moved past a threshold, followed until it lifts.
/// </summary>
public class DragGesture : ContinuousGesture
{
	/// <summary>
	/// The move since the last frame, in screen pixels.
	/// </summary>
	public Vector2 DeltaMove { get; internal set; }

	/// <summary>
	/// The move since the finger went down, in screen pixels.
	/// </summary>
	public Vector2 TotalMove { get; internal set; }
}
