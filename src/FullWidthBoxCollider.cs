/*
 * Runs once in Awake to stretch the BoxCollider across the full screen width times Scale, and
 * centres it horizontally on the parent's origin. It then removes itself.
 */
using UnityEngine;

public class FullWidthBoxCollider : MonoBehaviour {
	
	public float Scale = 1f;
	
	void Awake() 
	{
		Vector3 fullScreenDimensions = SVUIManager.Instance.FullScreenDimensions;
		Vector3 scale = transform.localScale;
		Vector3 localPosition = transform.localPosition;
		
		BoxCollider collider = GetComponent<BoxCollider>();
		if (collider != null)
		{
			// Dividing by the local x scale converts the width into local units. For example, with
			// a screen width of 1024, Scale 1 and scale.x 2, the size is 512, which covers 1024 in
			// parent space. The new centre offsets localPosition so that the collider sits at the
			// parent's x = 0.
			collider.size = new Vector3((Scale * fullScreenDimensions.x) / scale.x, Scale * collider.size.y, collider.size.z);
			collider.center = new Vector3(-localPosition.x / scale.x, collider.center.y, collider.center.z);
		}
		Destroy(this);
	}
}
