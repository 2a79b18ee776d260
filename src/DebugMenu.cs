/*
 * Groups debug helpers: leaving a neighbor visit, placing an entity on the board, simulating loot
 * rolls, and setting currency or market item counts. The debug button's collider is disabled in
 * Start and again on every Update. SetCurrency computes the difference from the current count and
 * routes it through AdjustCurrency, which caps removals at what the inventory holds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wellezo.Core.Util;

public class DebugMenu : MonoBehaviour
{
	public Collider debugButton;

	private const string kLastCurrencyIdAndAmount = "Debug_AddCurrencyId,Amount";

	private const string kLastStartQuestName = "Debug_StartQuestName";

	public void Start()
	{
		if (debugButton != null)
		{
			debugButton.enabled = false;
		}
	}

	public void OnDebugButtonClick()
	{
	}

	private void GoHome()
	{
		// When visits are not allowed, it shows a dialog reporting the entity-loading flag instead
		// of leaving.
		if (!NeighborVisitManager.VisitsAllowed())
		{
			SVGenericDialog.Open("SVEntityChunkManager.AllEntitiesLoaded", "SVEntityChunkManager.AllEntitiesLoaded = " + SVEntityChunkManager.AllEntitiesLoaded, "OK");
			return;
		}
		SVGameStateManager instance = SVGameStateManager.Instance;
		// The state is popped only when the current state is the visit state, so calling this at
		// home does nothing.
		if (instance != null && instance.CurrentState() == VisitState.Instance)
		{
			SVUIManager.Instance.CloseAllDialogs();
			instance.PopGameState();
		}
	}

	private void PlaceItemOnBoard(string itemName, double xCoord, double yCoord, string cropType = "")
	{
		ProtoData itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(itemName);
		string prefab = (itemData as IProtoPrefab).prefab;
		GameObject original = SVAssetManager.Load<GameObject>(prefab);
		GameObject entity = SVEntitiesManager.CreateEntity(original, Vector3.zero, 1f);
		SVObstruction obstruction = entity.GetComponent<SVObstruction>();
		// The entity is created at the origin and then moved. yCoord maps onto the world z axis,
		// with height fixed at 0.
		Vector3 localPosition = new Vector3((float)xCoord, 0f, (float)yCoord);
		entity.transform.localPosition = localPosition;
		SVComponentUtil.EnableAllComponents(entity);
		obstruction.Add();
		SVEntitiesManager.Instance.MoveEntity(entity);
		// An empty cropType skips crop setup. An unknown crop id also leaves the entity without a
		// crop.
		if (cropType != string.Empty)
		{
			GenericCropStage cropStage = entity.GetComponent<GenericCropStage>();
			ProtoCrop protoCrop = PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>(cropType);
			if (protoCrop != null)
			{
				cropStage.SetProtoCrop(protoCrop, true);
				cropStage.CompleteMill();
			}
		}
	}

	/// <summary>
	/// Rolls the table once per frame for the given number of iterations. It sums each item's
	/// totals and counts how often each per-roll amount occurs.
	/// </summary>
	private static IEnumerator DebugLootId(string tableName, int iterations)
	{
		Dictionary<string, int> _totalLootRewards = new Dictionary<string, int>();
		Dictionary<string, Dictionary<int, int>> _lootByTotals = new Dictionary<string, Dictionary<int, int>>();
		Dictionary<string, int> _lootRewards;
		Dictionary<int, int> dic;
		for (int i = 0; i < iterations; i++)
		{
			yield return null;
			_lootRewards = LootTableManager.Instance.RollDoobers(new LootArgs(tableName), null);
			foreach (KeyValuePair<string, int> pair in _lootRewards)
			{
				if (_totalLootRewards.ContainsKey(pair.Key))
				{
					_totalLootRewards[pair.Key] += pair.Value;
				}
				else
				{
					_totalLootRewards.Add(pair.Key, pair.Value);
				}
				if (_lootByTotals.ContainsKey(pair.Key))
				{
					dic = _lootByTotals[pair.Key];
					if (dic.ContainsKey(pair.Value))
					{
						dic[pair.Value]++;
					}
					else
					{
						dic.Add(pair.Value, 1);
					}
				}
				else
				{
					_lootByTotals.Add(pair.Key, new Dictionary<int, int>());
					dic = _lootByTotals[pair.Key];
					dic.Add(pair.Value, 1);
				}
			}
		}
		string debugInfo = string.Empty;
		foreach (KeyValuePair<string, int> kv in _totalLootRewards)
		{
			// The first figure is the item's total divided by iterations, which is the mean amount
			// per roll. For example, 250 over 100 rolls prints 2.5.
			debugInfo = debugInfo + "[00FF00]" + kv.Key + "[628731] = " + (float)kv.Value / (float)iterations + "%\n";
			if (_lootByTotals.ContainsKey(kv.Key))
			{
				dic = _lootByTotals[kv.Key];
				foreach (KeyValuePair<int, int> item in dic.OrderBy((KeyValuePair<int, int> key) => key.Key))
				{
					// Amounts are listed in ascending order, each with its occurrence count
					// divided by 10. For example, an amount seen 40 times prints 4.
					debugInfo = debugInfo + "[FF0000]" + item.Key + "[628731] = " + (float)item.Value / 10f + "%, ";
				}
			}
		}
		SVGenericDialog.Open("Simulation", debugInfo, "OK");
	}

	private void Update()
	{
		if (debugButton != null)
		{
			debugButton.enabled = false;
		}
	}

	private void AdjustCurrency(string name, int amount)
	{
		ItemManager itemManager = ItemManager.Instance;
		SVPlayer player = SVPlayer.Instance;
		if (itemManager != null && player != null)
		{
			SVInventory inventory = player.GetInventory("currency");
			if (inventory != null)
			{
				if (amount < 0)
				{
					// A negative amount becomes a removal capped at the current count. For
					// example, -50 while holding 30 removes 30.
					amount = Mathf.Min(-amount, inventory.GetCount(name));
					inventory.Remove(name, amount, "HUD adjustment");
				}
				else
				{
					inventory.Add(name, amount, "HUD adjustment", silent: true);
				}
			}
		}
	}

	private void SetCurrency(string name, int amount)
	{
		ItemManager itemManager = ItemManager.Instance;
		SVPlayer player = SVPlayer.Instance;
		if (itemManager != null && player != null)
		{
			SVInventory inventory = player.GetInventory("currency");
			if (inventory != null)
			{
				// For example, a target of 100 while holding 130 gives a delta of -30, which
				// AdjustCurrency turns into a removal of 30.
				int delta = amount - inventory.GetCount(name);
				AdjustCurrency(name, delta);
			}
		}
	}

	private void SetMarketItem(string name, int amount)
	{
		// Brings the granted market item count to the target by removing or adding the difference.
		int delta = amount - InventoryHelper.GrantedMarketItems.GetCount(name);
		if (delta < 0)
		{
			InventoryHelper.GrantedMarketItems.Remove(name, -delta, "DebugMenuManipulation");
		}
		else
		{
			InventoryHelper.GrantedMarketItems.Add(name, delta, "DebugMenuManipulation", silent: false);
		}
	}
}
