// Stands in for FingerHoverDetector of the FingerGestures input library.
using UnityEngine;

/// <summary>
/// Follows the object under each finger that is down: raises OnFingerHover with Exit when the
/// finger leaves an object (or lifts) and with Enter when it comes over a new one.
/// </summary>
public class FingerHoverDetector : FingerEventDetector<FingerHoverEvent>
{
	public event FingerEventHandler OnFingerHover;

	private readonly GameObject[] hovered = new GameObject[FingerGestures.MaxFingers];

	protected override void ProcessFinger(FingerGestures.Finger finger)
	{
		if (!finger.IsDown && hovered[finger.Index] == null)
		{
			return;
		}
		FingerHoverEvent e = GetEvent(finger, "OnFingerHover");
		GameObject previous = hovered[finger.Index];
		GameObject current = null;
		if (finger.IsDown)
		{
			UpdateSelection(e);
			current = e.Selection;
		}
		if (current == previous)
		{
			return;
		}
		hovered[finger.Index] = current;
		if (previous != null)
		{
			e.Selection = previous;
			Raise(e, FingerHoverPhase.Exit);
		}
		if (current != null)
		{
			e.Selection = current;
			Raise(e, FingerHoverPhase.Enter);
		}
	}

	private void Raise(FingerHoverEvent e, FingerHoverPhase phase)
	{
		e.Phase = phase;
		if (OnFingerHover != null)
		{
			OnFingerHover(e);
		}
	}
}
