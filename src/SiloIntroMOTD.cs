/*
 * Intro card offering a silo. The purchase button closes the card and then opens the market on the
 * Silo_01 item, and the close button just closes the card.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class SiloIntroMOTD : MonoBehaviour, IMotdData
{
    ProtoMotd motdData;
    public ProtoMotd MotdData
    {
        get { return motdData; }
        set { motdData = value; }
    }

    MotdMainDialog motdMainDialog;
    public MotdMainDialog MotdMainDialog
    {
        get { return motdMainDialog; }
        set { motdMainDialog = value; }
    }

    #region Button Events
    private void OnPurchaseClick()
    {
        this.CloseAndOpenMarket();
    }

    private void OnCloseClick()
    {
        this.ClosePanel();
    }
    #endregion

    private void CloseAndOpenMarket()
    {
        this.ClosePanel();
        Market.OpenDialog("Silo_01");
    }

    public void ClosePanel()
    {
        // Closes the hosting main dialog when one is set, and otherwise this object's own dialog.
        if (this.MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject, false);
        }
        else
        {
            SVUIManager.Instance.CloseDialog(this.gameObject, false);
        }
    }
}
