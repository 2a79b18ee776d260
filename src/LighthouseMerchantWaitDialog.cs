/*
 * Shows the lighthouse merchant's cooldown with a countdown, deduplicated offer previews, and a
 * button to skip the wait with premium currency. Setup must run first, because it stores the start
 * timestamp and wait length that Update and OnSkipWait both use to compute the remaining seconds.
 * Update refreshes buyThroughCost every frame, and OnSkipWait charges that value. A confirmed
 * purchase closes the dialog and raises the SkipWait event.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class LighthouseMerchantWaitDialog : MonoBehaviour
{
	public static Vector3 DoobersFrom = Vector3.zero;
	public GameObject MerchantOfferPreviewCellPrefab;
	public GameObject ItemGrid;
	public UILabel TimeLabel;
	public SVButtonCallDelegate SkipWaitButton;
	public UILabel SkipWaitButtonLabel;
	public event System.Action  SkipWait;
	/// <summary>
	/// Recomputed every frame in Update from the remaining seconds. 99 is only the value before the
	/// first Update.
	/// </summary>
	private int buyThroughCost = 99;
	private long _merchantTimestamp;
	private int _waitSeconds;
	private MerchantManager _merchantManager;
	private List<MerchantOffer> _offers;
	
	private void Update()
	{		
		long now = SVTime.CurrentUnix();
		long elapsed = now - _merchantTimestamp;
		// For example, timestamp 1000, wait 600 and now 1450 give elapsed 450 and 150 seconds
		// remaining. At 0 or below the dialog closes itself.
		int secondsRemaining = _waitSeconds - (int)elapsed;
		if (secondsRemaining <= 0)
		{
			SVUIManager.Instance.CloseDialog(gameObject, false);
			return;
		}
		buyThroughCost = SVFastFinish.GetFastFinishCost(secondsRemaining);
		SkipWaitButtonLabel.text = ZLoc.T2("Dialogs","LighthouseShippingOut-cta", new object[]{"amount", buyThroughCost});
		TimeLabel.text = SVTime.SecondsAsFormattedString(secondsRemaining, 2, "dhms%");
	}	
	
	public void Setup(string merchantId, List<MerchantOffer> offers, long timestamp, int waitSeconds)
	{	
		_merchantTimestamp = timestamp;
		_waitSeconds = waitSeconds;
		SkipWaitButton.OnActivateMethod = OnSkipWait;
	 
		_merchantManager = MerchantManager.Instance;
		if (_merchantManager == null)
		{
		   return;
		}
		ProtoMerchant merchant = _merchantManager.GetMerchant(merchantId);
		if (merchant == null)
		{
		   return;
		}
		ItemManager itemManager = ItemManager.Instance;
		if (itemManager == null)
		{
		   return;
		}
		
		// Keeps the first offer for each itemId, so an item offered several times gets one preview
		// cell.
		_offers = offers.GroupBy(f => f.itemId, (key, group) => group.First()).ToList();
	 
		foreach (MerchantOffer offer in _offers)
		{
		   AddOfferPreviewCell(offer);	   
		}
	 
		// make sure everything fits the grid size:
		UIGrid grid = this.ItemGrid.GetComponent<UIGrid>();
		// Moves the grid 10 units toward the camera on z before it is repositioned.
		grid.transform.localPosition += new Vector3(0, 0, -10);
		grid.Reposition();
		
		StatManager.Instance.TrackCount("game_actions", "lighthouse_merchant_wait", "view_dialog", "cooldown", string.Empty, string.Empty, 1);
	}
	
	private void OnSkipWait(SVButtonCallDelegate d)
	{
		SVPlayer svPlayer = SVPlayer.Instance;
		SVInventory premiumCurrency = svPlayer != null ? svPlayer.GetInventory("currency") : null;
		string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		// Compares the balance against the cost last set by Update. Inside the confirmation
		// callback the remaining seconds are recomputed only for the economy log.
		if (premiumCurrency.GetCount(costCurrency) >= buyThroughCost)
		{										
			InventoryHelper.ConfirmCurrencyDeduction(costCurrency, buyThroughCost, premiumCurrency, "LighthouseMerchantSkipWait", delegate {
				premiumCurrency.Remove(costCurrency, buyThroughCost, "LighthouseMerchantSkipWait", null);
				long now = SVTime.CurrentUnix();
				long elapsed = now - _merchantTimestamp;
				int secondsRemaining = _waitSeconds - (int)elapsed;
				StatManager.Instance.TrackEconomy(-buyThroughCost, costCurrency, "outflow", "speedup", "lighthouse", "cooldown", WellezoConvert.ToStringInvariant(secondsRemaining));			
				SVUIManager.Instance.CloseDialog(gameObject, false);					
				// Raised after the dialog is closed, so subscribers react to a skip that has
				// already been paid for.
				SkipWait();
			}, null, false, null);						
		}
		else
		{
			// not enough money, raise addcelldialog
			TormeVexNotifications.RaiseNeedMorePremiumCurrency("lighthouse_merchant", string.Empty, buyThroughCost, null);			
		}
	}	

	public void AddOfferPreviewCell(MerchantOffer data = null)
	{	
		GameObject cellNode = NGUITools.AddChild(this.ItemGrid, MerchantOfferPreviewCellPrefab);
		MerchantOfferPreviewCell cell = cellNode.GetComponent<MerchantOfferPreviewCell>();
		if (cell != null)
		{
			cell.Setup(data.itemId);
		}
		return;
    }
	
	private void OnDisable()
	{		
		
	}
}
