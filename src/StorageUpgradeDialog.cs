using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The upgrade section of a storage dialog: a cell for each item the storage's next upgrade needs,
/// and the button that upgrades it once the player has them all.
/// </summary>
public class StorageUpgradeDialog : MonoBehaviour
{
	public FarmStorageType Type = FarmStorageType.Barn;
	public UIGrid RequirementGrid;
	public GameObject RequirementCellPrefab;
	public UIButton UpgradeButton;

	public void Setup()
	{
		if (FarmStorageManager.Instance == null)
		{
			return;
		}
		if (RequirementGrid != null && RequirementCellPrefab != null)
		{
			while (RequirementGrid.transform.childCount > 0)
			{
				Transform child = RequirementGrid.transform.GetChild(0);
				child.parent = null;
				NGUITools.Destroy(child.gameObject);
			}
			KeyValuePair<string, int>[] requirements = FarmStorageManager.Instance.LevelUpRequirements(Type);
			if (requirements != null)
			{
				foreach (KeyValuePair<string, int> requirement in requirements)
				{
					GameObject cellObj = NGUITools.AddChild(RequirementGrid.gameObject, RequirementCellPrefab);
					StorageUpgradeRequirementCell cell = cellObj.GetComponent<StorageUpgradeRequirementCell>();
					if (cell != null)
					{
						cell.Setup(PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(requirement.Key), requirement.Value, Type);
					}
				}
			}
			RequirementGrid.Reposition();
		}
		if (UpgradeButton != null)
		{
			UpgradeButton.isEnabled = FarmStorageManager.Instance.CanPurchaseUpgrade(Type);
		}
	}

	/// <summary>
	/// The upgrade button: pays what the upgrade takes, upgrades the storage and shows the next upgrade.
	/// </summary>
	void OnUpgradeClick()
	{
		if (FarmStorageManager.Instance == null || !FarmStorageManager.Instance.CanPurchaseUpgrade(Type))
		{
			return;
		}
		InventoryHelper.DeductRequirements(FarmStorageManager.Instance.LevelUpRequirements(Type), InventoryHelper.Currency, "StorageUpgrade");
		FarmStorageManager.Instance.Upgrade(Type);
		Setup();
	}
}
