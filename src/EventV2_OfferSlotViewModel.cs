using UnityEngine;

/// <summary>
/// Base of an event's merchant offer slot: it holds the event's context and the slot's offer,
/// shows the offer's cooldown and costs, and routes the slot's taps (sell, pay to complete,
/// skip, skip the cooldown) to the event type's merchant.
/// </summary>
[Unbindable]
public abstract class EventV2_OfferSlotViewModel : ViewModelBase
{
	/// <summary>
	/// The model of a slot: the event's context and the offer shown.
	/// </summary>
	public class ContextAndOffer
	{
		public IEventTypeV2Context Context;
		public MerchantOffer Offer;

		public ContextAndOffer(IEventTypeV2Context context, MerchantOffer offer)
		{
			Context = context;
			Offer = offer;
		}
	}

	protected ContextAndOffer _contextAndOffer;
	protected MerchantOffer _offer;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// A slot the merchant has no offer for is hidden.
		gameObject.SetActive(models != null && models.Length > 0 && models[0] is ContextAndOffer);
		if (models == null || models.Length == 0 || !(models[0] is ContextAndOffer))
		{
			LogError("Expecting 1 argument: [ContextAndOffer]");
			return;
		}
		_contextAndOffer = models[0] as ContextAndOffer;
		_offer = _contextAndOffer.Offer;
		NotifyAllPropertiesChanged();
	}

	protected abstract string getEventId { get; }

	protected abstract void Sell(bool isPayToComplete);

	protected abstract void SkipOffer();

	protected abstract void SkipCooldown();

	/// <summary>
	/// The icon of the offer's item.
	/// </summary>
	public string getIcon
	{
		get
		{
			return _offer != null && _offer.protoItem != null ? _offer.protoItem.icon : string.Empty;
		}
	}

	/// <summary>
	/// How many of the item the offer asks for.
	/// </summary>
	public int getOfferAmount
	{
		get
		{
			return _offer != null ? _offer.amount : 0;
		}
	}

	/// <summary>
	/// The event points the offer pays.
	/// </summary>
	public int getOfferPoints
	{
		get
		{
			return _offer != null ? _offer.points : 0;
		}
	}

	/// <summary>
	/// The offer can be sold: it is not waiting and the player holds its goods.
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public bool isOfferCompletable
	{
		get
		{
			return _offer != null && _offer.state != MerchantManagerComponent.WAIT_STATE && InventoryHelper.Currency != null
				&& InventoryHelper.Currency.GetCount(_offer.itemId) >= _offer.amount;
		}
	}

	/// <summary>
	/// Seconds until the offer's cooldown ends (its dismiss time), 0 when it is not cooling
	/// down.
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public long getCooldownSecondsLeft
	{
		get
		{
			if (_offer == null)
			{
				return 0;
			}
			return (long)Mathf.Max(0, _offer.dismissTime - SVTime.CurrentUnix());
		}
	}

	/// <summary>
	/// The premium cost of the offer's items the player still lacks (the game's buy-through
	/// price of missing items).
	/// </summary>
	public int getPayToCompleteCost
	{
		get
		{
			if (_offer == null || InventoryHelper.Currency == null)
			{
				return 0;
			}
			System.Collections.Generic.Dictionary<string, int> costs = new System.Collections.Generic.Dictionary<string, int>();
			costs[_offer.itemId] = _offer.amount;
			return InventoryHelper.GetRemainingItemsCost(costs, InventoryHelper.Currency);
		}
	}

	public void OnSellClick()
	{
		Sell(false);
	}

	public void OnPayToCompleteClick()
	{
		Sell(true);
	}

	public void OnSkipClick()
	{
		SkipOffer();
	}

	public void OnSkipCooldownClick()
	{
		SkipCooldown();
	}
}
