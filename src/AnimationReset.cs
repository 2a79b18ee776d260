using UnityEngine;
using System.Collections;

/// <summary>
/// After a delay, puts each legacy Animation on the first frame of defaultAnimation and leaves it
/// stopped.
/// </summary>
public class AnimationReset : MonoBehaviour {
	public AnimationClip defaultAnimation;
	public Animation[] animComponents;
	public float delay;
	
	void OnEnable () {
		StartCoroutine(Reset());
	}

	private IEnumerator Reset(){
		yield return new WaitForSeconds(delay);
		foreach(Animation animComponent in animComponents){
			if(animComponent != null && animComponent.gameObject.activeSelf){
				animComponent.Play(defaultAnimation.name);
				animComponent[defaultAnimation.name].time =0;
				// Waiting one frame lets the Animation sample frame 0 before Stop. Without it the
				// pose would not change.
				yield return null; //this will wait for next Update loop.
				animComponent.Stop();
				//now it will be just in pause mode.
			}
		}
	}
}
