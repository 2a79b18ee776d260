using System.Collections.Generic;

/// <summary>
/// The runtime state of one loot table: its drops (the proto's, changed by the game data's loot
/// table changes and by boosts adding random drops), its random seed and how many rolls were used.
/// Roll n (counted from 0) draws from a random sequence made from the seed and n alone, so a peek
/// at a roll gives the same loot as dequeuing it later. Fixed drops always drop; random drops drop
/// when the roll's draw is below their rate, at most one per xor group; hero drops drop for the
/// heroes of the roll. A drop with a maxDoober above 0 stops dropping once it dropped that many
/// times.
/// </summary>
public class LootTable
{
	/// <summary>
	/// The drop that produced the item last yielded by a roll.
	/// </summary>
	public static ProtoFixedLootInfo currentDrop;

	private readonly List<ProtoFixedLootInfo> _fixedDrops = new List<ProtoFixedLootInfo>();

	private readonly List<ProtoRandomLootInfo> _randomDrops = new List<ProtoRandomLootInfo>();

	private readonly List<ProtoHeroLootInfo> _heroDrops = new List<ProtoHeroLootInfo>();

	private readonly Dictionary<string, int> _dooberCounts = new Dictionary<string, int>();

	public LootTable(ProtoLootTable protoTable)
	{
		ProtoTable = protoTable;
		if (protoTable != null)
		{
			if (protoTable.fixedDrops != null)
			{
				_fixedDrops.AddRange(protoTable.fixedDrops);
			}
			if (protoTable.randomDrops != null)
			{
				_randomDrops.AddRange(protoTable.randomDrops);
			}
			if (protoTable.heroDrops != null)
			{
				_heroDrops.AddRange(protoTable.heroDrops);
			}
		}
	}

	public ProtoLootTable ProtoTable { get; private set; }

	public int RandomSeed { get; set; }

	/// <summary>
	/// The number of rolls dequeued.
	/// </summary>
	public int UseCount { get; set; }

	/// <summary>
	/// How many times each capped item dropped.
	/// </summary>
	public Dictionary<string, int> DooberCounts
	{
		get { return _dooberCounts; }
	}

	public void OnGameDidLoad()
	{
	}

	public void ClearDooberCounts()
	{
		_dooberCounts.Clear();
	}

	public void SetDooberCount(ProtoFixedLootInfo drop, int dooberCount)
	{
		_dooberCounts[drop.item] = dooberCount;
	}

	/// <summary>
	/// Replaces the fixed drop of the same item, or adds it.
	/// </summary>
	public void ChangeFixedDrop(ProtoFixedLootInfo drop)
	{
		int index = _fixedDrops.FindIndex(d => d.item == drop.item);
		if (index >= 0)
		{
			_fixedDrops[index] = drop;
		}
		else
		{
			_fixedDrops.Add(drop);
		}
	}

	/// <summary>
	/// Replaces the random drop of the same item, or adds it.
	/// </summary>
	public void ChangeRandomDrop(ProtoRandomLootInfo drop)
	{
		int index = _randomDrops.FindIndex(d => d.item == drop.item);
		if (index >= 0)
		{
			_randomDrops[index] = drop;
		}
		else
		{
			_randomDrops.Add(drop);
		}
	}

	/// <summary>
	/// Replaces the hero drop of the same item and hero, or adds it.
	/// </summary>
	public void ChangeHeroDrop(ProtoHeroLootInfo drop)
	{
		int index = _heroDrops.FindIndex(d => d.item == drop.item && d.hero == drop.hero);
		if (index >= 0)
		{
			_heroDrops[index] = drop;
		}
		else
		{
			_heroDrops.Add(drop);
		}
	}

	public void AddRandomDrop(ProtoRandomLootInfo drop)
	{
		_randomDrops.Add(drop);
	}

	public void RemoveRandomDrop(string itemId)
	{
		_randomDrops.RemoveAll(d => d.item == itemId);
	}

	public void RemoveRandomDrop(ProtoRandomLootInfo drop)
	{
		_randomDrops.Remove(drop);
	}

	/// <summary>
	/// The fixed or random drop of the item (random drops are looked at after fixed ones); with
	/// includeHeroDrops, a hero drop of it when neither has one.
	/// </summary>
	public ProtoFixedLootInfo FindDrop(string itemName, bool includeHeroDrops)
	{
		ProtoFixedLootInfo drop = _fixedDrops.Find(d => d.item == itemName);
		if (drop == null)
		{
			drop = _randomDrops.Find(d => d.item == itemName);
		}
		if (drop == null && includeHeroDrops)
		{
			drop = _heroDrops.Find(d => d.item == itemName);
		}
		return drop;
	}

	public ProtoHeroLootInfo FindHeroDrop(string itemName, string heroId)
	{
		return _heroDrops.Find(d => d.item == itemName && d.hero == heroId);
	}

	/// <summary>
	/// A drop takes part when its filter expression (none: true) holds and its doober cap is not
	/// reached.
	/// </summary>
	public bool FilterDrop(ProtoFixedLootInfo drop, LootArgs args)
	{
		if (drop == null || !drop.filterExpression.EvaluateOrDefault(true))
		{
			return false;
		}
		if (drop.maxDoober > 0)
		{
			int count;
			_dooberCounts.TryGetValue(drop.item, out count);
			if (count >= drop.maxDoober)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The largest amount (with its add amount) among the item's hero drops for the given heroes
	/// (a drop with no hero counts for any).
	/// </summary>
	public int ComputeHeroAmount(string itemName, IEnumerable<string> heroes)
	{
		int amount = 0;
		foreach (ProtoHeroLootInfo drop in _heroDrops)
		{
			if (drop.item == itemName && IsForHeroes(drop, heroes))
			{
				amount = System.Math.Max(amount, drop.GetAmount() + drop.addAmount);
			}
		}
		return amount;
	}

	/// <summary>
	/// The largest drop rate among the item's hero drops for the roll's heroes. dropRateBoost is
	/// what the heroes add over the hero-less rate. firstTime counts a first-time guarantee as a
	/// certain drop; ignoreFilters skips the filters.
	/// </summary>
	public float ComputeHeroDropRate(LootArgs args, string itemName, bool firstTime, bool ignoreFilters, out float dropRateBoost)
	{
		float baseRate = 0f;
		float rate = 0f;
		foreach (ProtoHeroLootInfo drop in _heroDrops)
		{
			if (drop.item != itemName || (!ignoreFilters && !FilterDrop(drop, args)))
			{
				continue;
			}
			float dropRate = (firstTime && drop.firstTimeGuarantee) ? 1f : drop.GetDropRate();
			if (string.IsNullOrEmpty(drop.hero))
			{
				baseRate = System.Math.Max(baseRate, dropRate);
			}
			if (IsForHeroes(drop, args.Heroes))
			{
				rate = System.Math.Max(rate, dropRate);
			}
		}
		dropRateBoost = System.Math.Max(0f, rate - baseRate);
		return rate;
	}

	private static bool IsForHeroes(ProtoHeroLootInfo drop, IEnumerable<string> heroes)
	{
		if (string.IsNullOrEmpty(drop.hero))
		{
			return true;
		}
		if (heroes == null)
		{
			return false;
		}
		foreach (string hero in heroes)
		{
			if (hero == drop.hero)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The loot of the roll args.Dist ahead (1 is the next one), without using it.
	/// </summary>
	public IEnumerable<KeyValuePair<string, int>> PeekRandomRoll(LootArgs args)
	{
		int distance = args.Dist > 0 ? args.Dist : 1;
		return Roll(args, UseCount + distance - 1, false);
	}

	/// <summary>
	/// The loot of the next roll, which is used up; capped drops count what they gave.
	/// </summary>
	public IEnumerable<KeyValuePair<string, int>> DequeueRandomRoll(LootArgs args)
	{
		int rollIndex = UseCount;
		UseCount++;
		return Roll(args, rollIndex, true);
	}

	private IEnumerable<KeyValuePair<string, int>> Roll(LootArgs args, int rollIndex, bool countDoobers)
	{
		List<KeyValuePair<ProtoFixedLootInfo, int>> loot = new List<KeyValuePair<ProtoFixedLootInfo, int>>();
		System.Random random = new System.Random(unchecked(RandomSeed * 7919 + rollIndex));
		foreach (ProtoFixedLootInfo drop in _fixedDrops)
		{
			if (FilterDrop(drop, args))
			{
				loot.Add(new KeyValuePair<ProtoFixedLootInfo, int>(drop, drop.GetAmount()));
			}
		}
		HashSet<string> xorGroupsUsed = new HashSet<string>();
		foreach (ProtoRandomLootInfo drop in _randomDrops)
		{
			// Every random drop takes a draw, dropped or not, so the draws of a roll stay in step.
			double draw = random.NextDouble();
			if (!FilterDrop(drop, args))
			{
				continue;
			}
			if (!string.IsNullOrEmpty(drop.xorGroup) && xorGroupsUsed.Contains(drop.xorGroup))
			{
				continue;
			}
			bool guaranteed = drop.guaranteeWithBigPOISkip && args.POISkip >= 1f;
			if (guaranteed || draw < drop.GetDropRate())
			{
				if (!string.IsNullOrEmpty(drop.xorGroup))
				{
					xorGroupsUsed.Add(drop.xorGroup);
				}
				loot.Add(new KeyValuePair<ProtoFixedLootInfo, int>(drop, drop.GetAmount()));
			}
		}
		foreach (ProtoHeroLootInfo drop in _heroDrops)
		{
			double draw = random.NextDouble();
			if (!FilterDrop(drop, args) || string.IsNullOrEmpty(drop.hero) && args.Heroes == null || !IsForHeroes(drop, args.Heroes))
			{
				continue;
			}
			if (draw < drop.GetDropRate())
			{
				loot.Add(new KeyValuePair<ProtoFixedLootInfo, int>(drop, drop.GetAmount() + drop.addAmount));
			}
		}
		foreach (KeyValuePair<ProtoFixedLootInfo, int> entry in loot)
		{
			if (countDoobers && entry.Key.maxDoober > 0)
			{
				int count;
				_dooberCounts.TryGetValue(entry.Key.item, out count);
				_dooberCounts[entry.Key.item] = count + 1;
			}
			currentDrop = entry.Key;
			yield return new KeyValuePair<string, int>(entry.Key.item, entry.Value);
		}
		currentDrop = null;
	}
}
