/*
 * Runs a timed merchant on a scene object through the string states "locked", "active" and "wait".
 * Each state's start is stored as a Unix-seconds timestamp, and durations come from the merchant
 * proto. Setup starts a coroutine that calls CheckAndSetState once per second, outside visit mode.
 * Taps go through OnTouch to OpenMerchantDialog, which opens the order, wait or locked dialog.
 * Finishing every order raises the counters and difficulty, then focuses the camera, whose
 * callback shows the reward dialog; closing that dialog calls DismissMerchant, which puts the
 * merchant back into wait. Each SetState call saves the user blob and reschedules the local
 * notification, and active FTUE quests shorten the timers and fix the reward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Legacy.Wellezo.Dravalin.ZLocalization;


/// <summary>
/// Registers itself for user-blob persistence in Awake, so GetBlobDataToSave and
/// RestoreFromBlobData carry the state across sessions.
/// </summary>
public class LighthouseMerchantBehavior : SVTouchBehavior, IUserBlobCallbacks2 {
	
	/// <summary>
	/// Used as the stat category, as the land-expansion id looked up in OnTouch, and as the title
	/// key of the locked dialog.
	/// </summary>
	private const string StatName = "lighthouse";
	
	// this is the lighthouse merchant
	public UnityEngine.GameObject MarinerPrefab;

	/// <summary>
	/// Starts at 0 in Awake, is restored from the blob, and rises by one each time
	/// OrderCompleteCallback reaches the proto's threshold for the current level.
	/// </summary>
	public int merchantLevel
	{
		get;
		private set;
	}
	
	public int TotalOrdersCompleted
	{
		get
		{
			return _totalOrdersCompleted;
		}
	}

	// whether the camera is focused and touch are enabled
	private bool _isActive = true;
	
	// set while the player's rewards are pending, until the merchant is dismissed
	private bool _pendingRewardCollect = false;

	private string _merchantId;
	/// <summary>
	/// Holds "locked", "wait" or "active", always compared as string literals; it is null until
	/// Setup runs.
	/// </summary>
	private string _merchantState;
	/// <summary>
	/// In active it marks when the offer window began and is pushed forward by extensions; in wait
	/// it is pulled back by any overrun, so the wait is measured from the moment the active window
	/// expired.
	/// </summary>
	private long _merchantTimestamp;
	private MerchantManager _merchantManager;
	private ProtoMerchant _merchantData;

	private int _totalOrdersCompleted = 0; // total lifetime merchants completed
	/// <summary>
	/// Indexed by merchantLevel - 1, so only levels 1 to 5 grant a milestone and an achievement
	/// flag.
	/// </summary>
	private string[] levelPPMap = {"MakeItRainPin_01", "AllMinePin_01", "GoneFishingPin_01", "LuckyAnimalsPin_01", "AncientMarinerPin_01"};
	
	/// <summary>
	/// Set once the order dialog has actually opened; if the active window then expires with it
	/// still set, the order is recorded as failed.
	/// </summary>
	private bool viewedOrder = false;
	/// <summary>
	/// Persisted, and cleared whenever an order or a whole set of orders is completed.
	/// </summary>
	private bool skipped = false;
	/// <summary>
	/// Once set, the order dialog is offered an extension duration of 0; it is cleared when new
	/// offers arrive or the wait state begins.
	/// </summary>
	private bool extended = false;

	//Store origine distance view to restore in complete dialog
	private float _oldCameraDistance;
	
	private static LighthouseMerchantBehavior _instance = null;
	
	/// <summary>
	/// The getter looks up the object named "Lighthouse_01" on first use. The setter keeps only the
	/// first non-null value, and null clears it.
	/// </summary>
	public static LighthouseMerchantBehavior Instance
	{
		get
		{
			if (_instance == null) {
				GameObject goTemple = GameActionUtils.FindObjectByName("Lighthouse_01");
				if (goTemple!= null) {
					var component = goTemple.GetComponent<LighthouseMerchantBehavior>();
					if (component != null) {
						_instance = component;
					}
				}
			}
			return _instance;
		}
		set
		{
			if (value == null) {
				_instance = null;
			}
			else if (_instance == null) {
				_instance = value;
			}
		}
	}

	/// <summary>
	/// Registers for the blob before Setup so that later restores reach this component; Setup runs
	/// only when an SVDataScript supplies the proto instance name.
	/// </summary>
	public void Awake()
	{
		merchantLevel = 0;

		// Register for User Blob
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		
		SVDataScript dataScript = GetComponent<SVDataScript>();
		if (dataScript != null)
		{
			string protoInstanceName = dataScript.ProtoInstanceName;
			Setup(protoInstanceName);
		}

		// Only an exact LighthouseMerchantBehavior claims the singleton, not a subclass.
		if (GetType() == typeof(LighthouseMerchantBehavior)) {
			Instance = this;
		}
	}

	public bool IsLighthouseMerchantOpen() {
		// Any other value, including null before Setup, counts as open.
		return _merchantState != "locked" && _merchantState != "wait";
	}
	
	/// <summary>
	/// An expression hook that reports open when no lighthouse instance is found.
	/// </summary>
	public static object IsLighthouseMerchantOpen(ProtoExpressionEvalContext evalContext, object[] args) {
		ProtoExpression.CheckArgCount("IsLighthouseMerchantOpen", args);
				if (Instance != null) {
					return Instance.IsLighthouseMerchantOpen();
				}
		return true; //default to true if lighthouse is not active
	}
	
	/// <summary>
	/// Forces "locked" and hides the mariner instantly, then lets CheckAndUnlock move straight to
	/// active if the merchant is already unlocked.
	/// </summary>
	public void Setup(string id)
	{
		_merchantId = id;
		_merchantManager = MerchantManager.Instance;
		_merchantData = _merchantManager.GetMerchant(_merchantId);

		_merchantState = "locked";
		PlayMarinerOutro(true);

		CheckAndUnlock();

		StartCoroutine(PeriodicUpdate());
	}
	
	/// <summary>
	/// Loops for as long as the component runs; the check is skipped in visit mode, but the
	/// one-second wait still applies.
	/// </summary>
	private IEnumerator PeriodicUpdate()
	{
		while (true) {
			if (!SVGameManager.VisitMode) {
				CheckAndSetState();
			}
			yield return new WaitForSeconds(1.0f);
		}
	}

	private void Start()
	{
		// The dialog event is static, so it is removed in OnDestroy so that it no longer holds a
		// destroyed component.
		LighthouseMerchantDialog.OnLighthouseMerchantOrderComplete += SingleOrderCompleteCallback;
	}

	private void OnDestroy()
	{
		LighthouseMerchantDialog.OnLighthouseMerchantOrderComplete -= SingleOrderCompleteCallback;
	}

	/// <summary>
	/// Acts only from "locked"; the unlock stats are tracked only while an FTUE quest is active.
	/// </summary>
	private void CheckAndUnlock()
	{
		if (_merchantState == "locked" && TreasureHuntingManager.isMerchantUnlocked()) 
		{
			if(IsFtueActive())
			{
				StatManager.Instance.TrackMilestone("Lighthouse_Unlocked", string.Empty);
				StatManager.Instance.TrackCount("game_actions", StatName, "unlock", string.Empty, 1);
			}
			SetState("active");
			PlayMarinerIntro();
		}
	}

	public static object GetMerchantLevel(ProtoExpressionEvalContext evalContext, object[] args)
	{
		// Falls back to level 0 if no lighthouse instance exists, like the open-state expression.
		if (Instance == null) {
			return 0;
		}
		return Instance.merchantLevel;
	}

	/**************************************
	 * START PERSISTENCE
	 **************************************/
	
	// save our state data
	public BlobSaveDictionary GetBlobDataToSave()
	{

		return new BlobSaveDictionary()
		{
			{ "state", _merchantState},
			{ "level", merchantLevel},
			{ "totalOrders", _totalOrdersCompleted},
			{ "timestamp", _merchantTimestamp},
			{ "skipped", skipped ? "true" :"false"},
			{ "extended", extended ? "true" :"false"},
			{ "viewedOrder", viewedOrder ? "true" :"false"},
		};
	}
	
	// restore our state data
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// Each key falls back to the current value, so an older blob missing a key keeps the
		// default.
		_merchantState = membersAndValues.GetOrDefault("state", _merchantState);
		merchantLevel = membersAndValues.GetOrDefault("level", merchantLevel);
		_totalOrdersCompleted = membersAndValues.GetOrDefault("totalOrders", _totalOrdersCompleted);
		_merchantTimestamp = membersAndValues.GetOrDefault("timestamp", _merchantTimestamp);
		skipped = membersAndValues.GetOrDefault("skipped", skipped);
		extended = membersAndValues.GetOrDefault("extended", extended);
		viewedOrder = membersAndValues.GetOrDefault("viewedOrder", viewedOrder);

		// set our mariner based on the state
		if (_merchantState == "locked") {
			// A restored locked merchant may unlock at once if the conditions were met meanwhile.
			CheckAndUnlock();
		}
		else if (_merchantState == "wait") {
			// Hides the mariner without the outro animation, because the wait began before this
			// session.
			PlayMarinerOutro(true);
		}
		else if (_merchantState == "active") {
			PlayMarinerIntro();
			// During the FTUE with no completed orders, the active window restarts from now.
			if(IsFtueActive() && _totalOrdersCompleted == 0)
			{
				_merchantTimestamp = SVTime.CurrentUnix();
			}
		}

		// Make sure our notification is set correctly
		UpdateLocalNotification();
	}
	/**************************************
	 * END PERSISTENCE
	 **************************************/

	protected int ActiveSeconds
	{
		get
		{
			return GameHelper.GetDurationOrOverride(_merchantData.activeSeconds);
		}
	}
	
	protected int WaitSeconds
	{
		get
		{
			int valWaitSeconds = GameHelper.GetDurationOrOverride(_merchantData.waitSeconds);

			return valWaitSeconds;
		}
	}

	/// <summary>
	/// Returns true when the state changed. Worked example with active 600 s, wait 300 s, start T
	/// and now T+700: remaining is -100, which is below 300, so the state goes to wait, and the
	/// timestamp becomes T+700-100 = T+600. At T+950 instead, the overrun is 350 ≥ 300, so new
	/// offers are fetched and active starts again.
	/// </summary>
	private bool CheckAndSetState()
	{
		if (_merchantState == "locked") {
			CheckAndUnlock();
		}
		else if (_merchantState == "wait") {
			// A strict comparison, so the wait ends only once elapsed exceeds WaitSeconds.
			if (WaitSeconds < SVTime.CurrentUnix() - _merchantTimestamp) {
				SetState("active");
				PlayMarinerIntro();
				return true;
			}
		}
		else if (_merchantState == "active") {
			Int64 elapsedTimeSeconds = (SVTime.CurrentUnix() - _merchantTimestamp);
			
			long activeSeconds = ActiveSeconds;
			var remainingSeconds = activeSeconds - elapsedTimeSeconds;

			// Check to see if the merchant should expire
			if(remainingSeconds < 0) {
				if(-remainingSeconds >= WaitSeconds) {
					// Merchant has disappeared for the wait pediod - now come back with new orders
					if(_merchantManager != null)
						_merchantManager.GetNewLighthouseOffers(_merchantId);
					viewedOrder = false;
					extended = false;
					SetState("active");
					PlayMarinerIntro();
					return true;
				}
				else {
					if (viewedOrder) {
						// This order is a fail 
						viewedOrder = false;
						// CompleteOfferCount returns -1 with no offers, so it counts as a fail
						// only when at least one offer was completed.
						RecordSkipOrFailOrder(CompleteOfferCount () > 0);
					}
					SetState("wait");
					PlayMarinerOutro(false);
					// Applied after SetState has set the timestamp, including the FTUE value.
					_merchantTimestamp -= -remainingSeconds; // move our start timer back to account for the overrun
					return true;
				}
			}
		}
		
		return false;
	}

	private void SetState(string state)
	{
		_merchantState = state;
		_merchantTimestamp = SVTime.CurrentUnix();
		
		if (state == "wait") {
			// since the time it takes to get a new merchant could be substantial, we're going to prep
			// ahead of it returning
			_merchantManager.GetNewLighthouseOffers(_merchantId);
			extended = false;
			if(IsFtueActive())
			{
				// Example: with WaitSeconds 300 and now N, the timestamp becomes N-270, so the
				// check (300 < elapsed) passes about 30 seconds later.
				_merchantTimestamp = SVTime.CurrentUnix() - WaitSeconds + 30;
			}
		}
		
		// Every state change is saved and the notification is rescheduled.
		SVGameManager.RequestSaveUserBlob();
		UpdateLocalNotification();
	}
	
	private void UpdateLocalNotification() 
	{
		// No notifications are scheduled below the proto's unlock level.
		if (SVLevelManager.Instance.Level < _merchantData.levelUnlock) {
			return;
		}
		
		if (_merchantState == "wait") {
			MerchantManager.AddMerchantReturnedLocalNotification(_merchantData, _merchantTimestamp, 0);
		}
		else if (_merchantState == "active") {
			// The count is -1 when there are no offers.
			MerchantManager.AddMerchantDepartingLocalNotification(_merchantData, _merchantTimestamp, IncompleteOfferCount());
		}
	}

	private void PlayMarinerIntro()
	{
		if (MarinerPrefab == null)
			return;

		MarinerPrefab.SetActive(true);
	}

	/// <summary>
	/// With skipToEnd the mariner is deactivated at once; otherwise the outro animation plays only
	/// if the mariner is visible, and the object stays active here.
	/// </summary>
	private void PlayMarinerOutro(bool skipToEnd)
	{
		if (MarinerPrefab == null)
			return;

		if (skipToEnd) {
			MarinerPrefab.SetActive(false);
		}
		else if(MarinerPrefab.activeSelf){
			var anim = MarinerPrefab.GetComponent<AnimStageController>();
			if(anim != null) {
				anim.ForceAnimStateOnTarget("AnimState-Outro", true);
			}
		}
	}

	/// <summary>
	/// Returns -1 for a missing or empty offer list, to tell it apart from zero completed offers.
	/// </summary>
	private int CompleteOfferCount()
	{
		var offers = _merchantManager.GetLighthouseOffers(_merchantId);
		if (offers == null || offers.Count == 0) 
		{
			return -1;
		}
		
		int complete = 0;
		
		foreach (MerchantOffer offer in offers) 
		{
			if (offer.state == "complete") 
			{
				complete++;
			}
		}
		return complete;
	}
	
	private int IncompleteOfferCount()
	{
		var offers = _merchantManager.GetLighthouseOffers(_merchantId);
		if (offers == null || offers.Count == 0) 
		{
			return -1;
		}
		
		int incomplete = 0;
		
		foreach (MerchantOffer offer in offers) 
		{
			if (offer.state != "complete") 
			{
				incomplete++;
			}
		}
		return incomplete;
	}
	
	private IEnumerator PopMerchantDialogAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		PopMerchantDialog();
	}

	private void PopMerchantDialog()
	{
		List<MerchantOffer> offers;
		
		if(IsFtueActive())
		{
			// The FTUE requests a fresh offer set each time the dialog is opened.
			offers = _merchantManager.GetNewLighthouseOffers(_merchantId);
		}
		else
		{
			offers = _merchantManager.GetLighthouseOffers(_merchantId);
		}
		
		if (offers == null || offers.Count == 0) 
		{
			return;
		}
		
		// if we're waiting for a collection, just abort
		if (_pendingRewardCollect) {
			return;
		}
		
		bool complete = true;
		foreach (MerchantOffer offer in offers) 
		{
			if (offer.state != "complete") 
			{
				complete = false;
				break;
			}
		}

		// When every offer is complete, this goes straight to completion instead of showing the
		// order dialog.
		if (complete) {
			OrderCompleteCallback();
			return;
		}
		
		// extension stuff
		int extendDuration = Convert.ToInt32(PelneVexDatabase.GetSetting("LHExtensionDuration").stringValue);
		int extendCost = Convert.ToInt32(PelneVexDatabase.GetSetting("LHExtensionCost").stringValue);
		
		// The open is queued in DialogManager, and the lambda captures this offer list.
		DialogManager.Instance.Add(() =>
		{
			LighthouseMerchantDialog dialog = DialogManager.Instance.OpenCustomDialog<LighthouseMerchantDialog>();
			if (dialog != null) 
			{
				// After one extension, the dialog is given 0 as the extension duration.
				dialog.Setup(_merchantId, offers, _merchantTimestamp, ActiveSeconds, extendCost, (extended) ? 0 : extendDuration);
				
				LighthouseMerchantDialog.DoobersFrom = this.transform.position;
				dialog.Complete += OrderCompleteCallback;
				dialog.Skip += OrderSkippedCallback;
				dialog.Extend += OrderExtendedCallback;
				// Set only when the dialog actually opened.
				viewedOrder = true;
			}
		});
	}

	/// <summary>
	/// Fires for each single order and reschedules the departing notification with the now smaller
	/// incomplete count.
	/// </summary>
	private void SingleOrderCompleteCallback(LighthouseMerchantDialog lighthouseMerchantDialog)
	{
		// Once the player clicks to complete an order we no longer want to revert to skip state.
		skipped = false;
		
		if(_merchantState == "active")
			MerchantManager.AddMerchantDepartingLocalNotification(_merchantData, _merchantTimestamp, IncompleteOfferCount());
	}
	
	/// <summary>
	/// Example: if GetOrdersNeededToLevelUp(0) is 3, the third completion raises the level to 1,
	/// which tracks "Lighthouse_PPUnlocked_1" with levelPPMap[0]. The level rises by at most one
	/// per call.
	/// </summary>
	private void OrderCompleteCallback()
	{
		_totalOrdersCompleted++;
		if (_totalOrdersCompleted >= _merchantData.GetOrdersNeededToLevelUp(merchantLevel)) {
			merchantLevel++;
			// Keeps merchantLevel - 1 inside levelPPMap, so only levels 1 to 5 pass.
			if(merchantLevel > 0 && merchantLevel < levelPPMap.Length+1)
			{
				StatManager.Instance.TrackMilestone("Lighthouse_PPUnlocked_" + merchantLevel, levelPPMap[merchantLevel-1]);
				
				// Grant the corresponding flag for the achievement
				InventoryHelper.Flags.Add("th_ach_" + levelPPMap[merchantLevel-1], 1, "Achievements", false, null, true);
			}
		}

		_pendingRewardCollect = true; // set this boolean
		InventoryHelper.Flags.Add("totalLighthouseMerchantOrders", 1, "Achievements", false, null, true);
		IncreaseMerchantDifficulty();

		skipped = false;

		// Touches stay off until the focus callback ShowCompleteDialog turns them back on; without
		// a camera controller, the reward dialog is not opened from here.
		if(FocusCamera()) _isActive = false;
	}

	// step the merchant difficulty up after a completed order
	private void IncreaseMerchantDifficulty()
	{
		// Clamped to the range -2 to 2 by the two difficulty helpers; a value of 2 stays 2 here.
		int currentDifficulty = (int)TuningManager.Instance.GetTuningValue("LHDifficulty");
		if(currentDifficulty < 2)
			++currentDifficulty;

		TuningManager.Instance.SetTuningValue("LHDifficulty", currentDifficulty);
	}

	private void DecreaseMerchantDifficulty()
	{
		int currentDifficulty = (int)TuningManager.Instance.GetTuningValue("LHDifficulty");
		if(currentDifficulty > -2)
			--currentDifficulty;
		
		TuningManager.Instance.SetTuningValue("LHDifficulty", currentDifficulty);
	}

	/// <summary>
	/// Saves the current distance for DismissMerchant, then focuses on this object at distance 50
	/// and calls ShowCompleteDialog when the focus finishes.
	/// </summary>
	public bool FocusCamera()
	{
		if (Camera.main != null) 
		{
			SVRtsCameraController cameraController = Camera.main.GetComponent<SVRtsCameraController>();
			if (cameraController != null) {

				_oldCameraDistance = cameraController.GetPerspectiveDistance();
				cameraController.FocusAtLocation(transform.position+new Vector3(0.0f, 0.0f,0.0f), 50.0f, ShowCompleteDialog, 1.0f, false);
				
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// A skip (isFail false) leaves the difficulty unchanged.
	/// </summary>
	private void RecordSkipOrFailOrder(bool isFail)
	{
		// a failed order lowers the merchant difficulty
		if(isFail)
		{
			DecreaseMerchantDifficulty();
		}

	}

	private void OrderSkippedCallback()
	{
		var currentOffers = _merchantManager.GetLighthouseOffers(_merchantId);
		// Integer division: for example, 7 offers are logged as "2".
		StatManager.Instance.TrackCount("game_actions", StatName, "skip",
		                                TuningManager.Instance.GetTuningValue("LHDifficulty").ToString(),
		                                (currentOffers.Count / 3).ToString(),
		                                MerchantManager.GenerateIdAndQuantityString(currentOffers, ";", ";"), 1);

		RecordSkipOrFailOrder(false);
		DismissMerchant();
	}

	private void OrderExtendedCallback()
	{
		int extendDuration = Convert.ToInt32(PelneVexDatabase.GetSetting("LHExtensionDuration").stringValue); // seconds
		extended = true;
		// The window is extended by moving its start forward; the setting is read in seconds.
		_merchantTimestamp += extendDuration;
	}

	private void ShowCompleteDialog()
	{
		// Turns touches back on after FocusCamera disabled them.
		_isActive = true; // turn on touch detection

		// Just gonna hardcode all this for the timebeing
		ProtoMerchant merchant = _merchantManager.GetMerchant(_merchantId);
		int bonusAmount = _merchantManager.GetBonusXPAmount(_merchantId);
		
		string itemId = string.Empty;
		int sandDollars = 1;
		
		List<KeyValuePair<string, int>> rewards = new List<KeyValuePair<string, int>>(0);

		string kelpId = "Seashell_01";

		// If the item proto is not found, itemId stays empty and only the xp reward is granted.
		ProtoInventoryItem kelpItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(kelpId);
		if (kelpItem != null) {
			itemId = kelpItem.id;
		}

		
		int minReward = TuningManager.GetDynamicTuningValue("LHMinimumSandDollarReward");
		int maxReward = TuningManager.GetDynamicTuningValue("LHMaximumSandDollarReward");
		// Unity's integer Random.Range excludes the maximum, so min 5 and max 10 give 5 to 9.
		sandDollars = UnityEngine.Random.Range(minReward, maxReward);

		if (IsFtueActive())
		{
			sandDollars = 10; // always 10 for ftue (quest asks for 10)
		}

		if (itemId != string.Empty) {
			rewards.Add(new KeyValuePair<string, int>(itemId, sandDollars));
		}
		rewards.Add(new KeyValuePair<string, int>("xp", bonusAmount));


		var currentOffers = _merchantManager.GetLighthouseOffers(_merchantId);

		StatManager.Instance.TrackCount("game_actions", StatName, "completed",
		                                WellezoConvert.ToStringInvariant((object)TuningManager.Instance.GetTuningValue("LHDifficulty")),
		                                itemId + ";" + WellezoConvert.ToStringInvariant((object)bonusAmount), 
		                                MerchantManager.GenerateIdAndQuantityString(currentOffers,";",";"), 1);
		

			SVUIManager.Instance.QueueDialog(SVUIManager.Instance.GetCustomDialogPrefab<LighthouseMerchantCompleteDialog>(),

			                                 (obj, data) => { // on open...

				var dialog = obj.GetComponent<LighthouseMerchantCompleteDialog>();
				if (dialog != null)
				{
					// Runs when the reward dialog is finished: it first dismisses the merchant,
					// then checks for a level-up pin.
					dialog.Setup(rewards, () => {

				DismissMerchant();

						// Check if the user just earned a parrot pin
						ProtoMerchantLevel protoLevel = merchant.GetLevel(merchantLevel);
						// The pin dialog appears only when the lifetime total exactly equals the
						// current level's threshold.
						if (protoLevel != null && protoLevel.totalOrdersCompleted == TotalOrdersCompleted)
						{
							ShowCompletePinDialog();
						}
					});
				}
			});
	}

	private void ShowCompletePinDialog()
	{
		SVUIManager.Instance.QueueDialog(SVUIManager.Instance.GetCustomDialogPrefab<LighthouseMerchantCompletePinDialog>(),
		
			(obj, data) => { // on open...
	        
				var dialog = obj.GetComponent<LighthouseMerchantCompletePinDialog>();
				if (dialog != null)
				{
					// Load Item
					ProtoMerchant protoMerchant = _merchantManager.GetMerchant(_merchantId);
					dialog.Setup(protoMerchant.GetLevel(merchantLevel).powerPinItem);
				}
			});
	}
	
	/// <summary>
	/// Restores the distance saved by FocusCamera, clears the pending-reward block and moves to
	/// wait with the outro animation.
	/// </summary>
	private void DismissMerchant()
	{
		// Return camera to its original distance
		if (Camera.main != null) 
		{
			SVRtsCameraController cameraController = Camera.main.GetComponent<SVRtsCameraController>();
			if (cameraController != null) 
			{
				cameraController.FocusAtLocation(cameraController.GetCameraFocus(), _oldCameraDistance, 1.0f, true, null, false, false);
			}
		}	
		
		// Done collecting our rewards, set this boolean back to false
		_pendingRewardCollect = false;
		
		// trigger ourselves back to the wait state
		SetState("wait");
		PlayMarinerOutro(false);
	}
	
	private void PopMerchantWaitDialog()
	{
		LighthouseMerchantWaitDialog dialog = SVUIManager.Instance.OpenCustomDialog<LighthouseMerchantWaitDialog>();
		if (dialog != null) {
			// Logs the wait duration with the dialog view.
			StatManager.Instance.TrackCount("game_actions", StatName, "view_dialog", WaitSeconds.ToString(), null, null, 1);
			
			List<MerchantOffer> offers = null;
			
			offers = _merchantManager.GetLighthouseOffers(_merchantId);
			
			if (offers == null || offers.Count == 0) 
			{
				return;
			}
			
			dialog.Setup(_merchantId, offers, _merchantTimestamp, WaitSeconds);
			dialog.SkipWait += SkipWaitCallback;
		}
	}
	
	/// <summary>
	/// Jumps from wait straight to active; the offers were already fetched when the wait began.
	/// </summary>
	private void SkipWaitCallback()
	{
		SetState("active");
		PlayMarinerIntro();
	}

	/// <summary>
	/// Every path consumes the gesture, and while the camera is focusing for completion, taps are
	/// ignored.
	/// </summary>
	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (!_isActive) {
			return true;
		}
		
		if (gesture is SVTapEvent) {
			// Two gates apply: treasure hunting itself must be unlocked, then the merchant.
			if (TreasureHuntingManager.isUnlocked() == false)
			{
				StatManager.Instance.TrackCount("hud_clicks", "motd", "lighthouse_orderboard", "locked", null, null, 1);
				ProtoLandExpansion protoLandingExpansion = LandExpansionManager.Instance.GetLandExpansion(StatName);
				if (protoLandingExpansion != null)
				{
					GenericLockedPanel.SpawnGenericLockedDialog(protoLandingExpansion.unlockLevel,
						"lighthouse_intro_title",
						"lighthouse_locked_unlockLevel",
						"lighthouse_locked_msg1",
						GenericLockedPanel.IconType.Lighthouse);
				}

				return true;
			}
			else if(TreasureHuntingManager.isMerchantUnlocked() == false)
			{
				StatManager.Instance.TrackCount("hud_clicks", "motd", "lighthouse_orderboard", "locked", null, null, 1);
				ToasterHelper.ShowInfoToaster( ZLoc.T2("Dialogs", "Lighthouse_complete_journal") , 2);
				return true;
			}
			
			// Unlocks before opening, so the first tap after the unlock already shows the active
			// merchant.
			CheckAndUnlock();
			
			OpenMerchantDialog();

			return true;
		}

		return true;
	}

	public void OpenMerchantDialog()
	{
		// In the FTUE, once an order is done but before the first lighthouse quest completes, the
		// pin dialog is shown again if the finish flag is set, otherwise the reward dialog.
		if(IsFtueActive() && _totalOrdersCompleted > 0 && !isFirstFtueFinished())
		{
			// ftue
			if (InventoryHelper.Flags.GetCount("LighthouseMerchantFinishOrder") > 0)
				ShowCompletePinDialog();
			else
				ShowCompleteDialog();
			return;
		}
		
		if (_merchantState == "active") {
			PopMerchantDialog();
		}
		else if (_merchantState == "wait") {
			PopMerchantWaitDialog();
		}
		else if (_merchantState == "locked") {
			GenericLockedPanel.SpawnGenericLockedDialog(_merchantData.levelUnlock,
				StatName,
				"lighthouse_Locked_UnlockLevel",
				"lighthouse_Locked_Text",
				GenericLockedPanel.IconType.EagleEyeEddie);
		}
	}
	
	/// <summary>
	/// Whether the lighthouse merchant has been shown for the first time
	/// </summary>
	/// <returns><c>true</c>, if lighthouse merchant first ftue has been played, <c>false</c> otherwise.</returns>
	public static bool isFirstFtueFinished()
	{
		// False when the quest manager is missing.
		if(SVQuestManager.Instance != null)
		{
			if(SVQuestManager.isQuestCompleted("FTUE_Lighthouse_01"))
				return true;
		}
		return false;
	}
		
	public static bool isSecondFtueFinished()
	{
		if(SVQuestManager.Instance != null)
		{
			if(SVQuestManager.isQuestCompleted("FTUE_Lighthouse_02"))
				return true;
		}
		return false;
	}
	
	public static object isLighthouseMerchantFTUEComplete(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isSecondFtueFinished", args);
		
		// Always false in the editor or when no instance is found.
		if (evalContext.IsEditor || Instance == null) {
			return false;
		}
		
		return isSecondFtueFinished();
	}

	public static bool IsFtueActive()
	{
		if(FTUEManager.IsFTUEActive() && SVQuestManager.Instance != null)
		{
			// True when either "FTUE_Lighthouse_01" or "FTUE_Lighthouse_02" exists and is active.
			for(int instance = 1; instance <= 2; ++instance)
			{
				var questId = "FTUE_Lighthouse_0" + instance;
				if(SVQuestManager.Instance.GetQuest(questId) != null && SVQuestManager.Instance.GetState(questId) == ProtoQuestState.Active)
					return true;
			}
		}
		return false;
	}

	public string GetId()
	{
		return _merchantId;
	}
}
