/*
 * Builds a loot drop from fixed Doobers counts plus the output of each listed loot table, checks
 * it against farm storage according to OverflowMode, and spawns it. CommonDooberAttempt only peeks
 * at loot tables. TestDooberAttempt and PeekDoobers report its outcome, while RollDoobers stores
 * the peeked counts in DroppedDoobers and then rolls each table for real. SpawnDoobers reads
 * DroppedDoobers, so it needs a prior RollDoobers call; MakeDooberAttempt does both in that order
 * and skips spawning on UtterFailure. SpawnBuildDoober is static and independent of any batch
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class DooberBatch
{
	public enum Result
	{
		Success,
		SomeItemsDiscarded,
		UtterFailure
	}

	/// <summary>
	/// Set only by RollDoobers: the peeked counts on success, an empty dictionary on UtterFailure.
	/// </summary>
	public Dictionary<string, int> DroppedDoobers { get; private set; }

	/// <summary>
	/// Null entries are skipped; a table listed more than once is peeked once per listing, with
	/// Dist counting that listing, so ["a","b","a"] gives Dist 1, 1 and 2.
	/// </summary>
	public List<string> LootTables = new List<string>();

	/// <summary>
	/// Only Abort and Discard check storage; any other mode passes the peeked counts through
	/// unchecked.
	/// </summary>
	public StorageOverflowMode OverflowMode;

	/// <summary>
	/// Fixed counts added before loot-table output; CommonDooberAttempt works on a copy, so this
	/// dictionary is not changed.
	/// </summary>
	public Dictionary<string, int> Doobers = new Dictionary<string, int>();

	public float UIOffset;

	/// <summary>
	/// Zero gives one doober per resource; otherwise amounts are sprayed in chunks of this size,
	/// and every treasure chest entry uses it.
	/// </summary>
	public int AmountPerDoober;

	/// <summary>
	/// Abort fails if anything overflows and leaves the counts intact; Discard trims
	/// potentialDoobers in place and fails only when nothing is left.
	/// </summary>
	private DooberBatch.Result CommonDooberAttempt(out Dictionary<string, int> potentialDoobers, bool showDialogsOnFailure, IEnumerable<string> heroes = null, float poiSkip = 0f, List<Boost> boostOverrides = null, Dictionary<Boost, Dictionary<string, int>> lootBoostAmounts = null)
	{
		potentialDoobers = new Dictionary<string, int>(Doobers);
		Dictionary<string, int> timesListed = new Dictionary<string, int>();
		foreach (string lootTable in LootTables)
		{
			if (lootTable != null)
			{
				int previousListings = 0;
				timesListed.TryGetValue(lootTable, out previousListings);
				LootArgs lootArg = new LootArgs(lootTable)
				{
					Heroes = heroes,
					POISkip = poiSkip,
					BoostOverrides = boostOverrides,
					Dist = previousListings + 1
				};
				potentialDoobers.AddWith(LootTableManager.Instance.PeekDoobers(lootArg, lootBoostAmounts));
				timesListed[lootTable] = previousListings + 1;
			}
		}
		bool itemsDiscarded = false;
		switch (OverflowMode)
		{
		case StorageOverflowMode.Abort:
			if (!CheckStorageOverflow(potentialDoobers, showDialogsOnFailure))
			{
				return DooberBatch.Result.UtterFailure;
			}
			break;
		case StorageOverflowMode.Discard:
			itemsDiscarded = DiscardOverflow(potentialDoobers, showDialogsOnFailure);
			if (potentialDoobers.Count == 0)
			{
				return DooberBatch.Result.UtterFailure;
			}
			break;
		}
		return (!itemsDiscarded) ? DooberBatch.Result.Success : DooberBatch.Result.SomeItemsDiscarded;
	}

	public DooberBatch.Result TestDooberAttempt(bool showDialogsOnFailure, IEnumerable<string> heroes = null, float poiSkip = 0f)
	{
		Dictionary<string, int> potentialDoobers;
		return CommonDooberAttempt(out potentialDoobers, showDialogsOnFailure, heroes, poiSkip, null, null);
	}

	public DooberBatch.Result MakeDooberAttempt(Vector3 position, string reason)
	{
		return MakeDooberAttempt(position, true, false, null, reason);
	}

	public DooberBatch.Result MakeDooberAttempt(Vector3 position, bool showDialogsOnFailure, string reason)
	{
		return MakeDooberAttempt(position, showDialogsOnFailure, false, null, reason);
	}

	public DooberBatch.Result MakeDooberAttempt(Vector3 position, bool showDialogsOnFailure, bool treasureChest, string reason)
	{
		return MakeDooberAttempt(position, showDialogsOnFailure, treasureChest, null, reason);
	}

	/// <summary>
	/// Spawning happens on Success and SomeItemsDiscarded alike.
	/// </summary>
	public DooberBatch.Result MakeDooberAttempt(Vector3 position, bool showDialogsOnFailure, bool treasureChest, IEnumerable<string> heroes, string reason)
	{
		DooberBatch.Result result = RollDoobers(showDialogsOnFailure, heroes, 0f, null, null);
		if (result != DooberBatch.Result.UtterFailure)
		{
			SpawnDoobers(position, treasureChest, reason);
		}
		return result;
	}

	/// <summary>
	/// On UtterFailure the out dictionary is replaced by an empty one, so a failed attempt yields
	/// no counts.
	/// </summary>
	public DooberBatch.Result PeekDoobers(bool showDialogsOnFailure, IEnumerable<string> heroes, out Dictionary<string, int> potentialDoobers)
	{
		DooberBatch.Result result = CommonDooberAttempt(out potentialDoobers, showDialogsOnFailure, heroes, 0f, null, null);
		if (result == DooberBatch.Result.UtterFailure)
		{
			potentialDoobers = new Dictionary<string, int>();
			return DooberBatch.Result.UtterFailure;
		}
		return result;
	}

	/// <summary>
	/// DroppedDoobers keeps the peeked counts; the later per-table LootTableManager.RollDoobers
	/// calls do not change them, and their return values are not used.
	/// </summary>
	public DooberBatch.Result RollDoobers(bool showDialogsOnFailure, IEnumerable<string> heroes, float poiSkip = 0f, List<Boost> boostOverrides = null, Dictionary<Boost, Dictionary<string, int>> lootBoostAmounts = null)
	{
		Dictionary<string, int> potentialDoobers;
		DooberBatch.Result result = CommonDooberAttempt(out potentialDoobers, showDialogsOnFailure, heroes, poiSkip, boostOverrides, lootBoostAmounts);
		if (result == DooberBatch.Result.UtterFailure)
		{
			DroppedDoobers = new Dictionary<string, int>();
			return DooberBatch.Result.UtterFailure;
		}
		DroppedDoobers = potentialDoobers;
		foreach (string lootTable in LootTables)
		{
			if (lootTable != null)
			{
				LootArgs lootArgs = new LootArgs(lootTable);
				lootArgs.Heroes = heroes;
				lootArgs.POISkip = poiSkip;
				lootArgs.BoostOverrides = boostOverrides;
				LootTableManager.Instance.RollDoobers(lootArgs, null);
			}
		}
		return result;
	}

	public void SpawnDoobers(Vector3 position, string reason)
	{
		SpawnDoobers(position, false, false, reason);
	}

	public void SpawnDoobers(Vector3 position, bool treasureChest, string reason)
	{
		SpawnDoobers(position, treasureChest, false, reason);
	}

	/// <summary>
	/// For each resource the first matching route wins: skipDooberUI adds straight to Currency,
	/// treasueChest queues it in the chest, AmountPerDoober 0 makes one doober, and otherwise
	/// several are sprayed.
	/// </summary>
	public void SpawnDoobers(Vector3 position, bool treasueChest, bool skipDooberUI, string reason)
	{
		TreasureChestController treasureChestController = null;
		if (treasueChest)
		{
			treasureChestController = UnityEngine.Object.Instantiate(SVAssetManager.Load<GameObject>("Prefabs/TreasureChest")).GetComponent<TreasureChestController>();
		}
		// Running doober index passed to the UI; a sprayed resource advances it by its doober
		// count, e.g. 25 at 10 per doober gives ceil(2.5) = 3.
		int num = 0;
		foreach (KeyValuePair<string, int> keyValuePair in DroppedDoobers)
		{
			if (skipDooberUI)
			{
				InventoryHelper.Currency.Add(keyValuePair.Key, keyValuePair.Value, reason, false, null, true);
			}
			else if (treasueChest)
			{
				treasureChestController.currencyIds.Add(keyValuePair.Key);
				treasureChestController.currencyAmounts.Add(keyValuePair.Value);
			}
			else if (AmountPerDoober == 0)
			{
				SVUIManager.Instance.CreateDooberForResource(keyValuePair.Key, keyValuePair.Value, position, UIOffset, num, false, null);
				num++;
			}
			else
			{
				SVUIManager.Instance.SprayDoobersForResource(keyValuePair.Key, keyValuePair.Value, AmountPerDoober, position, UIOffset, num, false, false, null);
				num += Mathf.CeilToInt((float)keyValuePair.Value / (float)AmountPerDoober);
			}
		}
		if (treasueChest)
		{
			// One AmountPerDoober entry for each currency id queued in the chest.
			treasureChestController.dooberAmounts = Enumerable.ToList<int>(Enumerable.Repeat<int>(AmountPerDoober, treasureChestController.currencyIds.Count));
			treasureChestController.PopFromLocation(position, default(Vector3));
		}
	}

	/// <summary>
	/// Looks up the object's proto by ProtoInstanceName; only an IProtoMarketItem with a non-empty
	/// buildItem spawns a single doober of buildAmount.
	/// </summary>
	public static void SpawnBuildDoober(GameObject obj, float UIOffset = 0f)
	{
		SVDataScript dataScript = obj.GetComponent<SVDataScript>();
		ProtoData data = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(dataScript.ProtoInstanceName);
		IProtoMarketItem protoMarketItem = data as IProtoMarketItem;
		if (protoMarketItem != null && !string.IsNullOrEmpty(protoMarketItem.buildItem))
		{
			SVUIManager.Instance.CreateDooberForResource(protoMarketItem.buildItem, protoMarketItem.buildAmount, obj.transform.position, UIOffset, 0, false, null);
		}
	}

	/// <summary>
	/// Returns true whenever storage reports overflow, even if trimming removes nothing; the
	/// vault-full dialog is optional.
	/// </summary>
	private bool DiscardOverflow(Dictionary<string, int> potentialDoobers, bool showDialogOnFailure)
	{
		IEnumerable<KeyValuePair<string, int>> potentialDroppedItems = potentialDoobers;
		StorageCheckResult storageCheckResult = FarmStorageManager.Instance.CheckForOverflow(potentialDroppedItems);
		if (!storageCheckResult.success)
		{
			// Removes per-item overflow first; what is left in overflowLeft is overflow that no
			// single item accounts for.
			int overflowLeft = storageCheckResult.totalOverflow;
			foreach (KeyValuePair<string, int> overflow in storageCheckResult.itemOverflow)
			{
				potentialDoobers[overflow.Key] -= overflow.Value;
				overflowLeft -= overflow.Value;
			}
			int remainingTotal = potentialDoobers.Select((KeyValuePair<string, int> x) => x.Value).Sum();
			// When leftover overflow covers everything remaining, all items are dropped, which
			// makes CommonDooberAttempt return UtterFailure.
			if (overflowLeft >= remainingTotal)
			{
				potentialDoobers.Clear();
			}
			else
			{
				// Spreads the leftover over entries in proportion to their share, iterating a
				// snapshot because entries change inside the loop. Example: {a:10, b:30}, leftover
				// 8, total 40: a loses 10*8/40 = 2, leaving 6 over 30; b then loses 30*6/30 = 6.
				// Integer division rounds each cut down.
				foreach (KeyValuePair<string, int> entry in potentialDoobers.ToArray<KeyValuePair<string, int>>())
				{
					if (overflowLeft <= 0)
					{
						break;
					}
					int trimmed = entry.Value * overflowLeft / remainingTotal;
					potentialDoobers[entry.Key] -= trimmed;
					overflowLeft -= trimmed;
					if (potentialDoobers[entry.Key] <= 0)
					{
						potentialDoobers.Remove(entry.Key);
					}
					// Reduced by the entry's pre-trim value, so later shares are taken only over
					// entries not yet visited.
					remainingTotal -= entry.Value;
				}
			}
			if (showDialogOnFailure)
			{
				SVGenericDialog.Open(ZLoc.T("Dialogs", "VaultFull_Title2", null), ZLoc.T("Dialogs", "VaultFull_Body2", null), ZLoc.T("App", "Okay", null), null, null);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Used by Abort mode: returns true when everything fits; on overflow it may show the barn
	/// upgrade dialog, returns false and leaves potentialDoobers unchanged.
	/// </summary>
	private bool CheckStorageOverflow(Dictionary<string, int> potentialDoobers, bool showDialogsOnFailure)
	{
		IEnumerable<KeyValuePair<string, int>> potentialDroppedItems = potentialDoobers;
		StorageCheckResult storageCheckResult = FarmStorageManager.Instance.CheckForOverflow(potentialDroppedItems);
		if (!storageCheckResult.success)
		{
			if (showDialogsOnFailure)
			{
				FarmStorageManager.ShowUpgradeDialog(storageCheckResult, FarmStorageType.Barn);
			}
			return false;
		}
		return true;
	}
}
