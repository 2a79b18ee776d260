/*
 * Runs the crafting dialog for one workshop at a time. Initialize binds a WorkshopCollect through
 * Setup, which fills a snapping grid of craftable item cells, frames the workshop with the camera
 * and subscribes to panel-snap, resource and ingredient events. Snapping to a cell sets _newItem.
 * Update then fades the detail panel out, and SelectItem rebuilds the craft time, the requirement
 * cells and the recipe amounts for the chosen count before the panel fades back in. A craft starts
 * through WorkshopManager.StartCrafting, either from the ingredient callback or after a
 * premium-currency buy-through, and SetupQueueSlots then rebuilds the queue slot models that bound
 * views read via NotifyPropertyChanged. Static dictionaries keep the last selection per workshop
 * across dialog instances until Reset, and CleanupInitialize must run before Initialize is called
 * again so per-workshop handlers are not doubled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Legacy.Wellezo.Dravalin.ZLocalization;

using UnityEngine;

/// <summary>
/// Derives from ViewModelBase, so the property names passed to NotifyPropertyChanged
/// (queueSlotModels, QuantityText, TimeToCraft and the others) tell bound views to re-read those
/// getters.
/// </summary>
public class CraftingDialog : ViewModelBase, ICraftingDialog, IHardwareBackButtonHandler
{
    #region VARIABLES

    /// <summary>
    /// Signature of the static start-hold event; OnIngredientPress raises it with this dialog when
    /// an ingredient is pressed.
    /// </summary>
    public delegate void CraftingDialogResourceStartHoldHandler(CraftingDialog castleKeepTapComponent);
    /// <summary>
    /// Signature of the static event that Setup raises with the workshop id each time a workshop is
    /// bound, including when paging to another workshop.
    /// </summary>
    public delegate void CraftingViewDialogHandler(string workshopId);

    private const string kTimeDiscountExperiment = "castlem_workshop_upgrade_time";
    private const string kIngredientDiscountExperiment = "castlem_workshop_upgrade_ingredients";
    private const string kFirstTimeUpgrade = "workshopUpgradeFTUE";
    /// <summary>
    /// Because this is a static readonly false, SelectItem takes its else branch every time and
    /// clears _toasterMissing instead of calling ConfigureBuyout.
    /// </summary>
    private static readonly bool Upsell = false;
    /// <summary>
    /// Maps ingredient id to the amount needed for the current item and count. SelectItem replaces
    /// it on every call. ResourceChangedCallback filters on its keys, and the buy-through cost is
    /// computed from it. Unlike _recipe, it only holds ingredients that have an item record.
    /// </summary>
    private Dictionary<string, int> _ingredients = new Dictionary<string, int>();

    // if the user hasn't hovered over a new item in this amount of time, fade can begin
    public float SecondsBeforeFadeIn = 0.5f;

    public SVButtonCallDelegate UpgradeHelpButton;
    /// <summary>
    /// Both rates are alpha units per second and are shared by the detail panel and the hint arrow.
    /// At 3, a fully shown panel fades out in about a third of a second; at 5 it fades back in
    /// within 0.2 seconds.
    /// </summary>
    public float FadeOutRate = 3.0f;
    public float FadeInRate = 5.0f;

    /// <summary>
    /// Grid cell scale below which a cell is fully transparent. With 0.6, Update maps a cell scale
    /// of 0.6 to alpha 0, 0.8 to 0.5 and 1.0 to 1. The value must stay below 1, or the divisor 1 /
    /// (1 - value) breaks down.
    /// </summary>
    public float CraftingWheelTransparency = 0.6f;
    /// <summary>
    /// Distance the camera zooms to in Setup while the dialog is open; closing restores the
    /// distance captured before the first Setup.
    /// </summary>
    public float CameraDistance = 50;
    /// <summary>
    /// World-space height added to the workshop position to get the camera focus point in Setup.
    /// </summary>
    public float CameraYOffset = 64;
    /// <summary>
    /// Static so other code can read where doobers fly from; Setup sets it to the bound workshop's
    /// position, or to zero when none is bound.
    /// </summary>
    public static Vector3 DoobersFrom = Vector3.zero;

    public GameObject VignettePrefab;
    public GameObject CraftPrefab;
    public GameObject RequirementPrefab;
    public GameObject IngredientPrefab;
    public GameObject RecipePrefab;
    public GameObject CraftGrid;
    /// <summary>
    /// RequirementGrid and IngredientGroups are indexed in parallel by ownerGroupIndex in
    /// SelectItem, so entry N of each is the layout used for items with N + 1 ingredients.
    /// </summary>
    public GameObject[] RequirementGrid;
    public GameObject[] IngredientGroups;

    public SVSnappedPanel SnappedPanel;
    public GameObject CraftPanel;

    /// <summary>
    /// Every group here receives the same _alpha each frame in Update, so they fade in and out
    /// together.
    /// </summary>
    public FadeGroup[] FadeGroups;

    public UILabel TitleLabel;
    public UILabel NameLabel;
    public UILabel NameLabelLocked;
    public UILabel TimeLabel;
    public UILabel TimeLabelLocked;
    public UILabel ExtraLabel;
    public UILabel ExtraLabelLocked;
    public UILabel UpgradeLabel;

    public GameObject titleGroup;

    public GameObject BasicGroup;
    public GameObject LockedGroup;

    public GameObject BackgroundPanel;

    public GameObject BuyoutPanel;
    public GemSpendButtonConfirmDelegate BuyButton;
    public UILabel BuyoutCostLabel;

    public SVButtonCallDelegate HelpButton;
    public SVButtonCallDelegate TempHelpButton;

    public UILabel LeftHeaderLabel;
    public UILabel RightHeaderLabel;

    public CraftingUpgradeCell[] UpgradeCells;

    public GameObject ExpiringGroup;
    public TimerLabel ExpiringTimerLabel;

    /// <summary>
    /// Set in Setup only when the workshop's art schedule has an end time still in the future;
    /// ExpiringGroup is shown to match, and views are notified.
    /// </summary>
    public bool isTimerActive { get; set; }

    public GameObject SlotsParent;

    public GameObject PrevButton;
    public GameObject NextButton;

    public GameObject TempWorkshopGroup;

    /// <summary>
    /// Per-workshop memory, keyed by location id, that outlives the dialog. CleanupInitialize
    /// writes the current selection here, and Setup reads it back to scroll the grid to that item
    /// on the next open.
    /// </summary>
    private static Dictionary<string, string> _lastSelect = new Dictionary<string, string>();
    /// <summary>
    /// Keyed by location id; StartCrafting records the item crafted there, using the override
    /// location when the item has one.
    /// </summary>
    private static Dictionary<string, string> _lastCraft = new Dictionary<string, string>();
    /// <summary>
    /// Keyed "workshopId,ingredientId". It holds the amount last shown for each ingredient so
    /// requirement cells get both the new and the previous value. SelectItem starts a fresh
    /// dictionary when the item changes or the count is clamped, so cells then see 0 as the
    /// previous amount.
    /// </summary>
    private static Dictionary<string, int> _lastAmounts = new Dictionary<string, int>();

    // these capture the current state
    private WorkshopCollect _workshop;

    /// <summary>
    /// Exposes the bound workshop for the boost checks in IsWorkshopFrenzyBoosted and
    /// IsFrenzyBoosted.
    /// </summary>
    public WorkshopCollect Workshop { get { return _workshop; } }

    /// <summary>
    /// Falls back to "Unknown" while no workshop is bound, so id-keyed lookups get that key rather
    /// than a null reference.
    /// </summary>
    private string _locationId { get { return _workshop != null ? _workshop.GetId() : "Unknown"; } }

    /// <summary>
    /// Item whose details are currently built. SnapCallback nulls it so Update sees a mismatch with
    /// _newItem and starts the crossfade.
    /// </summary>
    private string _selectedItem;

    public string SelectedItem { get { return _selectedItem; } }

    /// <summary>
    /// Number of items to craft at once. SelectItem loads it from WorkshopManager._lastCraftCount
    /// under "workshopId,itemId", defaults it to 1 and caps it at the workshop limit.
    /// </summary>
    private int _selectedItemCount;

    // the unadjusted seconds
    private int _selectedItemOriginalSeconds;

    // the unadjusted and adjusted seconds
    private int _selectedItemSeconds;

    // these track the current state deltas
    private string _newItem;

    /// <summary>
    /// Taken from the same GameObject in Awake; it is used only to close the dialog when the bound
    /// workshop is destroyed.
    /// </summary>
    private SVDialog _svDialog;
    private GameObject _vignette;
    /// <summary>
    /// Seconds left before a freshly snapped item may replace the shown one; it counts down in
    /// Update.
    /// </summary>
    private float _cooldown;
    /// <summary>
    /// Current opacity of the detail panel, kept between 0 and 1 by Update.
    /// </summary>
    private float _alpha;
    /// <summary>
    /// Set in OnDialogClosing; Update returns at once afterwards, so no fades or selections run
    /// during the close animation.
    /// </summary>
    private bool _isClosing;

    /// <summary>
    /// SelectItem sets this when any requirement cell has less than the amount needed; it gates
    /// ShowBuythroughPanel.
    /// </summary>
    private bool _showBuyout;
    /// <summary>
    /// While true, a currency change to a tracked ingredient makes ResourceChangedCallback call
    /// ConfigureBuyout again. ConfigureUpgradeBuyOut sets it when it shows its toaster, and most
    /// paths clear it.
    /// </summary>
    private bool _toasterMissing;

    /// <summary>
    /// Zero means no distance has been captured yet. Setup captures the distance only then, so
    /// paging between workshops keeps the distance from before the first open, and OnDialogClosing
    /// skips the refocus while it is still 0.
    /// </summary>
    private float _oldCameraDistance;
    /// <summary>
    /// Setup overwrites this with the workshop focus point, so on close the camera keeps looking at
    /// the workshop but returns to the old distance.
    /// </summary>
    private Vector3 _oldCameraFocus;

    /// <summary>
    /// OnFastFinish replays this effect by turning it off and on again when a finish costs 0.
    /// </summary>
    public GameObject quicksandVfx;

    /// <summary>
    /// Set by OnCraftingJobAdded and consumed by SetupQueueSlots, which marks the newest job's slot
    /// as just added and then clears the flag.
    /// </summary>
    private bool _craftJustAdded;
    /// <summary>
    /// Number of started crafts whose recipe fly-in has not finished. SetupQueueSlots leaves that
    /// many of the newest jobs out of the slots. OnStartCraftingAnimationComplete lowers the count,
    /// and a resetting SelectItem zeroes it.
    /// </summary>
    private int _animatingSlots;
    /// <summary>
    /// Number of instant crafts that StartRecipeAnimation still has to collect. While it is above
    /// zero, OnCraftingJobReadyToCollect leaves jobs alone.
    /// </summary>
    private int _instantlyFinishedRecipesAnimating;
    /// <summary>
    /// True only while WorkshopManager.StartCrafting runs, so job events raised inside that call do
    /// not rebuild slots halfway; StartCrafting rebuilds them once afterwards.
    /// </summary>
    private bool _skipSlotUpdates;

    public FadeGroup hintArrow;
    /// <summary>
    /// Seconds the hint arrow stays visible after release. Release sets it to max(1 - heldTime, 0),
    /// so a 0.3 second press keeps the arrow for 0.7 seconds more, and a press longer than 1 second
    /// starts the fade-out at once.
    /// </summary>
    private float arrowTime;
    private float heldTime;
    private bool arrowHeld;

    /// <summary>
    /// Guided mode: the back button shows a toaster instead of closing, scrolling and
    /// click-to-focus are off, and Update keeps slot colliders disabled and ingredient colliders
    /// set to _forcedFlowEnableIngredients.
    /// </summary>
    private bool _forcedFlow;
    /// <summary>
    /// Set whenever queueSlotModels is read, meaning slot views may have been rebuilt. Update then
    /// disables their colliders once in forced flow and clears the flag every frame.
    /// </summary>
    private bool _slotsDirty;
    /// <summary>
    /// Target state for ingredient colliders during forced flow; SetIngredientSlotsEnabled changes
    /// it and Update applies it every frame.
    /// </summary>
    private bool _forcedFlowEnableIngredients = true;

    /// <summary>
    /// Invoked by StartCrafting after the crafting request has been made, whether or not it
    /// finished instantly.
    /// </summary>
    public Action OnStartCrafting;

    /// <summary>
    /// One model per visible queue slot, rebuilt by SetupQueueSlots. Models are reused per job so
    /// slot views keep their state. CleanupInitialize sets it to null when switching workshops.
    /// </summary>
    protected CraftingQueueSlotModel[] _queueSlotModels;

    /// <summary>
    /// Ingredient id to amount for the current item and count, passed to
    /// WorkshopManager.StartCrafting. SelectItem fills it before the item-record check, so it can
    /// hold keys that _ingredients lacks.
    /// </summary>
    private Dictionary<string, int> _recipe = new Dictionary<string, int>();
    /// <summary>
    /// Jobs recorded as finished instantly; SetupQueueSlots skips them so they never take a queue
    /// slot.
    /// </summary>
    private List<CraftingJob> _instantlyFinishedJobs = new List<CraftingJob>();

    /// <summary>
    /// Clears the static per-workshop memories, so the next Setup restores no previous selection.
    /// </summary>
    public static void Reset()
    {
        // These three dictionaries are static and are only cleared here, so they persist across
        // dialog instances until Reset is called.
        _lastSelect.Clear();
        _lastCraft.Clear();
        _lastAmounts.Clear();
    }

    public static event CraftingDialogResourceStartHoldHandler OnCraftingDialogResourceStartHold;

    /// <summary>
    /// Raises the start-hold event only when a handler is subscribed, which avoids invoking a null
    /// delegate.
    /// </summary>
    public static void CraftingDialogResourceStartHold(CraftingDialog craftingDialog)
    {
        if (OnCraftingDialogResourceStartHold != null)
        {
            OnCraftingDialogResourceStartHold(craftingDialog);
        }
    }

    public static event CraftingViewDialogHandler CraftingViewDialog;

    /// <summary>
    /// Raises the view event only when subscribed; Setup calls it with the location id each time a
    /// workshop is bound.
    /// </summary>
    public static void RaiseCraftingViewDialog(string workshopId)
    {
        if (CraftingViewDialog != null)
        {
            CraftingViewDialog(workshopId);
        }
    }

    // NOTE: This is used by FTUE analytics, so break it, you break FTUE analytics.
    public static event Action<string> OnCraftingCellSelected;

    /// <summary>
    /// Grabs the SVDialog and subscribes to the global events that last for the whole dialog. Every
    /// subscription here has a matching removal in OnDestroy, so both lists must change together.
    /// The basic group and buyout panel stay hidden until Start and SelectItem decide what to show.
    /// </summary>
    private void Awake()
    {
        _svDialog = GetComponent<SVDialog>();
        _svDialog.AnimateOnOpen = true;
        _svDialog.AnimateOnClose = true;

        SVToaster.GlobalDeployBegin += OnToasterShow;
        SVToaster.GlobalDismissBegin += OnToasterHide;
        WorkshopCollect.WorkshopCollectDestroyed += OnWorkshopCollectDestroyed;

        CraftingManager.CraftingJobAdded += OnCraftingJobAdded;
        CraftingManager.CraftingJobStarted += OnCraftingJobStarted;
        CraftingManager.CraftingJobReadyToCollect += OnCraftingJobReadyToCollect;
        CraftingManager.WorkshopUpgraded += OnWorkshopUpgraded;

        TormeVexNotifications.ResourceChanged += OnResourceChanged;

        BoostManager.OnBoostActivated += BoostManager_OnBoostActivated;
        BoostManager.OnBoostExpired += BoostManager_OnBoostExpired;

        if (BasicGroup != null)
        {
            BasicGroup.gameObject.SetActive(false);
        }

        if (BuyoutPanel != null)
        {
            BuyoutPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Creates the vignette as a child at the dialog origin and plays its intro. Start runs after
    /// Initialize has bound a workshop, which is required because the FastFinish subscription at
    /// the end dereferences _workshop; OnDestroy removes that handler.
    /// </summary>
    private void Start()
    {
        _vignette = Instantiate(VignettePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        _vignette.transform.parent = this.transform;
        _vignette.transform.localPosition = Vector3.zero;
        _vignette.transform.localScale = Vector3.one;
        _vignette.GetComponent<Animation>().Play("Vignette_In");

        if (BasicGroup != null)
        {
            BasicGroup.gameObject.SetActive(true);
        }

        if (LockedGroup != null)
        {
            LockedGroup.gameObject.SetActive(false);
        }

        // We need to hide these until an item is selected
        if (_selectedItem == null)
        {
            // Parks each ingredient group at x = -10000, the same off-screen value SelectItem uses
            // for the groups it does not show, so nothing appears before a selection.
            for (int i = 0; i < IngredientGroups.Length; ++i)
            {
                Vector3 pos = IngredientGroups[i].transform.localPosition;
                pos.x = -10000f;
                IngredientGroups[i].transform.localPosition = pos;
            }
            hintArrow.Alpha = 0;
        }

        FastFinish ff = _workshop.GetComponent<FastFinish>();
        ff.OnFastFinish += new SVFastFinish.FastFinishHandler(OnFastFinish);
    }

    // DO NOT ADD THINGS HERE TO BE DESTROYED. ADD THINGS TO OnDestroy
    private void OnDialogClosing()
    {
        // Runs when the dialog starts closing. It plays the vignette outro, sets _isClosing to
        // freeze Update, moves the camera back to the saved focus and distance, and ends the
        // workshop highlight through its EventComponent.
        BouncyArrow.RemoveArrow();
        HUDTween.RaiseReset(HUDTweenType.disperse);
        if (_vignette != null)
        {
            Animation a = _vignette.GetComponent<Animation>();
            if (a != null)
            {
                a.Play("Vignette_Out");
            }
        }

        _isClosing = true;

        if (Camera.main != null)
        {
            SVRtsCameraController cc = Camera.main.GetComponent<SVRtsCameraController>();
            // A distance of 0 means Setup never captured one, so the camera is left where it is.
            if (cc != null && _oldCameraDistance > 0)
            {
                cc.FocusAtLocation(_oldCameraFocus, _oldCameraDistance, 1.0f, true);
            }
        }

        TextureHelper.SetUnhighlighted(_workshop.gameObject);

        EventComponent e = _workshop.gameObject.GetComponent<EventComponent>();
        if (e != null)
        {
            TouchEvent touchEvent = TouchEvent.CreateEvent("TouchEvent_HighlightEnd", 0);
            e.FireEvent(touchEvent);
        }
    }

    /// <summary>
    /// CleanupInitialize runs first so the per-workshop handlers from Setup are removed and the
    /// current selection is saved to _lastSelect before everything else is torn down.
    /// </summary>
    protected override void OnDestroy()
    {
        CleanupInitialize();

        BuyButton.OnActivateMethod -= OnBuyButtonClick;

        SVToaster.GlobalDeployBegin -= OnToasterShow;
        SVToaster.GlobalDismissBegin -= OnToasterHide;
        WorkshopCollect.WorkshopCollectDestroyed -= OnWorkshopCollectDestroyed;

        CraftingManager.CraftingJobAdded -= OnCraftingJobAdded;
        CraftingManager.CraftingJobStarted -= OnCraftingJobStarted;
        CraftingManager.CraftingJobReadyToCollect -= OnCraftingJobReadyToCollect;
        CraftingManager.WorkshopUpgraded -= OnWorkshopUpgraded;

        TormeVexNotifications.ResourceChanged -= OnResourceChanged;

        BoostManager.OnBoostActivated -= BoostManager_OnBoostActivated;
        BoostManager.OnBoostExpired -= BoostManager_OnBoostExpired;

        if (_workshop != null)
        {
            FastFinish ff = _workshop.GetComponent<FastFinish>();
            // A new delegate over the same target and method compares equal to the one added in
            // Start, so this removal works.
            ff.OnFastFinish -= new SVFastFinish.FastFinishHandler(OnFastFinish);
        }

        _toasterMissing = false;
    }

    // Any initialization that happens in SetupView gets cleaned up here
    // Occasionally we need to reinitialize so I need to move deregistration code here
    private void CleanupInitialize()
    {
        // Undoes every per-workshop subscription made in Setup. Setup uses +=, so calling Setup
        // again without this would deliver each snap, resource and ingredient callback twice.
        TormeVexNotifications.PanelSnapped -= SnapCallback;
        TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
        CraftingManager.CraftingIngredient -= CraftingIngredientCallback;

        if (_workshop != null)
        {
            FastFinish fastFinish = _workshop.GetComponent<FastFinish>();
            // Hides the workshop's pick while the dialog is unbound; Initialize shows it again.
            if (fastFinish.Pick != null)
            {
                fastFinish.Pick.ForceHidePick = true;
            }
            _queueSlotModels = null;
            // Saves the selection under the workshop being left, so returning to it restores that
            // item.
            _lastSelect[_locationId] = _selectedItem;
        }
    }

    private void OnWorkshopCollectDestroyed(WorkshopCollect workshop)
    {
        // Closes only when the destroyed workshop is the one shown; other workshops being
        // destroyed are ignored.
        if (workshop == _workshop && _svDialog != null)
        {
            _svDialog.CloseDialog(false);
        }
    }

    public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
    {
        // During forced flow the back press is swallowed: a toaster explains why, and both flags
        // are cleared so the engine does not close the dialog itself.
        if (_forcedFlow)
        {
            ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Toaster_BackButtonDisabled"));
            flags.BackButtonEnabled = false;
            flags.CloseDialogInEngine = false;
        }
        else
        {
            SVUIManager.Instance.CloseDialog(this.gameObject);
        }
    }

    private void Update()
    {
        if (_isClosing)
        {
            return;
        }

        // Disables slot colliders, including those on inactive objects, once after each rebuild
        // during forced flow. The flag is cleared every frame whether or not forced flow is on.
        if (_forcedFlow && _slotsDirty)
        {
            Collider[] slots = SlotsParent.GetComponentsInChildren<Collider>(true);
            foreach (Collider c in slots)
            {
                c.enabled = false;
            }
        }
        _slotsDirty = false;

        if (_forcedFlow)
        {
            // Reapplied every frame so ingredient cells created by a later SelectItem also follow
            // the forced-flow setting.
            for (int i = 0; i < IngredientGroups.Length; ++i)
            {
                Collider[] ingredients = IngredientGroups[i].GetComponentsInChildren<Collider>();
                foreach (Collider c in ingredients)
                {
                    c.enabled = _forcedFlowEnableIngredients;
                }
            }
        }

        // While the arrow is held, time accumulates toward the release calculation; otherwise the
        // remaining show time counts down.
        if (arrowHeld)
        {
            heldTime += Time.deltaTime;
        }
        else
        {
            arrowTime -= Time.deltaTime;
        }
        // The arrow fades in while show time remains or forced flow is on, and fades out
        // otherwise. Its GameObject is active only while some alpha is left.
        if (arrowTime >= 0 || _forcedFlow)
        {
            hintArrow.Alpha = Mathf.Min(hintArrow.Alpha + (FadeInRate * Time.deltaTime), 1);
        }
        else
        {
            hintArrow.Alpha = Mathf.Max(hintArrow.Alpha - (FadeOutRate * Time.deltaTime), 0);
        }
        hintArrow.gameObject.SetActive(hintArrow.Alpha > 0);

        // Nothing has been snapped yet, so there is no crossfade to run.
        if (_newItem == null)
        {
            return;
        }

        _cooldown -= Time.deltaTime;

        //NOTE: using strings?
        if (_selectedItem != _newItem && _cooldown <= 0 && _alpha <= 0)
        {
            // The switch happens only when the cooldown has expired and the panel is fully faded
            // out. SelectItem builds the new item, then RemoveOld destroys every non-flying
            // requirement child and calls SelectItem again to build them once more.
            SelectItem(_newItem);
            RemoveOld();
        }

        // Alpha falls while the shown item differs from the snapped one and rises once they match.
        // At 60 fps with FadeOutRate 3, each frame removes 0.05, so fading out takes 20 frames.
        if (_selectedItem != _newItem)
        {
            _alpha -= FadeOutRate * Time.deltaTime;
            if (_alpha < 0)
            {
                _alpha = 0;
            }
        }
        else
        {
            _alpha += FadeInRate * Time.deltaTime;
            if (_alpha > 1)
            {
                _alpha = 1;
            }
        }

        foreach (FadeGroup fadeGroup in FadeGroups)
        {
            fadeGroup.Alpha = _alpha;
        }

        foreach (Transform child in CraftGrid.transform)
        {
            // A grid cell's horizontal scale drives its opacity: (scale -
            // CraftingWheelTransparency) / (1 - CraftingWheelTransparency), clamped to 0..1.
            float lerp = child.transform.localScale.x;
            FadeGroup fade = child.GetComponent<FadeGroup>();
            if (fade != null)
            {
                fade.Alpha = Mathf.Clamp((lerp - CraftingWheelTransparency) * (1 / (1 - CraftingWheelTransparency)), 0, 1);
            }
        }


        //Force update the pick item count each frame so it can update its state or w/e every time the dialog opens
        if (_workshop != null)
        {
            // Runs every frame while a workshop is bound; cells without a FastFinish, pick or
            // follow target are skipped.
            FastFinish ff = _workshop.GetComponent<FastFinish>();
            if (ff != null && ff.Pick != null)
            {
                SVUIFollowTarget pickFollowTarget = ff.Pick.GetComponent<SVUIFollowTarget>();
                if (pickFollowTarget != null)
                {
                    pickFollowTarget.ForceUpdate();
                }
            }
        }
    }

    private void OnToasterShow(SVToaster toaster)
    {
    }

    private void OnToasterHide(SVToaster toaster)
    {
    }

    /// <summary>
    /// Handles PanelSnapped for the craft panel only; snaps on other panels or on cells without a
    /// CraftingCell are ignored.
    /// </summary>
    private void SnapCallback(GameObject panel, GameObject cell)
    {
        if (panel != CraftPanel)
        {
            return;
        }

        CraftingCell craftingCell = cell.GetComponent<CraftingCell>();
        if (craftingCell == null)
        {
            return;
        }

        // The first snap after opening has no cooldown, so the first selection appears as soon as
        // the panel is faded out. Later snaps wait SecondsBeforeFadeIn.
        _cooldown = _newItem == null ? 0f : SecondsBeforeFadeIn;
        _newItem = craftingCell.ItemId;

        //NOTE: not sure this is kosher
        _selectedItem = null;

        // Snapping to a new cell drops any visible or held hint arrow.
        arrowHeld = false;
        arrowTime = 0;
    }

    /// <summary>
    /// Only currency changes, or changes with a null inventory name, to ingredients of the current
    /// recipe matter here. Even those only re-run ConfigureBuyout while a buyout toaster is
    /// pending.
    /// </summary>
    private void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        // only pay attention to changes to the Player resources
        if (inventoryName != null && inventoryName != "currency")
        {
            return;
        }

        // only pay attention to changes to items that this dialog cares about
        if (!_ingredients.ContainsKey(itemName))
        {
            return;
        }

        if (_toasterMissing)
        {
            ConfigureBuyout();
        }
    }

    /// <summary>
    /// Selects the first grid cell whose item id matches. The panel snap then drives the normal
    /// selection path, and an id with no cell changes nothing.
    /// </summary>
    public void GotoItem(string id)
    {
        if (SnappedPanel == null)
        {
            return;
        }

        foreach (Transform child in CraftGrid.transform)
        {
            CraftingCell cell = child.gameObject.GetComponent<CraftingCell>();
            if (cell == null)
            {
                continue;
            }
            if (cell.ItemId != id)
            {
                continue;
            }
            SnappedPanel.SelectedItem = child;
            break;
        }
    }

    #region BUYBUTTON_WAITBEFOREQUEUE
    /// <summary>
    /// Reports whether the currency inventory holds every amount in _ingredients. It is false when
    /// the item manager is missing or nothing is selected. The inventory passed on is null when
    /// there is no player.
    /// </summary>
    public bool CheckAllIngredients()
    {
        ItemManager itemManager = ItemManager.Instance;
        if (itemManager == null)
        {
            return false;
        }

        if (_selectedItem == null)
        {
            return false;
        }

        SVPlayer player = SVPlayer.Instance;
        SVInventory playerInventory = player != null ? player.GetInventory("currency") : null;

        bool canRequest = InventoryHelper.CheckItems(_ingredients, playerInventory);

        return canRequest;
    }

    /// <summary>
    /// Offers to buy the missing materials for the workshop's next level. It returns quietly when
    /// the upgrade can already be bought, there is no next level, a manager or inventory is
    /// missing, or nothing is left to pay for.
    /// </summary>
    public void ConfigureUpgradeBuyOut()
    {
        _toasterMissing = false;

        if (_workshop.CanPurchaseUpgrade)
        {
            return;
        }

        ProtoWorkshopLevel next = _workshop.LevelData(_workshop.GetLevel() + 1);
        if (next == null)
        {
            return;
        }

        WorkshopManager workshopManager = WorkshopManager.Instance;
        if (workshopManager == null)
        {
            return;
        }

        ProtoWorkshop workshop = workshopManager.GetWorkshop(_locationId);
        if (workshop == null)
        {
            return;
        }

        SVPlayer player = SVPlayer.Instance;
        SVInventory inventory = player != null ? player.GetInventory("currency") : null;

        if (inventory == null)
        {
            return;
        }

        int itemCost = InventoryHelper.GetRemainingItemsCost(next.upgradeCosts, inventory);
        if (itemCost <= 0)
        {
            return;
        }

        ItemManager itemManager = ItemManager.Instance;
        if (itemManager == null)
        {
            return;
        }

        string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");

        // When the first upgrade cost is the hard currency itself, a toaster would mean buying
        // currency with currency, so the need-more-premium-currency event is raised with that
        // amount instead.
        if (next.upgradeCosts[0].Key == costCurrency)
        {
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("crafting", _selectedItem, next.upgradeCosts[0].Value);
            return;
        }

        string top = ZLoc.T("Dialogs", "Crafting_ToasterTop");
        string bottom = ZLoc.T("Dialogs", "Crafting_ToasterBottom");

        // First pass, find the first unlocked item that isn't owned
        bool firstStuff = true;
        // Every short cost overwrites both texts. Once the first one has been seen, later short
        // costs write the default strings, so the item hint survives only when exactly one cost is
        // short and that item has a record.
        foreach (KeyValuePair<string, int> kvp in next.upgradeCosts)
        {
            int current = inventory != null ? inventory.GetCount(kvp.Key) : 0;
            int want = Mathf.Max(kvp.Value - current, 0);

            if (want > 0)
            {
                ProtoInventoryItem item = itemManager.GetItem(kvp.Key);
                top = firstStuff && item != null ? item.GetHintText() : ZLoc.T("Dialogs", "Crafting_ToasterTop");
                bottom = firstStuff && item != null ? ZLoc.T("Dialogs", "Crafting_ToasterBottomAlt") : ZLoc.T("Dialogs", "Crafting_ToasterBottom");
                firstStuff = false;
            }
        }

        // Marked pending so resource changes to the current recipe's ingredients rerun
        // ConfigureBuyout while this toaster is up.
        _toasterMissing = true;
        ToasterHelper.ShowBuyoutToaster(top, bottom, itemCost,
            delegate
            {
                if (inventory == null)
                {
                    return;
                }

                // The check happens when the toaster is confirmed rather than when it opens, so a
                // balance change in between is taken into account.
                if (inventory.GetCount(costCurrency) < itemCost)
                {
                    int need = InventoryHelper.GetRemainingItemCost(costCurrency, itemCost, inventory);
                    TormeVexNotifications.RaiseNeedMorePremiumCurrency("crafting", _selectedItem, need);
                }
                else
                {
                    InventoryHelper.ConfirmCurrencyDeduction(costCurrency, itemCost, inventory, "Workshop_Upgrade_BuyThrough", delegate
                        {
                            // After the upgrade, the craft count is set to the new limit.
                            // SetAmount stores it and re-selects the item, so times and amounts
                            // reflect the new level.
                            _workshop.PerformUpgrade();
                            SetAmount(_workshop.GetLimit());
                        });
                }
            }, true);
    }

    /// <summary>
    /// Rebuilds the slot models from the workshop's idle and working jobs. For example, level 2
    /// with 1 free slot gives 3 active slots; when a next level exists one more is added, so 4 in
    /// total, and the last becomes the PURCHASE slot. Calls made while StartCrafting is inside the
    /// manager call return at once.
    /// </summary>
    public void SetupQueueSlots()
    {
        if (_skipSlotUpdates)
        {
            return;
        }

        int level = _workshop.GetLevel();
        ProtoWorkshopLevel levelData = _workshop.LevelData(level + 1);
        int nextLevelSlotCost = levelData != null ? 1 : 0;
        int activeSlots = level + _workshop.ProtoData.freeSlots;
        int totalSlots = activeSlots + nextLevelSlotCost;

        CraftingQueueSlotModel[] oldModels = _queueSlotModels;
        _queueSlotModels = new CraftingQueueSlotModel[totalSlots];

        List<CraftingJob> jobs = CraftingManager.Instance.GetJobsByNameAndStates(_locationId, new[] { CraftingJobState.Idle, CraftingJobState.Working });
        int slot = 0;

        if (jobs != null && jobs.Count > 0)
        {
            // Instantly finished jobs are skipped here and never take a slot.
            foreach (CraftingJob job in jobs)
            {
                if (_instantlyFinishedJobs.Contains(job))
                {
                    continue;
                }
                // The newest _animatingSlots jobs are held back. With 3 jobs and 1 animating, only
                // slots 0 and 1 are filled, and the third job appears after its recipe finishes
                // flying in.
                if (slot <= jobs.Count - 1 - _animatingSlots)
                {
                    // Reuses the old model that carried this job and removes it from the old
                    // array, so the same model cannot be handed to two slots.
                    if (oldModels != null)
                    {
                        for (int i = 0; i < oldModels.Length; i++)
                        {
                            var oldModel = oldModels[i];
                            if (oldModel != null && oldModel.job == job)
                            {
                                _queueSlotModels[slot] = oldModel;
                                oldModels[i] = null;
                                break;
                            }
                        }
                    }


                    if (_queueSlotModels[slot] == null)
                    {
                        _queueSlotModels[slot] = new CraftingQueueSlotModel(_workshop);
                    }

                    // The first job slot is shown as working and later ones as queued.
                    _queueSlotModels[slot].state = slot == 0 ? CraftingQueueSlotModel.STATE.WORKING : CraftingQueueSlotModel.STATE.QUEUED;
                    _queueSlotModels[slot].job = job;

                    // Only the last job in the list can be marked just added, and the flag is
                    // consumed so the mark happens once per added job.
                    if (slot == jobs.Count - 1 && _craftJustAdded)
                    {
                        _queueSlotModels[slot].wasJustAdded = true;
                        _craftJustAdded = false;
                    }

                    ++slot;
                }
            }
        }

        // Fills the remaining slots, reusing old models that had no job. Only slot 0 can be FREE,
        // which happens when no job took it; every other empty slot becomes LOCKED.
        for (; slot < _queueSlotModels.Length; slot++)
        {
            if (oldModels != null)
            {
                for (int i = 0; i < oldModels.Length; i++)
                {
                    var oldModel = oldModels[i];
                    if (oldModel != null && oldModel.job == null)
                    {
                        _queueSlotModels[slot] = oldModel;
                        oldModels[i] = null;
                        break;
                    }
                }
            }

            if (_queueSlotModels[slot] == null)
            {
                _queueSlotModels[slot] = new CraftingQueueSlotModel(_workshop);
            }
            _queueSlotModels[slot].state = slot == 0 ? CraftingQueueSlotModel.STATE.FREE : CraftingQueueSlotModel.STATE.LOCKED;
            _queueSlotModels[slot].job = null;
        }

        // The purchase slot's price is the hard-currency entry of the next level's upgrade costs,
        // or 0 when there is no such entry.
        if (levelData != null)
        {
            _queueSlotModels[totalSlots - 1].state = CraftingQueueSlotModel.STATE.PURCHASE;
            string costCurrency = GameProtoDatabase.GetHardCostCurrencyName();

            int timeToComplete = 0;

            foreach (var kvp in levelData.upgradeCosts)
            {
                if (kvp.Key == costCurrency)
                {
                    timeToComplete = kvp.Value;
                }
            }
            _queueSlotModels[totalSlots - 1].premiumCost = timeToComplete;
        }

        // Tells bound views to re-read the working job name and the slot array. Reading
        // queueSlotModels also marks the slots dirty for Update.
        NotifyPropertyChanged("queueTopSlotRecipeName");
        NotifyPropertyChanged("queueTopSlotRecipeTime");
        NotifyPropertyChanged("queueSlotModels");
    }

    public int GetAmount()
    {
        return _selectedItemCount;
    }

    /// <summary>
    /// Stores the new count under "workshopId,itemId" and re-selects the item, so time and
    /// ingredient amounts are rebuilt. With nothing selected, only the field changes.
    /// </summary>
    public void SetAmount(int amount)
    {
        _selectedItemCount = amount;
        if (_selectedItem == null)
        {
            return;
        }

        WorkshopManager.Instance._lastCraftCount[_workshop.GetId() + "," + _selectedItem] = amount;
        SelectItem(_selectedItem);
    }
    #endregion

    public void SpawnFullFlyOffText()
    {
        // The fly-off text appears at the dialog's world origin.
        _workshop.SpawnFullFlyOffText(transform.TransformPoint(Vector3.zero));
    }

    public void SpawnSlotsFullFlyOffText()
    {
        // Besides the text, the last slot child plays its add-slot animation; this relies on
        // SlotsParent having at least one child.
        _workshop.SpawnSlotsFullFlyOffText(transform.TransformPoint(Vector3.zero));

        CraftingQueueSlotViewModel slot = getSlot(SlotsParent.transform.childCount - 1);
        slot.PlayAddSlotAnimation();
    }

    public void GrowNextSlot()
    {
        // getSlot returns null when the index is outside the slot children, and the animation is
        // then skipped.
        int nextAvailableIndex = _workshop.GetNextAvailableQueueSlotIndex();
        CraftingQueueSlotViewModel nextAvailableQueueSlot = getSlot(nextAvailableIndex);
        if (nextAvailableQueueSlot != null)
        {
            nextAvailableQueueSlot.PlayGrowSlotAnimation();
        }
    }

    public void ShrinkNextSlot()
    {
        // Uses the same next-available index as GrowNextSlot, so the two animations target the
        // same slot.
        int lastUsedIndex = _workshop.GetNextAvailableQueueSlotIndex();
        CraftingQueueSlotViewModel lastUsedQueueSlot = getSlot(lastUsedIndex);
        if (lastUsedQueueSlot != null)
        {
            lastUsedQueueSlot.PlayShrinkSlotAnimation();
        }
    }

    /// <summary>
    /// Shows the buy-through panel with the hard-currency price of the missing ingredients. The
    /// third argument scales with the selected count.
    /// </summary>
    private void ShowBuythroughPanel()
    {
        BuyoutPanel.SetActive(true);

        ItemManager itemManager = ItemManager.Instance;
        if (itemManager == null)
        {
            return;
        }

        SVPlayer player = SVPlayer.Instance;
        SVInventory playerInventory = player != null ? player.GetInventory("currency") : null;

        int itemCost = InventoryHelper.GetRemainingItemsCost(_ingredients, playerInventory, WorkshopManager.IngredientCostCap * GetAmount());
        BuyoutCostLabel.text = LocaleFormatter.formatNumber(itemCost, "number");

        // Removing before adding keeps exactly one handler, however many times the panel is shown.
        BuyButton.OnActivateMethod -= OnBuyButtonClick;
        BuyButton.OnActivateMethod += OnBuyButtonClick;

        BuyButton.Reset();

        // The buy button's pulse stops after four seconds.
        StartCoroutine(StopPulsingAnimation());
    }

    private void OnBuyButtonClick(SVButtonCallDelegate dispatchingComponent)
    {
        // With no free queue slot, nothing is bought. A full doober area shows the full text;
        // otherwise the slots-full text and animation play.
        if (!_workshop.GetHasAvailableQueueSlot())
        {
            if (!_workshop.GetHasAvailableDooberSlot())
            {
                SpawnFullFlyOffText();
            }
            else
            {
                SpawnSlotsFullFlyOffText();
            }
            return;
        }

        BouncyArrow.RemoveArrow();

        ItemManager itemManager = ItemManager.Instance;
        if (itemManager == null)
        {
            return;
        }

        SVPlayer player = SVPlayer.Instance;
        SVInventory playerInventory = player != null ? player.GetInventory("currency") : null;

        if (playerInventory == null)
        {
            return;
        }

        // Cost uses the same formula as the label in ShowBuythroughPanel, so the charge matches
        // the price shown.
        int itemCost = InventoryHelper.GetRemainingItemsCost(_ingredients, playerInventory, WorkshopManager.IngredientCostCap * GetAmount());

        ProtoInventoryItem selectedItem = itemManager.GetItem(_selectedItem);
        BuyRemainingItems(selectedItem, itemCost);
    }

    /// <summary>
    /// Waits four seconds, then stops the buy button's animation; it is started from both
    /// ShowBuythroughPanel and ConfigureBuyout.
    /// </summary>
    private IEnumerator StopPulsingAnimation()
    {
        yield return new WaitForSeconds(4.0f);
        BuyButton.GetComponent<Animation>().Stop();
    }

    /// <summary>
    /// Does nothing when the player already has every ingredient or the item cannot be crafted
    /// (missing, locked, expression-locked or at max). Otherwise the prize tent shows a toaster,
    /// and other workshops pulse the buy button for four seconds.
    /// </summary>
    private void ConfigureBuyout()
    {
        _toasterMissing = false;

        ItemManager itemManager = ItemManager.Instance;
        if (itemManager == null)
        {
            return;
        }

        SVPlayer player = SVPlayer.Instance;
        SVInventory playerInventory = player != null ? player.GetInventory("currency") : null;

        if (InventoryHelper.CheckItems(_ingredients, playerInventory))
        {
            return;
        }

        ProtoInventoryItem selectedItem = itemManager.GetItem(_selectedItem);
        if (selectedItem == null)
        {
            return;
        }

        if (selectedItem.locked(true))
        {
            return;
        }

        if (selectedItem.expressionLocked())
        {
            return;
        }

        if (AtMaxItemCount(selectedItem))
        {
            return;
        }

        if (IsPrizeTent())
        {
            // The toaster key ends with the first key of _ingredients, or with nothing when the
            // recipe is empty.
            string missing = string.Empty;
            if (_ingredients.Count > 0)
            {
                missing = _ingredients.Keys.First();
            }

            ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "PrizeTent_Toaster_NotEnough_" + missing), 2f);
        }
        else
        {
            BuyButton.gameObject.GetComponent<Animation>().Play();
            StartCoroutine(StopPulsingAnimation());
        }
    }



    /// <summary>
    /// Needs the player's currency inventory and the workshop manager. If the hard-currency balance
    /// is short, it raises the need-more event with the full cost; otherwise it asks for
    /// confirmation first.
    /// </summary>
    private void BuyRemainingItems(ProtoInventoryItem selectedItem, int itemCost)
    {
        SVPlayer player = SVPlayer.Instance;
        SVInventory playerInventory = player != null ? player.GetInventory("currency") : null;
        if (playerInventory == null)
        {
            return;
        }

        WorkshopManager workshopManager = WorkshopManager.Instance;
        if (workshopManager == null)
        {
            return;
        }

        string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        if (playerInventory.GetCount(costCurrency) < itemCost)
        {
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("crafting", _selectedItem, itemCost);
        }
        else
        {
            InventoryHelper.ConfirmCurrencyDeduction(costCurrency, itemCost, playerInventory, "Workshop_BuyIngredients", delegate
                    {
                        // Counting the animation before StartCrafting keeps the new job out of the
                        // slots until the recipe fly-in completes.
                        _animatingSlots++;
                        StartCrafting();
                        StartRecipeAnimation(selectedItem.id);
                    });
        }
    }

    public void ForceShowBuyout()
    {
        ConfigureBuyout();
    }

    /// <summary>
    /// CraftingManager reports whether the ingredients could be taken. On failure the buyout prompt
    /// is configured. On success crafting starts with one more animating slot, which
    /// OnStartCraftingAnimationComplete or a resetting SelectItem later lowers.
    /// </summary>
    private void CraftingIngredientCallback(bool success)
    {
        if (!success)
        {
            ConfigureBuyout();
        }
        else
        {
            _animatingSlots++;
            StartCrafting();
        }
    }


    /// <summary>
    /// Linear scan of the grid; returns the first matching cell or null.
    /// </summary>
    public CraftingCell getCraftingCellForItem(string itemID)
    {
        foreach (Transform child in CraftGrid.transform)
        {
            CraftingCell cell = child.gameObject.GetComponent<CraftingCell>();
            if (cell == null)
            {
                continue;
            }

            if (cell.ItemId != itemID)
            {
                continue;
            }

            return cell;
        }

        return null;
    }

    public CraftingQueueSlotViewModel getSlot(int index)
    {
        // Returns null for indexes outside the slot children, so callers can check before
        // animating.
        if (index >= 0 && index < SlotsParent.transform.childCount)
        {
            return SlotsParent.transform.GetChild(index).GetComponent<CraftingQueueSlotViewModel>();
        }

        return null;
    }

    /// <summary>
    /// Starts the selected item with the current count, boosted seconds and _recipe. It logs and
    /// returns when a manager or the item record is missing.
    /// </summary>
    public void StartCrafting()
    {
        WorkshopManager workshopManager = WorkshopManager.Instance;
        if (workshopManager == null)
        {
            SVDebugLog.SplunkLog("CraftingDialog.StartCrafting workshopManager=null", string.Empty, string.Empty);
            return;
        }

        ItemManager itemManager = ItemManager.Instance;

        if (itemManager == null)
        {
            SVDebugLog.SplunkLog("CraftingDialog.StartCrafting itemManager=null", string.Empty, string.Empty);
            return;
        }

        ProtoInventoryItem selectedItem = itemManager.GetItem(_selectedItem);
        if (selectedItem == null)
        {
            SVDebugLog.SplunkLog("CraftingDialog.StartCrafting selectedItem=null", string.Empty, string.Empty);
            return;
        }

        string locationId = _locationId;


        // An item with a crafting location override is crafted at that workshop's id; if that
        // workshop or the crafting manager is missing, nothing starts.
        if (!string.IsNullOrEmpty(selectedItem.craftingLocationOverride))
        {
            CraftingManager workshopCrafting = CraftingManager.Instance;
            WorkshopCollect workshop = WorkshopCollect.GetInstanceById(selectedItem.craftingLocationOverride);
            if (workshop == null || workshopCrafting == null)
            {
                return;
            }

            locationId = workshop.GetId();
        }

        // Job events fired during the manager call must not rebuild slots halfway, so rebuilding
        // is suspended until the single SetupQueueSlots at the end.
        _skipSlotUpdates = true;
        bool isInstaCraft = workshopManager.StartCrafting(locationId, _selectedItem, _selectedItemCount, _selectedItemSeconds, _recipe);

        // An instant craft is counted for StartRecipeAnimation, and the first current job of this
        // dialog's workshop is recorded so slot building skips it.
        if (isInstaCraft)
        {
            _instantlyFinishedRecipesAnimating++;
            _instantlyFinishedJobs.Add(_workshop.GetCurrentJobs().First());
        }

        _lastCraft[locationId] = _selectedItem;
        _toasterMissing = false;
        if (OnStartCrafting != null)
        {
            OnStartCrafting();
        }
        _skipSlotUpdates = false;
        SetupQueueSlots();
    }

    /// <summary>
    /// Plays the visual side of a started craft. An instant craft is collected at once; otherwise a
    /// recipe cell flies from the item's grid cell to the last used queue slot. Both need the item
    /// record.
    /// </summary>
    public void StartRecipeAnimation(string item)
    {
        ItemManager itemManager = ItemManager.Instance;
        if (itemManager == null)
        {
            SVDebugLog.SplunkLog("CraftingDialog.StartCrafting itemManager=null", string.Empty, string.Empty);
            return;
        }

        ProtoInventoryItem selectedItem = itemManager.GetItem(item);
        if (selectedItem == null)
        {
            SVDebugLog.SplunkLog("CraftingDialog.StartCrafting item=" + item + " selectedItem=null", string.Empty, string.Empty);
            return;
        }
        // The instant path undoes the counters raised for the animation. It replays the
        // fast-finish effect with a zero cost, collects the first current job and rebuilds the
        // slots.
        if (_instantlyFinishedRecipesAnimating > 0)
        {
            _animatingSlots--;
            _instantlyFinishedRecipesAnimating--;

            OnFastFinish(0, 0, 0);

            var job = _workshop.GetCurrentJobs().First();
            AutoCollect(job);
            SetupQueueSlots();

        }
        else
        {
            // The normal path expects a grid cell for the item and a slot at the last used index;
            // the recipe cell reports back through OnStartCraftingAnimationComplete.
            CraftingCell sourceCell = getCraftingCellForItem(item);
            int slotIndex = _workshop.GetLastUsedQueueSlotIndex();

            CraftingQueueSlotViewModel destination = getSlot(slotIndex);

            GameObject recipe = Instantiate(RecipePrefab, Vector3.zero, Quaternion.identity) as GameObject;

            recipe.transform.parent = this.transform;
            recipe.transform.position = sourceCell.transform.position;
            recipe.transform.localRotation = Quaternion.identity;
            recipe.transform.localScale = Vector3.one;

            CraftingRecipeCell recipeCell = recipe.GetComponent<CraftingRecipeCell>();
            recipeCell.Setup(selectedItem, this);

            recipeCell.FlyIn(destination.transform.position);
        }

        // Refreshes the requirement cells, keeping any that are still flying.
        RemoveOld();
    }

    /// <summary>
    /// Called when a recipe fly-in ends; releasing one held slot lets SetupQueueSlots show that
    /// job.
    /// </summary>
    public void OnStartCraftingAnimationComplete()
    {
        _animatingSlots--;
        SetupQueueSlots();
    }

    /// <summary>
    /// Ingredient cells still flying are kept so their animations finish. Destroy takes effect at
    /// the end of the frame, and SelectItem adds its new cells after the loop, so those are not
    /// caught by it.
    /// </summary>
    private void RemoveOld()
    {
        for (int i = 0; i < RequirementGrid.Length; ++i)
        {
            foreach (Transform child in RequirementGrid[i].transform)
            {
                CraftingIngredientCell cell = child.gameObject.GetComponent<CraftingIngredientCell>();
                if (cell == null || !cell.IsFlying)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        SelectItem(_selectedItem, false);
    }

    #region Drag
    /// <summary>
    /// Turning forced flow on locks the dialog in place: tap outside, scrolling, click-to-focus and
    /// the previous and next buttons are disabled. Turning it off re-enables all of these except
    /// tap outside, plus every slot collider.
    /// </summary>
    public bool IsForceFlow
    {
        get { return _forcedFlow; }
        set
        {
            _forcedFlow = value;

            if (_forcedFlow)
            {
                UIHelper.DisableTapOutside(this.gameObject);
                CraftPanel.GetComponent<UIScrollView>().enabled = false;
                SnappedPanel.ClickToFocus = false;
                PrevButton.GetComponent<Collider>().enabled = false;
                NextButton.GetComponent<Collider>().enabled = false;
            }
            else
            {
                CraftPanel.GetComponent<UIScrollView>().enabled = true;
                SnappedPanel.ClickToFocus = true;
                Collider[] slots = SlotsParent.GetComponentsInChildren<Collider>(true);
                foreach (Collider c in slots)
                {
                    c.enabled = true;
                }
                _slotsDirty = false;
                PrevButton.GetComponent<Collider>().enabled = true;
                NextButton.GetComponent<Collider>().enabled = true;
            }
        }
    }
    /// <summary>
    /// Sets forced flow without touching the previous and next buttons. disableClose decides
    /// whether tap outside is disabled. Turning it off only re-enables slot colliders; scrolling
    /// and click-to-focus are left as they are.
    /// </summary>
    public void SetForceFlow(bool value, bool disableClose = true)
    {
        _forcedFlow = value;

        if (_forcedFlow)
        {
            CraftPanel.GetComponent<UIScrollView>().enabled = false;
            SnappedPanel.ClickToFocus = false;
            if (disableClose)
            {
                UIHelper.DisableTapOutside(this.gameObject);
            }
        }
        else
        {
            Collider[] slots = SlotsParent.GetComponentsInChildren<Collider>(true);
            foreach (Collider c in slots)
            {
                c.enabled = true;
            }
            _slotsDirty = false;
        }
    }
    #endregion

    /// <summary>
    /// Binds the dialog to its parent workshop and builds the slots. The paging buttons call it
    /// again with another workshop after CleanupInitialize. It also reveals the pick that
    /// CleanupInitialize hid.
    /// </summary>
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        WorkshopCollect wc = parent as WorkshopCollect;
        if (wc != null)
        {
            Setup(wc);
        }
        else
        {
            // A parent that is not a WorkshopCollect cannot be shown, so the dialog GameObject is
            // destroyed.
            Destroy(this.gameObject);
        }

        SetupQueueSlots();

        FastFinish fastFinish = _workshop.GetComponent<FastFinish>();
        if (fastFinish.Pick != null)
        {
            fastFinish.Pick.ForceHidePick = false;
        }
    }

    /// <summary>
    /// Rebuilds the whole dialog for a workshop: it clears the old grid cells, subscribes the
    /// per-workshop handlers removed in CleanupInitialize, fills the grid, moves the camera,
    /// restores the last selection and sets up the help, paging and timer widgets.
    /// </summary>
    public void Setup(WorkshopCollect wc)
    {
        foreach (Transform child in CraftGrid.transform)
        {
            Destroy(child.gameObject);
        }

        _workshop = wc;

        RaiseCraftingViewDialog(_locationId);

        TormeVexNotifications.PanelSnapped += new TormeVexNotifications.PanelSnappedHandler(SnapCallback);
        TormeVexNotifications.ResourceChanged += new TormeVexNotifications.ResourceChangedHandler(ResourceChangedCallback);
        CraftingManager.CraftingIngredient += new CraftingManager.CraftingIngredientHandler(CraftingIngredientCallback);

        WorkshopManager workshopManager = WorkshopManager.Instance;
        if (workshopManager == null)
        {
            return;
        }

        ProtoWorkshop workshop = workshopManager.GetWorkshop(_locationId);
        if (workshop == null)
        {
            return;
        }

        ItemManager itemManager = ItemManager.Instance;
        if (itemManager == null)
        {
            return;
        }

        // get a list of all the items that are crafted somewhere, and then all the ones //that go
        // in this workshop
        List<string> items = itemManager.GetItemsByLocationOrLocationGroup(_locationId);

        // Event items go to the front of sorted, in reverse of the order they are met because each
        // is inserted at index 0. Other visible items are sorted into list. locked starts with the
        // sentinel level 999 so any lower level can replace it.
        List<ProtoInventoryItem> list = new List<ProtoInventoryItem>(0);
        List<ProtoInventoryItem> sorted = new List<ProtoInventoryItem>(0);
        KeyValuePair<int, ProtoInventoryItem> locked = new KeyValuePair<int, ProtoInventoryItem>(999, null);

        // sort by level
        foreach (string item in items)
        {
            // Items without a record are skipped.
            ProtoInventoryItem proto = itemManager.GetItem(item);
            if (proto == null)
            {
                continue;
            }

            SVLevelManager level = SVLevelManager.Instance;
            if (level != null)
            {
                // Items above the player's level are not listed, but the visible one with the
                // lowest required level is kept as a single locked entry. For example, with the
                // player at level 5 and hidden items at 7 and 9, only the level 7 item is
                // appended.
                int requiredLevelToShow = proto.craftingLevelUnlockOverride > 0 ? proto.craftingLevelUnlockOverride : proto.levelUnlock;
                if (requiredLevelToShow > level.Level)
                {
                    if (proto.IsVisibleInCrafting() && requiredLevelToShow < locked.Key)
                    {
                        locked = new KeyValuePair<int, ProtoInventoryItem>(requiredLevelToShow, proto);
                    }
                    continue;
                }
            }

            if (!proto.IsVisibleInCrafting())
            {
                continue;
            }

            if (string.IsNullOrEmpty(proto.forEventId))
            {
                list.Add(proto);
            }
            else
            {
                sorted.Insert(0, proto);
            }
        }

        // Orders regular items by crafting unlock level, then by itemIndex, so items with the same
        // level keep a fixed order.
        list.Sort((ProtoInventoryItem a, ProtoInventoryItem b) =>
        {
            int levelA = a.CraftingLevelUnlock();
            int levelB = b.CraftingLevelUnlock();

            if (levelA > levelB)
            {
                return 1;
            }
            else if (levelA < levelB)
            {
                return -1;
            }
            return a.itemIndex.CompareTo(b.itemIndex);
        });

        // Final order: event items, then regular items by level, then at most one locked item at
        // the end.
        sorted.AddRange(list);

        if (locked.Value != null)
        {
            sorted.Add(locked.Value);
        }

        for (int index = 0; index < sorted.Count; ++index)
        {
            GameObject instance = NGUITools.AddChild(CraftGrid, CraftPrefab);

            // The flag passed to each cell is true for cells after the first whose
            // "workshopId,itemId" key has no stored craft count; the first cell always gets false.
            bool hasBeenSeen = !WorkshopManager.Instance._lastCraftCount.ContainsKey(_workshop.GetId() + "," + sorted[index].id) && index > 0;

            CraftingCell cell = instance.GetComponent<CraftingCell>();
            cell.Setup(sorted[index], hasBeenSeen);
        }

        UIGrid g = CraftGrid.GetComponent<UIGrid>();
        // Repositioning after adding children lays the new cells out in the grid.
        g.Reposition();

        _toasterMissing = false;

        if (TitleLabel != null)
        {
            TitleLabel.text = workshop.GetItemName();
        }

        // Camera focus is the workshop position raised by CameraYOffset, at CameraDistance.
        DoobersFrom = _workshop != null ? _workshop.transform.position : Vector3.zero;

        SVRtsCameraController cc = Camera.main.GetComponent<SVRtsCameraController>();
        if (cc != null)
        {
            // The original distance is captured only on the first Setup, so paging does not
            // replace it with the dialog's own zoom.
            if (_oldCameraDistance == 0)
            {
                _oldCameraDistance = cc.GetPerspectiveDistance();
            }

            _oldCameraFocus = DoobersFrom + new Vector3(0.0f, CameraYOffset, 0.0f);
            cc.FocusAtLocation(_oldCameraFocus, CameraDistance, 1.0f, true);
        }

        // Scrolls to the item selected the last time this workshop was open in this session, if
        // any.
        if (_lastSelect.ContainsKey(_locationId))
        {
            GotoItem(_lastSelect[_locationId]);
        }

        if (HelpButton != null)
        {
            // The help button is shown only for the prize tent, found by GameObject name.
            HelpButton.gameObject.SetActive(IsPrizeTent());
        }
        if (TempHelpButton != null)
        {
            // Removing before adding keeps one click handler when Setup runs again on paging.
            TempHelpButton.Clicked -= OnHelpButtonClicked;
            TempHelpButton.Clicked += OnHelpButtonClicked;
        }
        if (IsPrizeTent())
        {
            HelpButton.Clicked -= OnHelpButtonClicked;
            HelpButton.Clicked += OnHelpButtonClicked;
            // The guide dialog opens only while the flag is 0, and setting the flag to 1 keeps it
            // from opening again.
            if (InventoryHelper.GetFlag("prizeTentFTUE") == 0)
            {
                SVUIManager.Instance.OpenDialogByName("PrizedTentInfoGuide");
                InventoryHelper.SetFlag("prizeTentFTUE", 1);
            }
            BackgroundPanel.SetActive(false);
            NameLabelLocked.color = Color.white;
            TimeLabelLocked.color = Color.white;
            ExtraLabelLocked.color = Color.white;
        }

        if (UpgradeHelpButton != null)
        {
            UpgradeHelpButton.gameObject.SetActive(false);
        }

        // With only one unlocked workshop, paging has nowhere to go, so both buttons lose their
        // colliders.
        WorkshopCollect[] allWc = WorkshopManager.Instance.GetWorkshopEntities();
        allWc = allWc.Where(val => val.QueryCurrentState != WorkshopCollectState.Locked).ToArray();
        if (allWc.Length == 1)
        {
            PrevButton.GetComponent<Collider>().enabled = false;
            NextButton.GetComponent<Collider>().enabled = false;
        }


        // A workshop with an art schedule shows the temporary group. The countdown shows only when
        // the schedule's end time is still ahead; for example, end 1000 and now 900 leave 100
        // seconds, so the timer is active.
        ArtSchedule schedule = ArtScheduleProtoData.GetArtScheduleForProtoDataObject(_workshop.gameObject);
        if (TempWorkshopGroup != null)
        {
            TempWorkshopGroup.SetActive(schedule != null);
        }

        if (ExpiringGroup != null)
        {
            isTimerActive = false;
            if (schedule != null)
            {
                long endTime = schedule.endTime;
                if (endTime > 0)
                {
                    long now = SVTime.CurrentUnix();
                    long time = endTime - now;
                    if (time > 0)
                    {
                        isTimerActive = true;
                        if (ExpiringTimerLabel != null)
                        {
                            ExpiringTimerLabel.Setup(endTime, false);
                        }
                    }
                }

            }
            ExpiringGroup.SetActive(isTimerActive);
            NotifyPropertyChanged("isTimerActive");
        }


    }

    /// <summary>
    /// Opens the info dialog named in the workshop's data.
    /// </summary>
    private void OnHelpButtonClicked(SVButtonCallDelegate dispatchingComponent)
    {
        SVUIManager.Instance.OpenDialogByName(_workshop.ProtoData.infoDialog);
    }

    /// <summary>
    /// Rebuilds the detail panel for an item. resetAnimation zeroes the held-back slots and
    /// rebuilds the slots first. Paths that must not disturb running fly-ins, such as job events,
    /// boosts and RemoveOld, pass false.
    /// </summary>
    public void SelectItem(string id, bool resetAnimation = true)
    {
        if (resetAnimation)
        {
            _animatingSlots = 0;
            SetupQueueSlots();
        }

        if (id != _selectedItem)
        {
            _lastAmounts = new Dictionary<string, int>();
            _selectedItem = id;
        }

        // A missing stored count is set to 1 and saved. A stored count above the workshop limit is
        // clamped: stored 8 with limit 5 becomes 5, and the previous amounts are dropped.
        if (!WorkshopManager.Instance._lastCraftCount.TryGetValue(_workshop.GetId() + "," + _selectedItem, out _selectedItemCount))
        {
            _selectedItemCount = 1;
            WorkshopManager.Instance._lastCraftCount[_workshop.GetId() + "," + _selectedItem] = _selectedItemCount;
        }
        else if (_selectedItemCount > _workshop.GetLimit())
        {
            _selectedItemCount = _workshop.GetLimit();
            _lastAmounts = new Dictionary<string, int>();
        }

        if (BuyoutPanel != null)
        {
            BuyoutPanel.SetActive(false);
        }

        // NOTE: this perhaps could be optimized - the 2 states of this mode are (a) 1 option selected (b) mutliple objects
        _showBuyout = false;

        // Everything below needs a bound workshop, the managers and an item with purchase costs;
        // otherwise the panel stays as it was apart from the hidden buyout panel.
        if (_workshop == null)
        {
            return;
        }

        WorkshopManager workshopManager = WorkshopManager.Instance;
        if (workshopManager == null)
        {
            return;
        }

        ProtoWorkshop workshop = workshopManager.GetWorkshop(_locationId);
        if (workshop == null)
        {
            return;
        }

        ItemManager itemManager = ItemManager.Instance;
        if (itemManager == null)
        {
            return;
        }

        ProtoInventoryItem item = itemManager.GetItem(id);
        if (item == null || item.purchaseCosts == null)
        {
            return;
        }

        ItemName = item.GetItemName();

        // Craft time grows per extra item by the level's time discount: 10 minutes, discount 0.8
        // and count 3 give 600 * (1 + 0.8 * 2) = 1560 seconds. Without level data the discount is
        // 1, so 1800.
        float srcTime = item.timeMinutes() * 60;
        // Level data is looked up by group name plus "," plus the current workshop level.
        ProtoWorkshopLevel data = PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshopLevel>(workshop.groupName + "," + _workshop.GetLevel());
        float timeDiscount = 1f;
        if (data != null)
        {
            timeDiscount = data.timeDiscount;
        }

        float time = srcTime * (1.0f + timeDiscount * (_selectedItemCount - 1));

        _selectedItemSeconds = (int)time;
        // The unboosted seconds are kept before the boost is applied, so views can show both and
        // IsFrenzyBoosted can compare.
        _selectedItemOriginalSeconds = _selectedItemSeconds;

        _selectedItemSeconds = BoostManager.ApplyBoost(_selectedItemSeconds, BoostModifierType.CraftingFrenzy, id);

        // The time label shows one of four texts, checked in order: unlock level, expression lock
        // text (custom text when the item has one), max inventory, or the formatted craft time.
        if (item.locked(true))
        {
            int requiredLevelToShow = item.craftingLevelUnlockOverride > 0 ? item.craftingLevelUnlockOverride : item.levelUnlock;
            TimeText = ZLoc.T2("Dialogs", "Crafting_UnlockLevel", "level", requiredLevelToShow);
            if (ExtraLabelLocked != null)
            {
                ExtraLabelLocked.text = ZLoc.T2("Dialogs", "Crafting_UnlockLevel", "level", requiredLevelToShow);
            }
        }
        else if (item.expressionLocked())
        {
            string expressionText = "CastleKeepCard_Locked";
            if (!string.IsNullOrEmpty(item.customUnlockText))
            {
                expressionText = item.customUnlockText;
            }
            TimeText = ZLoc.T("Dialogs", expressionText);
            if (ExtraLabelLocked != null)
            {
                ExtraLabelLocked.text = ZLoc.T("Dialogs", expressionText);
            }
        }
        else if (AtMaxItemCount(item))
        {
            TimeText = ZLoc.T2("Dialogs", "Crafting_MaxInventory");
            if (ExtraLabelLocked != null)
            {
                ExtraLabelLocked.text = ZLoc.T2("Dialogs", "Crafting_MaxInventory");
            }
        }
        else
        {
            TimeText = SVTime.SecondsAsFormattedString(_selectedItemSeconds, 2, "dhms%");
            if (ExtraLabel != null)
            {
                ExtraLabel.text = string.Empty;
            }
            if (ExtraLabelLocked != null)
            {
                ExtraLabelLocked.text = string.Empty;
            }
        }

        // where to place group of requirements
        _ingredients = new Dictionary<string, int>();
        // The layout is chosen by ingredient count: 3 ingredients use group 2, no ingredients use
        // 0, and more ingredients than groups use the last group. Every other group is moved
        // off-screen.
        int ownerGroupIndex = item.purchaseCosts.Length - 1;
        if (ownerGroupIndex < 0)
        {
            ownerGroupIndex = 0;
        }
        if (ownerGroupIndex >= IngredientGroups.Length)
        {
            ownerGroupIndex = IngredientGroups.Length - 1;
        }

        for (int i = 0; i < IngredientGroups.Length; ++i)
        {
            Vector3 pos = IngredientGroups[i].transform.localPosition;
            pos.x = i == ownerGroupIndex ? 0f : -10000f;
            IngredientGroups[i].transform.localPosition = pos;
        }

        // gather positions of placeholders
        List<Vector3> ingredientSlotPositions = new List<Vector3>(0);
        // Placeholder positions come from the sprite siblings of the chosen requirement grid,
        // sorted from highest to lowest y, so ingredient N goes to the Nth highest placeholder.
        if (RequirementGrid.Length > ownerGroupIndex)
        {
            foreach (Transform child in RequirementGrid[ownerGroupIndex].transform.parent)
            {
                UISprite sprite = child.GetComponent<UISprite>();
                if (sprite == null)
                {
                    continue;
                }
                ingredientSlotPositions.Add(child.position);
            }

            // Sort highest to lowest so that we draw lower ingredient slots on top of higher ones.
            ingredientSlotPositions.Sort((Vector3 a, Vector3 b) =>
            {
                return b.y.CompareTo(a.y);
            });
        }

        float ingredientDiscount = 1f;

        if (data != null)
        {
            ingredientDiscount = data.ingredientDiscount;
        }

        // next, populate the grid of required items with placeholders
        int count = 0;
        // Each ingredient's amount is base * modifier * count, truncated to an int; the result
        // goes into _recipe, and into _ingredients when the ingredient has a record.
        _recipe = new Dictionary<string, int>();
        foreach (KeyValuePair<string, int> kvp in item.purchaseCosts)
        {
            string key = kvp.Key;
            // If we have multiple of the crafted item, decrease the amount of materials required
            // by the ingredient discount for each crafted item over quantity 1
            float modifier = Mathf.Clamp(1f - ((1f - ingredientDiscount) * (_selectedItemCount - 1)), 0f, 1f);
            // The modifier is 1 - (1 - ingredientDiscount) * (count - 1), clamped to 0..1. With
            // discount 0.9, count 3 and base 5: modifier 0.8, so 5 * 0.8 * 3 = 12. With discount
            // 0.5 and count 4 the modifier clamps to 0, giving 0.
            float src = kvp.Value * modifier * _selectedItemCount;
            int val = (int)src;
            int last;
            // The previous amount, 0 when absent, is read before being overwritten, so the
            // requirement cell gets both values.
            _lastAmounts.TryGetValue(_workshop.GetId() + "," + key, out last);
            _lastAmounts[_workshop.GetId() + "," + key] = val;

            _recipe[key] = val;

            ProtoInventoryItem i = itemManager.GetItem(key);
            if (i == null)
            {
                continue;
            }

            GameObject child;
            CraftingRequirementCell req = null;
            if (RequirementGrid.Length > ownerGroupIndex)
            {
                child = Instantiate(RequirementPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                child.transform.parent = RequirementGrid[ownerGroupIndex].transform;
                // Indexing by count requires at least as many sprite placeholders as ingredients
                // with records in the chosen group.
                child.transform.position = ingredientSlotPositions[count];
                child.transform.localRotation = Quaternion.identity;
                child.transform.localScale = Vector3.one;

                req = child.GetComponent<CraftingRequirementCell>();
                // The requirement cell and the ingredient cell share a placeholder position, and
                // the ingredient cell holds a reference to its requirement cell.
                req.Setup(i, val, last, this);

                child = Instantiate(IngredientPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                child.transform.parent = RequirementGrid[ownerGroupIndex].transform;
                child.transform.position = ingredientSlotPositions[count];
                child.transform.localRotation = Quaternion.identity;
                child.transform.localScale = Vector3.one;

                CraftingIngredientCell stuff = child.GetComponent<CraftingIngredientCell>();
                stuff.Setup(i, val, _locationId, req, this, item);

                // Any requirement whose amount falls short of the needed value marks the
                // buy-through as needed.
                if (req.Amount < val && !BuyoutPanel.activeSelf)
                {
                    _showBuyout = true;
                }
            }

            _ingredients[key] = val;
            count += 1;
        }

        // The buy-through panel appears only for craftable items that are short of ingredients,
        // and never in the prize tent.
        if (!item.locked(true) && !item.expressionLocked() && !AtMaxItemCount(item) && _showBuyout && !IsPrizeTent())
        {
            ShowBuythroughPanel();
        }

        if (Upsell)
        {
            ConfigureBuyout();
        }
        else
        {
            _toasterMissing = false;
        }

        bool hideUpgrade = item.hideUpgradePanel && !item.expressionLocked() && !AtMaxItemCount(item);

        bool showBasic = !hideUpgrade && !_forcedFlow && !item.locked(true) && !item.expressionLocked() && !AtMaxItemCount(item);

        // No longer using the upgrade panel in this view
        showBasic = true;

        // Because showBasic was just forced to true, LockedGroup is hidden for every item here.
        bool showLocked = !showBasic;

        if (BasicGroup != null)
        {
            BasicGroup.gameObject.SetActive(showBasic);
        }

        if (LockedGroup != null)
        {
            LockedGroup.gameObject.SetActive(showLocked);
        }

        if (LeftHeaderLabel != null && RightHeaderLabel != null)
        {
            LeftHeaderLabel.text = ZLoc.T("Dialogs", "Crafting_Materials");
            RightHeaderLabel.text = IsPrizeTent() ? ZLoc.T("Dialogs", "CraftingHeader_Right") : ZLoc.T("Dialogs", "Crafting_Recipe");
        }

        // For items that hide the upgrade panel and are still craftable, the time moves to the
        // locked extra label unless the item hides its timer.
        if (hideUpgrade && !item.locked(true) && !item.expressionLocked() && !AtMaxItemCount(item) && ExtraLabelLocked != null)
        {
            // if you're hiding the upgrade panel, you probably don't want a timer in this location
            ExtraLabelLocked.text = item.hideTimer ? string.Empty : TimeText;
        }

        // message telling analytics what the user selected
        if (OnCraftingCellSelected != null)
        {
            // Raised with the item id on every SelectItem call that gets this far, including
            // re-selections of the same item.
            OnCraftingCellSelected(item.id);
        }

        // Notifies views that the held count, boost state and both craft times may have changed.
        NotifyPropertyChanged("QuantityText");
        NotifyPropertyChanged("IsFrenzyBoosted");
        NotifyPropertyChanged("TimeToCraft");
        NotifyPropertyChanged("OriginalTimeToCraft");
    }

    /// <summary>
    /// Only stores the flag during forced flow; Update applies it to ingredient colliders each
    /// frame. Outside forced flow the call does nothing.
    /// </summary>
    public void SetIngredientSlotsEnabled(bool shouldEnable)
    {
        if (_forcedFlow)
        {
            _forcedFlowEnableIngredients = shouldEnable;
        }
    }

    /// <summary>
    /// Disables every active collider under BasicGroup, not only the queue slots.
    /// </summary>
    public void DisableQueueSlots()
    {
        Collider[] queueSlots = BasicGroup.GetComponentsInChildren<Collider>();
        foreach (Collider child in queueSlots)
        {
            child.enabled = false;
        }
    }

    private bool IsPrizeTent()
    {
        // Identifies the prize tent by the workshop's GameObject name.
        return (_workshop != null && _workshop.name == "CountyFair_01");
    }

    /// <summary>
    /// Returns the grid child closest to a world point, measured as the squared length of the point
    /// in each child's local space, so child scale affects the result. It returns null when the
    /// grid is empty.
    /// </summary>
    private Transform PickPoint(Vector3 worldPos)
    {
        float best = -1f;
        Transform bestPick = null;
        foreach (Transform child in CraftGrid.transform)
        {
            Vector3 local = child.InverseTransformPoint(worldPos);
            float dist = Vector3.Dot(local, local);
            if (dist < best || best < 0f)
            {
                best = dist;
                bestPick = child;
            }
        }
        return bestPick;
    }

    public void PlaceArrow(float y)
    {
        hintArrow.transform.position = new Vector3(hintArrow.transform.position.x, y, hintArrow.transform.position.z);
    }

    /// <summary>
    /// Counts every job at this location that makes the item, whatever its state, and adds the
    /// currency and doober counts. For example, 3 owned, 1 doober and 1 queued against a max of 5
    /// gives true.
    /// </summary>
    public bool AtMaxItemCount(ProtoInventoryItem item)
    {
        int queuedCount = 0;
        List<CraftingJob> jobs = CraftingManager.Instance.GetJobsByName(_locationId);
        if (jobs != null)
        {
            for (int i = 0; i < jobs.Count; ++i)
            {
                CraftingJob job = jobs[i];
                if (job.RewardName == item.id)
                {
                    queuedCount++;
                }
            }
        }

        return InventoryHelper.Currency.GetCount(item.id) + InventoryHelper.Doobers.GetCount(item.id) + queuedCount >= InventoryHelper.Currency.GetMaxValue(item.id);
    }

    /// <summary>
    /// Pressing an ingredient raises the start-hold event and shows the arrow at once. Release
    /// keeps it for whatever is left of one second.
    /// </summary>
    public void OnIngredientPress(bool pressed)
    {
        if (pressed)
        {
            CraftingDialogResourceStartHold(this);
            arrowHeld = true;
            arrowTime = 0;
            heldTime = 0;
        }
        else if (arrowHeld)
        {
            arrowHeld = false;
            arrowTime = Mathf.Max(1f - heldTime, 0f);
        }
    }

    /// <summary>
    /// Ignored during forced flow. A press shows the arrow only when it lands nearest to the
    /// selected item's grid cell; a release uses the same one-second rule as ingredient presses.
    /// </summary>
    private void OnPress(bool pressed)
    {
        if (IsForceFlow)
        {
            return;
        }

        if (pressed)
        {
            Vector3 hitPoint = UICamera.lastHit.point;
            Transform pick = PickPoint(hitPoint);
            if (pick != null)
            {
                CraftingCell cell = pick.GetComponent<CraftingCell>();
                if (cell != null && cell.ItemId == _selectedItem)
                {
                    PlaceArrow(0f);
                    arrowHeld = true;
                    arrowTime = 0;
                    heldTime = 0;
                }
            }
        }
        else if (arrowHeld)
        {
            arrowHeld = false;
            arrowTime = Mathf.Max(1f - heldTime, 0f);
        }
    }

    public void TryFastFinish()
    {
        FastFinish ff = _workshop.GetComponent<FastFinish>();
        FastFinishParams ffParams = _workshop.GetFastFinishParams;
        // While a frenzy boost is active, the finish cost is overridden with the frenzy price;
        // otherwise 0 is passed as the override.
        ffParams.FinishCostOverride = IsFrenzyBoosted ? FastFinish.GetFrenzyBoostFastFinishCost() : 0;
        ff.Setup(ffParams);
        // The slots are rebuilt right after the headless finish so views reflect the finished job.
        ff.PerformHeadlessFastFinish();
        SetupQueueSlots();
    }

    /// <summary>
    /// Same flow as TryFastFinish but without the cost override, using the elbow grease path.
    /// </summary>
    public void TrySocialFastFinish()
    {
        FastFinish ff = _workshop.GetComponent<FastFinish>();
        ff.Setup(_workshop.GetFastFinishParams);
        ff.PerformHeadlessElbowGrease();
        SetupQueueSlots();
    }
    #endregion

    public CraftingQueueSlotModel[] queueSlotModels
    {
        get
        {
            // Reading the models tells Update that slot views may have been rebuilt, so it can
            // disable their colliders in forced flow.
            _slotsDirty = true;
            return _queueSlotModels;
        }
    }

    public string queueTopSlotRecipeName
    {
        get
        {
            // Name of the first working job's item at this location; empty when none is working or
            // its record is missing.
            List<CraftingJob> jobs = CraftingManager.Instance.GetJobsByNameAndStates(_locationId, new[] { CraftingJobState.Working });
            if (jobs != null && jobs.Count > 0)
            {
                CraftingJob job = jobs[0];
                ProtoInventoryItem item = ItemManager.Instance.GetItem(job.RewardName);
                if (item != null)
                {
                    return item.GetItemName();
                }
            }
            return string.Empty;
        }
    }

    private string _itemName;

    public string ItemName
    {
        get
        {
            return _itemName;
        }

        // Mirrors the name into the locked label too. Only NameLabel is null-checked, so both
        // labels must be assigned together.
        set
        {
            _itemName = value;
            if (NameLabel != null)
            {
                NameLabel.text = _itemName;
                NameLabelLocked.text = _itemName;
            }
        }
    }


    private string _time;

    public string TimeText
    {
        get
        {
            return _time;
        }

        // Same mirroring as ItemName, guarded only by TimeLabel.
        set
        {
            _time = value;
            if (TimeLabel != null)
            {
                TimeLabel.text = _time;
                TimeLabelLocked.text = _time;
            }
        }
    }

    // QuantityText is the amount of materials the player currently has
    public string QuantityText
    {
        // Count of the selected item from FarmStorageManager; empty while nothing is selected.
        get
        {
            if (_selectedItem != null)
            {
                return FarmStorageManager.Instance.GetItemCount(_selectedItem).ToString();
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public int TimeToCraft
    {
        get
        {
            return _selectedItemSeconds;
        }
    }

    public int OriginalTimeToCraft
    {
        get
        {
            return _selectedItemOriginalSeconds;
        }
    }

    /// <summary>
    /// True when any active boost config targets this workshop's data and uses the TIMER effect.
    /// </summary>
    public bool IsWorkshopFrenzyBoosted
    {
        get
        {
            List<BoostConfig> configs = DynamicBoostManager.Instance.GetAllActiveBoostConfigs();
            foreach (BoostConfig config in configs)
            {
                if (config != null && DataHelpers.DoesTarget(config.Data, Workshop.ProtoData.id))
                {
                    if (config.Data.vfxType == ProtoBoostConfig.VFX_TYPE.TIMER)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Adds two conditions to the workshop check: an item must be selected, and its boosted seconds
    /// must be below the item's creationTimeSeconds.
    /// </summary>
    public bool IsFrenzyBoosted
    {
        get
        {
            if (_selectedItem == null)
            {
                return false;
            }

            List<BoostConfig> configs = DynamicBoostManager.Instance.GetAllActiveBoostConfigs();
            foreach (BoostConfig config in configs)
            {
                if (config != null && DataHelpers.DoesTarget(config.Data, Workshop.ProtoData.id))
                {
                    if (config.Data.vfxType == ProtoBoostConfig.VFX_TYPE.TIMER)
                    {
                        ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_selectedItem);
                        if (_selectedItemSeconds < item.creationTimeSeconds)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// A zero-cost finish restarts the effect by deactivating and reactivating it. When the
    /// selected item is "elbowgrease", it is re-selected without resetting animations.
    /// </summary>
    private void OnFastFinish(int remainingSeconds, int totalSeconds, int finishCost)
    {
        if (quicksandVfx != null && finishCost == 0)
        {
            quicksandVfx.SetActive(false);
            quicksandVfx.SetActive(true);
        }

        if (_selectedItem == "elbowgrease" && finishCost == 0)
        {
            SelectItem(_selectedItem, false);
        }
    }

    /// <summary>
    /// Shows the tooltip on one slot and hides it on every other slot under the dialog.
    /// </summary>
    public void ShowQueueSlotTooltip(CraftingQueueSlotViewModel tooltipSlot)
    {
        tooltipSlot.ShowTooltip();

        CraftingQueueSlotViewModel[] allQueueSlots = this.GetComponentsInChildren<CraftingQueueSlotViewModel>();
        foreach (CraftingQueueSlotViewModel queueSlot in allQueueSlots)
        {
            if (queueSlot != tooltipSlot)
            {
                queueSlot.HideTooltip();
            }
        }
    }

    /// <summary>
    /// Marks the newest slot as just added, then refreshes the panel without resetting animations
    /// and rebuilds the slots.
    /// </summary>
    public void OnCraftingJobAdded(CraftingJob job)
    {
        _craftJustAdded = true;
        SelectItem(_selectedItem, false);
        SetupQueueSlots();
    }

    public void OnCraftingJobStarted(CraftingJob job)
    {
        SetupQueueSlots();
    }

    public void OnCraftingJobReadyToCollect(CraftingJob job)
    {
        // Collects only jobs of this workshop, and only while no instant craft is waiting, because
        // StartRecipeAnimation collects those.
        if (_instantlyFinishedRecipesAnimating <= 0 && job.WorkshopName == _workshop.GetId())
        {
            AutoCollect(job);
            SetupQueueSlots();
        }
    }

    // Sucks up resources
    private void AutoCollect(CraftingJob job)
    {
        // Nothing is collected while an FTUE is active.
        if(FTUEManager.IsFTUEActive())
        {
            return;
        }

        if (job != null && job.State == CraftingJobState.Done)
        {
            // Doobers fly from the slot showing the job when one is found, otherwise from 10 units
            // in front of the UI camera.
            bool done = false;
            // Try to find the job in our cp. If it's there, fly from that position
            CraftingQueueSlotViewModel[] allQueueSlots = this.GetComponentsInChildren<CraftingQueueSlotViewModel>();
            foreach (CraftingQueueSlotViewModel queueSlot in allQueueSlots)
            {
                if (queueSlot.Model != null && queueSlot.Model.job == job)
                {
                    StartCoroutine(FinishCraftJob(job, queueSlot.transform.position));
                    done = true;
                    break;
                }
            }

            // If the job isn't here, just do this
            if (!done)
            {
                StartCoroutine(FinishCraftJob(job, UICamera.mainCamera.transform.position + new Vector3(0f, 0f, 10f)));
            }
        }
    }

    private IEnumerator FinishCraftJob(CraftingJob job, Vector3 dooberPosition)
    {
        // Wait one frame. This sillyness is because the job list event gets destructive since the c# CraftingManager gets torn down during the
        // event. Normally you'd only want to finish a job through the UI, but these jobs are near-instant, so it's fine.
        yield return new WaitForEndOfFrame();

        // The state is checked again after the frame wait, so a job collected elsewhere in the
        // meantime is not finished twice.
        if (job.State == CraftingJobState.Done)
        {
            _workshop.FinishCraftJob(job, false, false, dooberPosition);
        }
    }

    /// <summary>
    /// An upgrade can add a slot or remove the purchase slot, so the slot models are rebuilt.
    /// </summary>
    public void OnWorkshopUpgraded(WorkshopCollect workshop)
    {
        SetupQueueSlots();
    }

    public void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        // Only changes to the selected item refresh the held-count text.
        if (itemName == _selectedItem)
        {
            NotifyPropertyChanged("QuantityText");
        }
    }

    /// <summary>
    /// Moves to the unlocked workshop on the left, ordered by transform position, wrapping from the
    /// first to the last. A workshop not in the list gives index -1, which also wraps to the last.
    /// CleanupInitialize runs before Initialize so handlers are not doubled.
    /// </summary>
    public void OnPreviousCraftingBuildingButtonClicked()
    {
        WorkshopCollect prevWorkshop = _workshop;

        WorkshopCollect[] allWc = WorkshopManager.Instance.GetWorkshopEntities();
        allWc = allWc.Where(val => val.QueryCurrentState != WorkshopCollectState.Locked).ToArray();
        Array.Sort(allWc, ComponentToTransformLeftRightSorter.Compare);
        int index = Array.IndexOf(allWc, _workshop);

        if (index > 0)
        {
            prevWorkshop = allWc[index - 1];
        }
        else
        {
            prevWorkshop = allWc[allWc.Length - 1];
        }

        CleanupInitialize();
        Initialize(prevWorkshop);
    }

    /// <summary>
    /// Moves to the next unlocked workshop, wrapping from the last to the first. A workshop not in
    /// the list gives index -1 and picks the first.
    /// </summary>
    public void OnNextCraftingBuildingButtonClicked()
    {
        WorkshopCollect nextWorkshop = _workshop;

        WorkshopCollect[] allWc = WorkshopManager.Instance.GetWorkshopEntities();
        allWc = allWc.Where(val => val.QueryCurrentState != WorkshopCollectState.Locked).ToArray();
        Array.Sort(allWc, ComponentToTransformLeftRightSorter.Compare);
        int index = Array.IndexOf(allWc, _workshop);

        if (index < allWc.Length - 1)
        {
            nextWorkshop = allWc[index + 1];
        }
        else
        {
            nextWorkshop = allWc[0];
        }
        
        CleanupInitialize();
        Initialize(nextWorkshop);
    }

    /// <summary>
    /// An expiring boost changes the boosted craft time, so the panel is rebuilt without resetting
    /// animations.
    /// </summary>
    private void BoostManager_OnBoostExpired(Boost obj)
    {
        SelectItem(_selectedItem, false);
    }

    /// <summary>
    /// A new boost can shorten the craft time, so the selection is rebuilt the same way.
    /// </summary>
    private void BoostManager_OnBoostActivated(Boost obj)
    {
        SelectItem(_selectedItem, false);
    }
}
