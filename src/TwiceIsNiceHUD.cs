/*
 * Drives a HUD icon for the TwiceIsNiceManager offer. It relays the manager's state-change event
 * as timeLeft and isActive notifications and keeps TimerLabel showing the seconds left. Awake
 * subscribes to the event and OnDestroy unsubscribes.
 */
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;
using Wellezo.Payments.IAP;
using UnityEngine;
using Wellezo.Core.Util;

public class TwiceIsNiceHUD : ViewModelBase
{
	public UILabel TimerLabel;

	/// <summary>
	/// This starts at 0, so the label text is rebuilt only once the time left differs from the last
	/// value written.
	/// </summary>
	private long _lastTimeLeft;//in seconds

	public void Awake()
	{
		TwiceIsNiceManager.TwiceIsNiceStateChange += HandleTwiceIsNiceStateChange;
	}

	public void Start()
	{
		this.refresh();
		HandleTwiceIsNiceStateChange();
		if (!IsInitialized)
		{
			Initialize(null, null);
		}
	}

	protected override void OnDestroy()
	{
		TwiceIsNiceManager.TwiceIsNiceStateChange -= HandleTwiceIsNiceStateChange;
		base.OnDestroy();
	}

	private void HandleTwiceIsNiceStateChange()
	{
		NotifyPropertyChanged("timeLeft");
		NotifyPropertyChanged("isActive");
	}

	private void refresh()
	{
		if(this.TimerLabel == null) return;
		long timeLeft = TwiceIsNiceManager.GetOfferTimeLeft();
		if(timeLeft != _lastTimeLeft)
		{
			string value = SVTime.SecondsAsFormattedString((int)timeLeft, 2, "dhms%");
			if(string.IsNullOrEmpty(value))
			{
				// An empty formatted string is shown as "0s".
				value = "0s";
			}
			value = value.Trim();
			this.TimerLabel.text = value;
			_lastTimeLeft = timeLeft;
			NotifyPropertyChanged("isActive");
		}
	}
	
	/// <summary>
	/// With no purchaser it shows a three-second info toaster instead of the dialog.
	/// </summary>
	public static void OpenDialog()
	{
		InAppPurchaserBase inAppPurchaser = InAppPurchasePackage.instance.InAppPurchaser;
		if (inAppPurchaser == null)
		{
			ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "MECO_None_Item"), 3f);
		}
		else
		{
			MotdMainDialog.OpenCustomMotd(MotdCardType.FlashSale, false, true, true, null, "MOTD_TwiceIsNiceOffer");
		}

	}

	/// <summary>
	/// Each read calls refresh before returning, so reading isActive also updates the label.
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public float timeLeft
	{
		get
		{
			refresh();
			return TwiceIsNiceManager.GetOfferTimeLeft();
		}
	}

	public bool isActive
	{
		get
		{
			return timeLeft > 0;
		}
	}

	public void OnClick()
	{
		TwiceIsNiceHUD.OpenDialog();
		StatManager.Instance.TrackCount("hud_clicks", "promo_icon", "twice_is_nice", "click", 1);
	}
}
