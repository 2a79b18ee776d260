/*
 * Keeps one group's pending item notifications in a singly linked list sorted by trigger time, and
 * folds the ones that fall in a time window into a single LocalNotif. AddToBatch and
 * RemoveFromBatch keep the list sorted with at most one node per unique id. PruneOutdatedNotifs
 * drops nodes from the front once their time has passed. GetBatchedLocalNotif uses GetNotifRange
 * to find the nodes in the window and GetUniqueItemsFromRange to list their item names, then
 * builds the localized message from them.
 */
using UnityEngine;
using System.Collections.Generic;

/// Batch of local notifications of one group, kept in a singly-linked list
/// Inserted in order of fire time, soonest to last
public class LocalNotifBatch
{
    // These enum strings are used in our LocaTerms spreadsheet!
    public enum NotifBatchId
    {
		adventure_ready,
		all_craft_ready,
		building_ready,
		craft_ready,
		edict_ready,
		resource_ready
    }

	public enum NotifBatchCategory { resource }

	public readonly string TrackCategory;
	public readonly NotifBatchId GroupId;
	public readonly int Tier;
	private BatchedNotif _soonestNotif = null;

	public LocalNotifBatch(NotifBatchId groupId, int tier)
	{
		GroupId = groupId;
		Tier = tier;
		TrackCategory = GetStatCategoryForBatchId(groupId);
	}

	/// <summary>
	/// Every member of NotifBatchId has a case, so the default branch is reached only by values
	/// cast from outside the enum.
	/// </summary>
	public static string GetStatCategoryForBatchId(NotifBatchId batchId)
	{
		string category = string.Empty;
		switch(batchId)
		{
			case NotifBatchId.edict_ready:
				category = "activesocial_teamrequest";
				break;
			case NotifBatchId.building_ready:
				category = "timer_building";
				break;
			case NotifBatchId.adventure_ready: 
			case NotifBatchId.all_craft_ready:
			case NotifBatchId.craft_ready:
			case NotifBatchId.resource_ready:
				category = "timer_itemready";
				break;
			default:
				category = "timer_expiring";
				break;
		}
		return category;
	}

	public bool IsEmpty
	{
		get { return _soonestNotif == null; }
	}

	/// Will remove from the list any notifs whose items were collected,
	/// or otherwise should have fired already, since we last queued.
	public void PruneOutdatedNotifs(long minTimestamp)
	{
		// Because the list is sorted, the walk stops at the first node that is still in the
		// future. For example, with times 100, 200 and 300 and a minTimestamp of 200, the head
		// moves to 300.
		if (_soonestNotif != null)
		{
			BatchedNotif n = _soonestNotif;
			while (n != null)
			{
				if (n.ItemTriggerTime > minTimestamp)
				{
					break;
				}
				n = n.NextNotif;
				_soonestNotif = n;
			}
		}
	}
	
	public void AddToBatch(string uniqueId, string itemId, long triggerTime)
	{
		// Any old node with this id is removed first, so adding again moves the entry to its new
		// time instead of leaving a duplicate.
		RemoveFromBatch(uniqueId);
		BatchedNotif n = new BatchedNotif(uniqueId, itemId, triggerTime);
		if (_soonestNotif == null)
		{
			_soonestNotif = n;
		}
		else if (triggerTime < _soonestNotif.ItemTriggerTime)
		{
			n.NextNotif = _soonestNotif;
			_soonestNotif = n;
		}
		else
		{
			for (BatchedNotif cur = _soonestNotif; cur != null; cur = cur.NextNotif)
			{
				// Equal times never pass this test, so a new node goes after existing nodes with
				// the same time. For example, adding 200 to the list 100, 200 gives 100, 200, 200
				// with the new node last.
				if (cur.NextNotif == null || triggerTime < cur.NextNotif.ItemTriggerTime)
				{
					n.NextNotif = cur.NextNotif;
					cur.NextNotif = n;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Only the first node with a matching id is unlinked. The method returns false when the list
	/// is empty or has no match.
	/// </summary>
	public bool RemoveFromBatch(string uniqueId)
	{
		if (_soonestNotif != null)
		{
			if (_soonestNotif.UniqueId == uniqueId)
			{
				_soonestNotif = _soonestNotif.NextNotif;
				return true;
			}
			else
			{
				BatchedNotif prev = _soonestNotif;
				for (BatchedNotif n = _soonestNotif.NextNotif; n != null; n = n.NextNotif)
				{
					if (n.UniqueId == uniqueId)
					{
						prev.NextNotif = n.NextNotif;
						return true;
					}
					prev = n;
				}
			}
		}
		return false;
	}

	public LocalNotif GetBatchedLocalNotif(long minTimestamp, long maxTimestamp, string bucketId)
	{
		LocalNotif output = null;
		if (_soonestNotif != null)
		{
			// A negative maxTimestamp means there is no upper bound, and otherwise the bound is
			// exclusive.
			if (maxTimestamp < 0 || _soonestNotif.ItemTriggerTime < maxTimestamp)
			{
				string	 			msg = null;
				string	 			summary = null;
				long	 			fireTime = 0;
				BatchedNotif 		firstNotif;
				BatchedNotif 		lastNotif;
				
				// Have at least one notif to batch
				int numInRange = GetNotifRange(minTimestamp, maxTimestamp, out firstNotif, out lastNotif);
				if (numInRange > 0 && firstNotif != null && lastNotif != null)
				{
					// Adds loc args for how many items, if there is more than 1, plus item names to use as loc args
					string[] orderedUniqueItems = GetUniqueItemsFromRange(firstNotif, lastNotif);
					if (orderedUniqueItems != null)
					{
						msg = LocalNotif.LocHelper(GroupId.ToString(), orderedUniqueItems);
						// The batch fires at the latest trigger time in the window, when the last
						// item in it is ready. The id joins the group with bucketId, and the null
						// hash makes LocalNotif compute one from the id, time and message. The
						// summary goes in the creative slot, for example "3: B, A".
						fireTime = lastNotif.ItemTriggerTime;
						summary = numInRange + ": " + string.Join(", ", orderedUniqueItems);
						output = new LocalNotif(
							GroupId.ToString() + "_" + bucketId,
							Tier,
							msg, 
							fireTime, 
							TrackCategory,
							GroupId.ToString(), // subcategory
							summary,			// creative
							null,				// family
							null				// hash
						);
					}
				}
			}
		}
		return output;
	}
		
	//
	// Private
	//=============================================================================
	
	private int GetNotifRange(long minTimestamp, long maxTimestamp, out BatchedNotif first, out BatchedNotif last)
	{
		int count = 0;
		first = null;
		last = null;
		// A node counts when minTimestamp <= time < maxTimestamp, and the walk stops at the first
		// node past maxTimestamp.
		for (BatchedNotif n = _soonestNotif; n != null && (maxTimestamp < 0 || n.ItemTriggerTime < maxTimestamp); n = n.NextNotif)
		{
			if (n.ItemTriggerTime >= minTimestamp)
			{
				if (first == null)
				{
					first = n;
				}
				last = n;
				count++;
			}
		}
		return count;
	}
	
	private string[] GetUniqueItemsFromRange(BatchedNotif first, BatchedNotif last, bool reverse = true)
	{
		string[] output = null;
		if (first != null && last != null)
		{
			if (first == last)
			{
				output = new string[]{first.ItemId};
			}
			else
			{
				List<string> list = new List<string>();
				// Each item id is kept once, at its first occurrence. With reverse set, the list
				// is flipped so the latest items come first; for example, A, B, A becomes B, A.
				for (BatchedNotif n = first; n != null; n = n.NextNotif)
				{
					if (!list.Contains(n.ItemId))
					{
						list.Add(n.ItemId);
					}
					if (n == last)
					{
						break;
					}
				}
				if (reverse)
				{
					list.Reverse();
				}
				output = list.ToArray();
			}
		}
		return output;
	}

	/// Node in singly-linked list storing unique ID, item ID and fire time
	private class BatchedNotif
	{
		public string UniqueId;
		public string ItemId;
		public long ItemTriggerTime;
		
		public BatchedNotif NextNotif;
		
		public BatchedNotif(string uniqueId, string itemId, long triggerTime)
		{
			UniqueId = uniqueId;
			ItemId = itemId;
			ItemTriggerTime = triggerTime;
		}
	}
}
