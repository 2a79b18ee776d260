/*
 * Tracks market items held as granted stock on top of the base inventory, and records which of
 * them have been spent. Adding stock sets the matching market record's isGranted flag. Removing
 * the last unit clears it and records the item as used, as does a completed buy of an item that
 * cannot be sold. An entity sell event gives one used unit back. The used list is saved with the
 * base data, and restore sets the granted flags again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class GrantedMarketItemInventory : SVInventory
{
	/// <summary>
	/// Ids of spent granted items. An id can appear several times, once per use, and each sell
	/// event returns only one entry.
	/// </summary>
	List<string> _usedItems = new List<string>(0);

	void Start()
	{
		TormeVexNotifications.EntitySell += OnEntitySell;
		SVGameNotifications.MarketBuyComplete += OnMarketBuyComplete;
	}

	void OnDestroy()
	{
		TormeVexNotifications.EntitySell -= OnEntitySell;
		SVGameNotifications.MarketBuyComplete -= OnMarketBuyComplete;
	}

	public override BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary d = base.GetBlobDataToSave();
		if (_usedItems.Count != 0)
		{
			// Written only when non-empty. A save with no used items has no usedItems key, so
			// restoring it keeps the current list.
			d.Add("usedItems", new BlobSaveList(_usedItems.GetEnumerator(), true));
		}

		return d;
	}

	public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		base.RestoreFromBlobData(membersAndValues);
		if (membersAndValues.ContainsKey("usedItems"))
		{
			_usedItems = membersAndValues.GetList<string>("usedItems");
		}

		//Make sure all items have isGranted set since isGranted is read-only in Proto
		foreach (var item in _inventory)
		{
			var vgood = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(item.Key);
			if (vgood != null)
			{
				vgood.isGranted = true;
			}
		}
	}

	public void ResetUsedItems(string itemName)
	{
		var size = _usedItems.Count;
		// Removes every entry equal to itemName. After a removal both i and size step back, so the
		// entry that shifted into slot i is checked too.
		for (int i = 0; i < size; ++i)
		{
			if (_usedItems[i] == itemName)
			{
				_usedItems.RemoveAt(i);
				--i;
				--size;
			}
		}
	}

	protected override void AddSilently(string itemName, int amount, bool allowMaxOverflow = false)
	{
		// The overflow flag is always passed on as false, whatever the caller asked for.
		base.AddSilently(itemName, amount, false);
		var vgood = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemName);
		if (vgood != null)
		{
			vgood.isGranted = true;
		}
	}

	protected override void RemoveSilently(string itemName, int amount)
	{
		base.RemoveSilently(itemName, amount);
		// A partial removal leaves the granted flag and the used list as they are. Only the last
		// unit's removal changes them.
		if (GetCount(itemName) > 0)
		{
			return;
		}
		var vgood = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemName);
		if (vgood != null)
		{
			vgood.isGranted = false;
			_usedItems.Add(itemName);
		}
	}

	void OnMarketBuyComplete(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted, bool wasStored)
	{
		// Granted buys that were not stored stop here. Non-granted buys, and granted buys that
		// were stored, go on to the checks below.
		if (isGranted && !wasStored)
		{
			return;
		}

		if (buyableItem == null)
		{
			return;
		}

		// Assumption: if the item cannot be sold, it is granted or charity item and thus can be used to buy
		if (buyableItem.sellPrice != -1)
		{
			return;
		}
		
		// Reached only when sellPrice is -1, the value treated as not sellable.
		_usedItems.Add(itemId);
	}

	void OnEntitySell(string itemId)
	{
		// There is a case where Sell is only delayed instead of destroyed, accessing these variables after will cause a crash.
		if (this == null)
		{
			return;
		}

		var size = _usedItems.Count;
		for (int i = 0; i < size; ++i)
		{
			if (_usedItems[i] != itemId)
			{
				continue;
			}

			_usedItems.RemoveAt(i);
			// Only the first match is removed. One unit is re-added through the override, which
			// sets the granted flag again.
			AddSilently(itemId, 1);
			break;
		}
	}

	public bool IsItemUsed(string itemName)
	{
		return _usedItems.Contains(itemName);
	}

	/**************************
	 *	Proto Expression
	**************************/

	[ProtoExpressionMethodTableSetup]
	private static void ProtoExpressionInit()
	{
		ProtoExpression.RegisterFunction("isGranted", "itemId", isGranted);
		ProtoExpression.RegisterFunction("isGrantedItemUsed", "itemId", isGrantedItemUsed);
	}

	private static bool isGranted(IProtoMarketItem marketItem)
	{
		return marketItem.isGranted;
	}

	public static object isGranted(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isGranted", args, "itemId");
		var vgood = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>((string)args[0]);
		if (vgood != null)
		{
			return isGranted(vgood);
		}
		// Unknown ids evaluate to false instead of failing.
		return false;
	}

	public static object isGrantedItemUsed(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isGrantedItemUsed", args, "itemId");
		// Reads the used list of the instance held by InventoryHelper, not of any particular
		// object.
		return InventoryHelper.GrantedMarketItems.IsItemUsed((string)args[0]);
	}
}
