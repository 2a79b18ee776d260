/*
 * Presents one buy offer as a card. It looks up the offer's inventory item from the proto database
 * on each read of the name, description and icon. Cost, scroll and guaranteed-rarity values come
 * straight from the offer, and the cooldown values are re-read every second from
 * SocialBoostManager. Buying opens the confirm dialog and passes it this card's parent and offer.
 */
using UnityEngine;

public class SocialBoostBuyCardViewModel : ViewModelBase
{
    private SocialBoostBuyOffer _buyOffer;

    public SocialBoostBuyCardViewModel() { }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // Base initialization runs before the type check, so a rejected model still initializes
        // the base but leaves _buyOffer unset.
        base.Initialize(parent, models);

        if (models.Length < 1 || (!(models[0] is SocialBoostBuyOffer) && models[0] != null))
        {
            return;
        }
        _buyOffer = (SocialBoostBuyOffer)models[0];
    }

    public string itemName
    {
        get
        {
            ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_buyOffer.item);
            return item.GetItemName();
        }
    }

    public string itemDescription
    {
        get
        {
            ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_buyOffer.item);
            return item.GetItemDescription();
        }
    }
    
    public bool costIsGem
    {
        // True when the offer is priced in the hard cost currency.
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
        // Polled every second; any positive remaining cooldown counts.
        get { return (cooldownRemaining > 0); }
    }

    public int scrollCount
    {
        get { return _buyOffer.scrollCount; }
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

    public void OnClickBuy()
    {
        StatManager.Instance.TrackCount("hud_clicks", 
                                        "social",
                                        "boost_ui",
                                        "get_more_boosts",
                                        "buy",
                                        1);
        var confirmDialog = SVUIManager.Instance.OpenCustomDialog<SocialBoostBuyConfirmViewModel>();
        // The confirm dialog gets this card's parent rather than the card, so a completed purchase
        // also closes that parent dialog.
        confirmDialog.Initialize(_parent, _buyOffer);
    }
}
