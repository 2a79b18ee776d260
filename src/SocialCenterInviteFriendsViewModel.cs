/*
 * Exposes the player's display friend code, whether the player is signed in to Facebook, and
 * whether the friend limit has been reached. It also opens the install invite screen for Facebook
 * invites. Each value is read from the social and graph managers on every access.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class SocialCenterInviteFriendsViewModel : ViewModelBase
{

    public SVDialog Dialog;

	public SocialCenterInviteFriendsViewModel()
	{
	}

	// Use this for initialization
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
        base.Initialize(parent, models);
	}

    public bool IsBusy { get; private set; }

    public string FriendCode
    {
        get
        {
            return GraphManager.Instance.FriendCodes.GetMyDisplayFriendCode();
        }
    }

    public bool IsConnectedToFB
    {
        get
        {
            return SocialManager.IsFacebookAuthenticated;
        }
    }

    public bool CanInvite
    {
        get
        {
            // Inviting is allowed only while the graph manager does not report the friend maximum.
            return !GraphManager.IsAtFriendMax();
        }
    }

    public void ShowFBInviteMFS()
    {
        // Fixed tracking labels are passed together with the invite request type.
        MFSMainDialog.ShowInstallInviteMFS("invite",
                                            "social_center",
                                            "beach_buddies",
                                            "Invite",
                                            SocialManager.RequestType.Invite);
    }
}
