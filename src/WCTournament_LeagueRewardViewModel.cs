/*
 * Shows one league reward from an IViewableReward: its icon, id, amount, localized name and hint
 * text.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class WCTournament_LeagueRewardViewModel : ViewModelBase
{
    private IViewableReward _rewardItem;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // Check the concrete type and validate the model count.
        if (models.Length < 1 || !(models[0] is IViewableReward))
            return;

        _rewardItem = models[0] as IViewableReward;
        // Rewards without a proto item stop here, before base.Initialize and the property
        // notification.
        if (_rewardItem.ProtoItem == null)
            return;

        base.Initialize(parent, models);

        NotifyAllPropertiesChanged();
    }

    // ---------------------------------------------------------------
    // Getters
    // ---------------------------------------------------------------
    public string GetIconName
    {
        get
        {
            if (_rewardItem != null)
            {
                return _rewardItem.ProtoItem.icon;
            }
            return null;
        }
    }

    public string GetLocalizedItemName
    {
        get
        {
            return (_rewardItem.ProtoItem as ProtoData).GetItemName();
        }
    }

    public ILocalizerToken GetItemNameToken
    {
        get
        {
            return HeroItemExtensions.GetItemNameToken(_rewardItem.ProtoItem as ProtoData);
        }
    }

    public string GetLocalizedHintText
    {
        get
        {
            // Looks for a reward-specific hint first, keyed by the item id plus
            // "_description_reward" in the Item table, and falls back to the proto's description.
            string hintLocalizationKey = _rewardItem.ItemId + "_description_reward";

            if (ZLoc.Exists("Item", hintLocalizationKey))
            {
                return ZLoc.T("Item", hintLocalizationKey);
            }

            return (_rewardItem.ProtoItem as ProtoData).GetItemDescription();
        }
    }

    public string GetItemId
    {
        get
        {
            // Id and amount fall back to null and 0 when no reward was stored.
            return (_rewardItem != null) ? _rewardItem.ItemId : null;
        }
    }

    public int GetItemAmount
    {
        get
        {
            return (_rewardItem != null) ? _rewardItem.Quantity : 0;
        }
    }
}
