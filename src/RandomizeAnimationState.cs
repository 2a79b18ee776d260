using UnityEngine;
/// <summary>
///  Randomized animations within a given range. Be sure to attach to the root of the animation state machine, not the direct anim.
/// </summary>

public class RandomizeAnimationState : StateMachineBehaviour {
	public int low; // Set the low of the range of animations. 
	public int high; // Set the high of the range of animations. 
	public string paramName = "idleIndex"; // Set the param name within the animation controller to control.

	//OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Remind, our randomized returns end range non-inclusive. Setting intAnim results in self-looping animation
		int intAnim = Random.Range (low, high); 
		// Setting the same index as the current one replays that state, giving a self-loop.
		animator.SetInteger (paramName, intAnim);
	}
}
