using System.Collections.Generic;
using UnityEngine;
using Wellezo.Payments.IAP;

/// <summary>
/// A panel of real-money packages of one currency: a cell for each package the store sells, whose
/// button buys it through the store; buying can be turned off while a purchase runs.
/// </summary>
public class IAPPanel : MonoBehaviour
{
	public IAPPageCurrencyType currencyType = IAPPageCurrencyType.HardCurrency;
	public InAppPurchaseCell cellPrefab;
	public UIGrid grid;

	/// <summary>
	/// Builds a cell for each package of the panel's currency that the store offers.
	/// </summary>
	protected void RebuildIAPProductsPanel()
	{
		if (grid == null || cellPrefab == null)
		{
			return;
		}
		while (grid.transform.childCount > 0)
		{
			Transform child = grid.transform.GetChild(0);
			child.parent = null;
			NGUITools.Destroy(child.gameObject);
		}
		InAppPurchaserBase purchaser = InAppPurchasePackage.instance != null ? InAppPurchasePackage.instance.InAppPurchaser : null;
		if (purchaser == null || purchaser.PurchasableItemsById == null)
		{
			return;
		}
		List<ProtoInAppPurchase> packages = IAPManager.GetPackages(currencyType, true);
		for (int i = 0; i < packages.Count; i++)
		{
			ProtoInAppPurchase package = packages[i];
			PurchasableItem item;
			if (package == null || !purchaser.PurchasableItemsById.TryGetValue(package.itemCode, out item))
			{
				continue;
			}
			InAppPurchaseCell cell = NGUITools.AddChild(grid.gameObject, cellPrefab.gameObject).GetComponent<InAppPurchaseCell>();
			string itemCode = package.itemCode;
			cell.Setup(item, package, () => Legacy.Wellezo.Dravalin.GameMECOManager.Singleton.PurchaseItem(itemCode));
			cell.SetOptPackageVisuals(i);
		}
		grid.Reposition();
	}

	protected void DisableInAppPurchase()
	{
		SetPurchaseEnabled(false);
	}

	protected void EnableInAppPurchase()
	{
		SetPurchaseEnabled(true);
	}

	private void SetPurchaseEnabled(bool enabled)
	{
		foreach (InAppPurchaseCell cell in GetComponentsInChildren<InAppPurchaseCell>(true))
		{
			if (cell.purchaseButton != null)
			{
				Collider collider = cell.purchaseButton.GetComponent<Collider>();
				if (collider != null)
				{
					collider.enabled = enabled;
				}
			}
		}
	}
}
