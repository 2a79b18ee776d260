// Stands in for FingerDownEvent of the FingerGestures input library.

/// <summary>
/// A finger went down.
/// </summary>
public class FingerDownEvent : FingerEvent
{
}
