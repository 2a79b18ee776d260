using System;
using UnityEngine;

/// <summary>
/// Clears what an ended theme left behind: the theme's items still held (its social gift item
/// and its stored items) are taken from the inventory and paid out in coins at their sell
/// price, and the expired-event popup says so (its no-reward variant when nothing was held).
/// The coins are granted when the popup closes (EventExpiredDialog).
/// </summary>
public static class CleanUpManager
{
	public static void InitiateCleanUp(string popupPath, string noRewardPopupPath, bool queuePopups, ProtoThemedContent theme, Action onComplete)
	{
		int coins = 0;
		if (theme != null && InventoryHelper.Currency != null)
		{
			coins += ClearItem(theme.socialGiftItemId);
			if (theme.topSortedStoredItems != null)
			{
				foreach (string itemId in theme.topSortedStoredItems)
				{
					coins += ClearItem(itemId);
				}
			}
		}

		SVDialog prefab = SVAssetManager.Load<SVDialog>(coins > 0 ? popupPath : noRewardPopupPath);
		if (prefab == null || SVUIManager.Instance == null)
		{
			if (coins > 0)
			{
				InventoryHelper.Currency.Add("coin", coins, "Themed Content Event Over", false);
			}
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		SVUIManager.Instance.QueueOrOpenDialog(prefab, queuePopups, delegate(GameObject dialog, object data)
		{
			EventExpiredDialog expired = dialog != null ? dialog.GetComponentInChildren<EventExpiredDialog>() : null;
			if (expired != null)
			{
				expired.Setup(coins, theme);
			}
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	/// <summary>
	/// Takes all of the item from the inventory; returns their worth in coins.
	/// </summary>
	private static int ClearItem(string itemId)
	{
		if (string.IsNullOrEmpty(itemId))
		{
			return 0;
		}
		int count = InventoryHelper.Currency.GetCount(itemId);
		if (count <= 0)
		{
			return 0;
		}
		ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
		InventoryHelper.Currency.Remove(itemId, count, "themed_content_cleanup");
		return item != null ? item.sellPrice * count : 0;
	}
}
