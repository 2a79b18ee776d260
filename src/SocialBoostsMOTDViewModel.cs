/*
 * Message of the day viewmodel for social boosts.
 * Hooks up the close button per the MotdMainDialog that manages views for every motd on logon.
 * This one will additionally track how many times the dialog was shown.
 */
public class SocialBoostsMOTDViewModel : ViewModelBase, IMotdData
{
    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    public const string STAT_NAME = "motd_social_boosts";

    public void Start()
    {
        Initialize(null, null);

		// Views during the FTUE are tracked separately; outside it, a view with no MotdMainDialog
		// is counted as opened from the info button.
		if (FTUEManager.IsFTUEActive())
		{
			StatManager.Instance.TrackCount("hud_clicks", "motd", STAT_NAME, "view", "FTUE", 1);
		}
		else
		{
			if (this.MotdMainDialog != null)
			{
				StatManager.Instance.TrackCount("hud_clicks", "motd", STAT_NAME, "view", 1);
			}
			else
			{
				StatManager.Instance.TrackCount("hud_clicks", "motd", STAT_NAME, "view", "info_button", 1);
			}
		}
    }

    public void OnCloseClick()
    {
        if (this.MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject, false);
        }
        else
        {
            SVUIManager.Instance.CloseDialog(this.gameObject, false);
        }
    }
}
