/*
 * Runs the in-app purchase dialog: a set of swipeable currency pages with a banner naming the
 * currency in view. Awake drops the pearl page when the player's level is below the pearl unlock,
 * and subscribes to page-snap and purchase enable and disable notifications. OnDestroy undoes
 * those subscriptions, clears the static open flag, reports the close, and brings the HUD back if
 * Setup hid it. The opener calls Setup and SetPage to set the HUD, purchase state and starting
 * page.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class IAPDialog : SVDialog
{
	public delegate void ViewPageHandler(string currency);
	/// <summary>
	/// Raised from SetPage with the requested currency name, for any listener tracking which page
	/// was viewed.
	/// </summary>
	public static event ViewPageHandler OnViewPage;
	
	public static void RaiseViewPage(string currency)
	{
		if (OnViewPage != null)
			OnViewPage(currency);
	}
	
	public GameObject scrollablePagesHitZone;
	public UILabel bannerLabel;	
	public GameObject iapPage1;
	public GameObject iapPage2;
	public GameObject iapPage3;
	public GameObject starterPackButton;
	public GameObject pageMark3;

	private string currencyTypeName;
	/// <summary>
	/// Static, so other code can check whether a purchase dialog is open; it is set in Setup and
	/// cleared in OnDestroy.
	/// </summary>
	public static bool IsDialogUp = false;
	/// <summary>
	/// Remembered so OnDestroy reverses the HUD disperse only if Setup started it.
	/// </summary>
	private bool hideHUD = false;

	public override void Awake()
	{			
		base.Awake();
		
		EvaluatePearlPanelAvailability();		
		
		TormeVexNotifications.PanelSnapped += OnPageChange;
		TormeVexNotifications.DisablePurchaseEvent += DisableInAppPurchase;
		TormeVexNotifications.EnablePurchaseEvent += EnableInAppPurchase;
		
		if(starterPackButton != null)
		{
			starterPackButton.SetActive(false);
		}
	}
	
	public void Setup(bool hideHUD, bool purchaseEnabled=true)
	{
		IsDialogUp = true;		
		this.hideHUD = hideHUD;
		
		if(hideHUD)
		{
	    	HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);
		}
		
		if(purchaseEnabled == false)
			DisableInAppPurchase();
		else
			EnableInAppPurchase();
	}
	
	private void EvaluatePearlPanelAvailability()
	{
		ItemManager im = ItemManager.Instance;
		if(im == null)
			return;

		ProtoInventoryItem pearlData = im.GetItem("pearl_white");
		if(pearlData == null)
			return;
		
		int currentLevel = SVLevelManager.Instance.Level;
		// Below the pearl unlock level, the third page and its marker are destroyed, which is why
		// the purchase helpers null-check each page.
		if (currentLevel < pearlData.levelUnlock) 
	    {
			Destroy(iapPage3);
			Destroy(pageMark3);
		}
	}

    private void OnPageChange(GameObject panel, GameObject page)
    {
        if (page == iapPage1)
        {
            bannerLabel.text = ZLoc.T("Dialogs", "IAPGetMoreCrowns");            
        }
        else if (page == iapPage2)
        {
            bannerLabel.text = ZLoc.T("Dialogs", "IAPGetMoreCoins");
        }
        else if (page == iapPage3)
        {
            bannerLabel.text = ZLoc.T("Dialogs", "IAPGetMorePearls");
        }
    }

	public void SetPage(string page)
	{
		currencyTypeName = page;
		RaiseViewPage(currencyTypeName);
		SVSnappedBigPanel scrollablePages = scrollablePagesHitZone.GetComponent<SVSnappedBigPanel>();				
		
		// Only "crown", "coin" and "pearl_white" move the pages; any other name still raises the
		// view event but leaves the pages and banner unchanged.
		if(currencyTypeName.Equals("crown"))
	   	{
			bannerLabel.text = ZLoc.T("Dialogs", "IAPGetMoreCrowns");
			scrollablePages.SelectedItem = iapPage1.transform;
		}
		else if(currencyTypeName.Equals("coin"))
		{
			bannerLabel.text =  ZLoc.T("Dialogs", "IAPGetMoreCoins");
			scrollablePages.SelectedItem = iapPage2.transform;
		}
		else if(currencyTypeName.Equals("pearl_white"))
		{
			bannerLabel.text = ZLoc.T("Dialogs", "IAPGetMorePearls");
			scrollablePages.SelectedItem = iapPage3.transform;
		}
	}
	
	public bool HandleGesture(SVGestureEvent gesture)
	{
		// We need to handle the tap because we don't want it to propagate to the HUD stuff behind
		if (gesture is SVTapEvent)
		{
			SVUIManager.Instance.CloseDialog(gameObject, false);
			return true;
		}
		return false;
	}

	public void OnClose()
	{
		
	}
	
	protected override void OnDestroy()
	{
		IsDialogUp = false;
		TormeVexNotifications.PanelSnapped -= OnPageChange;
		TormeVexNotifications.DisablePurchaseEvent -= DisableInAppPurchase;
		TormeVexNotifications.EnablePurchaseEvent -= EnableInAppPurchase;
		
		SVGameNotifications.RaiseIAPDialogClosed();
		if(hideHUD)
		{
	    	HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);
		}
		base.OnDestroy();
	}
	
	/// <summary>
	/// Called from Setup or from a notification, and applies to every page still present.
	/// </summary>
	private void DisableInAppPurchase()
	{
		DisablePurchase(iapPage1);
		DisablePurchase(iapPage2);
		DisablePurchase(iapPage3);
	}
	
	private void DisablePurchase(GameObject page)
	{
		if(page != null)
		{		
			IAPPage purchaseScript = page.GetComponent<IAPPage>();
			if (purchaseScript != null) 
			{
				purchaseScript.DisablePurchase();
			}		
		}
	}
	
	private void EnableInAppPurchase()
	{
		EnablePurchase(iapPage1);
		EnablePurchase(iapPage2);
		EnablePurchase(iapPage3);
	}
	
	private void EnablePurchase(GameObject page)
	{
		if(page != null)
		{
			IAPPage purchaseScript = page.GetComponent<IAPPage>();
			if (purchaseScript != null) 
			{
				purchaseScript.EnablePurchase();
			}		
		}
	}
}
