/*
 * Base for market card add-ons: Setup stores the card and item for subclass overrides to read.
 */
using UnityEngine;

public class MarketCardExtra : MonoBehaviour {
    protected IProtoMarketItem _marketItem;
    protected MarketCard _marketCard;

    public virtual void Setup(MarketCard marketCard, IProtoMarketItem marketItem) {
        _marketCard = marketCard;
        _marketItem = marketItem;
    }
}
