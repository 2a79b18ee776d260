/*
 * Shows either an intro view or an out-of-stock info view, chosen by whether the "elbowGreaseFTUE"
 * inventory flag is still 0. While that flag is 0, the first ask-friends or close click sprays the
 * starting grant of elbow grease at the camera focus and sets the flag to 1. From then on every
 * check reports the player as ineligible, so the grant happens once. Each branch tracks its own
 * view, okay or close stat before the panel closes.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class OutOfElbowGreaseDialog : MonoBehaviour, IMotdData
{
    public GameObject IntroMotdContent;
    public GameObject OutOfElbowGreaseContent;
    const string kFirstTimeElbowGrease = "elbowGreaseFTUE";

    /// <summary>
    /// Read from the database settings on every access and cast to int.
    /// </summary>
    static int NumStartingElbowGrease { get { return (int)PelneVexDatabase.GetSetting("GiftingInitialElbowGreaseGrant"); } }

    public ProtoMotd MotdData { get; set; }         // required for IMotdData
    public MotdMainDialog MotdMainDialog { get; set; }

    #region MONOBEHAVIOUR

    void Start()
    {
        ToggleDialog(IsEligible());
    }

    #endregion

    #region ELIGIBILITY

    public static bool IsEligible()
    {
        // A flag value of 0 means the starting grant has not been given yet.
        return (InventoryHelper.GetFlag(kFirstTimeElbowGrease) == 0);
    }

    #endregion

    #region BUTTONS

    void OnAskFriendsClicked(GameObject target)
    {
        if (IsEligible())
        {
            GiftElbowGrease();
            StatManager.Instance.TrackCount("hud_clicks", "motd", "MOTD_golden_glove_intro", "okay");
            ClosePanel(true);
        }
        else
        {
            StatManager.Instance.TrackCount("hud_clicks", "dialog", "MOTD_golden_glove_info", "okay");
            ClosePanel();
        }
    }

    void OnCloseClick()
    {
        if (IsEligible())
        {
            GiftElbowGrease();
            StatManager.Instance.TrackCount("hud_clicks", "motd", "MOTD_golden_glove_intro", "close");
        }
        else
        {
            StatManager.Instance.TrackCount("hud_clicks", "dialog", "MOTD_golden_glove_info", "close");
        }
        ClosePanel();
    }

    #endregion

    #region FTUE

    void GiftElbowGrease()
    {
        // The eligibility check is repeated here, so calling this twice still grants only once.
        if (IsEligible())
        {
            SVUIManager.Instance.SprayDoobersForResource("elbowgrease", NumStartingElbowGrease, 1, SVRtsCameraController.Instance.GetCameraFocus());
            // Setting the flag after the spray makes IsEligible false for every later click.
            InventoryHelper.SetFlag(kFirstTimeElbowGrease, 1);
        }
    }

    #endregion HELPERS

    void ClosePanel(bool doinker = false)
    {
        // With an SVDialog on this object the panel is a standalone dialog; otherwise it sits
        // inside the main MOTD dialog, and that dialog is closed.
        SVDialog svd = GetComponent<SVDialog>();
        if (svd == null)
        {
            if (this.MotdMainDialog != null) SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
        }
        else
        {
            SVUIManager.Instance.CloseDialog(gameObject);
        }
        if (doinker)
        {
        }
    }

    void ToggleDialog(bool firstTime)
    {
        // Both content objects must be assigned; if either is missing, nothing is toggled and no
        // view stat is tracked.
        if (IntroMotdContent != null && OutOfElbowGreaseContent != null)
        {
            if (firstTime)
            {
                IntroMotdContent.SetActive(true);
                OutOfElbowGreaseContent.SetActive(false);
                StatManager.Instance.TrackCount("hud_clicks", "motd", "MOTD_golden_glove_intro", "view");
            }
            else
            {
                IntroMotdContent.SetActive(false);
                OutOfElbowGreaseContent.SetActive(true);
                StatManager.Instance.TrackCount("hud_clicks", "dialog", "MOTD_golden_glove_info", "view");
            }
        }
    }
}
