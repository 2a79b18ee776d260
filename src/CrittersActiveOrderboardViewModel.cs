/*
 * Builds the reward preview for the active critters orderboard, merging every special reward in
 * the bulk preview into one generic special entry. Order-list updates are given an empty handler,
 * so they cause no work here.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrittersActiveOrderboardViewModel : WholesalerActiveViewModel
{
	/// <summary>
	/// An empty override, so order-list changes trigger nothing in this view model.
	/// </summary>
	protected override void OnOrdersUpdated(string orderboardId)
	{
	}

	public ItemReward[] BulkPreviewRewards
	{
		get
		{
			List<ItemReward> previewBulkRewards = _orderboard.GetPreviewBulkRewards();
			if (previewBulkRewards == null)
			{
				return null;
			}
			ItemReward genericSpecial = null;
			// Walks backward so that RemoveAt(i) never shifts an index still to be visited. The
			// last special in the list becomes the generic entry, and each earlier special adds
			// its Quantity to that entry and is then removed.
			for (int i = previewBulkRewards.Count - 1; i >= 0; i--)
			{
				ItemReward reward = previewBulkRewards[i];
				if (reward.IsSpecial || reward.IsRawSpecial)
				{
					if (genericSpecial == null)
					{
						genericSpecial = reward.GetGenericSpecial();
						previewBulkRewards[i] = genericSpecial;
					}
					else
					{
						genericSpecial.Quantity += reward.Quantity;
						previewBulkRewards.RemoveAt(i);
					}
				}
			}
			return previewBulkRewards.ToArray();
		}
	}
}
