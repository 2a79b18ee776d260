/*
 * Picks items at random in proportion to their weights, with an optional cap on how many times
 * each item may be picked. An entry is available while its max count is negative (unlimited) or
 * its pick count is below the cap. GetRandomEntry and GetNextLightestEntry choose only among
 * available entries, and they increment the count of any capped entry they return. ResetCount
 * makes capped entries available again without removing them.
 */
using UnityEngine;
using Wellezo.Core.Util;
using System.Collections.Generic;

public class WeightedList<T>
{
	private List<Entry> _list = new List<Entry> ();

	/// <summary>
	/// A maxCount below zero means unlimited picks; the pick count starts at zero.
	/// </summary>
	public void Add (T value, float weight, int maxCount = -1)
	{
		Entry entry = new Entry (value, weight, maxCount);
		_list.Add (entry);
	}

	public void Remove (T value)
	{
		// Only the first entry whose value equals the argument is removed.
		int index = _list.FindIndex ((Entry obj) => (obj._value.Equals (value)));
		if (index >= 0) {
			_list.RemoveAt (index);
		}
	}
	
	public bool HasRemainingEntries ()
	{
		bool hasRemainingEntries = false;
		if ((_list != null) && (_list.Count > 0)) {
			int max = _list.Count;
			for (int i = 0; i < max; i++) {			
				Entry listEntry = _list [i];
				if (listEntry._maxCount < 0 || listEntry._count < listEntry._maxCount) {
					hasRemainingEntries = true;
					break;
				}
			}
		}
		return hasRemainingEntries;
	}
	
	public int CalculatePossibleUseCount ()
	{
		int possibleUseCount = 0;
		if ((_list != null) && (_list.Count > 0)) {
			int max = _list.Count;
			for (int i = 0; i < max; i++) {			
				Entry listEntry = _list [i];
				// An unlimited entry sets the total to int.MaxValue at once, discarding any sum
				// built up so far. Otherwise the remaining picks are summed: caps 3 and 2 with
				// counts 1 and 0 give 2 + 2 = 4.
				if (listEntry._maxCount < 0) {
					possibleUseCount = int.MaxValue;
					break;
				}
				possibleUseCount += (listEntry._maxCount - listEntry._count);
			}
		}
		return possibleUseCount;
	}
		
	public void ResetCount ()
	{
		int max = _list.Count;
		for (int i = 0; i < max; i++) {			
			Entry listEntry = _list [i];
			listEntry._count = 0;
		}		
	}
	
	public void Clear ()
	{
		_list.Clear ();		
	}
	
	public T GetRandomEntry ()
	{
		float totalWeight = CalculateTotalWeightOfAvailableEntries ();
		// Unity's float Range includes both ends, so randomWeight lies in [0, total].
		float randomWeight = UnityEngine.Random.Range (0f, totalWeight);
		
		T result = default(T);
		Entry entryMatch = null;
		float partialWeight = 0f;
		int max = _list.Count;
		// Walks the cumulative weights of available entries. With weights 1 and 3 the total is 4,
		// and a roll of 2.5 passes 1 and matches at 4, choosing the second entry. If nothing
		// matches, default(T) is returned.
		for (int i = 0; i < max; i++) {
			Entry entry = _list [i];
			if (entry._maxCount < 0 || entry._count < entry._maxCount) {
				partialWeight += entry._weight;
				if (randomWeight <= partialWeight) {
					entryMatch = entry;
					break;
				}
			}
		}
		if (entryMatch != null) {
			if (entryMatch._maxCount >= 0) {
				entryMatch._count++;			
			}
			result = entryMatch._value;
		}
		
		return result;
	}
	
	private float CalculateTotalWeightOfAvailableEntries ()
	{
		float totalWeightOfAvailableEntries = 0f;
		int max = _list.Count;
		for (int i = 0; i < max; i++) {
			Entry entry = _list [i];
			if (entry._maxCount < 0 || entry._count < entry._maxCount) {
				totalWeightOfAvailableEntries += entry._weight;
			}
		}
		return totalWeightOfAvailableEntries;
	}
	
	public T GetNextLightestEntry ()
	{
		T result = default(T);
		Entry entryMatch = null;
		float chosenweight = float.MaxValue;
		int max = _list.Count;
		for (int i = 0; i < max; i++) {			
			Entry entry = _list [i];
			if (entry._maxCount < 0 || entry._count < entry._maxCount) {	
				// Using <= lets a later entry of equal weight replace an earlier one, so ties go
				// to the last available entry.
				if (entry._weight <= chosenweight) {
					entryMatch = entry;
					chosenweight = entry._weight;
				}
			}
		}
		if (entryMatch != null) {
			if (entryMatch._maxCount >= 0) {
				entryMatch._count++;
			}
			result = entryMatch._value;
		}
		
		return result;
	}
	
	private class Entry
	{
		public T _value;
		public float _weight;
		public int _count;
		public int _maxCount;
		
		public Entry (T value, float weight, int maxCount)
		{
			_value = value;
			_weight = weight;
			_maxCount = maxCount;
		}
	}
}
