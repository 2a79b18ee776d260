/*
 * Setup hides the whole add-on for heroes HeroManager already returns. It toggles the limited-time
 * marker from the item's expression and, when the item has a duration expression, writes a
 * localized time-left text. Both steps apply only when the item implements
 * IProtoMarketLimitedTime.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class MarketCardExtra_LimitedTime : MarketCardExtra {
    public GameObject specialEventLimitedTime;
    public UILabel lblTimeLeft;
    public string timeLeftLocString;

    public override void Setup(MarketCard marketCard, IProtoMarketItem marketItem) {
        base.Setup(marketCard, marketItem);

        // Temporary items have a MarketCardExtra as well. Need to avoid that this one displays if the temp version is already in game
        bool limitedTime = true;
        if(_marketItem is ProtoHero && HeroManager.Instance.GetHero((_marketItem as ProtoData).id) != null) {
            limitedTime = false;
        }

        IProtoMarketLimitedTime limited = _marketItem as IProtoMarketLimitedTime;
        if (limited != null) {
            if (specialEventLimitedTime != null && !limited.limitedTimeExpression.IsNullOrEmpty()) {
                specialEventLimitedTime.SetActive(limited.limitedTimeExpression.EvaluateOrDefault(false));
            }

            if (lblTimeLeft != null && !limited.limitedTimeDuration.IsNullOrEmpty()) {
                // EvaluateOrDefault falls back to 0 seconds, which is still formatted and shown.
                int durationSeconds = limited.limitedTimeDuration.EvaluateOrDefault(0);
                string durationStr = SVTime.SecondsAsFormattedString(durationSeconds);
                // The formatted duration fills the "time" parameter of the string keyed by
                // timeLeftLocString.
                lblTimeLeft.text = ZLoc.T2("Dialogs", timeLeftLocString, new object[]{"time", durationStr});
            }
        }
        gameObject.SetActive(limitedTime);
    }
}
