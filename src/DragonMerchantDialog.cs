/*
 * Runs the timed merchant order dialog. Setup records the visit window, adds one offer cell per
 * order to a grid and prices the buy-through. Update then counts the window down each frame and
 * closes the dialog when it runs out. Selling through a cell marks that offer complete, saves it
 * to MerchantManager, reprices the buy-through and raises the per-order or all-orders static
 * event, with Complete following the last sale. Extend and buy-through charge hard currency after
 * a confirmation, while Skip just closes and notifies. Each of these paths reads the offer list,
 * counts and costs that Setup fills in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class DragonMerchantDialog : MonoBehaviour 
{
	public GameObject MerchantOfferCellPrefab;
	public GameObject ItemGrid;
	public UILabel TimeLabel;
	public UILabel RewardDetailLabel;
	public UILabel RewardXPLabel;
	public Animation CharacterAnimation;
	public GameObject leftTooltipPrefab;
	public GameObject rightTooltipPrefab;
	
	public UILabel BuyThroughCostLabel;
	public GameObject SkipButton;
	
	public GameObject ExtendButton;
	public UILabel ExtendDescLabel;
	public UILabel ExtendCostLabel;
	public GameObject ExtendedGroup;
	
	/// <summary>
	/// Complete fires after the final offer is sold or after a buy-through finishes. Skip and
	/// Extend fire from their own callbacks once the dialog state has changed.
	/// </summary>
	public event Action Complete;
	public event Action Skip;
	public event Action Extend;
	
	public delegate void DragonMerchantOrderCompleteHandler(DragonMerchantDialog dragonMerchantDialog);
	public static event DragonMerchantOrderCompleteHandler OnDragonMerchantOrderComplete;
	/// <summary>
	/// Raised for each sale that leaves at least one offer still open.
	/// </summary>
	public static void DragonMerchantOrderComplete(DragonMerchantDialog dragonMerchantDialog)
	{
		if (OnDragonMerchantOrderComplete != null)
			OnDragonMerchantOrderComplete(dragonMerchantDialog);
	}
	
	public delegate void DragonMerchantAllOrdersHandler(DragonMerchantDialog dragonMerchantDialog);
	public static event DragonMerchantAllOrdersHandler OnDragonMerchantAllOrdersComplete;
	/// <summary>
	/// Raised only by the sale that completes the last open offer, just before Complete.
	/// </summary>
	public static void DragonMerchantAllOrdersComplete(DragonMerchantDialog dragonMerchantDialog)
    {
		if (OnDragonMerchantAllOrdersComplete != null)
			OnDragonMerchantAllOrdersComplete(dragonMerchantDialog);
	}

	public static Vector3 DoobersFrom = Vector3.zero;
	
	private string 					_merchantId;
	/// <summary>
	/// Unix seconds at which the visit window starts. Extending moves this forward, which lengthens
	/// the time left without touching _activeSeconds.
	/// </summary>
	private long 					_merchantTimestamp;
	private int						_activeSeconds;
	
	private MerchantManager			_merchantManager;
	/// <summary>
	/// Rebuilt from scratch by UpdateBuyThroughCost during Setup and after every sale, so a
	/// completed offer stops counting toward it.
	/// </summary>
	private int 					_buyThroughCost;
	
	/// <summary>
	/// A zero cost or duration keeps Extend hidden. Both are zeroed after one extension, so the
	/// button cannot come back for the same dialog.
	/// </summary>
	private int						_extendCost;
	private int						_extendDuration;
	
	private List<MerchantOffer>		_offers;
	/// <summary>
	/// When this equals _offers.Count, every order is filled.
	/// </summary>
	private int						_completeOfferCount;
	/// <summary>
	/// True while a clip other than idle plays, so the first idle frame afterward can restore
	/// looping.
	/// </summary>
	private bool					_nonLoopPlayedLastFrame;
	
	// Use this for initialization
	void Start () 
	{	
		// Hides the HUD with the disperse tween and pushes the mini HUD state. OnDialogClosing
		// undoes both.
		HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);
		SVGameStateManager.Instance.PushGameState(MiniHudState.Instance);
		_nonLoopPlayedLastFrame = false;
	}
	
	void OnDialogClosing()
	{
		if (SVGameStateManager.Instance != null)
		{
			SVGameStateManager.Instance.PopGameState(MiniHudState.Instance);
		}
		HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);
	}
	
	private void Update()
	{
		// Update time
		long elapsedSeconds = SVTime.CurrentUnix() - _merchantTimestamp;
		// Strictly greater, so when elapsed equals _activeSeconds the label shows zero for that
		// frame. With active 3600, the dialog closes once elapsed reaches 3601.
		if (elapsedSeconds > _activeSeconds)
		{
			SVUIManager.Instance.CloseDialog(gameObject, false);	
		}
		else
		{
			// For example, active 3600 and elapsed 600 display 3000 seconds, formatted.
			string timeString = SVTime.SecondsAsFormattedString((int)(_activeSeconds - elapsedSeconds));
			TimeLabel.text = timeString;
		}
		
		// The celebrate clip plays once, then idle is queued after it. When idle is running again
		// after a non-idle frame, the default wrap mode is set back to Loop and idle is re-queued
		// so it keeps repeating.
		if(CharacterAnimation != null && CharacterAnimation.IsPlaying("idle_01"))
		{
			// If non-looping anim played last frame, flip character back to looping anim
			if(_nonLoopPlayedLastFrame)
			{
				CharacterAnimation.wrapMode = WrapMode.Loop;
				CharacterAnimation.CrossFadeQueued("idle_01");
			}
			_nonLoopPlayedLastFrame = false;
		}
		else if(CharacterAnimation != null && CharacterAnimation.isPlaying)
		{
			_nonLoopPlayedLastFrame = true;
		}
	}
	
	// Function to setup merchant dialog
	// merchantId = id of merchant from protodatabase
	// merchantTimestamp = timestamp of when new merchant became active (Unix time)
	public void Setup(string merchantId, List<MerchantOffer> offers, long timestamp, int activeSeconds, int extendCost = 0, int extendDuration = 0) {
		// The window is stored before the manager checks, so the countdown still runs if Setup
		// returns early and no cells are added.
		_merchantId = merchantId;
		_merchantTimestamp = timestamp;
		_activeSeconds = activeSeconds;
		
		_merchantManager = MerchantManager.Instance;
		if (_merchantManager == null)
			return;
		
		var merchant = _merchantManager.GetMerchant(merchantId);
		if (merchant == null)
			return;
	
		var itemManager = ItemManager.Instance;
		if (itemManager == null)
			return;
		
		_offers = offers;
		
		if (RewardXPLabel != null)
		{
			int xpAmount = _merchantManager.GetBonusXPAmount(_merchantId);
			RewardXPLabel.text = ZLoc.T2("Dialogs", "Wholesaler_XPReward",
				"amount", xpAmount);
		}
		
		// Update completion state before making offers
		foreach (var o in offers)
		{
			if (o.state == "complete")
			{
				_completeOfferCount++;
			}
		}
		
		_extendCost = extendCost;
		_extendDuration = extendDuration;
		// Skip is offered only while nothing has been sold. Extend appears only after at least one
		// sale, and only when both cost and duration are positive.
		if(_completeOfferCount > 0) {
			SkipButton.SetActive(false);
			ExtendButton.SetActive(_extendCost > 0 && _extendDuration > 0);
		}
		else {
			ExtendButton.SetActive(false);
			SkipButton.SetActive(true);
		}
		
		if(ExtendDescLabel != null)
		{
			ExtendDescLabel.text = ZLoc.T2("Dialogs", "Wholesaler_ExtendLabel",
				"duration", SVTime.SecondsAsFormattedString(extendDuration));
		}
		if(ExtendCostLabel != null)
		{
			ExtendCostLabel.text = _extendCost.ToStringInvariant();
		}
		
		// The remaining visit time in seconds; e.g. active 3600, opened 600 seconds after the
		// timestamp, gives 3000.
		int remainingSeconds = activeSeconds - (int)(SVTime.CurrentUnix() - timestamp);
		StatManager.Instance.TrackCount("game_actions", "wholesaler", "view_dialog",
			activeSeconds.ToStringInvariant(), remainingSeconds.ToStringInvariant(), string.Empty, 1);
	
		// Offers alternate in runs of three between the left and right tooltip prefabs. Positions
		// 0–2 of every six use left and 3–5 use right, so offer 4 gets right and offer 7 gets
		// left.
		int n=0;
		foreach (var o in _offers)
		{
			int index = n % 6; 
			GameObject tooltipPrefab = (index > 2) ? rightTooltipPrefab : leftTooltipPrefab;
			
			AddOfferCell(o, tooltipPrefab);
			n++;
		}
		
		UpdateBuyThroughCost();
		
		// The grid is repositioned once, after all cells exist, so it lays out every child
		// together.
		UIGrid uiGrid = ItemGrid.GetComponent<UIGrid>();
		uiGrid.Reposition();
	}
	
	public void AddOfferCell(MerchantOffer data = null, GameObject tooltipPrefabOverride = null)
	{
		// Creates the cell as a child of the grid and subscribes to its Sold event, which feeds
		// OfferCellSoldCallback.
		GameObject go = NGUITools.AddChild(ItemGrid, MerchantOfferCellPrefab) as GameObject;
		MerchantOfferCell cell = go.GetComponent<MerchantOfferCell>();
		
		cell.MerchantId = _merchantId;
		cell.Setup(data, false);	
		
		cell.Sold += OfferCellSoldCallback;
		
		if (tooltipPrefabOverride != null) {
			cell.TooltipPrefab = tooltipPrefabOverride;	
		}
	}
	
	public void OfferCellSoldCallback(MerchantOfferCell mo)
	{
		// Marks the offer complete, saves it under the merchant id and the offer's index, then
		// re-runs the cell setup so it shows the completed state.
		mo.data.state = "complete";
		MerchantManager.Instance.UpdateOfferData(_merchantId, mo.data.index, mo.data);
		mo.Setup(mo.data, false);
		
		// Repricing here drops the sold offer from the buy-through total.
		UpdateBuyThroughCost();
		
		// Uses a pre-increment. With three offers and two already complete, the third sale makes
		// the count 3, which closes the dialog and raises the all-orders event and Complete. Any
		// earlier sale raises only the per-order event.
		if (++_completeOfferCount == _offers.Count)
		{
			SVUIManager.Instance.CloseDialog(gameObject, false);
			DragonMerchantAllOrdersComplete(this);
			Complete();
		}
		else
		{
			DragonMerchantOrderComplete(this);
		}
		
		StatManager.Instance.TrackCount("game_actions", "wholesaler", "sell_items",
			TuningManager.Instance.GetTuningValue("E3D").ToStringInvariant(), 
			mo.data.itemId, mo.data.amount.ToStringInvariant(), 1);
		
		// Tell character to play "yay!"
		if(CharacterAnimation != null && CharacterAnimation["celebrate_01"] != null)
		{
			AnimationState state = CharacterAnimation["celebrate_01"];
			state.wrapMode = WrapMode.Once;
			CharacterAnimation.CrossFadeQueued("celebrate_01", 0.5f, QueueMode.PlayNow);
			CharacterAnimation.CrossFadeQueued("idle_01", 0.5f, QueueMode.CompleteOthers);
		}
		
		// Hide the skip button once one offer has been completed
		if(SkipButton.activeSelf)
			SkipButton.SetActive(false);
		
		// Show the Extend button once one offer has been completed
		if(ExtendButton.activeSelf == false)
			ExtendButton.SetActive(_extendCost > 0 && _extendDuration > 0);
	}
	
	/// <summary>
	/// Sums GetItemCost over incomplete offers, subtracts the discount fraction and caps the result
	/// at the max-keys tuning. For example, a total of 200 with discount 0.25 becomes 150, and a
	/// cap of 100 lowers it to 100. If ItemManager is missing, the previous cost and label stay as
	/// they were.
	/// </summary>
	private void UpdateBuyThroughCost()
	{
		var itemManager = ItemManager.Instance;
		if (itemManager == null)
			return;
		
		_buyThroughCost = 0;
		foreach (var o in _offers)
		{
			_buyThroughCost += (o.state == "complete")
				? 0 // item already completed
				: itemManager.GetItemCost(o.itemId, o.amount);
		}
		
		float discount = 0.0f;	
		ProtoTuning tuning = TuningManager.Instance.GetProtoTuning("WholesalerDiscount");
		// The discount tuning may be a string or an evaluated value; the string form is parsed
		// with the invariant culture.
		if(tuning.stringValue != null) {
			// A string value takes priority and is parsed with the invariant culture. Otherwise
			// the tuning is evaluated.
			discount = float.Parse(tuning.stringValue, System.Globalization.CultureInfo.InvariantCulture);
		} else {
			discount = TuningManager.Instance.EvaluateTuningValue(tuning);
		}
		// Convert.ToInt32 rounds to the nearest integer, with ties going to the even value. A
		// total of 10 at discount 0.25 takes off 2, not 3.
		_buyThroughCost -= Convert.ToInt32(_buyThroughCost * discount);
		
		int maxKeyPriceBuyThrough = TuningManager.Instance.EvaluateTuningValue(
			            				TuningManager.Instance.GetProtoTuning("WholesalerBuyThroughMaxKeys"));
		// Applied after the discount, so the cap limits the final price.
		if (_buyThroughCost > maxKeyPriceBuyThrough)
		{	
			_buyThroughCost =  maxKeyPriceBuyThrough;
		}
			
		if (BuyThroughCostLabel != null)
		{
			BuyThroughCostLabel.text = _buyThroughCost.ToStringInvariant();
		}
	}
	
	private void OpenAboutDialog(GameObject target)
	{
		WholesalerInfoDialog dialog = SVUIManager.Instance.OpenCustomDialog<WholesalerInfoDialog>();
		dialog.OnCloseAction = EnableDragonMerchantDialog;
	}
	
    private void EnableDragonMerchantDialog()
    {
    }

	private void OrderSkippedCallback()
	{		
		// Closes and raises Skip only when a listener is subscribed. With no listener, nothing
		// happens.
		if(Skip != null)
		{
			SVUIManager.Instance.CloseDialog(gameObject, false);	
			Skip();
		}
	}

	private void OrderExtendedCallback()
	{
		var player = SVPlayer.Instance;
		var inventory = player != null ? player.GetInventory("currency") : null;
		
		string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		
		// The balance is checked first. Currency is removed only inside the confirmation callback,
		// and a shortfall raises the need-more-premium notification with the extension price.
		if (inventory.GetCount(costCurrency) >= _extendCost)
		{
			InventoryHelper.ConfirmCurrencyDeduction(costCurrency, _extendCost, inventory, "WholesalerExtend", delegate() {
				
				inventory.Remove(costCurrency, _extendCost, "WholesalerExtend", "current offers- " + MerchantManager.GenerateIdAndQuantityString(_offers, ";", ";"));
							
				StatManager.Instance.TrackEconomy(-_extendCost, "key", "outflow", "timer_delay", "wholesaler", null, (_merchantTimestamp - SVTime.CurrentUnix()).ToStringInvariant());
				// Measured before the window moves, so tracking records the time left before the
				// extension.
				int remainingSeconds = _activeSeconds - (int)(SVTime.CurrentUnix() - _merchantTimestamp);
				
				StatManager.Instance.TrackCount("game_actions", "wholesaler", "timer_delay",
				                                TuningManager.Instance.GetTuningValue("E3D").ToStringInvariant(), remainingSeconds.ToStringInvariant(), MerchantManager.GenerateIdAndQuantityString(_offers, ";", ";"), 1);
				
				// Moves the window forward. With timestamp 1000, active 3600 and extend 1800, the
				// dialog now closes after 6400 instead of 4600.
				_merchantTimestamp += _extendDuration;
				ExtendButton.SetActive(false);
				ExtendedGroup.SetActive(true);
				
				// Zeroing the cost and duration keeps later sales from showing Extend again.
				_extendCost = 0;
				_extendDuration = 0;
				
				Extend();
			});
		}
		else
		{
			TormeVexNotifications.RaiseNeedMorePremiumCurrency("merchant", "wholesaler_extend", _extendCost);
		}
	}

	private void OrderBuyThroughCallback()
	{
		var player = SVPlayer.Instance;
		var inventory = player != null ? player.GetInventory("currency") : null;
		
		string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		
		// Charges the cost from the latest UpdateBuyThroughCost, so offers already sold are not
		// paid for.
		if (inventory.GetCount(costCurrency) >= _buyThroughCost)
		{
			InventoryHelper.ConfirmCurrencyDeduction(costCurrency, _buyThroughCost, inventory, "WholesalerBuyThrough", delegate() {
				
				inventory.Remove(costCurrency, _buyThroughCost, "WholesalerBuyThrough", "Current orders- " + MerchantManager.GenerateIdAndQuantityString(_offers, "~", "-"));
				
				// For each incomplete offer, adds achievement flags and raises a market sell. An
				// offer of 5 of item X at a merchant other than WholeSaler_01 adds 1 to
				// salesAtMerchants, 5 to soldAtMerchants and 5 to soldAtMerchantsX.
				foreach (var offer in _offers)
				{
					if (offer.state == "complete")
						continue; // item already completed
					
					string merchantType = "Merchants";
					if (_merchantId == "WholeSaler_01")
						merchantType = "EagleEyeEddie";
					
					// flags.salesAtMerchants
					InventoryHelper.Flags.Add("salesAt" + merchantType, 1, "Achievements", false);
					
					// flags.soldAtMerchants
					InventoryHelper.Flags.Add("soldAt" + merchantType, offer.amount, "Achievements", false);
					
					// flags.soldAtMerchantsP1CS1
					InventoryHelper.Flags.Add("soldAt" + merchantType + offer.itemId, offer.amount, "Achievements", false);
					
					SVGameNotifications.RaiseMarketSell(offer.itemId, offer.amount, _merchantId);
				}
							
				int xpAmount = _merchantManager.GetBonusXPAmount(_merchantId);
				string stamp = _merchantManager.PeekStampReward();
				
				string offersList = MerchantManager.GenerateIdAndQuantityString(_offers, ";", ";");
				StatManager.Instance.TrackCount("game_actions", "wholesaler", "buy_through", TuningManager.Instance.GetTuningValue("E3D").ToStringInvariant(), 
				                        stamp + ";" + xpAmount, offersList, 1);	
				StatManager.Instance.TrackEconomy(-_buyThroughCost, "key", "outflow", "buythrough_resources", "wholesaler", TuningManager.Instance.GetTuningValue("E3D").ToStringInvariant(), offersList);
				
				// Buy-through closes the dialog and raises Complete directly. It does not mark the
				// offers complete or raise the all-orders event.
				SVUIManager.Instance.CloseDialog(gameObject, false);	
				Complete();
				
			} /* no cancel */);
		}
		else
		{
			TormeVexNotifications.RaiseNeedMorePremiumCurrency("merchant", "wholesaler_buythrough", _buyThroughCost);
		}
	}
}
