/*
 * A button that signs the player in to or out of Google Games. Start and each frame's Update turn
 * the icon on and write login or logout text into whichever label the icon's state selects.
 * PerformAction checks connectivity, logs out if already authenticated, and otherwise closes the
 * parent dialog and asks the social manager to connect, passing the stored callback.
 */
using UnityEngine;

public class ButtonConnectToGoogleOrGC : SVButtonAction
{
	public SVDialog parentDialog;
	public UILabel centeredLabel;
	public UILabel iconOffsetLabel;
	public GameObject googlePlusIcon;

	public System.Action<bool> callback;

	/// <summary>
	/// Resolves to the offset label only while the icon object exists and is active, otherwise to
	/// the centered label; either may be unassigned, hence the null check in Update.
	/// </summary>
	UILabel buttonLabel{
		get {
			return googlePlusIcon != null && googlePlusIcon.activeSelf ? iconOffsetLabel : centeredLabel;
		}
	}

	private void Start()
	{
		Update();
	}

	private void Update()
	{
		if(buttonLabel == null)
		{
			return;
		}

		// Runs before the text is set, so when an icon is assigned the text goes into the offset
		// label even if the centered label was active a moment earlier.
		showIcon(true);

		if(IsPlatformAuthenticated())
		{
			buttonLabel.text = GetButtonLogoutText();
		}
		else
		{
			buttonLabel.text = GetButtonLoginText();
		}
	}
		
	void showIcon(bool show)
	{
		if(googlePlusIcon != null)
		{
			googlePlusIcon.SetActive(show);
		}
		else
		{
			// Without an icon the centered label stays visible and the offset label is hidden.
			show = false;
		}

		if(centeredLabel != null)
		{
			centeredLabel.gameObject.SetActive(!show);
		}

		if(iconOffsetLabel != null)
		{
			iconOffsetLabel.gameObject.SetActive(show);
		}
	}

	protected override void PerformAction()
	{
		base.PerformAction();

		if(!NetStatus.IsOnline())
		{
			ToasterHelper.ShowMDSToaster(5f);
			return;
		}

		if(IsPlatformAuthenticated())
		{
			SocialManager.Logout(GetPlatformSNID());
			return;
		}

		if(parentDialog != null)
		{
			//Noone should be using this dialog at this point, so dont need to go through the queue
			SVUIManager.Instance.CloseDialog(parentDialog.gameObject);
		}

		SocialManager sm = SocialManager.Instance;

		if(sm != null)
		{
			sm.Connect(GetPlatformSNID(), this.callback); 
		}
	}
		
	string GetButtonLogoutText() 
	{
        return Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "Google_Logout_Button");
    }

	string GetButtonLoginText() 
	{
        return Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "Google_Login_Button");
	}

	Legacy.Wellezo.Dravalin.ZDKSNID GetPlatformSNID()
	{
		return Legacy.Wellezo.Dravalin.ZDKSNID.GoogleGames;
	}

	bool IsPlatformAuthenticated()
	{
		// Sign-in to either Google Play or Google Games counts, so both show logout text and make
		// a tap call Logout.
		return SocialManager.IsGooglePlayAuthenticated || SocialManager.IsGoogleGamesAuthenticated;
	}
}
