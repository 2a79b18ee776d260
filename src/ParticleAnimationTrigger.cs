/*
 * Plays a particle system when a named animation clip reaches a normalized-time point, then
 * re-arms once the particles stop. Disables itself if no particle system is assigned.
 */
using UnityEngine;

public class ParticleAnimationTrigger : MonoBehaviour
{
	public AnimationClip triggerAnim;
	public float triggerPoint;
	public ParticleSystem fxToTrigger;
	
	private Animation animControl;
	private bool hasTriggered;
	
	void Start()
	{
		animControl = (Animation)gameObject.GetComponent("Animation");
	}
	
	void Update()
	{
		if(fxToTrigger == null)
		{
			enabled = false;
			return;
		}
		
		float val = animControl.GetComponent<Animation>()[triggerAnim.name].normalizedTime;		
		// The window is 0.05 wide: with triggerPoint 0.5, values from 0.5 to 0.55 fire, so a frame
		// that jumps past the window skips the play.
		if(!hasTriggered && animControl.GetComponent<Animation>()[triggerAnim.name].enabled && val >= triggerPoint && val <= triggerPoint + 0.05f)
		{   
			fxToTrigger.Play();
			hasTriggered = true;
		}
		
		if(hasTriggered == true && fxToTrigger.isStopped)
		{
			fxToTrigger.Stop();
			hasTriggered = false;
		}
	}

}
