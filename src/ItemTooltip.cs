/*
 * Shows a tooltip with an item's name and description when the object is pressed, and hides it
 * when the object is destroyed. Only the press-down acts; a release does nothing here.
 */
using UnityEngine;

public class ItemTooltip : MonoBehaviour
{
	public SVTooltip TooltipPrefab;
	public GameObject TooltipContainer;
	private SVTooltip _tooltip;
	public ProtoData Item { get; set; }
	
	private void OnDestroy()
	{
        HideTooltip();
	}

    private void ShowTooltip()
    {
		if (Item != null && TooltipPrefab != null)
		{
			// An unset container defaults to this object, so the tooltip is attached here.
			if (TooltipContainer == null)
			{
				TooltipContainer = gameObject;
			}
			// The text is the name and the description on two lines.
			string tooltipText = Item.GetItemName() + "\n" + Item.GetItemDescription(); 
			_tooltip = SVTooltip.AddTooltip(TooltipContainer, TooltipPrefab.gameObject, tooltipText);
		}
    }

    private void HideTooltip()
    {
		if (_tooltip != null)
		{
			_tooltip.Hide();
			_tooltip = null;
		}
    }
	
	private void OnPress(bool pressed)
	{
		if (pressed)
		{
            ShowTooltip();
		}
	}
}
