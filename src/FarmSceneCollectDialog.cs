/*
 * Shows the reward-collection dialog for a farm-scene ruin or for a ready-made reward set, lays
 * out one reward cell per reward and closes once the player has collected them. The loot-table
 * Setup computes the rewards and forwards them to the dictionary Setup. That overload pans the
 * camera, raises OnAdventureCollectOpen and spawns cells through GetMaxRewards, GetPlacement,
 * GetSpot and CreateAndAddReward, relying on Awake having cached HeroManager and the components.
 * Update then polls the cells in _rewardControllers, first waiting for all of them to be ready and
 * then for all to be collected. OnDestroy undoes the HUD, vignette and camera changes made by
 * Start and Setup, then invokes the onComplete callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class FarmSceneCollectDialog : MonoBehaviour
{
	/// <summary>
	/// Static, so subscribers hear every dialog instance open; it is raised from the dictionary
	/// Setup.
	/// </summary>
	public static event System.Action OnAdventureCollectOpen;

	public static void RaiseAdventureCollectOpen()
	{
		if (OnAdventureCollectOpen != null)
		{
			OnAdventureCollectOpen();
		}
	}
	public UILabel Title;
	public UILabel SubTitle;

	private HeroManager _heroManager;

	public GameObject RewardGroup;
	public GameObject RewardCell;
	public SVLocLabel CollectLabel;
	public GameObject FooterObject;

	SVDialog _dialog;
	Animation _animation;
	/// <summary>
	/// False while cells are still dropping in; Update sets it to true once every cell reports
	/// ReadyToCollect, which shows CollectLabel and starts the close check.
	/// </summary>
	bool _isCollecting = false;
	/// <summary>
	/// Null when the dialog is opened with a ready-made reward dictionary; then camera panning, the
	/// hero lookup and the fromPOI flags are skipped.
	/// </summary>
	RuinBehavior _ruin;
	string _lootTableId;
	List<Boost> _boosts;
	Dictionary<string, int> _rewards;
	/// <summary>
	/// Cells polled by Update; prize boxes remove themselves through RemoveReward and add their
	/// revealed rewards through CreateAndAddReward.
	/// </summary>
	List<FarmSceneCollectReward> _rewardControllers;
	System.Action _onComplete;
	/// <summary>
	/// Camera distance saved when panning in and restored when panning back out on destroy.
	/// </summary>
	float _oldCameraDistance;

	private void Awake()
	{
		_dialog = GetComponent<SVDialog>();
		_dialog.AnimateOnOpen = true;
		_dialog.AnimateOnClose = true;

		_heroManager = HeroManager.Instance;
		_animation = GetComponent<Animation>();
	}
	
	void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);
		// Vignette state is pushed against this object and popped in OnDestroy, so the two calls
		// must stay paired.
		Vignette.PushState(this.gameObject);
		
		SVUIManager.Instance.AddFullScreenCollider(_dialog);
		GameProtoActions.ToggleHUD(false);
	}

	void OnDestroy()
	{
		// The HUD is left hidden while the FTUE is active.
		if (!FTUEManager.IsFTUEActive())
		{
			GameProtoActions.ToggleHUD(true);
		}
		HUDTween.RaiseReset(HUDTweenType.disperse);
		Vignette.PopState(this.gameObject);
		// Restores the saved distance while keeping the current focus; does nothing without a
		// ruin.
		PanCamera(false);

		if (_onComplete != null)
		{
			_onComplete();
		}
	}

	/// <summary>
	/// Standard init for in-game dialog.
	/// </summary>
	public void Setup(string lootTableId, List<Boost> boosts, RuinBehavior ruin, string titleText,
	                  string subtitleText, bool showFooter, System.Action onComplete)
	{
		_ruin = ruin;
		_lootTableId = lootTableId;
		_boosts = boosts;

		LootArgs args = new LootArgs(_lootTableId);
		args.BoostOverrides = _boosts;

		// Heroes and the POI skip only feed into the loot query when the dialog belongs to a ruin.
		if (null != _ruin)
		{
			List<string> heroIds = _heroManager.GetHeroesAtLocation(ruin.ProtoData.id);
			args.Heroes = heroIds;
			args.POISkip = _ruin.poiSkip;
		}
				
		// Rewards map item id to amount, with _boosts passed as overrides.
		Dictionary<string, int> rewards = LootTableManager.Instance.PeekDoobers(args);
		Setup(rewards, titleText, subtitleText, showFooter, onComplete);
	}

	/// <summary>
	/// Init for farmscene confirmation dialog.
	/// </summary>
	public void Setup(Dictionary<string, int> rewards, string titleText,
	                  string subtitleText, bool showFooter, System.Action onComplete, float rewardDelay = 0.0f)
	{
		_onComplete = onComplete;
		_rewards = rewards;

		if (null != Title && null != titleText)
		{
			Title.text = titleText;
		}

		if (null != SubTitle && null != subtitleText)
		{
			SubTitle.text = subtitleText;
		}

		if (null != FooterObject)
		{
			FooterObject.SetActive(showFooter);
		}

		_isCollecting = false;
		// The collect prompt stays hidden until Update sees all cells ready.
		CollectLabel.gameObject.SetActive(false);

		PanCamera(true);

		RaiseAdventureCollectOpen();

		// Reset here so a second Setup starts with no tracked cells; with no rewards the list
		// stays empty, and Update treats it as ready on one frame and as done on the next, closing
		// the dialog.
		_rewardControllers = new List<FarmSceneCollectReward>(0);
		if (null != RewardGroup && _rewards.Count > 0)
		{
			// Example: 3 rewards give a max of 7, so placement child 7 is used and its children 1
			// to 3 supply the spots.
			int maxPossibleRewards = GetMaxRewards();
			GameObject rewardsPlacement = GetPlacement(maxPossibleRewards);

			if (null != rewardsPlacement)
			{
				rewardsPlacement.SetActive(true);
				int rewardIndex = 0;
				List<Vector3> spotLocations = new List<Vector3>(0); 
				for (rewardIndex = 0; ((rewardIndex < _rewards.Count) && (rewardIndex < maxPossibleRewards)); rewardIndex++)
				{
					Vector3 spot = GetSpot(rewardsPlacement, rewardIndex);
					spotLocations.Add(spot);
				}
				//lets do left to right
				spotLocations.Sort(delegate(Vector3 a, Vector3 b)
				                   {
					return a.x.CompareTo(b.x);
				});

				rewardIndex = 0;
				// Rewards go in dictionary enumeration order into the x-sorted spots, each delayed
				// 0.2 s more than the one before, so the third starts at rewardDelay + 0.4;
				// rewards beyond maxPossibleRewards get no cell.
				foreach (KeyValuePair<string, int> reward in _rewards)
				{
					CreateAndAddReward(rewardsPlacement, reward.Key, reward.Value, spotLocations[rewardIndex], rewardDelay + (rewardIndex * 0.2f));
					if (++rewardIndex >= maxPossibleRewards)
					{
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Picks the layout size from the count and parity of the rewards: up to 8 rewards gives 8 when
	/// even and 7 when odd, and more gives 16 or 15, so 10 rewards yield 16.
	/// </summary>
	public int GetMaxRewards()
	{
		int max = 0;
		if (_rewards.Count <= 8)
		{
			max = ((_rewards.Count % 2) == 0 ? 8 : 7);
		}
		else
		{
			max = ((_rewards.Count % 2) == 0 ? 16 : 15);
		}
		return max;
	}

	public GameObject GetPlacement(int maxRewards)
	{
		// The layout is the RewardGroup child numbered by the max reward count.
		return UIHelper.GetChildByNumber(RewardGroup, maxRewards);
	} 

	/// <summary>
	/// Spot children are numbered from 1, so index 0 reads child 1; a missing child yields the zero
	/// vector.
	/// </summary>
	public Vector3 GetSpot(GameObject placement, int which)
	{
		GameObject childGo = UIHelper.GetChildByNumber(placement, which + 1);
		Vector3 spotPosition = Vector3.zero;
		if (null != childGo)
		{
			spotPosition = childGo.transform.localPosition;
		}

		return spotPosition;
	}

	/// <summary>
	/// Leaving startVector at zero makes the cell drop in normally; a non-zero value is the
	/// position from which a prize box reveal starts.
	/// </summary>
	public void CreateAndAddReward(GameObject placement, string itemName, int amount, Vector3 target, float delay, Vector3 startVector = new Vector3())
	{
		// RewardCell is the fallback when the item has no loadable poiDooberPrefab.
		GameObject cellPrefab = RewardCell;

		// Brought forward to support Adventure team's new cell prefab  
		ItemManager itemManager = ItemManager.Instance;
		if (null != itemManager)
		{
			ProtoInventoryItem item = itemManager.GetItem(itemName);
			if (null != item && null != item.poiDooberPrefab)
			{
				GameObject newPrefab = SVAssetManager.Load<GameObject>(item.poiDooberPrefab);
				if (null != newPrefab)
				{
					cellPrefab = newPrefab;
				}
			}
		}
		
		// since they may be multiple rewards being created per dialog, we have to instantiate it
		GameObject go = UnityEngine.Object.Instantiate(cellPrefab) as GameObject;
		// Parented to the placement, so the cell shares the coordinate space of the spot positions
		// that GetSpot reads from that placement's children.
		go.transform.parent = placement.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		FarmSceneCollectReward reward = (FarmSceneCollectReward)(go.GetComponent(typeof(FarmSceneCollectReward)));
		
		// Very important to be before reward.Setup
		if (null != this._ruin)
		{
			// Each amount is added twice, once keyed by ruin id plus item name and once by item
			// name alone.
			InventoryHelper.Flags.Add("fromPOI" + this._ruin.ProtoData.id + itemName, amount, "FarmSceneAchievements");
			InventoryHelper.Flags.Add("fromPOI" + itemName, amount, "FarmSceneAchievements");
		}
		
		bool isBoosted = false;
		if (null != _boosts)
		{
			// The boosted result is passed to the cell's Setup, which uses it to choose the
			// BoostSwitch state.
			isBoosted = Boost.AnyBoostApplicable(this._lootTableId, itemName, _boosts);
		}
		
		// Brought forward to allow other scripts to hook up before prefab goes active
		reward.FarmSceneDialog = this;
		reward.Setup(itemName, amount, target, delay, isBoosted, startVector);
		_rewardControllers.Add(reward);
	}

	public bool RemoveReward(FarmSceneCollectReward reward)
	{
		return _rewardControllers.Remove(reward);
	}

	/// <summary>
	/// The ruin's StartDoobering is called on every frame while the dialog exists.
	/// </summary>
	void Update()
	{
		if (null != _ruin)
		{
			_ruin.StartDoobering();
		}

		if (_isCollecting)
		{
			//if you're collecting them, and they're all collected, close the dialog
			bool done = true;
			foreach (FarmSceneCollectReward fscr in _rewardControllers)
			{
				// Any cell still flagged as a prize box keeps the dialog open; that cell removes
				// itself once it spawns its revealed rewards.
				if (fscr.IsPrizeBox)
				{
					done = false;
					break;
				}
				if (!fscr.Collected)
				{
					done = false;
					break;
				}
			}
			if (done)
			{
				CollectLabel.gameObject.SetActive(false);
				SVUIManager.Instance.CloseDialog(this.gameObject);
			}
		}
		else
		{
			bool ready = true;
			foreach (FarmSceneCollectReward fscr in _rewardControllers)
			{
				if (!fscr.ReadyToCollect)
				{
					ready = false;
					break;
				}
			}
			if (ready)
			{
				_isCollecting = true;
				CollectLabel.gameObject.SetActive(true);
			}
		}
		// Keeps the idle clip running by restarting it whenever the Animation component is not
		// playing.
		if (!_animation.isPlaying)
		{
			_animation.Play("FarmSceneCollect_Idle");
		}
	}

	private void PanCamera(bool into)
	{
		if (null == _ruin)
		{
			return;
		}
		Camera mainCamera = Camera.main;
		if (null != mainCamera)
		{
			SVRtsCameraController rtsController = mainCamera.GetComponent<SVRtsCameraController>() as SVRtsCameraController;
			if (null != rtsController)
			{
				if (into)
				{
					_oldCameraDistance = rtsController.GetPerspectiveDistance();
					if (_ruin != null)
					{
						// Focus goes to the ruin, or to the scene object named by panTarget when
						// one is found, shifted by the ruin's PanOffset in x and y, at the ruin's
						// CameraDistance.
						Vector3 camTo = _ruin.transform.position;
						if (!string.IsNullOrEmpty(_ruin.ProtoData.panTarget))
						{
							GameObject targetGO = GameObject.Find(_ruin.ProtoData.panTarget);
							if (targetGO != null)
							{
								camTo = targetGO.transform.position;
							}
						}
						camTo += new Vector3(_ruin.PanOffset.x, _ruin.PanOffset.y, 0);
						rtsController.FocusAtLocation(camTo, _ruin.CameraDistance);
					}
				}
				else
				{
					rtsController.FocusAtLocation(rtsController.GetCameraFocus(), _oldCameraDistance);
				}
			}
		}
	}
}
