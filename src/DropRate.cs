/*
 * Pairs an item name with a rate. Equals and GetHashCode look only at the item, so two entries for
 * one item with different rates count as equal.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DropRate
{
	public string Item;
	public float Rate;
	
	public DropRate(string item, float rate)
	{
		Item = item;
		Rate = rate;
	}	
	
	public override bool Equals(object other)
	{
		DropRate pair = other as DropRate;
		
		if (pair == null)
			return false;		
		
		return Item.Equals(pair.Item);
		
	}
	
	public override int GetHashCode()
	{
		return Item.GetHashCode();
	}
}

public class DropRateComparer : IComparer<DropRate>
{
	public int Compare(DropRate lPair, DropRate rPair)
	{
		if (lPair == null || rPair == null)
			throw new Exception("Pair is not compatible in DropRateComparer.CompareTo");
		
		// The arguments are swapped so rates sort in descending order, and ties fall back to item
		// name ascending. For example, an entry with rate 0.5 sorts before one with 0.2.
		int comparison = rPair.Rate.CompareTo(lPair.Rate);
		
		if (comparison == 0)		
			comparison = lPair.Item.CompareTo(rPair.Item);
		
		return comparison;
	}
}
