/// <summary>
/// Gift dialog for the sunshine tab that clears the "sendGifts" alerts when the social center
/// leaves the "sunshine" tab, or when the dialog is destroyed while still active.
/// </summary>
public class SunshineSocialGiftDialog : SocialGiftDialog
{
	protected override void Start()
	{
		SocialCenterDialog.SocialCenterDialogTabChange += OnMainDialogTabChange;
		base.Start();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		SocialCenterDialog.SocialCenterDialogTabChange -= OnMainDialogTabChange;
		if(IsActive())
		{
			SVAlertManager.RemoveAlertById("sendGifts");
		}
	}
	
	protected void OnMainDialogTabChange(string previousTab)
	{
		if (previousTab == "sunshine")
		{
			SVAlertManager.RemoveAlertById("sendGifts");
		}
	}
}
