using UnityEngine;

/// <summary>
/// A sell slot of trading: empty, a tap opens the sale popup to fill it; filled, it shows the
/// offer's item, amount and price, and a tap collects it once sold.
/// </summary>
public class TradeSellOfferCell : MonoBehaviour
{
	public TradeSellDialog Dialog;
	public UISprite ItemIcon;
	public UILabel Count;
	public UILabel Price;
	public GameObject EmptyState;

	private SeafarerOffer _offer;

	public SeafarerOffer Offer
	{
		get { return _offer; }
	}

	void OnClick()
	{
		if (_offer == null && Dialog != null)
		{
			Dialog.OpenPreSale(this);
		}
		else if (_offer != null && Dialog != null)
		{
			Dialog.CollectOffer(this);
		}
	}

	/// <summary>
	/// The slot holds the offer, or is empty again (null).
	/// </summary>
	public void FinalizeOffer(SeafarerOffer offer)
	{
		_offer = offer;
		ProtoInventoryItem item = offer != null ? PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(offer.itemId) : null;
		TradeSellDialog.SetItemIcon(ItemIcon, item != null ? item.Icon : null);
		if (Count != null)
		{
			Count.text = offer != null ? WellezoConvert.ToStringInvariant(offer.amount) : string.Empty;
		}
		if (Price != null)
		{
			Price.text = offer != null ? WellezoConvert.ToStringInvariant(offer.price) : string.Empty;
		}
		if (EmptyState != null)
		{
			EmptyState.SetActive(offer == null);
		}
	}
}
