/*
 * Backs a message-of-the-day popup that shows weekly challenge progress for the event context
 * handed in through the base Initialize. Initialize copies that context, derives the tier count
 * and caches the normalized slider value. Start and Destroy must be paired so the resource-changed
 * and reset-state handlers are added and later removed. When the event points item changes, the
 * cached slider value is refreshed and the bindings are notified, while a reset zeroes the tier
 * count. Closing the popup and opening the gem dialog both start a manual cooldown for this
 * message before the view closes.
 */
using System;
using UnityEngine;
using Wellezo.Core.Util;

public class WeeklyChallengeEventV2_ProgressMOTDViewModel : EventV2_MOTDViewModel<WeeklyChallengeEventV2Manager.EventContext>
{
	public WeeklyChallengeEventV2_ProgressMOTDViewModel()
	{
	}

	private WeeklyChallengeEventV2Manager.EventContext _weeklyEventContext;

	private float _sliderValue;

	private int _tierSize;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// The base class fills _eventContext during base.Initialize, so this copy must come after
		// that call; every getter below reads only this field.
		this._weeklyEventContext = this._eventContext;
		// Stored as one more than the context's attained tier value, so an attained value of 0
		// shows as 1.
		this._tierSize = this._weeklyEventContext.getTierAttained() + 1;
		// The slider value is cached rather than read live, so it changes only here and in
		// OnResourceChanged.
		this.updateProgressSlider();
	}

	public void Start()
	{
		// The static events hold a reference to this instance until Destroy removes the same
		// handlers.
		TormeVexNotifications.ResourceChanged += this.OnResourceChanged;
		WeeklyChallengeEventV2Manager.OnResetState += this.onResetState;
	}

	public void Destroy()
	{
		TormeVexNotifications.ResourceChanged -= this.OnResourceChanged;
		WeeklyChallengeEventV2Manager.OnResetState -= this.onResetState;
	}

	public void onResetState(IEventTypeV2Context context)
	{
		// Sets the tier count to 0 without re-reading the context, then tells the bindings to read
		// their values again.
		this._tierSize = 0;
		base.NotifyPropertyChanged("getTierAttained");
		base.NotifyPropertyChanged("getPointsSlider");
		base.NotifyPropertyChanged("getPointsSlider");
		base.NotifyPropertyChanged("getCurrentEventPoints");
	}

	public void updateProgressSlider()
	{
		this._sliderValue = this._weeklyEventContext.getTierNormalizedProgress();
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// Only changes to the event's points item matter; the null checks let this handler run
		// before Initialize or for a context without challenge data.
		if (this._weeklyEventContext != null && this._weeklyEventContext.ProtoWeeklyChallengeEvent != null && itemName.Equals(this._weeklyEventContext.ProtoWeeklyChallengeEvent.eventPointsItemId))
		{
			this.updateProgressSlider();
			base.NotifyPropertyChanged("getPointsSlider");
			base.NotifyPropertyChanged("getCurrentEventPoints");
		}
	}

	public string getStateName
	{
		get
		{
			if (this._weeklyEventContext == null)
			{
				return string.Empty;
			}
			return EventV2Manager.GetEventStateNameStatic(this._weeklyEventContext.ProtoWeeklyChallengeEvent.id);
		}
	}

	public int getTierAttained
	{
		get
		{
			return this._tierSize;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public long getChallengeTimeLeft
	{
		get
		{
			// The shared ChallengeLastTimestamp keeps this clock from going backward: with now at
			// 1000 and a stored 1005, 1005 is used, and an end of 1600 gives 595. A non-positive
			// end means no end is set and yields 0.
			long now = SVTime.CurrentUnix();
			if (now > this._weeklyEventContext.ChallengeLastTimestamp)
			{
				this._weeklyEventContext.ChallengeLastTimestamp = now;
			}
			else
			{
				now = this._weeklyEventContext.ChallengeLastTimestamp;
			}
			if (this._weeklyEventContext.ChallengeEndTimestamp <= 0L)
			{
				return 0L;
			}
			return this._weeklyEventContext.ChallengeEndTimestamp - now;
		}
	}

	public int getCurrentEventPoints
	{
		get
		{
			return InventoryHelper.Currency.GetCount(this._weeklyEventContext.ProtoWeeklyChallengeEvent.eventPointsItemId);
		}
	}

	public float getPointsSlider
	{
		get
		{
			return this._sliderValue;
		}
	}

	public int[] getTierPoints
	{
		get
		{
			if (this._weeklyEventContext == null)
			{
				return null;
			}
			int[] getRewardThresholdFromSaveData = this._weeklyEventContext.GetRewardThresholdFromSaveData;
			return getRewardThresholdFromSaveData;
		}
	}

	public override void OnCloseClick()
	{
		// The cooldown starts only when the manager exists; the popup closes either way.
		MotdManager instance = MotdManager.Instance;
		if (instance != null)
		{
			instance.BeginManualCooldown(base.MotdData);
		}
		this.Close();
	}

	public void openGEMDialog()
	{
		MotdManager instance = MotdManager.Instance;
		if (instance != null)
		{
			instance.BeginManualCooldown(base.MotdData);
		}
		this.Close();
		// Close has already run, so the gem dialog opens after this view is closed; without a
		// context nothing opens.
		if (this._weeklyEventContext == null)
		{
			return;
		}
		GameObject gameObject = SVUIManager.Instance.OpenDialogByName(this._weeklyEventContext.ProtoEventV2.GemDialog);
		if (gameObject != null)
		{
			ViewModelBase component = gameObject.GetComponent<ViewModelBase>();
			if (component != null)
			{
				// The dialog's view model receives the same context as its only model and has no
				// parent.
				component.Initialize(null, new object[]
				{
					this._weeklyEventContext
				});
			}
		}
	}
}
