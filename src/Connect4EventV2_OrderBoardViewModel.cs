/*
 * Backs the Connect4 order board dialog, which Initialize binds to exactly one event context. It
 * exposes the active offer set's offers together with event points, countdowns, phase progress,
 * rewards and boost state, and offer slot view models reach the context through getEventContext.
 * Quest, resource, offer-set, Connect4-solved and boost events re-raise the matching
 * notifications, and OnDestroy removes each subscription Initialize makes. Input is blocked when
 * the active set is complete or after DisableInput.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Unbindable]
public class Connect4EventV2_OrderBoardViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;
	private Connect4EventV2Manager.EventContext _context;
	/// <summary>
	/// Only ToggleInput writes this field; DisableInput clears it and EnableInput sets it.
	/// </summary>
	private bool _inputEnabled = true;
	
	public Connect4EventV2_OrderBoardViewModel()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Any input other than a single EventContext logs and returns before subscribing, which
		// leaves _context null.
		if (models.Length != REQUIRED_ARGUMENT_COUNT || !(models[0] is Connect4EventV2Manager.EventContext))
		{
			LogError(string.Format("Expecting {0} arguments: [ Connect4EventV2Manager.EventContext ]", REQUIRED_ARGUMENT_COUNT));
			return;
		}

		this._context = models[0] as Connect4EventV2Manager.EventContext;
		
		TormeVexNotifications.ResourceChanged += OnResourceChanged;
		TormeVexNotifications.QuestEvent += HandleQuestEvent;
		Connect4Offer.OfferUpdated += OnOfferUpdated;
		Connect4OfferSet.Connect4Solved += OnConnect4Solved;
		Connect4OfferSetManager.OfferSetInitialized += OnOfferSetChanged;
		Connect4OfferSetManager.OfferSetChanged += OnOfferSetChanged;
		
		BoostManager.OnBoostActivated +=  OnBoostActivated;
		BoostManager.OnBoostExpired += OnBoostExpired;
	}
	
	private void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
		TormeVexNotifications.QuestEvent -= HandleQuestEvent;
		Connect4Offer.OfferUpdated -= OnOfferUpdated;
		Connect4OfferSet.Connect4Solved -= OnConnect4Solved;
		Connect4OfferSetManager.OfferSetInitialized -= OnOfferSetChanged;
		Connect4OfferSetManager.OfferSetChanged -= OnOfferSetChanged;
		
		BoostManager.OnBoostActivated -=  OnBoostActivated;
		BoostManager.OnBoostExpired -= OnBoostExpired;
		base.OnDestroy();
	}
	
	private void HandleQuestEvent(string questId, SVQuestEventType eventType)
	{
		// Only quest events for the current phase's quest update the phase bar, its counters and
		// the reward icon.
		if (_context == null || _context.CurrentPhase == null || _context.CurrentPhase.phaseQuestId != questId)
		{
			return;
		}
		
		NotifyPropertyChanged("getPhaseProgress");
		NotifyPropertyChanged("getPhaseTaskProgress");
		NotifyPropertyChanged("getPhaseTaskAmount");
		NotifyPropertyChanged("getPhaseRewardIcon");
	}
	
	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{		
		// Only a change to the event points item changes the total.
		if (inventoryName != InventoryHelper.Currency.GetName() || itemName != this.getEventPointsItemId)
		{
			return;
		}
		
		NotifyPropertyChanged("getTotalEventPoints");

	}
	
	private void OnOfferUpdated(Connect4Offer offer)
	{
		Connect4Offer[] offers = this.getOffers;
		if (offers != null && Array.IndexOf(offers, offer) == -1)
		{
			return;
		}
	}
	
	private void OnConnect4Solved(Connect4OfferSet offerSet)
	{
		//Offer is not updated yet when connect 4 received, so need to expose this to disable menu clicking till board expires
		this.NotifyPropertyChanged("inputDisabled");
	}
	
	private void OnOfferSetChanged(Connect4OfferSet offerSet)
	{
		// A new or re-initialized set changes the offers, countdown, bonus, price and input state,
		// so all of them are re-announced.
		this.NotifyPropertyChanged("getOffers");
		this.NotifyPropertyChanged("hasFastFinishTimeLeft");
		this.NotifyPropertyChanged("getFastFinishTimeLeft");
		this.NotifyPropertyChanged("getFastFinishTimeLeftString");
		this.NotifyPropertyChanged("getFastFinishBonus");
		this.NotifyPropertyChanged("getFastFinishTimeLeftString");
		this.NotifyPropertyChanged("getBuyThroughPrice");
		this.NotifyPropertyChanged("inputDisabled");
 	}
	
	private void OnBoostActivated(Boost boost)
	{
		NotifyPropertyChanged("isBoostActive");	
		NotifyPropertyChanged("getActiveBoostId");	
		NotifyPropertyChanged("getActiveBoostPercent");	
		NotifyPropertyChanged("getActiveBoostIcon");	
	}
	
	private void OnBoostExpired(Boost boost)
	{
		NotifyPropertyChanged("isBoostActive");		
	}
	
	public Connect4Offer[] getOffers
	{
		get
		{
			if (this._context == null || this._context.OfferSetManager == null)
			{
				return null;
			}
			
			// Reading getOffers has a side effect: when there is no active set it asks the manager
			// for the next one, so binding the offers can start a new set.
			if (this._context.OfferSetManager.ActiveOfferSet == null)
			{
				this._context.OfferSetManager.GetNextOfferSet();
			}

			if (this._context.OfferSetManager.ActiveOfferSet == null || this._context.OfferSetManager.ActiveOfferSet.Offers == null)
			{
				return null;
			}
			
			// Each read copies the active set's offers into a new array.
			return this._context.OfferSetManager.ActiveOfferSet.Offers.ToArray();
		}
	}
	
	public Connect4EventV2Manager.EventContext getEventContext
	{
		get
		{
			return this._context;
		}
	}
		
	public int getTotalEventPoints
	{
		get
		{
			// Returns 0 when the context is missing or the event defines no points item.
			if (_context != null && !string.IsNullOrEmpty(_context.ProtoConnect4Event.eventPointsItem))
			{
				return InventoryHelper.Currency.GetCount(_context.ProtoConnect4Event.eventPointsItem);
			}
			return 0;
		}
	}
	
	[Observe(ObserveFrequency.Second)]
	public string getEventTimeLeftString
    {
    	get
    	{
			long endTime = EventV2Manager.getEventV2EndTime(_context.ID);
			// The remaining seconds are clamped at zero; e.g. an end of 5000 with now at 4940
			// gives 60.
			int secondsLeft = (int) Mathf.Max(0, endTime - SVTime.CurrentUnix());
			return SVTime.SecondsAsFormattedString(secondsLeft, 2);
		}
	}
	
	[Observe(ObserveFrequency.Second)]
	public bool hasFastFinishTimeLeft
	{
		get
		{
			return getFastFinishTimeLeft > 0;
		}
	}	

	[Observe(ObserveFrequency.Second)]
	public int getFastFinishTimeLeft
	{
		get
		{
			int endDt = 0;
			
			if (_context.OfferSetManager != null && _context.OfferSetManager.ActiveOfferSet != null)
			{
				long fastFinishBonusTime = _context.OfferSetManager.ActiveOfferSet.FastFinishBonusEndTime;
				endDt = (int) Mathf.Max(0, fastFinishBonusTime - SVTime.CurrentUnix());				
			}
			
			return endDt;
		}
	}
	
	[Observe(ObserveFrequency.Second)]
	public string getFastFinishTimeLeftString
	{
		get
		{
			return SVTime.SecondsAsFormattedString(getFastFinishTimeLeft, 2);
		}
	}
	
	public int getFastFinishBonus
	{
		get
		{
			if (_context.OfferSetManager != null && _context.OfferSetManager.ActiveOfferSet != null)
				return _context.OfferSetManager.ActiveOfferSet.Data.fastFinishBonus;
			
			return 0;		
		}
	}
	
	public int getBuyThroughPrice
	{
		get
		{
			if (_context.OfferSetManager != null &&  _context.OfferSetManager.ActiveOfferSet != null)
				return this._context.OfferSetManager.ActiveOfferSet.BuyThroughPrice;
			
			return 0;		
		}
	}
	
	public string getBuyThroughCurrencyIcon
	{
		get
		{
			if (_context.OfferSetManager != null &&  _context.OfferSetManager.ActiveOfferSet != null)
			{
				// The icon is returned only while a set is active. The currency name comes from
				// GameProtoDatabase, not from the setting that offer slots read.
				string name = GameProtoDatabase.GetHardCostCurrencyName();
				ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(name);
				if (item != null)
				{
					return item.Icon;
				}				
			}
			return null;		
		}
	}
	
	public string getEventPointsItemId
	{
		get
		{
			return this._context.ProtoConnect4Event.eventPointsItem;
		}
	}
	
	public string getEventPointsIcon
	{
		get
		{
			if (_context != null && !string.IsNullOrEmpty(this.getEventPointsItemId))
			{
				var item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(this.getEventPointsItemId);
				if (item != null)
				{
					return item.Icon;
				}
			}
			return null;		
		}
	}
	
	public bool isEventComplete
	{
		get
		{
			return this._context != null && this._context.DidWinEvent;
		}
	}
	
	public float getPhaseProgress
	{
		get
		{
			if (_context != null  && _context.CurrentPhase != null)
			{
				// A completed phase shows full progress whatever its task counters hold. Otherwise
				// summed progress is divided by summed amounts; e.g. 4 of 10 and 6 of 10 give 0.5.
				if (_context.CurrentPhase.isPhaseComplete)
				{
					return 1;
				}
				
				float progress = 0;
				float tasksAmount = 0;
				
				foreach (var task in _context.CurrentPhase.quest.tasks)
				{
					progress += task.runtimeProgress;
					tasksAmount += task.amount;
				}
				
				return progress / tasksAmount;				
			}
			return 0;
			
		}
	}
	
	public int getPhaseTaskAmount
	{
		get
		{
			int tasksAmount = 0;
			
			if (_context != null && _context.CurrentPhase != null)
			{	
				foreach (var task in _context.CurrentPhase.quest.tasks)
				{			
					tasksAmount+= task.amount;
				}
			}
			return tasksAmount;
		}
	}
	
	public int getPhaseTaskProgress
	{
		get
		{
			int tasksAmount = 0;
			
			if (_context != null && _context.CurrentPhase != null)
			{
				// Once the phase is complete this reports the full task amount, so progress equals
				// getPhaseTaskAmount whatever the task counters hold.
				if (_context.CurrentPhase.isPhaseComplete)
				{
					return getPhaseTaskAmount;	
				}
				foreach (var task in _context.CurrentPhase.quest.tasks)
				{			
					tasksAmount += task.runtimeProgress;
				}
			}
			return tasksAmount;
		}
	}
	
	public int getConnect4RewardPoints
	{
		get
		{
			return _context.OfferSetManager.GetSubReward(1).pointsAmount;
		}
	}
	public string getPhaseRewardIcon
	{
		get
		{			
			return _context.CurrentPhase.rewardIcon;
		}
	}
	
	public int getPhaseRewardAmount
	{
		get
		{			
			return _context.CurrentPhase.rewardAmount;
		}
	}
	
	public bool inputDisabled
	{
		get
		{
			// Input is blocked once the active set is complete or after DisableInput.
			return  (this._context.OfferSetManager.ActiveOfferSet != null && this._context.OfferSetManager.ActiveOfferSet.IsComplete) || !this._inputEnabled;
		}
	}
	
	/// <summary>
	/// Closes every open dialog before opening the event's GEM dialog, then initializes that
	/// dialog's view model with no parent and this context.
	/// </summary>
	private void OpenGEMClick()
	{
		SVUIManager.Instance.CloseAllDialogs();
		GameObject gemDialogGO = SVUIManager.Instance.OpenDialogByName(this._context.ProtoEventV2.GemDialog);
		
		if (gemDialogGO != null)
		{
			ViewModelBase vm = gemDialogGO.GetComponent<ViewModelBase>();
			if (vm != null)
			{
				vm.Initialize(null, this._context);
			}
		}
	}
	
	private void BuyThroughClick()
	{
		Connect4EventV2PurchaseManager.BuyThroughActiveOfferSet(this._context);
	}

	private void DisableInput()
	{
        this.ToggleInput(false);
    }

    private void EnableInput()
	{
        this.ToggleInput(true);
    }

    /// <summary>
    /// Raises inputDisabled only on a real change, so repeated calls with the same value send no
    /// notification.
    /// </summary>
    private void ToggleInput(bool on)
	{
        if (this._inputEnabled != on)
		{
            this._inputEnabled = on;
            this.NotifyPropertyChanged("inputDisabled");
        }
    }
    
	public string getEventId
	{
		get
		{	
		
			if (this._context == null)
			{
				this.LogError("Context is null");
				return string.Empty;
			}
			
			return this._context.ID;		
		}
	}
	
	public string getBoostDialog
	{
		get
		{
			// An empty event id is returned as it is. Otherwise the first boost in the group that
			// has a purchase dialog wins, and no match gives an empty string.
			string eventId = this.getEventId;
			if (string.IsNullOrEmpty(eventId))
			{
				return eventId;
			}
			
			List<ProtoBoost> boosts = BoostManager.GetAllBoostsByGroup(this.getEventId);
			
			foreach(var boost in boosts)
			{
				if (boost != null && !string.IsNullOrEmpty(boost.purchaseDialog))
				{
					return boost.purchaseDialog;
				}	
			}
			
			return string.Empty;		
		}
	}
	
	public bool isBoostActive
	{
		get
		{	
			// This uses the by-type lookup keyed on the event id, whereas offer slots use the
			// by-group lookup.
			List<Boost> boosts = BoostManager.GetActiveBoostsByType(this.getEventId);
			
			return boosts.Count > 0;
		}
	}
	
	[Observe(ObserveFrequency.Second)]
	public int getBoostLeftSeconds
	{
		get
		{
			List<Boost> boosts = BoostManager.GetActiveBoostsByType(this.getEventId);
			
			// Starts from now and moves forward to the latest boost end time; e.g. ends at now+30
			// and now+90 give 90. With no running boosts the result is the seconds until now.
			var time = SVTime.CurrentUnix();
			
			foreach (var boost in boosts)
			{
				if(time < boost.endTime)
				{
					time = boost.endTime;
				}
			}
			
			return (int)SVTime.SecondsUntil(time);
		}
	}
	
	public string getActiveBoostId
	{
		get
		{
			int amount = 0;
			Boost boost = getActiveBoost(out amount);
			if (boost == null)
			{
				return string.Empty;
			}
						
			return boost.id;
		}
	}
	
	public string getActiveBoostIcon
	{
		get
		{
			int amount = 0;
			Boost boost = getActiveBoost(out amount);
			if (boost == null || boost.Data == null)
			{
				return string.Empty;
			}
						
			return boost.Data.icon;
		}
	}
	
	public int getActiveBoostPercent
	{
		get
		{
			int amount = 0;
			getActiveBoost(out amount);
			
			return amount;
		}
	}
	
	/// <summary>
	/// Uses the same selection as the offer slot (largest Add modifier, earlier boost kept on a
	/// tie) but over the by-type boost lookup.
	/// </summary>
	private Boost getActiveBoost(out int amount)
	{
		List<Boost> boosts = BoostManager.GetActiveBoostsByType(this.getEventId);
		Boost boost = null;
		amount = 0;
		
		foreach (var avaliableBoost in boosts)
		{
			foreach (var mod in avaliableBoost.Data.mods)
			{
				if (mod.type == ProtoBoostModifier.Type.Add && mod.amount > amount)
				{
					boost = avaliableBoost;
					amount = mod.amount;
				}
			}
		}
		
		return boost;
	}
}
