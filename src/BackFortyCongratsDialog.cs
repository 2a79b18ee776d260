/*
 * A dialog that lists incoming web-truck packages and lets the player unload them one at a time.
 * Start moves the mini HUD to the left and makes it the current game state. Setup rebuilds the
 * package grid and names the sending farm. Each cell's unload callback either unloads and rebuilds
 * the grid or closes the dialog. A close by any path other than unloading is counted in stats.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class BackFortyCongratsDialog : MonoBehaviour
{
	public UIGrid ItemGrid;

	public GameObject ItemCellPrefab;

	public SVDialog InventoryFullPrefab;

	public UILabel Description;

	/// <summary>
	/// True when code closed the dialog, so OnDialogClosing does not count it as the player closing
	/// it.
	/// </summary>
	private bool _closedByNonX;

	private void Start()
	{
		MiniHudState instance = MiniHudState.Instance;
		instance.SetPosition(MiniHudState.MiniHudPosition.Left, false);
		if (SVGameStateManager.Instance.CurrentState() != instance)
		{
			SVGameStateManager.Instance.PushGameState(instance);
		}
	}

	public void Setup(List<BackFortyPackage> packages)
	{
		// Ends only when childCount reaches zero, so each destroy must detach its child from the
		// grid right away.
		while (ItemGrid.transform.childCount > 0)
		{
			Transform child = ItemGrid.transform.GetChild(0);
			NGUITools.Destroy(child.gameObject);
		}
		Dictionary<string, ProtoInventoryItem> itemsById = PelneVexDatabase.GetDataByType<ProtoInventoryItem>(true);
		int slotCount = (int)PelneVexDatabase.GetSetting("BackFortyOfferSlots");
		// Shows at most the configured slot count; packages whose item is unknown are skipped, and
		// cell names keep the package index, so gaps can appear.
		for (int i = 0; i < slotCount; i++)
		{
			if (i >= packages.Count)
			{
				continue;
			}
			BackFortyPackage backFortyPackage = packages[i];
			ProtoInventoryItem inventoryItem;
			if (!itemsById.TryGetValue(backFortyPackage.itemId, out inventoryItem))
			{
				continue;
			}
			BackFortySendCell backFortySendCell = NGUITools.AddChild(ItemGrid.gameObject, ItemCellPrefab).GetComponent<BackFortySendCell>();
			backFortySendCell.Setup(null, backFortyPackage, Unload);
			backFortySendCell.name = "package_" + i;
		}
		UIHelper.ForceRepositionGrid(base.gameObject, ItemGrid);
		Description.text = ZLoc.T2("Dialogs", "backforty_congrats_description", new object[]
		{
			"playerName", BackFortyManager.Instance.webFarmName
		});
	}

	private void Unload(BackFortyPackage package, GameObject sender)
	{
		if (BackFortyManager.Instance.CheckStorage(package))
		{
			BackFortyManager.Instance.UnloadPackage(package, sender);
			List<BackFortyPackage> incomingPackages = BackFortyManager.Instance.GetIncomingPackages();
			// While packages remain the grid is rebuilt in place; after the last one the dialog
			// closes.
			if (incomingPackages.Count > 0)
			{
				Setup(incomingPackages);
				return;
			}
			_closedByNonX = true;
			SVUIManager.Instance.CloseDialog(base.gameObject, false);
		}
		else
		{
			// Without storage space this dialog closes and the inventory-full dialog opens in its
			// place.
			_closedByNonX = true;
			SVUIManager.Instance.CloseDialog(base.gameObject, false);
			GameObject dialogObject = SVUIManager.Instance.OpenDialog(InventoryFullPrefab, -1);
			BackFortyInventoryFullDialog inventoryFullDialog = dialogObject.GetComponent<BackFortyInventoryFullDialog>();
			if (inventoryFullDialog)
			{
				StatManager.Instance.TrackCount("game_actions", "web_truck", "truck_received", "inventory_full", "view_dialog", 1);
			}
		}
	}

	private void OnDialogClosing()
	{
		if (!_closedByNonX)
		{
			StatManager.Instance.TrackCount("game_actions", "web_truck", "truck_received", "close_dialog", 1);
		}
	}
}
