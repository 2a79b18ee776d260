using UnityEngine;

/// <summary>
/// The buy button of a missing crafting ingredient: it buys the amount still missing for its
/// price in the premium currency (the HardCostCurrency setting), through the game's buy flow.
/// </summary>
public class ButtonBuyCraftItem : MonoBehaviour
{
	public string ItemId { get; set; }
	public int Amount { get; set; }
	public int Price { get; set; }

	private void OnClick()
	{
		if (string.IsNullOrEmpty(ItemId) || Amount <= 0)
		{
			return;
		}
		string hardCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		SVInventory currency = InventoryHelper.Currency;
		string itemId = ItemId;
		int amount = Amount;
		InventoryHelper.BuyItemFlow(itemId, amount, hardCurrency, Price, currency, () =>
		{
			currency.Add(itemId, amount, "buy_craft_item");
		}, "buy_craft_item");
	}
}
