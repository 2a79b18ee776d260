// Stands in for TapGesture of the FingerGestures input library.

/// <summary>
/// A tap: a finger down and up again soon, without moving far.
/// </summary>
public class TapGesture : DiscreteGesture
{
}
