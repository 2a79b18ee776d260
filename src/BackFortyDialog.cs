using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

/// <summary>
/// The back forty send dialog: one cell for each item in the barn that the web farm takes; a tap
/// loads one more of it on the truck (up to the web farm's limit for the item), and Send drives
/// the loaded goods off.
/// </summary>
public class BackFortyDialog : MonoBehaviour
{
	public UIGrid ItemGrid;

	public GameObject ItemCellPrefab;

	public SVButtonCallDelegate SendButton;

	public UILabel Description;

	public void Setup()
	{
		while (ItemGrid.transform.childCount > 0)
		{
			NGUITools.Destroy(ItemGrid.transform.GetChild(0).gameObject);
		}
		BackFortyManager manager = BackFortyManager.Instance;
		manager.ClearOutgoingPackages();
		foreach (KeyValuePair<string, ProtoInventoryItem> pair in PelneVexDatabase.GetDataByType<ProtoInventoryItem>(true))
		{
			string itemId = pair.Key;
			if (InventoryHelper.Currency.GetCount(itemId) <= 0 || !manager.IsAvailableOnWeb(itemId))
			{
				continue;
			}
			BackFortyPackage shown = new BackFortyPackage();
			shown.itemId = itemId;
			shown.amount = 0;
			BackFortySendCell cell = NGUITools.AddChild(ItemGrid.gameObject, ItemCellPrefab).GetComponent<BackFortySendCell>();
			cell.Setup(this, shown, Load);
			cell.name = "item_" + itemId;
		}
		UIHelper.ForceRepositionGrid(gameObject, ItemGrid);
		if (Description != null)
		{
			Description.text = ZLoc.T2("Dialogs", "backforty_send_description", new object[]
			{
				"playerName", manager.webFarmName
			});
		}
		if (SendButton != null)
		{
			SendButton.OnActivateMethod = OnSendClick;
		}
	}

	/// <summary>
	/// Loads one more of the cell's item, while the player has it and the limit allows.
	/// </summary>
	private void Load(BackFortyPackage shown, GameObject sender)
	{
		BackFortyManager manager = BackFortyManager.Instance;
		int loaded = manager.GetOutgoingCount(shown.itemId);
		if (loaded >= manager.GetLimit(shown.itemId) || loaded >= InventoryHelper.Currency.GetCount(shown.itemId))
		{
			return;
		}
		manager.CreateOutgoingPackage(shown.itemId, 1);
		shown.amount = manager.GetOutgoingCount(shown.itemId);
		BackFortySendCell cell = sender.GetComponent<BackFortySendCell>();
		if (cell != null)
		{
			cell.Refresh();
		}
	}

	private void OnSendClick(SVButtonCallDelegate dispatchingComponent)
	{
		if (!BackFortyManager.Instance.OutgoingPackages())
		{
			return;
		}
		BackFortyManager.Instance.SendOutgoingPackages();
		SVUIManager.Instance.CloseDialog(gameObject, false);
	}
}
