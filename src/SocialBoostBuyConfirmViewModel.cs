/*
 * Confirms the purchase of one buy offer, showing its item, cost, scroll count and guaranteed
 * rarity, and runs the buy flow. On success the callback logs the spend, adds one item, starts the
 * offer's cooldown, closes this dialog and the parent dialog, and requests a user save. The offer
 * must be passed through Initialize before any getter is read.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class SocialBoostBuyConfirmViewModel : ViewModelBase
{
    private SocialBoostBuyOffer _buyOffer;

    public SocialBoostBuyConfirmViewModel() { }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // A model of another type returns before base initialization; a null model is stored and
        // passes through.
        if (models.Length < 1 || (!(models[0] is SocialBoostBuyOffer) && models[0] != null))
        {
            return;
        }
        _buyOffer = (SocialBoostBuyOffer)models[0];
        base.Initialize(parent, models);
    }

    public ILocalizerToken itemNameToken
    {
        get 
        {
            ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_buyOffer.item);
            return item.GetItemNameToken(1);
        }
    }

    public bool costIsGem
    {
        get { return (_buyOffer.costCurrency == GameProtoDatabase.GetHardCostCurrencyName()); }
    }

    public int costCount
    {
        get { return _buyOffer.finalCostCount; }
    }

    [Observe(ObserveFrequency.Second)]
    public int cooldownRemaining
    {
        get { return SocialBoostManager.Instance.GetBuyCooldownRemaining(_buyOffer); }
    }

    [Observe(ObserveFrequency.Second)]
    public bool hasCooldown
    {
        get { return (cooldownRemaining > 0); }
    }

    public int scrollCount
    {
        get { return _buyOffer.scrollCount; }
    }

    public string scrollCountString
    {
        get
        {
            // The scroll name token is pluralized by scrollCount, then inserted with the number
            // into the localized buy line.
            ILocalizerToken scrollToken = ZLoc.TK("Item", "BoostScroll_name", string.Empty, scrollCount);
            return ZLoc.T2("Dialogs", "Boost_Buy_Scrolls", "scrollNum", scrollCount, "scroll", scrollToken);
        }
    }

    public ProtoBoostConfig.Rarity guaranteedType
    {
        get { return _buyOffer.guaranteedType; }
    }

    public int guaranteedCount
    {
        get { return _buyOffer.guaranteedCount; }
    }

    public string icon
    {
        get
        {
            ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_buyOffer.item);
            return item.icon;
        }
    }

    public bool hasGuaranteed
    {
        // True only for a positive guaranteed count.
        get { return (guaranteedCount > 0); }
    }

    public void OnClickBuy()
    {
		// Item, price and currency come from the offer; the callback below runs only when the flow
		// completes the purchase.
		InventoryHelper.BuyItemFlow(_buyOffer.item, 1, _buyOffer.costCurrency, _buyOffer.finalCostCount, InventoryHelper.Currency, 
		                            ()=> 
		                             {
			StatManager.Instance.TrackEconomy(_buyOffer.finalCostCount,
			                                  _buyOffer.costCurrency,
			                                  "outflow",
			                                  "social_boost",
			                                  "bottle_purchase",
			                                  _buyOffer.item,
			                                  "_");

			// One item per purchase, matching the quantity passed to the flow.
			InventoryHelper.Currency.Add(_buyOffer.item, 1, "SocialBoostBuyConfirmViewModel", true, "SocialBoostBuyConfirmViewModel", true);
			// The cooldown starts after the item is granted, and the cooldown getters then report
			// it.
			SocialBoostManager.Instance.StartBuyCooldown(_buyOffer);
			SVDialog dialog = GetComponent<SVDialog>();
			if (dialog != null)
			{
				dialog.CloseDialog();
			}
			// The parent is the screen passed on by the card, so the whole purchase path closes.
			if (_parent != null)
			{
				SVDialog parentDialog = _parent.GetComponent<SVDialog>();
				if (parentDialog != null)
				{
					parentDialog.CloseDialog();
				}
			}
			// A save is requested last, after the inventory and cooldown have changed.
			SVGameManager.RequestSaveUserBlob();
		}, "SocialBoostBuyConfirmViewModel", true);
    }
}
