/*
 * Sets the local x scale to the full screen width once in Awake, then removes itself.
 */
using UnityEngine;

public class FullWidthSprite : MonoBehaviour {
	
	void Awake() 
	{
		Vector3 fullScreenDimensions = SVUIManager.Instance.FullScreenDimensions;
		Vector3 scale = transform.localScale;
		scale.x = fullScreenDimensions.x;
		transform.localScale = scale;
		Destroy(this);
	}
}
