/*
 * Base cell for one purchase offer. It holds label and sprite references, and leaves Setup and
 * SetOptPackageVisuals as empty virtuals for subclasses. Shared helpers fill the discount badges,
 * set the icon, gate the purchase click on network status and enable or disable the button. A
 * subclass stores its callback in _purchaseDelegate, which OnPurchaseClick invokes only when the
 * device is online.
 */
using UnityEngine;
using System;
using Wellezo.Payments.IAP;
using Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class InAppPurchaseCell : MonoBehaviour
{
	public UILabel nameLabel;
	
	public UILabel priceLabel;
	public UILabel currencyAmounts;
	public UILabel currencyBonusAmounts;
	public UILabel currencyOldAmounts;
	public UISprite icon;

	public UILabel nameLabelSpecial;

	protected string _code;
	
	public GameObject GenericGroup;
	public GameObject SpecialGroup;

	public UISprite percentOffBG;
	public UILabel percentOff;
	public UILabel percentOffSpecial;
	public SVButtonCallDelegate purchaseButton;

	public int BonusAmount { get; protected set; }
	protected Action _purchaseDelegate;

	//Localization constants
	public const string PERCENT_MORE_LOC_KEY = "IAPPercentMore";
	public const string PERCENT_OFF_LOC_KEY = "IAPPercentOff";
	public const string POPULAR_LOC_KEY = "IAPv2PopularOffer";

	public virtual void Setup(PurchasableItem item, ProtoInAppPurchase protoPurchase, Action purchaseDelegate, float iconScale = 1f)
	{
	}

	public virtual void SetOptPackageVisuals(int cellIndex) 
	{ 
	}
	
	/// <summary>
	/// Each badge widget is filled only if assigned, and the background is shown unconditionally. A
	/// nonzero percent fills "number" in the format key, so 20 with the default key gives the
	/// "more" text for 20. A zero percent shows the lowest-price text instead.
	/// </summary>
	public void SetDiscount(int discountPercent, string format = PERCENT_MORE_LOC_KEY)
	{
		if (percentOffBG != null)
		{
			percentOffBG.gameObject.SetActive(true);
		}
		if(percentOff != null)
		{
			if (discountPercent != 0)
			{
				percentOff.text = ZLoc.T2("Dialogs", format, "number", discountPercent);
			}
			else
			{
				percentOff.text = ZLoc.T2("Dialogs", "IAPv2LowestPrice");
			}
	
			percentOff.gameObject.SetActive(true);
		}
		if(percentOffSpecial != null)
		{
			if (discountPercent != 0)
			{
				percentOffSpecial.text = ZLoc.T2("Dialogs", format, "number", discountPercent);
			}
			else
			{
				percentOffSpecial.text = ZLoc.T2("Dialogs", "IAPv2LowestPrice");
			}
			
			percentOffSpecial.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// The scale is multiplied after MakePixelPerfect, so 0.5 halves the sprite's natural size. If
	/// no atlas holds the sprite, the icon stays as it was.
	/// </summary>
	protected void SetIcon(string spriteName, float iconScale = 1f)
	{
		if (icon == null)
		{
			return;
		}
		UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(spriteName);
		if(atlas != null)
		{
			icon.atlas = atlas;
			icon.spriteName = spriteName;
			icon.MakePixelPerfect();
			icon.transform.localScale *= iconScale;
		}
	}

	/// <summary>
	/// When offline, a toaster is shown and the delegate is not called. A null delegate makes the
	/// click a no-op.
	/// </summary>
	protected void OnPurchaseClick(SVButtonCallDelegate d)
	{
		if (!NetStatus.IsOnline())
		{
			ToasterHelper.ShowMDSToaster();
			return;
		}

		if (_purchaseDelegate != null)
		{
			_purchaseDelegate();
		}
	}

	public string Code
	{
		get
		{
			return _code;
		}
		set
		{
			_code = value;
		}
	}

	/// <summary>
	/// Acts on the UIButton on the purchase button object and does nothing if either is missing.
	/// </summary>
	public void DisablePurchase()
	{
		if (purchaseButton != null)
		{
			UIButton button = purchaseButton.GetComponent<UIButton>();
			if (button != null)
			{
				button.isEnabled = false;
			}
		}
	}

	/// <summary>
	/// Mirrors DisablePurchase, with the same silent skip when no button is found.
	/// </summary>
	public void EnablePurchase()
	{
		if (purchaseButton != null)
		{
			UIButton button = purchaseButton.GetComponent<UIButton>();
			if (button != null)
			{
				button.isEnabled = true;
			}
		}
	}
}
