/*
 * Runs the dialog for one ruin, where the player drags hero cells onto pedestals, sees the entry
 * requirements and the predicted rewards, and then starts an exploration or pays to rush one that
 * is already running. Start pushes global UI state and subscribes to notifications;
 * OnDialogClosing and OnDestroy undo them. Setup(ruin) clears and rebuilds every spawned object
 * (hero cells, reward cells, fast-finish cells, pedestals, requirement cells) around the given
 * ruin, and the previous/next buttons call it again. Update runs each frame: it waits out the
 * close animation, counts down a running exploration, eases reward predictions and pedestal
 * positions, and starts the exploration one frame after OnTapExplore. Closing always goes through
 * AnimateAndClose, which sets _closing and then calls MyDialog.CloseDialog half a second later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class FarmSceneDialog : ViewModelBase
{
	/// <summary>
	/// The ruin being shown, set by Setup. Update, AnimateAndClose and most handlers use it without
	/// a null check, so Setup must have run before they are called.
	/// </summary>
	private RuinBehavior _ruinObject;
	
	//Groups
	public GameObject ModeBasicGroup;
	/// <summary>
	/// Setup shows this group only while the ruin is exploring and shows ModeBasicGroup otherwise.
	/// AnimateAndClose picks the matching out animation from the same IsExploring flag.
	/// </summary>
	public GameObject ModeTimerGroup;
	/// <summary>
	/// Setup shows this only for an art-scheduled ruin whose schedule end time is positive and
	/// still in the future. ExpiringTimerLabel then counts down to that end time.
	/// </summary>
	public GameObject ExpiringGroup;
	public TimerLabel ExpiringTimerLabel;
	public GameObject TemporaryPOIGroup;
	
	//Fast Finish
	public UILabel FastFinishTimeLabel;
	public UILabel FastFinishCostLabel;
	public UIButton FastFinishBuyButton;
	/// <summary>
	/// FastFinishUpdateRewards shows one of the Even/Odd groups and one of the Even/Odd Plus grids,
	/// chosen by the parity of the number of viable fast-finish rewards.
	/// </summary>
	public GameObject FastFinishRewardsEven;
	public GameObject FastFinishRewardsOdd;
	public GameObject FastFinishRewardsEvenPlus;
	public GameObject FastFinishRewardsOddPlus;
	
	//Prefabs
	public GameObject HeroPrefab;
	public GameObject RequirementPrefab;
	public GameObject RewardPrefab;
	public GameObject PedastalPrefab;
	public GameObject RequirementGroup;
	public GameObject RewardGroup;
	/// <summary>
	/// Index n holds child number n of RewardGroup, for n from 0 to _maxRewardsBeforeScroll. It is
	/// filled lazily in UpdateRewards and never cleared, so the numbered layouts are looked up only
	/// once.
	/// </summary>
	private List<GameObject> _rewardGroupChildrenByNumber;	//This is a cache for faster child searching
	/// <summary>
	/// The placement grid used on the previous UpdateRewards pass. When the chosen grid changes,
	/// _placementChildrenByNumber is emptied so that it is rebuilt for the new grid.
	/// </summary>
	private GameObject _oldPlacement;
	/// <summary>
	/// Index 0 holds a null filler and index n holds child number n of the current placement grid.
	/// This keeps list indexes equal to the 1-based child numbers.
	/// </summary>
	private List<GameObject> _placementChildrenByNumber;	//This is a cache for faster child searching
	public GameObject BoostAnchor;
	
	//UI Content
	public SVSnappedPanel SnappedPanel;
	public GameObject ScrollPanel;
	public GameObject ScrollGrid;
	public GameObject ScrollBackground;
	public UILabel NameLabel;
	public UILabel HintLabel1;
	public UILabel HintLabel2;
	public GameObject SpeechBubblePrefab;
	public GameObject HurrySpeechBubblePrefab;
	public GameObject HurrySpeechBubbleTarget;
	public SVDialog MyDialog;
	public UIButton ExploreLockedButton;
	public UIButton ExploreUnlockedButton;

	//Visual Components
	public ParticleSystem ExploreEffect1;
	public ParticleSystem ExploreEffect2;
	
	//Explore Animation
	private FarmSceneSlots _farmHandSlots = new FarmSceneSlots();
	private const float _exploreDelaySeconds = 0f;
	/// <summary>
	/// Set to Time.time by OnTapExplore, so the exploration in Update fires on the first frame at
	/// or after the tap.
	/// </summary>
	private float _exploreTime = 0f;
	/// <summary>
	/// Never reset. The start step still runs only once, because it calls AnimateAndClose, and
	/// Update returns early on _closing from then on.
	/// </summary>
	private bool _exploring = false;
	
	//RTS Cam work
	private float _oldCameraDistance;
	/// <summary>
	/// Set on the first PanCamera(true) and never cleared. Switching ruins with previous/next
	/// therefore keeps the camera distance from before the dialog first opened, and closing
	/// restores that distance.
	/// </summary>
	private bool _hasSetCameraDistance;
	
	// Newbie Workflow
	private const string MIN_NUM_HEROES_SETTING = "MinNumHeroesToExplore";
	public GameObject hintArrow;
	/// <summary>
	/// Captured in Start before ShowArrow can reparent the arrow. ClearSpawnedObjects restores this
	/// local position when it puts the arrow back under its first parent.
	/// </summary>
	public Vector3 originalHintArrowLocalPosition;
	/// <summary>
	/// Set by Setup: true while the FTUE is active and the POI_FTUE_FORCED_DISABLED flag is 0. It
	/// disables tooltips, tap-outside, the close button and the arrow timeout, and it raises the
	/// hero count needed to explore.
	/// </summary>
	public bool ForcedFlow { get; set; }
	/// <summary>
	/// Stays at 1 until Start reads the setting. RefreshExploreButton applies it only under
	/// ForcedFlow; otherwise one hero is enough.
	/// </summary>
	private int _minNumHeroes = 1;

	public GameObject PrevButton;
	public GameObject NextButton;
	
	/// <summary>
	/// The hint arrow's parent before the first ShowArrow press moved it onto a hero cell.
	/// ClearSpawnedObjects uses it to bring the arrow back.
	/// </summary>
	private Transform _hintArrowParent;
	private float arrowTime = 0f;	//positive if the arrow needs to remain visible, negative if it's been visible and NOT holding.
	/// <summary>
	/// Seconds the current hero cell has been held. On release, ShowArrow sets arrowTime to max(1 -
	/// heldTime, 0): a 0.3 s hold keeps the arrow up for another 0.7 s, and a hold of 1 s or more
	/// hides it on the next frame.
	/// </summary>
	private float heldTime = 0f;
	private bool arrowHeld = false;
	
	/// <summary>
	/// Regular slot pedestals come first, NumHeroSlots of them, followed by one per
	/// UniquePositionDict entry. UpdatePedastals depends on this order when it maps positions to
	/// pedestals.
	/// </summary>
	List<GameObject> _pedastals = new List<GameObject>(0);
	/// <summary>
	/// Requirement cells spawned by Setup. IgnoreResourceChanged mutes them before the entry cost
	/// is deducted, and ClearSpawnedObjects destroys them.
	/// </summary>
	List<FarmSceneItemCell> _requiredItemCells = new List<FarmSceneItemCell>(0);
	
	/// <summary>
	/// Once true, Update only waits for _closeTime, and tap-outside, rush, explore and the
	/// forced-flow hints all stop reacting.
	/// </summary>
	bool _closing = false;

	//Requirements
	private GameObject RequirementBuyButton;
	private UILabel RequirementCostLabel;
	/// <summary>
	/// Taken from the first requirement cell. RefreshRequirements shows it only while requirements
	/// are unmet and at least one hero is placed.
	/// </summary>
	private GameObject RequirementDoinker;

	private Animation _anim;
	
	/// <summary>
	/// The hint arrow position is saved before anything can move it. Every subscription made here
	/// is removed again in OnDestroy.
	/// </summary>
	void Start()
	{	
		originalHintArrowLocalPosition = hintArrow.transform.localPosition;
		_minNumHeroes = (int)PelneVexDatabase.GetSetting(MIN_NUM_HEROES_SETTING);
		// Disperses the HUD and blocks other HUD tweens; OnDialogClosing lets tweens run again and
		// resets the disperse.
		HUDTween.RaiseTween(HUDTweenType.disperse);
		HUDTween.MomentarilyPreventOtherTweens = true;
		// Paired with Vignette.PopState in OnDialogClosing.
		Vignette.PushState(gameObject);
		TormeVexNotifications.ResourceChanged += ResourceChangedCallback;
		TormeVexNotifications.PanelSnapped += SnapCallback;
		RuinBehavior.RuinBehaviorDestroyed += OnRuinDestroyed;
		HeroBehavior.TempHeroExpired += OnTempHeroExpired;
		
		// The resource toaster stays off while the dialog is open and is turned back on in
		// OnDialogClosing.
		FarmStorageManager.Instance.ToasterEnabled = false;
		GameProtoActions.ToggleHUD(false);
		
		Initialize(null, null);
	}
	
	/// <summary>
	/// Removes the shared bouncy arrow and speech bubble, which may be attached by forced-flow
	/// guidance, and hides both hint labels. It is used when exploring starts and when closing.
	/// </summary>
	private void HideUI()
	{
		BouncyArrow.RemoveArrow();
		SpeechBubble.RemoveSpeechBubble();
		HintLabel1.gameObject.SetActive(false);
		HintLabel2.gameObject.SetActive(false);
	}
	
	//This is used to remove the pedastals for going off towards other places and at the start.
	private string _currentlySelectedHero = string.Empty;
	private List<string> _collectedHeroes = new List<string>(0);
	/// <summary>
	/// Shows or hides only the pedestals, not the hero cells in the scroller. The default false
	/// hides them; OnTapBuyRequirements hides them while the purchase confirmation is up, and
	/// BuyRequirementsCallback shows them again.
	/// </summary>
	private void HideHeroes(bool visible = false)
	{
		foreach(GameObject pedastal in _pedastals)
		{
		    pedastal.SetActive(visible);
		}
	}
	
	void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
		TormeVexNotifications.PanelSnapped -= SnapCallback;
		RuinBehavior.RuinBehaviorDestroyed -= OnRuinDestroyed;
		HeroBehavior.TempHeroExpired -= OnTempHeroExpired;
		// Turns the HUD back on, since Start turned it off.
		GameProtoActions.ToggleHUD(true);
		base.OnDestroy();
	}

	#region TWEEN_IN_OUT_CODE	
	//Used when closing
	private void AnimateAndClose()
	{
		// Makes closing idempotent: the rush callback, the tap-outside handler and several Update
		// branches can all ask to close.
		if(_closing)
			return;
		
		_closing = true;
		// Update calls MyDialog.CloseDialog once Time.time passes this, which gives the out
		// animation half a second to play.
		_closeTime = Time.time + 0.5f;
		
		// Uses the same IsExploring test Setup used for the in animation, so the out animation
		// matches the mode that was shown.
		if(_ruinObject.IsExploring)
		{
			_anim.Play("FS-Timer-Out");
		}
		else
		{
			_anim.Play("FS-Basic-Out");
		}
		
		//Work-around to prevent unwanted closings.
		UIHelper.DisableTapOutside(gameObject);
	}
	
	/// <summary>
	/// The expired hero id is not checked. Any expiry closes the dialog while the ruin is idle, so
	/// a hero that is no longer available cannot be left on a pedestal.
	/// </summary>
	private void OnTempHeroExpired(string id)
	{
		if (_ruinObject != null && !_ruinObject.IsExploring && MyDialog != null)
		{
			MyDialog.CloseDialog();
		}
	}

	/// <summary>
	/// Closes only if the destroyed ruin is the one being shown.
	/// </summary>
	private void OnRuinDestroyed(RuinBehavior ruinBehavior)
	{
        if (ruinBehavior == _ruinObject && MyDialog != null)
        {
            MyDialog.CloseDialog();
        }
	}

	/// <summary>
	/// Undoes the global state that Start pushed (toaster, HUD tweens, vignette) and restores the
	/// camera distance. The ruin keeps its fader only if it is exploring, and the "closed" event
	/// pairs with the "opened" one raised in Setup.
	/// </summary>
	void OnDialogClosing()
	{
		TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
		TormeVexNotifications.PanelSnapped -= SnapCallback;
		if(null != FarmStorageManager.Instance)
		{
			FarmStorageManager.Instance.ToasterEnabled = true;
		}
		
		// Hides the pedestals and shared hints so they do not linger during the closing
		// transition.
		HideHeroes(false);
		HideUI();
		HUDTween.MomentarilyPreventOtherTweens = false;
		HUDTween.RaiseReset(HUDTweenType.disperse);
		Vignette.PopState(gameObject);
		
		PanCamera(false);
		
		if (_ruinObject != null)
		{
            _ruinObject.FastFinish.OnDestroyDialog();
			_ruinObject.SetFader(_ruinObject.IsExploring);
			SVGameNotifications.RaiseAdventureDialogEvent(_ruinObject.ProtoData.id, "closed");
		}
	}

	private float _closeTime = 0f;
	/// <summary>
	/// Setup routes taps on the full-screen collider here by message name. The tap is ignored
	/// during forced flow and while already closing.
	/// </summary>
	void OnTapOutside()
	{
		if (!ForcedFlow && !_closing)
		{
            AnimateAndClose();
		}
	}
	
	/// <summary>
	/// Runs the purchase flow and only in its completion callback performs the fast finish and
	/// starts the close.
	/// </summary>
	void OnPayToRush()
	{
		if (!_closing)
		{
            _ruinObject.FastFinish.BuyFastFinish(() => { _ruinObject.PerformFastFinish();
                                                         AnimateAndClose();});
            
		}
	}
	
	/// <summary>
	/// Called every frame from Update while the ruin is exploring, so the cost and the remaining
	/// time are always current. Missing labels are skipped.
	/// </summary>
	public void FastFinishAdjust()
	{
        int timeLeftSeconds = _ruinObject.FastFinish.GetSecondsLeft();
        int fastFinishCost = _ruinObject.FastFinish.GetFastFinishCost();
        
        //Adjust Label
        if (FastFinishCostLabel != null)
        {
            FastFinishCostLabel.text = fastFinishCost.ToStringInvariant();
        }
        if ( FastFinishTimeLabel != null)
        {
            string timeString = SVTime.SecondsAsFormattedString(timeLeftSeconds, 2, "dhms%");
            // If the formatter returns nothing, "0s" is shown instead, so the localized text never
            // has an empty time.
            if(String.IsNullOrEmpty(timeString))
			{
				timeString = "0s";
			}
			
			timeString = timeString.Trim();
			
			// The trimmed time string fills the "time" argument of the localized rush text.
			FastFinishTimeLabel.text = ZLoc.T2("Dialogs", "Adventure_FastFinish", new object[] { "time", timeString });
        }
	}

	
	/// <summary>
	/// World positions can only be projected to UI once both the main camera and the UI camera
	/// exist, so pedestals keep their last position until then.
	/// </summary>
	private void UpdatePedastals()
	{
		if (Camera.main != null && UICamera.currentCamera != null)	//Make sure the camera is available to us before doing adjustments.
		{
            if (_ruinObject.FarmHand_Positions != null)
            {
                // Regular pedestals come first in the pedestal list, capped by the slot count.
                // Unique pedestals follow after all regular slots.
                UpdatePedastals(_ruinObject.FarmHand_Positions, 0, Mathf.Min(_ruinObject.NumHeroSlots, _ruinObject.FarmHand_Positions.Length));
            }
            if (_ruinObject.Unique_FarmHand_Positions != null)
            {
                // The unique pedestals start after the regular pedestals, one per hero slot.
                UpdatePedastals(_ruinObject.Unique_FarmHand_Positions, _ruinObject.NumHeroSlots, -1);
            }
        }
    }


	/// <summary>
	/// Moves pedestals pedastalStartIndex onward over the matching farm-hand positions, and sets
	/// their depth by distance from the main camera.
	/// </summary>
	private void UpdatePedastals(GameObject[] farmHandPositions, int pedastalStartIndex, int endIndex = -1)
	{
		Vector3 camPos = Camera.main.transform.position;
		
		// Clone the list, and sort by distance, so we know how to test overlaps
		List<GameObject> sortedFarmHandPositions = farmHandPositions.ToList();
		// Sorts by squared distance to the camera, farthest first. Only the order matters, so the
		// square root is not needed.
		sortedFarmHandPositions.Sort((a, b) => Vector3.SqrMagnitude(b.transform.position - camPos).CompareTo(Vector3.SqrMagnitude(a.transform.position - camPos)));

		// Stops at whichever comes first: the end of _pedastals, or endIndex when it is not -1.
		for (int i = 0; pedastalStartIndex + i < _pedastals.Count && (i < endIndex || endIndex == -1); i++)
		{
			GameObject go = farmHandPositions[i];
			
			//Set the position
			Vector3 pos = UIHelper.WorldToUIPoint(go.transform.position);
			GameObject pedastal = _pedastals[pedastalStartIndex + i];
			// Assigns only on change, so the transform is not rewritten every frame when nothing
			// moved.
			if (pedastal.transform.position != pos)
			{
				pedastal.transform.position = pos;				
			}
			
			//Set the location
			Vector3 localPos = pedastal.transform.localPosition;
			// Depth comes from the rank in the distance sort: the farthest position gets z 100,
			// the next 90, and so on. Nearer positions therefore always get a lower z than farther
			// ones.
			localPos.z = sortedFarmHandPositions.IndexOf(go) * -10f + 100f; 
			
			if (pedastal.transform.localPosition != localPos)
			{
				pedastal.transform.localPosition = localPos;
			}
		}
	}

	private void Update()
	{
		// While closing, only the close timer is checked, and everything below is skipped.
		if (_closing)
		{
			if (Time.time >= _closeTime)
			{
				MyDialog.CloseDialog();
			}
			
			return;
		}

        if (_ruinObject.IsExploring)
        {
            FastFinishAdjust();
            // A running exploration whose time has run out closes the dialog by itself.
            if (!_closing && _ruinObject.SecondsRemainingForExploration <= 0)
            {
                AnimateAndClose();
            }
        }
		
		if (arrowHeld)
		{
			heldTime += Time.deltaTime;
		}
		
		// Under forced flow the arrow timer does not run, so the hint arrow stays until the flow
		// hides it.
		if (!ForcedFlow)
		{
			// Update Arrow
			if (arrowTime >= 0f)
			{
				arrowTime -= Time.deltaTime;
				
				//Hide the arrow if the time is negative.
				if (arrowTime < 0f)
				{
					hintArrow.SetActive(false);
				}
			}
		}
		
		// Both run every frame. UpdateRewards eases its values toward targets, and pedestals
		// follow the world positions as the camera moves.
		UpdateRewards();	//updates the materials frequently
		UpdatePedastals();	//Update position of pedastals and refresh requirements

		if (_exploring)
		{
			// Reached on the frame after OnTapExplore, because _exploreTime is set to the tap
			// time.
			if (Time.time >= _exploreTime)
			{
				//removes the required items from the inventory
				IgnoreResourceChanged();
				SVInventory inventory = InventoryHelper.Currency;
				Dictionary<string, int> entryRequirements = _ruinObject.GetEntryRequirements();
				foreach (string currency in entryRequirements.Keys)
				{
					int currentCount = inventory.GetCount(currency);
					// Removes at most what is held: with 3 of a required 5, only 3 are removed.
					inventory.Remove(currency, Mathf.Min(currentCount, entryRequirements[currency]), "POIExplore", 
					                (_ruinObject != null && _ruinObject.ProtoData != null) ? _ruinObject.ProtoData.id : string.Empty);
				}
				
				InventoryHelper.AddProgress(1);
				
				// Starting the close here also stops this branch from running again, since Update
				// returns early on _closing.
				AnimateAndClose();
				
				// Slot heroes joined with the heroes collected for this POI, without duplicates.
				List<string> exploringHeroes = GetExploringHeroes();
		        _ruinObject.StartExploration(exploringHeroes);

                HideHeroes(false);
                HideUI();
			}
		}
	}

    /// <summary>
    /// Removes the dialog's own ResourceChanged handler and tells each requirement cell to stop
    /// listening as well.
    /// </summary>
    private void IgnoreResourceChanged()
    {
        TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
        foreach (FarmSceneItemCell rc in _requiredItemCells)
        {
            rc.IgnoreResourceChanged();
        }
    }

    /// <summary>
    /// Only the currency inventory, or a change with no inventory name, can affect the explore
    /// state, so other inventories are ignored.
    /// </summary>
    void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        if (inventoryName != null && inventoryName != "currency")
        {
            return;
        }
        RefreshExploreButton();
    }
    
    /// <summary>
    /// Compares the entry requirements with the currency inventory, then shows or hides the buy
    /// button, the remaining hard-currency cost and the Doinker to match.
    /// </summary>
    private void RefreshRequirements()
    {
        Dictionary<string, int> entryRequirements = _ruinObject.GetEntryRequirements();
        bool satisfied = InventoryHelper.CheckItems(entryRequirements, GetInventory());
        if (RequirementBuyButton != null)
        {
            RequirementBuyButton.SetActive(!satisfied);
            RequirementBuyButton.GetComponent<Collider>().enabled = !satisfied;
        }
        if (RequirementCostLabel != null)
        {
            int remaining = InventoryHelper.GetRemainingItemsCost(entryRequirements, GetInventory());
            RequirementCostLabel.text = remaining.ToStringInvariant();
        }
        if (RequirementDoinker != null)
        {
            RequirementDoinker.SetActive(!satisfied && _farmHandSlots.GetNumHeroes() > 0);
        }
    }
    
    /// <summary>
    /// Returns null when either the item manager or the player is missing, so callers must check
    /// the result.
    /// </summary>
    private SVInventory GetInventory()
    {
        ItemManager itemManager = ItemManager.Instance;
        if (itemManager == null)
        {
            return null;
        }
        SVPlayer player = SVPlayer.Instance;
        if (player == null)
        {
            return null;
        }
        return player.GetInventory("currency");
    }

    /// <summary>
    /// Buys all missing requirements with hard currency. The purchase goes ahead only if something
    /// is missing and the player holds at least the remaining cost; otherwise the shortfall
    /// notification is raised with that cost.
    /// </summary>
    void OnTapBuyRequirements()
    {
        SVInventory inventory = GetInventory();
        if (inventory == null)
        {
            return;
        }
        Dictionary<string, int> entryRequirements = _ruinObject.GetEntryRequirements();
        int remaining = InventoryHelper.GetRemainingItemsCost(entryRequirements, inventory);
        string hardCostCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        if (remaining > 0 && inventory.GetCount(hardCostCurrency) >= remaining)
        {
            // Pedestals are hidden while the confirmation is up. Both the confirm and the cancel
            // callbacks show them again.
            HideHeroes();
            InventoryHelper.ConfirmCurrencyDeduction(hardCostCurrency, remaining, inventory,
                "FarmSceneBuyRequirements",
                ()=>
                {
                    BuyRequirementsCallback(true);
                },
                ()=>
                {
                    BuyRequirementsCallback(false);
                });
        }
        else
        {
            TormeVexNotifications.RaiseNeedMorePremiumCurrency(_ruinObject.ProtoData.TrackType,
                _ruinObject.ProtoData.id, remaining);
        }
    }
    
    /// <summary>
    /// On confirm, gives the player the missing items and charges the hard currency. The callback
    /// restores the pedestals whatever the answer.
    /// </summary>
    private void BuyRequirementsCallback(bool confirm)
    {
        HideHeroes(true);
        
        if (confirm)
        {
            SVInventory inventory = GetInventory();
            if (inventory == null)
            {
                return; //Should not happen.
            }
            Dictionary<string, int> entryRequirements = _ruinObject.GetEntryRequirements();
            // The cost must be read before the items are added, because once they are added the
            // remaining cost becomes zero.
            int priceAdventure = InventoryHelper.GetRemainingItemsCost(entryRequirements, inventory);
            Dictionary<string, int> remainingItems = InventoryHelper.GetRemainingItems(entryRequirements, inventory);
            foreach (KeyValuePair<string, int> kv in remainingItems)
            {
                inventory.Add(kv.Key, kv.Value, "FarmSceneBuyRequirements", false, _ruinObject.ProtoData != null ? _ruinObject.ProtoData.id : string.Empty);
            }
            string hardCostCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
            // Raised with the price and the bought item ids and counts before the hard currency is
            // removed.
            FarmSceneItemCell.RaiseAdventureRequirementsBuyout(hardCostCurrency, priceAdventure, _ruinObject.ProtoData.id, remainingItems.Keys.ToArray(), remainingItems.Values.ToArray());
            inventory.Remove(hardCostCurrency, priceAdventure, "FarmSceneBuyRequirements", "id- " + _ruinObject.ProtoData.id);
        }
    }


    /// <summary>
    /// Rebuilds the whole dialog for the given ruin. It is used for the first ruin and again by the
    /// previous/next buttons, so everything spawned for the earlier ruin is cleared first.
    /// </summary>
    public void Setup(RuinBehavior ruin)
	{
		// Without this, switching ruins would stack hero, reward, pedestal and requirement cells
		// from the earlier ruin.
		ClearSpawnedObjects();
		
		_ruinObject = ruin;
		// Turns the ruin's fader on while the dialog shows it. OnDialogClosing and the
		// previous/next buttons set it back to IsExploring.
		_ruinObject.SetFader(true);
		SVGameNotifications.RaiseAdventureDialogEvent(_ruinObject.ProtoData.id, "opened");
		
		string instanceName = _ruinObject.GetComponent<SVDataScript>().ProtoInstanceName;
		ModeBasicGroup.SetActive(!_ruinObject.IsExploring);
		ModeTimerGroup.SetActive(_ruinObject.IsExploring);

		//-- Setup In Transition
		_anim = GetComponent<Animation>();
		if (_ruinObject.IsExploring)
		{
			_anim.Play("FS-Timer-In");
		}
		else
		{
			_anim.Play("FS-Basic-In");
		}
		// Forced flow applies only during the FTUE, and only while the forced-disabled flag is
		// still 0.
		ForcedFlow = FTUEManager.IsFTUEActive() && InventoryHelper.GetFlag(POI_FTUE_FORCED_DISABLED_FLAG) == 0;
		
		ProtoRuin proto = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(instanceName);
		ItemManager itemManager = ItemManager.Instance;
		if (itemManager == null)
		{
			// Without an item manager, setup stops here, leaving the name, labels, cells and
			// pedestals unbuilt.
			return;
		}
		NameLabel.text = proto.GetItemName();

        // The full exploration duration goes into both explore button labels, whose text is looked
        // up per ruin id.
        string exploretime = SVTime.SecondsAsFormattedString(_ruinObject.TimeRequiredForCompletionSeconds(), 2, "dhms%");

        if (ExploreUnlockedButton != null)
        {
            UILabel unlockedLabel = ExploreUnlockedButton.GetComponentInChildren<UILabel>();
            if (unlockedLabel != null)
            {
                unlockedLabel.text = ZLoc.T2("Dialogs", "Adventure_Explore_" + proto.id, new object[] { "time", exploretime });
            }
        }
        if (ExploreLockedButton != null)
        {
            UILabel unlockedLabel = ExploreLockedButton.GetComponentInChildren<UILabel>();
            if (unlockedLabel != null)
            {
                unlockedLabel.text = ZLoc.T2("Dialogs", "Adventure_Explore_" + proto.id, new object[] { "time", exploretime });
            }
        }

        ArtSchedule artUpdate = ArtScheduleProtoData.GetArtScheduleForProtoDataObject(_ruinObject.gameObject);

        if (TemporaryPOIGroup != null)
		{
			TemporaryPOIGroup.SetActive(artUpdate != null);
		}
		
		if (ExpiringGroup != null)
		{
			bool expiring = false;
			//temporary POIs need special treatment
			if ( artUpdate != null)
			{
				//if we have an expiration timer
                long endTime = artUpdate.endTime;
                // An end time of 0 or below means the POI has no expiry, so the expiring group
                // stays hidden.
                if (endTime > 0)
				{
					long now = SVTime.CurrentUnix();
					
					long timeleft = endTime - now;
					
					if (timeleft > 0)
					{
						expiring = true;
						if (ExpiringTimerLabel != null)
						{
							ExpiringTimerLabel.Setup(endTime, false);
						}
					}
				}
			}
			ExpiringGroup.SetActive(expiring);
			
		}
		
		if (FastFinishBuyButton != null)
		{
			FastFinishBuyButton.enabled = true;
		}

		//Add the tap outside function
		BoxCollider collider = SVUIManager.Instance.AddFullScreenCollider(MyDialog);
		
		UIButtonMessage tapOutsideButtonMessage = collider.gameObject.GetComponent<UIButtonMessage>();
		if (tapOutsideButtonMessage == null)
		{
			tapOutsideButtonMessage = collider.gameObject.AddComponent<UIButtonMessage>();
		}
		
		tapOutsideButtonMessage.target = gameObject;
		tapOutsideButtonMessage.functionName = "OnTapOutside";
		
		//now add the Farm Hand Icons to the scroller
		if (ScrollGrid != null)
		{
			HeroManager heroManager = HeroManager.Instance;
			List<string> farmhands = heroManager.ExploreHeroes.ToList();
			//Sort by explorationtime and leveluptime
			farmhands.Sort((string p1, string p2) => 
			{ 
				return heroManager.CompareHero(p1, p2); 
			});

			foreach (string farmhand in farmhands)
			{
				HeroBehavior hero = heroManager.GetHero(farmhand);
	            ProtoHero protoHero = hero != null ? hero.ProtoData : heroManager.GetProtoHero(farmhand);
                // Ids with neither a live hero nor proto data get no cell.
                if (protoHero == null)
                {
                    continue;
                }
                
	            GameObject HeroCell = NGUITools.AddChild(ScrollGrid, HeroPrefab);

				FarmSceneFarmHandCell farmhandCell = HeroCell.GetComponent<FarmSceneFarmHandCell>();
				farmhandCell.Setup(farmhand, protoHero);
				// Cell events drive placement: drop goes to DropHandler, press and release to
				// ShowArrow, and pickup to PickupHero.
				farmhandCell.Model.DropHero += DropHandler;
				farmhandCell.Model.ShowArrow += ShowArrow;
				farmhandCell.Model.PickupHero += PickupHero;
				farmhandCell.SetScrollTarget(SnappedPanel.gameObject);
				farmhandCell.DisableTooltip = ForcedFlow;
			}
			

    		//Reset the sorting priority for snapping sort.
			UIGrid heroGrid = ScrollGrid.GetComponent<UIGrid>();

		    
    		// Sorts the grid once by name, lays it out, then disables the grid so later
    		// reparenting does not re-lay it out.
    		heroGrid.sorting = UIGrid.Sorting.Alphabetic;
    		heroGrid.Reposition();
			heroGrid.enabled = false;	//Once you call this, it disables the grid and updates the position instead of having NGUI do something special.
		}
			
		//List the available rewards.
		if (RewardGroup != null)
		{
		    string bannerPrefab = null;
            _currentRewards = new List<FarmSceneRewardCell>(0);
	        List<KeyValuePair<string, int>> potentialRewards = _ruinObject.GetPotentialRewards();
	        foreach (KeyValuePair<string, int> p in potentialRewards)
	        {
	            string item = p.Key;
	            ProtoInventoryItem iractable = itemManager.GetItem(item);
	            if (iractable == null)
				{
					continue;
				}
				
				//check for boosts
				List<Boost> boosts = Boost.GetApplicableBoosts(_ruinObject.LootTableId, item, BoostManager.Instance.ActiveBoosts);
				foreach (Boost boost in boosts)
				{
					// The first non-empty banner prefab from any boost on any reward wins, and
					// only that one banner is spawned under BoostAnchor.
					if (String.IsNullOrEmpty(bannerPrefab))
					{
						bannerPrefab = boost.Data.bannerPrefab;
					}
				}
				
				// Reward cells start under the dialog root, inactive and fully faded.
				// UpdateRewards later moves them into the numbered placement grids and fades them
				// in.
				GameObject Reward = NGUITools.AddChild(gameObject, RewardPrefab);
				FarmSceneRewardCell reward = Reward.GetComponent<FarmSceneRewardCell>();
                reward.Setup(iractable, 0, boosts.Count > 0);
			    reward.DisableTooltip = ForcedFlow;

				reward.gameObject.SetActive(false);
				
				reward.LuckMeter.value = 0f;
				_currentRewards.Add(reward);
				
				FadeGroup fade = Reward.AddComponent<FadeGroup>();
				fade.Alpha = 0f;
			}
			
			FarmSceneRewardBox[] rewardBoxes = RewardGroup.GetComponentsInChildren<FarmSceneRewardBox>();
			foreach (FarmSceneRewardBox rewardBox in rewardBoxes)
			{
				rewardBox.DisableTooltip = ForcedFlow;
			}
			
			if (BoostAnchor != null && !String.IsNullOrEmpty(bannerPrefab))
			{
				//Spawn Boosts
    			GameObject boostGO = SVAssetManager.Load<GameObject>(bannerPrefab);
    			if (boostGO != null)
    			{
    				NGUITools.AddChild(BoostAnchor, boostGO);
    			}
			}
		}

		//Fast Finish Rewards
		SetupFastFinishRewards();
		FastFinishUpdateRewards();
		
		//FarmHand Pedastals
		_farmHandSlots = new FarmSceneSlots();
		_farmHandSlots.Changed += RefreshExploreButton;
		CreatePedastals();
		
		//Requirements
		if (RequirementGroup != null)
		{
			Dictionary<string, int> entryRequirements = _ruinObject.GetEntryRequirements();
			// Picks the layout child numbered by the requirement count, capped at 3. For example,
			// 2 requirements use layout 2 with spaces 1 and 2; a 4th requirement finds no space
			// and the loop stops.
			GameObject requirementGold = UIHelper.GetChildByNumber(RequirementGroup, Math.Min(entryRequirements.Count, 3));
			int ii = 0;
			foreach (string item in entryRequirements.Keys)
			{
				ProtoInventoryItem iractable = itemManager.GetItem(item);
				if (iractable == null)
				{
					continue;
				}
				GameObject requirementGoldSpace = UIHelper.GetChildByNumber(requirementGold, ii + 1);
				if (requirementGoldSpace == null)
				{
					break;	//No more room
				}
                GameObject Requirement = NGUITools.AddChild(requirementGoldSpace, RequirementPrefab);
				FarmSceneItemCell requirement = Requirement.GetComponent<FarmSceneItemCell>();
				
				// The first cell supplies the Doinker. Only the last cell keeps a buy button and
				// cost label, and the other cells' buy buttons are hidden.
				if (ii == 0)
				{
					RequirementDoinker = requirement.Doinker;
				}
				if (ii == entryRequirements.Keys.Count - 1)
				{
					RequirementBuyButton = requirement.BuyButton;
					RequirementCostLabel = requirement.CostLabel;
					
					if (RequirementBuyButton != null)
					{
						UIButtonMessage MessageScript = RequirementBuyButton.gameObject.GetComponent<UIButtonMessage>();
						if (MessageScript == null)
						{
							MessageScript = RequirementBuyButton.gameObject.AddComponent<UIButtonMessage>();
						}
	
						MessageScript.target = gameObject;
						MessageScript.functionName = "OnTapBuyRequirements";
					}
				}
				else if (requirement.BuyButton != null)
				{
					requirement.BuyButton.SetActive(false);
				}
				// Clears the cell's own references so it does not manage the buy button or cost
				// label; the dialog drives them through RefreshRequirements.
				requirement.BuyButton = null;
				requirement.CostLabel = null;
				
				requirement.Setup(_ruinObject, iractable, entryRequirements[item]);
				requirement.DisableTooltip = ForcedFlow;	// If FTUE, don't display tooltip until after completion.
				_requiredItemCells.Add(requirement);
				ii++;
			}
		}
		
		//Help Hints
        if (HintLabel1 != null)
        {
            HintLabel1.text = ZLoc.T2("Dialogs", "Adventure_Place_" + _ruinObject.ProtoData.id, new object[] { "name", _ruinObject.ProtoData.GetItemNameToken() });
            HintLabel1.gameObject.SetActive(!ForcedFlow);
        }
		if (HintLabel2 != null)
		{
			HintLabel2.gameObject.SetActive(false);
		}
		
		// Runs after slots and requirement cells exist, because it reads both.
		RefreshExploreButton();
		
		if (ExploreUnlockedButton != null)
		{
			UIButtonMessage exploreMessageScript = ExploreUnlockedButton.gameObject.GetComponent<UIButtonMessage>();
			if (exploreMessageScript == null)
			{
				exploreMessageScript = ExploreUnlockedButton.gameObject.AddComponent<UIButtonMessage>();
			}
			
			exploreMessageScript.target = gameObject;
			exploreMessageScript.functionName = "OnTapExplore";
		}
		
		PanCamera(true);
		
		//Remove the placeholders at the end
		UIHelper.DestroyPlaceholders(gameObject);

		//Setup visual indicators here.
		if (ExploreEffect2 != null)
		{
			ExploreEffect2.Stop();
		}
		
		// A ruin that is already exploring accepts no heroes, so its pedestals are hidden.
		if (_ruinObject.IsExploring)
		{
			HideHeroes(false);
		}

		
		//handle forced flow
		if (ForcedFlow)
		{
			if (_ruinObject.IsExploring)
			{
				SpeechBubble speech = SpeechBubble.AttachSpeechBubble(HurrySpeechBubblePrefab, 
					HurrySpeechBubbleTarget, 
					ZLoc.T("Dialogs", "Adventure_Hurry"));
				// Places the hurry bubble next to the rush button, and the bouncy arrow points at
				// that button.
				speech.Offset = new Vector3(-250f, 120f, -300f);
				BouncyArrow.AttachArrow(FastFinishBuyButton.gameObject, BouncyArrow.ArrowDirection.Left, 0.1f, 0f, BouncyArrow.ArrowStyle.TapXL);
			}

			// During forced flow, neither tap-outside nor the close button can end the dialog.
			UIHelper.DisableTapOutside(gameObject);

			//Disable close button for forced flow.
			SVButtonCloseDialog closeButton = GetComponentInChildren<SVButtonCloseDialog>();
			if (closeButton != null)
			{
				closeButton.gameObject.SetActive(false);
			}
		}
        if (CollectibleAnimalsPanel != null)
        {
            if (!_ruinObject.IsExploring)
            {
                CollectibleAnimalsPanel.gameObject.SetActive(true);
                // Only an idle ruin shows the collectible panel. Its changes refresh the explore
                // button, whose IsReady check gates exploring.
                CollectibleAnimalsPanel.Setup(_ruinObject.ProtoData.id, RefreshExploreButton);
            }
            else
            {
                CollectibleAnimalsPanel.gameObject.SetActive(false);

            }
        }

        //Temp Change to Remove End button arrows.
        RuinBehavior[] unlockedRuins = RuinBehavior.GetUnlockedRuinEntities();
        // With a single unlocked ruin, previous/next would only reopen the same ruin, so their
        // colliders are turned off.
        if (unlockedRuins.Length == 1)
        {
            PrevButton.GetComponent<Collider>().enabled = false;
            NextButton.GetComponent<Collider>().enabled = false;
        }
        //Setup refrences for temporary heroes
        _collectedHeroes = HeroManager.Instance.GetCollectedHeroesForPOI(_ruinObject.ProtoData.id);
	}
	#endregion
	
	public const string POI_FTUE_FORCED_DISABLED_FLAG = "POI_FTUE_FORCED_DISABLED";

    //Temporatypoi
    public CollectibleAnimalsPanel CollectibleAnimalsPanel;
    /// <summary>
    /// The fallback info dialog, used when the ruin supplies no TempPOIInfoPrefab of its own.
    /// </summary>
    public SVDialog TempPOIInfoPrefab;

    #region OBJECTS
    /// <summary>
    /// Spawns NumHeroSlots regular pedestals and then one unique pedestal per UniquePositionDict
    /// key, registering each as a slot. Nothing is created when the ruin has no FarmHand_Positions.
    /// </summary>
    void CreatePedastals()
	{
        if (_ruinObject.FarmHand_Positions != null)
        {
            for (int i = 0; i < _ruinObject.NumHeroSlots; i++)
            {
                GameObject pedastal = CreatePedastal();
                _pedastals.Add(pedastal);
                _farmHandSlots.AddSlot(pedastal);
            }
            if (_ruinObject.Unique_FarmHand_Positions != null)
            {
                foreach (KeyValuePair<string, object> kv in _ruinObject.UniquePositionDict)
                {
                    GameObject pedastal = CreatePedastal(kv.Key);
                    _pedastals.Add(pedastal);
                    _farmHandSlots.AddUniqueSlot(pedastal, kv.Key);
                }
            }
            // In forced flow on an idle ruin, the generic bouncy arrow gives way to the dialog's
            // own hint arrow.
            if (ForcedFlow && !_ruinObject.IsExploring)
            {
                BouncyArrow.RemoveArrow();
                hintArrow.SetActive(true);
            }

            // Positions the new pedestals at once instead of waiting for the next Update.
            UpdatePedastals();

            SetSilhouette(null);
        }
    }

    /// <summary>
    /// The name is taken from the list count before the new pedestal is added, so regular pedestals
    /// are named pedastal1, pedastal2, and so on. Unique ones take their key instead.
    /// </summary>
    GameObject CreatePedastal(string name = null)
	{
		GameObject pedastal;
		int i = _pedastals.Count;
        
        if (PedastalPrefab != null)
        {
            pedastal = NGUITools.AddChild(gameObject, PedastalPrefab);
        }
        else
        {
            pedastal = new GameObject();
            pedastal.transform.parent = gameObject.transform;
        }
        
        pedastal.name = "pedastal" + (name ?? (i + 1).ToStringInvariant());
        pedastal.transform.localPosition = Vector3.zero;
        pedastal.transform.localScale = Vector3.one;
        
        return pedastal;
	}
	
		
	void ClearSpawnedObjects()
	{
		//Destroy Main Objects
		if (_hintArrowParent != null)
		{
			// The hint arrow may be parented to a hero cell in ScrollGrid, which is destroyed just
			// below, so it is moved back to its first parent first.
			hintArrow.transform.parent = _hintArrowParent;
			hintArrow.transform.localPosition = originalHintArrowLocalPosition;
			hintArrow.SetActive(false);
		}
		NGUITools.DestroyChildren(ScrollGrid.transform);
		if (_currentRewards != null && _currentRewards.Count > 0)
		{
			foreach(FarmSceneRewardCell reward in _currentRewards)
			{
				GameObject.Destroy(reward.gameObject);
			}
			_currentRewards.Clear();
		}
		if (_fastFinishRewards != null && _fastFinishRewards.Count > 0)
		{
			foreach(FarmSceneRewardCell reward in _fastFinishRewards)
			{
				GameObject.Destroy(reward.gameObject);
			}
			_fastFinishRewards.Clear();
		}
		
		//Destroy Extra Objects
		if (BoostAnchor != null)
		{
			NGUITools.DestroyChildren(BoostAnchor.transform);
		}
		
		_farmHandSlots = new FarmSceneSlots();
        if (_pedastals != null && _pedastals.Count > 0)
        {
            foreach (GameObject pedastal in _pedastals)
            {
                GameObject.Destroy(pedastal);
            }
            _pedastals.Clear();
        }

		if (_requiredItemCells != null && _requiredItemCells.Count > 0)
		{
			foreach(FarmSceneItemCell reward in _requiredItemCells)
			{
				GameObject.Destroy(reward.gameObject);
			}
			
			_requiredItemCells.Clear();
		}
        
	}
    #endregion  
	
	//-- Fast Finish Rewards
    List<FarmSceneRewardCell> _fastFinishRewards;

    /// <summary>
    /// More viable rewards than this switch UpdateRewards to the scroll view. It also limits the
    /// odd centered layout for fast-finish rewards.
    /// </summary>
    private const int _maxRewardsBeforeScroll = 8;
    /// <summary>
    /// Builds a second, inactive set of reward cells for the fast-finish view. Their boosted flag
    /// comes from the ruin's own boosts instead of the boost manager's active boosts.
    /// </summary>
    void SetupFastFinishRewards()
    {
        _fastFinishRewards = new List<FarmSceneRewardCell>(0);

        ItemManager itemManager = ItemManager.Instance;
        if (itemManager == null)
        {
            return;
        }
        
        List<KeyValuePair<string, int>> potentialRewards = _ruinObject.GetPotentialRewards();
        foreach (KeyValuePair<string, int> p in potentialRewards)
        {
            string item = p.Key;
            ProtoInventoryItem iractable = itemManager.GetItem(item);
            if (iractable == null)
			{
				continue;
			}
			
			GameObject Reward = NGUITools.AddChild(gameObject, RewardPrefab);
	        FarmSceneRewardCell reward = Reward.GetComponent<FarmSceneRewardCell>();
            reward.Setup(iractable, 0, Boost.AnyBoostApplicable(_ruinObject.LootTableId, item, _ruinObject.boosts));
		    reward.DisableTooltip = ForcedFlow;
            
			reward.LuckMeter.value = 0f;
			reward.gameObject.SetActive(false);
			_fastFinishRewards.Add(reward);
		}
	}
	
	/// <summary>
	/// Union joins the slot heroes with the collected heroes and drops duplicates, keeping the slot
	/// heroes first.
	/// </summary>
	private List<string> GetExploringHeroes()
	{
		IEnumerable<string> heroIds = _farmHandSlots.GetHeroIDs();
		//Append the temp heroes to this event based on the event
		return heroIds.Union(_collectedHeroes).ToList();
	}
	
	/// <summary>
	/// Fills and places the fast-finish reward cells. Setup calls it once, so the values reflect
	/// the heroes at setup time and are not eased.
	/// </summary>
	void FastFinishUpdateRewards()
	{
		string lootTableId = _ruinObject.LootTableId;
		
		List<string> exploringHeroes = GetExploringHeroes();
		
		// During exploration, the heroes actually at this location replace the slot heroes.
		if (_ruinObject.IsExploring)	//Just use the heroes exploring this place if you're comparing during exploration.
		{
			HeroManager heroManager = HeroManager.Instance;
			exploringHeroes = heroManager.GetHeroesAtLocation(_ruinObject.ProtoData.id);
		}
		
		//get all rewards where drop rate > 0
		List<FarmSceneRewardCell> viableRewards = new List<FarmSceneRewardCell>(0);
		foreach (FarmSceneRewardCell reward in _fastFinishRewards)
		{
			string item = reward.Item.id;
			LootArgs lootArgs = new LootArgs(lootTableId);
			lootArgs.Heroes = exploringHeroes;
            lootArgs.BoostOverrides = _ruinObject.boosts;

			int minAmount = LootTableManager.Instance.GetPotentialAmount(lootArgs, item);

			float boosts;
			float dropRate = LootTableManager.Instance.GetDropRateRequired(lootArgs, item, out boosts);

			reward.Amount = minAmount;

			if (dropRate > 0)
			{
				//ensure dropRate is at least 1 percent
				dropRate = Mathf.Max(dropRate, 0.01f);
			}
			
			//Update the UI
			reward.LuckMeter.value = dropRate;
			
            Color dropColor;
            reward.Rarity = LootTableManager.Instance.GetRarity(reward.Item.id, dropRate, out dropColor);

			//Update LuckColor
			reward.LuckColor.color = dropColor; 

			reward.Bonus = ((boosts > 0f) ? LootTableManager.Instance.GetBonus(boosts) : null);

			// At most 16 cells with a positive drop rate are shown; the rest are hidden.
			if (viableRewards.Count < 16 && dropRate > 0)
			{
				viableRewards.Add(reward);
				reward.gameObject.SetActive(true);
			}
			else
			{
				reward.gameObject.SetActive(false);
			}
			
		}

		//Now, set the parents based on how many there are.
		if (FastFinishRewardsEven == null || FastFinishRewardsOdd == null
			|| FastFinishRewardsEvenPlus == null || FastFinishRewardsOddPlus == null)
			return;	//This shouldn't ever happen, so don't bother compensating if it does
		
		// An odd count of 8 or fewer uses the odd layout, and any other count uses the even one.
		// The Plus grid follows parity alone: 5 rewards use Odd and OddPlus, and 9 use Even and
		// OddPlus.
		GameObject rewardCompletions = (viableRewards.Count % 2 == 1 && viableRewards.Count <= _maxRewardsBeforeScroll) ? FastFinishRewardsOdd : FastFinishRewardsEven;
		FastFinishRewardsOdd.SetActive(FastFinishRewardsOdd == rewardCompletions);
		FastFinishRewardsEven.SetActive(FastFinishRewardsEven == rewardCompletions);
		

		GameObject placementGrid = (viableRewards.Count % 2 == 1) ? FastFinishRewardsOddPlus : FastFinishRewardsEvenPlus;
		FastFinishRewardsOddPlus.SetActive(FastFinishRewardsOddPlus == placementGrid);
		FastFinishRewardsEvenPlus.SetActive(FastFinishRewardsEvenPlus == placementGrid);
		
        // Compute the list of placement targets dynamically for this UI.
        List<GameObject> unsorted_targets = new List<GameObject>(0);
        for (int ii = 0; ii < viableRewards.Count; ii++)
        {
            // Child ii+1 of the chosen layout is used when it exists, otherwise child ii+1 of the
            // Plus grid, so layouts with too few slots overflow into that grid.
            GameObject placementTarget = UIHelper.GetChildByNumber(rewardCompletions, ii + 1);
            if (placementTarget == null)
            {
                placementTarget = UIHelper.GetChildByNumber(placementGrid, ii + 1);    
            }
            
            if (placementTarget != null)
            {
                unsorted_targets.Add(placementTarget);
            }
        }
        // Targets are ordered left to right by local x, so rewards fill the slots in screen order.
        unsorted_targets.Sort((a, b) => { return a.transform.localPosition.x.CompareTo(b.transform.localPosition.x); });
		
        // Now, finally, set the parent of the reward cells based on where they're sorting
		int i = 0;
		foreach (FarmSceneRewardCell reward in viableRewards)
		{
			GameObject placementTarget = unsorted_targets[i];
			
			if (placementTarget != null)
			{
				Transform rewardTransform = reward.transform;
				if (placementTarget.transform != rewardTransform.parent)
				{
					//Set the parent
					Vector3 localScale = rewardTransform.localScale;
					rewardTransform.parent = placementTarget.transform;
					rewardTransform.localPosition = Vector3.zero;
					rewardTransform.localRotation = Quaternion.identity;
					rewardTransform.localScale = localScale;
					reward.gameObject.layer = placementTarget.layer;
				}
			}
			
			i++;
		}
		
		
		FarmSceneRewardBox[] rewardBoxes = rewardCompletions.GetComponentsInChildren<FarmSceneRewardBox>();
		foreach (FarmSceneRewardBox rewardBox in rewardBoxes)
		{
			rewardBox.DisableTooltip = ForcedFlow;
		}
	}
	
	FarmSceneRewardCell[] _shownFarmSceneRewards;
	/// <summary>
	/// Filled only when the viable rewards exceed _maxRewardsBeforeScroll. A change in their count
	/// rebuilds the array and raises NotifyAllPropertiesChanged for the scroll view's binding.
	/// </summary>
	public FarmSceneRewardCell[] Rewards
	{
		get
		{
			return _shownFarmSceneRewards;
		}
	}
	
	/// <summary>
	/// Lists parallel to _currentRewards: index n caches amount, drop rate, boost and easter-egg
	/// state for cell n. All are cleared when the loot arguments change and refilled lazily, with
	/// -1 or false as fillers.
	/// </summary>
	List<FarmSceneRewardCell> _currentRewards;
	LootArgs _oldLootArgs;
	List<int> _rewardAmounts;
	List<float> _rewardDropRates;
	List<float> _rewardDropRateBoosts;
	List<bool> _rewardIsEasterEgg;
	/// <summary>
	/// Runs every frame to show the loot odds for the current hero setup. Cached values are
	/// recomputed only after the loot arguments change, and the luck meter, fade and scale ease
	/// toward those values.
	/// </summary>
	void UpdateRewards()
	{
		string lootTableId = _ruinObject.LootTableId;
		
		List<string> exploringHeroes = _farmHandSlots.GetHeroIDs();
		if(CollectibleAnimalsPanel.IsReady)
            exploringHeroes = GetExploringHeroes();
		
		if (_ruinObject.IsExploring)	//Just use the heroes exploring this place if you're comparing during exploration.
		{
			HeroManager heroManager = HeroManager.Instance;
			exploringHeroes = heroManager.GetHeroesAtLocation(_ruinObject.ProtoData.id);
		}
		
		//Check if the encounter hero currently selected needs to be added.
		if (_currentlySelectedHero != string.Empty)
		{
			// The hero being held is counted as if already placed, so the odds show its effect
			// before the drop.
			exploringHeroes.Add(_currentlySelectedHero);
		}
		
		//let's conserve computation time and do other tasks if our input is the same
		LootArgs newLootArgs = new LootArgs(lootTableId);
		newLootArgs.Heroes = exploringHeroes;
		// If the hero list gives arguments unequal to last frame's, every cache is emptied so each
		// cell is recomputed below.
		if (_rewardAmounts == null || !newLootArgs.Equals(_oldLootArgs))
		{
			if (_rewardAmounts == null)
			{
				_rewardAmounts = new List<int>();
			}
			else
			{
				_rewardAmounts.Clear();
			}
			
			if (_rewardDropRates == null)
			{
				_rewardDropRates = new List<float>();
			}
			else
			{
				_rewardDropRates.Clear();
			}
			
			if (_rewardDropRateBoosts == null)
			{
				_rewardDropRateBoosts = new List<float>();
			}
			else
			{
				_rewardDropRateBoosts.Clear();
			}
			
			if(_rewardIsEasterEgg == null)
			{
				_rewardIsEasterEgg = new List<bool>();
			}
			else
			{
				_rewardIsEasterEgg.Clear();
			}
			
			_oldLootArgs = newLootArgs;
		}
		
		//get all rewards where drop rate > 0
		List<FarmSceneRewardCell> viableRewards = new List<FarmSceneRewardCell>(0);
		int iii = 0;
		foreach (FarmSceneRewardCell reward in _currentRewards)
		{
			string item = reward.Item.id;
			// Recomputes a cell's value only when the cache has no entry at its index yet. The
			// filler loop grows the list up to that index first.
			if (_rewardAmounts.Count <= iii)
			{
				for (int ii = _rewardAmounts.Count; ii <= iii; ii++)
				{
					_rewardAmounts.Add(-1);
				}
				_rewardAmounts[iii] = LootTableManager.Instance.GetPotentialAmount(newLootArgs, item);
			}

			int minAmount = _rewardAmounts[iii];
			
			float boosts = 0f;
			if (_rewardDropRates.Count <= iii || _rewardDropRateBoosts.Count <= iii)
			{
				for (int ii = _rewardDropRates.Count; ii <= iii; ii++)
				{
					_rewardDropRates.Add(-1);
				}
				for (int ii = _rewardDropRateBoosts.Count; ii <= iii; ii++)
				{
					_rewardDropRateBoosts.Add(-1);
				}
				_rewardDropRates[iii] = LootTableManager.Instance.GetDropRateRequired(newLootArgs, item, out boosts);
				_rewardDropRateBoosts[iii] = boosts;
			}
			float dropRate = _rewardDropRates[iii];
			boosts = _rewardDropRateBoosts[iii];
			
			if (_rewardIsEasterEgg.Count <= iii)
			{
				for (int ii = _rewardIsEasterEgg.Count; ii <= iii; ii++)
				{
					_rewardIsEasterEgg.Add(false);
				}
				_rewardIsEasterEgg[iii] = LootTableManager.Instance.IsEasterEgg(lootTableId, item);
			}
			bool isEasterEgg = _rewardIsEasterEgg[iii];
			bool useSparkle = LootTableManager.Instance.IsAffectedByHeroes(lootTableId, item, _collectedHeroes);
			
			reward.Amount = minAmount;

			if (dropRate > 0)
			{
				//ensure dropRate is at least 1 percent
				dropRate = Math.Max(dropRate, 0.01f);
			}
			
			//Update the UI
			dropRate = Mathf.MoveTowards(reward.LuckMeter.value, dropRate, 0.75f * Time.deltaTime);
			reward.LuckMeter.value = dropRate;
			
            Color dropColor;
            reward.Rarity = LootTableManager.Instance.GetRarity(reward.Item.id, dropRate, out dropColor);
			
			//Update LuckColor
			reward.LuckColor.color = dropColor; 
			
			reward.Bonus = ((boosts > 0f) ? LootTableManager.Instance.GetBonus(boosts) : null);
			
			reward.SparkleBG.gameObject.SetActive(useSparkle);

			FadeGroup fade = reward.GetComponent<FadeGroup>();
			
			// A cell fades out only when it is an easter egg with no drop chance. All other cells
			// stay fully visible.
			float targetAlpha = (dropRate > 0f || !isEasterEgg) ? 1f : 0f;
			if (fade.Alpha != targetAlpha)
			{
				// Each frame closes 5 × deltaTime of the gap to the target alpha, a smooth ease-in
				// or fade-out.
				fade.Alpha = Mathf.Lerp(fade.Alpha, targetAlpha, (5f * Time.deltaTime));
			}

			// Scale follows alpha, clamped to at least 0.01 so the cell never reaches zero scale.
			Vector3 targetScale = Vector3.one * Mathf.Clamp(fade.Alpha, 0.01f, 1f);
			if (reward.transform.localScale != targetScale)
			{
				reward.transform.localScale = targetScale;
			}

			if (viableRewards.Count < 16)
			{
				// A fading easter egg stays in the layout until its alpha falls to 0.01, so it
				// shrinks in place instead of popping out.
				if (dropRate > 0f || fade.Alpha > 0.01f || !isEasterEgg)
				{
					viableRewards.Add(reward);
				}
			}
			
			// Every cell is switched off here. Only the non-scroll placement below switches the
			// viable ones back on.
			reward.gameObject.SetActive(false);
			
			iii++;
		}
		
		int numberOfHeroes = exploringHeroes.Count;
		int numberOfViableRewards = viableRewards.Count;
		// With no heroes and a single viable reward, the count is treated as zero, which selects
		// layout grid 0.
		if (numberOfHeroes == 0 && numberOfViableRewards == 1)
		{
			numberOfViableRewards = 0;
		}
		
		if (_rewardGroupChildrenByNumber == null)
		{
			_rewardGroupChildrenByNumber = new List<GameObject>();
		}
		
		//Now, set the parents based on how many there are.
		GameObject placementGrid = null;
		GameObject scrollPanel = UIHelper.GetChildByName(RewardGroup, "placement-ScrollView");
		
		// Past 8 rewards, all numbered grids are hidden and the rewards are shown through the
		// scroll view instead.
		if (numberOfViableRewards > _maxRewardsBeforeScroll)
		{
			//use the scroll panel
			scrollPanel.SetActive(true);
			for (int ii = 0; ii <= _maxRewardsBeforeScroll; ii++)
			{
				GameObject grid = UIHelper.GetChildByNumber(RewardGroup, ii);
				if (null != grid)
				{
					grid.SetActive(false);
				}
			}
			
			if (_shownFarmSceneRewards == null || _shownFarmSceneRewards.Length != viableRewards.Count)
			{
				_shownFarmSceneRewards = new FarmSceneRewardCell[viableRewards.Count];
				for (int ii = 0; ii < viableRewards.Count; ii++)
				{
					_shownFarmSceneRewards[ii] = viableRewards[ii];
				}
				
				NotifyAllPropertiesChanged();
			}
			else
			{
				// When the count is unchanged, the existing scroll cells (numbered from 0) are
				// refreshed in place instead of being rebuilt.
				GameObject scrollGrid = UIHelper.FindInChildren(scrollPanel, "Grid");
				for (int ii = 0; ii < viableRewards.Count; ii++)
				{
					GameObject grid = UIHelper.GetChildByNumber(scrollGrid, ii);
					if (grid != null)
					{
						FarmSceneRewardCell cell = grid.GetComponent<FarmSceneRewardCell>();
						if (cell != null)
						{
							cell.Setup(viableRewards[ii].Item, viableRewards[ii].Amount, viableRewards[ii].IsBoosted);
							cell.CopyRewardProperties(viableRewards[ii]);
						}
					}
				}
			}
		}
		else
		{
			scrollPanel.SetActive(false);
			for (int ii = 0; ii <= _maxRewardsBeforeScroll; ii++)
			{
				if (_rewardGroupChildrenByNumber.Count <= ii)
				{
					GameObject grid = UIHelper.GetChildByNumber(RewardGroup, ii);
					if (null != grid)
					{
						grid.SetActive(true);
					}
					_rewardGroupChildrenByNumber.Add(grid);
				}
				
				GameObject rewardGrid = _rewardGroupChildrenByNumber[ii];
				
				if (rewardGrid != null)
				{
					// Activates the first numbered grid whose number is at least the reward count
					// and hides the others. For example, 3 rewards use grid 3 when it exists,
					// otherwise the next one found.
					if (placementGrid == null && numberOfViableRewards <= ii)
					{
						placementGrid = rewardGrid;
						rewardGrid.SetActive(true);
					}
					else
					{		
						rewardGrid.SetActive(false);
					}
				}
			}
			
			if (placementGrid != _oldPlacement || _placementChildrenByNumber == null)
			{
				if (_placementChildrenByNumber == null)
				{
					_placementChildrenByNumber = new List<GameObject>();
				}
				else
				{
					_placementChildrenByNumber.Clear();
				}
				
				_oldPlacement = placementGrid;
			}
			
			int ii2 = 0;
			foreach (FarmSceneRewardCell reward in viableRewards)
			{
				reward.gameObject.SetActive(true);
				// Pads the list so index ii2+1 is the 1-based child number, with index 0 left as
				// the null filler.
				while (_placementChildrenByNumber.Count < ii2 + 1)
				{
					_placementChildrenByNumber.Add(null);
				}
				
				//Oddly, when I simply get the target, it disconnects the child from the Hero group and makes it active?  Weird, so I'll cache it and this change will fix it.
				if (_placementChildrenByNumber.Count < ii2 + 2)
				{
					_placementChildrenByNumber.Add(UIHelper.GetChildByNumber(placementGrid, ii2 + 1));
				}
				
				GameObject placementTarget = _placementChildrenByNumber[ii2 + 1];
					
				
				if (placementTarget != null)
				{
					Transform rewardTransform = reward.transform;
					if (placementTarget.transform != rewardTransform.parent)
					{
						//Set the parent
						bool setLocal = (rewardTransform.parent == gameObject.transform);
						Vector3 localScale = rewardTransform.localScale;
						rewardTransform.parent = placementTarget.transform;
						if (setLocal)
						{
							rewardTransform.localPosition = Vector3.zero;
						}
						rewardTransform.localRotation = Quaternion.identity;
						rewardTransform.localScale = localScale;
						reward.gameObject.layer = placementTarget.layer;
					}
					else if (rewardTransform.localPosition != Vector3.zero)
					{
						// Slides the cell toward its slot center at 300 units per second.
						rewardTransform.localPosition = Vector3.MoveTowards(rewardTransform.localPosition, Vector3.zero, 300f * Time.deltaTime);
					}
				}
				
				ii2++;
			}
		}
	}

	/// <summary>
	/// Into focuses the RTS camera on the ruin at the ruin's camera distance and saves the original
	/// distance only once. Out keeps the camera on the same target at the saved distance.
	/// </summary>
	private void PanCamera(bool into)
	{
		if (Camera.main != null)
		{
		   	SVRtsCameraController cam = Camera.main.GetComponent<SVRtsCameraController>();
			if (cam != null)
			{
				if (into)
				{
					//Grab the original distance.  Then pan to the target.
					if (!_hasSetCameraDistance)
					{
						_hasSetCameraDistance = true;
						_oldCameraDistance = cam.GetPerspectiveDistance();
					}	
					
					//Lerp the position toward the center.
					if (_ruinObject != null)
					{
                        cam.FocusAtLocation(GetFocusTarget(), _ruinObject.CameraDistance, 1, true); ;
                    }
				}
				else
				{
					// Without a ruin, the camera's current focus point is used, so only the
					// distance changes.
					Vector3 target = _ruinObject != null ? GetFocusTarget() : cam.GetCameraFocus(Vector3.zero);
					
			       	//Grab original camera position, and Just set the distance to the original camera distance
			        cam.FocusAtClampedLocation(target, _oldCameraDistance);
					
				}
			}
		}
	}
	
	/// <summary>
	/// The ruin's position, or its named panTarget object when that exists, plus the ruin's 2D pan
	/// offset.
	/// </summary>
	private Vector3 GetFocusTarget()
	{
		Vector3 location = Vector3.zero;
		if (_ruinObject != null)
		{
			location = _ruinObject.transform.position;
						
			//Target the panTarget (for things like tower ruins, where the center of the base isn't where the center of the visual is)
			if (!String.IsNullOrEmpty(_ruinObject.ProtoData.panTarget))
			{
				GameObject target = GameObject.Find(_ruinObject.ProtoData.panTarget);
				if (target != null)
				{
					location = target.transform.position;
				}
			}
			
			location += new Vector3(_ruinObject.PanOffset.x, _ruinObject.PanOffset.y, 0f);
		}
		
		return location;
	}

	/// <summary>
	/// Exploring is allowed only when the collectible panel is ready, enough heroes are placed, the
	/// player and currency inventory exist, and every entry requirement is met. The buttons,
	/// effects, forced-flow hints and requirement widgets are then set to match.
	/// </summary>
	public void RefreshExploreButton()
	{
		bool exploreReady = true;
        if(!CollectibleAnimalsPanel.IsReady)
        {
            exploreReady = false;
        }
        
		// At least one hero is always needed; forced flow can raise that minimum through
		// _minNumHeroes.
		if ((ForcedFlow && _farmHandSlots.GetNumHeroes() < _minNumHeroes) 
		    || _farmHandSlots.GetNumHeroes() < 1)
		{
			exploreReady = false;
		}
		SVPlayer player = SVPlayer.Instance;
		if (player == null)
		{
			exploreReady = false;
		}
		SVInventory invCurrency = player.GetInventory("currency");
		if (invCurrency == null)
		{
			exploreReady = false;
		}
		
		Dictionary<string, int> entryRequirements = _ruinObject.GetEntryRequirements();
		// The first currency below its required count is enough to block, so the loop stops there.
		foreach (string currency in entryRequirements.Keys)
		{
			int currentCount = invCurrency.GetCount(currency);
			if (currentCount < entryRequirements[currency])
			{
				exploreReady = false;
				break;
			}
		}
		
		if (ExploreUnlockedButton != null)
		{
			ExploreUnlockedButton.gameObject.SetActive( exploreReady );
		}
		if (ExploreLockedButton != null)
		{
			ExploreLockedButton.gameObject.SetActive( !exploreReady );
		}

		if (exploreReady)
		{
			if (ExploreEffect1 != null)
			{
				ExploreEffect1.Play();
			}
		}
		else
		{
			if (ExploreEffect1 != null)
			{
				ExploreEffect1.Stop();
			}
		}

		// Forced-flow guidance: once exploring is allowed, it locks the placed hero and points at
		// the explore button; otherwise it locks the placed hero and prompts a swipe on the hero
		// list.
		if (ForcedFlow && !_ruinObject.IsExploring && !_closing)
		{
			if (exploreReady)
			{
				FarmSceneFarmHandCell placedHero = _farmHandSlots.GetPlacedHero();
				placedHero.Model.DisableDrag = true;
				SpeechBubble.RemoveSpeechBubble();
				BouncyArrow.AttachArrow(ExploreUnlockedButton.gameObject, BouncyArrow.ArrowDirection.Down, -0.2f, 0.5f, BouncyArrow.ArrowStyle.TapXL);
				hintArrow.SetActive(false);
			}
			else
			{
				FarmSceneFarmHandCell[] clones = ScrollGrid.GetComponentsInChildren<FarmSceneFarmHandCell>();
				
				// Walks the hero cells from last to first. Every cell that is not the placed hero
				// attaches the swipe bubble to the first cell.
				for (int i = clones.Length - 1; i >= 0; i--)
				{
					FarmSceneFarmHandCell clone = clones[i];
					if (clone == _farmHandSlots.GetPlacedHero())
					{
						clone.Model.DisableDrag = true;
					}
					else
					{
						SpeechBubble speech = SpeechBubble.AttachSpeechBubble(SpeechBubblePrefab, clones[0].gameObject, ZLoc.T("Dialogs", "Adventure_Swipe"));
						speech.Offset.y += 50;
					}
				}
			}
		}
		RefreshRequirements();
	}
	
	/// <summary>
	/// Ignored while the ruin already explores, a start is pending, or the dialog is closing.
	/// Otherwise it plays the celebration and marks the start, and Update does the inventory
	/// deduction and starts the exploration.
	/// </summary>
	void OnTapExplore()
	{
		if (_ruinObject.IsExploring || _exploring || _closing)
			return;

		//CELEBRATION
		_farmHandSlots.Celebrate();
		
		HideUI();
		
		// Update waits until Time.time reaches this value before starting, which leaves room for
		// the celebration set off by Celebrate.
		_exploreTime = Time.time;	// FarmSceneSlots.Celebrate wait time is handled here in the update function once this is set.
		_exploring = true;
		
		if (ExploreEffect2 != null)
		{
			ExploreEffect2.Play();
		}
	}

    /// <summary>
    /// Opens the ruin's own info dialog when it has one, otherwise the dialog's default, through
    /// the UI manager's queue.
    /// </summary>
    public void OnTempPOIButton()
    {
        SVDialog dialog = TempPOIInfoPrefab;
        if ((_ruinObject != null) && (_ruinObject.TempPOIInfoPrefab != null))
        {
            dialog = _ruinObject.TempPOIInfoPrefab;
        }
        SVUIManager.Instance.QueueOrOpenDialog(dialog);
    }
	
	/// <summary>
	/// Returns at once for other panels and for cells that have no hero cell component.
	/// </summary>
	private void SnapCallback(GameObject panel, GameObject cell)
	{
		if (panel != ScrollPanel)
			return;
		
		FarmSceneFarmHandCell hero = cell.GetComponent<FarmSceneFarmHandCell>();

        if(hero == null)
        {
            return;
        }
    }
	
	
	/// <summary>
	/// Plays the sparkle effect only on the xp and mastery reward cells.
	/// </summary>
	private void PlayRewardSparkles()
	{
		foreach (FarmSceneRewardCell reward in _currentRewards)
		{
			string item = reward.Item.id;
			
			if (reward.SparkleEffect != null)
			{
				if (item == "xp" || item == "mastery")
				{
					reward.SparkleEffect.Play();
				}
			}
		}
	}
	
	
	/// <summary>
	/// A successful drop places the hero and, outside forced flow, swaps the first hint for the
	/// second while slots remain empty. A failed drop is handed to the slots as a drag instead. The
	/// sparkles play whenever the placed-hero count changed.
	/// </summary>
	private void DropHandler(FarmSceneFarmHandCell hero)
    {
    	int oldNum = _farmHandSlots.GetNumHeroes();
        TormeVexNotifications.RaiseSound("sndDropFarmHand");
        if (_farmHandSlots.OnDrop(hero)) 
        {
            if (!ForcedFlow)
			{
				if (HintLabel1 != null)
				{
					HintLabel1.gameObject.SetActive(false);
				}
				if (HintLabel2 != null)
				{
					if (_farmHandSlots.AllSlotsFilled())
					{
						HintLabel2.gameObject.SetActive(false);
					}
					else
					{
						HintLabel2.gameObject.SetActive(true);
					}
				}
			}
		}
        else
        {
            _farmHandSlots.OnDrag(hero);
        }

        //Play sparkle animation if # of heroes changed.
        if (_farmHandSlots.GetNumHeroes() != oldNum)
        {
        	PlayRewardSparkles();
        }
    }

    /// <summary>
    /// Shows the given hero's silhouette on the slots; null clears them.
    /// </summary>
    void SetSilhouette(ProtoHero protoHero)
    {
        _farmHandSlots.SetSilhouettes(protoHero);
    }

    /// <summary>
    /// Press selects the hero for the reward prediction, shows its silhouette and moves the hint
    /// arrow onto its cell with the timer paused. Release clears the selection and sets how long
    /// the arrow stays.
    /// </summary>
    void ShowArrow(FarmSceneFarmHandCell hero, bool pressed)
    {
        if (pressed)
        {
        	_currentlySelectedHero = hero.ProtoHero.id;
            SetSilhouette(hero.ProtoHero);
            hintArrow.SetActive(true);
            if (_hintArrowParent == null)
            {
                _hintArrowParent = hintArrow.transform.parent;
            }
            hintArrow.transform.parent = hero.transform;
            hintArrow.transform.localScale = Vector3.one;
    		// The arrow sits 180 units to the right of the held cell at unit scale.
    		hintArrow.transform.localPosition = new Vector3(180f, 0f, 0f);    	    
            
    	    arrowHeld = true; 
            arrowTime = -1f;	//negative to have the tap tracking function up top	
            heldTime = 0f;
    		
        } 
        else 
        {
        	_currentlySelectedHero = string.Empty;
            SetSilhouette(null);
		    arrowHeld = false;
    	    arrowTime = Mathf.Max(1f - heldTime, 0f);
        }
    }
    
    void PickupHero(FarmSceneFarmHandCell hero)
    {
        SetSilhouette(hero.ProtoHero);
    }

    /// <summary>
    /// Raises "closed" for the current ruin, then opens the ruin to its left among the unlocked
    /// ones, wrapping from the leftmost to the rightmost. If the current ruin is not in the list
    /// (index -1), the rightmost opens; Setup raises "opened" for the new ruin.
    /// </summary>
    public void OnPreviousPOIButtonClicked() 
    {
        //Just in case if something has changed in the Dynamic Traps!
        if (_ruinObject != null)
        {
            _ruinObject.FastFinish.OnDestroyDialog();
            _ruinObject.SetFader(_ruinObject.IsExploring);
            SVGameNotifications.RaiseAdventureDialogEvent(_ruinObject.ProtoData.id, "closed");
        }

        RuinBehavior previousPOI = this._ruinObject;
        RuinBehavior[] availablePOIs = RuinBehavior.GetUnlockedRuinEntities();
        Array.Sort(availablePOIs, ComponentToTransformLeftRightSorter.Compare);
        int availablePOIsIndex = Array.IndexOf(availablePOIs, _ruinObject);
        if (availablePOIsIndex > 0)
        {
            previousPOI = availablePOIs[availablePOIsIndex-1];            
        }
        else
        {
            previousPOI = availablePOIs[availablePOIs.Length - 1];      
        }
        Setup(previousPOI);
    }
    /// <summary>
    /// Raises "closed" for the current ruin, then opens the ruin to its right, wrapping from the
    /// rightmost to the leftmost. If the current ruin is not in the list (index -1), the leftmost
    /// opens.
    /// </summary>
    public void OnNextPOIButtonClicked() 
    {
        //Just in case if something has changed in the Dynamic Traps!
        if (_ruinObject != null)
        {
            _ruinObject.FastFinish.OnDestroyDialog();
            _ruinObject.SetFader(_ruinObject.IsExploring);
            SVGameNotifications.RaiseAdventureDialogEvent(_ruinObject.ProtoData.id, "closed");
        }
        RuinBehavior nextPOI = this._ruinObject;
        RuinBehavior[] availablePOIs = RuinBehavior.GetUnlockedRuinEntities();
        // Sorts by transform left to right, so previous and next follow the on-screen order.
        Array.Sort(availablePOIs, ComponentToTransformLeftRightSorter.Compare);
        int availablePOIsIndex = Array.IndexOf(availablePOIs, _ruinObject);
        if (availablePOIsIndex < availablePOIs.Length - 1)
        {
            nextPOI = availablePOIs[availablePOIsIndex+1];            
        }
        else
        {
            nextPOI = availablePOIs[0];      
        }
        Setup(nextPOI);
    }
}
