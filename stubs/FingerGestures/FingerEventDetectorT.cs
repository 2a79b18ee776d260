// Stands in for FingerEventDetector<T> of the FingerGestures input library.

/// <summary>
/// Watches every finger each frame and hands each to ProcessFinger with the finger's own event
/// object of type T.
/// </summary>
public abstract class FingerEventDetector<T> : FingerEventDetector where T : FingerEvent, new()
{
	public delegate void FingerEventHandler(T eventData);

	private readonly T[] events = new T[FingerGestures.MaxFingers];

	/// <summary>
	/// The event object of the finger, named after the detector's event.
	/// </summary>
	protected T GetEvent(FingerGestures.Finger finger, string name)
	{
		T e = events[finger.Index];
		if (e == null)
		{
			e = new T();
			e.Detector = this;
			e.Finger = finger;
			events[finger.Index] = e;
		}
		e.Name = name;
		return e;
	}

	protected abstract void ProcessFinger(FingerGestures.Finger finger);

	protected virtual void Update()
	{
		foreach (FingerGestures.Finger finger in FingerGestures.Fingers)
		{
			ProcessFinger(finger);
		}
	}
}
