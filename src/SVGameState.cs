using System.Collections.Generic;
using UnityEngine;

public class SVGameState : MonoBehaviour, IGestureListener
{
	public GameObject HudPrefab;
	public bool isPersistent;
	public bool guiTouchSwallow = true;
	
	private bool _isSetup = false;
	/// <summary>
	/// Earlier listeners get the gesture first. A listener is never added twice.
	/// </summary>
	private List<IGestureListener> _orderedListeners = new List<IGestureListener>();
	public virtual bool shouldHidePicks
	{
		get { return false; }
	}

	protected void AddListenerFirst( IGestureListener listener )
	{
		if( _orderedListeners.IndexOf( listener ) < 0 )
			_orderedListeners.Insert( 0, listener );
	}

	protected void AddListener( IGestureListener listener )
	{
		if( _orderedListeners.IndexOf( listener ) < 0 )
			_orderedListeners.Add( listener );
	}

	protected void RemoveListener( IGestureListener listener )
	{
		_orderedListeners.Remove( listener );
	}
	
	public virtual void Setup()
	{
	}
	
	public virtual void OnEnterState()
	{
		SVUIManager.Instance.SwitchHUD( GetHUDPrefab() );

		if ( SVTouchManager.Instance != null )
		{
			SVTouchManager.Instance.guiTouchSwallow = guiTouchSwallow;
		}

		// Setup runs only once per instance, on the first time it enters.
		if(!_isSetup)
		{
			Setup();
			_isSetup = true;
		}
	}

	protected virtual GameObject GetHUDPrefab()
	{
		return HudPrefab;
	}
	
	public virtual void OnExitState()
	{
	}
	
	//Return true to stop all other classes with listeners from also getting the touch
	//Can return false if still want objects further down the listener hierarchy to get to also get this touch
	public bool HandleGesture( SVGestureEvent gesture )
	{
		bool ret = false;
		
		foreach( IGestureListener listener in _orderedListeners )
		{
			if( listener.HandleGesture( gesture ) == true )
			{
				//Whenever someone actually processes the gesture, we don't want anyone else
				//getting the gesture.
				ret = true;
				break;
			}
		}
			
		return ret;
	}
}
