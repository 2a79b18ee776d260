// Stands in for FingerHoverEvent of the FingerGestures input library.

/// <summary>
/// A finger came over an object (Enter) or left it (Exit); Selection is that object.
/// </summary>
public class FingerHoverEvent : FingerEvent
{
	public FingerHoverPhase Phase { get; internal set; }
}
