/*
 * Runs a single mill recipe window that follows a tapped object while a static flag marks
 * interaction mode as active. EnterInteractionMode creates the window once, reuses it on later
 * calls, fills it with the mill data and the world entities of the mill's group, and turns the
 * flag on. EndInteractionMode destroys the window, clears the flag, raises the static end event
 * and dismisses tooltips. A UI freeze, an opened dialog, or an ending, tap or finger-down gesture
 * each trigger it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MillRecipeDragController : MonoBehaviour, IGestureListener
{
	#region Public Fields

	public static MillRecipeDragController _instance;

	public GameObject UIPrefab;
	public MillRecipeWindow _toolUI;
	private bool interactionModeEnabled = false;

	public static event Action OnEndInteractionMode;
	public static void RaiseEndInteractionMode()
	{
		// With no subscribers the event is null, so it is invoked only when someone listens.
		if (OnEndInteractionMode != null)
			OnEndInteractionMode();
	}

	#endregion

	public static MillRecipeDragController Instance
	{
		get
		{
			return _instance;
		}
	}

	#region MonoBehaviour Methods

	void Awake()
	{
		// Keeps the first instance registered, so a later copy never replaces Instance.
		if (_instance != null)
		{
			return;
		}
		_instance = this;
	}

	// Use this for initialization
	void Start()
	{
		TormeVexNotifications.UIFrozen += UIFrozenCallback;
		TormeVexNotifications.UIOpenDialog += TormeVexNotifications_UIOpenDialog;
	}

	void OnDestroy()
	{
		TormeVexNotifications.UIFrozen -= UIFrozenCallback;
		TormeVexNotifications.UIOpenDialog -= TormeVexNotifications_UIOpenDialog;
	}

	void UIFrozenCallback(bool freeze)
	{
		if (freeze)
		{
			EndInteractionMode();
		}
	}

	/// <summary>
	/// This method is parented under TapToolController-- this is really for transforming the input control to SVInput.
	/// </summary>
	/// <param name="targetObject">Target object.</param>
	public bool EnterInteractionMode(GameObject targetObject, ProtoMill millData)
	{
		HashSet<GameObject> worldEntities = SVEntitiesManager.GetWorldEntitiesByGroupName(millData.groupName);
		// Unlike a minimum-size group check, the shown code returns true here whatever the group
		// holds.
		gameObject.SetActive(true);
		
		// Create the seed window
		if(_toolUI == null)
			_toolUI = SVUIManager.Instance.CreateUIElement<MillRecipeWindow>(UIPrefab);
		
		_toolUI.Setup(targetObject, worldEntities, millData);
		// Follow target
		SVUIFollowTarget followTarget = _toolUI.GetComponent<SVUIFollowTarget>();
		if (followTarget != null)
		{
			followTarget.Target = targetObject.transform;
		}
		
		interactionModeEnabled = true;
		
		return true;
	}

	/// <summary>
	/// Temporary hide the seed bag window when user taps the add recipe button 
	/// </summary>
	public void HideSeedWindow()
	{
		if (_toolUI != null)
		{
			// Only deactivates the window, so the flag stays on and a later gesture still destroys
			// it.
			_toolUI.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// End interaction mode.
	/// </summary>
	public void EndInteractionMode()
	{
		if( _toolUI != null )
		{
			Destroy( _toolUI.gameObject );
			_toolUI = null;
		}

		interactionModeEnabled = false;
		RaiseEndInteractionMode();
		SVTooltip.DismissAllTooltips();
	}

	void TormeVexNotifications_UIOpenDialog( string dialogId )
	{
		EndInteractionMode();
	}
	#endregion MonoBehaviour Methods
	
	public bool HandleGesture(SVGestureEvent gesture)
	{
		if(!interactionModeEnabled)
		{
			return false;
		}
		
		if (gesture.Phase == GesturePhase.End || gesture is SVTapEvent || gesture is SVFingerDownEvent)
		{
			EndInteractionMode();
		}
		
		// True only while the mode stays on; after EndInteractionMode above, the flag is false, so
		// this returns false.
		return interactionModeEnabled;
	}
}
