/*
 * Adds a market item to a boost config; the item reads as null unless the boost is active. Setting
 * it first raises a static event with the incoming value, and deactivating clears it without
 * raising that event.
 */
using System;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using Wellezo.Core.Util;

public class SocialBoostConfig : BoostConfig
{
    private MarketV2EntityBoost _marketItem;
    public static event Action<SocialBoostConfig, MarketV2EntityBoost> OnMarketItemWillChange;

    public SocialBoostConfig(ProtoBoostConfig data)
        : base(data)
    {
    }

    public string ActivatingPlayerId
    {
        get
        {
            if (MarketItem != null)
            {
                return MarketItem.ActivatorId;
            }
            return null;
        }
    }

    public MarketV2EntityBoost MarketItem
    {
        get
        {
            return IsBoostActive() ? _marketItem : null;
        }
        set
        {
            if (OnMarketItemWillChange != null)
            {
                // Handlers run before the store, so reading MarketItem inside a handler still
                // gives the previous item.
                OnMarketItemWillChange(this, value);    
            }
            
            _marketItem = value;
        }
    }

    public override void DeactivateBoost()
    {
        base.DeactivateBoost();
        _marketItem = null;
    }
}
