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
