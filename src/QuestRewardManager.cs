/*
 * Grants quest rewards when SVQuestManager raises RewardGrant, and offers static lookups for a
 * quest's rewards. PeekQuestRewards lists what a quest may give without rolling, while
 * OnGrantRewards rolls loot tables, grants each item and records the result on the quest.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestRewardManager : MonoBehaviour
{
	private void Start()
	{
		SVQuestManager.RewardGrant += OnGrantRewards;
	}

	private void OnDestroy()
	{
		SVQuestManager.RewardGrant -= OnGrantRewards;
	}

	/// <summary>
	/// Peeks the quest rewards for this quest. Useful during quest possible state, since we don't yet
	/// know what the loot table quest rewards are going to roll.
	/// </summary>
	public static ProtoQuestReward[] PeekQuestRewards(ProtoQuest questData)
	{
		// A reward with both an item and a loot table adds the item entry and also every peeked
		// loot entry.
		List<ProtoQuestReward> activeRewards = new List<ProtoQuestReward> ();
		foreach (ProtoQuestReward reward in questData.rewards)
		{
			if (!string.IsNullOrEmpty (reward.item))
			{
				activeRewards.Add (reward);
			}
			if (!string.IsNullOrEmpty (reward.lootTable))
			{
				Dictionary<string, int> doobers = LootTableManager.Instance.PeekDoobers (reward.lootTable, null);
				foreach (KeyValuePair<string, int> kvp in doobers)
				{
					ProtoQuestReward questReward = new ProtoQuestReward (kvp.Key, kvp.Value);
					// An entry whose amount comes out as 0 is listed as 1, so a preview never
					// shows a zero amount.
					questReward.amount = Mathf.Max (questReward.amount, 1);
					activeRewards.Add (questReward);
				}
			}
		}
		return activeRewards.ToArray ();
	}

	private void OnGrantRewards(ProtoQuest quest, ProtoQuestReward[] rewards)
	{
		SVInventory currencyInventory = InventoryHelper.Currency;
		GrantedMarketItemInventory marketItemInventory = InventoryHelper.GrantedMarketItems;

		// The list is reset before the inventory check, so if either inventory is missing it ends
		// empty and nothing is granted.
		if (quest.lastGrantedRewards == null)
		{
			quest.lastGrantedRewards = new List<KeyValuePair<string, int>>();
		}
		else
		{
			quest.lastGrantedRewards.Clear();
		}

		if (currencyInventory != null && marketItemInventory != null)
		{
			foreach (ProtoQuestReward reward in rewards)
			{
				if (!string.IsNullOrEmpty(reward.item))
				{
					// Grant this reward.
					ProtoData inventoryItem = PelneVexDatabase.GetDataByID(reward.item);
					if (inventoryItem != null)
					{
						if (inventoryItem is ProtoDecoration)
						{
							// A decoration goes to the back porch once per unit; an amount of 0 or
							// less stores nothing but is still recorded below.
							for (int count = 0; count < reward.amount; count++)
							{
								BackPorchManager.Instance.StoreItem (reward.item);
							}
							ItemManager.Instance.CheckForAndNotifyOfMarketUnlocks ();
						}
						else if (inventoryItem is IProtoMarketItem)
						{
							// This loop calls Add amount times, each with a single item, so an
							// amount of 3 adds one item three times.
							for (int count = 0; count < reward.amount; count++)
							{
								marketItemInventory.Add(reward.item, 1, "QuestReward- " + quest.id, reward.ignoreStorageLimit, null, true);
							}
							ItemManager.Instance.CheckForAndNotifyOfMarketUnlocks();
						}
						else
						{
							// Any item that is neither a decoration nor a market item is added to
							// currency in one call with the full amount.
							currencyInventory.Add(reward.item, reward.amount, "QuestReward- " + quest.id, reward.ignoreStorageLimit, null, true);
						}
						quest.lastGrantedRewards.Add(new KeyValuePair<string, int>(reward.item, reward.amount));
					}
					else
					{
						string logMessage = "QuestRewardManager.OnGrantRewards quest=" + quest.id + " reward=" + reward.item + " NOT PROTODATA";
						// An id with no data is only logged and is left out of lastGrantedRewards.
						SVDebugLog.SplunkLog(logMessage, string.Empty, string.Empty);
					}
				}
				
				if (!string.IsNullOrEmpty(reward.lootTable))
				{
					// This rolls the table, so the result can differ from what PeekQuestRewards
					// showed for the same quest.
					List<BaseReward> rewardList = LootTableManager.Instance.RollRewards(reward.lootTable, null);
					foreach (BaseReward item in rewardList)
					{
						// Check for success and fail.
						if (!(item as IGrantableReward).Grant(reward.ignoreStorageLimit))
						{
							string logMessage = "***Grant failed for " + item.ItemId;
							SVDebugLog.SplunkLog(logMessage, string.Empty, string.Empty);
						}
						else
						{
							// Only rewards whose Grant returned true are recorded; failed ones are
							// logged and skipped.
							quest.lastGrantedRewards.Add(new KeyValuePair<string, int>(item.ItemId, item.Quantity));
							ItemManager.Instance.CheckForAndNotifyOfMarketUnlocks();
						}
					}

				}
			}
		}
	}

	public static IProtoMarketItem GetMarketReward(string questId)
	{
		SVQuestManager questManager = SVQuestManager.Instance;
		if (questManager == null)
		{
			return null;
		}
		// Only the first reward is used; null comes back when there is no manager, no quest or an
		// empty reward list.
		ProtoQuest questData = questManager.GetQuest(questId);
		if (questData != null && questData.rewards.Length > 0)
		{
			//NOTE: This code assumes there is at least one reward and it is a bird or collectible.
			ProtoQuestReward reward = questData.rewards[0];
			string rewardId = reward.item;
			return PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(rewardId);
		}
		return null;
	}

	public static ProtoQuestReward GetReward(string questId)
	{
		SVQuestManager questManager = SVQuestManager.Instance;
		if (questManager == null)
		{
			return null;
		}
		ProtoQuest questData = questManager.GetQuest(questId);
		// Same rules as GetMarketReward, but returns the raw first reward whatever its type.
		if (questData != null && questData.rewards.Length > 0)
		{
			return questData.rewards[0];
		}
		return null;
	}

}
