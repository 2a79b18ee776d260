/*
 * Picks which of four empty-friends panels to show, and offers button handlers that open the
 * matching invite dialog. SetContents runs again each time the object is enabled and whenever 3x
 * mode changes.
 */
using UnityEngine;
using Wellezo.Dravalin;
using Wellezo.Dravalin.Services.Graph;

public class NoFriendsViewController : MonoBehaviour
{
	public GameObject InvitesOnContainer;
	public GameObject BeachBuddiesOnContainer;
	public GameObject FacebookConnectedContainer;
	public GameObject DefaultContainer;
	
	private bool is3xMode = false;

	void OnEnable()
	{
		SetContents();
	}
	
	void SetContents()
	{
		// Panels are checked in priority order: the invites experiment, then the graph service
		// unless in 3x mode, then a Facebook sign-in, then the default panel.
		if (Invitesv2Manager.Instance.Invitesv2ExperimentIsOn) {
            SetContainer(InvitesOnContainer);
        } else if (GraphManager.ShouldUseGraphService() && !is3xMode) {
			// 3x never does Graph & Beach Buddies
			SetContainer(BeachBuddiesOnContainer);
		} else if (SocialManager.IsFacebookAuthenticated) {
			SetContainer(FacebookConnectedContainer);
		} else {
			SetContainer(DefaultContainer);
		}
	}
	
	void SetContainer(GameObject container)
	{
		// Each panel is active only when it is the chosen one, so only the chosen panel shows.
		InvitesOnContainer.SetActive(container == InvitesOnContainer);
		BeachBuddiesOnContainer.SetActive(container == BeachBuddiesOnContainer);
		FacebookConnectedContainer.SetActive(container == FacebookConnectedContainer);
		DefaultContainer.SetActive(container == DefaultContainer);
	}

	public void OpenInviteMFS()
	{
        MFSMainDialog.ShowInstallInviteMFS("invite", "social_center", "", "Invite", SocialManager.RequestType.Invite);
	}

    public void OpenInvitesV2Dialog() {
        if (Invitesv2Manager.Instance.Invitesv2ExperimentIsOn) {
            // The interaction time is recorded before the dialog opens. Nothing happens when the
            // experiment is off.
            TuningManager.Instance.SetTuningTimestamp("LastInvitesV2Interaction", SVTime.CurrentUnix());
            Invitesv2_InviteFriendsDialogViewModel viewModel = SVUIManager.Instance.OpenCustomDialog<Invitesv2_InviteFriendsDialogViewModel>();
            viewModel.Initialize(null);
        }
    }

	public void OpenBeachBuddiesInvites()
	{
        // Opens only when a graph manager instance exists and the graph service is in use.
        if (GraphManager.Instance != null && GraphManager.ShouldUseGraphService())
        {   
            SocialCenterInviteFriendsViewModel viewModel = SVUIManager.Instance.OpenCustomDialog<SocialCenterInviteFriendsViewModel>();
            if (viewModel != null)
                viewModel.Initialize(null);
        }
	}

	public void set3xMode(bool is3x)
	{
		is3xMode = is3x;
		SetContents();
	}
}
