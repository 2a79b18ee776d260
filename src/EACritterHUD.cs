/*
 * Backs the HUD widget for the critter early-unlock countdown. Each frame, Update copies the
 * seconds until CritterCenter's end timestamp into timeeLeft and forwards them to the dialog
 * opened by showDialog. The observed properties, polled every second, expose that value and
 * whether the widget should be visible.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using System;
/// <summary>
/// Manages the Early Unlock Notification in the Hud
/// </summary>
public class EACritterHUD : ViewModelBase
{
	CrittersEUMOTD dialog;
	static CritterCenter m_instance;
	public long timeeLeft=0;
	
	void Start()
	{
		// Initialized with no parent and no models, because the properties read CritterCenter
		// directly.
		Initialize(null, null);
		// subscribe to know when the hud is being deconstructed
		HUDWidgetPriorityHandler.HudWidgetDisabled += OnHudWidgetDisabled;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// unsubscribe from the hud widget event
		HUDWidgetPriorityHandler.HudWidgetDisabled -= OnHudWidgetDisabled;
	}
	
	void Update()
	{
		if(CritterCenter.Instance == null)
			return;
		// Stays at its last value whenever CritterCenter has no instance, because Update returns
		// early.
		timeeLeft = (long)SVTime.SecondsUntil(CritterCenter.Instance.EUTIMER_END_TIMESTAMP);
		if (dialog != null)
		{
			dialog.timeLeft = timeeLeft;
		}
	}
	
	public void showDialog()
	{
		String GA_MOTD = "hud_clicks";
		String GA_PARAM = "hud";
		String GA_TYPE = "critters_early_unlock";
		String GA_ACTION ="click";
		StatManager.Instance.TrackCount (GA_MOTD, GA_PARAM, GA_TYPE, GA_ACTION, 1);
		
		dialog = SVUIManager.Instance.OpenCustomDialog<CrittersEUMOTD>();		
	}
	
	[Observe(ObserveFrequency.Second)]
	public float timeLeftUntilUnlock
	{
		get{
			// Returns -1 when there is no timer or it has not started, which sets that case apart
			// from a real countdown.
			if (CritterCenter.Instance == null || CritterCenter.Instance.EUTIMER_BEGAN_TIMESTAMP == 0)
				return -1;
			
			return (float)timeeLeft;
		}		
	}
	
	[Observe(ObserveFrequency.Second)]
	public bool isActive
	{
		get{
			// Visible only when the experiment is on, the timer has started, time is left and no
			// paid unlock has happened.
			if(CritterCenter.IsFeatureExperimentOn && CritterCenter.Instance != null && CritterCenter.Instance.EUTIMER_BEGAN_TIMESTAMP > 0 && timeeLeft > 0 && CritterCenter.Instance.paidUnlock!=true)
				return true;
			else
				return false;
		}
	}
	
	public void OnHudWidgetDisabled()
	{
		// Re-announces isActive when a HUD widget is disabled, so the binding re-reads it.
		NotifyPropertyChanged("isActive");
	}
}
