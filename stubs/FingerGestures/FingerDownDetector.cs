// Stands in for FingerDownDetector of the FingerGestures input library.

/// <summary>
/// Raises OnFingerDown for each finger that went down this frame.
/// </summary>
public class FingerDownDetector : FingerEventDetector<FingerDownEvent>
{
	public event FingerEventHandler OnFingerDown;

	protected override void ProcessFinger(FingerGestures.Finger finger)
	{
		if (!finger.IsDown || finger.WasDown)
		{
			return;
		}
		FingerDownEvent e = GetEvent(finger, "OnFingerDown");
		UpdateSelection(e);
		if (OnFingerDown != null)
		{
			OnFingerDown(e);
		}
	}
}
