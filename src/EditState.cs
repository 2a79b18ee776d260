/*
 * A MoveState whose gestures go to the special-event, pick-window, entity-placement and
 * main-camera listeners, and which clears all toasters and ends any tool interaction on entry.
 */
using UnityEngine;

public class EditState : MoveState 
{
	public static EditState Instance;
	/// <summary>
	/// Awake publishes the singleton and OnDestroy clears it.
	/// </summary>
	private void Awake()
	{
		Instance = this;
	}
	
	private void OnDestroy()
	{
		Instance = null;
	}	

	public override void Setup () 
	{ 
		base.AddListener (SVSpecialEventManager.Instance as IGestureListener);
		base.AddListener (PickWindowManager.Instance as IGestureListener);
		base.AddListener (EntityPlacementController.Instance as IGestureListener);
		base.AddListener (Camera.main.GetComponent<SVRtsCameraController>() as IGestureListener);
	}
	
	public override void OnEnterState ()
	{ 
		base.OnEnterState ();

		SVToaster.DismissAllToasters ();
		ToolInteractController.Instance.EndInteractionMode ();
	}

}
