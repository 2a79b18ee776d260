// Stands in for LongPressGesture of the FingerGestures input library.

/// <summary>
/// A long press: a finger held down in place long enough.
/// </summary>
public class LongPressGesture : DiscreteGesture
{
}
