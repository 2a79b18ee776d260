/*
 * Drives the co-op event HUD widget on top of the generic event HUD base, which supplies
 * _eventContext. Initialize subscribes to offer changes, event point awards and resource changes.
 * The handlers turn those events into property-change notifications for the three order flags and
 * the progress bar, and OnDestroy removes all three handlers. The countdown targets the current
 * challenge's end, or the next challenge's start when the event state manager reports the cooldown
 * state by name.
 */
using UnityEngine;
using System;

using System.Linq;

[Unbindable]
public class CoopEventV2_HUDViewModel : EventV2_HUDViewModel<CoopEventV2Manager.EventContext>
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// The single model must be a string; on mismatch no handlers are attached. The
		// merchant-related handlers are attached only when the context has a merchant component.
		if (models.Length != REQUIRED_ARGUMENT_COUNT || !(models[0] is string))
		{
			LogError(string.Format("Expecting {0} arguments: [string]", REQUIRED_ARGUMENT_COUNT));
			return;
		}

		if(_eventContext.EventV2MerchantComponent != null)
		{
			MerchantManagerComponent.OnOffersChanged += OnOffersChanged;
			EventV2MerchantComponent.OnEventPointsAdded += OnEventPointsAdded;
		}
		TormeVexNotifications.ResourceChanged += OnResourceChanged;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// Removing a handler that was never added is harmless for C# events, so all three are
		// removed unconditionally.
		MerchantManagerComponent.OnOffersChanged -= OnOffersChanged;
		EventV2MerchantComponent.OnEventPointsAdded -= OnEventPointsAdded;
		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
	}

	private void OnOffersChanged()
	{
		NotifyOrdersChanged();
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// Only changes to the currency inventory trigger a recheck of the order flags.
		if (inventoryName == InventoryHelper.Currency.GetName())
		{
			NotifyOrdersChanged();			
		}
	}

	/// <summary>
	/// The event id and point values are not inspected; any award refreshes the progress bar.
	/// </summary>
	private void OnEventPointsAdded(string eventID, int totalPoints, int addedPoints)
	{
		NotifyPropertyChanged("getCoopProgress");			
	}

	/// <summary>
	/// These names are passed as strings, so they must match the getters below exactly.
	/// </summary>
	private void NotifyOrdersChanged()
	{
		NotifyPropertyChanged("getOrder1Completion");
		NotifyPropertyChanged("getOrder2Completion");
		NotifyPropertyChanged("getOrder3Completion");
	}

	[Observe(ObserveFrequency.Second)]
	public override long getSecondsLeft
	{
		get
		{
			if(_eventContext == null || (_eventContext.ProtoEventV2 as ProtoCoopEventV2) == null)
			{
				return 0;
			}
			// Outside cooldown this is the seconds until the current challenge expires. In
			// cooldown it is the seconds until the next proto challenge starts: index 2 of 4 looks
			// at index 3, and after the last challenge the result is 0.
			if (!isChallengeCoolDown)
			{
				var currentChallenge = _eventContext.CurrentChallenge;
				if(currentChallenge != null)
				{
					return Math.Max(0, currentChallenge.expTime - SVTime.CurrentUnix());
				}
			}
			else
			{
				var currentEvent = _eventContext.ProtoEventV2 as ProtoCoopEventV2;
				ProtoCoopChallenge[] challenges = currentEvent.challenges;
				int nextIndex = _eventContext.ChallengeIndex + 1;
				
				if (nextIndex < challenges.Length)
				{
					ProtoCoopChallenge nextChallenge = challenges[nextIndex];
					return Math.Max(0, nextChallenge.startTime.EvaluateOrDefault(0) - SVTime.CurrentUnix());
				}
			}
			return 0;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public string getEventStateName
	{
		get 
		{ 
			if(_eventContext != null)
			{
				return EventV2Manager.Instance.GetEventStateName(_eventContext.ID);
			}
			return string.Empty; 
		}
	}

	[Observe(ObserveFrequency.Second)]
	public string getChallengeRewardImage
	{
		get 
		{
			if(_eventContext != null && _eventContext.CurrentChallengeData != null) {
				IProtoLootTable table = PelneVexDatabase.GetDataByTypeAndId<IProtoLootTable>(_eventContext.CurrentChallengeData.rewardsLootTableId);
				if (table != null) {
					return table.icon;
				}
			}
			return string.Empty;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public bool isChallengeCoolDown
	{
		get 
		{
			if (_eventContext != null)	
			{
				// Compares the state name string with the cooldown state's class name, so renaming
				// that class changes the result.
				return EventV2Manager.Instance.GetEventStateName(_eventContext.ID) == typeof(CoopEventV2CoolDownState).Name;
			}
			return false;
		}
	}

	public bool getOrder1Completion
	{
		get 
		{ 
			if(_eventContext != null && _eventContext.EventV2MerchantComponent != null)
			{
				// Offer slots are 0-based, so order 1 maps to slot 0.
				return _eventContext.EventV2MerchantComponent.IsOfferCompletable(0); 
			}
			return false;
		}
	}

	public bool getOrder2Completion
	{
		get 
		{ 
			if(_eventContext != null && _eventContext.EventV2MerchantComponent != null)
			{
				return _eventContext.EventV2MerchantComponent.IsOfferCompletable(1); 
			}
			return false;
		}
	}

	public bool getOrder3Completion
	{
		get 
		{ 
			if(_eventContext != null && _eventContext.EventV2MerchantComponent != null)
			{
				return _eventContext.EventV2MerchantComponent.IsOfferCompletable(2); 
			}
			return false;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public float getCoopProgress
	{
		get
		{
			if (_eventContext == null)
			{
				return 0;
			}
			var currentChallenge = _eventContext.CurrentChallenge;
			if(currentChallenge == null)
			{
				return 0;
			}
			// Co-op score over goal, clamped to 0..1. For example, 450 of 600 gives 0.75.
			return Mathf.Max(0, Mathf.Min(1f, (float)currentChallenge.CurrentCoopScore / (float)currentChallenge.goalScore));
		}
	}
}
