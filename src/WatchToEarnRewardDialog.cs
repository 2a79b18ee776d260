/*
 * Shows a watch-to-earn reward. Initialize fills the icon and item label from the inventory proto
 * named by the reward, then the count label. OnClaimReward asks AdsPlatformManager to grant the
 * stored reward on the stored platform and closes the dialog, so Initialize must run first.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SVDialog))]
public class WatchToEarnRewardDialog : MonoBehaviour {
	public UISprite rewardSprite = null;
	public SVLocLabel rewardCountLabel = null;
	public SVLocLabel rewardItemLabel = null;
	
	private WatchToEarnRewards _reward = null;
	private string _w2ePlatform;

	public void Initialize(WatchToEarnRewards reward, string platform)
	{
		_reward = reward;
		_w2ePlatform = platform;

		if (rewardSprite != null)
		{
			// The item label and icon are filled only when rewardSprite is set and the reward
			// names a known inventory item.
			string icon = null;
			var protoInventoryItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_reward.RewardName);
			if (protoInventoryItem != null)
			{
				icon = protoInventoryItem.icon;
				if (rewardItemLabel != null){

					// Amounts above 1 use the plural key; 1, 0 or negative amounts use the
					// singular one.
					if (reward.Amount > 1){
							rewardItemLabel.LocKey = "WatchToEarn_RewardItems";
					}else{
							rewardItemLabel.LocKey = "WatchToEarn_RewardItem";
					}

					var locParams = new Dictionary<string, object>();
					locParams["count"] = WellezoConvert.ToStringInvariant( reward.Amount );
					locParams["itemName"] = protoInventoryItem.GetItemNameToken(reward.Amount);
					rewardItemLabel.Localize(locParams);
				}
			}

			if (icon != null)
			{
				UIHelper.SetIcon(icon, rewardSprite);
			}
		}

		if (rewardCountLabel != null)
		{
			rewardCountLabel.Localize("rewardCount", _reward.Amount);
		}
	}

	public void OnClaimReward(GameObject button)
	{
		AdsPlatformManager.Instance.ClaimReward(_w2ePlatform, _reward);
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
