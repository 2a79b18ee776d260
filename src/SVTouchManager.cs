/*
 * Subscribes to its assigned finger detectors and gesture recognizers and wraps each raw event in
 * an SV event. Each event is dispatched to CurrentListener only when ShouldCallback passes, and
 * always to the static Gesture event. As recognizer delegate, it also stops tap and drag gestures
 * from starting when a touch hits UI, there is no listener, or input processing is off.
 * Subscriptions are made in Start and removed in OnDestroy. Static helpers project screen points
 * onto a horizontal world plane.
 */
using UnityEngine;

public sealed class SVTouchManager : GestureRecognizerDelegate
{	
	/// <summary>
	/// Holds the last constructed SVTouchManager; OnDestroy sets it back to null.
	/// </summary>
	public static SVTouchManager Instance;
	
	public IGestureListener CurrentListener;
	
	
	public TapRecognizer tapRecognizer;
	public DragRecognizer dragRecognizer;
	public LongPressRecognizer longPressRecognizer;
	public PinchRecognizer pinchRecognizer;
	
	public FingerDownDetector fingerDownDetector;
	public FingerUpDetector fingerUpDetector;
	public FingerHoverDetector fingerHoverDetector;
	
	/// <summary>
	/// When false, ShouldCallback fails so CurrentListener gets nothing, and hover events are
	/// dropped entirely. Other events still reach the static Gesture event.
	/// </summary>
	public bool ProcessInput = true;
	/// <summary>
	/// When true, touches that hit UI via UICamera.Raycast are withheld from CurrentListener and
	/// block tap and drag recognition.
	/// </summary>
	public bool guiTouchSwallow = true;

	public SVTouchManager()
	{
		if ( this.GetType() == typeof( SVTouchManager ) ) 
		{
			Instance = this;
		}
	}

	void Start()
	{
		RegisterRecognizers();
	}

	void OnDestroy()
	{
		DeregisterRecognizers();
		Instance = null;
	}

	private void RegisterRecognizers()
	{
		if ( fingerDownDetector != null )
		{
			fingerDownDetector.OnFingerDown += new FingerEventDetector<FingerDownEvent>.FingerEventHandler( OnFingerDown );
		}
		
		if ( fingerUpDetector != null )
		{
			fingerUpDetector.OnFingerUp += new FingerEventDetector<FingerUpEvent>.FingerEventHandler( OnFingerUp );
		}
		
		if ( fingerHoverDetector != null )
		{
			fingerHoverDetector.OnFingerHover += new FingerEventDetector<FingerHoverEvent>.FingerEventHandler( OnFingerHover );
		}
		
		if ( tapRecognizer != null )
		{
			tapRecognizer.OnGesture += new GestureRecognizer<TapGesture>.GestureEventHandler( OnTap );
			// Only tap and drag get this manager as Delegate, so CanBegin filters just those two;
			// long press and pinch start without that check.
			tapRecognizer.Delegate = this;
		}
		
		if ( dragRecognizer != null )
		{
			dragRecognizer.OnGesture += new GestureRecognizer<DragGesture>.GestureEventHandler( OnDrag );
			dragRecognizer.Delegate = this;
		}
		
		if ( longPressRecognizer != null )
		{
			longPressRecognizer.OnGesture += new GestureRecognizer<LongPressGesture>.GestureEventHandler( OnLongPress );
		}
		
		if ( pinchRecognizer != null )
		{
			pinchRecognizer.OnGesture += new GestureRecognizer<PinchGesture>.GestureEventHandler( OnPinch );
		}
	}
	
	private void DeregisterRecognizers()
	{
		if ( fingerDownDetector != null )
		{
			// Removal matches delegates by target and method, so a new delegate wrapping the same
			// handler unsubscribes the one added at registration.
			fingerDownDetector.OnFingerDown -= new FingerEventDetector<FingerDownEvent>.FingerEventHandler( OnFingerDown );
		}
		
		if ( fingerUpDetector != null )
		{
			fingerUpDetector.OnFingerUp -= new FingerEventDetector<FingerUpEvent>.FingerEventHandler( OnFingerUp );
		}
		
		if ( fingerHoverDetector != null )
		{
			fingerHoverDetector.OnFingerHover -= new FingerEventDetector<FingerHoverEvent>.FingerEventHandler( OnFingerHover );
		}
		
		if ( tapRecognizer != null )
		{
			tapRecognizer.OnGesture -= new GestureRecognizer<TapGesture>.GestureEventHandler( OnTap );
		}
		
		if ( dragRecognizer != null )
		{
			dragRecognizer.OnGesture -= new GestureRecognizer<DragGesture>.GestureEventHandler( OnDrag );
		}
		
		if ( longPressRecognizer != null )
		{
			longPressRecognizer.OnGesture -= new GestureRecognizer<LongPressGesture>.GestureEventHandler( OnLongPress );
		}
		
		if ( pinchRecognizer != null )
		{
			pinchRecognizer.OnGesture -= new GestureRecognizer<PinchGesture>.GestureEventHandler( OnPinch );
		}
	}

	/// <summary>
	/// Every touch must pass ShouldCallback. One failing touch stops the gesture, and an empty
	/// touch list allows it.
	/// </summary>
	public override bool CanBegin(Gesture gesture, FingerGestures.IFingerList touches)
	{
		foreach( var item in touches )
		{	

			// A drag is checked at PreviousPosition, where the finger was before the movement that
			// triggered recognition, not where it has moved to.
			if ( gesture is DragGesture) { 
				if ( ! ShouldCallback( item.PreviousPosition ) ) 
				{
					return false;
				}
			} 
			else if ( ! ShouldCallback( item.Position) )
			{
				return false;
			}
		}
		
		return true;
	}
	
	
	public static Vector3 PointerPositionOnGround{
		get
		{
			return GroundPositionFromScreen( Input.mousePosition );
		}
	}
	
	public static Vector3 GroundPositionFromScreen( Vector3 screenPosition )
	{
		return GroundPositionFromScreenAndYOffGround( screenPosition , 0);
	}

	/// <summary>
	/// Example: a ray from (2,10,0) pointing straight down meets the plane at y=1 after distance 9,
	/// giving (2,1,0).
	/// </summary>
	public static Vector3 GroundPositionFromScreenAndYOffGround( Vector3 screenPosition , float y){
		try
		{
			if ( Camera.main != null )
			{
				Ray ray = Camera.main.ScreenPointToRay( screenPosition );
				
				// Flat lane coordinates (0, y, 0), Normal (0, 1, 0)
				Plane flatHorizontalLane = new Plane( Vector3.up, new Vector3(0, y, 0) );
				float distance = 0;
				
				// Raycast fails when the ray is parallel to the plane or points away from it. That
				// case, a missing main camera and any exception all return Vector3.zero.
				if ( flatHorizontalLane.Raycast( ray, out distance ) )
				{
					return ray.GetPoint( distance );
				}
			}
		}
		catch ( System.Exception )
		{
		}

		return Vector3.zero;
	}
	

	private bool ShouldCallback( Vector2 position )
	{
		if ( CurrentListener == null )
		{
			return false;
		}

		// A missing listener fails first, so callers may dereference CurrentListener only after
		// this returns true.
		if ( guiTouchSwallow && UICamera.Raycast( position ) ) {
			return false;
		}

		return this.ProcessInput;
	}

	public static event System.Action<SVGestureEvent> Gesture;
	public void TriggerGesture( SVGestureEvent g)
	{
		if( SVTouchManager.Gesture != null)
		{
			SVTouchManager.Gesture( g );
		}
	}
	
	private void OnFingerDown( FingerDownEvent e )
	{
		SVFingerDownEvent newEvent = new SVFingerDownEvent( e );
		
		if ( ShouldCallback( e.Position ) )
		{
			CurrentListener.HandleGesture( newEvent );
		}

		// Runs even when ShouldCallback failed, so Gesture subscribers see every finger-down
		// regardless of the listener, UI hits or ProcessInput.
		TriggerGesture( newEvent );
	}
	
	private void OnFingerUp( FingerUpEvent e )
	{
		SVFingerUpEvent newEvent = new SVFingerUpEvent( e );
		
		if ( ShouldCallback( e.Position ) )
		{
			CurrentListener.HandleGesture( newEvent );
		}

		TriggerGesture( newEvent );
	}
	
	private void OnFingerHover( FingerHoverEvent e )
	{
		// Unlike the other handlers, this drops hover before wrapping it, so with ProcessInput off
		// not even the static Gesture event sees it.
		if(!this.ProcessInput){
			return;
		}

		SVFingerHoverEvent newEvent = new SVFingerHoverEvent( e );

		if ( ShouldCallback( e.Position ) )
		{
			CurrentListener.HandleGesture( newEvent );
		}

		TriggerGesture( newEvent );
	}
	
	private void OnDrag( DragGesture e )
	{	
		SVDragEvent newEvent = new SVDragEvent( e );
		
		if ( ShouldCallback( e.Position ) )
		{
			CurrentListener.HandleGesture( newEvent );
		}

		TriggerGesture( newEvent );
	}
	
	private void OnTap( TapGesture e )
	{
		SVTapEvent newEvent = new SVTapEvent( e );
		
		if ( ShouldCallback( e.Position ) )
		{
			CurrentListener.HandleGesture( newEvent );
		}

		TriggerGesture( newEvent );
	}
	
	private void OnLongPress( LongPressGesture e )
	{
		SVHoldEvent newEvent = new SVHoldEvent( e );
		
		if ( ShouldCallback( e.Position ) )
		{
			CurrentListener.HandleGesture( newEvent );
		}

		TriggerGesture( newEvent );
	}
	
	private void OnPinch( PinchGesture e )
	{
		SVPinchEvent newEvent = new SVPinchEvent( e );
		
		if( ShouldCallback( e.Position ) )
		{
			CurrentListener.HandleGesture( newEvent );
		}

		TriggerGesture( newEvent );
	}
	
}
