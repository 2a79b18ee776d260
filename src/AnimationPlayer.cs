using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Wraps an Animator on its base layer. It adds finish and cancel callbacks, a play queue, and
/// interrupt clips that hand control back to the main clip. It is ticked through
/// GameUpdateBehaviour instead of Update.
/// </summary>
public class AnimationPlayer : MonoBehaviour, ICustomUpdate {
	public const string LOG_GROUP = "AnimationPlayer";

	public Animator _animator;
	
	private UpdateType _updateType;
	private float _currentAnimationLength;
	private float _currentStartTime;
	private System.Action _finishCallback;
	private System.Action _cancelCallback;
	private bool _shouldTrackFinish;
	private AnimatorStateInfo _animatorStateInfo;
	/// <summary>
	/// A value of 0 means nothing is playing. Stop resets it to 0.
	/// </summary>
	private int _cachedStateHash = 0;
	private int _cachedInterruptHash = 0;
	private bool _shouldResumeAfterInterrupt;
	private bool _shouldStopAfterInterrupt;
	
	private const int BASE_LAYER = 0;
	/// <summary>
	/// State paths are built as "Layer.Clip", for example "Base Layer.Walk", before they are
	/// hashed.
	/// </summary>
	private const string LAYER_ANIM_NAME_SEPARATOR = ".";
	
	private StringBuilder _animNameBuilder = new StringBuilder(32);
	
	public enum UpdateType {
		NONE,
		WAIT_FOR_FINISH,
		BEGIN,
		INTERRUPT_WAIT_FOR_FINISH,
		INTERRUPT_BEGIN
	}

	//Start Queued data
	private struct QueuedAnimation {
		public string AnimName;
		public float Offset;
		public float FadeTime;
		public bool ShouldFade;
		public QueuedAnimation(bool shouldFade, string animName, float offset, float fadeTime = 0f){
			this.ShouldFade = shouldFade;
			this.AnimName = animName;
			this.Offset = offset;
			this.FadeTime = fadeTime;
		}
	}
	Queue<QueuedAnimation> _animationQueue = new Queue<QueuedAnimation> ();
	//End Queued data

	// Cache the state names as state hashes in a dictionary, so
	// we don't have to reallocate memory from new state names.
	private Dictionary<string, int> _stateHashDictionary = new Dictionary<string, int>();

	private bool _isExecutingQueue = false;
	
	/// <summary>
	/// Stores the Animator speed from before Stop, so it can be restored when the next play starts.
	/// </summary>
	private float _cachedSpeed;
	
	/* Force set the offset of the animation. This is mostly used to 
	 * override where we start the animation for things that loop so it looks randomized.
	 */
	public void SetOffset(float offset){
		if(IsPlaying()){
			// The offset is normalized, so 0.5 means halfway through the clip.
			_animator.Play(_cachedStateHash, BASE_LAYER, offset);
		}
	}
	
	/// <summary>
	/// Play the specified animName on the animation state.
	/// </summary>
	/// <param name="animName">Anim name.</param>
	/// <param name="shouldTrackFinish">If set to <c>true</c> should track finish.</param>
	/// <param name="offset">Offset.</param>
	/// <param name="finishCallback">Finish callback.</param>
	/// <param name="cancelCallback">Cancel callback.</param>
	public void Play(string animName, bool shouldTrackFinish = false, float offset = float.NegativeInfinity, Action finishCallback = null, Action cancelCallback = null)
	{
		// A direct Play replaces any queued sequence.
		CancelQueue ();
		PlayInternal (animName, shouldTrackFinish, offset, finishCallback, cancelCallback);
	}
	
	private void PlayInternal(string animName, bool shouldTrackFinish, float offset, Action finishCallback, Action cancelCallback = null){
		// Negative infinity passed to Animator.Play keeps the current time. Switching to a
		// different state forces a start at 0.
		if(offset == float.NegativeInfinity){
			int stateHash = GetStateHashForAnimation(animName);
			if(stateHash != _cachedStateHash){
				offset = 0f;
			}
		}
		// This must run before the Animator call, because it sets the _cachedStateHash that the
		// call uses.
		ProcessPlayRequest(animName, shouldTrackFinish, finishCallback, cancelCallback);
		_animator.Play(_cachedStateHash, BASE_LAYER, offset);
	}
	
	/// <summary>
	/// Play the specified animName crossFading from the current animation to the current.
	/// </summary>
	/// <param name="animName">Anim name.</param>
	/// <param name="shouldTrackFinish">If set to <c>true</c> should track finish.</param>
	/// <param name="offset">Offset.</param>
	/// <param name="fadeTime">Fade time.</param>
	/// <param name="finishCallback">Finish callback.</param>
	/// <param name="cancelCallback">Cancel callback.</param>
	public void CrossFade(string animName, bool shouldTrackFinish = false, float offset = float.NegativeInfinity, float fadeTime = 0.025f, Action finishCallback = null, Action cancelCallback = null)
	{
		CancelQueue ();
		CrossFadeInternal (animName, shouldTrackFinish, offset, fadeTime, finishCallback, cancelCallback);
	}
	
	public void CrossFadeInternal(string animName, bool shouldTrackFinish, float offset, float fadeTime, Action finishCallback, Action cancelCallback = null)
	{
		VerifyController ();
		ProcessPlayRequest(animName, shouldTrackFinish, finishCallback, cancelCallback );
		// The animation will play on the next update loop of the animator.
		_animator.CrossFade(_cachedStateHash, fadeTime, BASE_LAYER, offset);
	}
	
	private void ProcessPlayRequest(string animName, bool shouldTrackFinish, Action finishCallback, Action cancelCallback){
		VerifyController ();
		// Any callback from the previous request gets its cancel callback before it is replaced.
		RunCallbacks(false);
		_finishCallback = finishCallback;
		_cancelCallback = cancelCallback;
		// A finish callback always turns on finish tracking.
		_shouldTrackFinish = shouldTrackFinish || finishCallback != null;
		_cachedStateHash = GetStateHashForAnimation(animName);
		_animatorStateInfo = _animator.GetCurrentAnimatorStateInfo(BASE_LAYER);
		// BEGIN waits until the Animator actually reports the new state before any timing starts.
		_updateType = UpdateType.BEGIN;
	}

	/// <summary>
	/// Returns true when the player was stopped. The speed that was cached at Stop is restored.
	/// </summary>
	bool VerifyController(){
		if (_animator.speed == 0) {
			_animator.speed = _cachedSpeed;
			return true;
		}
		return false;
	}
	
	public void PlayQueued(string animName, float offset = float.NegativeInfinity){
		_animationQueue.Enqueue(new QueuedAnimation(false, animName, offset));
		AttemptStartQueue ();
	}
	
	public void CrossFadeQueued(string animName, float offset = float.NegativeInfinity, float fadeTime = 0.025f){
		_animationQueue.Enqueue(new QueuedAnimation(true, animName, offset, fadeTime));
		AttemptStartQueue ();
	}

	public void CancelQueue(){
		_animationQueue.Clear ();
		_isExecutingQueue = false;
	}

	public bool IsPlayingQueue(){
		return _isExecutingQueue;
	}
	
	private void AttemptStartQueue(){
		if (!_isExecutingQueue) {
			ProcessNextQueuedAnim();
		}
	}
	
	/// <summary>
	/// Each queued clip's finish callback calls this method again, so clips play in order until the
	/// queue is empty.
	/// </summary>
	private void ProcessNextQueuedAnim(){
		if(_animationQueue.Count == 0){
			_isExecutingQueue = false;
			return;
		}
		if(!_isExecutingQueue){
			_isExecutingQueue = true;
		}
		QueuedAnimation anim = _animationQueue.Dequeue ();
		if (anim.ShouldFade) {
			// The internal calls are used here because the public Play and CrossFade would clear
			// the queue.
			CrossFadeInternal (anim.AnimName, true, anim.Offset, anim.FadeTime, ProcessNextQueuedAnim);
		} else {
			PlayInternal (anim.AnimName, true, anim.Offset, ProcessNextQueuedAnim);
		}
	}
	
	public void PlayInterrupt(string animName, float offset = 0){
		ProcessInterruptRequest(animName);
		_animator.Play(_cachedInterruptHash, BASE_LAYER, offset);
	}
	
	public void CrossFadeInterrupt(string animName, float fadeTime = 0.025f, float offset = 0){
		ProcessInterruptRequest(animName);
		_animator.CrossFade(_cachedInterruptHash, fadeTime, BASE_LAYER, offset);
	}
	
	private void ProcessInterruptRequest(string animName){
		// An interrupt that starts from a stopped player stops again when it ends.
		if (VerifyController()) {
				_shouldStopAfterInterrupt = true;
		}
		_cachedInterruptHash = GetStateHashForAnimation(animName);
		if(IsPlaying()){
			// The main clip resumes only if it was playing and differs from the interrupt clip.
			if(_cachedStateHash != _cachedInterruptHash){
				_shouldResumeAfterInterrupt = true;
			}
		}
		// _cachedStateHash is left untouched, so EndInterrupt can go back to the main clip.
		_updateType = UpdateType.INTERRUPT_BEGIN;
	}

	/// <summary>
	/// Returns 0 for an empty name, when there is no Animator or controller, or when the component
	/// is disabled. Names are cached only when a hash can be computed.
	/// </summary>
	int GetStateHashForAnimation(string animName){
		int stateHash = 0;
		if (_stateHashDictionary == null || _animator == null) {
			return 0;
		}
		if(string.IsNullOrEmpty(animName)){
			return 0;
		}
		if(enabled){
			if (!_stateHashDictionary.TryGetValue(animName, out stateHash)){
				if(_animator.runtimeAnimatorController != null){
					string layerName = _animator.GetLayerName(BASE_LAYER);
					_animNameBuilder.Length = 0;
					_animNameBuilder.Append(layerName);
					_animNameBuilder.Append(LAYER_ANIM_NAME_SEPARATOR);
					_animNameBuilder.Append(animName);
					stateHash = Animator.StringToHash(_animNameBuilder.ToString());
					_stateHashDictionary.Add(animName, stateHash);
				}
			}
		}
		return stateHash;
	}
	
	/// <summary>
	/// Sets the animation hash override of a given animation clip to the animation clip
	/// provided in the override.
	///
	/// This allows us to play a clip as an anim state on a child layer rather than the
	/// root layer.
	/// </summary>
	/// <param name="baseAnim">The base animation being played.</param>
	/// <param name="overrideAnim">Override animation which is played instead of the base animation.</param>
	public void SetStateHashOverride(string baseAnim, string overrideAnim){
		int stateHash = GetStateHashForAnimation(overrideAnim);
		// Dictionary.Add throws if baseAnim has already been hashed or overridden. Overrides must
		// be set before baseAnim is first played.
		_stateHashDictionary.Add(baseAnim, stateHash);
	}
	

	/// <summary>
	/// Stop the animation.  This is immediate and no animations will occur.
	/// This is different from setting the speed to zero, which will just pause the current animation.
	/// One reason to call this is you don't want this component to continue to trigger the animator on update.
	/// </summary>
	public void Stop(bool doCallback = false){
		CancelQueue ();
		_updateType = UpdateType.NONE;
		// Stopping twice does not overwrite the cached speed with 0.
		if(_animator.speed > 0f){
			_cachedSpeed = _animator.speed;
			_animator.speed = 0; // This will cause the animator to not update in its update loop.
			_cachedStateHash = 0;
		}
		if(doCallback){
			RunCallbacks(true);
		}
	}

	/// <summary>
	/// Returns a bool representing if an animation is playing.  Optionally you may
	/// pass in a name param, and it will check to see if that animation is playing.
	/// </summary>
	/// <param name="animName">Animation name to check for, or null to ignore.</param>
	public bool IsPlaying(string animName = null){
		bool ret = _animator.speed > 0f;
		if (ret && animName != null) {
			ret = _cachedStateHash == GetStateHashForAnimation (animName);
		}
		return ret;
	}
	
	/// <summary>
	/// Returns a bool that indicates if we need to wait for an anim to finish
	/// it is when we play animations.
	/// If true, use this along with IsPlaying to validate.
	/// </summary>
	/// <param name="animName">Animation name.</param>
	public bool IsWaitingForFinish(string animName = null){
		bool ret = _updateType != UpdateType.NONE;
		if (ret && animName != null) {
			ret = _cachedStateHash == GetStateHashForAnimation (animName);
		}
		return ret;
	}
	
	/// <summary>
	/// Returns a value inidicating if this component is doing an interruption anim.
	/// </summary>
	/// <param name="animName">The animation to check for, or null to ignore checking for an anim.</param>
	public bool IsPlayingInterrupt(string animName = null){
		bool ret = _updateType == UpdateType.INTERRUPT_BEGIN || _updateType == UpdateType.INTERRUPT_WAIT_FOR_FINISH;
		if (ret && animName != null) {
			ret = _cachedInterruptHash == GetStateHashForAnimation (animName);
		}
		return ret;
	}
	

	void Awake(){
		RegisterForUpdate();
	}
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		UnregisterForUpdate();
	}

	public void RegisterForUpdate()
	{
		GameUpdateBehaviour.RegisterForUpdate(CustomUpdate);
	}
	
	public void UnregisterForUpdate()
	{
		GameUpdateBehaviour.UnRegisterForUpdate(CustomUpdate);
	}

	/// <summary>
	/// Custom update called by GameUpdateBehaviour.
	/// </summary>
	public void CustomUpdate(){
		// The registered update keeps being called while the component is disabled or inactive, so
		// it returns early here.
		if (!enabled || !gameObject.activeInHierarchy){
			return;
		}
		switch(_updateType){
			case UpdateType.NONE:
				// Nothing triggered, don't waste any time doing anything.
				break;
			case UpdateType.WAIT_FOR_FINISH:
				float finishTime = Time.time - _currentStartTime;
				// Subtracting one frame ends the clip on its last frame instead of one frame late.
				if(finishTime >= _currentAnimationLength - Time.deltaTime){
					EndAnimation();
				}
				break;
			case UpdateType.INTERRUPT_WAIT_FOR_FINISH:
				float finishTimeInterrupt = Time.time - _currentStartTime;
				if(finishTimeInterrupt >= _currentAnimationLength - Time.deltaTime){
					EndInterrupt();
				}
				break;
			case UpdateType.BEGIN: // Trigger the animation once the mesh has been animated to the first frame.
				int endHash = _cachedStateHash;
				_animatorStateInfo = _animator.GetCurrentAnimatorStateInfo(BASE_LAYER);
				// A crossfade takes at least one Animator update before the current state matches,
				// so the code waits until it does.
				if(_animatorStateInfo.fullPathHash == endHash){
					ContinuePlay();
				}
				break;
			case UpdateType.INTERRUPT_BEGIN:
				int interruptHash = _cachedInterruptHash;
				_animatorStateInfo = _animator.GetCurrentAnimatorStateInfo(BASE_LAYER);
				if(_animatorStateInfo.fullPathHash == interruptHash){
					ContinueInterrupt();
				}
				break;
		}
	}

	private void EndAnimation(){
		_updateType = UpdateType.NONE;
		RunCallbacks(true);
	}

	private void ContinuePlay(){
		_updateType = UpdateType.NONE;
		if(_shouldTrackFinish){
			if(SetCurrentWaitTime()){
				_updateType = UpdateType.WAIT_FOR_FINISH;
			}
			else {
				EndAnimation();
			}
		}
	}

	private void EndInterrupt(){
		if(_shouldStopAfterInterrupt){
			Stop();
		}
		else if(_shouldResumeAfterInterrupt){
			// Without an offset the Animator keeps the main clip's time, and BEGIN tracks its
			// finish again.
			_animator.Play(_cachedStateHash, BASE_LAYER);
			_updateType = UpdateType.BEGIN;
		}
		else{
			_updateType = UpdateType.NONE;
		}
		_shouldStopAfterInterrupt = false;
		_shouldResumeAfterInterrupt = false;
	}
	
	private void ContinueInterrupt(){
		_updateType = UpdateType.NONE;
		if(SetCurrentWaitTime()){
			_updateType = UpdateType.INTERRUPT_WAIT_FOR_FINISH;
		}
		else{
			EndInterrupt();
		}
	}

	private bool SetCurrentWaitTime(){
		float normalizedTime = _animatorStateInfo.normalizedTime;
		// Only the fraction of a looping clip counts. For example, normalizedTime 2.25 on a 4 s
		// clip leaves (1 - 0.25) * 4 = 3 s.
		normalizedTime -= Mathf.Floor(normalizedTime);
		float finishTime = (1- normalizedTime) * _animatorStateInfo.length;
		_currentStartTime = Time.time;
		if(finishTime > 0f){
			_currentAnimationLength = finishTime;
			return true;
		}
		// Do nothing if there is no clip to track.
		return false;
	}

	private void RunCallbacks(bool success){
		if(_finishCallback == null && _cancelCallback == null){
			// Don't run anything if no callbacks are requested.
			return;
		}
		System.Action callback = null;
		if(success){
			callback = _finishCallback;
		} else {
			callback = _cancelCallback;
		}
		// Both callbacks are cleared before the call, because the callback may start a new play
		// that sets fresh ones.
		_finishCallback = null;
		_cancelCallback = null;
		if(callback!=null){
			callback();
		}
	}
}
