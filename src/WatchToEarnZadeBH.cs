/*
 * Keeps one InterstitialAd for the XPROMO HUD slot and answers whether it can be shown. No ad is
 * created until the AdsRunner has started, so IsAvailable and Show create one lazily if needed.
 * The ad events drive the rest: a load resets the retry counter, a display marks the ad as seen, a
 * dismissal precaches a fresh ad, and load or display failures recreate it up to LOAD_RETRIES
 * times.
 */
using System;
using Wellezo.ZAP.Unity;

public class WatchToEarnZadeBH
{
	/// <summary>
	/// Set on display and never reset, so IsAvailable returns false from then on for this instance.
	/// </summary>
	private bool _seenThiSession = false;

	private InterstitialAd _ad = null;
	private AdsRunner _runner = null;

	/// <summary>
	/// Shared by load and display failures and reset only by a successful load.
	/// </summary>
	private int _loadRetries = 0;

	//Restrict retries to just 5, This to always have atleast one chance of load failure Vs indefinitely looping a eternal 
	//Retry. 
	private const int LOAD_RETRIES = 5;

	public WatchToEarnZadeBH(AdsRunner runner)
	{
		_runner = runner;
		// This does nothing if the runner hasn't started yet; a later IsAvailable or Show call
		// creates the ad.
		createBrandedHudAd(ref _ad, AdsPlatformManager.XPROMO_HUD_SLOT_ID);
	}

	public bool IsAvailable()
	{
		bool val = false;
		if(_runner != null && _runner.Started)
		{
			if( _ad == null)
			{
				// A call that creates the ad still returns false, because availability only shows
				// on a later call once the precache finishes.
				createBrandedHudAd(ref _ad, AdsPlatformManager.XPROMO_HUD_SLOT_ID);
			}
			else
			{
				if (_ad.Available)
                   val = true;
			}
		}

		return val && !_seenThiSession;
	}

	public string GetOfferImageUrl()
	{
		return this._ad != null && this._ad.Available == true ?  this._ad.OfferImageUrl : null;
	}
	
	public void Show()
	{
		if(_ad != null && _ad.Available)
		{
			_ad.Show();
		}
		else
		{
			// When the ad can't be shown, Show replaces it with a new one instead.
			createBrandedHudAd(ref _ad, AdsPlatformManager.XPROMO_HUD_SLOT_ID);
		}
	}
	

	private void createBrandedHudAd(ref InterstitialAd ad, string slotId)
	{
		if(_runner == null || !_runner.Started)
			return;

		if(ad != null)
		{
			// The old ad is unsubscribed and disposed first, so its events no longer reach this
			// object.
			cleanupBrandedHudAd(ref ad);
		}

		ad = new InterstitialAd(slotId);

		if(ad == null)
			return;

		ad.AdLoaded += new EventHandler(onBrandedHudAdLoaded);
		ad.AdDisplayed += new EventHandler(onBrandedHudAdDisplayed);
		ad.AdClicked += new EventHandler(onBrandedHudAdClicked);
		ad.AdDismissed += new EventHandler(onBrandedHudAdDismissed);
		ad.AdFailedToDisplay += new EventHandler(onBrandedHudAdFailedToDisplay);
		ad.AdFailedToLoad += new EventHandler(onBrandedHudAdFailedToLoad);
		
		// The result arrives later through AdLoaded or AdFailedToLoad.
		ad.Precache();
	}

	private void cleanupBrandedHudAd(ref InterstitialAd ad)
	{
		if(ad != null)
		{
			// Removing a newly built delegate works because delegates compare equal by target and
			// method.
			ad.AdLoaded -= new EventHandler(onBrandedHudAdLoaded);
			ad.AdDisplayed -= new EventHandler(onBrandedHudAdDisplayed);
			ad.AdClicked -= new EventHandler(onBrandedHudAdClicked);
			ad.AdDismissed -= new EventHandler(onBrandedHudAdDismissed);
			ad.AdFailedToDisplay -= new EventHandler(onBrandedHudAdFailedToDisplay);
			ad.AdFailedToLoad -= new EventHandler(onBrandedHudAdFailedToLoad);
			
			ad.Dispose();
			// Because ad is a ref parameter, this nulls the caller's field, here _ad.
			ad = null;
		}
	}
	#region InterstitialAd events
	// Events
	private void onBrandedHudAdLoaded(object sender, EventArgs e)
	{
		_ad = (InterstitialAd)sender;
		_loadRetries = 0;
	}

	private void onBrandedHudAdDisplayed(object sender, EventArgs e)
	{
		_seenThiSession = true;		
	}
	
	private void onBrandedHudAdClicked(object sender, EventArgs e)
	{
	}
	
	private void onBrandedHudAdDismissed(object sender, EventArgs e)
	{
		createBrandedHudAd(ref _ad, AdsPlatformManager.XPROMO_HUD_SLOT_ID);
	}
	
	private void onBrandedHudAdFailedToDisplay(object sender, EventArgs e)
	{
		// With LOAD_RETRIES at 5, consecutive failures raise the counter from 1 to 5; the sixth
		// failure recreates nothing and _ad keeps the failed ad.
		if(_loadRetries < LOAD_RETRIES)
		{
			_loadRetries++;
			createBrandedHudAd(ref _ad, AdsPlatformManager.XPROMO_HUD_SLOT_ID);
		}
	}
	
	private void onBrandedHudAdFailedToLoad(object sender, EventArgs e)
	{
		if(_loadRetries < LOAD_RETRIES)
		{
			_loadRetries++;
			createBrandedHudAd(ref _ad, AdsPlatformManager.XPROMO_HUD_SLOT_ID);
		}
	}
	
	#endregion
}
