/*
 * Renders one slot of the neighbor bar in one of three modes: an invite cell when Setup gets no
 * friend, a temporary loading spinner from SetupLoading, or a friend cell with level, farm name,
 * club banner, picture and badges. Tapping a friend opens their profile, tapping the invite cell
 * starts an invite or connect flow, and a context menu offers visit and view-club actions. Only
 * one cell's context menu is tracked as open at a time, through the static _myContextIsUp. A
 * full-screen collider tap, the end of a scroll drag, an opened dialog or destruction each dismiss
 * it.
 */
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using Wellezo.Dravalin;

public class NeighborCell : MonoBehaviour {
    public GameObject addFriendFrame;
    public GameObject friendFrame;
    public GameObject suggestedFriendFrame;

    public UISprite clubBanner;
    public UISprite clubBannerIsLeader;
    public MaskedProfilePicture ProfilePicture;
    public UILabel levelLabel;
    public GameObject contextGroup;
    public UILabel farmLabel;
    public GameObject viewClubButton;
    public GameObject viewClubDisabled;
    public GameObject visitButton;
    public GameObject visitDisabled;
    public GameObject loadingGroup;
    public GameObject SocialHelpBadge;
    public GameObject SpecialPurchaseIconContainer;

    /// <summary>
    /// When true, Update closes an open context menu as soon as any dialog opens.
    /// </summary>
    public bool dismissOnDialogOpen = true;

    // reference to the alliance if we have one
    private AllianceInfo _alliance = null;

    // the socail friend object that this cell represents
    private Friend _friend = null;
    /// <summary>
    /// Full-screen tap catcher created by ShowContexMenu; a non-null value means this cell's menu
    /// is up.
    /// </summary>
    private GameObject contexContainer;
    private BoxCollider containerCollider;

    private UIDragScrollView _dragPanel;

    public SVAlertBadge AlertBadge;

    /// <summary>
    /// Loading-cell state: while _spinning is set, Update deactivates the cell once Time.time
    /// passes _hideSpinning.
    /// </summary>
    private bool _spinning = false;
    private float _hideSpinning = 0;

    private bool cleanupSocialPicturRef;

    /// <summary>
    /// Set by Setup and used to lift the context menu onto the bar and to close the bar on visit.
    /// </summary>
    private NeighborBar _parentNeighborBar;

    public void Setup(Friend a_friend, UIDragScrollView dragPanel = null, NeighborBar parent = null) {
        _friend = a_friend;
        _dragPanel = dragPanel;

        // Forwarding events to the scroll view lets a drag that starts on a cell still scroll the
        // bar.
        UIForwardEvents forward = GetComponent<UIForwardEvents>();
        if (forward != null && dragPanel != null) {
            forward.target = dragPanel.gameObject;
        }

        // A null friend makes this the invite cell. It returns before any friend data is read, so
        // the drag subscription, badge and parent bar are not set for it.
        if (null == _friend) {
            addFriendFrame.SetActive(true);
            friendFrame.SetActive(false);
            return;
        }

        if (null != levelLabel) {
            levelLabel.text = WellezoConvert.ToStringInvariant(_friend.Level);
        }

        if (null != farmLabel) {
            farmLabel.text = ZLoc.T2("Dialogs", "Neighbor_FarmText", "playerName", _friend.FarmName);
        }

        SetFarmClubBanner(_friend.GuildId);

        if(SpecialPurchaseIconContainer != null)
        {
            SpecialPurchaseIconContainer.SetActive(_friend.ShowSpecialPurchaseIcon);
        }

        // Clears any previously loaded picture. A new one loads only when the cell is active in
        // the hierarchy.
        ProfilePicture.CleanupLoadedPicture();
        if (AlertBadge != null) {
            AlertBadge.Key = a_friend.PlayerID;
        }

        if (gameObject.activeInHierarchy) {
            ProfilePicture.StartLoadPicture(_friend.Picture, _friend.IsUsingCustomAvatar());
            ProfilePicture.ShowDefault(_friend.GetMappedDefaultPictureIcon());
            // Custom avatars get a fixed background sprite; for other pictures the background is
            // cleared.
            if(_friend.IsUsingCustomAvatar())
            {
                ProfilePicture.SetBackgroundSprite("avatar_bg_01");
            }
            else
            {
                ProfilePicture.SetBackgroundSprite(null);
            }
        }

        if (null != _dragPanel) {
            // Finishing a drag dismisses this cell's menu; the handler is removed in OnDestroy.
            _dragPanel.scrollView.onDragFinished += OnDragFinished;
        }

		//If there is an set a reference to the social help badge, check to see if the friend sent help and if so show the badge and its color
		if (SocialHelpBadge != null)
		{
			bool wasShown = false;
			SocialHelpBadge.SetActive(SocialHelpManager.Instance.ShouldShowBadgingForPlayer(_friend, out wasShown));
		}

        _parentNeighborBar = parent;
    }

    public void SetupLoading(UIDragScrollView dragPanel, float hideTime) {
        _spinning = true;
        _friend = null;
        _dragPanel = dragPanel;

        UIForwardEvents forward = GetComponent<UIForwardEvents>();
        if (forward != null && dragPanel != null) {
            forward.target = dragPanel.gameObject;
        }

        friendFrame.SetActive(false);
        loadingGroup.SetActive(true);

        // The collider is disabled so that taps on a spinner do nothing.
        BoxCollider collider = GetComponent<BoxCollider>();
        if (null != collider) {
            collider.enabled = false;
        }

        if (null != _dragPanel) {
            _dragPanel.scrollView.onDragFinished += OnDragFinished;
        }
        // NeighborBar passes ten seconds past the moment it built the grid.
        _hideSpinning = hideTime;
    }

    void OnDestroy() {
        // Dismissing here also clears the static open-menu reference if it points to this cell.
        DismissMenu();

        if (null != _dragPanel) {
            _dragPanel.scrollView.onDragFinished -= OnDragFinished;
        }

        if (cleanupSocialPicturRef) {
            SVSocialPictureCache.Handle.TextureRefCount--;
        }
    }

    public void OnDragFinished() {
        DismissMenu();
    }

    void Update() {
        // Runs each frame. An open menu closes when a dialog opens, and a loading cell deactivates
        // itself once its hide time passes.
        if (null != contexContainer && dismissOnDialogOpen && SVUIManager.Instance.AnyOpenDialogs()) {
            DismissMenu();
        }

        if (_spinning && Time.time > _hideSpinning) {
            gameObject.SetActive(false);
            _spinning = false;
        }
    }

    public void SetFarmClubBanner(string clubId) {
        if (clubBanner != null && clubBannerIsLeader != null) {
            // Both banners stay hidden when there is no club or the special purchase icon is
            // shown.
            if (string.IsNullOrEmpty(clubId) || _friend.ShowSpecialPurchaseIcon) {
                clubBanner.gameObject.SetActive(false);
                clubBannerIsLeader.gameObject.SetActive(false);
            } else {
                // A banner name carried on the friend is used directly. Otherwise the club info
                // comes from the cached server lookup and is applied when it arrives.
                if (_friend != null && !string.IsNullOrEmpty(_friend.GuildBanner)) {
                    clubBanner.gameObject.SetActive(true);
                    clubBanner.SetSprite(_friend.GuildBanner);
                } else {
                    AllianceInfo.GetInfoFromServerCached(clubId, delegate(AllianceInfo info) {
                            // bail if we've been destroyed in the meantime
                            if (this == null) {
                                // Unity's overloaded equality makes a destroyed component compare
                                // equal to null.
                                return;
                            }
                            // A null info leaves the banners hidden. On success the info is kept
                            // in _alliance for the profile dialog, and the leader banner is
                            // hidden.
                            bool succeeded = info != null;
                            if (succeeded) {
                                _alliance = info;
                                if (clubBanner != null && clubBannerIsLeader != null) {
                                    clubBanner.gameObject.SetActive(true);
                                    clubBanner.SetSprite(info.BannerIcon);
                                    clubBannerIsLeader.gameObject.SetActive(false);
                                }
                            }
                    });
                }
            }
        }
    }

    /// <summary>
    /// called when a neighbor bar cell is tapped
    /// </summary>
    private void TapMyFriend() {

        // When visits are not allowed, neither the invite flow nor the profile opens.
        if (!NeighborVisitManager.VisitsAllowed()) {
            // can't leave plot
            return;
        }

        // leave my plot and go do work
        if (_friend == null) {
            // Invite non-friends via MFS
            SocialManager sm = SocialManager.Instance;
            if (sm == null) {
                return;
            }

            // Offline shows a five-second toaster. When Facebook is signed in, the invite dialog
            // opens directly. Otherwise a connect dialog opens, and if its connect button was
            // used, opening the invite dialog becomes the social manager's on-connect action.
            if (!SocialManager.FastConnectivityCheck()) {
                ToasterHelper.ShowMDSToaster(5f);
            } else if (SocialManager.IsFacebookAuthenticated) {
                OpenInstallMFS();
            } else {
                FriendsConnectDialog dialog = DialogManager.Instance.OpenCustomDialog<FriendsConnectDialog>();
                if (dialog != null) {
                    dialog.onlyFacebook = WellezoMiSocial.AnyFriendChannels();

                    dialog.OnClose = delegate (bool connectButtonClicked, bool incentivizedConnect) {
                            if (connectButtonClicked) {
                                sm.OnSocialConnect = OpenInstallMFS;
                            }
                    };

                }
            }

        } else {
            if (_friend == null) {
                return;
            }

            // _alliance stays null unless a club lookup from SetFarmClubBanner has already
            // succeeded.
            RichProfileDialog neighborDialog = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
            if (neighborDialog != null) {
                neighborDialog.Initialize(null, _friend, _alliance);
            }
        }
    }

    private void OpenInstallMFS() {
        MFSMainDialog.ShowInstallInviteMFS("hud_invite", "neighbor_bar", "", "Invite", SocialManager.RequestType.Invite);
    }

    /// <summary>
    /// The one cell whose context menu is open, shared by all cells so that opening a menu closes
    /// any other.
    /// </summary>
    private static NeighborCell _myContextIsUp = null;
    /// <summary>
    /// shows the context menu
    /// </summary>
    private void ShowContexMenu() {
        if (_myContextIsUp != null) {
            _myContextIsUp.DismissMenu();
        }

        // The player's own cell shows no menu, although any other open menu has already been
        // dismissed above. IDs are compared as invariant strings.
        if (_friend.PlayerID == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID)) {
            // don't bother if this is ourselve's ding
            return;
        }

        // show our menu
        if (contextGroup != null) {
            contextGroup.gameObject.SetActive(true);
            // show the disabled club button when the club can't be viewed
            if (viewClubButton != null && (SVGameManager.VisitMode || string.IsNullOrEmpty(_friend.GuildId) || AllianceV2ManagerDialog.WaitingForInfoToOpen)) {
                viewClubButton.gameObject.SetActive(false);
                if (viewClubDisabled != null) {
                    viewClubDisabled.gameObject.SetActive(true);
                }
            } else {
                viewClubButton.gameObject.SetActive(true);
                if (viewClubDisabled != null) {
                    viewClubDisabled.gameObject.SetActive(false);
                }
            }

            // handle the visit button
            if (SVGameManager.VisitMode && _friend.PlayerID == WellezoConvert.ToStringInvariant(NeighborVisitManager.NeighborPlayerID)) {
                // DISABLED
                if (visitDisabled != null) {
                    // The visit button is disabled only for the neighbor currently being visited.
                    visitDisabled.gameObject.SetActive(true);
                }
                visitButton.gameObject.SetActive(false);
            } else {
                // ENABLED
                if (visitDisabled != null) {
                    visitDisabled.gameObject.SetActive(false);
                }
                visitButton.gameObject.SetActive(true);
            }
        }

        // create our clickable container
        contexContainer = NGUITools.AddChild(gameObject);

        // add a collider
        containerCollider = SVPhysicsHelper.AddCollider<BoxCollider>(contexContainer);
        // this might be insufficient
        containerCollider.size = SVUIManager.Instance.FullScreenDimensions;

        containerCollider.center = new Vector3(0, 0, .02f);

        // and add our clicker message
        UIButtonMessage msg = contexContainer.AddComponent<UIButtonMessage>();
        // A click anywhere on the full-screen catcher sends DismissMenu to this cell, so tapping
        // outside the menu closes it.
        msg.target = this.gameObject;
        msg.functionName = "DismissMenu";

        // move context group to be on top of the neighorbar
        if (_parentNeighborBar != null) {
            contextGroup.transform.parent = _parentNeighborBar.gameObject.transform;
        }
        // The group is placed at the cell's world position after any reparenting.
        contextGroup.transform.position = gameObject.transform.position;

        _myContextIsUp = this;
    }

    private void RemoveContexContainer() {
        if (contexContainer != null) {
            // Destroying the container removes its collider with it, so both references are
            // cleared.
            NGUITools.Destroy(contexContainer);
            containerCollider = null;
            contexContainer = null;
        }
    }

    /// <summary>
    /// dismisses the context menu
    /// </summary>
    public void DismissMenu() {
        if (contextGroup != null) {
            contextGroup.gameObject.SetActive(false);
        }

        RemoveContexContainer();

        // Only the cell that owns the static slot clears it, so dismissing a stale menu does not
        // forget another cell's open menu.
        if (_myContextIsUp == this) {
            _myContextIsUp = null;
        }
    }


    /// <summary>
    /// called when the visit button is clicked - leave our island go to theirs
    /// </summary>
    private void OnVisit() {
        // The menu, all dialogs and the bar are closed before the visit is scheduled with
        // friend_bar as its source.
        DismissMenu();

        SVUIManager.Instance.CloseAllDialogs();

        if (_parentNeighborBar != null) {
            _parentNeighborBar.Close();
        }

        NeighborVisitManager.Instance.DelayedVisit(_friend, "friend_bar");
    }

    /// <summary>
    /// called when we want to view this neighbors club info
    /// </summary>
    private void OnViewClubs() {

        DismissMenu();

        // While visiting, only the menu is dismissed and no club dialog opens.
        if (!SVGameManager.VisitMode) {
            AllianceManager.OpenManagerOrLockedDialog(false, _friend.GuildId);
        }
    }
}
