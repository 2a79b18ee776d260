/*
 * End-of-event message of the day for a crafting event. On init, if last chance has not started,
 * it fires the LastChance trigger on the event's state machine and then listens for transitions so
 * isInLastChanceState is refreshed; OnDestroy detaches that listener. The getters expose the win
 * state, the final phase's reward ids and amounts, the last-chance price and a clamped countdown.
 * OnBuyClick requests the last-chance purchase and then closes the dialog.
 */
using System.Linq;
using Solid.State;

[Unbindable]
public class CraftingEventV2_EndMOTDViewModel : EventV2_MOTDViewModel<CraftingEventV2Manager.EventContext>
{
	private SolidMachine<CraftingEventV2Manager.Trigger> 	_machine;
	
	//------------------------------------------------------------------
	//  Initialize
	//------------------------------------------------------------------
	protected override void MotdInitialize() 
	{
		// When last chance has already started, nothing is triggered, _machine stays null and no
		// transition listener is attached.
		if(!_craftingContext.HasStartedLastChance())
		{
			_machine = _eventContext != null ? _eventContext.Machine as SolidMachine<CraftingEventV2Manager.Trigger> : null;
			
			if(_machine != null) 
			{
				_machine.Trigger(CraftingEventV2Manager.Trigger.LastChance);
				_machine.Transitioned += OnStateTransition;
			}
		}
	}
	
	private void OnDestroy() 
	{
		if(_machine != null)
			_machine.Transitioned -= OnStateTransition;
		base.OnDestroy();
	}
	
	private void OnStateTransition(object sender, Solid.State.TransitionedEventArgs e)
	{
		NotifyPropertyChanged("isInLastChanceState");
	}
	
	private CraftingEventV2Manager.EventContext _craftingContext { get { return _eventContext; } }
	//-------------------------------------------------------------------------
	// Public Properties (from ViewModelBase)
	//-------------------------------------------------------------------------
	public bool didWin
	{
		get
		{
			return _craftingContext.DidWinEvent; 
		}
	}
	
	public bool hasUnclaimedMarketRewards
	{
		get
		{
			// Returns true when any final reward resolves to a market item that is not yet
			// granted. Ids that do not resolve to market items are dropped before this check.
			IProtoMarketItem[] marketItems = getProtoRewardMarketItems;
			if(marketItems == null)
			{
				return false;
			}
			
			foreach(IProtoMarketItem marketItem in marketItems)
			{
				if(!marketItem.isGranted)
				{
					return true;
				}
			}
			
			return false;
		}
	}
	
	public bool isInLastChanceState
	{
		get
		{
			IEventTypeV2BaseState state = EventV2Manager.GetEventStateStatic(_craftingContext.ID);
			// This is an exact type comparison, so a subclass of the last-chance state would not
			// count.
			return state.GetType() == typeof(CraftingEventV2LastChanceState);	
		}
	}
	
	public string[] getFinalRewardItemIDs
	{
		get
		{
			CraftingEventV2Phase finalPhase = _craftingContext.GetFinalPhase();
			if(finalPhase == null || finalPhase.rewards == null)
			{
				return null;
			}
			
			// The ids here and the amounts below both come from enumerating finalPhase.rewards, so
			// they line up by index as long as rewards is unchanged.
			return finalPhase.rewards.Select(r => r.Key).ToArray();
		}
	}
	
	public int getLastChancePrice
	{
		get
		{
			if(_craftingContext == null || _craftingContext.ProtoCraftingEvent == null)
			{
				return 0;
			}
			
			return _craftingContext.ProtoCraftingEvent.lastChanceBuyPrice;
		}
	}
	
	private IProtoItem[] getProtoRewardItems
	{
		get
		{
			string[] finalRewardItemIDs = getFinalRewardItemIDs;
			if(finalRewardItemIDs == null)
			{
				return null;
			}
			
			// Ids that do not resolve are filtered out, so these indices can stop matching
			// getFinalRewardItemAmounts.
			return finalRewardItemIDs.Select(PelneVexDatabase.GetDataByTypeAndId<IProtoItem>).Where(i => i != null).ToArray();
		}
	}
	
	private IProtoMarketItem[] getProtoRewardMarketItems
	{
		get
		{
			string[] finalRewardItemIDs = getFinalRewardItemIDs;
			if(finalRewardItemIDs == null)
			{
				return null;
			}
			
			return finalRewardItemIDs.Select(PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>).Where(i => i != null).ToArray();
		}
	}
	
	public int[] getFinalRewardItemAmounts
	{
		get
		{
			CraftingEventV2Phase finalPhase = _craftingContext.GetFinalPhase();
			if(finalPhase == null || finalPhase.rewards == null)
			{
				return null;
			}
			
			return finalPhase.rewards.Select(r => r.Value).ToArray();
		}
	}

	[Observe(ObserveFrequency.Second)]	
	public int getLastChanceTimeLeft
	{
		get
		{
			int timeLeft = 0;
			if(isInLastChanceState)
			{
				// With a last-chance end of 5000 and a current time of 4940, this gives 60. A past
				// end gives a negative value, which is clamped below.
				timeLeft = (int)(_craftingContext.LastChanceEndTime - SVTime.CurrentUnix());
			}

			if(timeLeft < 0) 
			{
				timeLeft = 0;
			}
			
			return timeLeft;
		}
	}
	
	[Observe(ObserveFrequency.Second)]	
	public string getLastChanceTimeLeftString
	{
		get
		{
			return SVTime.SecondsAsFormattedString(getLastChanceTimeLeft, 2, "dhms%");
		}
	}
	
	public void OnBuyClick()
	{
		// The dialog closes right after the purchase is requested, without waiting for its result.
		CraftingEventV2PurchaseManager.BuyLastChanceItems(_craftingContext);
		OnCloseClick();
	}
}
