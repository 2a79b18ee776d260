/*
 * Opens the in-app purchase store. PerformAction shows an offline dialog when there is no
 * connectivity, an info toaster when the purchaser has no purchasable items, and otherwise calls
 * OpenBuyPage. That method returns if the IAP dialog is already up and closes the nearest
 * enclosing dialog unless leaveDialogOpen is set. It then queues either the buy page dialog or the
 * legacy IAP dialog. The legacy path starts a performance timer and subscribes a one-shot handler
 * that stops the timer on the next panel snap.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin;

public class ButtonOpenInAppPurchaseDialog : SVButtonAction
{
    public SVDialog inAppPurchaseDialogPrefab;

    public IAPPageCurrencyType pageName;

    /// <summary>
    /// Seconds the no-items toaster stays on screen.
    /// </summary>
    public float toasterTimeout = 3.0f;

    public bool isQueued;
    public bool forceHideHUD;
    public bool leaveDialogOpen;
        
    private const string PERF_TRACK_OPEN = "Open_IAPv2Dialog";

    private Wellezo.Payments.IAP.InAppPurchaserBase InAppPurchaser
    {
        get { return Wellezo.Payments.IAP.InAppPurchasePackage.instance.InAppPurchaser; }
    }

    protected override void PerformAction()
    {
        base.PerformAction();

        if(!SocialManager.FastConnectivityCheck())
        {
            SVGenericDialog.OpenLocalized("IAPOfflineTitle", "IAPOfflineBody", "OK");
        }
        else if(InAppPurchaser == null || InAppPurchaser.PurchasableItemsById == null || InAppPurchaser.PurchasableItemsById.Count == 0)
            ToasterHelper.ShowInfoToaster(Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "MECO_None_Item"), toasterTimeout);
        else
            OpenBuyPage(false, true);
    }

    private void OpenBuyPage(bool showAllOffers, bool showToggleButton)
    {
        if (IAPv2Dialog.IsDialogUp)
            return;
        
        SVDialog parentDialog = null;
        // Walks up from this object through its parents, stopping at the first SVDialog found or
        // after the root.
        for (Transform transform = this.transform; parentDialog == null && transform != null; transform = transform.parent)
            parentDialog = transform.gameObject.GetComponent<SVDialog>();
        
        if (parentDialog != null && !leaveDialogOpen)
            SVUIManager.Instance.CloseDialog(parentDialog.gameObject);
        
        // if it's using prefab.
        if (IAPManager.UseNewDialog())
        {
            SVUIManager.Instance.QueueCustomDialog<BuyPageDialog>(delegate(GameObject dialog, object data)
                                                                  {
                if (dialog != null)
                {
                    BuyPageDialog buyPageDialog = dialog.GetComponent<BuyPageDialog>();
                    if (buyPageDialog != null)
                    {
                        buyPageDialog.Initialize();
                    }
                }
            });
        }
        else
        {
            //legacy path
            StatManager.Instance.InitTrackPerf(PERF_TRACK_OPEN);
            TormeVexNotifications.PanelSnapped += FirstLoadPanelSnappedHandler;
            
            // Evaluated after the parent dialog has been closed, so the HUD is hidden when no
            // other dialog remains open or when forceHideHUD is set.
            bool hideHUD = !SVUIManager.Instance.AnyOpenDialogs();
            hideHUD = hideHUD || forceHideHUD;
            
            SVUIManager.Instance.QueueOrOpenDialog(inAppPurchaseDialogPrefab, isQueued, delegate(GameObject dialog, object data)
                                                   {
                IAPv2Dialog dlg = dialog.GetComponent<IAPv2Dialog>();
                dlg.Setup(pageName, true, showToggleButton, hideHUD, GameMECOManager.Singleton.IsPurchaseAllowed);
            });
        }
    }
    
    
    public void FirstLoadPanelSnappedHandler(GameObject panel, GameObject gameObject)
    {
        // Unsubscribes first, so only the first panel snap after opening completes the timer.
        TormeVexNotifications.PanelSnapped -= FirstLoadPanelSnappedHandler;
        StatManager.Instance.CompleteTrackPerf(PERF_TRACK_OPEN);
    }
}
