//class to define the "purchase cell" on the fishsale gui

using System;
using Wellezo.Core.Util;
using Wellezo.Payments;
using Wellezo.Payments.IAP;

using UnityEngine;

/// <summary>
/// Purchase cell that can also show a market item with its old price, discount and name.
/// </summary>
public class FlashSaleCell : InAppPurchaseCurrencySaleCell
{
	public UISprite currencyFrame;
	public UISprite marketFrame;
	public UISprite oldGemIcon;
	public UISprite newGemIcon;

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// The gem icons are hidden for currency sales; SetupMarketItem turns them back on.
	/// </summary>
	public override void Setup(Wellezo.Payments.IAP.PurchasableItem item, ProtoInAppPurchase protoPurchase, Action purchaseDelegate, float iconScale = 1.0f) 
	{
		if (oldGemIcon != null)
		{
			oldGemIcon.gameObject.SetActive(false);
		}

		if (newGemIcon != null)
		{
			newGemIcon.gameObject.SetActive(false);
		}

		base.Setup(item, protoPurchase, purchaseDelegate, iconScale);
	}

	public bool SetupMarketItem (IProtoMarketItem marketItem, SVButtonCallDelegate.OnActivate purchaseCallback)
	{
		if (marketItem == null)
		{
			return false;
		}
		
		if (oldGemIcon != null)
		{
			oldGemIcon.gameObject.SetActive(true);
		}
		
		if (newGemIcon != null)
		{
			newGemIcon.gameObject.SetActive(true);
		}

		//hide the "percent" bg image that is normally showing
		if (percentOff != null)	
		{
			percentOff.gameObject.SetActive(false);
		}

		if (percentOffBG != null)	
		{
			percentOffBG.gameObject.SetActive(false);
		}

		//calc the sale items "new" price (with flashsale, etc)
		ItemManager.MarketItemFlashSale saleItem = ItemManager.Instance.GetItemFlashSale(marketItem);

		if (currencyFrame != null)
		{
			currencyFrame.gameObject.SetActive(false);
		}
		
		if (marketFrame != null)
		{
			marketFrame.gameObject.SetActive(true);
		}
		
		//build a local lambda callback func for the you don't have enough dialog
		purchaseButton.OnActivateMethod += delegate(SVButtonCallDelegate d)
		{
			//open the market at this item
			Market.OpenDialog ((marketItem as ProtoData).id);		
		};		
		
		//hook in the passed in cb
		purchaseButton.OnActivateMethod += purchaseCallback;

		//set the icon
		SetIcon (marketItem.marketIcon, 1.0f);
		
		// Hides the whole parent of the old currency amount, not just the label.
		if (currencyOldAmounts != null)
		{
			currencyOldAmounts.transform.parent.gameObject.SetActive(false);
		}
		
		//need to get the actual string (which could be a price, or fort name or building name)
		if (currencyAmounts != null)
		{
			if (marketItem is ProtoMill)
			{
				currencyAmounts.text = (marketItem as ProtoMill).GetItemName ();
			}
			else
			{
				currencyAmounts.text = (marketItem as ProtoData).GetItemName ();
			}
		}

		//if there is an old price, put it in there and turn it on
		if (oldPriceLabel != null)
		{
			oldPriceLabel.gameObject.SetActive(true);
			// The old price is taken from the first purchase cost only.
			oldPriceLabel.text = marketItem.purchaseCosts[0].Value.ToString();
		}

		if (oldPriceStrike != null)
		{
			oldPriceStrike.gameObject.SetActive(true);
		}

		int percentOffValue = 0;
		// The price label shows the returned cost.
		int cost = ItemManager.Instance.GetItemDiscount(marketItem, out percentOffValue);

		//update the price label
		priceLabel.text = cost.ToString();

		return true;
	}
}
