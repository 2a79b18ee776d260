/*
 * Shows the IAP product panel as an MOTD card with a banner naming the hard currency. Awake
 * subscribes to the purchase enable and disable notifications, and OnDestroy removes them. Start
 * rebuilds the product list, enables purchasing and fills the banner label and icon from the
 * hard-currency item.
 */
using UnityEngine;

using Legacy.Wellezo.Dravalin.ZLocalization;

public class RepeatBuyerMOTD : IAPPanel, IMotdData
{
    public SVLocLabel bannerLabel;
    public UISprite bannerIcon;

    ProtoMotd motdData;
    public ProtoMotd MotdData {
        get { return this.motdData;}
        set { this.motdData = value;}
    }

    MotdMainDialog motdMainDialog;
    public MotdMainDialog MotdMainDialog {
        get { return this.motdMainDialog;}
        set { this.motdMainDialog = value;}
    }

    void Awake()
    {
        TormeVexNotifications.DisablePurchaseEvent += DisableInAppPurchase;
        TormeVexNotifications.EnablePurchaseEvent += EnableInAppPurchase;
    }

    void Start()
    {
        if (!Application.isPlaying)
        {
            // Special hack for Editor
            return;
        }

        SVDialog sVDialog = GetComponent<SVDialog>();
        
        if (sVDialog != null)
        {
            // OnClose has an empty body, so closing the dialog runs no extra logic here.
            sVDialog.CloseDelegate = OnClose;
        }
        
        RebuildIAPProductsPanel();
        EnableInAppPurchase();
        
        string hardCurrencyType = IAPManager.IAPPageCurrencyTypeToString(IAPPageCurrencyType.HardCurrency);
        ProtoInventoryItem key = ItemManager.Instance.GetItem(hardCurrencyType);
        ILocalizerToken hardCurrencyItemNameToken = key.GetItemNameToken();
        bannerLabel.Localize("itemName", hardCurrencyItemNameToken);
        
        if (bannerIcon != null)
        {
            UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(key.Icon);
            if (atlas != null)
            {
                // MakePixelPerfect resizes the sprite, so the prefab's scale is saved and restored
                // around it. Without an atlas for the icon, the sprite is left as authored.
                Vector3 iconScale = bannerIcon.transform.localScale;
                bannerIcon.atlas = atlas;
                bannerIcon.spriteName = key.Icon;
                bannerIcon.MakePixelPerfect();
                bannerIcon.transform.localScale = iconScale;
            }
        }
    }
    
    public bool HandleGesture(SVGestureEvent gesture)
    {
        // Any tap closes the dialog and returns true to mark the gesture handled; other gestures
        // pass through.
        if (gesture is SVTapEvent)
        {
            SVUIManager.Instance.CloseDialog(gameObject);
            return true;
        }
        
        return false;
    }
    
    public void OnClose()
    {
        
    }

    private void OnCloseClick()
    {
        this.ClosePanel();
    }

    public void ClosePanel()
    {
        SVDialog sVDialog = GetComponent<SVDialog>();
        // With its own SVDialog the panel closes itself; otherwise it closes the main MOTD dialog,
        // or nothing when that is unset.
        if (sVDialog == null)
        {
            if (this.MotdMainDialog != null)
            {
                SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject, false);
            }
        }
        else
        {
            SVUIManager.Instance.CloseDialog(this.gameObject, false);
        }
    }

    void OnDestroy()
    {
        TormeVexNotifications.DisablePurchaseEvent -= DisableInAppPurchase;
        TormeVexNotifications.EnablePurchaseEvent -= EnableInAppPurchase;
    }
}
