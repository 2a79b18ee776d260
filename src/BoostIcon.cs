/*
 * Fills a boost's UI widgets from its proto data, skipping any widget that is not assigned. The
 * description label shows the event-points percentage if the boost has that modifier, otherwise
 * the consumable item's description, and is hidden when neither applies. The button label gets the
 * price text and the sprite gets the boost icon. The count and max-count labels appear only when
 * the boost can be activated with consumables, is not free and has a positive count.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class BoostIcon : MonoBehaviour
{
    public UILabel BoostLabel;
    public UILabel BoostButtonLabel;
    public UILabel BoostCountLabel;
    public UILabel BoostMaxCountLabel;
    public UISprite BoostSprite;
    public bool NoPrice = false;

    public void Setup(ProtoBoost protoBoost, string locKey, bool isFree = false)
    {
        // A null proto returns early, so every widget keeps whatever it showed before.
        if (protoBoost == null)
        {
            return;
        }
        
        if (BoostLabel != null)
        {
            bool widgetShouldBeShown = true;
            // The event-points modifier takes precedence, so a boost with both that modifier and a
            // consumable item shows the percentage.
            if (protoBoost.HasModifierOfType(BoostModifierType.EventPoints, new object[0]))
            {
                BoostLabel.text = ZLoc.T2("Dialogs", locKey,
                    new object[] { "percent", protoBoost.GetModifierAmountByType(BoostModifierType.EventPoints, new object[0]) });
            }
            else if (!string.IsNullOrEmpty(protoBoost.consumableItemId))
            {
                ProtoData data = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(protoBoost.consumableItemId);
                BoostLabel.text = data.GetItemDescription(null);
            }
            else
            {
                widgetShouldBeShown = false;
            }
            BoostLabel.gameObject.SetActive(widgetShouldBeShown);
        }

        if (BoostButtonLabel != null)
        {
            BoostButtonLabel.text = Boost.GetPriceText(protoBoost, isFree, NoPrice);
        }

        if (BoostSprite != null)
        {
            string iconName = protoBoost.icon;
            bool widgetShouldBeShown = !string.IsNullOrEmpty(iconName);
            BoostSprite.gameObject.SetActive(widgetShouldBeShown);
            if (widgetShouldBeShown)
            {
                // The sprite is set only when it will be visible, so a missing icon hides the
                // widget rather than loading an empty name.
                BoostSprite.SetSprite(iconName, true, true, false, null);
            }
        }

        // The count is read once and shared by both label blocks below.
        int consumableCount = BoostManager.GetConsumableCount(protoBoost);
        if (BoostCountLabel != null)
        {
            // For example, a count of 3 on a paid boost shows the count, while a count of 0 or a
            // free boost hides the label.
            if (BoostManager.CanActivateBoostWithConsumables(protoBoost) && !isFree && consumableCount > 0)
            {
                BoostCountLabel.text = ZLoc.T2("Dialogs", "Event_Boost_Count",
                    new object[] { "count", consumableCount });
                BoostCountLabel.gameObject.SetActive(true);
            }
            else
            {
                BoostCountLabel.gameObject.SetActive(false);
            }
        }

        if (BoostMaxCountLabel != null)
        {
            // This uses the same condition as the count label, so both labels are shown or hidden
            // together.
            if (BoostManager.CanActivateBoostWithConsumables(protoBoost) && !isFree && consumableCount > 0)
            {
                int consumableMaxCount = BoostManager.GetConsumableMaxCount(protoBoost);
                BoostMaxCountLabel.text = ZLoc.T2("Dialogs", "Event_Boost_Total",
                    new object[] { "total", consumableMaxCount });
                BoostMaxCountLabel.gameObject.SetActive(true);
            }
            else
            {
                BoostMaxCountLabel.gameObject.SetActive(false);
            }
        }
    }
}
