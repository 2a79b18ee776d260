/*
 * A message-of-the-day repop button for the daily drip, showing its icon only while the drip is
 * active and time remains. It re-raises shouldShowIcon once RUXManager initializes, so bindings
 * read before then pick up the real value.
 */
using UnityEngine;

public class RUXMOTDRepopButton : MotdRepopButton
{
	void Awake()
	{
		RUXManager.RUXInitialized += RUXManager_RUXInitialized;
	}

	protected override void OnDestroy()
	{
		RUXManager.RUXInitialized -= RUXManager_RUXInitialized;
		base.OnDestroy ();
	}

	[Observe(ObserveFrequency.Second)]
	public int timeUntilDailyDripEnds
	{
		get
		{
			int time = 0;
			if(RUXManager.Instance != null)
			{
				// Without a manager this stays 0, which also makes shouldShowIcon false.
				time = RUXManager.Instance.TimeUntilDailyDripEnds;
			}
			return time;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public bool shouldShowIcon
	{
		get
		{
			bool shouldShow = false;
			if(RUXManager.Instance != null)
			{
				shouldShow = RUXManager.Instance.ShouldShowDailyDrip() && timeUntilDailyDripEnds > 0;
			}
			return shouldShow;
		}
	}

	void RUXManager_RUXInitialized()
	{
		NotifyPropertyChanged("shouldShowIcon");
	}

	public override void OnClick()
	{
		// The click is counted before base.OnClick runs, tagged with the current drip flow and RUX
		// day.
		StatManager.Instance.TrackCount("motd", 
		                                "daily_drip_" + RUXManager.Instance.CurrentDailyDripFlow, 
		                                "day_" + RUXManager.Instance.CurrentRUXDay, 
		                                "click", 
		                                1);

		base.OnClick ();
	}
}
