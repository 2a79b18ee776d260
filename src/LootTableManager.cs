/*
 * Builds a runtime loot table for every loot table definition in the data store, applies the
 * stored change records once the game has loaded, and turns table rolls into item-to-amount
 * dictionaries. Every roll goes through CommonDooberFunc, which takes a sampler (peek or dequeue),
 * expands entries that name another loot table by rolling that table, and runs plain items through
 * the boost manager's amount and item overrides before OnModifyResults listeners see the totals.
 * The spawn helpers roll first and then hand each entry to UI or world doober creation, with
 * boost-only loot passed to a scheduler callback. The preview queries read the table definitions
 * without rolling. Each table's random seed, use count and doober counts are written to and read
 * from the user blob, and defaults are left out of the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Legacy.Wellezo.Dravalin.ZLocalization;

using UnityEngine;

/// <summary>
/// Registered in Awake as a user blob component, so the game manager calls GetBlobDataToSave and
/// RestoreFromBlobData on it.
/// </summary>
public sealed class LootTableManager : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
	/// <summary>
	/// The dictionary is passed by ref, so a listener may replace the whole dictionary as well as
	/// edit entries, and CommonDooberFunc returns whatever the reference holds afterwards.
	/// </summary>
	public delegate void ModifyResultsDelegate(ref Dictionary<string, int> rewards);

	/// <summary>
	/// Assigned in the constructor and cleared in OnDestroy. PeekRewards and RollRewards call
	/// through it rather than through this.
	/// </summary>
	public static LootTableManager Instance;

	public static bool DebugDropRates;

	private const string kLogGroup = "LootTableManager";

	public const float BOOST_DOOBER_DELAY_SECONDS = 0f;

	/// <summary>
	/// Keyed by loot table id and filled in Start or SetupForSimulation. Enumerating it yields
	/// object values, so loops cast each value back to LootTable.
	/// </summary>
	private SODictionary<LootTable> runtimeTables = new SODictionary<LootTable>();

	/// <summary>
	/// -1 means no player id has been captured yet. GetDefaultRandomSeed captures one on first use,
	/// and the blob round-trips it so default seeds stay the same across sessions.
	/// </summary>
	private long playerIdUsedForSeed = -1L;

	private const int defaultRandomSeed = 0;

	private const int defaultUseCount = 0;

	public static event ItemIdHandler TreasureChestDropped;

	public static event ModifyResultsDelegate OnModifyResults;

	public static event System.Action LootTablesGenerated;

	/// <summary>
	/// Assigning Instance at construction makes it usable before Awake and Start run.
	/// </summary>
	public LootTableManager()
	{
		if (GetType() == typeof(LootTableManager))
		{
			Instance = this;
		}
	}

	/// <summary>
	/// Does nothing when there are no listeners. Otherwise each subscriber runs in turn on the same
	/// reference, so a later listener sees any changes or replacement made by an earlier one.
	/// </summary>
	public static void RaiseModifyResults(ref Dictionary<string, int> rewards)
	{
		if (LootTableManager.OnModifyResults != null)
		{
			LootTableManager.OnModifyResults(ref rewards);
		}
	}

	private static void RaiseLootTablesGenerated()
	{
		if (LootTableManager.LootTablesGenerated != null)
		{
			LootTableManager.LootTablesGenerated();
		}
	}

	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	private void Start()
	{
		// Creates one LootTable per definition here, but change records are only applied later in
		// OnGameDidLoad, after the rest of the game has loaded.
		Dictionary<string, ProtoLootTable> dataByType = PelneVexDatabase.GetDataByType<ProtoLootTable>(true);
		foreach (KeyValuePair<string, ProtoLootTable> item in dataByType)
		{
			runtimeTables.Add(item.Key, new LootTable(item.Value));
		}
		TormeVexNotifications.GameDidLoad += OnGameDidLoad;
	}

	/// <summary>
	/// Unsubscribes first, so the handler runs once per subscription. Tables are notified before
	/// the change records are applied, and LootTablesGenerated is raised only after every record
	/// has been processed.
	/// </summary>
	private void OnGameDidLoad()
	{
		TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
		foreach (KeyValuePair<string, object> runtimeTable in runtimeTables)
		{
			LootTable lootTable = runtimeTable.Value as LootTable;
			lootTable.OnGameDidLoad();
		}
		Dictionary<string, ProtoLootTableChanges> dataByType = PelneVexDatabase.GetDataByType<ProtoLootTableChanges>(true);
		foreach (ProtoLootTableChanges value in dataByType.Values)
		{
			// Change records that name a table with no definition are skipped without error.
			if (!runtimeTables.ContainsKey(value.tableName))
			{
				continue;
			}
			LootTable lootTable = runtimeTables[value.tableName];
			ProtoFixedLootInfo[] fixedDrops = value.fixedDrops;
			// Within a record, fixed drops are changed first, then random drops, then hero drops.
			foreach (ProtoFixedLootInfo drop in fixedDrops)
			{
				lootTable.ChangeFixedDrop(drop);
			}
			ProtoRandomLootInfo[] randomDrops = value.randomDrops;
			foreach (ProtoRandomLootInfo drop2 in randomDrops)
			{
				lootTable.ChangeRandomDrop(drop2);
			}
			ProtoHeroLootInfo[] heroDrops = value.heroDrops;
			foreach (ProtoHeroLootInfo drop3 in heroDrops)
			{
				lootTable.ChangeHeroDrop(drop3);
			}
		}
		RaiseLootTablesGenerated();
	}

	/// <summary>
	/// Builds the tables like Start, then calls OnGameDidLoad directly instead of waiting for the
	/// load notification. Removing the handler there is harmless when it was never subscribed.
	/// </summary>
	public void SetupForSimulation()
	{
		Dictionary<string, ProtoLootTable> dataByType = PelneVexDatabase.GetDataByType<ProtoLootTable>(true);
		foreach (KeyValuePair<string, ProtoLootTable> item in dataByType)
		{
			runtimeTables.Add(item.Key, new LootTable(item.Value));
		}
		OnGameDidLoad();
	}

	/// <summary>
	/// This method and the two RemoveRandomDrop overloads silently do nothing when the table name
	/// is unknown.
	/// </summary>
	public void AddRandomDrop(string lootTableName, ProtoRandomLootInfo drop)
	{
		LootTable value;
		if (runtimeTables.TryGetValue(lootTableName, out value))
		{
			value.AddRandomDrop(drop);
		}
	}

	public void RemoveRandomDrop(string lootTableName, string itemId)
	{
		LootTable value;
		if (runtimeTables.TryGetValue(lootTableName, out value))
		{
			value.RemoveRandomDrop(itemId);
		}
	}

	public void RemoveRandomDrop(string lootTableName, ProtoRandomLootInfo drop)
	{
		LootTable value;
		if (runtimeTables.TryGetValue(lootTableName, out value))
		{
			value.RemoveRandomDrop(drop);
		}
	}

	/// <summary>
	/// Merges each boost's per-item amounts into one dictionary through AddWith, dropping which
	/// boost each amount came from. SpawnDoobersAt uses the result to separate boost loot from base
	/// loot.
	/// </summary>
	public static Dictionary<string, int> GetCombinedBoostLoot(Dictionary<Boost, Dictionary<string, int>> lootBoostAmounts)
	{
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		foreach (KeyValuePair<Boost, Dictionary<string, int>> lootBoostAmount in lootBoostAmounts)
		{
			foreach (KeyValuePair<string, int> item in lootBoostAmount.Value)
			{
				dictionary.AddWith(item.Key, item.Value);
			}
		}
		return dictionary;
	}

	/// <summary>
	/// An unknown table yields a new empty dictionary, and OnModifyResults is not raised in that
	/// case. lootBoostAmounts is optional. When it is given, this method fills it with each boost's
	/// contribution per original item id.
	/// </summary>
	private Dictionary<string, int> CommonDooberFunc(LootArgs args, System.Func<LootTable, IEnumerable<KeyValuePair<string, int>>> sampler, Dictionary<Boost, Dictionary<string, int>> lootBoostAmounts = null)
	{
		if (!runtimeTables.TryGetValue(args.LootTableName, out var value))
		{
			return new Dictionary<string, int>();
		}
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		foreach (KeyValuePair<string, int> item in sampler(value))
		{
			int amount = item.Value;
			// Zero and negative sampled amounts are dropped before any boost can act on them.
			if (amount <= 0)
			{
				continue;
			}
			// An item id that is itself a loot table id is rolled that many times through
			// RollDoobers and merged, with no boost steps. The nested table is dequeued even when
			// the outer call is a peek, and each nested roll raises OnModifyResults on its own
			// result as well.
			ProtoLootTable dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(item.Key);
			if (dataByTypeAndId != null)
			{
				for (int i = 0; i < amount; i++)
				{
					Dictionary<string, int> dictionary2 = RollDoobers(dataByTypeAndId.id, lootBoostAmounts);
					foreach (KeyValuePair<string, int> item2 in dictionary2)
					{
						dictionary.AddWith(item2.Key, item2.Value);
					}
				}
				continue;
			}
			// Left null when the caller did not ask for a boost breakdown, so no per-boost amounts
			// are collected.
			Dictionary<Boost, int> dictionary3 = ((lootBoostAmounts != null) ? new Dictionary<Boost, int>() : null);
			// Reads the static LootTable.currentDrop. If it is a random drop owned by a currently
			// active boost, the whole sampled amount (before Multiple) is attributed to that
			// boost.
			if (LootTable.currentDrop is ProtoRandomLootInfo protoRandomLootInfo && dictionary3 != null && !string.IsNullOrEmpty(protoRandomLootInfo.ownerBoostId))
			{
				Boost activeBoostById = BoostManager.GetActiveBoostById(protoRandomLootInfo.ownerBoostId);
				if (activeBoostById != null)
				{
					dictionary3[activeBoostById] = amount;
				}
			}
			// The amount is first scaled by args.Multiple, then the drop-amount override is
			// applied, then the group multiplier is applied to that result. For example, a sampled
			// 2 with Multiple 3 enters the boosts as 6.
			int boostedAmount = BoostManager.ApplyBoostOverrideBreakdown(args.BoostOverrides, amount * args.Multiple, BoostModifierType.LootTable_DropAmount, dictionary3, args.LootTableName, item.Key);
			boostedAmount = BoostManager.ApplyBoostOverrideBreakdown(args.BoostOverrides, boostedAmount, BoostModifierType.LootTableGroup_DropMultiplier, dictionary3, args.LootTableName, item.Key);
			// The item id itself may be swapped by the hero bonus override and then by the
			// part-drop override. Both steps use the original key as context.
			string boostedItemId = BoostManager.ApplyBoostOverride(args.BoostOverrides, item.Key, BoostModifierType.LootTable_BonusHeroDropRate, args.LootTableName, item.Key, args.Heroes);
			boostedItemId = BoostManager.ApplyBoostOverride(args.BoostOverrides, boostedItemId, BoostModifierType.AsymPartDrop, args.LootTableName, item.Key, args.Heroes);
			// Only positive contributions are copied. A boost's per-item dictionary is created on
			// first use, and amounts are keyed by the original id even when the result is stored
			// under a swapped id.
			if (lootBoostAmounts != null)
			{
				foreach (KeyValuePair<Boost, int> item3 in dictionary3)
				{
					if (item3.Value > 0)
					{
						if (!lootBoostAmounts.TryGetValue(item3.Key, out var boostItemAmounts))
						{
							boostItemAmounts = new Dictionary<string, int>();
							lootBoostAmounts[item3.Key] = boostItemAmounts;
						}
						boostItemAmounts.AddWith(item.Key, item3.Value);
					}
				}
			}

			// Stored under the possibly swapped id, so two sampled items that swap to the same id
			// accumulate together.
			dictionary.AddWith(boostedItemId, boostedAmount);
		}
		RaiseModifyResults(ref dictionary);
		return dictionary;
	}

	public Dictionary<string, int> PeekDoobers(string lootTableId, Dictionary<Boost, Dictionary<string, int>> lootBoostAmounts = null)
	{
		return PeekDoobers(new LootArgs(lootTableId), lootBoostAmounts);
	}

	/// <summary>
	/// Runs the same pipeline as RollDoobers but samples with PeekRandomRoll instead of
	/// DequeueRandomRoll.
	/// </summary>
	public Dictionary<string, int> PeekDoobers(LootArgs args, Dictionary<Boost, Dictionary<string, int>> lootBoostAmounts = null)
	{
		return CommonDooberFunc(args, (LootTable x) => x.PeekRandomRoll(args), lootBoostAmounts);
	}

	public Dictionary<string, int> RollDoobers(string lootTableId, Dictionary<Boost, Dictionary<string, int>> lootBoostAmounts = null)
	{
		return RollDoobers(new LootArgs(lootTableId), lootBoostAmounts);
	}

	/// <summary>
	/// Rolls the table until a roll returns at least one entry, then picks one entry with
	/// UnityEngine.Random.Range, whose upper bound is exclusive, so any index from 0 to Count-1 can
	/// come up.
	/// </summary>
	public KeyValuePair<string, int> RollSingleRandom(string lootTableId)
	{
		int attempts = 0;
		string key = "coin";
		int amount = -1;
		while (amount == -1)
		{
			if (RollDoobers(lootTableId) is Dictionary<string, int> dictionary && dictionary.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, dictionary.Count);
				key = dictionary.Keys.ElementAtOrDefault(index);
				amount = dictionary[key];
			}
			attempts++;
			// After the 21st roll, amount is set to 100 whatever that roll gave. The key stays
			// "coin" unless that roll produced an entry.
			if (attempts > 20)
			{
				amount = 100;
				break;
			}
		}
		return new KeyValuePair<string, int>(key, amount);
	}

	public Dictionary<string, int> RollDoobers(LootArgs args, Dictionary<Boost, Dictionary<string, int>> lootBoostAmounts = null)
	{
		return CommonDooberFunc(args, (LootTable x) => x.DequeueRandomRoll(args), lootBoostAmounts);
	}

	/// <summary>
	/// Rolls once and creates one HarvestDoober per entry. isUILocation chooses between screen and
	/// world coordinates. The roll is returned so the caller can grant it.
	/// </summary>
	public Dictionary<string, int> SpawnHarvestPackageAt(LootArgs args, Vector3 spawnLocation, bool isUILocation)
	{
		Dictionary<string, int> dictionary = RollDoobers(args);
		foreach (KeyValuePair<string, int> item in dictionary)
		{
			if (isUILocation)
			{
				HarvestDoober.Create(item.Key, item.Value, spawnLocation, "HarvestPackage");
			}
			else
			{
				HarvestDoober.CreateForWorldPosition(item.Key, item.Value, spawnLocation, "HarvestPackage");
			}
		}
		return dictionary;
	}

	public TreasureChestController SpawnTreasureChestAt(string lootTableName, Vector3 spawnLocation, Vector3 spawnLocationFrom = default(Vector3))
	{
		// In visit mode this returns before anything is instantiated or rolled.
		if (SVGameManager.VisitMode)
		{
			return null;
		}
		GameObject chestObject = UnityEngine.Object.Instantiate(SVAssetManager.Load<GameObject>("Prefabs/Props/Hope_Chest_01"));
		// The prefab is instantiated before the name check, so an empty name returns null after
		// the chest object already exists.
		if (chestObject == null || string.IsNullOrEmpty(lootTableName))
		{
			return null;
		}
		chestObject.transform.parent = SVEntitiesManager.Instance.transform;
		chestObject.transform.localScale = Vector3.one;
		// Placed at the origin under the entities manager. PopFromLocation sets the real position
		// from spawnLocation.
		chestObject.transform.position = Vector3.zero;
		TreasureChestController component = chestObject.GetComponent<TreasureChestController>();
		if (component == null)
		{
			return null;
		}
		// Listeners are told a chest dropped before its contents are rolled.
		if (LootTableManager.TreasureChestDropped != null)
		{
			LootTableManager.TreasureChestDropped("treasureChest");
		}
		Dictionary<string, int> dictionary = RollDoobers(new LootArgs(lootTableName));
		LootTable value;
		if (runtimeTables.TryGetValue(lootTableName, out value))
		{
			// Only rolled items that match a drop entry in this table go into the chest. The three
			// lists are appended together, so index i refers to the same item in each list.
			foreach (KeyValuePair<string, int> item in dictionary)
			{
				ProtoFixedLootInfo protoFixedLootInfo = null;
				if (value != null)
				{
					protoFixedLootInfo = value.FindDrop(item.Key, false);
				}
				if (protoFixedLootInfo != null)
				{
					component.currencyIds.Add(item.Key);
					component.currencyAmounts.Add(item.Value);
					component.dooberAmounts.Add(protoFixedLootInfo.dooberAmount);
				}
			}
		}
		component.PopFromLocation(spawnLocation, spawnLocationFrom);
		return component;
	}

	public List<BaseReward> PeekRewards(string lootTableId, Dictionary<Boost, Dictionary<string, int>> bonuses = null)
	{
		// Rejects nothing itself: ids that CreateRewardFromProtoId cannot map return null and are
		// skipped, so the list can be shorter than the dictionary.
		Dictionary<string, int> dictionary = Instance.PeekDoobers(lootTableId, bonuses);
		List<BaseReward> list = new List<BaseReward>(dictionary.Count);
		foreach (KeyValuePair<string, int> item in dictionary)
		{
			BaseReward baseReward = BaseReward.CreateRewardFromProtoId(item.Key);
			if (baseReward != null)
			{
				baseReward.Quantity = item.Value;
				list.Add(baseReward);
			}
		}
		return list;
	}

	public List<BaseReward> RollRewards(string lootTableId, Dictionary<Boost, Dictionary<string, int>> bonuses = null)
	{
		// Same conversion as PeekRewards, but the roll is consumed through RollDoobers.
		Dictionary<string, int> dictionary = Instance.RollDoobers(lootTableId, bonuses);
		List<BaseReward> list = new List<BaseReward>(dictionary.Count);
		foreach (KeyValuePair<string, int> item in dictionary)
		{
			BaseReward baseReward = BaseReward.CreateRewardFromProtoId(item.Key);
			if (baseReward != null)
			{
				baseReward.Quantity = item.Value;
				list.Add(baseReward);
			}
		}
		return list;
	}

	/// <summary>
	/// Converts any item-to-amount dictionary with the same rule: unmappable ids are dropped.
	/// </summary>
	public List<BaseReward> BuildRewardsFromDictionary(Dictionary<string, int> dict)
	{
		List<BaseReward> list = new List<BaseReward>(dict.Count);
		foreach (KeyValuePair<string, int> item in dict)
		{
			BaseReward baseReward = BaseReward.CreateRewardFromProtoId(item.Key);
			if (baseReward != null)
			{
				baseReward.Quantity = item.Value;
				list.Add(baseReward);
			}
		}
		return list;
	}

	public Dictionary<string, int> SpawnDoobersAt(LootArgs args, Vector3 spawnLocation, float uiOffset = 0f, Dictionary<string, int> bonuses = null, bool grantImmediate = false, string boostTargetId = null)
	{
		LootTable value;
		// A fresh breakdown dictionary is passed into the roll so that every boost's share of each
		// item can be subtracted from the base spray below.
		Dictionary<Boost, Dictionary<string, int>> dictionary = new Dictionary<Boost, Dictionary<string, int>>();
		Dictionary<string, int> dictionary2 = RollDoobers(args, dictionary);
		// When a boost target is given, the Doobers override may change the rolled amounts and add
		// to the same breakdown.
		if (boostTargetId != null)
		{
			Dictionary<string, int> dictionary3 = new Dictionary<string, int>(dictionary2);
			dictionary2 = (Dictionary<string, int>)BoostManager.ApplyBoostOverrideBreakdown(dictionary2, BoostModifierType.Doobers, dictionary, boostTargetId);
		}
		Dictionary<string, int> combinedBoostLoot = GetCombinedBoostLoot(dictionary);
		int index = 0;
		if (runtimeTables.TryGetValue(args.LootTableName, out value))
		{
			foreach (KeyValuePair<string, int> resource in dictionary2)
			{
				int packageAmount = 0;
				bool allowMaxOverflow = false;
				ProtoFixedLootInfo protoFixedLootInfo = null;
				if (value != null)
				{
					protoFixedLootInfo = value.FindDrop(resource.Key, false);
					if (protoFixedLootInfo != null)
					{
						packageAmount = protoFixedLootInfo.dooberAmount;
						allowMaxOverflow = protoFixedLootInfo.allowMaxOverflow;
					}
				}
				// Only the base share is sprayed now. For example, 7 gems with a 2-gem boost share
				// and a doober amount of 3 sprays 5 gems. The stagger index then advances by
				// ceil(7/3) = 3 plus 1, using the full rolled value rather than the sprayed one.
				int doobersToSpray = resource.Value;
				if (combinedBoostLoot.ContainsKey(resource.Key))
				{
					doobersToSpray -= combinedBoostLoot[resource.Key];
				}
				// Items that came entirely from boosts are skipped here and appear only in the
				// scheduled callback.
				if (doobersToSpray <= 0)
				{
					continue;
				}
				if (packageAmount > 0)
				{
					SVUIManager.Instance.SprayDoobersForResource(resource.Key, doobersToSpray, packageAmount, spawnLocation, uiOffset, grantImmediate, index, allowMaxOverflow);
					index += Mathf.CeilToInt((float)resource.Value / (float)packageAmount);
				}
				else
				{
					SVUIManager.Instance.CreateDooberForResource(resource.Key, doobersToSpray, spawnLocation, uiOffset, grantImmediate, index);
				}
				index++;
			}
		}
		// Extra bonuses from the caller join the boost loot, so they are spawned together with it
		// in the callback, not with the base doobers.
		if (bonuses != null)
		{
			Boost key = new Boost();
			foreach (KeyValuePair<string, int> bonuse in bonuses)
			{
				combinedBoostLoot.AddWith(bonuse.Key, bonuse.Value);
			}
		}
		Scheduler scheduler = SchedulerManager.Instance.Scheduler();

		// Boost loot is created from a scheduler callback with a relative delay of 0 instead of
		// inline. The stagger index restarts at 0, and value is the table captured above, which is
		// null if the lookup failed.
		scheduler.OneTimeCallbackRelative(0L, () =>
		{
			index = 0;
			foreach (KeyValuePair<string, int> item2 in combinedBoostLoot)
			{
				int packageAmount = 0;
				bool allowMaxOverflow2 = false;
				ProtoFixedLootInfo protoFixedLootInfo2 = null;
				if (value != null)
				{
					protoFixedLootInfo2 = value.FindDrop(item2.Key, false);
					if (protoFixedLootInfo2 != null)
					{
						packageAmount = protoFixedLootInfo2.dooberAmount;
						allowMaxOverflow2 = protoFixedLootInfo2.allowMaxOverflow;
					}
				}
				int amount = item2.Value;
				string overrideProtoToKeyOn = null;
				if (packageAmount > 0)
				{
					SVUIManager.Instance.SprayDoobersForResource(item2.Key, amount, packageAmount, spawnLocation, uiOffset, index, allowMaxOverflow2);
					index += Mathf.CeilToInt((float)item2.Value / (float)packageAmount);
				}
				else
				{
					SVUIManager.Instance.CreateDooberForResource(item2.Key, amount, spawnLocation, uiOffset, index, true, overrideProtoToKeyOn);
				}
				index++;
			}
		});
		// Returns the full roll, including boost and target-override shares, even though part of
		// it is spawned later by the callback.
		return dictionary2;
	}

	public Dictionary<string, int> SpawnDoobersAt(string lootTableName, int packSize, Vector3 spawnLocation, float uiOffset)
	{
		return SpawnDoobersAtWithImmediateOption(lootTableName, packSize, spawnLocation, uiOffset, false);
	}

	/// <summary>
	/// Ignores the table's own doober amounts and packs every resource by packSize. The stagger
	/// index advances by the number of packages, so 10 units with packSize 4 advance it by 3.
	/// </summary>
	public Dictionary<string, int> SpawnDoobersAtWithImmediateOption(string lootTableName, int packSize, Vector3 spawnLocation, float uiOffset, bool isImmediate)
	{
		LootArgs args = new LootArgs(lootTableName);
		Dictionary<string, int> dictionary = RollDoobers(args);
		int staggerIndex = 0;
		foreach (KeyValuePair<string, int> resource in dictionary)
		{
			SVUIManager.Instance.SprayDoobersForResource(resource.Key, resource.Value, packSize, spawnLocation, uiOffset, isImmediate, staggerIndex);
			staggerIndex += Mathf.CeilToInt((float)resource.Value / (float)packSize);
		}
		return dictionary;
	}

	/// <summary>
	/// Unlike the roll methods, throws on an unknown table. It lists every drop that is shown in
	/// the UI and passes FilterDrop, using GetAmount and the same two boost steps as a roll,
	/// without sampling. lootBoostAmounts receives each boost's share per item.
	/// </summary>
	public Dictionary<string, int> GetPotentialRewards(LootArgs args, Dictionary<Boost, Dictionary<string, int>> lootBoostAmounts = null)
	{
		if (!runtimeTables.TryGetValue(args.LootTableName, out var value))
		{
			throw new KeyNotFoundException("Loot table not found: " + args.LootTableName);
		}
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		ProtoFixedLootInfo[] fixedDrops = value.ProtoTable.fixedDrops;
		foreach (ProtoFixedLootInfo protoFixedLootInfo in fixedDrops)
		{
			// For fixed drops, the first entry per item wins and only positive amounts are stored.
			if (!dictionary.ContainsKey(protoFixedLootInfo.item) && protoFixedLootInfo.showInUI && value.FilterDrop(protoFixedLootInfo, args))
			{
				Dictionary<Boost, int> dictionary2 = new Dictionary<Boost, int>();
				int fixedAmount = BoostManager.ApplyBoostOverrideBreakdown(args.BoostOverrides, protoFixedLootInfo.GetAmount(), BoostModifierType.LootTable_DropAmount, dictionary2, args.LootTableName, protoFixedLootInfo.item);
				fixedAmount = BoostManager.ApplyBoostOverrideBreakdown(args.BoostOverrides, fixedAmount, BoostModifierType.LootTableGroup_DropMultiplier, dictionary2, args.LootTableName, protoFixedLootInfo.item);
				if (lootBoostAmounts != null)
				{
					foreach (KeyValuePair<Boost, int> item in dictionary2)
					{
						if (!lootBoostAmounts.TryGetValue(item.Key, out var boostItemAmounts))
						{
							boostItemAmounts = new Dictionary<string, int>();
							lootBoostAmounts[item.Key] = boostItemAmounts;
						}
						boostItemAmounts.AddWith(protoFixedLootInfo.item, item.Value);
					}
				}
				if (fixedAmount > 0)
				{
					dictionary.Add(protoFixedLootInfo.item, fixedAmount);
				}
			}
		}
		ProtoRandomLootInfo[] randomDrops = value.ProtoTable.randomDrops;
		foreach (ProtoRandomLootInfo protoRandomLootInfo in randomDrops)
		{
			if (protoRandomLootInfo.showInUI && value.FilterDrop(protoRandomLootInfo, args))
			{
				Dictionary<Boost, int> dictionary3 = new Dictionary<Boost, int>();
				if (!string.IsNullOrEmpty(protoRandomLootInfo.ownerBoostId))
				{
					Boost activeBoostById = BoostManager.GetActiveBoostById(protoRandomLootInfo.ownerBoostId);
					if (activeBoostById != null)
					{
						dictionary3[activeBoostById] = protoRandomLootInfo.GetAmount();
					}
				}
				int randomAmount = BoostManager.ApplyBoostOverrideBreakdown(args.BoostOverrides, protoRandomLootInfo.GetAmount(), BoostModifierType.LootTable_DropAmount, dictionary3, args.LootTableName, protoRandomLootInfo.item);
				randomAmount = BoostManager.ApplyBoostOverrideBreakdown(args.BoostOverrides, randomAmount, BoostModifierType.LootTableGroup_DropMultiplier, dictionary3, args.LootTableName, protoRandomLootInfo.item);
				if (lootBoostAmounts != null)
				{
					foreach (KeyValuePair<Boost, int> item2 in dictionary3)
					{
						if (!lootBoostAmounts.TryGetValue(item2.Key, out var boostItemAmounts))
						{
							boostItemAmounts = new Dictionary<string, int>();
							lootBoostAmounts[item2.Key] = boostItemAmounts;
						}
						boostItemAmounts.AddWith(protoRandomLootInfo.item, item2.Value);
					}
				}
				// Random drops add to an existing entry even when their amount is zero or
				// negative. A new entry is created only for a positive amount.
				if (dictionary.ContainsKey(protoRandomLootInfo.item))
				{
					dictionary[protoRandomLootInfo.item] += randomAmount;
				}
				else if (randomAmount > 0)
				{
					dictionary.Add(protoRandomLootInfo.item, randomAmount);
				}
			}
		}
		ProtoHeroLootInfo[] heroDrops = value.ProtoTable.heroDrops;
		foreach (ProtoHeroLootInfo protoHeroLootInfo in heroDrops)
		{
			// Hero drops are skipped when the item is already listed, and are stored even when the
			// boosted amount is zero.
			if (!dictionary.ContainsKey(protoHeroLootInfo.item) && protoHeroLootInfo.showInUI && value.FilterDrop(protoHeroLootInfo, args))
			{
				Dictionary<Boost, int> dictionary4 = new Dictionary<Boost, int>();
				int heroAmount = BoostManager.ApplyBoostOverrideBreakdown(args.BoostOverrides, protoHeroLootInfo.GetAmount(), BoostModifierType.LootTable_DropAmount, dictionary4, args.LootTableName, protoHeroLootInfo.item);
				heroAmount = BoostManager.ApplyBoostOverrideBreakdown(args.BoostOverrides, heroAmount, BoostModifierType.LootTableGroup_DropMultiplier, dictionary4, args.LootTableName, protoHeroLootInfo.item);
				if (lootBoostAmounts != null)
				{
					foreach (KeyValuePair<Boost, int> item3 in dictionary4)
					{
						if (!lootBoostAmounts.TryGetValue(item3.Key, out var boostItemAmounts))
						{
							boostItemAmounts = new Dictionary<string, int>();
							lootBoostAmounts[item3.Key] = boostItemAmounts;
						}
						boostItemAmounts.AddWith(protoHeroLootInfo.item, item3.Value);
					}
				}
				dictionary.Add(protoHeroLootInfo.item, heroAmount);
			}
		}
		// Entries whose key is a loot table id are expanded recursively value times and then
		// replaced by the expanded totals. The nested calls build LootArgs from the id alone, so
		// the outer args' overrides and heroes do not reach them, while lootBoostAmounts is
		// shared.
		List<string> list = new List<string>();
		Dictionary<string, int> dictionary5 = new Dictionary<string, int>();
		foreach (KeyValuePair<string, int> reward in dictionary)
		{
			ProtoLootTable dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(reward.Key);
			if (dataByTypeAndId != null)
			{
				for (int k = 0; k < reward.Value; k++)
				{
					Dictionary<string, int> potentialRewards = GetPotentialRewards(new LootArgs(dataByTypeAndId.id), lootBoostAmounts);
					foreach (KeyValuePair<string, int> item5 in potentialRewards)
					{
						dictionary5.AddWith(item5.Key, item5.Value);
					}
				}
				list.Add(reward.Key);
			}
		}
		foreach (string nestedTableId in list)
		{
			dictionary.Remove(nestedTableId);
		}
		dictionary.AddWith(dictionary5);
		return dictionary;
	}

	/// <summary>
	/// Throws on an unknown table. A missing item is logged and then treated as 0 before the two
	/// boost overrides are applied.
	/// </summary>
	public int GetPotentialAmount(LootArgs args, string itemName)
	{
		if (!runtimeTables.TryGetValue(args.LootTableName, out var value))
		{
			throw new KeyNotFoundException("Loot table not found: " + args.LootTableName);
		}
		int potentialAmount = 0;
		ProtoFixedLootInfo protoFixedLootInfo = value.FindDrop(itemName, true);
		if (protoFixedLootInfo != null)
		{
			if (protoFixedLootInfo is ProtoHeroLootInfo)
			{
				// With explicit heroes, the table computes the amount. Otherwise the smallest
				// positive amount among the explore heroes' matching drops is used, so amounts 4,
				// 0 and 2 give 2.
				if (args.Heroes != null && args.Heroes.Count() > 0)
				{
					potentialAmount = value.ComputeHeroAmount(itemName, args.Heroes);
				}
				else
				{
					HashSet<string> exploreHeroes = HeroManager.Instance.ExploreHeroes;
					foreach (string heroId in exploreHeroes)
					{
						if (value.FindHeroDrop(itemName, heroId) is ProtoHeroLootInfo protoHeroLootInfo)
						{
							int amount = protoHeroLootInfo.GetAmount();
							if (amount > 0)
							{
								if (potentialAmount > 0)
								{
									potentialAmount = Mathf.Min(potentialAmount, amount);
								}
								else
								{
									potentialAmount = amount;
								}
							}
						}
					}
				}
			}
			else
			{
				potentialAmount = protoFixedLootInfo.GetAmount();
			}
		}
		else
		{
			string logMessage = "LootTableManager.GetPotentialAmount table=" + args.LootTableName + " itemName=" + itemName + " NOT FOUND";
			SVDebugLog.SplunkLog(logMessage, string.Empty, string.Empty);
		}
		potentialAmount = BoostManager.ApplyBoostOverride(args.BoostOverrides, potentialAmount, BoostModifierType.LootTable_DropAmount, args.LootTableName, itemName);
		potentialAmount = BoostManager.ApplyBoostOverride(args.BoostOverrides, potentialAmount, BoostModifierType.LootTableGroup_DropMultiplier, args.LootTableName, itemName);
		return potentialAmount;
	}

	public float GetDropRateRequired(LootArgs args, string itemName)
	{
		float dropRateBoost;
		return GetDropRateRequired(args, itemName, out dropRateBoost);
	}

	/// <summary>
	/// Throws on an unknown table. dropRateBoost stays 0 unless the item is a hero drop, whose
	/// computed rate also supplies the boost.
	/// </summary>
	public float GetDropRateRequired(LootArgs args, string itemName, out float dropRateBoost)
	{
		if (!runtimeTables.TryGetValue(args.LootTableName, out var value))
		{
			throw new KeyNotFoundException("Loot table not found: " + args.LootTableName);
		}
		dropRateBoost = 0f;
		ProtoFixedLootInfo protoFixedLootInfo = value.FindDrop(itemName, true);
		if (protoFixedLootInfo != null)
		{
			// The hero check comes first, so a hero drop gets the computed rate rather than a
			// plain random rate. A found drop of neither kind counts as guaranteed (1), and a
			// missing item gives 0.
			if (protoFixedLootInfo is ProtoHeroLootInfo)
			{
				return value.ComputeHeroDropRate(args, itemName, false, false, out dropRateBoost);
			}
			if (protoFixedLootInfo is ProtoRandomLootInfo)
			{
				return (protoFixedLootInfo as ProtoRandomLootInfo).GetDropRate();
			}
			return 1f;
		}
		return 0f;
	}

	/// <summary>
	/// With a null or empty hero list this returns false before the table lookup, so an unknown
	/// table throws only when heroes are given.
	/// </summary>
	public bool IsAffectedByHeroes(string lootTableName, string itemName, IEnumerable<string> heroes)
	{
		if (heroes == null || heroes.Count() == 0)
		{
			return false;
		}
		if (!runtimeTables.TryGetValue(lootTableName, out var value))
		{
			throw new KeyNotFoundException("Loot table not found: " + lootTableName);
		}
		ProtoHeroLootInfo[] heroDrops = value.ProtoTable.heroDrops;
		foreach (ProtoHeroLootInfo protoHeroLootInfo in heroDrops)
		{
			// FilterDrop gets a default LootArgs here. An entry with an empty-string hero matches
			// any hero set.
			if (protoHeroLootInfo.item == itemName && value.FilterDrop(protoHeroLootInfo, default(LootArgs)) && (protoHeroLootInfo.hero == string.Empty || heroes.Contains(protoHeroLootInfo.hero)))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True only for an item found as a hero drop that has no hero-agnostic entry (hero null or
	/// empty) with a positive drop rate.
	/// </summary>
	public bool IsEasterEgg(string lootTableName, string itemName)
	{
		bool result = false;
		if (!runtimeTables.TryGetValue(lootTableName, out var value))
		{
			throw new KeyNotFoundException("Loot table not found: " + lootTableName);
		}
		if (value.FindDrop(itemName, true) is ProtoHeroLootInfo)
		{
			result = true;
			ProtoHeroLootInfo[] heroDrops = value.ProtoTable.heroDrops;
			foreach (ProtoHeroLootInfo protoHeroLootInfo in heroDrops)
			{
				if (protoHeroLootInfo.item == itemName && string.IsNullOrEmpty(protoHeroLootInfo.hero) && protoHeroLootInfo.GetDropRate() > 0f)
				{
					result = false;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Thresholds: 1 or more is Guaranteed, above 0.66 is Common, above 0.33 is SomeChance, and
	/// everything else is Rare. So 0.66 exactly counts as SomeChance and 0.2 as Rare. The key is
	/// then localized in the App group.
	/// </summary>
	public string GetRarity(string itemId, float dropRate, out Color c)
	{
		string result;
		if (dropRate >= 1f)
		{
			c = Color.green;
			result = "Guaranteed";
		}
		else if (dropRate > 0.66f)
		{
			c = Color.green;
			result = "Common";
		}
		else if (dropRate > 0.33f)
		{
			c = Color.yellow;
			result = "SomeChance";
		}
		else
		{
			c = Color.red;
			result = "Rare";
		}
		result = ZLoc.T("App", result);
		return result;
	}

	/// <summary>
	/// The boost fraction becomes a whole percentage rounded down, so 0.257 shows as 25, passed as
	/// the bonusPct parameter.
	/// </summary>
	public string GetBonus(float dropRateBoost)
	{
		string arg = string.Empty + Math.Floor(dropRateBoost * 100f);
		return ZLoc.T2("App", "Bonus", "bonusPct", arg);
	}

	/// <summary>
	/// 0 for a table with no random drops. Otherwise the player id modulo the number of random
	/// drops, so id 1234567 with 5 drops gives 2. The player id is captured on the first such call.
	/// </summary>
	private int GetDefaultRandomSeed(LootTable table)
	{
		int seed = 0;
		if (table != null && table.ProtoTable != null && table.ProtoTable.randomDrops != null && table.ProtoTable.randomDrops.Length > 0)
		{
			if (playerIdUsedForSeed < 0)
			{
				playerIdUsedForSeed = SVGameManager.PlayerID;
			}
			seed = (int)(playerIdUsedForSeed % table.ProtoTable.randomDrops.Length);
		}
		return seed;
	}

	/// <summary>
	/// The captured player id is stored beside the table entries in the same top-level dictionary.
	/// A table is written only when its seed, use count or doober counts differ from the defaults,
	/// and then only the differing fields are written.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
		blobSaveDictionary.Add("rpid", playerIdUsedForSeed);
		foreach (KeyValuePair<string, object> runtimeTable in runtimeTables)
		{
			LootTable lootTable = runtimeTable.Value as LootTable;
			int defaultRandomSeed = GetDefaultRandomSeed(lootTable);
			if (lootTable.RandomSeed == defaultRandomSeed && lootTable.UseCount == 0 && lootTable.DooberCounts.Count <= 0)
			{
				continue;
			}
			BlobSaveDictionary blobSaveDictionary2 = new BlobSaveDictionary();
			blobSaveDictionary.Add(runtimeTable.Key, blobSaveDictionary2);
			if (lootTable.RandomSeed != defaultRandomSeed)
			{
				blobSaveDictionary2.Add("rs", lootTable.RandomSeed);
			}
			if (lootTable.UseCount != 0)
			{
				blobSaveDictionary2.Add("uc", lootTable.UseCount);
			}
			if (lootTable.DooberCounts.Count > 0)
			{
				BlobSaveDictionary blobSaveDictionary3 = new BlobSaveDictionary();
				blobSaveDictionary2.Add("dc", blobSaveDictionary3);
				foreach (KeyValuePair<string, int> dooberCount in lootTable.DooberCounts)
				{
					blobSaveDictionary3.Add(dooberCount.Key, dooberCount.Value);
				}
			}
		}
		return blobSaveDictionary;
	}

	/// <summary>
	/// The player id is restored first, so the default seeds computed below use the saved id. Every
	/// table is reset to defaults before the saved entries are applied, so tables missing from the
	/// blob end up at their defaults.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> ht)
	{
		playerIdUsedForSeed = ht.GetOrDefault("rpid", -1L);
		foreach (KeyValuePair<string, object> runtimeTable2 in runtimeTables)
		{
			LootTable lootTable = runtimeTable2.Value as LootTable;
			lootTable.RandomSeed = GetDefaultRandomSeed(lootTable);
			lootTable.UseCount = 0;
			lootTable.ClearDooberCounts();
		}
		foreach (KeyValuePair<string, object> item in ht)
		{
			string key = item.Key;
			Dictionary<string, object> ht2 = item.Value as Dictionary<string, object>;
			LootTable value;
			// Keys that are not table ids, including the player id entry, find no table and are
			// skipped.
			runtimeTables.TryGetValue(key, out value);
			if (value == null)
			{
				continue;
			}
			value.RandomSeed = ht2.GetOrDefault("rs", GetDefaultRandomSeed(value));
			value.UseCount = ht2.GetOrDefault("uc", 0);
			value.ClearDooberCounts();
			Dictionary<string, object> dictionary = ht2.GetDictionary("dc");
			if (dictionary != null)
			{
				foreach (KeyValuePair<string, object> item2 in dictionary)
				{
					string key2 = item2.Key;
					// Convert.ToInt32 accepts whatever numeric type the deserializer produced.
					// Counts for items that are no longer drops in the table are discarded.
					int dooberCount = Convert.ToInt32(item2.Value);
					ProtoFixedLootInfo protoFixedLootInfo = value.FindDrop(key2, false);
					if (protoFixedLootInfo != null)
					{
						value.SetDooberCount(protoFixedLootInfo, dooberCount);
					}
				}
			}
		}
	}
}
