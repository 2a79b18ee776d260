/*
 * Shows the cooldown between merchant visits. Setup records when the wait began and how long it
 * lasts, then fills a grid with one preview cell per distinct item. Each frame, Update recomputes
 * the seconds left, reprices the skip through SVFastFinish and closes the dialog when no time
 * remains. OnSkipWait charges that latest price after a confirmation, then closes the dialog and
 * raises SkipWait.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class DragonMerchantWaitDialog : MonoBehaviour
{
	public GameObject MerchantOfferPreviewCellPrefab;
	public GameObject ItemGrid;
	public UILabel TimeLabel;
	
	public SVButtonCallDelegate SkipWaitButton;
	public UILabel SkipWaitButtonLabel;
	
	public event Action SkipWait;
	
	public static Vector3 DoobersFrom = Vector3.zero;
	
	private long _merchantTimestamp;
	private int _waitSeconds;
	
	private MerchantManager			_merchantManager;
	private List<MerchantOffer>		_offers;
	
	/// <summary>
	/// Holds the price from the most recent Update. The 99 applies only before the first frame.
	/// </summary>
	private int buyThroughCost = 99;
	
	private void Update()
	{
		// Update time
		long elapsedSeconds = SVTime.CurrentUnix() - _merchantTimestamp;
		int remainingSeconds = (int)(_waitSeconds - elapsedSeconds);
		// Closes as soon as remaining reaches zero. For example, wait 600 with elapsed 600 closes.
		if (remainingSeconds <= 0)
		{
			SVUIManager.Instance.CloseDialog(gameObject, false);
		}
		else
		{
			buyThroughCost = SVFastFinish.GetFastFinishCost(remainingSeconds);
			SkipWaitButtonLabel.text = ZLoc.T2("Dialogs", "Wholesaler_HurryBack",
				"amount", buyThroughCost);
			
			TimeLabel.text = SVTime.SecondsAsFormattedString(remainingSeconds);
		}
	}
	
	public void Setup(string merchantId, List<MerchantOffer> offers, long timestamp, int waitSeconds)
	{
		_merchantTimestamp = timestamp;
		_waitSeconds = waitSeconds;
		// The button is hooked before the manager checks, so skipping works even if Setup returns
		// early.
		SkipWaitButton.OnActivateMethod = OnSkipWait;
		
		_merchantManager = MerchantManager.Instance;
		if (_merchantManager == null)
			return;
		
		var merchant = _merchantManager.GetMerchant(merchantId);
		if (merchant == null)
			return;
		
		var itemManager = ItemManager.Instance;
		if (itemManager == null)
			return;
		
		//First, combine any offers with identical items to display in preview cell
		_offers = offers.GroupBy(f => f.itemId,
                                   (key, group) => 
                                       group.First()).ToList();
		
		foreach (var offer in _offers)
		{
			AddOfferPreviewCell(offer);
		}
		
		UIGrid uiGrid = ItemGrid.GetComponent<UIGrid>();
		// Offsets the grid by -10 on z each time Setup runs, then lays out the cells.
		uiGrid.transform.localPosition += new Vector3(0f, 0f, -10f);
		uiGrid.Reposition();
		StatManager.Instance.TrackCount("game_actions", "wholesaler", "view_dialog",
			"cooldown", string.Empty, string.Empty, 1);
	}
	
	void OnSkipWait(SVButtonCallDelegate d)
	{				
		var player = SVPlayer.Instance;
		var inventory = player != null ? player.GetInventory("currency") : null;
		
		string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		
		// Uses the cost set by the last Update, which matches the label the player saw.
		if (inventory.GetCount(costCurrency) >= buyThroughCost)
		{
			InventoryHelper.ConfirmCurrencyDeduction(costCurrency, buyThroughCost, inventory, "WholesalerSkipWait", delegate() {
				
				inventory.Remove(costCurrency, buyThroughCost, "WholesalerSkipWait", null);
				// TRACKING: HARD CURRENCY PER HUD ECON
				long elapsedSeconds = SVTime.CurrentUnix() - _merchantTimestamp;
				// Remaining time is recomputed when the purchase is confirmed, only for tracking.
				int remainingSeconds = (int)(_waitSeconds - elapsedSeconds);
				StatManager.Instance.TrackEconomy(-buyThroughCost, costCurrency, "outflow",
					"speedup", "wholesaler", string.Empty,
					remainingSeconds.ToStringInvariant());
				
				SVUIManager.Instance.CloseDialog(gameObject, false);	
				SkipWait();
				
			});
		}
		else
		{
			TormeVexNotifications.RaiseNeedMorePremiumCurrency("wholesaler", string.Empty, buyThroughCost);
		}
	}
	
	public void AddOfferPreviewCell(MerchantOffer data = null)
	{
		GameObject go = NGUITools.AddChild(ItemGrid, MerchantOfferPreviewCellPrefab) as GameObject;
		MerchantOfferPreviewCell cell = go.GetComponent<MerchantOfferPreviewCell>();	
		if(cell != null)
		{
			// Only the itemId reaches the preview cell, so the amount does not affect what it
			// shows.
			cell.Setup(data.itemId);
		}
	}
	
	void OnDisable()
	{
	}
}
