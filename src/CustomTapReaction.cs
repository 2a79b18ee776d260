/*
 * On touch, focuses the main camera's SVRtsCameraController on this object shifted by an offset,
 * at a given distance, over 1 second. A RuinBehavior on the same object replaces the default
 * offset and distance.
 */
using UnityEngine;

public class CustomTapReaction : MonoBehaviour {
   
	public Vector3 defaultOffset = new Vector3(300,0,0);
	public float defaultDistance = 1000;

	public void OnTouch()
	{
		Vector3 position = defaultOffset;
		float distance = defaultDistance;
		
		RuinBehavior ruin = GetComponent<RuinBehavior>();
		if( null != ruin ) 
		{
			position = ruin.PanOffset;
			distance = ruin.CameraDistance;
		}
		
		SVRtsCameraController cameraController = Camera.main.GetComponent<SVRtsCameraController>();
        if (cameraController != null)
        {
			Vector3 target = this.gameObject.transform.position;
			// Only the x and y of the offset are applied; its z is dropped.
			target += new Vector3(position.x, position.y, 0);
			
			cameraController.FocusAtLocation(target, distance, 1f );
        }
	}
}
