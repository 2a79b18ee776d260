/*
 * Grid cell for a silo help card. Setup hides the container's first child, adds an icon sprite,
 * and shows an unlock-level label when the player is below the item's level. Releasing a press
 * builds a tooltip from the item's name and description.
 */
using UnityEngine;
using Wellezo.Core.Util;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class SiloHelpDialogCard : SVTouchGridCell
{
	public GameObject IconContainer;
	public UILabel UnlockLabel;
	public GameObject TooltipContainer;
	public GameObject TooltipPrefab;

	ProtoInventoryItem _item;
	SVTooltip _tooltip;

	public void Setup(ProtoInventoryItem item)
	{
		_item = item;

		IconContainer.transform.GetChild(0).gameObject.SetActive(false);
		// The int.MaxValue depth draws the new sprite above the other widgets in the container.
		UISprite sprite = NGUITools.AddWidget<UISprite>(IconContainer, int.MaxValue);
		UIHelper.SetIcon(item.Icon, sprite, true);

		if(item.levelUnlock > SVLevelManager.Instance.Level)
		{
			UnlockLabel.gameObject.SetActive(true);
			UnlockLabel.text = ZLoc.T2("Dialogs", "Silo_Help_Card_Unlock", new object[] { "level", item.levelUnlock });
		}
		else
		{
			UnlockLabel.gameObject.SetActive(false);
		}
	}

	public void ShowTooltip()
	{
		if(_item != null && TooltipPrefab != null && TooltipContainer != null)
		{
			string description = _item.GetItemName() + "\n" + _item.GetItemDescription();
			_tooltip = SVTooltip.AddTooltip(TooltipContainer, TooltipPrefab.gameObject, description);
		}
	}

	public void HideTooltip()
	{
		if(_tooltip != null)
		{
			_tooltip.Hide();
		}
	}

	void OnDestroy()
	{
		if(_tooltip != null)
		{
			_tooltip.Destroy();
		}
	}

	public override void OnPress(bool press)
	{
		// The tooltip shows on release; hold and click are overridden as no-ops.
		if(!press)
			ShowTooltip();
	}

	public override void OnHeld() { }

	public override void OnClick() { }
}
