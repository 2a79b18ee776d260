/// <summary>
/// Slot view model for a co-op event offer. It downcasts the shared offer context to the co-op
/// event context and sends sell, pay-to-complete, skip and cooldown-skip actions to that context's
/// merchant component. It also exposes the cost of skipping the remaining cooldown, which is
/// observed every second.
/// </summary>
[Unbindable]
public class CoopEventV2_OfferSlotViewModel : EventV2_OfferSlotViewModel 
{
	//------------------------------------------------------------------
	// Virtual Method Overrides
	//------------------------------------------------------------------
	protected override string getEventId
	{
		get
		{
			// A context of any other type fails the cast and is handled like a missing one: the
			// error is logged and an empty id is returned.
			CoopEventV2Manager.EventContext _context = _contextAndOffer.Context as CoopEventV2Manager.EventContext;
			if(_context == null)
			{
				LogError("Context is null");
				return string.Empty; 
			}
			
			if(_context.ProtoEventV2 == null)
			{
				LogError("Context does not have proto data"); 
				return string.Empty; 
			}
			
			return _context.ProtoEventV2.id;
		}
	}	

	//-------------------------------------------------------------------------
	// Observable Properties
	//-------------------------------------------------------------------------	
	[Observe(ObserveFrequency.Second)]
	public int getCooldownSkipCost
	{
		get 
		{
			if (_offer == null)
			{
				return 0;
			}

			// The remaining cooldown is truncated to whole seconds before it is priced, so 59.9
			// seconds is priced as 59.
			return SVFastFinish.GetFastFinishCost((int)getCooldownSecondsLeft);
		}
	}

	//------------------------------------------------------------------
	// Private Methods
	//------------------------------------------------------------------
	protected override void Sell(bool isPayToComplete)
	{
		CoopEventV2Manager.EventContext _context = _contextAndOffer.Context as CoopEventV2Manager.EventContext;
		if(_context == null)
			return; 

		// The flag chooses between paying the pay-to-complete cost and a plain sell. Both calls
		// pass the slot's world position.
		if(isPayToComplete)
			_context.EventV2MerchantComponent.PayToComplete(_offer, transform.position, getPayToCompleteCost, null);
		else
			_context.EventV2MerchantComponent.Sell(_offer, transform.position, false);
	}	

	protected override void SkipOffer()
	{
		CoopEventV2Manager.EventContext _context = _contextAndOffer.Context as CoopEventV2Manager.EventContext;
		if(_context == null)
			return; 

		_context.EventV2MerchantComponent.SkipOffer(_offer);
	}

	protected override void SkipCooldown()
	{
		CoopEventV2Manager.EventContext _context = _contextAndOffer.Context as CoopEventV2Manager.EventContext;
		if(_context == null)
			return; 

		// The seconds left and the skip cost are both computed at the moment of the click, not
		// taken from the last per-second refresh.
		_context.EventV2MerchantComponent.PayToSkipCooldown(_offer, (int)getCooldownSecondsLeft, getCooldownSkipCost);
	}
}
