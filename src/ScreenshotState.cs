/*
 * MoveState variant in which only the camera controller listens; entering dismisses all toasters
 * and ends the tool interaction mode.
 */
using UnityEngine;


public class ScreenshotState : MoveState
{
	public static ScreenshotState Instance;
	
	public ScreenshotState ()
	{
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	public override void Setup()
	{
		AddListener(Camera.main.GetComponent<SVRtsCameraController>());
	}
	
	public override void OnEnterState ()
	{
		base.OnEnterState ();
		
		SVToaster.DismissAllToasters();
		ToolInteractController.Instance.EndInteractionMode();
	}
}
