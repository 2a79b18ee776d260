using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays a loop clip, then after a random wait picks a weighted random clip, and repeats. Every
/// extra target plays the same clips.
/// </summary>
public class AnimationRandomizer : MonoBehaviour {
	
	public bool DoNotInterruptAnim;
	/// <summary>
	/// the animation that will be set to be the loop while waiting random time
	/// </summary>
	public AnimationClip loopAnimation;
	public AnimationClip[] randomAnimation; //the animation list we aare using
	public float rangeMin = 4f;
	public float rangeMax = 10f;
	/// <summary>
	/// Weights pair up with randomAnimation by index. Clips without a weight are never chosen.
	/// </summary>
	public float[] probability;
	// If we have multiple animations that all should be animated at the
	// same time, we'll trigger all the animation players.
	public AnimationPlayer[] extraTargets;

	List<KeyValuePair<AnimationClip,float>> probabilityList;
	
	float totalProbability = 0f;
	AnimationPlayer _target;
	
	public AnimationPlayer Target
	{
		get {
			return _target;
		}
	}
	
	bool _running = false;
	
	bool _triggerPlaying = false;
	
	void Start () {
		if(_target == null){
			_target = GetComponent<AnimationPlayer>();
		}
		if(_target == null){
			enabled = false;
			return;
		}
		Setup(_target);
	}
	
	public void Setup(AnimationPlayer ac){
		_target = ac;
		probabilityList = new List<KeyValuePair<AnimationClip, float>>();
		totalProbability = 0	;
		// Extra weights are ignored when probability is longer than randomAnimation.
		for(int i=0; i<randomAnimation.Length; i++){
			if(i<probability.Length){
				probabilityList.Add(new KeyValuePair<AnimationClip, float>(randomAnimation[i],probability[i]));
				totalProbability += probability[i];
			}
		}
		InitTarget ();
		if(!enabled){
			enabled = true;
		}
		// Setup can run while the component is already enabled. _running stops the target from
		// being initialised twice.
		OnEnable();
	}
	
	void OnEnable () {
		if(!_running){
			_running = true;
			_triggerPlaying = false;
			InitTarget();
		}
	}
	void OnDisable () {
		_running = false;
	}
	
	void Update () {
		if(_target == null || !_target.enabled || !_running || (_triggerPlaying && _target.IsWaitingForFinish())){
			/* Waiting for some animation to end.
			 */
			return;
		}
		// When a triggered sequence has finished, a random clip follows straight away instead of
		// the loop.
		if(_triggerPlaying && !_target.IsWaitingForFinish()){
			_triggerPlaying = false;
			PlayRandomAnimation();
		}
	}
	
	void DelayLoopCallback()
	{
		if(_target == null || !_target.enabled || !_running || _triggerPlaying){
			return;
		}
		// Random.Range with floats includes both ends, so with the defaults the wait is between 4
		// and 10 seconds.
		float delay = Random.Range (rangeMin, rangeMax);
		StartCoroutine(PlayAfterDelay(delay));
	}
	
	private IEnumerator PlayAfterDelay(float delay){
		yield return new WaitForSeconds(delay);
		PlayRandomAnimation();
	}
	
	void PlayRandomAnimation(){
		if(enabled){
			AnimationClip playClip = null;
			// For example, weights 1 and 3 give a total of 4. A value of 0.8 picks the first clip
			// and a value of 2.5 picks the second.
			float value = Random.value * totalProbability;
			foreach(KeyValuePair<AnimationClip, float> kp in probabilityList){
				value -= kp.Value;
				if(value <= 0){
					playClip = kp.Key;
					break;
				}
			}
			if(playClip!=null){
				PlayAnimOnTarget(playClip.name);
			}
		}
	}
	
	void InitTarget(AnimationPlayer target){
		//reset any existing animation to make sure no one in the middle 
		//of looping
		target.Stop();
		if(loopAnimation != null){
			// The loop's finish callback starts the random delay, so the loop plays through once
			// before the wait.
			target.Play(loopAnimation.name, true, Random.value, () => { if(target == _target) DelayLoopCallback(); });
		}
	}
	
	void InitTarget(){
		if(_target == null){
			return;
		}
		InitTarget(_target);
		foreach(AnimationPlayer ap in extraTargets){
			InitTarget(ap);
		}
	}
	
	private void PlayAnimOnTarget(AnimationPlayer target, string clipName){
		if(target == null || !target.enabled){
			return;
		}
		// After the random clip, play the loop again, or pick another clip straight away if there
		// is no loop.
		target.CrossFade(clipName, true, float.NegativeInfinity, 0.15f, 
			() => {
			if(loopAnimation != null){
				target.Play(loopAnimation.name, true, float.NegativeInfinity, () => { if(target == _target) DelayLoopCallback(); });
			} else if(target == _target) {
				PlayRandomAnimation();
			}
		});
	}
	
	private void PlayAnimOnTarget(string clipName){
		PlayAnimOnTarget(_target, clipName);
		foreach(AnimationPlayer ap in extraTargets){
			PlayAnimOnTarget(ap, clipName);
		}
	}
	
	/// <summary>
	/// Triggers the anim.
	/// The first clip you specify will be the clip that gives the back random animation,
	/// the subsequent animations will be all queued after that.
	/// </summary>
	/// <param name="clipNames">Clip names.</param>
	public void TriggerAnim(params string[] clipNames){
		if(_running && clipNames.Length > 0){
			_triggerPlaying = true;
			StopAllCoroutines();
			int i=0;
			foreach(string clipName in clipNames){
				// Only the first clip cancels the queue. The rest are queued behind it and start
				// at offset 0.
				if(++i==1){
					_target.CrossFade(clipName, true, float.NegativeInfinity, 0.15f);
				} else {
					_target.CrossFadeQueued(clipName, 0f, 0.15f);
				}
			}
		}
	}
}
