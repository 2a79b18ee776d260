/*
 * Backs one tier row of the reward scroll: it holds the tier index, the slot indices for that row
 * and a spin state for bindings. Start subscribes to the manager's reset, spin and transition
 * events and to animation completion; Destroy undoes those subscriptions. A spin request first
 * enters a loading phase for two frames and then reports spinning; the end of the bound spin
 * animation then raises stopSpinning.
 */
using UnityEngine;
using System.Collections;

public class WeeklyChallengeEventV2_RewardScrollViewModel : ViewModelBase
{
	//Variables
	private WeeklyChallengeEventV2Manager.EventContext _eventContext;
	/// <summary>
	/// Tier this row shows, taken from models[1].
	/// </summary>
	private int _tierIdx;
	private int _tierSize;
	private int[] _indices;
	
	private bool _isSpinLoading = false;
	private bool _isSpinning = false;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		// models[1] is unboxed to int, so a value of another type throws InvalidCastException.
		if(models.Length < 2 || !(models[0] is WeeklyChallengeEventV2Manager.EventContext))
		{
			return;
		}
		
		_eventContext = (models[0] as WeeklyChallengeEventV2Manager.EventContext);
		_tierIdx = (int)models[1];
		_tierSize = _eventContext.getTierAttained() + 1;
		
		// Slot indices 0 to numSlotsPerTier-1, e.g. 3 slots give {0, 1, 2}, used by bindings to
		// create the slot cells.
		_indices = new int[_eventContext.ProtoWeeklyChallengeEvent.numSlotsPerTier];
		if(_indices != null)
		{
			for(int i = 0; i < _indices.Length; ++i)
			{
				_indices[i] = i;
			}
		}
	}

	// This is not a view model callback. This is the MonoBehaviour Start method
	public void Start()
	{
		WeeklyChallengeEventV2Manager.OnResetState += onResetState;
		WeeklyChallengeEventV2Manager.OnSpinRewardsEvent += onSpinRewardsEvent;

		EventV2Manager.OnEventTransition += onStateChange;
		UIAnimationBinder.AnimationComplete += HandleSpinAnimationComplete;
	}

	public void Destroy()
	{
		EventV2Manager.OnEventTransition -= onStateChange;
		WeeklyChallengeEventV2Manager.OnSpinRewardsEvent -= onSpinRewardsEvent;
		WeeklyChallengeEventV2Manager.OnResetState -= onResetState;
		UIAnimationBinder.AnimationComplete -= HandleSpinAnimationComplete;
	}

	private void HandleSpinAnimationComplete(string bindProperty, Animation animation, int index)
	{
		// Only completion of the animation bound to isSpinning refreshes stopSpinning.
		if(bindProperty == "isSpinning")
		{
			NotifyPropertyChanged("stopSpinning");
		}
	}
	
	void onSpinRewardsEvent(IEventTypeV2Context context, bool isSpinning)
	{
		// Skips a destroyed object still subscribed to the static event, and inactive objects, on
		// which Unity cannot start coroutines.
		if( !this || !gameObject.activeSelf )
			return;
		
		if(isSpinning)
		{
			StartCoroutine(DoSpinRewards());
		}
		else
		{
			// Stopping takes effect at once, with no loading phase.
			_isSpinning = false;
			NotifyPropertyChanged("isSpinning");
		}
	}
	
	IEnumerator DoSpinRewards()
	{
		// isSpinMode turns true first; isSpinning follows two frames later, so bindings see the
		// mode switch before the spin starts.
		_isSpinLoading = true;
		NotifyPropertyChanged("isSpinMode");
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		_isSpinLoading = false;
		_isSpinning = true;
		NotifyPropertyChanged("isSpinning");
	}
	
	void onStateChange(IEventTypeV2Context context, EventV2StateBase newState)
	{
		if(context is WeeklyChallengeEventV2Manager.EventContext)
		{
			NotifyPropertyChanged("getEventStateName");
		}
	}

	void onResetState(IEventTypeV2Context context)
	{
		//reset view model state here
		_tierSize = 0;
		NotifyPropertyChanged("getTierAttained");
		NotifyPropertyChanged("isTierUnlocked");
	}
	
	//************************************Properties (No more Updates)*********************************
	//************************************Properties (No more Updates)*********************************
	//************************************Properties (No more Updates)*********************************
	public bool isSpinMode
	{
		get
		{
			// Loading gives isSpinMode true and isSpinning false, spinning gives both true, and
			// idle gives only stopSpinning true.
			return _isSpinLoading || _isSpinning;
		}
	}
	
	public bool isSpinning
	{
		get
		{
			return (_isSpinLoading == false) && _isSpinning;
		}
	}
	
	public bool stopSpinning
	{
		get
		{
			return (_isSpinLoading == false) && (_isSpinning == false);
		}
	}
	
	public int getTierAttained
	{
		get
		{
			return _tierSize;
		}
	}
	
	public WeeklyChallengeEventV2Manager.EventContext getEventContext
	{
		get
		{
			return _eventContext;
		}
	}
	
	public string getEventStateName
	{
		get
		{
			return EventV2Manager.Instance.GetEventStateName(_eventContext.ProtoWeeklyChallengeEvent.id);
		}
	}
	
	public int getTierIdx
	{
		get
		{
			return _tierIdx;
		}
	}
	
	public int[] getRewardSlotIdx
	{
		get
		{
			return _indices;	
		}
	}
	
	public bool isTierUnlocked
	{
		get
		{
			int attained = _eventContext.getTierAttained();
			// Tiers up to and including the attained index are unlocked; attained 1 unlocks tiers
			// 0 and 1.
			return _tierIdx <= attained;
		}
	}
}
