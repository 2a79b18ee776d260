using UnityEngine;

/// <summary>
/// One requirement of a storage's next upgrade: the item's icon and name, and how many the player
/// has of the amount needed.
/// </summary>
public class StorageUpgradeRequirementCell : MonoBehaviour
{
	public UISprite Icon;
	public UILabel NameLabel;
	public UILabel CountLabel;
	public GameObject DoneMark;

	public void Setup(ProtoInventoryItem item, int amount, FarmStorageType type)
	{
		if (item == null)
		{
			gameObject.SetActive(false);
			return;
		}
		int held = InventoryHelper.Currency != null ? InventoryHelper.Currency.GetCount(item.id) : 0;
		if (Icon != null)
		{
			UIHelper.SetIcon(item.Icon, Icon);
		}
		if (NameLabel != null)
		{
			NameLabel.text = item.GetItemName();
		}
		if (CountLabel != null)
		{
			CountLabel.text = WellezoConvert.ToStringInvariant(held) + "/" + WellezoConvert.ToStringInvariant(amount);
		}
		if (DoneMark != null)
		{
			DoneMark.SetActive(held >= amount);
		}
	}
}
