/*
 * Drives a FarmState sequence on an AnimationPlayer. Start resolves the state parameters and the
 * target, then Setup and OnEnable put the machine in StartState and flag a deferred entry, which
 * the next Update pass performs. Each Update either switches to a state returned by a per-frame
 * ChooseNextState query, keeps the current state while UpdateState reports it running, or advances
 * through MoveToNextState. SetState is the only place the current state changes. Disabling exits
 * and clears the state, so re-enabling restarts from StartState.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimStageController : MonoBehaviour {
	public FarmState StartState;
	
	public AnimationPlayer Target;
	
	
	public bool RandomStart;
	public bool PlayOnce;
	/// <summary>
	/// Once set, Update stops querying for state switches and MoveToNextState clears the state and
	/// stops Target instead of advancing. It is reset only when OnEnable restarts from StartState.
	/// </summary>
	private bool _stopRunning = false;
	
	public FarmStateParams AnimParams;
	public string AnimParamsName;
	
	private FarmState _currentState;
	
	public bool UseManualStart;
	/// <summary>
	/// Read only when UseManualStart is set; until TriggerManualStart sets it, Update does nothing.
	/// </summary>
	private bool _manualStart;
	
	
	private FarmStateParams _stateParams;
	
	public FarmState CurrentState
	{
		get {
			return _currentState;
		}
	}
	
	public void StopRunning(){
		_stopRunning = true;
	}
	
	public void TriggerManualStart(bool value = true){
		_manualStart = value;
	}
	
	public bool IsRunning(){
		return _currentState != null;
	}
	
	/// <summary>
	/// Set by EnterStateFromEnable so that the next UpdateState call runs OnEnter and optionally a
	/// random offset; ExitState clears both flags.
	/// </summary>
	private bool _enterFromEnable;
	private bool _randomStart;
	
	void Start () {
		if(AnimParams == null){
			// An explicitly assigned AnimParams wins, then a lookup by AnimParamsName, then a
			// lookup based on this transform.
			AnimParams = FarmStateParams.FindStateParams(AnimParamsName);
		}
		if(AnimParams!=null){
			_stateParams = AnimParams;
		} else {
			_stateParams = FarmStateParams.FindStateParams(transform);
		}
		
		if(Target == null){
			Target = GetComponent<AnimationPlayer>();
		}
		if(Target == null){
			// Without a player the component turns itself off and never enters a state.
			enabled = false;
			return;
		}
		Setup(Target);
	}
	
	public void Setup(AnimationPlayer ac){
		Target = ac;
		if(!enabled){
			enabled = true;
		}
		// OnEnable runs before Start, possibly while Target was still null, so entry is retried
		// here once the target is known.
		if(gameObject.activeSelf && gameObject.activeInHierarchy){
			OnEnable();
		}
	}

	void OnDisable ()
	{
		// Clearing the state here makes the next OnEnable start again from StartState.
		if(_currentState != null){
			ExitState();
			SetState(null);
		}
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable ()
	{
		if(_currentState == null && gameObject.activeSelf && Target != null){
			_stopRunning = false;
			SetState(StartState);
		}
		if(_currentState != null){
			// Entry is not done directly here; the flags set by EnterStateFromEnable make the
			// immediate Update call perform it.
			EnterStateFromEnable(RandomStart);
		}
	}
	
	/// <summary>
	/// Raised by SetState with this controller, the previous state and the new one; either state
	/// may be null.
	/// </summary>
	public event Action<AnimStageController, FarmState, FarmState> OnSetState;
	
	/// <summary>
	/// Updates this instance.
	/// </summary>
	void Update(){
		if(_currentState!=null){
			if(!UseManualStart || _manualStart){
				if(!_stopRunning){
					// This query runs every frame with its second argument true; a different
					// result switches states at once and skips UpdateState for this frame.
					FarmState check = _currentState.ChooseNextState(_stateParams, true, false);
					if(check != _currentState){
						ExitState();
						SetState(check);
						EnterState();
						return;
					}
				}
				// False means the state has finished, so the normal transition, which passes
				// PlayOnce, is taken.
				if(!UpdateState()){
					MoveToNextState();
				}
			}
		}
	}
	
	/// <summary>
	/// Moves to next state.
	/// </summary>
	public void MoveToNextState(){
		ExitState();
		if(_stopRunning){
			SetState(null);
			Target.Stop();
			return;
		}
		if(_currentState != null){
			// A null result leaves the controller idle, and IsRunning then returns false.
			SetState(_currentState.ChooseNextState(_stateParams, false, PlayOnce));
			if(_currentState != null){
				EnterState();
			}
		}
	}

	/// <summary>
	/// Sets the state.
	/// </summary>
	/// <param name="state">State.</param>
	private void SetState(FarmState state){
		if(_currentState!=null){
			// Only the current state is subscribed, so a completion event from an earlier state
			// cannot advance the machine.
			_currentState.StateComplete -= MoveToNextState;
		}
		FarmState oldState = _currentState;
		_currentState = state;
		if(_currentState!=null){
			_currentState.StateComplete += MoveToNextState;
		}
		if(OnSetState!=null){
			OnSetState(this, oldState, _currentState);
		}
	}

	/// <summary>
	/// Enters the state from enable.
	/// </summary>
	/// <param name="randomStart">If set to <c>true</c> random start.</param>
	private void EnterStateFromEnable(bool randomStart){
		if(Target!=null){
			_enterFromEnable = true;
			_randomStart = randomStart;
			// Update is called at once, but entry only happens after Update passes the
			// manual-start gate.
			Update();
		}
	}

	/// <summary>
	/// Enters the state.
	/// </summary>
	private void EnterState(){
		if(Target!=null){
			_currentState.OnEnter(_stateParams,gameObject, Target.gameObject);
		}
	}

	/// <summary>
	/// Updates the state.
	/// </summary>
	/// <returns><c>true</c>, if state was updated, <c>false</c> otherwise.</returns>
	private bool UpdateState(){
		if(Target!=null && _currentState != null ){
			if(_enterFromEnable){
				EnterState();
				// The random offset applies only to FarmAnimState states, and only after OnEnter
				// has run.
				if(_randomStart && _currentState is FarmAnimState){
					FarmAnimState s = _currentState as FarmAnimState;
					s.SetAnimOffset(gameObject, Target.gameObject, UnityEngine.Random.value);
				}
				_enterFromEnable = false;
				_randomStart = false;
			}
			if(Target!=null && _currentState != null ){
				// States that need no query stay current until their StateComplete event calls
				// MoveToNextState; the others end when IsPlaying turns false.
				if(!_currentState.MustQuery || _currentState.IsPlaying(_stateParams,gameObject,Target.gameObject)){
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Exits the state.
	/// </summary>
	private void ExitState(){
		// Clearing these means a state that is left before its deferred entry is never entered
		// later.
		_enterFromEnable = false;
		_randomStart = false;
		if(_currentState != null && Target!=null){
			_currentState.OnExit(_stateParams,gameObject,Target.gameObject);
		}
	}

	/// <summary>
	/// Forces the state of the animaton on target.
	/// </summary>
	/// <param name="animStateName">Animation state name.</param>
	public void ForceAnimStateOnTarget(string animStateName, bool disableAfterAnim = false){
		// Asking for the current state's name again does nothing, so the running animation is not
		// restarted.
		if(_currentState.name == animStateName){
			//do nothing if we are already in this state.
			return;
		}
		// The state is looked up by name as a direct child of this object and must carry a
		// FarmAnimState.
		Transform t = gameObject.transform.Find(animStateName);
		if(t!=null){
			FarmAnimState state = t.gameObject.GetComponent<FarmAnimState>();
			if(state!=null){
				ExitState();
				SetState(state);
				EnterState();
				// The disable delay uses only the first clip's length.
				if(disableAfterAnim && state.Anims.Length > 0){
					StartCoroutine(Disable(state.Anims[0].length));
				}
			}
		}
	}
	
	private IEnumerator Disable(float delay){
		yield return new WaitForSeconds(delay);
		// Unity's overloaded null check is false once the object has been destroyed during the
		// wait.
		if(gameObject!=null){
			gameObject.SetActive(false);
		}
	}
}
