using UnityEngine;

using System;

/// <summary>
/// Encapsulates information about a finger event.
/// 
/// When triggered by some component, the FingerDown event will always have LeftMouseButton as its source finger
/// </summary>
public class FingerEvent
{
	/// <summary>
	/// Starts as an empty string rather than null until a detector names the event.
	/// </summary>
	string name = string.Empty;
	
	FingerEventDetector detector;
	
	FingerGestures.Finger finger;
	
	/// <summary>
	/// A default RaycastHit is held until a detector assigns a real one. Check Selection before
	/// relying on Hit.
	/// </summary>
	RaycastHit hit = new RaycastHit();
	
	GameObject selection;
	
	/// <summary>
	/// Name of the event
	/// </summary>
	public string Name
	{
		get { return name; }
		internal set { name = value; }
	}
	
	/// <summary>
	/// The detector that spawned this event
	/// </summary>
	public FingerEventDetector Detector
	{
		get { return detector; }
		internal set { detector = value; }
	}
	
	/// <summary>
	/// The finger that triggered the event
	/// </summary>
	public FingerGestures.Finger Finger
	{
		get { return finger; }
		internal set { finger = value; }
	}
	
	/// <summary>
	/// The screen position at which the event occurred. This will either be a touch position or a mouse position 
	/// depending on the source finger that triggered the event.
	/// </summary>
	public virtual Vector2 Position
	{
		// This reads the finger's current position on each call, and throws NullReferenceException
		// when Finger is unset.
		get { return finger.Position; }
		// On this base class, any assignment throws. Only a subclass that overrides Position can
		// accept a value.
		internal set { throw new System.NotSupportedException( "Setting position is not supported on " + GetType() ); }
	}
	
	/// <summary>
	/// The selected game object [if any]. This is equal to the Hit.transform.gameObject when the raycast actually hits a collider
	/// </summary>
	public GameObject Selection
	{
		get { return selection; }
		internal set { selection = value; }
	}
	
	/// <summary>
	/// The raycast hit point if the input event connected with a collider
	/// </summary>
	public RaycastHit Hit
	{
		get { return hit; }
		internal set { hit = value; }
	}
}
