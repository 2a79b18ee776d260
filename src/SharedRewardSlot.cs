/*
 * Fills one reward slot with a label, the item icon and the partner game's icon. The label shows
 * the amount and item name, or only the name when showAmount is false.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class SharedRewardSlot : MonoBehaviour
{
	private VilleReward _reward;

	public UILabel RewardLabel;

	public UISprite RewardIcon;

	public UISprite RewardGameIcon;

	public void Setup(VilleReward r, string partnerAppId, bool showAmount = true)
	{
		_reward = r;
		ProtoInventoryItem dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(r.ItemId);
		// If no inventory item matches r.ItemId, the label and item icon keep whatever they showed
		// before.
		if (dataByTypeAndId != null)
		{
			if (showAmount)
			{
				RewardLabel.text = ZLoc.T2("Dialogs", "SDB_Flyup_Message", "amount", LocaleFormatter.formatNumber(_reward.GetAmount()), "itemName", dataByTypeAndId.GetItemNameToken(_reward.GetAmount()));
			}
			else
			{
				RewardLabel.text = dataByTypeAndId.GetItemName();
			}
			RewardIcon.SetSprite(dataByTypeAndId.icon, false, true, false, null);
		}
		// The game icon changes only when partnerAppId has an entry in AppIcons.
		if (VilleRewardManager.AppIcons.ContainsKey(partnerAppId))
		{
			RewardGameIcon.SetSprite(VilleRewardManager.AppIcons[partnerAppId], false, false, true, null);
		}
	}
}
