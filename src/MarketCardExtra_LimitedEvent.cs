/*
 * Keeps this add-on visible unless the item is a hero that HeroManager already returns. Its
 * limited-time marker shows only when the item's non-empty limited-time expression evaluates true,
 * falling back to false.
 */
using UnityEngine;

public class MarketCardExtra_LimitedEvent : MarketCardExtra {
    public GameObject specialEventLimitedTime;

    public override void Setup(MarketCard marketCard, IProtoMarketItem marketItem) {
        base.Setup(marketCard, marketItem);

        bool limitedEvent = true;
        if(_marketItem is ProtoHero && HeroManager.Instance.GetHero((_marketItem as ProtoData).id) != null) {
            limitedEvent = false;
        }

        IProtoMarketLimitedTime limited = _marketItem as IProtoMarketLimitedTime;
        if (specialEventLimitedTime != null && limited != null && !limited.limitedTimeExpression.IsNullOrEmpty()) {
            specialEventLimitedTime.SetActive(limited.limitedTimeExpression.EvaluateOrDefault(false));
        }

        gameObject.SetActive(limitedEvent);
    }
}
