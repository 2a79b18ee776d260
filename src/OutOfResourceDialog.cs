using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

/// <summary>
/// Tells the player an item is missing and offers to buy what is missing for premium currency:
/// the buy button runs the buy action, the close button the cancel action (as BuyThroughDialog).
/// </summary>
public class OutOfResourceDialog : BuyThroughDialog
{
	/// <summary>
	/// The amount offered when the caller has no amount of its own.
	/// </summary>
	public const int DEFAULT_AMOUNT = 1;

	public UISprite ItemIcon;
	public UILabel AmountLabel;

	/// <summary>
	/// For dialogs that list several items: the grid and its cell, a sprite and a label.
	/// </summary>
	public UIGrid ItemGrid;
	public GameObject ItemCellPrefab;

	/// <summary>
	/// The title for one missing item, naming it.
	/// </summary>
	public static string GetTitleText(ILocalizerToken itemName)
	{
		return ZLoc.T2("Dialogs", "OOR_Title", "item", itemName);
	}

	/// <summary>
	/// Opens the dialog for one missing item.
	/// </summary>
	public static OutOfResourceDialog Open(string title, string message, string icon, string amount, string buttonText, string cost, Action onBuy, Action onCancel)
	{
		OutOfResourceDialog dialog = SVUIManager.Instance.OpenCustomDialog<OutOfResourceDialog>();
		if (dialog != null)
		{
			dialog.Setup(title, message, icon, amount, buttonText, cost, onBuy, onCancel);
		}
		return dialog;
	}

	/// <summary>
	/// Opens the dialog for the missing items (item id to missing count); the cost is what they
	/// cost in premium currency.
	/// </summary>
	public static OutOfResourceDialog Open(Dictionary<string, int> missingItems, Action onBuy, Action onCancel)
	{
		OutOfResourceDialog dialog = SVUIManager.Instance.OpenCustomDialog<OutOfResourceDialog>();
		if (dialog == null)
		{
			return null;
		}
		int cost = 0;
		foreach (KeyValuePair<string, int> missing in missingItems)
		{
			cost += ItemManager.Instance.GetItemCost(missing.Key, missing.Value);
		}
		if (missingItems.Count == 1)
		{
			foreach (KeyValuePair<string, int> missing in missingItems)
			{
				ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(missing.Key);
				string title = item != null ? GetTitleText(HeroItemExtensions.GetItemNameToken(item, missing.Value)) : missing.Key;
				string message = item != null ? item.GetHintText() : string.Empty;
				dialog.Setup(title, message, item != null ? item.icon : string.Empty, WellezoConvert.ToStringInvariant(missing.Value), ZLoc.T("App", "BuyEm", null), WellezoConvert.ToStringInvariant(cost), onBuy, onCancel);
			}
		}
		else
		{
			dialog.Setup(ZLoc.T("Dialogs", "Orderboard_OORMany_Title", null), ZLoc.T("Dialogs", "Orderboard_OORMany_Description", null), missingItems, ZLoc.T("App", "BuyEm", null), WellezoConvert.ToStringInvariant(cost), onBuy, onCancel);
		}
		return dialog;
	}

	/// <summary>
	/// Shows one missing item.
	/// </summary>
	public void Setup(string title, string message, string icon, string amount, string buttonText, string cost, Action onBuy, Action onCancel)
	{
		Setup(title, message, buttonText, cost, onBuy, onCancel);
		if (ItemIcon != null)
		{
			ItemIcon.spriteName = icon;
		}
		if (AmountLabel != null)
		{
			AmountLabel.text = amount;
		}
	}

	/// <summary>
	/// Shows several items (item id to count), one cell each, in place of the one item's icon and
	/// amount; a single item shows in those.
	/// </summary>
	public void Setup(string title, string message, Dictionary<string, int> items, string buttonText, string cost, Action onBuy, Action onCancel)
	{
		if (items != null && items.Count == 1)
		{
			foreach (KeyValuePair<string, int> one in items)
			{
				ProtoInventoryItem only = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(one.Key);
				Setup(title, message, only != null ? only.icon : string.Empty, WellezoConvert.ToStringInvariant(one.Value), buttonText, cost, onBuy, onCancel);
			}
			return;
		}
		Setup(title, message, buttonText, cost, onBuy, onCancel);
		if (ItemIcon != null && AmountLabel != null)
		{
			ItemIcon.gameObject.SetActive(false);
			AmountLabel.gameObject.SetActive(false);
		}
		if (ItemGrid == null || ItemCellPrefab == null || items == null)
		{
			return;
		}
		foreach (KeyValuePair<string, int> pair in items)
		{
			GameObject cell = NGUITools.AddChild(ItemGrid.gameObject, ItemCellPrefab);
			cell.name = "item_" + pair.Key;
			ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(pair.Key);
			UISprite sprite = cell.GetComponentInChildren<UISprite>();
			if (sprite != null && item != null)
			{
				sprite.spriteName = item.icon;
			}
			UILabel label = cell.GetComponentInChildren<UILabel>();
			if (label != null)
			{
				label.text = WellezoConvert.ToStringInvariant(pair.Value);
			}
		}
		ItemGrid.Reposition();
	}
}
