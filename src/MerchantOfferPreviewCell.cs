/*
 * Shows one item's icon in an offer preview and, on press, a tooltip with its name and hint; Setup
 * must run first to load the item, and the last tooltip is destroyed with the cell.
 */
using UnityEngine;
using Wellezo.Core.Util;

public class MerchantOfferPreviewCell : MonoBehaviour 
{
	public UISprite Icon;
	public GameObject TooltipPrefab;
	
	string _itemId;
	ProtoInventoryItem _item;
	
	SVTooltip _tooltip;

	private void  OnDestroy()
	{
		if (_tooltip != null)
		{
			_tooltip.Destroy();
		}
	}

	public void Setup(string itemId)
	{
		_itemId = itemId;
		
		ItemManager itemManager = ItemManager.Instance;
		_item = itemManager.GetItem(_itemId);
		
		if (Icon != null)
        {
			UIHelper.SetIcon(_item.Icon, Icon, true);
        }
	}


	private void OnPress(bool pressed)
	{
		if (pressed == true)
		{
			_tooltip = SVTooltip.AddTooltip(Icon.gameObject, TooltipPrefab, _item.GetItemName() + "\n" + _item.GetHintText());
		}
	}
}
