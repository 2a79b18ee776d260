/*
 * Keeps per-item counters of currency gained for one crafting event. The owning manager's
 * OnResourceChanged feeds UpdatePPPHistory, and GetPPPHistory reads the totals. The event
 * context's blob round-trips the counters through GetSaveData and LoadSaveData. UpdatePPPHistory
 * only increases keys that already exist, so the set of tracked items comes from LoadSaveData.
 */
using System;
using System.Collections.Generic;

public class CraftingEventV2AdaptiveTuningManager
{
	/// <summary>
	/// The context is captured once here. A null manager leaves both fields null, and GetSaveData
	/// then always returns null.
	/// </summary>
	public CraftingEventV2AdaptiveTuningManager(CraftingEventV2Manager manager)
	{
		this._manager = manager;
		if (this._manager != null)
		{
			this._context = (this._manager.Context as CraftingEventV2Manager.EventContext);
		}
	}

	/// <summary>
	/// Returns 0 both for an untracked item and before any history exists.
	/// </summary>
	public int GetPPPHistory(string item)
	{
		int result;
		if (this._pppResourceCounts != null && this._pppResourceCounts.ContainsKey(item))
		{
			result = this._pppResourceCounts[item];
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// The reset flag clears only an existing dictionary. A new one is empty anyway.
	/// </summary>
	private void InitPPPHistory(bool reset = false)
	{
		if (this._pppResourceCounts == null)
		{
			this._pppResourceCounts = new SODictionary<int>();
		}
		else if (reset)
		{
			this._pppResourceCounts.Clear();
		}
	}

	public void UpdatePPPHistory(string inventoryName, string item, int delta)
	{
		// Only gains into the currency inventory count. Spends (delta ≤ 0) and every other
		// inventory are ignored.
		if (inventoryName == InventoryHelper.Currency.GetName() && delta > 0)
		{
			this.InitPPPHistory(false);
			if (this._pppResourceCounts.ContainsKey(item))
			{
				this._pppResourceCounts[item] += delta;
			}
			else
			{
				// An untracked item gained outside prize-box granting credits its purchase costs
				// instead. For example, gaining 2 of an item costing {wood:3} adds 6 to "wood",
				// but only if "wood" is already tracked; cost entries that are not tracked are
				// skipped.
				if (!PrizeBoxManager.IsGranting)
				{
					ProtoInventoryItem itemProto = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(item);
					if (itemProto != null && itemProto.purchaseCosts != null)
					{
						foreach (KeyValuePair<string, int> keyValuePair in itemProto.purchaseCosts)
						{
							if (this._pppResourceCounts.ContainsKey(keyValuePair.Key))
							{
								this._pppResourceCounts[keyValuePair.Key] += keyValuePair.Value * delta;
							}
						}
					}
				}
			}
		}
	}

	public BlobSaveDictionary GetSaveData()
	{
		BlobSaveDictionary blobSaveDictionary = null;
		// Returns null unless history exists and the event is active for this player, so nothing
		// is written otherwise.
		if (this._pppResourceCounts != null && this._context != null && this._manager != null && this._manager.IsActiveForMe())
		{
			blobSaveDictionary = new BlobSaveDictionary();
			foreach (KeyValuePair<string, object> keyValuePair in this._pppResourceCounts)
			{
				// The SODictionary enumerates its values as object, so each one is cast back to
				// int.
				blobSaveDictionary.Add(keyValuePair.Key, (int)keyValuePair.Value);
			}
		}
		return blobSaveDictionary;
	}

	public void LoadSaveData(Dictionary<string, object> pppResourceHistory)
	{
		if (pppResourceHistory != null)
		{
			// A null or empty saved dictionary leaves the current history untouched instead of
			// clearing it.
			if (pppResourceHistory != null && pppResourceHistory.Count > 0)
			{
				this.InitPPPHistory(true);
				foreach (KeyValuePair<string, object> keyValuePair in pppResourceHistory)
				{
					// Convert.ToInt32 accepts any numeric type that storage returns, not only a
					// boxed int.
					this._pppResourceCounts[keyValuePair.Key] = Convert.ToInt32(keyValuePair.Value);
				}
			}
		}
	}

	private SODictionary<int> _pppResourceCounts;

	private CraftingEventV2Manager _manager;

	private CraftingEventV2Manager.EventContext _context;
}
