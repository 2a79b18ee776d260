using System;
using Wellezo.Payments.IAP;

/// <summary>
/// A purchase cell for a currency package on sale: its name, the amount it gives, the price from
/// the store, and its button buys it.
/// </summary>
public class InAppPurchaseCurrencySaleCell : InAppPurchaseCell
{
	/// <summary>
	/// The price before the sale and the line struck through it; hidden until a sale shows them.
	/// </summary>
	public UILabel oldPriceLabel;
	public UISprite oldPriceStrike;

	public override void Setup(PurchasableItem item, ProtoInAppPurchase protoPurchase, Action purchaseDelegate, float iconScale = 1f)
	{
		if (nameLabel != null && protoPurchase != null)
		{
			nameLabel.text = protoPurchase.GetItemName();
		}
		if (currencyAmounts != null && protoPurchase != null)
		{
			currencyAmounts.text = protoPurchase.GetTotalCurrencyValue().ToString();
		}
		if (priceLabel != null && item != null)
		{
			priceLabel.text = item.DisplayPrice;
		}
		if (purchaseButton != null)
		{
			purchaseButton.OnActivateMethod = button =>
			{
				if (purchaseDelegate != null)
				{
					purchaseDelegate();
				}
			};
		}
	}
}
