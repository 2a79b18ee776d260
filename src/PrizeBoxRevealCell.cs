/*
 * Fills one reveal cell with an item's icon, localized quantity and name, looking the item up by
 * its id in the item database.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class PrizeBoxRevealCell : MonoBehaviour
{
	public UISprite IconSprite;
	public UILabel AmountLabel;
	public UILabel NameLabel;

	private string _itemId;
	private ProtoInventoryItem _item;
	private int _amount;
	
	public void Setup(string itemId, int amount)
	{
		_itemId = itemId;
		// The looked-up item is used without a null check whenever the icon sprite or the name
		// label is set, so the id must resolve to an item.
		_item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_itemId);
		_amount = amount;

		if(IconSprite != null)
		{
			IconSprite.SetSprite(_item.Icon);
		}

		if(AmountLabel != null)
		{
			// The quantity text is written even when hidden; it only shows for amounts above 1.
			bool shouldShow = _amount > 1;
			AmountLabel.gameObject.SetActive(shouldShow);
			AmountLabel.text = ZLoc.T2("Dialogs", "Crafting_Quantity", "amount", WellezoConvert.ToStringInvariant(_amount));
		}
		
		if(NameLabel != null)
		{
			NameLabel.text = _item.GetItemName();
		}
	}
}
