/*
 * View model for one daily-drip reward cell, chosen by a day and a slot index. Each getter peeks
 * the day's loot table again and walks its entries to the slot at _index, returning that entry's
 * icon, amount, name or description key.
 */
using UnityEngine;
using System.Collections.Generic;

public class RUXMOTDRewardCellViewModel : ViewModelBase
{
	const int REWARD_SLOTS_PER_DAY = 3;
	/// <summary>
	/// Both start at -1 so that an uninitialized cell fails the day range check and every getter
	/// returns its default.
	/// </summary>
	private int _day = -1;
	private int _index = -1;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// models[0] must be the day as a string and models[1] the slot index as an int; otherwise
		// the -1 defaults stay. A non-numeric day string makes Convert.ToInt32 throw.
		if(models != null && models.Length > 1 && models[0] is string && models[1] is int)
		{
			_day = System.Convert.ToInt32((string)models[0]);
			_index = (int)models[1];
		}
	}

	private string[] GetRewardsIconForDay(int day)
	{
		int itemIndex = 0;
		string[] rewardIcons = new string[]{ string.Empty };
		// The day is zero-based and must be below NumDailyDrips; if not, the single empty icon is
		// returned.
		if (RUXManager.Instance && day >= 0 && day < RUXManager.Instance.NumDailyDrips)
		{
			ProtoLootTable dailyDripLootTable = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(RUXManager.Instance.GetDailyDripLootTableId(day));
			if (dailyDripLootTable != null) 
			{
				Dictionary<string, int> doobers = LootTableManager.Instance.PeekDoobers (dailyDripLootTable.id, null);
				foreach (KeyValuePair<string, int> kvp in doobers) 
				{
					// If the entry at _index has no ProtoInventoryItem data, the loop runs on but
					// itemIndex has passed _index, so the icon stays empty.
					if(itemIndex == _index)
					{
						ProtoInventoryItem protoItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem> (kvp.Key);
						if (protoItem != null) 
						{
							rewardIcons[0] = protoItem.Icon;
							break;
						}
					}
					itemIndex++;
				}
			}
		}
		return rewardIcons;
	}

	private string[] GetRewardsAmountsForDay(int day)
	{
		int itemIndex = 0;
		string[] amounts = new string[]{ "0" };
		if (RUXManager.Instance && day >= 0 && day < RUXManager.Instance.NumDailyDrips) 
		{
			ProtoLootTable dailyDripLootTable = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable> (RUXManager.Instance.GetDailyDripLootTableId(day));
			if (dailyDripLootTable != null) 
			{
				Dictionary<string, int> doobers = LootTableManager.Instance.PeekDoobers (dailyDripLootTable.id, null);
				foreach (KeyValuePair<string, int> kvp in doobers) 
				{
					if(itemIndex == _index)
					{
						// Example: with _index 1 and entries coins=100 then gems=5, the loop skips
						// coins and returns {"5"}; a missing slot keeps "0".
						amounts[0] = kvp.Value.ToString();
						break;
					}
					itemIndex++;
				}
			}
		}
		return amounts;
	}

	private string[] GetRewardTitleForDay(int day)
	{
		int itemIndex = 0;
		string[] titles = new string[]{ string.Empty};
		if (RUXManager.Instance && day >= 0 && day < RUXManager.Instance.NumDailyDrips) 
		{
			ProtoLootTable dailyDripLootTable = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable> (RUXManager.Instance.GetDailyDripLootTableId(day));
			if (dailyDripLootTable != null) 
			{
				Dictionary<string, int> doobers = LootTableManager.Instance.PeekDoobers (dailyDripLootTable.id, null);
				foreach (KeyValuePair<string, int> kvp in doobers)
				 {
					if(itemIndex == _index)
					{
						ProtoInventoryItem protoItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem> (kvp.Key);
						if (protoItem != null) 
						{
							titles[0] = protoItem.GetItemName();
							break;
						}
					}
					itemIndex++;
				}
			}
		}
		return titles;
	}

	private string GetRewardDescriptionForDay(int day)
	{
		int itemIndex = 0;
		string description = string.Empty;
		if (RUXManager.Instance && day >= 0 && day < RUXManager.Instance.NumDailyDrips) 
		{
			ProtoLootTable dailyDripLootTable = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable> (RUXManager.Instance.GetDailyDripLootTableId(day));
			if (dailyDripLootTable != null) 
			{
				Dictionary<string, int> doobers = LootTableManager.Instance.PeekDoobers (dailyDripLootTable.id, null);
				foreach (KeyValuePair<string, int> kvp in doobers) 
				{
					if (itemIndex == _index) 
					{
						ProtoInventoryItem protoItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem> (kvp.Key);
						if (protoItem != null)
						{
							// This is a description key rather than display text, and it stays
							// empty when the slot has no item data.
							description = protoItem.GetItemDescriptionKey ();
							break;
						}
					}
					itemIndex++;
				}
			}
		}
		return description;
	}

	/// <summary>
	/// Each getter returns a fresh one-element array (a string for the description) and peeks the
	/// loot table on every read.
	/// </summary>
	public string[] getRewardIcons
	{
		get
		{ 
			return GetRewardsIconForDay(_day); 
		}
	}

	public string[] getRewardAmounts
	{
		get
		{ 
			return GetRewardsAmountsForDay(_day); 
		}
	}

	public string[] getRewardTooltipTitle
	{
		get
		{ 
			return GetRewardTitleForDay(_day);
		}
	}

	public string getRewardTooltipDescription
	{
		get
		{ 
			return GetRewardDescriptionForDay(_day);
		}
	}
}
