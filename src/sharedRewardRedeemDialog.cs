/*
 * Lists the player's earned shared rewards in a grid and redeems them all at once. Start closes
 * the dialog right away when there are none. Collect records the item ids and amounts, shows a
 * spinner and waits on RedeemAllSharedRewards. It closes the dialog on success and shows the error
 * panel on failure.
 */
using System.Collections.Generic;
using UnityEngine;

public class SharedRewardRedeemDialog : MonoBehaviour
{
	public GameObject RewardSlotPrefab;

	public UIGrid RewardGrid;

	public GameObject SpinGroup;

	public GameObject ErrorGroup;

	public GameObject RewardGroup;

	public GameObject DooberAnchor;

	private List<VilleReward> _rewards;

	private void Start()
	{
		StatManager.Instance.TrackCount("game_actions", "social_dailybonus", "RedemptionDialog", "view_dialog", 1);
		_rewards = VilleRewardManager.Instance.EarnedSharedRewards;
		if (_rewards == null || _rewards.Count == 0)
		{
			SVUIManager.Instance.CloseDialog(base.gameObject);
			return;
		}
		SpinGroup.SetActive(value: false);
		ErrorGroup.SetActive(value: false);
		RewardGroup.SetActive(value: true);
		foreach (VilleReward reward in _rewards)
		{
			GameObject gameObject = NGUITools.AddChild(RewardGrid.gameObject, RewardSlotPrefab);
			gameObject.GetComponent<SharedRewardSlot>().Setup(reward, reward.senderAppKey);
		}
		RewardGrid.Reposition();
	}

	public void Collect()
	{
		// The list is read again at collect time instead of reusing _rewards from Start.
		List<VilleReward> earnedSharedRewards = VilleRewardManager.Instance.EarnedSharedRewards;
		if (earnedSharedRewards == null || earnedSharedRewards.Count == 0)
		{
			SVUIManager.Instance.CloseDialog(base.gameObject);
			return;
		}
		string itemIds = earnedSharedRewards[0].ItemId;
		string amounts = earnedSharedRewards[0].GetAmount().ToString();
		// Ids and amounts are joined with semicolons in list order, so rewards of 5 and 3 give the
		// amounts string "5;3".
		for (int i = 1; i < earnedSharedRewards.Count; i++)
		{
			itemIds = itemIds + ";" + earnedSharedRewards[i].ItemId;
			amounts = amounts + ";" + earnedSharedRewards[i].GetAmount();
		}
		StatManager.Instance.TrackCount("game_actions", "social_dailybonus", "RedemptionDialog", "click", itemIds, amounts, 1);
		SpinGroup.SetActive(value: true);
		RewardGroup.SetActive(value: false);
		VilleRewardManager.Instance.RedeemAllSharedRewards(delegate(bool success)
		{
			SpinGroup.gameObject.SetActive(value: false);
			if (success)
			{
				SVUIManager.Instance.CloseDialog(base.gameObject);
			}
			else
			{
				// After a failure only the error panel is visible; the reward panel is not shown
				// again.
				ErrorGroup.SetActive(value: true);
				SpinGroup.SetActive(value: false);
			}
		});
	}

	public void OnDialogClosing()
	{
	}
}
