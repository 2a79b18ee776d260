using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The buy side of trading: a cell for each advertised offer the trading manager finds, in a
/// panel that scrolls; buying an offer goes through the trading manager.
/// </summary>
public class TradeBuyPanel : MonoBehaviour
{
	public GameObject DragPanel;
	public UIGrid Grid;
	public TradeBuyOfferCell CellPrefab;

	private Dictionary<string, TradingOffer> _offers = new Dictionary<string, TradingOffer>();

	void OnEnable()
	{
		Refresh(false);
	}

	/// <summary>
	/// Fetches the advertised offers (again when forced) and shows a cell for each.
	/// </summary>
	public void Refresh(bool force)
	{
		if (TradingManager.Instance == null)
		{
			return;
		}
		TradingManager.Instance.FetchAdvertisedOffers(Populate, null, force);
	}

	private void Populate(List<TradingOffer> offers)
	{
		if (this == null || Grid == null || CellPrefab == null)
		{
			return;
		}
		while (Grid.transform.childCount > 0)
		{
			Transform child = Grid.transform.GetChild(0);
			child.parent = null;
			NGUITools.Destroy(child.gameObject);
		}
		_offers.Clear();
		if (offers != null)
		{
			foreach (TradingOffer tradingOffer in offers)
			{
				_offers[tradingOffer.id] = tradingOffer;
				SeafarerOffer offer = new SeafarerOffer();
				offer.LoadTradingOffer(tradingOffer);
				TradeBuyOfferCell cell = NGUITools.AddChild(Grid.gameObject, CellPrefab.gameObject).GetComponent<TradeBuyOfferCell>();
				cell.Setup(this, offer);
			}
		}
		Grid.Reposition();
	}

	/// <summary>
	/// Buys the offer of the cell; once the server has sold it to the player its goods go into the
	/// player's inventory, and the callback hears whether the purchase went through.
	/// </summary>
	public void SetSold(TradeBuyOfferCell cell, SeafarerOffer offer, Action<bool> callback)
	{
		TradingOffer tradingOffer;
		if (offer == null || TradingManager.Instance == null || !_offers.TryGetValue(offer.id, out tradingOffer))
		{
			callback(false);
			return;
		}
		TradingManager.Instance.BuyOffer(tradingOffer, (failedOffer, error) => callback(false), (userZid, offers) =>
		{
			offer.LoadTradingOffer(tradingOffer);
			InventoryHelper.Currency.Add(tradingOffer.itemId, tradingOffer.amount, "TradePurchase");
			callback(true);
		});
	}
}
