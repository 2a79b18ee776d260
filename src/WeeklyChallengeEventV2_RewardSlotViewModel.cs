/*
 * Backs one reward slot in one tier: it fetches the slot's reward from the event context on first
 * use and caches it and its icon until a reset clears them. Clicks are passed to the manager with
 * the tier and slot indices. Start subscribes to the manager's reset, spin and transition events,
 * and Destroy removes them. The manager's newly attained tiers are cleared on disable, reset and
 * Destroy, so isNewlyAttained stays true only until one of these happens.
 */
using UnityEngine;

public class WeeklyChallengeEventV2_RewardSlotViewModel : ViewModelBase
{

	public bool isFake = false;

	//Variables
	private WeeklyChallengeEventV2Manager.EventContext _eventContext;
	private int _tierIdx;
	private int _slotIdx;
	/// <summary>
	/// Cached reward, loaded by whichever reward property is read first and cleared by
	/// onResetState.
	/// </summary>
	private WeeklyChallengeEventV2Manager.EventContext.Reward _rewardCard;

	/// <summary>
	/// Empty means the icon has not been resolved yet.
	/// </summary>
	private string _rewardIcon = string.Empty;

	private bool _rewardsSpinning;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		// models[1] and models[2] are unboxed to int for the tier and slot indices.
		if(models.Length < 3 || !(models[0] is WeeklyChallengeEventV2Manager.EventContext))
		{
			return;
		}
		
		_eventContext = (models[0] as WeeklyChallengeEventV2Manager.EventContext);
		_tierIdx = (int) models[1];
		_slotIdx = (int) models[2];
	}

	// This is not a view model callback. This is the MonoBehaviour Start method
	public void Start()
	{
		WeeklyChallengeEventV2Manager.OnResetState += onResetState;
		WeeklyChallengeEventV2Manager.OnSpinRewardsEvent += onSpinRewardsEvent;

		EventV2Manager.OnEventTransition += onStateChange;
	}

	public void Destroy()
	{
		(_eventContext.manager as WeeklyChallengeEventV2Manager).RemoveAllNewlyAttainedTiers();
		WeeklyChallengeEventV2Manager.OnResetState -= onResetState;
		WeeklyChallengeEventV2Manager.OnSpinRewardsEvent -= onSpinRewardsEvent;

		EventV2Manager.OnEventTransition -= onStateChange;
	}

	public override void OnDisable()
	{
		base.OnDisable();

		(_eventContext.manager as WeeklyChallengeEventV2Manager).RemoveAllNewlyAttainedTiers();
		NotifyPropertyChanged("isNewlyAttained");
	}

	public void onResetState(IEventTypeV2Context context)
	{
		//reset view model state here
		_rewardCard = null;
		_rewardIcon = string.Empty;
		(_eventContext.manager as WeeklyChallengeEventV2Manager).RemoveAllNewlyAttainedTiers();
		NotifyPropertyChanged("getEventStateName");
		NotifyPropertyChanged("isTierUnlocked");
		NotifyPropertyChanged("getRewardIcon");
		NotifyPropertyChanged("getRewardAmount");
		NotifyPropertyChanged("isNewlyAttained");
		NotifyPropertyChanged("canShowRewardAsUnlocked");
	}
	
	void onStateChange(IEventTypeV2Context context, EventV2StateBase newState)
	{
		if(context is WeeklyChallengeEventV2Manager.EventContext)
		{
			NotifyPropertyChanged("getEventStateName");
		}
	}
	
	public void onSpinRewardsEvent(IEventTypeV2Context context, bool isSpinning)
	{
		// Unlike the scroll row, this has no loading phase and no active check.
		_rewardsSpinning = isSpinning;
		NotifyPropertyChanged("isSpinning");
	}
	
	public void onRewardClicked()
	{
		(_eventContext.manager as WeeklyChallengeEventV2Manager).RaiseRewardSelected(_eventContext, _tierIdx, _slotIdx);
	}

	//************************************Properties (No more Updates)*********************************
	//************************************Properties (No more Updates)*********************************
	//************************************Properties (No more Updates)*********************************
	public bool isSpinning
	{
		get
		{
			return _rewardsSpinning;
		}
	}
	
	public bool isNewlyAttained
	{
		get
		{
			if(_eventContext == null || _eventContext.manager == null)
			{
				return false;
			}
			
			// True when any newly attained tier from the manager is this slot's tier.
			var tiers = (_eventContext.manager as WeeklyChallengeEventV2Manager).GetNewlyAttainedTier();
			foreach(var tier in tiers)
			{
				if(tier == _tierIdx)
				{
					return true;
				}
			}
			return false;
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
	
	public bool isTierUnlocked
	{
		get
		{
			int attained = _eventContext.getTierAttained();
			return _tierIdx <= attained;
		}
	}
	
	public string getRewardName
	{
		get
		{
			if(_rewardCard == null)
			{
				_rewardCard = _eventContext.GetRewardCardTier(_tierIdx, _slotIdx);	
			}
			ProtoInventoryItem item = ItemManager.Instance.GetItem(_rewardCard.ItemName);
			if(item == null)
			{
				return string.Empty;
			}
			return item.GetItemName();
		}
	}
	
	public string getRewardIcon
	{
		get
		{
			if(string.IsNullOrEmpty(_rewardIcon))
			{
				if(_rewardCard == null)
				{
					_rewardCard = _eventContext.GetRewardCardTier(_tierIdx, _slotIdx);	
				}
				ProtoInventoryItem item = ItemManager.Instance.GetItem(_rewardCard.ItemName);
				if(item == null)
				{
					// An unknown item falls back to the coin item's icon, which then stays cached
					// until a reset.
					item = ItemManager.Instance.GetItem("coin");
				}
				_rewardIcon = item.icon;
			}
			return _rewardIcon;
		}
	}
	
	public int getRewardAmount
	{
		get
		{
			if(_rewardCard == null)
			{
				_rewardCard = _eventContext.GetRewardCardTier(_tierIdx, _slotIdx);	
			}
			return _rewardCard.Amount;
		}
	}
	
	public string getRewardHintToken
	{
		get
		{
			if(_rewardCard == null)
			{
				_rewardCard = _eventContext.GetRewardCardTier(_tierIdx, _slotIdx);	
			}
			ProtoInventoryItem item = ItemManager.Instance.GetItem(_rewardCard.ItemName);
			if(item == null)
			{
				return string.Empty;
			}
			return item.GetHintText(null);
		}
	}
	
	public string getTooltipText
	{
		get
		{
			// The tooltip token depends on lock state, and the item name is filled into the text.
			string token = (isTierUnlocked) ? "WeeklyChallenge_GEM_Reward_Unlocked_Tooltip": "WeeklyChallenge_GEM_Reward_Locked_Tooltip";
			return Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", token, "item", getRewardName);
		}
	}
	
	public int getTierIdx
	{
		get
		{
			return _tierIdx;
		}
	}
	
	public int getSlotIdx
	{
		get
		{
			return _slotIdx;
		}
	}

	public bool isSlotRewardable
	{
		get
		{
			// Only the first slot of a tier counts as rewardable.
			return _slotIdx == 0;
		}
	}
	
	public bool canShowRewardAsUnlocked
	{
		get
		{
			// E.g. with tier 1 attained, slot 0 of tier 1 is true, slot 2 of tier 1 is false, and
			// slot 0 of tier 2 is false.
			return isTierUnlocked && isSlotRewardable;
		}
	}
}
