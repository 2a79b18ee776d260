using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Looks up inventory items, prices them in premium currency, and keeps the market's flash sales
/// and the market items the player has already seen (in the user blob).
/// </summary>
public sealed class ItemManager : MonoBehaviour, IUserBlobCallbacks2
{
	const string kSeenItemsKey = "seen";

	/// <summary>
	/// One market item on sale: the percent taken off its costs until the end time.
	/// </summary>
	public class MarketItemFlashSale
	{
		public IProtoMarketItem item;
		public int percentOff;
		public long endTime;
	}

	public delegate void RefreshMarketFlashSalesHandler(bool success);

	public static ItemManager Instance { get; private set; }

	/// <summary>
	/// Raised when the flash sales were refreshed.
	/// </summary>
	public static event RefreshMarketFlashSalesHandler RefreshMarketFlashSales;

	readonly Dictionary<string, MarketItemFlashSale> _flashSales = new Dictionary<string, MarketItemFlashSale>();
	readonly HashSet<string> _seenItemIds = new HashSet<string>();
	readonly List<string> _newlyUnlocked = new List<string>();

	public void Awake()
	{
		Instance = this;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public ProtoInventoryItem GetItem(string itemId)
	{
		return string.IsNullOrEmpty(itemId) ? null : PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
	}

	/// <summary>
	/// The premium currency that buys the given amount of the item outright; 0 for an unknown item.
	/// </summary>
	public int GetItemCost(string itemId, int amount)
	{
		ProtoInventoryItem item = GetItem(itemId);
		if (item == null || amount <= 0)
		{
			return 0;
		}
		return item.hardCashPrice * amount;
	}

	/// <summary>
	/// The ids of the items made at the given building, or at the group it belongs to.
	/// </summary>
	public List<string> GetItemsByLocationOrLocationGroup(string locationId)
	{
		List<string> items = new List<string>();
		Dictionary<string, ProtoInventoryItem> all = PelneVexDatabase.GetDataByType<ProtoInventoryItem>();
		if (all == null || string.IsNullOrEmpty(locationId))
		{
			return items;
		}
		foreach (KeyValuePair<string, ProtoInventoryItem> pair in all)
		{
			ProtoInventoryItem item = pair.Value;
			if (item.millSource == locationId || item.source1 == locationId || item.source2 == locationId || item.source3 == locationId)
			{
				items.Add(pair.Key);
			}
		}
		return items;
	}

	#region Flash sales

	/// <summary>
	/// The market items on sale now.
	/// </summary>
	public List<IProtoMarketItem> FlashSalesInMarket
	{
		get
		{
			List<IProtoMarketItem> items = new List<IProtoMarketItem>();
			long now = SVTime.CurrentUnix();
			foreach (MarketItemFlashSale sale in _flashSales.Values)
			{
				if (sale.endTime > now)
				{
					items.Add(sale.item);
				}
			}
			return items;
		}
	}

	public bool AnyFlashSalesInMarket()
	{
		return FlashSalesInMarket.Count > 0;
	}

	/// <summary>
	/// Drops the sales that have ended (all of them when forced) and tells the listeners.
	/// </summary>
	public void RefreshFlashSales(bool forceRefresh)
	{
		long now = SVTime.CurrentUnix();
		foreach (string id in new List<string>(_flashSales.Keys))
		{
			if (forceRefresh || _flashSales[id].endTime <= now)
			{
				_flashSales.Remove(id);
			}
		}
		RefreshMarketFlashSalesHandler handler = RefreshMarketFlashSales;
		if (handler != null)
		{
			handler(true);
		}
	}

	/// <summary>
	/// Opens the market at the first item on sale.
	/// </summary>
	public void GotoFlashSaleInMarket()
	{
		List<IProtoMarketItem> items = FlashSalesInMarket;
		ProtoData first = items.Count > 0 ? items[0] as ProtoData : null;
		if (first != null)
		{
			Market.OpenDialog(first.id);
		}
	}

	public MarketItemFlashSale GetItemFlashSale(IProtoMarketItem item)
	{
		ProtoData data = item as ProtoData;
		MarketItemFlashSale sale;
		if (data != null && _flashSales.TryGetValue(data.id, out sale) && sale.endTime > SVTime.CurrentUnix())
		{
			return sale;
		}
		return null;
	}

	/// <summary>
	/// True for an item the market shows and sells for a price.
	/// </summary>
	public bool IsItemEligibleForSale(IProtoMarketItem item)
	{
		return item != null && item.showInMarket && item.purchaseCosts != null && item.purchaseCosts.Length > 0;
	}

	/// <summary>
	/// The item's costs with its flash sale taken off (rounded up, at least 1).
	/// </summary>
	public KeyValuePair<string, int>[] GetDiscountPurchaseCosts(IProtoMarketItem item)
	{
		if (item == null || item.purchaseCosts == null)
		{
			return new KeyValuePair<string, int>[0];
		}
		MarketItemFlashSale sale = GetItemFlashSale(item);
		KeyValuePair<string, int>[] costs = new KeyValuePair<string, int>[item.purchaseCosts.Length];
		for (int i = 0; i < costs.Length; i++)
		{
			KeyValuePair<string, int> cost = item.purchaseCosts[i];
			costs[i] = sale == null ? cost : new KeyValuePair<string, int>(cost.Key, Discounted(cost.Value, sale.percentOff));
		}
		return costs;
	}

	/// <summary>
	/// The item's first cost after its sale, with the percent taken off.
	/// </summary>
	public int GetItemDiscount(IProtoMarketItem item, out int percentOff)
	{
		MarketItemFlashSale sale = GetItemFlashSale(item);
		percentOff = sale == null ? 0 : sale.percentOff;
		KeyValuePair<string, int>[] costs = GetDiscountPurchaseCosts(item);
		return costs.Length > 0 ? costs[0].Value : 0;
	}

	static int Discounted(int value, int percentOff)
	{
		return Math.Max(1, (int)Math.Ceiling(value * (100 - percentOff) / 100.0));
	}

	#endregion

	#region Seen and unlocked market items

	/// <summary>
	/// Marks a market item as seen, so it is no longer announced as new.
	/// </summary>
	public void RegisterSeenItemId(string itemId, bool save = true)
	{
		if (!string.IsNullOrEmpty(itemId) && _seenItemIds.Add(itemId))
		{
			_newlyUnlocked.Remove(itemId);
			if (save)
			{
				SVGameManager.RequestSaveUserBlob();
			}
		}
	}

	/// <summary>
	/// Finds the market items the player's level has unlocked that were not seen yet and announces
	/// each once through the market-unlock alert.
	/// </summary>
	public void CheckForAndNotifyOfMarketUnlocks()
	{
		Dictionary<string, IProtoMarketItem> items = PelneVexDatabase.GetDataByType<IProtoMarketItem>();
		if (items == null || SVLevelManager.Instance == null)
		{
			return;
		}
		int level = SVLevelManager.Instance.Level;
		foreach (KeyValuePair<string, IProtoMarketItem> pair in items)
		{
			IProtoMarketItem item = pair.Value;
			if (item.showInMarket && item.levelUnlock <= level && !_seenItemIds.Contains(pair.Key) && !_newlyUnlocked.Contains(pair.Key))
			{
				_newlyUnlocked.Add(pair.Key);
				Debug.Log("ItemManager: market item unlocked: " + pair.Key);
			}
		}
	}

	#endregion

	#region IUserBlobCallbacks2

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		BlobSaveList seen = new BlobSaveList();
		foreach (string id in _seenItemIds)
		{
			seen.Add(id);
		}
		data.Add(kSeenItemsKey, seen);
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_seenItemIds.Clear();
		List<object> seen;
		if (membersAndValues.TryGetValueOfType<List<object>>(kSeenItemsKey, out seen) && seen != null)
		{
			foreach (object id in seen)
			{
				_seenItemIds.Add(id as string);
			}
		}
	}

	#endregion
}
