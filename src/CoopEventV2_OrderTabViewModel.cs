/*
 * Order-tab view model for a co-op event. Initialize must receive exactly one co-op event context;
 * it stores that context and then subscribes to static merchant, boost and co-op meta events, and
 * OnDestroy removes those handlers again. Each handler raises property-changed notifications by
 * name for the getters it affects, while the time-based getters are observed every second. The
 * getters read offers from the merchant component, challenge progress from the context's current
 * challenge, and boosts from BoostManager filtered by the event id.
 */
using System.Collections.Generic;

[Unbindable]
public class CoopEventV2_OrderTabViewModel : ViewModelBase 
{
	/// <summary>
	/// The models array must hold exactly this many entries.
	/// </summary>
	private const int REQUIRED_ARGUMENT_COUNT 	= 1;
	private CoopEventV2Manager.EventContext _eventContext 			= null;

	//------------------------------------------------------------------
	// Initialize all model view properties
	//------------------------------------------------------------------
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// we need the IEventTypeV2Context
		if(models.Length != REQUIRED_ARGUMENT_COUNT || !(models[0] is CoopEventV2Manager.EventContext))
		{
			LogError (string.Format ("Expecting {0} arguments: [IEventTypeV2Context]", REQUIRED_ARGUMENT_COUNT));
			return;
		}
		
		_eventContext = models[0] as CoopEventV2Manager.EventContext;

		// add listeners
		if(_eventContext.EventV2MerchantComponent != null)
		{
			MerchantManagerComponent.OnOffersChanged 	+= OnOffersChanged;
			EventV2MerchantComponent.OnEventPointsAdded += OnEventPointsAdded;
		}

		BoostManager.OnBoostActivated += OnBoostActivated; 
		BoostManager.OnBoostExpired += OnBoostExpired;

		CoopChallengeManager.OnCoopMetaUpdated += OnCoopMetaUpdated;
	}

	/// <summary>
	/// All five handlers are removed, including the merchant ones that may never have been added.
	/// Removing a handler that is not subscribed from a C# event has no effect.
	/// </summary>
	private void OnDestroy() 
	{
		MerchantManagerComponent.OnOffersChanged 	-= OnOffersChanged;
		EventV2MerchantComponent.OnEventPointsAdded -= OnEventPointsAdded;
		
		BoostManager.OnBoostActivated 				-= OnBoostActivated;
		BoostManager.OnBoostExpired 				-= OnBoostExpired;
		
		CoopChallengeManager.OnCoopMetaUpdated 		-= OnCoopMetaUpdated;
		base.OnDestroy();
	}

	private void OnCoopMetaUpdated()
	{
		NotifyPointsChanged();
	}

	private void OnEventPointsAdded(string eventID, int totalPoints, int addedPoints)
	{
		NotifyPointsChanged();
	}

	private void OnOffersChanged() 
	{
		// Notifications are raised by string, so each name must match a property name exactly.
		NotifyPropertyChanged("getOffers");
	}

	private void OnBoostActivated(Boost boost)
	{
		// Activating a boost can change which boost grants the largest BUY bonus, so its id,
		// percent and icon are refreshed as well.
		NotifyPropertyChanged("isBoostActive");
		NotifyPropertyChanged("getActiveBoostId");
		NotifyPropertyChanged("getActiveBoostPercent");
		NotifyPropertyChanged("getOfferEventPoints");
		NotifyPropertyChanged("getActiveBoostIcon");
	}
	
	private void OnBoostExpired(Boost boost)
	{
		// On expiry only isBoostActive is refreshed.
		NotifyPropertyChanged("isBoostActive");
	}

	//Notifies observers on updates to player event points or coop event points
	private void NotifyPointsChanged()
	{
		NotifyPropertyChanged("getEventPoints");
		NotifyPropertyChanged("getEventPointsProgressPercent");
		NotifyPropertyChanged("getCoopEventPointsCurrent");
		NotifyPropertyChanged("getCoopGoalProgressPercent");
	}

	//-------------------------------------------------------------------------
	// Properties
	//-------------------------------------------------------------------------
	
	public EventV2_OfferSlotViewModel.ContextAndOffer[] getOffers 
	{ 
		get { 
			CoopEventV2MerchantComponent merchantComponent = GetMerchantComponent();
			if (merchantComponent == null) 
			{
				return null;
			}

			List<MerchantOffer> offers = merchantComponent.GetOffers();
			if (offers == null) 
			{
				LogError("Could not get offers");
				return null;
			}

			// Each offer is wrapped together with the same event context, so the slot view models
			// can downcast that context to reach the merchant component.
			return offers.ConvertAll(offer => new EventV2_OfferSlotViewModel.ContextAndOffer(_eventContext, offer)).ToArray(); 
		} 
	}

	//-------------------------------------------------------------------------
	// Observable properties
	//-------------------------------------------------------------------------
	[Observe(ObserveFrequency.Second)]
	public long getEventSecondsLeft
	{
		get 
		{ 
			// Seconds until EndTimestamp, with no clamp. With an end of 1000 and a current time of
			// 1200, this gives -200.
			return _eventContext != null ? _eventContext.EndTimestamp - SVTime.CurrentUnix() : 0; 
		}

	}

	[Observe(ObserveFrequency.Second)]
	public int getChallengeSecondsLeft
	{
		get 
		{ 
			CoopChallenge challenge = GetCoopChallenge();
			if(challenge == null)
			{
				return 0;
			}

			// Only an in-progress challenge reports remaining time; every other state gives 0.
			if(challenge.challengeState == CoopChallenge.State.InProgress)
			{
				return (int)SVTime.SecondsUntil(challenge.expTime);
			}

			return 0;
		}
	}

	public string getChallengeRewardId 
	{
		get 
		{ 
			if(_eventContext == null || _eventContext.CurrentChallengeData == null)
			{
				return string.Empty;
			}

			// The reward is resolved through the loot table id of the current challenge data, and
			// the loot table's item name is returned.
			ProtoLootTable loot = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(_eventContext.CurrentChallengeData.rewardsLootTableId);
			if(loot == null)
			{
				return string.Empty;
			}

			return loot.GetItemName();
		}
	}

	public string getChallengeRewardImage 
	{
		get 
		{ 
			if(_eventContext != null && _eventContext.CurrentChallengeData != null)
			{
				IProtoLootTable loot = PelneVexDatabase.GetDataByTypeAndId<IProtoLootTable>(_eventContext.CurrentChallengeData.rewardsLootTableId);
				if(loot != null)
				{
					return loot.icon;
				}
			}

			return string.Empty;
		}
	}

	public IEventTypeV2Context getEventContext
	{
		get
		{
			return _eventContext;
		}
	}

	public string getEventId 	
	{ 
		get 
		{
			if(_eventContext == null)
			{
				LogError("Context is null");
				return string.Empty; 
			
			}
			
			if(_eventContext.ProtoEventV2 == null)
			{
				LogError("Context does not have proto data"); 
				return string.Empty; 
			}

			return _eventContext.ProtoEventV2.id; 
		} 
	}

	public bool isBoostActive
	{
		get 
		{ 
			// Boosts are looked up by the event id, so a missing context or missing proto data
			// logs through getEventId on every read.
			List<Boost> boosts = BoostManager.GetActiveBoostsByType(getEventId);
			return boosts.Count > 0;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public int getBoostLeftSeconds
	{
		get
		{ 
			List<Boost> boosts = BoostManager.GetActiveBoostsByType(getEventId);
			// The end time starts at the current time and rises to the latest boost end. With
			// boosts ending at 1100 and 1300 and a current time of 1000, this gives 300; with no
			// boosts it gives the seconds until now.
			long endTime = SVTime.CurrentUnix();
			
			foreach(Boost boost in boosts)
			{
				if(endTime < boost.endTime)
				{
					endTime = boost.endTime;
				}
			}

			return (int)SVTime.SecondsUntil(endTime);
		}
	}

	public string getActiveBoostId
	{
		get 
		{ 
			int amount = 0;
			Boost activeBoost = getActiveBoost(out amount);
			if(activeBoost != null)
			{
				return activeBoost.id;
			}

			return string.Empty;
		}
	}

	public string getActiveBoostIcon
	{
		get 
		{ 
			int amount = 0;
			Boost activeBoost = getActiveBoost(out amount);
			if(activeBoost != null && activeBoost.Data != null)
			{
				return activeBoost.Data.icon;
			}
			
			return string.Empty;
		}
	}

	public int getActiveBoostPercent
	{
		get 
		{ 
			int amount = 0;
			// Only the out value is used; the selected boost itself is discarded.
			getActiveBoost(out amount);
			return amount;
		}
	}

	//player points
	public int getEventPoints
	{
		get
		{
			CoopChallenge c = GetCoopChallenge();
			if(c == null)
			{
				return 0;
			}

			return c.CurrentPlayerScore;
		}
	}

	public float getEventPointsProgressPercent
	{
		get
		{
			CoopChallenge c = GetCoopChallenge();
			// This guard prevents division by a zero or negative goal. The result is a 0–1
			// fraction, not a percent: 250 of 1000 gives 0.25.
			if(c == null || c.goalScore <= 0)
			{
				return 0.0f;
			}

			return (float)c.CurrentPlayerScore / (float)c.goalScore;
		}
	}

    public int getCoopEventPointsCurrent
    {
        get
        {
            CoopChallenge challenge = GetCoopChallenge();
            if(challenge == null)
            {
                return 0;
            }

            return challenge.CurrentCoopScore;
        }
    }    
     
    public int getCoopEventPointsGoal
    {
        get
        {
            CoopChallenge challenge = GetCoopChallenge();
            if(challenge == null)
            {
                return 0;
            }

            // goalScore is cast to int here, while the progress getters divide it as a float.
            return (int)challenge.goalScore;
        }
    }

    public float getCoopGoalProgressPercent
    {
        get
        {
            CoopChallenge challenge = GetCoopChallenge();
            if(challenge == null || challenge.goalScore <= 0)
            {
                return 0.0f;
            }

            return (float)challenge.CurrentCoopScore / (float)challenge.goalScore;
        }
    }

    public string getCoopBannerSpriteName 
    {
        get
        {
            var alliance = AllianceManager.CurrentAlliance;
            if (alliance == null)
            {
                return string.Empty;
            }

            return alliance.BannerIcon;
        }
    }
            
	public string getPlayerProfileImageURL
	{
		get 
		{ 
			return Legacy.Wellezo.Dravalin.WellezoMiSocial.PictureURL;
		}
	}
	
	/// <summary>
	/// Picks the boost whose BUY modifier has the largest amount, and returns that amount through
	/// out. A tie keeps the boost found first. With no BUY modifier above 0, it returns null and
	/// amount stays 0. For example, boosts with BUY 10 and BUY 25 give the second boost and 25.
	/// </summary>
	private Boost getActiveBoost(out int amount)
	{
		List<Boost> boosts = BoostManager.GetActiveBoostsByType(getEventId);
		Boost activeBoost = null;
		amount = 0;
		
		foreach(Boost boost in boosts)
		{
			foreach(ProtoBoostModifier mod in boost.Data.mods)
			{
				if(mod.type == ProtoBoostModifier.Type.BUY)
				{
					if(mod.amount > amount)
					{
						activeBoost = boost;
						amount = mod.amount;
					}
				}
			}
		}
		
		return activeBoost;
	}

	private CoopEventV2MerchantComponent GetMerchantComponent()
	{
		if(_eventContext == null)
		{
			LogError("Context is null");
			return null;
		}
		
		if(_eventContext.EventV2MerchantComponent == null)
		{
			LogError("Merchant Component is null");
			return null;
		}

		return _eventContext.EventV2MerchantComponent;
	}

	/// <summary>
	/// Both failure paths log, and many getters call this, so a missing challenge logs on every
	/// read, including the per-second observed ones.
	/// </summary>
	private CoopChallenge GetCoopChallenge()
	{
		if(_eventContext == null)
		{
			LogError("Context is null");
			return null;
		}
		
		CoopChallenge challenge = _eventContext.CurrentChallenge;
		if(challenge == null)
		{
			LogError("Cannot find Coop Challenge index " + _eventContext.ChallengeIndex);
			return null;
		}

		return challenge;
	}
}
