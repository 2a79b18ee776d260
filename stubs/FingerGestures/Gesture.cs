// Stands in for Gesture of the FingerGestures input library: one gesture being recognized.
using System;
using UnityEngine;

/// <summary>
/// A gesture as its recognizer tracks it: its recognition state, its fingers, its position and
/// when it began. Setting State tells the recognizer.
/// </summary>
public abstract class Gesture
{
	private GestureRecognitionState state = GestureRecognitionState.Ready;
	private GestureRecognitionState previousState = GestureRecognitionState.Ready;
	private readonly FingerGestures.FingerList fingers = new FingerGestures.FingerList();

	/// <summary>
	/// Called with this gesture after each change of State.
	/// </summary>
	internal Action<Gesture> StateChanged;

	public GestureRecognitionState State
	{
		get { return state; }
		internal set
		{
			previousState = state;
			state = value;
			if (StateChanged != null)
			{
				StateChanged(this);
			}
		}
	}

	/// <summary>
	/// The state before the last change.
	/// </summary>
	public GestureRecognitionState PreviousState
	{
		get { return previousState; }
	}

	/// <summary>
	/// The fingers that make the gesture.
	/// </summary>
	public FingerGestures.IFingerList Fingers
	{
		get { return fingers; }
	}

	/// <summary>
	/// The screen position of the gesture.
	/// </summary>
	public Vector2 Position { get; internal set; }

	/// <summary>
	/// Where the gesture's fingers went down.
	/// </summary>
	public Vector2 StartPosition { get; internal set; }

	/// <summary>
	/// When the gesture's fingers went down (Time.time).
	/// </summary>
	public float StartTime { get; internal set; }

	/// <summary>
	/// Seconds since StartTime.
	/// </summary>
	public float ElapsedTime
	{
		get { return Time.time - StartTime; }
	}

	internal void SetFingers(FingerGestures.IFingerList touches)
	{
		fingers.Clear();
		foreach (FingerGestures.Finger finger in touches)
		{
			fingers.Add(finger);
		}
	}

	internal void ClearFingers()
	{
		fingers.Clear();
	}
}
