/*
 * MOTD card whose action button closes its host dialog, sets the Bono_On_Board flag to 1 and opens
 * the BonoCollection custom MOTD, while the close button only closes the host dialog.
 */
using UnityEngine;


public class BonoOnBoardMOTD : MonoBehaviour, IMotdData
{
    public UILabel UnlockLabel;

    public ProtoMotd MotdData { get; set; }

    public MotdMainDialog MotdMainDialog { get; set; }

    void OnActionClick()
    {
        ClosePanel();

        InventoryHelper.SetFlag("Bono_On_Board", 1);
        global::MotdMainDialog.OpenCustomMotd(MotdCardType.BonoCollection, false, false, false, null, null);
    }

    void OnCloseClick()
    {
        ClosePanel();
    }

    public void ClosePanel()
    {
        if (MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject, false);
        }
    }
}
