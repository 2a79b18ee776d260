using UnityEngine;

/// <summary>
/// The search dialog of a sea sector: the player picks a search tool (a net, an inventory item),
/// one of which is used up to start the search; without one the buy-more dialog opens. The close
/// callback given to Setup runs when the dialog goes away.
/// </summary>
public class TreasureHuntingSearch : MonoBehaviour
{
	/// <summary>
	/// The dialog that sells more tools.
	/// </summary>
	public SVDialog BuyMorePrefab;

	private TreasureHuntingManager.Sector _sector;

	private System.Action _onClose;

	private string _selectedTool;

	public TreasureHuntingManager.Sector Sector
	{
		get { return _sector; }
	}

	public string SelectedTool
	{
		get { return _selectedTool; }
	}

	public void Setup(TreasureHuntingManager.Sector sector, System.Action onClose)
	{
		_sector = sector;
		_onClose = onClose;
		_selectedTool = null;
	}

	/// <summary>
	/// Starts the search with the tool when the player holds one (it is used up) and the sector can
	/// be searched, then closes; otherwise opens the buy-more dialog. True when the search started.
	/// </summary>
	public bool SelectTool(string toolId)
	{
		_selectedTool = toolId;
		TreasureHuntingManager manager = TreasureHuntingManager.Instance;
		ProtoTreasureHuntTool tool = manager != null ? manager.GetSearchTool(toolId) : null;
		if (tool == null || !manager.CanSearch(_sector))
		{
			return false;
		}
		SVInventory inventory = InventoryHelper.Currency;
		if (inventory == null || inventory.GetCount(toolId) < 1)
		{
			if (BuyMorePrefab != null)
			{
				SVUIManager.Instance.OpenDialog(BuyMorePrefab);
			}
			return false;
		}
		inventory.Remove(toolId, 1, "treasure_hunting", "search");
		manager.StartSearch(_sector, tool);
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog != null)
		{
			dialog.CloseDialog();
		}
		return true;
	}

	/// <summary>
	/// Forgets the picked tool (after a dialog over this one closed).
	/// </summary>
	public void ResetTool()
	{
		_selectedTool = null;
	}

	private void OnDestroy()
	{
		if (_onClose != null)
		{
			_onClose();
			_onClose = null;
		}
	}
}
