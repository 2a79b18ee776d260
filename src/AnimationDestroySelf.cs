/*
 * Its public method destroys the GameObject this component is on.
 */
using UnityEngine;

public class AnimationDestroySelf : MonoBehaviour {
	public void DestroySelf(){
		GameObject.Destroy(gameObject);
	}
}
