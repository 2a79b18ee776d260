// Stands in for FingerUpDetector of the FingerGestures input library.

/// <summary>
/// Raises OnFingerUp for each finger that was lifted this frame.
/// </summary>
public class FingerUpDetector : FingerEventDetector<FingerUpEvent>
{
	public event FingerEventHandler OnFingerUp;

	protected override void ProcessFinger(FingerGestures.Finger finger)
	{
		if (finger.IsDown || !finger.WasDown)
		{
			return;
		}
		FingerUpEvent e = GetEvent(finger, "OnFingerUp");
		UpdateSelection(e);
		if (OnFingerUp != null)
		{
			OnFingerUp(e);
		}
	}
}
