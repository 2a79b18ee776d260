// Stands in for FingerUpEvent of the FingerGestures input library.

/// <summary>
/// A finger went up.
/// </summary>
public class FingerUpEvent : FingerEvent
{
}
