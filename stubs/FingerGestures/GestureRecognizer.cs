// Stands in for GestureRecognizer<T> of the FingerGestures input library: the frame loop of a recognizer.
using UnityEngine;

/// <summary>
/// Recognizes one kind of gesture from the fingers, frame by frame. Tracking begins when the
/// required number of fingers is down and one of them went down this frame; each frame after,
/// the recognizer's Recognize gives the gesture's next state. Ended and Failed end the tracking
/// and reset the gesture. OnGesture is raised by RaiseEvent (the subclasses pick the states that
/// raise it) and on every frame the gesture is InProgress.
/// </summary>
public abstract class GestureRecognizer<T> : MonoBehaviour where T : Gesture, new()
{
	public delegate void GestureEventHandler(T gesture);

	/// <summary>
	/// Raised with the gesture when it is recognized or changes.
	/// </summary>
	public event GestureEventHandler OnGesture;

	/// <summary>
	/// Asked whether a gesture may begin; null lets every gesture begin.
	/// </summary>
	public GestureRecognizerDelegate Delegate;

	private T gesture;
	private bool tracking;

	/// <summary>
	/// How many fingers make the gesture.
	/// </summary>
	protected virtual int RequiredFingerCount
	{
		get { return 1; }
	}

	protected T CurrentGesture
	{
		get
		{
			if (gesture == null)
			{
				gesture = new T();
				gesture.StateChanged = OnStateChanged;
			}
			return gesture;
		}
	}

	/// <summary>
	/// Whether the delegate (if any) lets the gesture begin with these fingers.
	/// </summary>
	protected bool CanBegin(T gesture, FingerGestures.IFingerList touches)
	{
		return Delegate == null || Delegate.CanBegin(gesture, touches);
	}

	/// <summary>
	/// Called when tracking begins, with the gesture's fingers, start position and start time
	/// set; false drops the gesture.
	/// </summary>
	protected abstract bool OnBegin(T gesture, FingerGestures.IFingerList touches);

	/// <summary>
	/// The gesture's state for this frame, from the fingers that are down.
	/// </summary>
	protected abstract GestureRecognitionState Recognize(T gesture, FingerGestures.IFingerList touches);

	protected virtual void OnStateChanged(Gesture sender)
	{
	}

	/// <summary>
	/// Back to Ready, with no fingers.
	/// </summary>
	protected virtual void Reset(T gesture)
	{
		gesture.ClearFingers();
		if (gesture.State != GestureRecognitionState.Ready)
		{
			gesture.State = GestureRecognitionState.Ready;
		}
	}

	protected void RaiseEvent(T gesture)
	{
		if (OnGesture != null)
		{
			OnGesture(gesture);
		}
	}

	protected virtual void Update()
	{
		FingerGestures.IFingerList touches = FingerGestures.Touches;
		T current = CurrentGesture;
		if (!tracking)
		{
			if (touches.Count != RequiredFingerCount || !AnyWentDown(touches))
			{
				return;
			}
			current.SetFingers(touches);
			current.StartPosition = Centre(touches);
			current.Position = current.StartPosition;
			current.StartTime = Time.time;
			if (!OnBegin(current, touches))
			{
				current.ClearFingers();
				return;
			}
			tracking = true;
		}
		GestureRecognitionState next = Recognize(current, touches);
		if (next != current.State)
		{
			current.State = next;
		}
		if (next == GestureRecognitionState.InProgress)
		{
			RaiseEvent(current);
		}
		if (next == GestureRecognitionState.Ended || next == GestureRecognitionState.Failed)
		{
			tracking = false;
			Reset(current);
		}
	}

	/// <summary>
	/// The mean position of the fingers.
	/// </summary>
	protected static Vector2 Centre(FingerGestures.IFingerList fingers)
	{
		Vector2 sum = Vector2.zero;
		foreach (FingerGestures.Finger finger in fingers)
		{
			sum += finger.Position;
		}
		return fingers.Count == 0 ? sum : sum / fingers.Count;
	}

	private static bool AnyWentDown(FingerGestures.IFingerList touches)
	{
		foreach (FingerGestures.Finger finger in touches)
		{
			if (!finger.WasDown)
			{
				return true;
			}
		}
		return false;
	}
}
