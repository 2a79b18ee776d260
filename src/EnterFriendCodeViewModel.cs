/*
 * Sends a friend invite from a typed code and reports the outcome. InviteFriend upper-cases the
 * input, marks the view busy and starts the request. OnInviteComplete clears the busy flag and
 * shows a toast chosen by the result; on success it also tracks the event and closes the dialog.
 */
using UnityEngine;
using Wellezo.Core.Util;
using Legacy.Wellezo.Dravalin.ZLocalization;
using Wellezo.Dravalin.Services.Graph;

public class EnterFriendCodeViewModel : ViewModelBase
{
	public SVDialog Dialog;
	public float ToastTimeout = 1.0f;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent,models);
	}

	void OnInviteComplete(bool success, SendInviteResult result)
	{
		// Busy is cleared first on every completion, so a later InviteFriend call can proceed even
		// after errors or a cancel.
		IsBusy = false;
		this.NotifyPropertyChanged("IsBusy");

		if(success)
		{
			ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "InviteFriendsDialog_Success", new object[0]) , ToastTimeout);
			StatManager.Instance.TrackCount("hud_clicks", "social_center", "beach_buddies", "invite", "insert_code_success", 1);
			if(Dialog != null)
			{
				Dialog.CloseDialog(false, false);
			}
		}
		else
		{
			if(result != null && result.ErrorInfo != null)
			{
				if(result.ErrorInfo.Error == GraphServiceError.PlayerIdNotFound)
				{
					// An unknown player code keeps its toast up twice as long, for example 2
					// seconds with the default 1.0 timeout.
					ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "InviteFriendsDialog_Nonexistant"), ToastTimeout * 2.0f);
				}
				else if(result.ErrorInfo.Error == GraphServiceError.FailedPrecondition && result.ErrorInfo.Message == "IsFriend")
				{
					ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "InviteFriendsDialog_AlreadyFriends"), ToastTimeout);
				}
				else if(result.ErrorInfo.Error == GraphServiceError.FailedPrecondition && result.ErrorInfo.Message == "AlreadyExists")
				{
					ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "InviteFriendsDialog_AlreadySent"), ToastTimeout);
				}
				else if(result.ErrorInfo.Error == GraphServiceError.Unknown && result.ErrorInfo.Message == "Cancel")
				{
					// A cancelled request shows no toast.
					return;
				}
				else
				{
					ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "InviteFriendsDialog_Fail"), ToastTimeout);
				}
			}
			else
			{
				ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "InviteFriendsDialog_Fail") , ToastTimeout);
			}
		}
	}

	public bool IsBusy
	{
		get; private set;
	}

	public void InviteFriend(UIInput input)
	{
		// Calls are ignored while a request is outstanding, so only one invite is in flight at a
		// time.
		if(GraphManager.VerifyAbleToSendInvites() && !IsBusy && input != null)
		{
			string code = input.value.ToUpper();
			IsBusy = true;
			this.NotifyPropertyChanged("IsBusy");
			GraphManager.Instance.InviteFriendWithCode(code, OnInviteComplete);
		}
	}
}
