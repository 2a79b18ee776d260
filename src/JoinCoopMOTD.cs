/*
 * A message-of-the-day card that sends the player into the co-op alliance flows. Each
 * call-to-action button runs an AllianceManager entry point and then closes the card. Close
 * chooses what to close by whether this object carries its own SVDialog.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class JoinCoopMOTD : MonoBehaviour, IMotdData
{
    public ProtoMotd MotdData { get; set; }

    public MotdMainDialog MotdMainDialog { get; set; }

    void Start()
    {
        if (!Application.isPlaying) return;
    }

    public void OnCallToActionClick()
    {
        AllianceManager.OpenManagerOrLockedDialog();
        Close();
    }

    public void OnEventCallToActionClick()
    {
        AllianceManager.JoinCoopForEventFlow();
        Close();
    }

    public void OnCloseClick()
    {
        Close();
    }

    public void Close()
    {
        // If hosted as its own SVDialog, this object is closed. Otherwise it is a card inside a
        // MotdMainDialog, and if none was assigned nothing closes.
        var svDialog = this.GetComponent<SVDialog>();
        if (svDialog == null)
        {
            if (this.MotdMainDialog != null)
                SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
        }
        else
        {
            SVUIManager.Instance.CloseDialog(this.gameObject);
        }
    }
}
