/*
 * Confirms a hero purchase and reports the choice to a callback. Setup finds the hero's
 * hard-currency price, applies any cost multiplier, then fills the title, a localized description,
 * optional custom labels, the hero model and special-item icons. Start disperses the HUD and
 * OnDestroy resets it. Tapping buy records a confirm and closes the dialog. OnDialogClosing hands
 * the recorded flag to the callback, so any other close reports false.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(SVDialog))]
public class PremiumPurchaseConfirm : MonoBehaviour
{
	public GameObject HeroAnchor;
	public UILabel TitleLabel;
	public SVLocLabel DescriptionLabel;
    public SVLocLabel[] CustomLabels;
    public UISprite[] SpecialItems;
	
	Action<bool> _callback;
	bool _confirm = false;
	
	void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);
	}

	
	void OnDestroy()
	{
		HUDTween.RaiseReset(HUDTweenType.disperse);
	}

	public void Setup( string itemId, Action<bool> callback )
	{
		// Stored before any early return, so the callback still fires on close even when the item,
		// hero or house is missing.
		_callback = callback;
		
		IProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemId);
		
		if( marketItem == null ) { return; }
		
		int price = 0;
		string hardCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		
		KeyValuePair<string, int>[] itemPrices = ItemManager.Instance.GetDiscountPurchaseCosts(marketItem);
		
		// Price is the first discounted cost keyed by the HardCostCurrency setting. It stays 0 if
		// none matches.
		for( int i = 0; i < itemPrices.Length; i++ )
		{
			string key = itemPrices[i].Key;
			
			if( key == hardCurrency )
			{
				price = itemPrices[i].Value;
				break;
			}
		}
		
		if (marketItem.purchaseCostAmountMultiplierExpression != null)
        {
	        float purchaseCostAmountMultiplier = marketItem.purchaseCostAmountMultiplierExpression.EvaluateOrDefault(1f);
	        // The product is truncated and raised to at least 1: a multiplier of 0.3 on price 2
	        // gives 0.6, then 0, then 1.
	        price = (int)(purchaseCostAmountMultiplier * price);
            price = Mathf.Max(price, 1);
        }
		
		ProtoHero hero 	= PelneVexDatabase.GetDataByTypeAndId<ProtoHero> (itemId);
		
		if( hero == null ) { return; }
		
		ProtoData house = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(hero.heroHouse);
		
		if( house == null )
		{
			return;
		}
		
		if( TitleLabel != null )
		{
			TitleLabel.text = hero.GetItemName();
		}
		
		if (DescriptionLabel != null)
		{
			// A zero price picks the alternate description. A hero's own purchase key overrides
			// both.
			if(price == 0)
			{
				DescriptionLabel.LocKey = "PremiumFH-PurchaseConfirm-desc2";
			}
			
			if(!string.IsNullOrEmpty(hero.customPurchaseLocKey))
			{
				DescriptionLabel.LocKey = hero.customPurchaseLocKey;
			}			
			int daysCount = 0;
			
			if(!hero.limitedTimeDuration.IsNullOrEmpty()) 
			{
				long durationSecs = hero.limitedTimeDuration.EvaluateOrDefault (0);
				// The integer division drops any partial day.
				daysCount = (int) durationSecs / ZTimer.SECONDS_PER_DAY;
			}
			
			Dictionary<string, object> dict = new Dictionary<string, object> ()
			{
		  		{"heroName", hero.GetItemNameToken () },
		  		{"houseName", house.GetItemNameToken()},
		  		{"farmName", Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.TN(SocialManager.Instance.FarmName, Legacy.Wellezo.Dravalin.WellezoMiSocial.Gender)},
				{"amount" , Legacy.Wellezo.Dravalin.ZLocalization.LocaleFormatter.formatNumber(price, "number", false)},
		  		{"daysCount",   daysCount.ToString()}
			};
		
			DescriptionLabel.Localize (dict);
		}
		
        if (CustomLabels != null && CustomLabels.Length > 0)
        {
            for(var i = 0; i< CustomLabels.Length; i++)
            {
                if (null != CustomLabels[i])
                {
                    var Custom = CustomLabels[i];
                    var keyLast = Custom.LocKey;
                    // Tries a per-hero key, such as "PremiumFH-Custom1-" plus the hero id for the
                    // first label. An empty result, or text that still contains the key, counts as
                    // a failed lookup, and the label's previous key is restored.
                    var key = "PremiumFH-Custom" + (i+1).ToString() + "-" + hero.id;
                    Custom.LocKey = key;
                    Custom.Localize();

                    if (string.IsNullOrEmpty(Custom.GetCurrentText()) || Custom.GetCurrentText().Contains(key))
                    {
                        Custom.LocKey = keyLast;
                        Custom.Localize();
                    }
                }
            }
        }
		
		if(HeroAnchor != null)
		{
			// A non-positive scale leaves the anchor at its current scale.
			if(hero.purchaseConfirmAnchorScale > 0f)
			{
				HeroAnchor.transform.localScale = new Vector3(hero.purchaseConfirmAnchorScale, hero.purchaseConfirmAnchorScale, hero.purchaseConfirmAnchorScale);
			}
			HeroAnchor.RemoveAllChildren();
			HeroAnchor.AttachVisual( hero.id, "ui_idle_01" );
		}

        // Every slot is hidden first, so slots left without a valid item stay hidden.
        foreach (UISprite special in SpecialItems)
        {
            if (null != special)
            {
                special.gameObject.SetActive(false);
            }
        }

        // Only as many slots as both arrays have are filled. A slot is shown only when its item id
        // resolves.
        for (int i = 0, n = Mathf.Min(SpecialItems.Length, hero.specialItems.Length); i < n; i++)
        {
            if (!string.IsNullOrEmpty(hero.specialItems[i]))
            {
                ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(hero.specialItems[i]);
                if (item != null)
                {
                    SpecialItems[i].gameObject.SetActive(true);
                    SpecialItems[i].SetSprite(item.Icon, false);
                }
            }
        }
	}
	
	void OnTapBuy()
	{
		_confirm = true;
		
		SVUIManager.Instance.CloseDialog( gameObject );
        SVSoundManager.Instance.PlaySoundEvent("sndNewHero");
    }
	
	void OnDialogClosing()
	{
		if( _callback != null )
		{
			_callback( _confirm );
		}
	}
}
