/*
 * Keeps the avatar customization view tied to connectivity. After initialization it closes its own
 * dialog when a connectivity check fails. On destroy it unsubscribes and opens the player's rich
 * profile dialog.
 */
using UnityEngine;
using Wellezo.Core.Util;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class AvatarCustomizationViewModel : ViewModelBase 
{
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent,models);

		NetStatus.ConnectionUpdated += OnConnectionUpdated;
	}

	public string[] GetAvailableAvatars
	{
		get
		{
			return AvatarManager.Instance.GetAvailableAvatarIds.ToArray();
		}
	}

	public void OnConnectionUpdated()
	{
		// Only a failed check acts, and the dialog is closed only when this object also carries an
		// SVDialog.
		if(!SocialManager.FastConnectivityCheck())
		{
			SVDialog thisAsDialog = GetComponent<SVDialog>();
			if(thisAsDialog != null)
			{
				thisAsDialog.CloseDialog(false, true);
			}
		}
	}

	protected override void OnDestroy()
	{
		NetStatus.ConnectionUpdated -= OnConnectionUpdated;

		RichProfileDialog profile = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
		if(profile != null)
		{
			profile.Initialize(null, SocialManager.Instance.PlayerAsFriend);
		}

		base.OnDestroy();
	}
}
