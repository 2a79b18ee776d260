/*
 * Full-screen reward collection dialog for a habitat. Setup lays out up to seven or eight reward
 * doobers on a preset placement, and Start hides the HUD and pans the camera to the habitat.
 * Update waits for every reward to be ready, shows the collect prompt, then closes once all are
 * collected. OnDestroy undoes the HUD, vignette and camera changes and then invokes the completion
 * callback. Reward controllers reach back through HabitatDialog and RemoveReward, which edits the
 * _rewardControllers list that Update polls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CritterHabitatCollectDialog : MonoBehaviour
{
	public UILabel Title;
	public UILabel SubTitle;
	
	public GameObject RewardGroup;
	public GameObject RewardCell;
	
	public SVLocLabel CollectLabel;
	
	private SVDialog _dialog;
	private Animation _animation;
	
	private bool _isCollecting;
	
	private CritterHabitat _habitat;
	
	private Dictionary<string, int> _rewards;
	
	private List<CritterHabitatCollectReward> _rewardControllers;

	private System.Action _onComplete;
	private float _oldCameraDistance;
	
	private void Awake()
	{
		_dialog = GetComponent<SVDialog>();
		_dialog.AnimateOnOpen = true;
		_dialog.AnimateOnClose = true;
		_animation = GetComponent<Animation>();
	}
	
	private void Start()
	{
        HUDTween.RaiseTween(HUDTweenType.disperse);
		Vignette.PushState(this.gameObject);
		
		SVUIManager.Instance.AddFullScreenCollider(_dialog);
		GameProtoActions.ToggleHUD(false);
		// Each change made here is reversed in OnDestroy.
		PanCamera(true);
    }
	
	private void OnDestroy()
	{
		if (!FTUEManager.IsFTUEActive())
		{
			// The HUD stays hidden while an FTUE is active; the other state is restored
			// regardless.
			GameProtoActions.ToggleHUD(true); 
		}
        HUDTween.RaiseReset(HUDTweenType.disperse);
		Vignette.PopState(this.gameObject);
		PanCamera(false);

		if (_onComplete != null) {
			_onComplete();
		}
	}
	
	public void Setup(Dictionary<string, int> rewards, CritterHabitat habitat, string titleText, string subtitleText, System.Action onComplete)
	{
		_habitat = habitat;
		_onComplete = onComplete;
		
		_rewards = rewards;
		
		if (null != Title)
		{
			Title.text = titleText;
		}
		
		if (null != SubTitle)
		{
			SubTitle.text = subtitleText;
		}

		_isCollecting = false;
		CollectLabel.gameObject.SetActive(false);
		
		UIHelper.DestroyPlaceholders(this.gameObject);
		
		_rewardControllers = new List<CritterHabitatCollectReward>(0);
		
		if (null != RewardGroup && _rewards.Count > 0)
		{
			// Odd reward counts use the 7-slot layout and even counts the 8-slot one; e.g. 3
			// rewards pick placement child 7, take spots from its children 1 to 3, and get delays
			// of 0, 0.2 and 0.4 s. Rewards past the slot limit are not shown.
			int maxRewards = this.GetMaxRewards();
			GameObject placement = this.GetPlacement(maxRewards);
			
			if (null != placement)
			{
				placement.SetActive(true);

				int i = 0;
				List<Vector3> spots = new List<Vector3>(0);

				for (i = 0; i < _rewards.Count && i < maxRewards; i++)
				{
					Vector3 targetSpot = this.GetSpot(placement, i);
					spots.Add(targetSpot);
				}

				// Sort them so that we kerpoof them left to right
				spots.Sort((Vector3 a, Vector3 b) => {return a.x.CompareTo(b.x);});
			
				i = 0;
				foreach (KeyValuePair<string, int> reward in _rewards)
				{
					// Spots are assigned by sorted x rather than dictionary order, so the leftmost
					// slot gets the smallest delay.
					CreateAndAddReward(placement, reward.Key, reward.Value, spots[i], (float)i*0.2f);
					
					if (++i >= maxRewards)
					{
						break;
					}
				}
			}
		}
	}

	public int GetMaxRewards()
	{
		return ((_rewards.Count & 1) != 0) ? 7 : 8;
	}
	
	public GameObject GetPlacement(int maxRewards)
	{
		GameObject placement = UIHelper.GetChildByNumber(RewardGroup, maxRewards);

		return placement;
	}
	
	public Vector3 GetSpot(GameObject placement, int which)
	{
		// Slot children are numbered from 1; a missing slot gives the placement's origin.
		GameObject child = UIHelper.GetChildByNumber(placement, which + 1);
		Vector3 pos = Vector3.zero;
		
		if (child != null)
		{
			pos = child.transform.localPosition;
		}
		
		return pos;
	}
	
	public void CreateAndAddReward(GameObject placement, string itemName, int amount, Vector3 target, float delay, Vector3 startVector = default(Vector3))
	{
		// Determine what child to use (by default we use RewardCell)
		GameObject promoObject = RewardCell;
	
		ItemManager manager = ItemManager.Instance;
		
		if (manager != null)
		{
			ProtoInventoryItem item = manager.GetItem(itemName);
			
			// An item-specific doober prefab replaces RewardCell only when the item names one and
			// it loads.
			if (item != null && item.poiDooberPrefab != null)
			{
				GameObject dooberPrefab = SVAssetManager.Load<GameObject>(item.poiDooberPrefab);
				
				if (dooberPrefab != null)
				{
					promoObject = dooberPrefab;
				}
			}
		}
		
		GameObject reward = GameObject.Instantiate(promoObject) as GameObject;
		reward.transform.parent = placement.transform;
		reward.transform.localPosition = Vector3.zero;
		reward.transform.localScale = Vector3.one;
		
		CritterHabitatCollectReward controller = reward.GetComponent<CritterHabitatCollectReward>();
        controller.HabitatDialog = this;
		controller.Setup(itemName, amount, target, delay, false, startVector);
		
		_rewardControllers.Add(controller);
	}
	
	public bool RemoveReward(CritterHabitatCollectReward reward)
	{
		// Returns true only if the controller was in the list; once removed, Update no longer
		// waits on it.
		return _rewardControllers.Remove(reward);
	}

	void Update()
	{
		// There are two phases. Before collecting, it waits until every reward is ready and then
		// shows the prompt; while collecting, it requests close once no reward is a prize box and
		// all are collected. With no rewards the first phase passes at once and close is requested
		// on the next frame.
		if (_isCollecting)
		{
			bool collectedAll = true;
			
			foreach (CritterHabitatCollectReward reward in _rewardControllers)
			{
				if (reward.IsPrizeBox)
				{
					collectedAll = false;
					break;
				}
				
				// Check if the reward we are controlling is now the one colleting
				if (!reward.Collected)
				{
					collectedAll = false;
					break;
				}
			}
			
			if (collectedAll)
			{
				CollectLabel.gameObject.SetActive(false);
                SVUIManager.Instance.CloseDialog(base.gameObject); 
			}
		}
		else
		{
			bool collect = true;
			
			foreach (CritterHabitatCollectReward reward in _rewardControllers)
			{
				if (!reward.ReadyToCollect)
				{
					collect = false;
					break;
				}
			}
			
			if (collect)
			{
				_isCollecting = true;
				CollectLabel.gameObject.SetActive(true);
			}
		}
		
		if (!_animation.isPlaying)
		{
			_animation.Play("FarmSceneCollect_Idle");
		}
	}
	
	private void PanCamera(bool into)
	{
		if (null == _habitat)
		{
			return;
		}
		
		if (Camera.main != null) 
		{
			SVRtsCameraController cameraController = Camera.main.GetComponent<SVRtsCameraController>();
			
			if (cameraController != null) 
			{
				if (into)
				{
					// The distance saved here is what the pan-out restores, while keeping the
					// camera's current focus point.
					_oldCameraDistance = cameraController.GetPerspectiveDistance();
					
					if (_habitat != null)
					{
						// Focuses on panTarget when the habitat has one, otherwise on the
						// habitat's own position.
						Vector3 focusLoc = _habitat.panTarget != null ? _habitat.panTarget.position : _habitat.transform.position;
						cameraController.FocusAtLocation(focusLoc, _habitat.cameraDistance, 1.0f, true);
					}
				}
				else
				{
					cameraController.FocusAtLocation(cameraController.GetCameraFocus(), _oldCameraDistance, 1.0f, true);
				}
			}
		}
	}
}
