/*
 * Wraps finger events and recognized gestures in one abstract type exposing touch count, phase and
 * screen position, so listeners can handle every input kind through SVGestureEvent. Finger
 * wrappers always report one touch and phase None. Gesture wrappers map discrete gestures to
 * Instant and continuous ones to Begin, InProgress or End. The concrete subclasses fix the generic
 * source type and add kind-specific data such as drag deltas, pinch distance or hover timing.
 * SVTouchManager builds one of these per incoming event.
 */
using UnityEngine;

public abstract class SVGestureEvent
{
	public abstract int TouchCount{
		get;
	}
	
	public abstract GesturePhase Phase{
		get;
	}
	
	public abstract Vector2 Position{
		get;
	}
}

public class SVFingerGestureEvent<T> : SVGestureEvent where T:FingerEvent
{
	public T eventSource;
	
	public SVFingerGestureEvent ()
	{	
	}
	public SVFingerGestureEvent (T source)
	{
		eventSource = source;
	}

	public override int TouchCount {
		get {
			// A finger event belongs to exactly one finger, so this is fixed whatever the source.
			return 1;
		}
	}
	
	public override GesturePhase Phase {
		get {
			return GesturePhase.None;
		}
	}
	
	public override Vector2 Position {
		get {
			return eventSource != null ? eventSource.Position : Vector2.zero;
		}
	}
}

public class SVGestureEvent<T> : SVGestureEvent where T:Gesture
{
	public T eventSource;
	public SVGestureEvent ()
	{	
	}
	
	public SVGestureEvent (T source)
	{
		eventSource = source;
	}
	
	public override int TouchCount {
		get {
			// Reads the source without a null check, so the event must be built with a source
			// before this is read.
			return eventSource.Fingers.Count;
		}
	}
	
	public override GesturePhase Phase {
		get {
			if(eventSource == null) {
				return GesturePhase.None;
			}

			// Discrete gestures fire once and have no begin or end sequence. A source that is
			// neither discrete nor continuous falls through to None.
			if(eventSource is DiscreteGesture) {
				return GesturePhase.Instant;
			}
			else if(eventSource is ContinuousGesture) {
				switch((eventSource as ContinuousGesture).Phase) {
					case ContinuousGesturePhase.Started:
						return GesturePhase.Begin;
					case ContinuousGesturePhase.Updated:
						return GesturePhase.InProgress;
					case ContinuousGesturePhase.Ended:
						return GesturePhase.End;
					default:
						return GesturePhase.None;
				}
			}

			return GesturePhase.None;
		}
	}
	
	public override Vector2 Position {
		get {
			return eventSource != null ? eventSource.Position : Vector2.zero;
		}
	}
}

public class SVFingerUpEvent : SVFingerGestureEvent<FingerUpEvent>
{
	public SVFingerUpEvent( FingerUpEvent newEvent )
	{
		this.eventSource = newEvent;
	}
}

public class SVFingerDownEvent : SVFingerGestureEvent<FingerDownEvent>
{
	public SVFingerDownEvent( FingerDownEvent newEvent )
	{
		this.eventSource = newEvent;
	}
}

public class SVFingerHoverEvent : SVFingerGestureEvent<FingerHoverEvent>
{
	public SVFingerHoverEvent( FingerHoverEvent newEvent )
	{
		this.eventSource = newEvent;
	}

	/// <summary>
	/// Set only when the hoverPhase getter is read during an Enter phase, and ElapsedTime measures
	/// from it. If that getter was never read on Enter, it stays 0 and ElapsedTime equals
	/// Time.time.
	/// </summary>
	float hoverStartTime;
	public HoverPhase hoverPhase
	{
		get{
			switch ( this.eventSource.Phase )
			{
			case FingerHoverPhase.Enter:
				hoverStartTime = Time.time;
				return HoverPhase.Enter;
			
			case FingerHoverPhase.Exit:
				return HoverPhase.Exit;
			
			default:
				return HoverPhase.None;
			}
		}
	}

	public float ElapsedTime
	{
		get{
			return Time.time - hoverStartTime;
		}
	}
	public RaycastHit hit
	{
		get{ return this.eventSource.Hit;}
	}

}

public class SVTapEvent : SVGestureEvent<TapGesture>
{
	public SVTapEvent( TapGesture newEvent )
	{
		this.eventSource = newEvent;
	}
}

public class SVDragEvent : SVGestureEvent<DragGesture>
{
	public SVDragEvent( DragGesture newEvent )
	{
		this.eventSource = newEvent;
	}

	public Vector2 Delta{
		get{ return (this.eventSource != null) ? this.eventSource.DeltaMove : Vector2.zero;}
	}
	
	public Vector2 TotalMove{
		get{ return (this.eventSource != null) ? this.eventSource.TotalMove : Vector2.zero;}
	}
}

public class SVPinchEvent : SVGestureEvent<PinchGesture>
{
	public SVPinchEvent( PinchGesture newEvent )
	{
		this.eventSource = newEvent;
	}

	public float CurrentDistance{
		// Expects at least two fingers and measures the distance between the first two positions.
		// For example, fingers at (100,0) and (40,80) are offset by (60,-80), giving 100 pixels.
		get { return (this.eventSource != null) ? (this.eventSource.Fingers[0].Position - this.eventSource.Fingers[1].Position).magnitude : 0.0f;}
	}
	public float DistanceDelta{
		get { return (this.eventSource != null) ? this.eventSource.Delta : 0.0f;}
	}

}

public class SVHoldEvent : SVGestureEvent<LongPressGesture>
{
	public SVHoldEvent( LongPressGesture newEvent )
	{
		this.eventSource = newEvent;
	}
}
