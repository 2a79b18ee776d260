using System;
using UnityEngine;

/// <summary>
/// Thanks the player after a purchase. When the purchase may be shared with the alliance
/// (socialBuy), the player can choose to send a gift; the callback gets that choice once the
/// dialog closes.
/// </summary>
public class InAppPurchaseThankYouDialog : MonoBehaviour
{
	const string kDialogName = "InAppPurchaseThankYouDialog";

	Action<bool> _onClosed;
	bool _sendGift;
	bool _socialBuy;

	/// <summary>
	/// Opens the dialog for the purchase; without the interface the callback runs at once, with no
	/// gift sent.
	/// </summary>
	public static void Open(ProtoInAppPurchase protoPurchase, bool socialBuy, int bonusAmount, string fgwpItemId, Action<bool> onClosed)
	{
		GameObject dialog = SVUIManager.Instance != null ? SVUIManager.Instance.OpenDialogByName(kDialogName) : null;
		InAppPurchaseThankYouDialog thankYou = dialog != null ? dialog.GetComponent<InAppPurchaseThankYouDialog>() : null;
		if (thankYou == null)
		{
			if (onClosed != null)
			{
				onClosed(false);
			}
			return;
		}

		thankYou._onClosed = onClosed;
		thankYou._socialBuy = socialBuy;
	}

	/// <summary>
	/// The send-gift button: the gift goes out when the dialog closes.
	/// </summary>
	void OnSendGiftClick()
	{
		_sendGift = _socialBuy;
		Destroy(gameObject);
	}

	void OnCloseClick()
	{
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		Action<bool> onClosed = _onClosed;
		_onClosed = null;
		if (onClosed != null)
		{
			onClosed(_sendGift);
		}
	}
}
