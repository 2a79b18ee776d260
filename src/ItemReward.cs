using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An inventory item and its quantity, granted to the player's currency inventory either at once
/// or through doobers. A prize box can be unwrapped into its next prizes; the generic special
/// currency is resolved into one of the raw special currencies by rolling the loot table of the
/// same id.
/// </summary>
public class ItemReward : BaseReward, IDooberableReward, IPersistableReward
{
	public ItemReward()
	{ }

	public ItemReward (string itemId, int quantity) : base(itemId, quantity) {}

	/// <summary>
	/// boostedQuantity is the part of the quantity that a boost added.
	/// </summary>
	public ItemReward (string itemId, int quantity, int boostedQuantity) : base(itemId, quantity)
	{
		BoostedQuantity = boostedQuantity;
		WasBoosted = boostedQuantity > 0;
	}

	public int BoostedQuantity { get; set; }

	public bool WasBoosted { get; set; }

	public bool IsXp
	{
		get { return ItemId == Order.XP_ITEM_ID; }
	}

	public bool IsCoin
	{
		get { return ItemId == GameProtoDatabase.GetSoftCostCurrencyName(); }
	}

	/// <summary>
	/// The generic special currency, resolved into a raw special when granted.
	/// </summary>
	public bool IsSpecial
	{
		get { return ItemId == GameProtoDatabase.GetSpecialCostCurrencyName(); }
	}

	/// <summary>
	/// One of the concrete special currencies.
	/// </summary>
	public bool IsRawSpecial
	{
		get { return GameProtoDatabase.IsSpecialCurrency(ItemId); }
	}

	public bool IsPrizeBox
	{
		get
		{
			ProtoInventoryItem item = ProtoItem as ProtoInventoryItem;
			return item != null && item.IsPrizeBox();
		}
	}

	public ItemReward GetGenericSpecial()
	{
		return new ItemReward(GameProtoDatabase.GetSpecialCostCurrencyName(), Quantity);
	}

	/// <summary>
	/// The raw special the next generic special will become, without consuming the roll; null
	/// when nothing resolves it.
	/// </summary>
	public static string PeekSpecial()
	{
		return FirstKey(LootTableManager.Instance.PeekDoobers(GameProtoDatabase.GetSpecialCostCurrencyName()));
	}

	/// <summary>
	/// Consumes the roll that PeekSpecial shows and returns the raw special it gives.
	/// </summary>
	public static string GetSpecial()
	{
		return FirstKey(LootTableManager.Instance.RollDoobers(GameProtoDatabase.GetSpecialCostCurrencyName()));
	}

	private static string FirstKey(Dictionary<string, int> dictionary)
	{
		if (dictionary != null)
		{
			foreach (KeyValuePair<string, int> entry in dictionary)
			{
				return entry.Key;
			}
		}
		return null;
	}

	/// <summary>
	/// The next prizes of a prize box reward, without consuming them; null for other items.
	/// </summary>
	public List<KeyValuePair<string, int>> PeekConvertPrizeBox()
	{
		if (!IsPrizeBox)
		{
			return null;
		}
		ProtoInventoryItem item = ProtoItem as ProtoInventoryItem;
		return PrizeBoxUtilities.PeekNonStackedNextPrizes(PelneVexDatabase.GetDataByID(item.prizeBoxId) as ProtoPrizeBox);
	}

	/// <summary>
	/// The prize box's next prizes, consuming them (one of each per box); the reward itself for
	/// other items.
	/// </summary>
	private List<KeyValuePair<string, int>> ConvertPrizeBox()
	{
		List<KeyValuePair<string, int>> result = new List<KeyValuePair<string, int>>();
		if (!IsPrizeBox)
		{
			result.Add(new KeyValuePair<string, int>(ItemId, Quantity));
			return result;
		}
		for (int i = 0; i < Quantity; i++)
		{
			result.AddRange(PrizeBoxUtilities.GetNonStackedNextPrizes(ProtoItem as ProtoInventoryItem));
		}
		return result;
	}

	public bool Grant(bool allowMaxOverflow = false)
	{
		return GrantSilently(allowMaxOverflow, false, false);
	}

	/// <summary>
	/// Adds the reward to the currency inventory with no doobers. A generic special is resolved
	/// first when resolveSpecial is set; a prize box is opened when unwrapPrizeboxes is set. The
	/// inventory change is recorded as bought (sku) or as won for free (wonFree), else as an item
	/// reward.
	/// </summary>
	public bool GrantSilently(bool allowMaxOverflow = false, bool resolveSpecial = false, bool unwrapPrizeboxes = false, bool sku = false, bool wonFree = false)
	{
		string reason = sku ? "sku" : wonFree ? "won_free" : "ItemReward";
		SVInventory currency = InventoryHelper.Currency;
		if (currency == null || string.IsNullOrEmpty(ItemId) || Quantity == 0)
		{
			return false;
		}
		List<KeyValuePair<string, int>> items;
		if (unwrapPrizeboxes)
		{
			items = ConvertPrizeBox();
		}
		else
		{
			items = new List<KeyValuePair<string, int>>();
			items.Add(new KeyValuePair<string, int>(ItemId, Quantity));
		}
		foreach (KeyValuePair<string, int> entry in items)
		{
			string itemId = entry.Key;
			if (resolveSpecial && itemId == GameProtoDatabase.GetSpecialCostCurrencyName())
			{
				itemId = GetSpecial() ?? itemId;
			}
			currency.Add(itemId, entry.Value, reason, allowMaxOverflow);
		}
		return true;
	}

	public void GrantWithDoobers(Vector3 uiPosition, int index = 0)
	{
		GrantWithDoobers(uiPosition, 0f, (float)index, false);
	}

	/// <summary>
	/// Sprays the reward's doobers, which grant it at once (a generic special is resolved into its
	/// raw special first).
	/// </summary>
	public void GrantWithDoobers(Vector3 uiPosition, float uiOffset, float index, bool allowMaxOverflow)
	{
		string itemId = ItemId;
		if (IsSpecial)
		{
			itemId = GetSpecial() ?? itemId;
		}
		SVUIManager.Instance.CreateDooberForResource(itemId, Quantity, uiPosition, uiOffset, true, (int)index, allowMaxOverflow, 0, 0, WasBoosted);
	}

	/// <summary>
	/// Doobers that show the reward without granting it (the caller grants it); a prize box is
	/// shown as its next prizes when unwrapPrizeBox is set, after delay seconds.
	/// </summary>
	public void DooberWithoutGrant(Vector3 uiPosition, int index = 0, bool unwrapPrizeBox = false, float delay = 0f)
	{
		List<KeyValuePair<string, int>> items = null;
		if (unwrapPrizeBox)
		{
			items = PeekConvertPrizeBox();
		}
		if (items == null || items.Count == 0)
		{
			items = new List<KeyValuePair<string, int>>();
			items.Add(new KeyValuePair<string, int>(ItemId, Quantity));
		}
		foreach (KeyValuePair<string, int> entry in items)
		{
			GameObject doober = SVUIManager.Instance.CreateDooberForResource(entry.Key, entry.Value, uiPosition, 0f, index, WasBoosted);
			if (doober != null)
			{
				SVDoober component = doober.GetComponent<SVDoober>();
				if (component != null)
				{
					component.disableGrant = true;
					component.PauseTime += delay;
				}
			}
		}
	}
}
