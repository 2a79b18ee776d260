using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// The sell side of trading: the sell slots and the sale popup that fills one; offers are made by
/// the seafarer. During the trading tutorial the seafarer speaks the steps.
/// </summary>
public class TradeSellDialog : MonoBehaviour
{
	public TradeSellPopup PreSalePopup;
	public GameObject EmptySellItemSlotAnimation;
	public GameObject SpeechBubble;
	public UILabel SpeechLabel;

	public bool _ftueActive;
	public SeafarerManager _seafarer;

	void Awake()
	{
		_seafarer = SeafarerManager.Instance;
		_ftueActive = SeafarerManager.IsTradingFTUEActive();
	}

	/// <summary>
	/// The sale slots show the player's offers (all but the deleted ones), in order.
	/// </summary>
	void Start()
	{
		TradeSellOfferCell[] slots = GetComponentsInChildren<TradeSellOfferCell>(true);
		int slot = 0;
		foreach (SeafarerOffer offer in _seafarer.Offers)
		{
			if (offer.status != SeafarerOffer.STATUS_DELETED && slot < slots.Length)
			{
				slots[slot++].FinalizeOffer(offer);
			}
		}
	}

	/// <summary>
	/// Collects the slot's offer through the trading manager: once another player bought it, the
	/// seafarer brings its price and the slot is empty again; an offer not sold stays.
	/// </summary>
	public void CollectOffer(TradeSellOfferCell cell)
	{
		if (TradingManager.Instance == null || cell.Offer == null)
		{
			return;
		}
		string id = cell.Offer.id;
		List<TradingOffer> mine;
		TradingOffer tradingOffer = null;
		if (TradingManager.Instance.service.CacheData.zidToOfferList.TryGetValue(TradingService.PlayerId, out mine))
		{
			tradingOffer = mine.Find(o => o.id == id);
		}
		if (tradingOffer == null)
		{
			tradingOffer = TradingOffer.CreateOffer(id, new Dictionary<string, object>());
		}
		TradingManager.Instance.CollectOffer(tradingOffer, (zid, offers) =>
		{
			if (cell != null && cell.Offer != null && cell.Offer.id == id)
			{
				cell.FinalizeOffer(null);
			}
		});
	}

	/// <summary>
	/// Shows the icon on the sprite; no icon hides it.
	/// </summary>
	public static void SetItemIcon(UISprite sprite, string icon)
	{
		if (sprite == null)
		{
			return;
		}
		sprite.gameObject.SetActive(!string.IsNullOrEmpty(icon));
		if (!string.IsNullOrEmpty(icon))
		{
			UIHelper.SetIcon(icon, sprite);
		}
	}

	/// <summary>
	/// Opens the sale popup to fill the slot.
	/// </summary>
	public void OpenPreSale(TradeSellOfferCell cell)
	{
		if (PreSalePopup == null)
		{
			return;
		}
		PreSalePopup.gameObject.SetActive(true);
		PreSalePopup.PopulatePreSale(cell);
	}

	public void ClosePreSale()
	{
		if (PreSalePopup == null)
		{
			return;
		}
		PreSalePopup.OnClose();
		PreSalePopup.gameObject.SetActive(false);
	}

	public void PlayEmptySellItemSlotAnimation(bool play)
	{
		if (EmptySellItemSlotAnimation != null)
		{
			EmptySellItemSlotAnimation.SetActive(play);
		}
	}

	/// <summary>
	/// The seafarer says the text of the key; with show false the bubble closes.
	/// </summary>
	public void SpeechForFTUE(string key, bool show = true)
	{
		if (SpeechLabel != null)
		{
			SpeechLabel.text = ZLoc.T("Dialogs", key);
		}
		if (SpeechBubble != null)
		{
			SpeechBubble.SetActive(show);
		}
	}
}
