/*
 * Runs the rate-the-game MOTD card. Start wires the remind, never-ask and plus-one buttons, while
 * the rate and hate handlers open a store page or a support page. Rating, hating and never-ask
 * each set a persistent flag that canShowRateGameMotd checks, so the card stops qualifying.
 * Remind-later only starts a cooldown on this MOTD and dismisses it.
 */
using UnityEngine;

using Legacy.Wellezo.Dravalin.ZLocalization;
using Legacy.Wellezo.Dravalin;

/// <summary>
/// This panel gets displayed as an MOTD and prompts the player
/// to rate or not to rate the game.  Behavior on the various clicks
/// is defined below.  
/// </summary>
public class RateThisGamePanel : MonoBehaviour, IMotdData
{
	public SVButtonCallDelegate RemindMeLaterButton;
	public SVButtonCallDelegate NeverAskAgainButton;
	public SVButtonCallDelegate PlusOneButton;

    ProtoMotd motdData;
    public ProtoMotd MotdData {
        get { return motdData; }
        set { motdData = value; }
    }

    MotdMainDialog motdMainDialog;
    public MotdMainDialog MotdMainDialog {
        get { return motdMainDialog;}
        set { motdMainDialog = value;}
    }
	
	void Start()
	{
		if (!Application.isPlaying)
		{
			// Special hack for Editor
			return;
		}

		// Each button is optional; an unassigned one just gets no handler.
		if (RemindMeLaterButton != null)
		{
			RemindMeLaterButton.Clicked += this.OnRemindMeLaterClicked;
		}

		if (NeverAskAgainButton != null)
		{
			NeverAskAgainButton.Clicked += this.OnNeverAskAgainButtonClicked;
		}

		if (PlusOneButton != null)
		{
			PlusOneButton.Clicked += this.PlusOneButton_Clicked;
		}
	}
	
	/// <summary>
	/// Callback for when the user clicks on the Google Plus button
	/// </summary>
	void PlusOneButton_Clicked (SVButtonCallDelegate dispatchingComponent)
	{
		GameSettingsDialog.GoToPlusOneURL();
	}

	public void OnRateGameClicked()
	{
		// When offline, the handler returns before tracking, opening a page or setting the flag.
		if (!NetStatus.IsOnline()) 
		{
			ToasterHelper.ShowMDSToaster(5);
			return;
		}
		
		StatManager.Instance.TrackCount("hud_clicks", "motd", "rate_game", "click_rate_game", 1);
		
		string storeType = GameHelper.PlatformId;
		
		string manufacturer = SVPlugin.GetManufacturer();
		if (manufacturer == WellezoConstants.Amazon)
		{
			storeType = WellezoConstants.Amazon;
		}
		
		// The runtime key is the prefix plus the store type, e.g. a platform id of X gives
		// RateUsURLX; Amazon devices use the Amazon key instead.
		string url = "RateUsURL" + storeType;
        
        string rateUsURL = SVZRuntime.GetOrDefault(url, null);
        if (!string.IsNullOrEmpty(rateUsURL))
		{
     		Application.OpenURL(rateUsURL);
		}

		// Set the rated flag and dismiss the card
		InventoryHelper.SetFlag ("MotdRateThisGameRatedVersion", (int)WellezoConstants.AppVersionRequiredByForcedUpdate);
		// This runs even when no URL was found and nothing opened, so the flag above is set and
		// the card is dismissed regardless.
		this.MotdMainDialog.DismissCardNow(this);
	}

	public void OnHateGameClicked()
	{
		if (!NetStatus.IsOnline()) 
		{
			ToasterHelper.ShowMDSToaster(5);
			return;
		}
		
        string url = SVZRuntime.GetOrDefault("HateGameURL", "https://support.example/prod/cs/?id=");
        // Only an explicitly empty runtime value reaches this, since otherwise the lookup falls
        // back to a built-in default.
        if (string.IsNullOrEmpty(url))
        {
            ToasterHelper.ShowMDSToaster(5);
            return;
        }

		StatManager.Instance.TrackCount("hud_clicks", "motd", "rate_game", "click_hate_game", 1);
		
		// Called before ConstructQueryString, whose result is appended directly to the URL and
		// followed by the locale parameter.
		GameSettingsDialog.GetDeviceData();
		url += GameSettingsDialog.ConstructQueryString();
		url += "&locale=" + WellezoConstants.LocaleCode;
		
		Application.OpenURL(url);

		// Set the rated flag and dismiss the card
		InventoryHelper.SetFlag ("MotdRateThisGameRatedVersion", (int)WellezoConstants.AppVersionRequiredByForcedUpdate);
		this.MotdMainDialog.DismissCardNow(this);
	}

	private void OnRemindMeLaterClicked(SVButtonCallDelegate dispatchingComponent)
	{
		// Stat tracking
		StatManager.Instance.TrackCount("hud_clicks", "motd", "rate_game", "click_remind_later", 1);
	
        MotdManager manager = MotdManager.Instance;
        if (manager != null)
        {
            // No flag is set here, so canShowRateGameMotd still returns true afterwards.
            manager.BeginManualCooldown(this.MotdData);
        }

		this.MotdMainDialog.DismissCardNow(this);
	}

	#region Evaluation Helpers

	/// <summary>
	/// Called from ZRuntime as an expression
	/// </summary>
	public static object canShowRateGameMotd(ProtoExpressionEvalContext evalContext, object[] args)
	{
		// Any nonzero flag value blocks the card; the rated flag holds an app version number
		// rather than just 1.
		if (InventoryHelper.GetFlag("MotdRateThisGameNeverAskAgain") != 0)
		{
			return false;
		}
		
		if (InventoryHelper.GetFlag("MotdRateThisGameRatedVersion") != 0)
		{
			return false;
		}

		return true;
	}

	#endregion

	private void OnNeverAskAgainButtonClicked(SVButtonCallDelegate dispatchingComponent)
	{
		StatManager.Instance.TrackCount("hud_clicks", "motd", "rate_game", "click_dont_ask", 1);
		this.MotdMainDialog.DismissCardNow(this);
		InventoryHelper.SetFlag ("MotdRateThisGameNeverAskAgain", 1);
	}

	private void OnCloseClick()
	{
		this.ClosePanel();
	}

    public void ClosePanel()
    {
        // Without a main dialog this does nothing, whereas the other MOTD panels fall back to
        // closing their own object.
        if (this.MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject, false);
        }
    }
}
