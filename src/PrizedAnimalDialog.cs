/*
 * Runs the dialog where the player places heroes on a ruin's slots, sees its entry requirements
 * and likely rewards, and then starts an exploration or pays to fast-finish one already running.
 * Setup(ruin) builds the whole dialog: hero cells, pedestals, requirement cells, reward cells and
 * button routing. Update then drives everything frame by frame, reading the ruin passed to Setup.
 * Hero drops go through _farmHandSlots, whose Changed event, together with currency notifications,
 * calls RefreshExploreButton. Closing is two-phase: AnimateAndClose sets _closing and a 0.5 second
 * deadline, and Update then closes the SVDialog. OnDialogClosing undoes what Start and Setup
 * changed on the HUD, vignette and camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class PrizedAnimalDialog : MonoBehaviour
{
	/// <summary>
	/// The ruin this dialog acts on, assigned in Setup. Most methods dereference it without a null
	/// check, so they rely on Setup having run.
	/// </summary>
	RuinBehavior _ruinObject;
    
	/// <summary>
	/// Shown while the ruin is not exploring. ModeTimerGroup is its opposite, and Setup activates
	/// exactly one of the two.
	/// </summary>
	public GameObject ModeBasicGroup;
	public GameObject ModeTimerGroup;
    /// <summary>
    /// Filled together with FastFinishMasteryStars by the same index in Setup, so that array needs
    /// at least as many entries as this one.
    /// </summary>
    public UISlider[] MasteryStars;
    public UISlider[] FastFinishMasteryStars;
	/// <summary>
	/// Each object gets a UIButtonMessage in Setup that sends "OnTapHelp" to this dialog.
	/// </summary>
	public GameObject[] HelpButtons;
    public UILabel 			FastFinishTimeLabel;
    public UILabel 			FastFinishCostLabel;
    
    public UIButton			FastFinishBuyButton;
    /// <summary>
    /// The fast-finish reward layouts. FastFinishUpdateRewards activates the odd one when an odd
    /// number of rewards is shown and the even one otherwise.
    /// </summary>
    public GameObject       FastFinishRewardsEven;
    public GameObject       FastFinishRewardsOdd;
    public GameObject       HeroPrefab;
    public GameObject       RequirementPrefab;
    public GameObject		RewardPrefab;
    public GameObject       PedastalPrefab;

    public GameObject       RequirementGroup;
    public GameObject		RewardGroup;
    public SVSnappedPanel	SnappedPanel;
	public GameObject 		ScrollPanel;
    public GameObject       ScrollGrid;
	public GameObject       ScrollBackground;

    public UILabel			NameLabel;
    public UILabel			HintLabel1;
    public UILabel			HintLabel2;
    public GameObject       SpeechBubblePrefab;

	public UIButton			ExploreLockedButton;
	public UIButton			ExploreUnlockedButton;

	public ParticleSystem 	ExploreEffect1;
	public ParticleSystem	ExploreEffect2;

    /// <summary>
    /// With zero delay, the deferred exploration start in Update fires on the first Update after
    /// OnTapExplore.
    /// </summary>
    const float _exploreDelaySeconds = 0.0f;
    
    /// <summary>
    /// Time.time at which Update performs the exploration start. It is set together with _exploring
    /// in OnTapExplore.
    /// </summary>
    float _exploreTime;
    bool _exploring = false;

    /// <summary>
    /// The drag hint arrow. A negative arrowTime means no countdown is running, heldTime counts
    /// seconds since the press, and arrowHeld is true while a hero cell is pressed.
    /// </summary>
    public GameObject hintArrow;
    float arrowTime = 0;
    float heldTime = 0;
    bool arrowHeld = false;

    /// <summary>
    /// Once true, input handlers and Update ignore further actions, and Update closes the dialog
    /// when Time.time reaches _closeTime.
    /// </summary>
    bool _closing = false;
    float _closeTime = 0;

    /// <summary>
    /// Camera distance saved by PanCamera(true) and restored by PanCamera(false).
    /// </summary>
    float _oldCameraDistance;

    //collected items
    GameObject RequirementBuyButton;
    /// <summary>
    /// Taken from the last requirement cell in Setup, as is RequirementBuyButton. They are null
    /// when there is no RequirementGroup or no requirements.
    /// </summary>
    UILabel RequirementCostLabel;
    /// <summary>
    /// Taken from the first requirement cell. RefreshRequirements shows it only when items are
    /// missing and at least one hero is placed.
    /// </summary>
    GameObject RequirementDoinker;
    /// <summary>
    /// Setup replaces this with a fresh instance whose Changed event calls RefreshExploreButton.
    /// </summary>
    FarmSceneSlots _farmHandSlots = new FarmSceneSlots();
	/// <summary>
	/// In ForcedFlow, the only hero cell Setup creates is the one for this id.
	/// </summary>
	string _unlockedHeroId;
    /// <summary>
    /// One entry per hero slot, in the same index order as the ruin's FarmHand_Positions, which
    /// UpdatePedastals relies on.
    /// </summary>
    List<GameObject> _pedastals = new List<GameObject>(0);
    /// <summary>
    /// Kept so their resource-change handling can be switched off before requirements are deducted.
    /// </summary>
    List<FarmSceneItemCell> _requiredItemCells = new List<FarmSceneItemCell>(0);
    /// <summary>
    /// Set in Setup from FTUEManager.IsFTUEActive(). When true, tapping outside does not close the
    /// dialog, tooltips are disabled, and guiding arrows and speech bubbles are shown.
    /// </summary>
    public bool ForcedFlow { get; set; }
    

    /// <summary>
    /// Hides the HUD, blocks other HUD tweens, pushes the vignette, subscribes to resource and snap
    /// notifications and turns off the storage toaster. OnDialogClosing and OnDestroy reverse these
    /// steps.
    /// </summary>
    void Start() 
	{
        //Need to Hide the HUD
        HUDTween.RaiseTween(HUDTweenType.disperse);
        HUDTween.MomentarilyPreventOtherTweens = true;
		
		Vignette.PushState(gameObject);
		
        TormeVexNotifications.ResourceChanged += ResourceChangedCallback;
        TormeVexNotifications.PanelSnapped += SnapCallback;

		FarmStorageManager.Instance.ToasterEnabled = false;
    }

    /// <summary>
    /// Removes the guiding arrow and speech bubble and hides both hint labels. It runs when
    /// exploring starts and when the dialog closes.
    /// </summary>
    void HideUI()
    {
        BouncyArrow.RemoveArrow();
        SpeechBubble.RemoveSpeechBubble();

        HintLabel1.gameObject.SetActive(false);
        HintLabel2.gameObject.SetActive(false);
    }
	
	/// <summary>
	/// The parameter sets the active state of every pedestal, so the default call hides the heroes
	/// and HideHeroes(true) shows them again.
	/// </summary>
	void HideHeroes(bool visible = false)
	{
        foreach (GameObject go in _pedastals)
		{
			go.SetActive(visible);
		}
	}

    /// <summary>
    /// OnClosed is cleared before closing the help dialog, so its callback cannot call back into
    /// this dialog while it is being destroyed. Removing a handler that IgnoreResourceChanged
    /// already removed has no effect on a C# event.
    /// </summary>
    void OnDestroy() 
	{
        if(_help != null) {
            _help.OnClosed = null;
            _help.GetComponent<SVDialog>().CloseDialog(false, true);
            _help = null;
        }
        TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
        TormeVexNotifications.PanelSnapped -= SnapCallback;
    }

    /// <summary>
    /// Safe to call repeatedly, because only the first call starts the out animation and sets the
    /// close deadline.
    /// </summary>
    void AnimateAndClose()
    {
        if(_closing) {
            return;
        }

        _closing = true;
        _closeTime = Time.time + 0.5f;

		// Plays the out animation that matches the in animation Setup chose for the same mode.
		if (_ruinObject.IsExploring)
		{
	        GetComponent<Animation>().Play("FS-Timer-Out");
		} else {
			GetComponent<Animation>().Play("FS-Basic-Out");
		}
		
		//make sure we cant interact with the farm hand model
		UIHelper.DisableTapOutside(gameObject);
	}
    /// <summary>
    /// Undoes the opening steps: re-enables the toaster, hides the pedestals and hints, releases
    /// and resets the HUD tween, pops the vignette and pans the camera back.
    /// </summary>
    void OnDialogClosing()
    {
        FarmStorageManager.Instance.ToasterEnabled = true;

        HideHeroes();

        //Need to Remove the HUD
        HideUI();
        HUDTween.MomentarilyPreventOtherTweens = false;
        HUDTween.RaiseReset(HUDTweenType.disperse);

        Vignette.PopState(gameObject);

        PanCamera(false);

        // Only touches the ruin when Setup has assigned one.
        if(_ruinObject != null) {
            _ruinObject.FastFinish.OnDestroyDialog();
            // Setup forced the fader on; it stays on only while an exploration is running.
            _ruinObject.SetFader(_ruinObject.IsExploring);
			SVGameNotifications.RaiseAdventureDialogEvent(_ruinObject.ProtoData.id, "closed");
		}

		//looks better to do this here
		SVToaster.DismissAllToasters();
    }

    /// <summary>
    /// Reached through the full-screen collider that Setup adds. In ForcedFlow it does nothing, so
    /// the player must finish the guided flow.
    /// </summary>
    void OnTapOutside()
    {
        if(!ForcedFlow && !_closing) {
            AnimateAndClose();
        }
    }

    /// <summary>
    /// The callback runs once the fast-finish purchase completes. It finishes the exploration,
    /// starts the close and clears toasters.
    /// </summary>
    void OnPayToRush()
    {
        if(_closing) {
            return;
        }

        _ruinObject.FastFinish.BuyFastFinish(() =>
        {
            _ruinObject.PerformFastFinish();
            AnimateAndClose();
            SVToaster.DismissAllToasters();
        });
    }

    /// <summary>
    /// Refreshes the cost and the remaining-time text. Update calls it every frame while the ruin
    /// is exploring.
    /// </summary>
    public void FastFinishAdjust()
    {
        int secondsLeft = _ruinObject.FastFinish.GetSecondsLeft();
        int fastFinishCost = _ruinObject.FastFinish.GetFastFinishCost();
        
        if (FastFinishCostLabel != null)
        {
            FastFinishCostLabel.text = fastFinishCost.ToStringInvariant();
        }
        if (FastFinishTimeLabel != null)
        {
            string timeString = SVTime.SecondsAsFormattedString(secondsLeft, 2, "dhms%");
            // An empty formatted result is shown as "0s".
            if (string.IsNullOrEmpty(timeString)) {
                timeString = "0s";
            }
            timeString = timeString.Trim();

            FastFinishTimeLabel.text = ZLoc.T2("Dialogs", "PrizedAnimal_FastFinish", "time", timeString);
        }
		
    }
	
	/// <summary>
	/// Puts each pedestal at the UI position of the matching ruin position. Its local z is set from
	/// the back-to-front rank: for squared camera distances A=25, B=100 and C=4, the order is B, A,
	/// C, giving z values of 0, -10 and -20.
	/// </summary>
	void UpdatePedastals()
	{
		if (_ruinObject.FarmHand_Positions != null)
		{
			// reposition slots
			if (Camera.main != null && UICamera.currentCamera != null)
			{
                // sort ruin positions by back-to-front
                Vector3 camPos = Camera.main.transform.position;
                List<GameObject> sortedPositions = _ruinObject.FarmHand_Positions.ToList();
                // The comparer puts the larger distance first, so the farthest position gets rank
                // 0.
                sortedPositions.Sort(
                    (a, b) => (Vector3.SqrMagnitude(b.transform.position - camPos).CompareTo(
                               Vector3.SqrMagnitude(a.transform.position - camPos)))
                );

                // Bounded by both counts, since Setup creates at most 8 pedestals and no more than
                // NumHeroSlots.
                for (int i = 0; i < _pedastals.Count && i < _ruinObject.FarmHand_Positions.Length; ++i) 
				{
                    GameObject ruinPos = _ruinObject.FarmHand_Positions[i];
                    Vector3 pos = UIHelper.WorldToUIPoint(ruinPos.transform.position);
                    GameObject pedastal = _pedastals[i];
                    pedastal.transform.position = pos;

                    // push pedastals behind each other based on their ruin's back-to-front position
                    Vector3 localPos = pedastal.transform.localPosition;
                    localPos.z = sortedPositions.IndexOf(ruinPos) * -10.0f;
                    pedastal.transform.localPosition = localPos;
                }
			}
		}
	}
	
    void Update() 
	{
        // cancel out on close
        if(_closing) {
            // During closing, nothing else runs. The dialog is closed once the 0.5 second deadline
            // passes.
            if((Time.time >= _closeTime) && _closing) {
                GetComponent<SVDialog>().CloseDialog(false, true);
            }
            return;
        }
		
        // A running exploration keeps the fast-finish labels current and closes the dialog
        // automatically when its time is up.
        if (_ruinObject.IsExploring)
        {
            FastFinishAdjust();
            
			if (!_closing)
			{
	            if (_ruinObject.SecondsRemainingForExploration <= 0)
	            {
	                AnimateAndClose();
	            }
			}
        }
		
		if (arrowHeld)
		{
			heldTime += Time.deltaTime;
		}
		
		// Counts down only after the press is released. Crossing below zero hides the arrow, and
		// the value then stays negative until the next release.
		if (arrowTime >= 0.0f)
		{
			arrowTime -= Time.deltaTime;
			if (arrowTime < 0.0f)
			{
				hintArrow.SetActive(false);
			}
		}
		
		UpdateRewards();
        UpdatePedastals();

        // Deferred start set up by OnTapExplore. AnimateAndClose sets _closing, so the early
        // return above stops this block from running twice.
        if(_exploring && (Time.time >= _exploreTime)) {
            // deduct requirements
            IgnoreResourceChanged();
            SVInventory inv = InventoryHelper.Currency;
            Dictionary<string, int> entryRequirements = _ruinObject.GetEntryRequirements();
            foreach (string item in entryRequirements.Keys)
            {
                int current = inv.GetCount(item);
                // Never removes more than is held. For example, with 5 required and 3 owned, it
                // removes 3.
                inv.Remove(item, Mathf.Min(current, entryRequirements[item]), "PrizedAnimalStart", "id- "+_ruinObject.ProtoData.id);
            }

            InventoryHelper.AddProgress(1);

            AnimateAndClose();
			// The heroes placed in the slots are the ones sent on the exploration.
			List<string> heroIDs = _farmHandSlots.GetHeroIDs();
			_ruinObject.StartExploration(heroIDs);
			HideHeroes();
            HideUI();
        }
	}

    /// <summary>
    /// Stops this dialog and every requirement cell from reacting to later resource changes.
    /// </summary>
    void IgnoreResourceChanged() {
        TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
        foreach(FarmSceneItemCell itemCell in _requiredItemCells) {
            itemCell.IgnoreResourceChanged();
        }
    }

    /// <summary>
    /// A null inventory name counts as the currency inventory, and other inventories are ignored.
    /// </summary>
    void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        if(inventoryName != null && inventoryName != "currency") {
            return;
        }
        RefreshExploreButton();
    }

    /// <summary>
    /// Shows the buy button and its cost only while items are missing. The cost is the price of the
    /// items still lacking.
    /// </summary>
    void RefreshRequirements()
    {
        Dictionary<string, int> entryRequirements = _ruinObject.GetEntryRequirements();
        bool sufficient = InventoryHelper.CheckItems(entryRequirements, GetInventory());

        if (RequirementBuyButton != null)
        {
            RequirementBuyButton.SetActive(!sufficient);
            RequirementBuyButton.GetComponent<Collider>().enabled = !sufficient;
        }
        if (RequirementCostLabel != null)
        {
            int remainingItemsCost = InventoryHelper.GetRemainingItemsCost(entryRequirements, GetInventory());
            RequirementCostLabel.text = remainingItemsCost.ToStringInvariant();
        }
        if(RequirementDoinker != null) {
            // The marker appears only when items are missing and at least one hero has been
            // placed.
            RequirementDoinker.SetActive(!sufficient && (_farmHandSlots.GetNumHeroes() > 0));
        }
    }

    /// <summary>
    /// Returns null when either the item manager or the player is missing; otherwise it returns the
    /// player's "currency" inventory.
    /// </summary>
    SVInventory GetInventory() {
        if(ItemManager.Instance == null)
            return null;
        if(SVPlayer.Instance == null)
            return null;
        return SVPlayer.Instance.GetInventory("currency");
    }

    /// <summary>
    /// Buying needs a positive cost and at least that much of the hard currency set in the
    /// database. In any other case a need-more-premium-currency notification is raised with the
    /// cost. Heroes are hidden while the confirmation is open.
    /// </summary>
    void OnTapBuyRequirements()
    {
        SVInventory inv = GetInventory();
        if(inv == null) {
            return;
        }
        Dictionary<string, int> entryRequirements = _ruinObject.GetEntryRequirements();
        int itemsTotalCost = InventoryHelper.GetRemainingItemsCost(entryRequirements, inv);
        string currencyName = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        if (itemsTotalCost > 0 && inv.GetCount(currencyName) >= itemsTotalCost)
        {
			HideHeroes();
            InventoryHelper.ConfirmCurrencyDeduction(currencyName, itemsTotalCost, inv, "PrizedAnimalBuyRequirements", () =>
            {
                BuyRequirementsCallback(true);
            }, () =>
            {
                BuyRequirementsCallback(false);
            });
        } else {
            TormeVexNotifications.RaiseNeedMorePremiumCurrency(_ruinObject.ProtoData.TrackType, _ruinObject.ProtoData.id, itemsTotalCost);
        }
    }

    /// <summary>
    /// Shows the heroes again whether or not the purchase was confirmed. On confirm, it recomputes
    /// the cost and missing items from the current inventory, adds those items, raises the buyout
    /// event and only then removes the currency.
    /// </summary>
    void BuyRequirementsCallback(bool confirm)
    {
        HideHeroes(true);
        if(confirm) {
            SVInventory inv = GetInventory();
            if(inv == null) {
                return;
            }
            Dictionary<string, int> entryRequirements = _ruinObject.GetEntryRequirements();
            int itemsTotalCost = InventoryHelper.GetRemainingItemsCost(entryRequirements, inv);
            Dictionary<string, int> remainingItems = InventoryHelper.GetRemainingItems(entryRequirements, inv);

            foreach(KeyValuePair<string, int> pair in remainingItems) {
                // Each Add can fire ResourceChanged, which refreshes the explore button.
                inv.Add(pair.Key, pair.Value, "PrizedAnimalBuyRequirements", false, null, true);
            }
            string currencyName = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
            FarmSceneItemCell.RaiseAdventureRequirementsBuyout(currencyName, itemsTotalCost,
                _ruinObject.ProtoData.id, remainingItems.Keys.ToArray(), remainingItems.Values.ToArray());

            inv.Remove(currencyName, itemsTotalCost, "PrizedAnimalBuyRequirements", "id- " + _ruinObject.ProtoData.id);
        }
    }

    /// <summary>
    /// Non-null while the help dialog is open. That blocks opening a second one and keeps the
    /// explore button locked.
    /// </summary>
    PrizedAnimalHelp _help;
    /// <summary>
    /// Opens the help dialog, hides the heroes and locks explore. The OnClosed callback clears
    /// _help, shows the heroes again and refreshes the button.
    /// </summary>
    public void OnTapHelp()
    {
        if(_help != null) {
            return;
        }

        _help = SVUIManager.Instance.OpenCustomDialog<PrizedAnimalHelp>();
        if(_help != null) {
            HideHeroes();
            RefreshExploreButton();
            _help.Setup(_ruinObject);
            _help.OnClosed = () => {
                _help = null;
                HideHeroes(true);
                RefreshExploreButton();
            };
        }
    }

    /// <summary>
    /// Reward cells for the timer layout, built once and laid out by FastFinishUpdateRewards.
    /// </summary>
    List<FarmSceneRewardCell> _fastFinishRewards;
    /// <summary>
    /// Reward cells for the basic layout, animated every frame by UpdateRewards.
    /// </summary>
    List<FarmSceneRewardCell> _currentRewards;
	
	
    /// <summary>
    /// Must be called once after the dialog is created. It wires every button through
    /// UIButtonMessage and builds the hero, pedestal, requirement and reward cells from the ruin's
    /// data.
    /// </summary>
    public void Setup(RuinBehavior ruin) 
	{
        _ruinObject = ruin;
        _ruinObject.SetFader(true);
		SVGameNotifications.RaiseAdventureDialogEvent(_ruinObject.ProtoData.id, "opened");

		// Exactly one mode group is active: the timer group while exploring, the basic group
		// otherwise.
		ModeBasicGroup.SetActive(!_ruinObject.IsExploring);
		ModeTimerGroup.SetActive(_ruinObject.IsExploring);
		
		if (_ruinObject.IsExploring)
		{
	        GetComponent<Animation>().Play("FS-Timer-In");
		} else {
			GetComponent<Animation>().Play("FS-Basic-In");
		}

        ForcedFlow = FTUEManager.IsFTUEActive();
		_unlockedHeroId = HeroManager.Instance.GetHeroUnlockedWithRuin(_ruinObject.ProtoData.id);
		
        // The ruin's prototype data is looked up by the instance name on its SVDataScript.
        string clsName = _ruinObject.GetComponent<SVDataScript>().ProtoInstanceName;
        ProtoRuin ruinData = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(clsName);

		ItemManager itemManager = ItemManager.Instance;
		// Without an item manager, the rest of the setup is skipped, including buttons, heroes,
		// rewards and pedestals.
		if (itemManager == null)
		{
			return;
		}

        NameLabel.text = ruinData.GetItemName();

		foreach(GameObject help in HelpButtons)
		{
			UIButtonMessage button = help.AddComponent<UIButtonMessage>();
			button.target = gameObject;
			button.functionName = "OnTapHelp";
		}

        // Stars below the mastery level are full, the star at the level shows progress to the next
        // level, and later stars are empty. With level 2 and 5 stars: 1, 1, progress, 0, 0.
        for(int i = 0; i < MasteryStars.Length; ++i) {
            float mastery;
            if (i == _ruinObject.MasteryLevel) {
                mastery = _ruinObject.GetMasteryProgressToNextLevel(_ruinObject.MasteryPoints);
            } else if (i < _ruinObject.MasteryLevel) {
                mastery = 1;
            } else {
                mastery = 0;
            }
            MasteryStars[i].value = mastery;
            FastFinishMasteryStars[i].value = mastery;
        }

        // Both explore buttons get the same localized text with the exploration time.
        string exploreTimeString = SVTime.SecondsAsFormattedString(_ruinObject.TimeRequiredForCompletionSeconds(), 2, "dhms%");
        if(ExploreUnlockedButton != null) {
            UILabel label = ExploreUnlockedButton.GetComponentInChildren<UILabel>();
            if (label != null) {
                label.text = ZLoc.T2("Dialogs", "Adventure_Explore_"+ruinData.id, "time", exploreTimeString);
            }
        }
        if(ExploreLockedButton != null) {
            UILabel label = ExploreLockedButton.GetComponentInChildren<UILabel>();
            if (label != null) {
                label.text = ZLoc.T2("Dialogs", "Adventure_Explore_"+ruinData.id, "time", exploreTimeString);
            }
        }

        if(FastFinishBuyButton != null) {
            UIButtonMessage bm = FastFinishBuyButton.gameObject.AddComponent<UIButtonMessage>();
            bm.target = gameObject;
            bm.functionName = "OnPayToRush";
        }

        // The full-screen collider sends taps outside the dialog to OnTapOutside.
        BoxCollider collider = SVUIManager.Instance.AddFullScreenCollider(GetComponent<SVDialog>());
        UIButtonMessage tapOutsideMessage = collider.gameObject.AddComponent<UIButtonMessage>();
        tapOutsideMessage.target = gameObject;
        tapOutsideMessage.functionName = "OnTapOutside";

        if (ScrollGrid != null) 
		{
			HeroManager heroManager = HeroManager.Instance;
            // Copies the explore heroes, lets the ruin filter the list, then sorts it with
            // HeroManager's comparison. The scan below only detects whether a free knight is
            // already among them.
            List<string> filteredHeroes = heroManager.ExploreHeroes.ToList();
            _ruinObject.RaiseFilterHeroes(filteredHeroes);
            filteredHeroes.Sort((p1, p2) => { return heroManager.CompareHero(p1, p2); });
            bool hasFreeKnight = false;

            int index = 0;
            foreach (string heroID in filteredHeroes)
            {
                HeroBehavior hero = heroManager.GetHero(heroID);
                if (hero != null && hero.IsFreeKnight)
                {
                    hasFreeKnight = true;
                    break;
                }
            }

            if (AllianceManager.IsUnlocked && !AllianceManager.InAlliance && !hasFreeKnight && !ForcedFlow) //Hide the free hero if we're in an alliance or we already have a free hero on hand or if its the ftue
            {
                ProtoHero freeHeroProto = heroManager.GetProtoHero("knight");
                if (freeHeroProto != null)
                {
                    GameObject g = ScrollGrid.AddChild(HeroPrefab);
                    FarmSceneFarmHandCell cell = g.GetComponent<FarmSceneFarmHandCell>();
                    cell.Setup("freeKnight", freeHeroProto);
                    cell.Model.DropHero += DropHandler;
                    cell.Model.ShowArrow += ShowArrow;
                    cell.SetScrollTarget(SnappedPanel.gameObject);
                    cell.DisableTooltip = ForcedFlow;
                }
            }
            
            foreach (string heroID in filteredHeroes)
            {
                index++;
                // In ForcedFlow, only the hero unlocked by this ruin gets a cell.
                if(ForcedFlow && heroID != _unlockedHeroId) {
                    continue;
                }

                HeroBehavior hero = heroManager.GetHero(heroID);
                // Owned heroes use their own data. Others fall back to the prototype table, and
                // ids with neither are skipped.
                ProtoHero proto = (hero != null) ? hero.ProtoData : heroManager.GetProtoHero(heroID);

                if (proto == null) continue;
                
                if (hero != null && hero.IsFreeKnight)
                    hasFreeKnight = true;
                
                GameObject ok = ScrollGrid.AddChild(HeroPrefab);
                FarmSceneFarmHandCell farmHand = ok.GetComponent<FarmSceneFarmHandCell>();
                farmHand.Setup(heroID, proto);
                farmHand.Model.DropHero += DropHandler;
                farmHand.Model.ShowArrow += ShowArrow;
                farmHand.SetScrollTarget(SnappedPanel.gameObject);
                farmHand.DisableTooltip = ForcedFlow;
            }
            
            // The grid orders its children by name before repositioning them.
            UIGrid grid = ScrollGrid.GetComponent<UIGrid>();
            grid.sorting = UIGrid.Sorting.Alphabetic;
            grid.Reposition();
        }

        
		// Reward cells start hidden with zero alpha and luck. UpdateRewards later fades them in,
		// fills the meters and moves the cells into slots.
		if (RewardGroup != null) {
            _currentRewards = new List<FarmSceneRewardCell>(0);

            List<KeyValuePair<string, int>> potentialRewards = _ruinObject.GetPotentialRewards();

            foreach (KeyValuePair<string, int> item in potentialRewards)
            {
                string itemId = item.Key;
                ProtoInventoryItem idata = itemManager.GetItem(itemId);
                if (idata == null) { continue; }
				GameObject g = NGUITools.AddChild(gameObject, RewardPrefab);
                FarmSceneRewardCell reward = g.GetComponent<FarmSceneRewardCell>();
                reward.Setup(idata, item.Value, Boost.AnyBoostApplicable(_ruinObject.LootTableId, item.Key, _ruinObject.boosts));
                reward.DisableTooltip = ForcedFlow;
                reward.gameObject.SetActive(false);
                reward.LuckMeter.value = 0;
                _currentRewards.Add(reward);
                FadeGroup fadeGroup = g.AddComponent<FadeGroup>();
                fadeGroup.Alpha = 0;
            }

            FarmSceneRewardBox[] boxes = RewardGroup.GetComponentsInChildren<FarmSceneRewardBox>();
            foreach(FarmSceneRewardBox box in boxes) {
                box.DisableTooltip = ForcedFlow;
            }
        }

        // Fast-finish rewards are built and laid out once here, because Update does not recompute
        // them.
        SetupFastFinishRewards();
		FastFinishUpdateRewards();

        _farmHandSlots = new FarmSceneSlots();
        _farmHandSlots.Changed += RefreshExploreButton;

		if (_ruinObject.FarmHand_Positions != null)
		{
            // At most 8 pedestals, and no more than the ruin's hero slot count. An empty
            // GameObject stands in when no prefab is assigned. Pedestals are named "pedastal1",
            // "pedastal2" and so on.
            for (int i = 0; i < 8 && i < _ruinObject.NumHeroSlots; i++)
            {
                GameObject pedastal = null;
                if(PedastalPrefab != null) {
                    pedastal = NGUITools.AddChild(gameObject, PedastalPrefab);
                } else {
                    pedastal = new GameObject();
                    pedastal.transform.parent = gameObject.transform;
                }
                pedastal.name = "pedastal" + (i + 1).ToStringInvariant();
                pedastal.transform.localPosition = Vector3.zero;
                pedastal.transform.localScale = Vector3.one;
                _pedastals.Add(pedastal);
                _farmHandSlots.AddSlot(pedastal);

				// In ForcedFlow on a new exploration, only the first pedestal gets the tap arrow.
				if (ForcedFlow && !_ruinObject.IsExploring && i == 0)
				{
	                BouncyArrow.AttachArrow(pedastal, BouncyArrow.ArrowDirection.Right, 0.25f, 0, BouncyArrow.ArrowStyle.TapXL, 0, BouncyArrow.ArrowFlipping.None);
				}
            }
            UpdatePedastals();
		}


		if (RequirementGroup != null)
		{
            Dictionary<string, int> entryRequirements = _ruinObject.GetEntryRequirements();
            
            // The child chosen is numbered by the requirement count, capped at 3: for example,
            // child 2 for two requirements. Its numbered containers hold the cells, and once
            // containers run out the loop stops.
            GameObject listGO = RequirementGroup.GetChildByNumber(Math.Min(entryRequirements.Count, 3));
            
            int i = 0;
            //spawn a cell for each of our requirement items
            foreach (string itemId in entryRequirements.Keys)
            {
                ProtoInventoryItem currentItem = itemManager.GetItem(itemId);
                // Unknown items are skipped without advancing i, so the cells stay in consecutive
                // containers.
                if (currentItem == null) { continue; }

                GameObject container = listGO.GetChildByNumber(i + 1);
                if (container == null) { break; }
                
                GameObject g = container.AddChild(RequirementPrefab);
                FarmSceneItemCell cell = g.GetComponent<FarmSceneItemCell>();
                if(i == 0) {
                    RequirementDoinker = cell.Doinker;
                }

                // Only the cell for the last requirement key keeps a visible buy button, wired to
                // OnTapBuyRequirements. The others are hidden, and every cell's button and label
                // references are cleared before its Setup.
                if(i == entryRequirements.Keys.Count - 1) {
                    RequirementBuyButton = cell.BuyButton;
                    RequirementCostLabel = cell.CostLabel;
                    
                    if(RequirementBuyButton != null) {
                        UIButtonMessage button = RequirementBuyButton.AddComponent<UIButtonMessage>();
                        button.target = gameObject;
                        button.functionName = "OnTapBuyRequirements";
                    }
                } else if(cell.BuyButton != null) {
                    cell.BuyButton.SetActive(false);
                }
                cell.BuyButton = null;
                cell.CostLabel = null;

				cell.Setup(_ruinObject, currentItem, entryRequirements[itemId]);
                cell.DisableTooltip = ForcedFlow;
                _requiredItemCells.Add(cell);

                ++i;
            }
        }
		
		SVToaster.DismissAllToasters();

        if (HintLabel1 != null)
        {
            HintLabel1.text = ZLoc.T2("Dialogs", "Adventure_Place_"+_ruinObject.ProtoData.id, "name", HeroItemExtensions.GetItemNameToken(_ruinObject.ProtoData));
            HintLabel1.gameObject.SetActive(!ForcedFlow);
        }

        if (HintLabel2 != null)
        {
            HintLabel2.gameObject.SetActive(false);
        }

        // Sets the initial locked or unlocked state and the requirement cost before the player
        // does anything.
        RefreshExploreButton();

        if (ExploreUnlockedButton != null)
        {
			UIButtonMessage exploreMessage = ExploreUnlockedButton.gameObject.AddComponent<UIButtonMessage>();
            exploreMessage.target = gameObject;
            exploreMessage.functionName = "OnTapExplore";
        }
        
		PanCamera(true);

		hintArrow.SetActive(false);
		
        UIHelper.DestroyPlaceholders(gameObject);

		//Making sure that we stop the sparkles if open the modal with the double click
        if (ExploreEffect2 != null)
        {
            ExploreEffect2.Stop();
        }
		
		// While exploring, the heroes are already away, so no pedestals are shown.
		if (_ruinObject.IsExploring)
		{
            HideHeroes();
		}

        // In ForcedFlow, a running exploration points the player at the fast-finish button.
        // Tapping outside is disabled and the close button hidden in every case.
        if(ForcedFlow) {
            if(_ruinObject.IsExploring) {
                SpeechBubble bubble = SpeechBubble.AttachSpeechBubble(SpeechBubblePrefab, gameObject, ZLoc.T("Dialogs", "Adventure_Hurry"));
                bubble.Offset = new Vector3(30, 150, -300);
            
                BouncyArrow.AttachArrow(FastFinishBuyButton.gameObject, BouncyArrow.ArrowDirection.Left, 0.10f, 0.0f, BouncyArrow.ArrowStyle.TapXL, 0.0f, BouncyArrow.ArrowFlipping.None);
            }
            
            UIHelper.DisableTapOutside(gameObject);
            SVButtonCloseDialog close = GetComponentInChildren<SVButtonCloseDialog>();
            if(close != null) {
                close.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Creates one hidden cell per known potential reward, with amount 0. FastFinishUpdateRewards
    /// fills in the real amounts and visibility.
    /// </summary>
    void SetupFastFinishRewards() {
        _fastFinishRewards = new List<FarmSceneRewardCell>(0);

		ItemManager itemManager = ItemManager.Instance;
		if (itemManager == null)
		{
			return;
		}

        List<KeyValuePair<string, int>> potentialRewards = _ruinObject.GetPotentialRewards();

        foreach (KeyValuePair<string, int> item in potentialRewards)
        {
            ProtoInventoryItem idata = itemManager.GetItem(item.Key);
			if (idata == null) { continue; }
			GameObject g = NGUITools.AddChild(gameObject, RewardPrefab);
            FarmSceneRewardCell reward = g.GetComponent<FarmSceneRewardCell>();
            reward.Setup(idata, 0, Boost.AnyBoostApplicable(_ruinObject.LootTableId, item.Key, _ruinObject.boosts));
            reward.DisableTooltip = ForcedFlow;
            reward.LuckMeter.value = 0;
            reward.gameObject.SetActive(false);
            _fastFinishRewards.Add(reward);
        }
    }
    
    /// <summary>
    /// Fills each fast-finish cell with its amount, drop rate and rarity, using the placed heroes
    /// or, during exploration, the heroes at the ruin. It shows up to 8 cells with a positive rate
    /// and parents them into the even or odd layout.
    /// </summary>
    void FastFinishUpdateRewards() {
		string lootTableId = _ruinObject.LootTableId;

        List<string> heroIds = _farmHandSlots.GetHeroIDs();
        if (_ruinObject.IsExploring) {
            HeroManager heroMgr = HeroManager.Instance;
            heroIds = heroMgr.GetHeroesAtLocation(_ruinObject.ProtoData.id);
        }

        List<FarmSceneRewardCell> realRewards = new List<FarmSceneRewardCell>(0);
		foreach (FarmSceneRewardCell cell in _fastFinishRewards)
		{
			string itemId = cell.Item.id;
            LootArgs args = new LootArgs(lootTableId);
            args.Heroes = heroIds;
            int amount = LootTableManager.Instance.GetPotentialAmount(args, itemId);
            float luckRequired = LootTableManager.Instance.GetDropRateRequired(args, itemId);
            // Any positive rate is raised to at least 0.01 so it stays visible on the meter; for
            // example, 0.003 becomes 0.01.
            if (luckRequired > 0)
            {
                luckRequired = Mathf.Max(luckRequired, 0.01f);
            }
            cell.LuckMeter.value = luckRequired;

            Color color;
            cell.Rarity = LootTableManager.Instance.GetRarity(itemId, luckRequired, out color);
            cell.LuckColor.color = color;
			
			cell.Amount = amount;
            if (realRewards.Count < 8 && luckRequired > 0)
			{
				realRewards.Add(cell);
                cell.gameObject.SetActive(true);
			} else {
                cell.gameObject.SetActive(false);
			}
		}

        if (FastFinishRewardsEven == null || FastFinishRewardsOdd == null) {
            return;
        }

        // Three shown rewards pick the odd layout and four pick the even one. The unused layout is
        // deactivated.
        GameObject rewardGroup = (realRewards.Count % 2 == 1) ? FastFinishRewardsOdd : FastFinishRewardsEven;
        FastFinishRewardsOdd.SetActive(FastFinishRewardsOdd == rewardGroup);
        FastFinishRewardsEven.SetActive(FastFinishRewardsEven == rewardGroup);

        List<GameObject> rewardSlots = new List<GameObject>(0);
        for(int i=0; i < realRewards.Count; ++i) {
            rewardSlots.Add(rewardGroup.GetChildByNumber(i+1));
        }

        // Slots 1 to n are sorted by x so rewards fill from left to right. For slots at x = 100,
        // -100 and 0, the first reward goes to -100.
        rewardSlots.Sort((a,b) => {
            Vector3 pos = a.transform.localPosition;
            return pos.x.CompareTo(b.transform.localPosition.x); // (only needs horizontal sort)
        });

        int k = 0;
        foreach (FarmSceneRewardCell reward in realRewards)
        {
            GameObject rewardSlot = rewardSlots[k];
            if (rewardSlot != null)
            {
                Transform rewardTform = reward.transform;
                if (rewardSlot.transform != rewardTform.parent)
                {
                    // The cell is reparented to its slot and centered there, keeping its own scale
                    // and taking the slot's layer.
                    Vector3 existingScale = rewardTform.localScale;
                    rewardTform.parent = rewardSlot.transform;
                    rewardTform.localPosition = Vector3.zero;
                    rewardTform.localRotation = Quaternion.identity;
                    rewardTform.localScale = existingScale;

                    reward.gameObject.layer = rewardSlot.layer;
                }
            }
            ++k;
        }

        FarmSceneRewardBox[] boxes = rewardGroup.GetComponentsInChildren<FarmSceneRewardBox>();
        foreach(FarmSceneRewardBox box in boxes) {
            box.DisableTooltip = ForcedFlow;
        }
	}


	/// <summary>
	/// Runs every frame. It moves each reward's luck meter toward its current drop rate, fades
	/// easter-egg items in or out depending on whether they can drop, picks the reward layout for
	/// the visible count, and slides cells into numbered slots.
	/// </summary>
	void UpdateRewards()
	{
        string lootTableId = _ruinObject.LootTableId;

        List<string> heroIds = _farmHandSlots.GetHeroIDs();
        if (_ruinObject.IsExploring) {
            HeroManager heroMgr = HeroManager.Instance;
            heroIds = heroMgr.GetHeroesAtLocation(_ruinObject.ProtoData.id);
        }
        
        List<FarmSceneRewardCell> realRewards = new List<FarmSceneRewardCell>(0);
        foreach (FarmSceneRewardCell cell in _currentRewards)
        {
            string itemId = cell.Item.id;
            LootArgs args = new LootArgs(lootTableId);
            args.Heroes = heroIds;
            int amount = LootTableManager.Instance.GetPotentialAmount(args, itemId);
            float luckRequired = LootTableManager.Instance.GetDropRateRequired(args, itemId);
            bool forced = LootTableManager.Instance.IsEasterEgg(lootTableId, itemId);
            if (luckRequired > 0)
            {
                luckRequired = Mathf.Max(luckRequired, 0.01f);
            }
            // The meter moves by at most 0.75 per second, so going from 0 to 0.6 takes 0.8
            // seconds.
            luckRequired = Mathf.MoveTowards(cell.LuckMeter.value, luckRequired, 0.75f * Time.deltaTime);
            cell.LuckMeter.value = luckRequired;

            Color color;
            cell.Rarity = LootTableManager.Instance.GetRarity(cell.Item.id, luckRequired, out color);
            cell.LuckColor.color = color;
            
            cell.Amount = amount;

            FadeGroup fade = cell.GetComponent<FadeGroup>();
            float fadeGoal = 0;
            // The fade target is 0 only for an easter-egg item whose drop rate is zero; everything
            // else fades toward full.
            if (luckRequired > 0 || !forced)
            {
                fadeGoal = 1;
            }
            if (fade.Alpha != fadeGoal) {
                fade.Alpha = Mathf.Lerp(fade.Alpha, fadeGoal, 5.0f * Time.deltaTime);
            }
            // Scale follows alpha, clamped to between 0.01 and 1, so a cell that is fading out
            // also shrinks.
            cell.transform.localScale = Vector3.one * Mathf.Clamp(fade.Alpha, 0.01f, 1.0f);
            // A cell that is still fading out stays listed until its alpha reaches 0.01. At most 8
            // cells are placed.
            if (realRewards.Count < 8 && (luckRequired > 0 || fade.Alpha > 0.01f || !forced))
            {
                realRewards.Add(cell);
                cell.gameObject.SetActive(true);
            }
            else
            {
                cell.gameObject.SetActive(false);
            }
        }

        int heroCount = heroIds.Count;
        int rewardCount = realRewards.Count;
        // With no heroes placed, a single reward is laid out as if there were none.
        if(heroCount == 0 && rewardCount == 1) {
            rewardCount = 0;
        }

        GameObject rewardGroup = null;
        // Activates the first existing child numbered i, from 0 to 8, with i at least the reward
        // count, and deactivates the rest. With 3 rewards and all children present, child 3 is
        // used.
        for(int i=0;i <= 8;++i) {
            GameObject rewardGroup_i = RewardGroup.GetChildByNumber(i);
            if(rewardGroup_i != null) {
                if(rewardGroup == null && rewardCount <= i) {
                    rewardGroup = rewardGroup_i;
                    rewardGroup_i.SetActive(true);
                } else {
                    rewardGroup_i.SetActive(false);
                }
            }
        }

        int j = 0;
        foreach (FarmSceneRewardCell reward in realRewards)
        {
            GameObject rewardSlot = rewardGroup.GetChildByNumber(j+1);
            if (rewardSlot != null)
            {
                Transform rewardTform = reward.transform;
                // A cell coming straight from the dialog root snaps to the slot center. One moved
                // from another slot keeps its world position, because Unity's parent setter
                // preserves it, and the branch below then slides it to center at 300 units per
                // second.
                if (rewardSlot.transform != rewardTform.parent)
                {
                    bool wasChild = rewardTform.parent == gameObject.transform;

                    Vector3 existingScale = rewardTform.localScale;
                    rewardTform.parent = rewardSlot.transform;
                    if(wasChild) {
                        rewardTform.localPosition = Vector3.zero;
                    }

                    rewardTform.localRotation = Quaternion.identity;
                    rewardTform.localScale = existingScale;

                    reward.gameObject.layer = rewardSlot.layer;
                } else if(rewardTform.localPosition != Vector3.zero) {
                    float diff = 300 * Time.deltaTime;
                    rewardTform.localPosition = Vector3.MoveTowards(rewardTform.localPosition, Vector3.zero, diff);
                }
            }
            ++j;
        }
	}
	
	/// <summary>
	/// Moving in saves the camera distance and focuses on the ruin, or on the object named by
	/// panTarget if one is found, offset by PanOffset's x and y, at the ruin's camera distance.
	/// Moving out refocuses on the current focus point at the saved distance.
	/// </summary>
	void PanCamera(bool into)
	{
		Camera cam = Camera.main;

        if (cam != null)
        {
            SVRtsCameraController controller = Camera.main.GetComponent<SVRtsCameraController>();
            if (controller != null)
			{
				if (into)
				{
					_oldCameraDistance = controller.GetPerspectiveDistance();

					if (_ruinObject != null) 
					{
						Vector3 dest = _ruinObject.transform.position;
						
						if (!string.IsNullOrEmpty(_ruinObject.ProtoData.panTarget))
						{
							GameObject external = GameObject.Find(_ruinObject.ProtoData.panTarget);
							
							if (external != null)
							{
								dest = external.transform.position;
							}
						}
						
						dest += new Vector3(_ruinObject.PanOffset.x, _ruinObject.PanOffset.y, 0);
                        
                        controller.FocusAtLocation(dest, _ruinObject.CameraDistance);
					}
				}
				else
				{
					controller.FocusAtLocation(controller.GetCameraFocus(), _oldCameraDistance);
				}
			}
        }
	}

    /// <summary>
    /// Explore is enabled only with at least one hero placed, a player with a currency inventory,
    /// every requirement met and no help dialog open. Slot changes, currency changes and opening or
    /// closing help all call this method.
    /// </summary>
    public void RefreshExploreButton() 
	{
        bool enabled = true;
        if(_farmHandSlots.GetNumHeroes() < 1) {
            enabled = false;
        }

        SVPlayer player = SVPlayer.Instance;
        if(player == null) {
            enabled = false;
        }

        SVInventory itemInventory = player.GetInventory("currency");
        if(itemInventory == null) {
            enabled = false;
        }
        
        Dictionary<string, int> entryRequirements = _ruinObject.GetEntryRequirements();

        foreach (string item in entryRequirements.Keys)
        {
            int current = itemInventory.GetCount(item);
            if (current < entryRequirements[item])
            {
                enabled = false;
                break;
            }
        }
		
		if (_help != null)
		{
			enabled = false;
		}
        
        if (ExploreUnlockedButton != null)
        {
            ExploreUnlockedButton.gameObject.SetActive(enabled);
        }
		
        if (ExploreLockedButton != null)
        {
            ExploreLockedButton.gameObject.SetActive(!enabled);
        }

		if (enabled)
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

        // ForcedFlow guidance has three cases. When ready, a bubble and an arrow point at explore.
        // When a hero is placed but items are missing, they point at the buy button. With no hero
        // placed, a swipe bubble appears on the first hero cell. Placed heroes are locked from
        // dragging.
        if(ForcedFlow && !_ruinObject.IsExploring && !_closing) {
            if(enabled) {
                FarmSceneFarmHandCell model = _farmHandSlots.GetPlacedHero();
                SpeechBubble bubble = SpeechBubble.AttachSpeechBubble(SpeechBubblePrefab, model.Model.gameObject, ZLoc.T("Dialogs", "Adventure_Start"));
                bubble.Offset.y += 90;
                BouncyArrow.AttachArrow(ExploreUnlockedButton.gameObject, BouncyArrow.ArrowDirection.Left, 0.12f, 0.0f, BouncyArrow.ArrowStyle.TapXL, 0.0f, BouncyArrow.ArrowFlipping.None);
                model.Model.DisableDrag = true;
            } else {
                if(_farmHandSlots.GetNumHeroes() > 0) {
                    FarmSceneFarmHandCell model = _farmHandSlots.GetPlacedHero();
                    SpeechBubble bubble = SpeechBubble.AttachSpeechBubble(SpeechBubblePrefab, model.Model.gameObject, ZLoc.T("Dialogs", "Adventure_Items"));
                    bubble.Offset.y += 75;
                    BouncyArrow.AttachArrow(RequirementBuyButton, BouncyArrow.ArrowDirection.Left, 0.12f, 0.0f, BouncyArrow.ArrowStyle.TapXL, 0.0f, BouncyArrow.ArrowFlipping.None);
                    model.Model.DisableDrag = true;
                } else {
                    FarmSceneFarmHandCell model = ScrollGrid.GetComponentInChildren<FarmSceneFarmHandCell>();
                    SpeechBubble bubble = SpeechBubble.AttachSpeechBubble(SpeechBubblePrefab, model.gameObject, ZLoc.T("Dialogs", "Adventure_Swipe"));
                    bubble.Offset.y += 50;
                }
            }
        }
        // Runs in every case, so the buy button, cost and marker follow the same state.
        RefreshRequirements();
	}

    /// <summary>
    /// Ignored while an exploration is running, already starting or the dialog is closing. It only
    /// schedules the start, which Update then carries out.
    /// </summary>
    void OnTapExplore() {
        if(_ruinObject.IsExploring || _exploring || _closing) {
            return;
        }

        _farmHandSlots.Celebrate();
        HideUI();
        _exploreTime = Time.time + _exploreDelaySeconds;
        _exploring = true;

        if(ExploreEffect2 != null) {
            ExploreEffect2.Play();
        }
    }

    /// <summary>
    /// Reacts only to snaps of this dialog's scroll panel. After finding the snapped hero cell, it
    /// takes no further action.
    /// </summary>
    void SnapCallback(GameObject panel, GameObject cell)
	{
		if (panel != ScrollPanel)
		{
			return;
		}
		
        FarmSceneFarmHandCell model = cell.GetComponent<FarmSceneFarmHandCell>();
        if (model == null) { return; }
    }

    /// <summary>
    /// Plays the sparkle only on "xp" and "mastery" rewards that have an effect assigned.
    /// </summary>
    void PlayRewardSparkles() {
		foreach (FarmSceneRewardCell reward in _currentRewards) {
            string itemId = reward.Item.id;
            if (reward.SparkleEffect != null) {
                if (itemId == "xp" || itemId == "mastery") {
                    reward.SparkleEffect.Play();
                }
            }
        }
    }
	
	
    /// <summary>
    /// A successful drop hides the first hint, shows the second until every slot is filled, and
    /// plays the drop sound; otherwise the slots handle it as a drag. Sparkles play whenever the
    /// number of placed heroes changes.
    /// </summary>
    void DropHandler(FarmSceneFarmHandCell hero) 
	{
        int prevNum = _farmHandSlots.GetNumHeroes();
        if(_farmHandSlots.OnDrop(hero)) {
            if(!ForcedFlow) {
                if(HintLabel1 != null) {
                    HintLabel1.gameObject.SetActive(false);
                }
                if(HintLabel2 != null) {
                    if(_farmHandSlots.AllSlotsFilled()) {
                        HintLabel2.gameObject.SetActive(false);
                    } else {
                        HintLabel2.gameObject.SetActive(true);
                    }
                }
            }
            TormeVexNotifications.RaiseSound("sndDropFarmHand");
        } else {
            _farmHandSlots.OnDrag(hero);
        }
        if(_farmHandSlots.GetNumHeroes() != prevNum) {
            PlayRewardSparkles();
        }
    }

	/// <summary>
	/// Shows the pressed hero's silhouette on every pedestal that has one, or clears it when null
	/// is passed.
	/// </summary>
	void SetSilhouette(ProtoHero protoHero)
	{
		foreach(GameObject goPedastal in _pedastals)
		{
			FarmHandSilhouette silhouette = goPedastal.GetComponent<FarmHandSilhouette>();
			if (silhouette != null)
			{
				silhouette.Setup(protoHero);
			}
		}
	}

    /// <summary>
    /// On press, the arrow is shown and held with no countdown. On release, it stays visible for
    /// one second minus the hold time: a 0.3 second hold leaves 0.7 seconds, and a hold of one
    /// second or longer hides it on the next Update.
    /// </summary>
    void ShowArrow(FarmSceneFarmHandCell hero, bool pressed) 
	{
		if (pressed)
		{
			SetSilhouette(hero.ProtoHero);
			hintArrow.SetActive(true);
			arrowHeld = true;
			arrowTime = -1.0f;
			heldTime = 0.0f;
		} else {
			SetSilhouette(null);
			arrowHeld = false;
			arrowTime = Mathf.Max(1.0f - heldTime, 0.0f);
		}
    }
}
