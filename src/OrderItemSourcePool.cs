/*
 * Holds item sources keyed by item id and keeps a running entry count and total choose weight, so
 * weighted and uniform random picks need no recount. Builders filter a pool in place, take clones
 * for trial work and draw items from it. Clones and buckets hold the same source object references
 * as the pool they came from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OrderItemSourcePool
{
	public delegate string BucketFunction(ProtoOrderItemSource item);

	public delegate int FilterAdjustFunction(ProtoOrderItemSource item);

	public delegate bool FilterFunction(ProtoOrderItemSource item);

	private int _cachedCount;

	/// <summary>
	/// Sum of runtimeChooseWeight over all entries; every add, remove and AdjustWeight keeps it in
	/// step.
	/// </summary>
	private int _cachedWeight;

	private Dictionary<string, ProtoOrderItemSource> _itemPool = new Dictionary<string, ProtoOrderItemSource>();

	public int Count
	{
		get
		{
			return _cachedCount;
		}
	}

	public void AddItemSource(ProtoOrderItemSource source)
	{
		// Re-evaluates the weight on every public add, Clone included. An existing entry's weight
		// is swapped rather than counted twice.
		source.runtimeChooseWeight = source.chooseWeight.EvaluateOrDefault();
		AddItemSourceWithCurrentWeight(source);
	}

	/// <summary>
	/// Used for buckets, so an entry keeps its current weight instead of being re-evaluated.
	/// </summary>
	private void AddItemSourceWithCurrentWeight(ProtoOrderItemSource source)
	{
		if (_itemPool.ContainsKey(source.itemId))
		{
			_cachedWeight -= _itemPool[source.itemId].runtimeChooseWeight;
		}
		else
		{
			_cachedCount++;
		}
		_cachedWeight += source.runtimeChooseWeight;
		_itemPool[source.itemId] = source;
	}

	/// <summary>
	/// Subtracts without checking membership, so callers pass only sources taken from this pool, as
	/// both filter methods do.
	/// </summary>
	private void RemoveItemSource(ProtoOrderItemSource source)
	{
		_cachedWeight -= source.runtimeChooseWeight;
		_cachedCount--;
		_itemPool.Remove(source.itemId);
	}

	public void AddAllItemSources(ProtoOrderItemSource[] sources)
	{
		if (sources != null)
		{
			for (int i = 0; i < sources.Length; i++)
			{
				AddItemSource(sources[i]);
			}
		}
	}

	public void FilterItems(FilterFunction filter)
	{
		// Copies the values first, because removing from a dictionary while enumerating it throws.
		List<ProtoOrderItemSource> list = new List<ProtoOrderItemSource>(_itemPool.Values);
		for (int i = 0; i < list.Count; i++)
		{
			ProtoOrderItemSource protoOrderItemSource = list[i];
			if (!filter(protoOrderItemSource))
			{
				RemoveItemSource(protoOrderItemSource);
			}
		}
	}

	/// <summary>
	/// The function's result selects the action: 0 removes the source, a positive value becomes its
	/// new weight, and a negative value leaves it as it is.
	/// </summary>
	public void FilterAdjustItems(FilterAdjustFunction filter)
	{
		List<ProtoOrderItemSource> list = new List<ProtoOrderItemSource>(_itemPool.Values);
		for (int i = 0; i < list.Count; i++)
		{
			ProtoOrderItemSource protoOrderItemSource = list[i];
			int adjustedWeight = filter(protoOrderItemSource);
			if (adjustedWeight == 0)
			{
				RemoveItemSource(protoOrderItemSource);
			}
			else if (adjustedWeight > 0)
			{
				AdjustWeight(protoOrderItemSource, adjustedWeight);
			}
		}
	}

	/// <summary>
	/// Groups sources into new pools by the key the function returns, skipping null or empty keys.
	/// </summary>
	public SODictionary<OrderItemSourcePool> GetBucketedSubsets(BucketFunction bucketFilter)
	{
		SODictionary<OrderItemSourcePool> buckets = new SODictionary<OrderItemSourcePool>();
		foreach (ProtoOrderItemSource source in _itemPool.Values)
		{
			string bucket = bucketFilter(source);
			if (!string.IsNullOrEmpty(bucket))
			{
				if (!buckets.ContainsKey(bucket))
				{
					buckets.Add(bucket, new OrderItemSourcePool());
				}
				buckets[bucket].AddItemSourceWithCurrentWeight(source);
			}
		}
		return buckets;
	}

	/// <summary>
	/// Rolls in [0, total weight) and walks the cumulative weights in dictionary order. For
	/// example, weights 2, 5 and 3 with a roll of 6 pass the cumulative sums 2 and 7, so the second
	/// source is returned.
	/// </summary>
	public ProtoOrderItemSource GetRandomWeightedItem()
	{
		ProtoOrderItemSource result = null;
		int roll = UnityEngine.Random.Range(0, _cachedWeight);
		int cumulativeWeight = 0;
		foreach (ProtoOrderItemSource value in _itemPool.Values)
		{
			cumulativeWeight += value.runtimeChooseWeight;
			if (roll < cumulativeWeight)
			{
				result = value;
				break;
			}
		}
		return result;
	}

	public void AdjustWeight(ProtoOrderItemSource source, int newValue)
	{
		_cachedWeight += newValue - source.runtimeChooseWeight;
		source.runtimeChooseWeight = newValue;
	}

	/// <summary>
	/// Ties keep the first source seen; an empty pool returns null.
	/// </summary>
	public ProtoOrderItemSource GetHighestWeightedItem()
	{
		ProtoOrderItemSource protoOrderItemSource = null;
		foreach (ProtoOrderItemSource value in _itemPool.Values)
		{
			if (protoOrderItemSource == null)
			{
				protoOrderItemSource = value;
			}
			if (value.runtimeChooseWeight > protoOrderItemSource.runtimeChooseWeight)
			{
				protoOrderItemSource = value;
			}
		}
		return protoOrderItemSource;
	}

	/// <summary>
	/// Draws a uniform index below the count and steps through the entries until it reaches that
	/// index.
	/// </summary>
	public ProtoOrderItemSource GetRandomItem()
	{
		ProtoOrderItemSource result = null;
		int index = UnityEngine.Random.Range(0, _cachedCount);
		foreach (ProtoOrderItemSource value in _itemPool.Values)
		{
			if (index == 0)
			{
				result = value;
				break;
			}
			index--;
		}
		return result;
	}

	public ProtoOrderItemSource GetItemSource(string itemId)
	{
		return _itemPool[itemId];
	}

	/// <summary>
	/// Each entry goes through AddItemSource, so its weight is re-evaluated into the shared source
	/// object.
	/// </summary>
	public OrderItemSourcePool Clone()
	{
		OrderItemSourcePool orderItemSourcePool = new OrderItemSourcePool();
		foreach (ProtoOrderItemSource value in _itemPool.Values)
		{
			orderItemSourcePool.AddItemSource(value);
		}
		return orderItemSourcePool;
	}
}
