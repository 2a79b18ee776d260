using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PrizedAnimalCollect : MonoBehaviour
{
	public UILabel Title;
	public GameObject RewardGroup;
	public GameObject RewardCell;
    public GameObject MasteryStars;
    public UILabel MasteryAmountLabel;
	
	HeroManager _heroManager;
	State _currentState;
	public SVLocLabel CollectLabel;

	RuinBehavior _ruin;
	List<KeyValuePair<string, int>> _rewards;
	List<FarmSceneCollectReward> _rewardControllers;
	Action _onComplete;
    bool _masteryCollected = false;
    int _masteryAmount = 0;
    float _oldCameraDistance = 0f;

    public static event Action OnAdventureCollectOpen;
    
    public static void RaiseAdventureCollectOpen()
    {
        if (OnAdventureCollectOpen != null)
        {
            OnAdventureCollectOpen();
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
	{
        // Set the dialog to always animate in and out.
		GetComponent<SVDialog>().AnimateOnOpen = true;
		GetComponent<SVDialog>().AnimateOnClose = true;
        _heroManager = HeroManager.Instance;
	}

    /// <summary>
    /// Start this instance.
    /// </summary>
	void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);
        Vignette.PushState(this.gameObject);
        SVUIManager.Instance.AddFullScreenCollider(this.GetComponent<SVDialog>());
		// Subscribed here and removed in OnDestroy, matched with the HUD and vignette push and
		// pop.
		SVDoober.DooberCollected += HandleDooberCollected;
	}
	
    /// <summary>
    /// This function is called when the MonoBehaviour will be destroyed.
    /// </summary>
	void OnDestroy()
	{
		HUDTween.RaiseReset(HUDTweenType.disperse);
		Vignette.PopState(this.gameObject);
        // Restores the camera distance saved when panning in.
        PanCamera(false);
        
		if (_onComplete != null)
		{
			// Invoked on destroy, so the caller learns of completion however the dialog closes.
			_onComplete();
		}
		
		SVDoober.DooberCollected -= HandleDooberCollected;
	}

    /// <summary>
    /// Handles doober collected.
    /// </summary>
    /// <param name="itemName">Item name.</param>
    void HandleDooberCollected( string itemName )
    {
        // Only the mastery doober drives the star animation and count tween.
        if (itemName == "mastery")
        {
            StartCoroutine(UpdateMastery());
        }
    }

    /// <summary>
    /// Updates the mastery amount after a short delay.
    /// </summary>
    IEnumerator UpdateMastery()
    {
        // Delay lets the mastery doober finish its flight before the stars start filling.
        yield return new WaitForSeconds(1.1f);

        int amount = _ruin.GetMasteryAddedAfterTend();

        if (amount <= 0)
        {
            // This only yields a frame and does not stop the coroutine; the tween and animation
            // still run with a non-positive amount.
            yield return null;
        }

        int totalAmount = _ruin.MasteryPoints + amount;

        ZTween.Custom(this.gameObject, (float)totalAmount, 0.5f, 
                      (go, to) =>
                      {
                          return (float)MasteryAmount;
                      }, 
                      (go, from, to, ease, ratio) =>
                      {
                          // The dialog may be destroyed while the tween runs; Unity's overloaded
                          // null check guards against that.
                          if (this != null)
                          {
                              float fromValue = (float)from;
                              float toValue = (float)to;

                              MasteryAmount = (int)ease(fromValue, toValue, ratio);
                          }
                      }, 
                      ZTween.Ease.Linear, 
                      0f, 
                      (data) =>
                      {
                          // Sets the exact final value and marks mastery collected, which releases
                          // the COLLECT_REWARDS state.
                          FinishTween(totalAmount);
                      });
        
        //all of these animations are set to 'queue' type so we should forward all of them

        //we will tell the first one to playing, and queue up the rest
        //until we reach the animation set to 'hold on last frame'
        bool firstAnim = true;

        foreach( AnimationState state in MasteryStars.GetComponent<Animation>() )
        {
            if( firstAnim )
            {
                firstAnim = false;
                
                MasteryStars.GetComponent<Animation>().CrossFade( state.name );
            }
            else
            {
                MasteryStars.GetComponent<Animation>().CrossFadeQueued( state.name );
            }
            
            // Stops queuing at the first hold-on-last-frame clip so later clips never play.
            if( state.wrapMode == WrapMode.ClampForever )
                break;
        }
    }
    
    /// <summary>
    /// Finishs the tween.
    /// </summary>
    /// <param name="amount">Amount.</param>
    void FinishTween(int amount)
    {
        MasteryAmount = amount;
        _masteryCollected = true;        
    }

    /// <summary>
    /// Gets or sets the mastery amount.
    /// </summary>
    /// <value>The mastery amount.</value>
    public int MasteryAmount
    {
        get {return _masteryAmount; }
        set 
        {
            _masteryAmount = value;
            
            // Setting this updates stars and label immediately, so _ruin must already be assigned.
            int level = _ruin.GetMasteryForPoints(_masteryAmount).masteryLevel;
            
            if (MasteryStars != null)
            {
                int i = 0;
                // Walks children numbered from 1 until one is missing; children without a slider
                // are skipped but still counted.
                for (; ; i++)
                {
                    GameObject starObject = UIHelper.GetChildByNumber(MasteryStars, i + 1);
                    
                    if (starObject == null)
                    {
                        // We've hit the end of the stars.
                        break;
                    }
                    
                    UISlider starSlider = starObject.GetComponent<UISlider>();
                    
                    if (starSlider == null)
                    {
                        continue;
                    }

                    float starValue;

                    // Star index equals level means that star shows partial progress; e.g. level 2
                    // fills stars 0 and 1 and part of star 2.
                    if (i == level)
                    {
                        // Tally up the relative portion.
                        starValue = _ruin.GetMasteryProgressToNextLevel(_masteryAmount);
                    }
                    else if (i < level)
                    {
                        // Past levels are maxed out.
                        starValue = 1f;
                    }
                    else
                    {
                        // Future levels are empty.
                        starValue = 0f;
                    }

                    starSlider.value = starValue;
                }
            }
            
            if (MasteryAmountLabel != null)
            {
                 // Next point is points and max points.
                 int progress;
                 int max = _ruin.GetMasteryPointsToNextLevel(_masteryAmount, out progress);

                 // A non-positive max is treated as no next level, so the label is hidden and not
                 // shown again.
                 if (max > 0)
                 {

                     MasteryAmountLabel.text = progress + "/" + max;
                 }
                 else
                 {
                     MasteryAmountLabel.gameObject.SetActive(false);
                 }
            }
        }
    }

    /// <summary>
    /// Setup the specified ruin and onComplete.
    /// </summary>
    /// <param name="ruin">Ruin.</param>
    /// <param name="onComplete">On complete.</param>
	public void Setup( RuinBehavior ruin, Action onComplete )
	{
		_ruin = ruin;
		_onComplete = onComplete;

		// Get the rewards.
		List<string> heroes = _heroManager.GetHeroesAtLocation(ruin.ProtoData.id);
		LootArgs args = new LootArgs(ruin.LootTableId);
		args.Heroes = heroes;
        args.POISkip = ruin.poiSkip;
        // Peeks without granting, so the displayed rewards come from the loot table without
        // consuming them here.
        _rewards = LootTableManager.Instance.PeekDoobers( args ).ToList();
		_rewards.Sort((KeyValuePair<string,int> a, KeyValuePair<string,int> b) =>
		{
			return ruin.CompareReward(a, b);
		});

		// Set the title.
		Title.text = ruin.ProtoData.GetItemName();

        // Mastery points
        MasteryAmount = ruin.MasteryPoints;
        // Stopped so the stars show the current value until the mastery doober arrives.
        MasteryStars.GetComponent<Animation>().Stop();

		// Clean up.
        UIHelper.DestroyPlaceholders(this.gameObject);

		// Must follow assigning _ruin, since the pan focus is read from it.
		PanCamera(true);

        CollectLabel.gameObject.SetActive(false);

        RaiseAdventureCollectOpen();

		// Pop up the rewards.
		PopRewards();
		
		// Set last, after the reward controllers exist, because Update reads them in this state.
		_currentState = State.DROPPING_REWARDS;		
	}

    /// <summary>
    /// Pops the rewards.
    /// </summary>
    void PopRewards()
	{
        _rewardControllers = new List<FarmSceneCollectReward>();

		// Show the rewards.
		if ( RewardGroup != null && _rewards.Count > 0)
		{
			// The initial position for each doober.  To determine this
			// we want to grab the position of the children of specialized
			// labels that indicate the size of the containing group (7th and
			// 8th children) and then sort them so they match the rows and
			// columns as defined in the prefab (that's not how the children
			// are defined).
            int maxChildrenSlots = (_rewards.Count & 1) != 0 ? 7 : 8;

			GameObject SlotGroup = UIHelper.GetChildByNumber(RewardGroup, maxChildrenSlots);
            
			if (SlotGroup != null)
			{
                SlotGroup.SetActive(true);

				int count = 0;
                List<Vector3> initialPositions = new List<Vector3>(0);
				for (count = 0; count < _rewards.Count && count < maxChildrenSlots; count++)
				{
					GameObject heroSlot = UIHelper.GetChildByNumber(SlotGroup, count + 1);
					Vector3 initialPosition = Vector3.zero;
					if (heroSlot != null)
					{
						initialPosition = heroSlot.transform.localPosition;
					}
                    initialPositions.Add(initialPosition);
				}
				
				// Sort the positions left to right.
                initialPositions.Sort((Vector3 a, Vector3 b) =>
				{
                    return a.x.CompareTo(b.x);
				});
				
				// Now go ahead and create the doobers.
				count = 0;
				foreach (KeyValuePair<string, int> reward in _rewards)
				{
					// Grab the game object (possibly the one we were given).
					GameObject cellObject = RewardCell;

					// Was there an overriden specialized doober prefab?
					ItemManager itemManager = ItemManager.Instance;
					if (itemManager != null)
					{
						ProtoInventoryItem protoItem = itemManager.GetItem(reward.Key);
						if (protoItem != null && protoItem.poiDooberPrefab != null)
						{
							GameObject poiDooberPrefab = SVAssetManager.Load<GameObject>(protoItem.poiDooberPrefab);
							if (poiDooberPrefab != null)
							{
								cellObject = poiDooberPrefab;
							}
						}
					}

					GameObject rewardCell = UnityEngine.Object.Instantiate(cellObject) as GameObject;
					rewardCell.transform.parent = SlotGroup.transform;
					rewardCell.transform.localPosition = Vector3.zero;
					rewardCell.transform.localScale = Vector3.one;
					
					FarmSceneCollectReward controller = rewardCell.GetComponent<FarmSceneCollectReward>();
					int amount = reward.Value;

                    // We add to the flag the first time the message box pops up.  While the doober
                    // is flying across the screen, change the flag back just in case the player
                    // decides to back out without collecting.  When it's done flying, change the flag again.
					InventoryHelper.Flags.Add("fromPOI" + _ruin.ProtoData.id + reward.Key, amount, "Achievements", false, "Flag", true);
					// Two flags are bumped: one per ruin and item, one per item across all ruins.
					InventoryHelper.Flags.Add("fromPOI" + reward.Key, amount, "Achievements", false, "Flag", true);

                    // Setup the controller.
					controller.Setup(reward.Key, amount, initialPositions[count], (float) count * 0.2f);
					_rewardControllers.Add(controller );

					if (reward.Key == "mastery")
					{
						controller.DooberTarget = MasteryStars;
					}
					
					if (++count >= maxChildrenSlots)
					{
						break;
					}
				}
			}
		}
	}
	
    /// <summary>
    /// Updates the collection state each frame.
    /// </summary>
	void Update()
	{
		// Called every frame while the dialog is open.
		_ruin.StartDoobering();

		switch (_currentState)
		{
			case State.DROPPING_REWARDS:
				bool readyToCollect = true;
				foreach (FarmSceneCollectReward reward in _rewardControllers)
				{
					if (!reward.ReadyToCollect)
					{
						readyToCollect = false;
						break;
					}
				}

				if (readyToCollect)
				{
					CollectLabel.gameObject.SetActive(true);
					_currentState = State.COLLECT_REWARDS;
				}
				break;
            case State.COLLECT_REWARDS:
                bool masteryShowing = false;
                bool collected = true;
                
                foreach (FarmSceneCollectReward reward in _rewardControllers)
                {
                    // A mastery reward is only seen if no earlier reward is still uncollected,
                    // since the loop stops at the first one.
                    if (reward.ProtoItem.id == "mastery")
                    {
                        masteryShowing = true;
                    }
                    
                    if (!reward.Collected)
                    {
                        collected = false;
                        break;
                    }
                }

                if (collected)
                {
                    // With a mastery reward, completion also waits for the mastery tween to
                    // finish.
                    if (!masteryShowing || _masteryCollected)
                    {
                        CollectLabel.gameObject.SetActive(false);
                        
                        ShowMasteryLevelUp();
                    }
                }
                break;
			case State.LEVEL_UP_DIALOG:
				break;
			case State.CLOSING:
				break;
			default:
				break;
		}

		// The idle clip restarts whenever no other animation is playing.
		if (!GetComponent<Animation>().isPlaying)
		{
			GetComponent<Animation>().Play("FarmSceneCollect_Idle");
		}
	}

	/// <summary>
	/// Every reward is collected: when the tend raises the animal's mastery level, the mastery
	/// level-up dialog shows it first and closes this one as it goes; otherwise the dialog closes.
	/// Its close finishes the animal's run.
	/// </summary>
	void ShowMasteryLevelUp()
	{
		if (_ruin.ShouldLevelUpMasteryAfterTend())
		{
			MasteryLevelUp levelUp = SVUIManager.Instance.OpenCustomDialog<MasteryLevelUp>();
			if (levelUp != null)
			{
				_currentState = State.LEVEL_UP_DIALOG;
				levelUp.Setup(_ruin, () =>
				{
					// The level-up dialog may go with the scene, after this one.
					if (this != null)
					{
						_currentState = State.CLOSING;
						SVUIManager.Instance.CloseDialog(gameObject);
					}
				});
				return;
			}
		}

		_currentState = State.CLOSING;
		SVUIManager.Instance.CloseDialog(gameObject);
	}

    private void PanCamera(bool into)
    {
        if (Camera.main != null)
        {
            SVRtsCameraController rtsCamera = Camera.main.GetComponent<SVRtsCameraController>();
            if (rtsCamera != null)
            {
                if (into)
                {
                    // Saved before focusing so closing can restore the original zoom.
                    _oldCameraDistance = rtsCamera.GetPerspectiveDistance();
                    if (_ruin != null)
                    {
                        Vector3 focus = _ruin.transform.position;
                        
                        if (!string.IsNullOrEmpty(_ruin.ProtoData.panTarget))
                        {
                            GameObject panObj = GameObject.Find(_ruin.ProtoData.panTarget);
                            if (panObj != null)
                            {
                                focus = panObj.transform.position;
                            }
                        }
                        
                        // Only x and y of the offset are applied; depth is kept.
                        focus += new Vector3(_ruin.PanOffset.x, _ruin.PanOffset.y, 0f);

                        // Disable modifying the position since we also control location of the ruin object
                        rtsCamera.FocusAtLocation(focus, _ruin.CameraDistance, 1f, true, null, false, false);
                    }
                }
                else
                {
                    rtsCamera.FocusAtClampedLocation(rtsCamera.GetCameraFocus(), _oldCameraDistance);
                }
            }
        }
    }

    private enum State
    {
	    DROPPING_REWARDS,
	    COLLECT_REWARDS,
	    LEVEL_UP_DIALOG,
	    CLOSING
    }
}
