/*
 * Handles the ask-for-help flow when the player runs out of speed seed. Once the connectivity
 * check passes, a player who is Facebook-authenticated, or whose Facebook gifting is replaced,
 * goes to PopMFS. PopMFS opens either the social center or the community gifting dialog and then
 * closes this panel. Other players see this panel closed and a Facebook-only connect dialog
 * opened, and a successful connect there reopens the speed seed request. Closing and toggling act
 * on this object's own SVDialog when present, otherwise on the main MOTD dialog.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class OutOfSpeedSeedDialog : MonoBehaviour, IMotdData
{
    public ProtoMotd MotdData { get; set; }		// required for IMotdData
    public MotdMainDialog MotdMainDialog { get; set; }

    #region BUTTONS

    void OnAskFriendsClicked(GameObject target)
    {
        if (!SocialManager.FastConnectivityCheck())
        {
            ToasterHelper.ShowMDSToaster(5f); // fail: 1827513
            return;
        }

        if (SocialManager.IsFacebookAuthenticated || SocialGiftManager.ShouldReplaceFacebookGifting)
        {
            PopMFS();
        }
        else
        {
            SVUIManager.Instance.CloseDialog(gameObject);
            SocialManager social = SocialManager.Instance;
            if (social != null)
            {
                FriendsConnectDialog dlg = SVUIManager.Instance.OpenCustomDialog<FriendsConnectDialog>();
                if (dlg != null)
                {
                    ButtonConnectToFacebook[] btn = dlg.gameObject.GetComponentsInChildren<ButtonConnectToFacebook>();
                    // All connect buttons share this one callback, and only a successful connect
                    // (true) reopens the request.
                    System.Action<bool> callback = delegate(bool b)
                    {
                        if (b)
                        {
                            SVUIManager.Instance.StartOpenDialogAfterConnect(SocialManager.IsFacebookAuthenticated, "SpeedSeedRequest");
                        }
                    };
                    foreach (ButtonConnectToFacebook b in btn)
                    {
                        b.callback = callback;
                    }
                    dlg.messageText = ZLoc.T2("Dialogs", "OutOfSpeedSeed_fbconnect");
                    dlg.onlyFacebook = true;
                }
            }
        }
    }

    void PopMFS()
    {
        // A second reachability check; when offline it only shows the toaster, yet the okay stat
        // below is still tracked.
        if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
        {
            ToasterHelper.ShowMDSToaster(5f); // fail: 1827513
        }
        else
        {
            if (SocialGiftManager.ShouldReplaceFacebookGifting)
            {
                SocialCenterDialog friendsDlg = SVUIManager.Instance.OpenCustomDialog<SocialCenterDialog>();
                friendsDlg.Initialize(null, "sunshine");
            }
            else
            {
                SVDialog dialogPrefab = SVUIManager.Instance.GetCustomDialogPrefab<CommunityDialog>();
                CommunityDialog dialog = SVUIManager.Instance.OpenDialog(dialogPrefab, -1).GetComponent<CommunityDialog>();
                if (dialog != null)
                {

                    // When the community dialog starts, SpeedSeedTabSelect selects the send tab
                    // and then removes itself, so it runs once per subscription.
                    CommunityDialog.OnCommunityDialogStarted += new System.Action(SpeedSeedTabSelect);
                }
                // The request tab becomes the default only while that experiment is inactive.
                if (!SendGiftsPanel3X.experimentIsActive)
                {
                    dialog.GetComponentInChildren<SendGiftsPanel>().defaultToRequestTab = true;
                }
            }

            // OnCloseClick also tracks the close stat, so this path records both okay and close.
            OnCloseClick();
        }

        StatManager.Instance.TrackCount("hud_clicks", "dialog", "need_more_speed_seed", "okay");
    }

    void SpeedSeedTabSelect()
    {
        if (CommunityDialog.Instance != null && CommunityDialog.Instance.GiftingSendTab != null)
        {
            CommunityDialog.Instance.GiftingSendTab.Select();
        }
        // A fresh delegate with the same target and method compares equal, so this removes the
        // earlier subscription.
        CommunityDialog.OnCommunityDialogStarted -= new System.Action(SpeedSeedTabSelect);
    }

    void OnCloseClick()
    {
        SVDialog svd = GetComponent<SVDialog>();
        if (svd == null)
        {
            if (this.MotdMainDialog != null) SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
        }
        else
        {
            SVUIManager.Instance.CloseDialog(gameObject);
        }
		StatManager.Instance.TrackCount("hud_clicks", "dialog", "need_more_speed_seed", "close");
    }

    #endregion

    /// <summary>
    /// Shows or hides either this dialog or the main MOTD dialog, using the same rule as
    /// OnCloseClick.
    /// </summary>
    void ToggleDialog(bool show)
    {
        SVDialog svd = GetComponent<SVDialog>();
        if (svd == null)
        {
            if (this.MotdMainDialog != null) this.MotdMainDialog.gameObject.SetActive(show);
        }
        else
        {
            gameObject.SetActive(show);
        }
    }
}
