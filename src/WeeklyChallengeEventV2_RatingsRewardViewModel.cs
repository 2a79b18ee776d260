/*
 * Drives a reward panel that drops reward cells from start positions to target positions and then
 * waits for the player to collect them. Setup builds the cells and starts their drop animations.
 * Update polls the cells every frame: first until every tracked cell is ready to collect, which
 * shows the collect label, then until every one is collected, which invokes the completion
 * callback and disables the component. The points label is refreshed each frame and scaled by the
 * progress slider, so it rises as the slider fills after sliderDelay. Initialize must accept an
 * EventContext before the points and state properties are read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeeklyChallengeEventV2_RatingsRewardViewModel : ViewModelBase
{
	/// <summary>
	/// Seconds DelayProgress waits after Setup before telling the binding to move the slider.
	/// </summary>
	public float sliderDelay = 1.5f;
	
	/// <summary>
	/// Attained tier index plus one, so a context that reports -1 gives 0 and makes noTierAttained
	/// true; gold (index 2) gives 3.
	/// </summary>
	private int _tierSize;
	private WeeklyChallengeEventV2Manager.EventContext _eventContext;
	private UISlider _progressSlider;
	
	public GameObject RewardCell;
	public SVLocLabel CollectLabel;
	public GameObject FooterObject;
	public GameObject dooberPositions;
	public GameObject dooberTargets;
	/// <summary>
	/// Drop delay for each reward by position; rewards with no entry use 1 second.
	/// </summary>
	public float[] dooberDelay;

	/// <summary>
	/// False while cells are still dropping; UpdateRewards sets it once all tracked cells report
	/// ready, which switches it to waiting for collection.
	/// </summary>
	private bool _isCollecting;

	private List<KeyValuePair<string, int>> _rewards;
	private List<WeeklyChallengeEventV2_RatingsRewardCellViewModel> _rewardCells;
	private System.Action _onComplete;

	[HideInInspector]
	public bool showFooter = false;


	//*************************************VIEW MODEL INITIALIZATION************************************
	//*************************************VIEW MODEL INITIALIZATION************************************
	//*************************************VIEW MODEL INITIALIZATION************************************
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Any other model list leaves the fields unset and skips the transition subscription.
		if(models.Length != 1 || !(models[0] is WeeklyChallengeEventV2Manager.EventContext))
		{
			return;
		}

		_eventContext = (models[0] as WeeklyChallengeEventV2Manager.EventContext);
		_tierSize = _eventContext.getTierAttained() + 1;

		_progressSlider = gameObject.GetComponentInChildren<UISlider>();

		// Removed again in OnDestroy so a destroyed panel is not notified.
		EventV2Manager.OnEventTransition += onStateChange;
	}

	public void OnDestroy()
	{
		EventV2Manager.OnEventTransition -= onStateChange;
		base.OnDestroy();
	}

	/// <summary>
	/// Per-frame polling, active until UpdateRewards disables the component.
	/// </summary>
	private void Update()
	{
		NotifyPropertyChanged("getCurrentEventPoints");
		UpdateRewards();
	}
	//*************************************************************************************************
	//End ViewModel init
	//*************************************************************************************************

	void onStateChange(IEventTypeV2Context context, EventV2StateBase newState)
	{
		if(context is WeeklyChallengeEventV2Manager.EventContext)
		{
			NotifyPropertyChanged("getEventStateName");
		}
	}

	public WeeklyChallengeEventV2Manager.EventContext getEventContext
	{
		get
		{
			return _eventContext;
		}
	}

	public int getBronzeTierIdx
	{
		get
		{
			return 0;
		}
	}
	
	public int getSilverTierIdx
	{
		get
		{
			return 1;
		}
	}

	public int getGoldTierIdx
	{
		get
		{
			return 2;
		}
	}
	
	public float getPointsSlider
	{
		get
		{
			return _eventContext.getTierNormalizedProgress();
		}
	}
	
	public float getPointsStart
	{
		get
		{
			return 0.0f;
		}
	}

	public int getCurrentEventPoints
	{
		get
		{
			int eventPoints = _eventContext.getCurrentEventPoints();
			if(_progressSlider != null)
			{
				float normalizedEventPoints = _progressSlider.value;
				// Scales the total by the slider's value so the bound number follows the slider,
				// e.g. 500 points at 0.4 shows 200.
				eventPoints = (int)((float)eventPoints * normalizedEventPoints);
			}
			return eventPoints;
		}
	}

	public string getEventStateName
	{
		get
		{
			return EventV2Manager.Instance.GetEventStateName(_eventContext.ProtoWeeklyChallengeEvent.id);
		}
	}

	public int getTierAttained
	{
		get
		{
			return _tierSize;
		}
	}

	public bool noTierAttained
	{
		get
		{
			return _tierSize == 0;
		}
	}

	/// <summary>
	/// Rewards at index numRewards or above are still created but are not tracked, so they never
	/// hold up collection.
	/// </summary>
	public void Setup(List<KeyValuePair<string, int>> rewards, int numRewards, System.Action onComplete)
	{
		_onComplete = onComplete;
		_rewards = rewards;

		if((null != FooterObject)) 
			FooterObject.SetActive(showFooter);
		
		_isCollecting = false;
		if (CollectLabel != null) CollectLabel.gameObject.SetActive(false);

		//clean up dud rewards
		UIHelper.DestroyPlaceholders(gameObject);

		//target objects
		GameObject parent = UIHelper.GetChildByNumber(dooberTargets, numRewards);

		//get the most correct amount/tiers
		_rewardCells = new List<WeeklyChallengeEventV2_RatingsRewardCellViewModel>(0);
		for(int i = 0; i < _rewards.Count; i++)
		{
			GameObject child = UIHelper.GetChildByNumber(dooberPositions, i + 1);
			// A reward with no numbered start position is not created at all.
			if(child == null)
			{
				continue;
			}

			KeyValuePair<string, int> reward = _rewards[i];
			WeeklyChallengeEventV2_RatingsRewardCellViewModel rewardViewModel = CreateAndAddReward(dooberPositions, child.transform.localPosition, reward.Key, reward.Value);
			if(i < numRewards)
			{
				Vector3 targetPos;
				GameObject targetRewardCell = UIHelper.GetChildByNumber(parent, i + 1);
				if(targetRewardCell != null)
				{
					targetPos = targetRewardCell.transform.localPosition;
				}
				else
				{
					// With no matching target the cell drops onto its own start position.
					targetPos = child.transform.localPosition;
				}

				float delay = 1.0f;
				if(dooberDelay != null && i < dooberDelay.Length)
				{
					delay = dooberDelay[i];
				}

				rewardViewModel.Drop(targetPos, delay);
			}
			else
			{
				// E.g. 4 rewards with numRewards 3: the fourth cell exists but leaves
				// _rewardCells.
				RemoveReward(rewardViewModel);
			}
		}

		// The slider update is deferred so it starts after the drops have begun.
		StartCoroutine(DelayProgress());
	}

	private IEnumerator DelayProgress()
	{
		yield return new WaitForSeconds(sliderDelay);
		NotifyPropertyChanged("getPointsSlider");
	}

	public WeeklyChallengeEventV2_RatingsRewardCellViewModel CreateAndAddReward(GameObject parent, Vector3 start, string itemName, int amount)
	{
		// Falls back to RewardCell unless the item defines its own doober prefab and that prefab
		// loads.
		GameObject r = RewardCell;
		ItemManager itemMgr = ItemManager.Instance;
		if(itemMgr != null)
		{
			ProtoInventoryItem item = itemMgr.GetItem(itemName);
			if(item != null && item.poiDooberPrefab != null)
			{
				GameObject prefab = SVAssetManager.Load<GameObject>(item.poiDooberPrefab);
				if(prefab != null)
				{
					r = prefab;
				}
			}
		}

		GameObject cellObject = GameObject.Instantiate(r) as GameObject;
		cellObject.transform.parent = parent.transform;
		// Placed at the parent's origin; the real start position goes to the cell's Setup.
		cellObject.transform.localPosition = Vector3.zero;
		cellObject.transform.localScale = Vector3.one;
		WeeklyChallengeEventV2_RatingsRewardCellViewModel rewardViewModel = cellObject.GetComponent<WeeklyChallengeEventV2_RatingsRewardCellViewModel>();
		rewardViewModel.Initialize(this);

		bool render = false;
		rewardViewModel.Setup(start, itemName, amount, render);

		_rewardCells.Add(rewardViewModel);
		return rewardViewModel;
	}

	/// <summary>
	/// Returns false if the cell was not tracked; the cell's object is left in place.
	/// </summary>
	public bool RemoveReward(WeeklyChallengeEventV2_RatingsRewardCellViewModel reward)
	{
		return _rewardCells.Remove(reward);
	}

	private void UpdateRewards()
	{
		// Nothing to poll until Setup has run.
		if(_rewardCells == null)
		{
			return;
		}

		if(_isCollecting)
		{
			//if all the rewards are claimed then fire off OnRewardsCollected
			bool shouldFire = true;
			foreach(WeeklyChallengeEventV2_RatingsRewardCellViewModel reward in _rewardCells)
			{
				// One prize box is enough to keep the callback from firing.
				if(reward.IsPrizeBox) //prize boxes are colelcted from the X button and will never count at idle if all else is claimed
				{
					shouldFire = false;
					break;
				}

				if(!reward.Collected)
				{
					shouldFire = false;
					break;
				}
			}

			if(shouldFire)
			{
				if (CollectLabel != null) CollectLabel.gameObject.SetActive(false);

				if(_onComplete != null)
				{
					_onComplete();
				}
				// Disabling stops Update, so _onComplete runs only once.
				enabled = false;
			}
		}
		else
		{
			// With no tracked cells this is true at once, and the next frame fires the callback.
			bool readyForCollecting = true;
			foreach(WeeklyChallengeEventV2_RatingsRewardCellViewModel reward in _rewardCells)
			{
				if(!reward.ReadyToCollect)
				{
					readyForCollecting = false;
					break;
				}
			}

			if(readyForCollecting) //bool to prevent repeat firing
			{
				_isCollecting = true;
				if (CollectLabel != null) CollectLabel.gameObject.SetActive(true);
			}
		}
	}
}
