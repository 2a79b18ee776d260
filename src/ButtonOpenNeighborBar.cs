/*
 * A HUD button that opens the social center. PerformAction is skipped for players marked as
 * cheaters and checks connectivity. It then either requests Facebook friend permissions before
 * queueing the social center or, with no Facebook login or graph service, opens the friends
 * connect dialog. If the player presses connect there, the social manager's connect hook is set to
 * request permissions, show an install invite and then the social center. SimulateClick defers the
 * same action until no dialog is open. The last constructed instance of exactly this type is kept
 * in a static field.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin;

public class ButtonOpenNeighborBar : SVButtonAction
{
    public GameObject SpeedSeedBar;

    public static ButtonOpenNeighborBar Instance;

    bool delayedAction = false;
    bool disableForCheaters = false;

    /// <summary>
    /// Runs at construction; the exact type check keeps subclasses from replacing Instance.
    /// </summary>
    public ButtonOpenNeighborBar()
    {
        if (this.GetType() == typeof(ButtonOpenNeighborBar))
            Instance = this;
    }

    private void Start()
    {
        CheckMarkForCheater();
        // The cheater check runs once now and again on each CheckMarkedAsCheater notification.
        // Friend list updates create alerts for new app friends. Both subscriptions are removed in
        // OnDestroy.
        SVGameNotifications.CheckMarkedAsCheater += CheckMarkForCheater;
        GraphManager.OnFriendsListUpdated += OnFriendsDataUpdated;
        OnFriendsDataUpdated();
    }

    private void OnDestroy()
    {
        SVGameNotifications.CheckMarkedAsCheater -= CheckMarkForCheater;
        GraphManager.OnFriendsListUpdated -= OnFriendsDataUpdated;
    }

    private void OnFriendsDataUpdated()
    {
        SocialManager sm = SocialManager.Instance;
        if (sm != null)
            sm.CreateAlertsForNewAppFriends();
    }

    private void CheckMarkForCheater()
    {
        UIButtonPlayAnimation btnPlayAnim = this.GetComponent<UIButtonPlayAnimation>();
        disableForCheaters = false;

        if (PlayerPurchaseTracker.IsMarkedAsCheater())
        {
            disableForCheaters = true;
        }

        // disable the buttonPlayAnimation (which has the UIButton with the collider)
        if (btnPlayAnim != null)
        {
            // Works together with the early return in PerformAction, which also checks
            // disableForCheaters.
            btnPlayAnim.enabled = !disableForCheaters;
        }
    }

    void Update()
    {
        // Polled each frame so a simulated click fires as soon as no dialog is open. PerformAction
        // clears the flag, except for a player marked as a cheater, in which case polling
        // continues.
        if (delayedAction && !SVUIManager.Instance.AnyOpenDialogs())
        {
            PerformAction();
        }
    }

    public void SimulateClick()
    {
        delayedAction = true;
    }

    protected override void PerformAction()
    {
        if (disableForCheaters)
            return;

        delayedAction = false;
        base.PerformAction();

        SocialManager sm = SocialManager.Instance;

        if (sm == null)
        {
            return;
        }

        if(!SocialManager.FastConnectivityCheck())
        {
            ToasterHelper.ShowMDSToaster(5f);
        }
        else if (SocialManager.IsFacebookAuthenticated || GraphManager.ShouldUseGraphService())
        {
            SocialManager.CheckAskFbFriendPerms(ShowSocialCenter);
        }
        else
        {
            FriendsConnectDialog dialog = DialogManager.Instance.OpenCustomDialog<FriendsConnectDialog>();
            if (dialog != null)
            {
                dialog.onlyFacebook = WellezoMiSocial.AnyFriendChannels();

                dialog.OnClose = delegate(bool connectButtonClicked, bool incentivizedConnect)
                {
                    if (connectButtonClicked)
                    {
                        sm.OnSocialConnect = OpenInviteDialogAndShowNeighborBar;
                    }
                };
            }
        }
    }

    private void ShowNeighborBarAndInvite()
    {
        MFSMainDialog.ShowInstallInviteMFS("hud_invite", "neighbor_bar", string.Empty, "Invite", SocialManager.RequestType.Invite);
        ShowSocialCenter();
    }

    private void OpenInviteDialogAndShowNeighborBar()
    {
        if (this != null)
        {
            SocialManager.CheckAskFbFriendPerms(ShowNeighborBarAndInvite);
        }
    }

    private void ShowSocialCenter()
    {
        SVUIManager.Instance.QueueCustomDialog<SocialCenterDialog>(delegate(GameObject dialog, object data)
        {
            if (dialog != null)
            {
                SocialCenterDialog socialCenterDialog = dialog.GetComponent<SocialCenterDialog>();
                if (socialCenterDialog != null)
                {
                    socialCenterDialog.Initialize(null);
                }
            }
        });
    }

    public void SetupSpeedSeedVisitBar(bool status)
    {
        if (SpeedSeedBar != null)
        {
            SpeedSeedBar.SetActive(status);
            SpeedSeedBar.GetComponent<SpeedSeedVisit>().SetupBar();
        }
    }
}
