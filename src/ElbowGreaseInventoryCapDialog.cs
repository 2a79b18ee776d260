/*
 * Dialog reporting how much "elbowgrease" currency the player holds against its cap, and logging
 * view, okay and close stats. Both buttons log their action and then close this dialog together
 * with the community dialog when one exists.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class ElbowGreaseInventoryCapDialog : MonoBehaviour
{
    public UILabel CountLabel;

    void Start()
    {
        if (CountLabel != null)
        {
            SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
            // With the minimum set to the count itself, the clamp only caps it at the max: a count
            // of 120 with a max of 100 shows 100, while 80 stays 80.
            string formattedString = LocaleFormatter.formatNumber(
                Mathf.Clamp(inventory.GetCount("elbowgrease"), inventory.GetCount("elbowgrease"), inventory.GetMaxValue("elbowgrease")),
                "number",
                false);
            CountLabel.text = ZLoc.T2("Dialogs", "ElbowGreaseInventoryMax_count",
                new object[] { "current", formattedString, "max", inventory.GetMaxValue("elbowgrease") });
        }
        StatManager.Instance.TrackCount("hud_clicks", "golden_glove", "golden_glove_limit_reached", "view", 1);
    }

    void OnOkClicked(GameObject target)
    {
        StatManager.Instance.TrackCount("hud_clicks", "golden_glove", "golden_glove_limit_reached", "okay", 1);
        Close();
    }

    /// <summary>
    /// The community dialog is closed as well, and only when its instance and game object are
    /// present.
    /// </summary>
    void Close()
    {
        SVUIManager.Instance.CloseDialog(gameObject, false);
        if (CommunityDialog.Instance != null && CommunityDialog.Instance.gameObject != null)
        {
            SVUIManager.Instance.CloseDialog(CommunityDialog.Instance.gameObject, false);
        }
    }

    /// <summary>
    /// The close handler differs from the okay handler only in the action label it logs.
    /// </summary>
    void OnCloseClicked(GameObject target)
    {
        StatManager.Instance.TrackCount("hud_clicks", "golden_glove", "golden_glove_limit_reached", "close", 1);
        Close();
    }
}
