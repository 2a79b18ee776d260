using System;
using UnityEngine;

/// <summary>
/// Offers to buy what is missing for premium currency: the title, the message, the buy button's
/// text and the cost; the buy button runs the buy action, the close button the cancel action.
/// </summary>
public class BuyThroughDialog : MonoBehaviour
{
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel BuyButtonLabel;
	public UILabel CostLabel;
	public SVButtonCallDelegate BuyButton;
	public SVButtonCallDelegate CancelButton;

	private Action _onBuy;
	private Action _onCancel;
	private bool _answered;

	public static BuyThroughDialog Open(string title, string message, string buttonText, string cost, Action onBuy, Action onCancel = null)
	{
		BuyThroughDialog dialog = SVUIManager.Instance.OpenCustomDialog<BuyThroughDialog>();
		if (dialog != null)
		{
			dialog.Setup(title, message, buttonText, cost, onBuy, onCancel);
		}
		return dialog;
	}

	public void Setup(string title, string message, string buttonText, string cost, Action onBuy, Action onCancel)
	{
		_onBuy = onBuy;
		_onCancel = onCancel;
		_answered = false;
		if (TitleLabel != null)
		{
			TitleLabel.text = title;
		}
		if (DescriptionLabel != null)
		{
			DescriptionLabel.text = message;
		}
		if (BuyButtonLabel != null)
		{
			BuyButtonLabel.text = buttonText;
		}
		if (CostLabel != null)
		{
			CostLabel.text = cost;
		}
		if (BuyButton != null)
		{
			BuyButton.OnActivateMethod = OnBuyClick;
		}
		if (CancelButton != null)
		{
			CancelButton.OnActivateMethod = OnCancelClick;
		}
	}

	/// <summary>
	/// Buy: closes the dialog, then runs the buy action.
	/// </summary>
	public void OnBuyClick(SVButtonCallDelegate dispatchingComponent)
	{
		if (_answered)
		{
			return;
		}
		_answered = true;
		SVUIManager.Instance.CloseDialog(gameObject, false);
		if (_onBuy != null)
		{
			_onBuy();
		}
	}

	/// <summary>
	/// Close: closes the dialog, then runs the cancel action.
	/// </summary>
	public void OnCancelClick(SVButtonCallDelegate dispatchingComponent)
	{
		if (_answered)
		{
			return;
		}
		_answered = true;
		SVUIManager.Instance.CloseDialog(gameObject, true);
		if (_onCancel != null)
		{
			_onCancel();
		}
	}
}
