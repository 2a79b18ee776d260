/*
 * Drives one offer slot on the Connect4 order board. Initialize takes the offer, accepting null
 * for an empty slot, and subscribes to boost, resource, offer and offer-set events that re-raise
 * notifications for the slot's state flags, counts and prices. The event context is never stored;
 * GetContext fetches it on every call through the parent, which must be a
 * Connect4EventV2_OrderBoardViewModel. The state flags come from the offer's State and Hidden
 * values, and the buy-through price comes from the inventory's remaining-cost calculation.
 * OnDestroy removes each subscription Initialize adds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Unbindable]
public class Connect4EventV2_OrderBoardOfferViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT   				= 1;
	private const string HARD_CURRENCY_SETTING_KEY 				= "HardCostCurrency";	
	
	private Connect4Offer _offer;
	
	public Connect4EventV2_OrderBoardOfferViewModel()
	{
	}
	
	public override void Initialize(ViewModelBase parent, params object[] models )
	{
		base.Initialize(parent, models);
		// A null first model passes validation, so a slot can be bound with no offer. Any other
		// non-Connect4Offer value, or an empty models array, logs and returns before any
		// subscription is made.
		bool modelIsValidType		= models.Length > 0 && models[0] is Connect4Offer;
		bool modelIsNull = models.Length > 0 && models[0] == null;
		if (models.Length < REQUIRED_ARGUMENT_COUNT || (!modelIsValidType && !modelIsNull))
		{
			LogError(string.Format("Expecting {0} arguments: [ Connect4Offer, index]", REQUIRED_ARGUMENT_COUNT));
			return;		
		}
		
		this._offer = models[0] as Connect4Offer;
		
		BoostManager.OnBoostActivated += OnBoostUpdated;
		BoostManager.OnBoostExpired   += OnBoostUpdated;

		TormeVexNotifications.ResourceChanged += OnResourceChanged;
		
		Connect4Offer.OfferUpdated += OnOfferUpdated;
		Connect4Offer.OfferHot += OnOfferHot;
		Connect4OfferSet.Connect4Solved += OnConnect4Solved;
		Connect4OfferSetManager.OfferSetInitialized += OnOfferSetChanged;
		Connect4OfferSetManager.OfferSetChanged += OnOfferSetChanged;
	}
	
	private void OnDestroy()
	{
		BoostManager.OnBoostActivated -= OnBoostUpdated;
		BoostManager.OnBoostExpired   -= OnBoostUpdated;

		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
		
		Connect4Offer.OfferUpdated -= OnOfferUpdated;
		Connect4Offer.OfferHot -= OnOfferHot;
		Connect4OfferSet.Connect4Solved -= OnConnect4Solved;
		Connect4OfferSetManager.OfferSetInitialized -= OnOfferSetChanged;
		Connect4OfferSetManager.OfferSetChanged -= OnOfferSetChanged;
		base.OnDestroy();
	}
	
	private void OnBoostUpdated(Boost boost)
	{
		//Notify for prop changes that result from boost update
		NotifyPropertyChanged("isBoostActive");	
		NotifyPropertyChanged("getActiveBoostId");	
		NotifyPropertyChanged("getActiveBoostPercent");	
		NotifyPropertyChanged("getOfferEventPoints");
		NotifyPropertyChanged("getActiveBoostIcon");
		NotifyPropertyChanged("getOfferPoints");
	}
	
	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// Only a change to the offer's own item in the currency inventory can change this slot's
		// count or price.
		if (inventoryName != InventoryHelper.Currency.GetName() || this._offer == null || itemName != this._offer.ItemId)
			return;
			
		RefreshOfferProperties();
	}	
	
	private void OnConnect4Solved(Connect4OfferSet offerSet)
	{
		// Only slots whose offer belongs to the solved set refresh isOfferHot, because that flag
		// depends on the set's Connect4 count.
		if (offerSet == null || !offerSet.Offers.Contains(this._offer))
		{
			return;
		}
		
		NotifyPropertyChanged("isOfferHot");
	}
	
	private  void OnOfferHot(Connect4Offer offer)
	{
		if (offer != this._offer)
		{
			return;
		}
		
		NotifyPropertyChanged("isOfferHot");
	}
	
	private void OnWinFXUpdated(Connect4Offer offer)
	{
		if (offer != this._offer)
		{
			return;
		}
		
		NotifyPropertyChanged("isOfferInProgress");
		NotifyPropertyChanged("showWinFX");
	}
	
	private void OnOfferUpdated(Connect4Offer offer)
	{
		if (offer != this._offer)
		{
			return;
		}
		
		RefreshOfferProperties();
	}
	
	/// <summary>
	/// The set is not checked for membership, so every slot refreshes on any set change.
	/// </summary>
	private void OnOfferSetChanged(Connect4OfferSet offerSet)
	{
		RefreshOfferProperties();
	}
	
	/// <summary>
	/// The flags are raised together because they read each other; for example, isOfferInProgress
	/// depends on isOfferComplete and showWinFX, and isOfferIncomplete depends on isOfferDisabled.
	/// </summary>
	private void RefreshOfferProperties()
	{
		NotifyPropertyChanged("isOfferInProgress");	
		NotifyPropertyChanged("isOfferIncomplete");		
		NotifyPropertyChanged("isOfferFullfilled");
		NotifyPropertyChanged("isOfferComplete");
		NotifyPropertyChanged("isOfferDisabled");
		NotifyPropertyChanged("isOfferHot");
		NotifyPropertyChanged("getInventoryCount");	
		NotifyPropertyChanged("getBuyThroughPrice");
		NotifyPropertyChanged("showWinFX");
	}
		
	public string getEventId
	{
		get
		{
			Connect4EventV2Manager.EventContext context = GetContext();
			if (context != null)
				return context.ID;
				
			return string.Empty;
		}
	}	
	
	public bool isBoostActive
	{
		get
		{	
			// This uses the by-group boost lookup keyed on the event id, the same lookup
			// getActiveBoost uses.
			List<Boost> boosts = BoostManager.GetActiveBoostsByGroupId(getEventId);
			
			return boosts.Count > 0;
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
	
	public bool isOfferInProgress
	{
		get
		{
			// With no offer, an empty slot reports itself as in progress and as incomplete.
			if (this._offer == null)
			{
				 return true;
			}
			
			return !this.isOfferComplete && !this.showWinFX;
		}
	}
	
	public bool isOfferIncomplete
	{
		get
		{
			if (this._offer == null)
			{
				 return true;
			}
			
			// Disabled offers count as incomplete as well. A hidden offer reports none of the four
			// state flags, but it can still read as in progress.
			return (this._offer.State == Connect4OfferState.None || this.isOfferDisabled) && !this._offer.Hidden;			
		}
	}
	
	public bool isOfferFullfilled
	{
		get
		{
			return this._offer != null && this._offer.State == Connect4OfferState.Fulfilled && !this._offer.Hidden;
		}
	}
	
	public bool isOfferComplete
	{
		get
		{
			return this._offer != null && this._offer.State == Connect4OfferState.Complete && !this._offer.Hidden;
		}
	}

	public bool isOfferDisabled
	{
		get
		{
			return this._offer != null && this._offer.State == Connect4OfferState.Disabled && !this._offer.Hidden;
		}
	}
	
	public bool showWinFX
	{
		get
		{
			return this._offer != null && this._offer.ShowWinFX;
		}
	}
	
	public bool isOfferHot
	{
		get
		{
			Connect4EventV2Manager.EventContext context = GetContext();
			if (context == null || this._offer == null || context.OfferSetManager == null || context.OfferSetManager.ActiveOfferSet == null)
			{
				return false;
			}
			
			// An offer shows as hot only while the active set has no solved Connect4s; e.g. IsHot
			// true with NumConnect4s 1 gives false.
			return this._offer.IsHot && context.OfferSetManager.ActiveOfferSet.NumConnect4s <= 0;
			}
	}
	
	public string getItemName
	{
		get
		{
			if (this._offer == null || this._offer.Item == null)
			{
				return string.Empty;
			}
			
			return this._offer.Item.GetItemName();
		}
	}
	
	public string getItemDescription
	{
		get
		{
			if (this._offer == null || this._offer.Item == null)
			{
				return string.Empty;
			}
			
			return this._offer.Item.GetItemDescription();
		}
	}
	
	public string getItemHint
	{
		get
		{
			if (this._offer == null || this._offer.Item == null)
			{
				return string.Empty;
			}
			
			return this._offer.Item.GetHintText();
		}
	}
	
	public string getIcon
	{
		get
		{
			if (this._offer == null || this._offer.Item == null)
			{
				return string.Empty;
			}
			
			return this._offer.Item.Icon;
		}
	}
	
	public int getInventoryCount
	{		
		get
		{
			int count = 0;

			SVInventory inventory = InventoryHelper.Currency;		
			if (inventory == null)
			{
				LogError("Cannot find player inventory 'currency'.");
				return count;
			}
			
			if (this._offer == null)
			{
				LogError("Offer is invalid.");
				return count;
			}

			// The checks run in order: a disabled offer shows 0, a fulfilled one shows its
			// required Amount, and any other offer shows the player's currency count of the item.
			if (this.isOfferDisabled)
			{
				return  0;
			}
			
			if (this.isOfferFullfilled)
			{
				return this._offer.Amount;
			}

			count = inventory.GetCount(this._offer.Item.id);
			return count;	
		}
	}
	
	public bool isJackpot
	{
		get
		{
			return this._offer != null && this._offer.IsJackpot;
		}
	}
	
	public int getOfferAmount
	{
		get
		{
			return this._offer == null ? 0 : this._offer.Amount;
		}
	}
	
	public int getOfferXP
	{
		get
		{
			return this._offer == null ? 0 : this._offer.XP;
		}
	}
	
	public int getOfferCoins
	{
		get
		{
			return this._offer == null ? 0 : this._offer.Coins;
		}
	}
	
	public int getOfferPoints
	{
		get
		{
			return this._offer == null ? 0 : this._offer.Points;
		}
	}
	
	public string getBuyThroughCurrency
	{
		get
		{
			return (string) PelneVexDatabase.GetSetting(HARD_CURRENCY_SETTING_KEY);
		}
	}
	
	public string getBuyThroughCurrencyIcon
	{
		get
		{
			// The configured hard currency id is resolved to its item icon, or to an empty string
			// when no item matches that id.
			ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(this.getBuyThroughCurrency);
			return item == null ? string.Empty : item.Icon;
		}
	}
	
	public string getPointsIcon
	{
		get
		{
			Connect4EventV2Manager.EventContext context = GetContext();
			// Returns null when the context is unavailable, the event has no points item, or that
			// item is not found.
			if (context != null && !string.IsNullOrEmpty(context.ProtoConnect4Event.eventPointsItem))
			{
				var item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(context.ProtoConnect4Event.eventPointsItem);
				if (item != null)
				{
					return item.Icon;
				}
			}
			return null;
		}
	}
	
	public int getBuyThroughPrice
	{
		get
		{
			int price = 0;
			
			SVInventory inventory = InventoryHelper.Currency;		
			if (inventory == null)
			{
				LogError("Cannot find player inventory 'currency'.");
				return price;
			}
			
			if (this._offer == null)
			{
				return price;
			}
			
			ProtoInventoryItem protoItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_offer.Item.id);
			if (protoItem == null)
			{
				return price;
			}
			
			Dictionary<string, int> purchaseCostsById = new Dictionary<string, int>();
			
			// An item with no purchase costs is priced as itself times Amount. Otherwise each cost
			// entry is scaled by Amount; e.g. costs {X: 2} with Amount 3 become {X: 6}.
			if(protoItem.purchaseCosts == null || protoItem.purchaseCosts.Length <= 0)
			{
				purchaseCostsById[protoItem.id] = _offer.Amount;
			}
			else
			{
				foreach(KeyValuePair<string, int> costKeyValue in protoItem.purchaseCosts)
				{
					purchaseCostsById[costKeyValue.Key] = costKeyValue.Value * this._offer.Amount;
				}
			}
						
			// The remaining cost of what the inventory lacks is rounded and floored at 1, so this
			// path never returns less than 1, even when everything is already held.
			price = Math.Max(1, Mathf.RoundToInt(InventoryHelper.GetRemainingItemsCost(purchaseCostsById, inventory)));
			return price;
		}
	}
	
	/// <summary>
	/// Returns null, with a log, when there is no parent. A parent of another type also yields
	/// null, and GetContext reports that case.
	/// </summary>
	private Connect4EventV2_OrderBoardViewModel getOrderBoardViewModel()
	{
		if (this._parent == null)
		{
			LogError(string.Format("No Host View Model for {0} in prefab: {1}", this.GetType().Name, GameHelper.TraceSource(this.transform)));
			return null;
		}
		
		return this._parent as Connect4EventV2_OrderBoardViewModel;
	}
	
	/// <summary>
	/// Each accessor calls this afresh, so the context always follows the parent's current one.
	/// Each failure logs and returns null.
	/// </summary>
	private Connect4EventV2Manager.EventContext GetContext()
	{		
		Connect4EventV2_OrderBoardViewModel vm = getOrderBoardViewModel();
		if (vm == null)
		{
			LogError("Host View Model not convertible to Connect4EventV2_OrderTabViewModel");
			return null;
		}
		
		Connect4EventV2Manager.EventContext context = vm.getEventContext;
		if (context == null)
		{
			LogError("Context not convertible to Connect4EventV2Manager.EventContext");
			return null;
		}
		
		return context;
	}
	
	/// <summary>
	/// Picks the active boost in this event's group that has the largest Add modifier; e.g. boosts
	/// with Add 10 and Add 25 return the second, with amount 25. Non-Add modifiers are ignored, the
	/// earlier boost wins a tie, and amount stays 0 when no boost qualifies.
	/// </summary>
	protected Boost getActiveBoost(out int amount)
	{
		List<Boost> boosts = BoostManager.GetActiveBoostsByGroupId(getEventId);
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
	
	public void OnBuyThroughClick()
	{		
		// Passes the context, the offer, this object's world position and the price as it is
		// computed at click time.
		Connect4EventV2PurchaseManager.BuyThroughOffer(this.GetContext(), this._offer, transform.position, this.getBuyThroughPrice);
	}
	
	public void OnSellClick()
	{		
		Connect4EventV2PurchaseManager.SellOffer(this.GetContext(), this._offer, transform.position);
	}
}
