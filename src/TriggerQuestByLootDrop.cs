/*
 * Starts a quest when loot includes a trigger item. This happens only while the quest manager
 * exists and the quest is Idle. It returns true only when StartQuest was called.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerQuestByLootDrop
{
	public static bool CheckTrigger(string questId, List<KeyValuePair<string, int>> lootTable, string[] lootItemTriggers)
	{
		SVQuestManager questManager = SVQuestManager.Instance;
		if (questManager != null && questManager.GetState(questId) == ProtoQuestState.Idle)
		{
			if (IsLootInTable(lootTable, lootItemTriggers))
			{
				ProtoQuest protoQuest = questManager.GetQuest(questId);
				if (protoQuest != null)
				{
					questManager.StartQuest(protoQuest);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Matches when any trigger name equals a loot key whose count is above zero. An empty table or
	/// trigger list gives false.
	/// </summary>
	private static bool IsLootInTable(List<KeyValuePair<string, int>> lootTable, string[] lootItemTriggers)
	{
		foreach(KeyValuePair<string, int> pair in lootTable)
		{
			foreach(string lootItem in lootItemTriggers)
			{
				if (pair.Key == lootItem && pair.Value > 0)
				{
					return true;
				}
			}
		}
		return false;
	}
}
