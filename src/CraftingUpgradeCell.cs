/*
 * A selectable row in the crafting dialog for one workshop upgrade level, showing its item limit,
 * first cost and icon, and whether the level is reached, next or further out. Setup must run
 * before OnClick or OnActivate, since both use the dialog and workshop it stores. A click pays for
 * the next upgrade through a confirmation when its requirements include the hard currency,
 * upgrades directly otherwise, or opens the buy-out view when no upgrade can be bought.
 */
using UnityEngine;
using System.Collections.Generic;

public class CraftingUpgradeCell : MonoBehaviour
{
	/// <summary>
	/// Item limit this row offers, compared with the dialog's amount to decide whether the row is
	/// checked.
	/// </summary>
	private int amount;

	public UILabel Amount;
	public UILabel AmountInactive;
	public GameObject	DisabledButton;
	public GameObject	EnabledButton;
	public UISprite[] CostIcon;
	public UILabel[] CostLabel;
	public UIToggle CheckBox;
	public UISprite CheckMark;

	public GameObject ActiveGroup;
	public GameObject InactiveGroup;

	private WorkshopCollect _workshop;
	private int _level;
	private CraftingDialog      _dialog;
	private bool first = true;

	public void Awake()
	{
		// They are all get added to the same group,
		// but we're hacking to make only one selectable at a time.
		if (CheckBox != null)
		{
			CheckBox.value  = false;
		}
		if (CheckMark != null)
		{
			FadeGroup.SetAlpha(CheckMark, 0.0f);
		}
	}

	public void OnClick()
	{
		if (_workshop.CanPurchaseUpgrade)
		{
			string costCurr = GameProtoDatabase.GetHardCostCurrencyName();
			int costAmount = 0;
			
			// If the currency appears more than once, the last match wins; a result of zero skips
			// the confirmation.
			foreach (KeyValuePair<string, int> pair in _workshop.LevelUpRequirements)
			{
				if (pair.Key == costCurr)
				{
					costAmount = pair.Value;
				}
			}
			if (costAmount > 0)
			{
				// Upgrade runs only as the confirmation's success callback.
				InventoryHelper.ConfirmCurrencyDeduction(costCurr, costAmount, InventoryHelper.Currency, "Workshop_Upgrade", Upgrade, null, (_level >= 2));
			}
			else
			{
				Upgrade();
			}
		}
		else
		{
			_dialog.ConfigureUpgradeBuyOut();
		}
	}

	private void Upgrade()
	{
		_workshop.PerformUpgrade();
		_dialog.SetAmount(_workshop.GetLimit());
		_dialog.SetupQueueSlots();
	}

	public void Setup(CraftingDialog dialog, ProtoWorkshopLevel upgrade, int level, WorkshopCollect workshop)
	{
		_dialog = dialog;
		_workshop = workshop;
		_level = level;

		// A null upgrade stands for the base level, with a limit of one.
		if (upgrade == null)
		{
			amount = 1;
			if (Amount != null)
			{
				Amount.text = "x1";
			}
			if (AmountInactive != null)
			{
				AmountInactive.text = "x1";
			}
		}
		else
		{
			foreach (UILabel uiLabel in CostLabel)
			{
				if (uiLabel == null)
				{
					continue;
				}

				// Only the first cost entry is shown, written into every cost label.
				uiLabel.text = upgrade.upgradeCosts[0].Value.ToStringInvariant();
			}
			ProtoInventoryItem itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(upgrade.upgradeCosts[0].Key);
			if (itemData != null)
			{
				UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(itemData.Icon);
				if (atlas != null)
				{
					foreach (UISprite uiSprite in CostIcon)
					{
						if (uiSprite == null)
						{
							continue;
						}

						uiSprite.atlas      = atlas;
						uiSprite.spriteName = itemData.Icon;
						uiSprite.MakePixelPerfect();
					}
				}
			}
			amount = upgrade.limit;
			if (Amount != null)
			{
				Amount.text = "x" + upgrade.limit.ToString();
			}
			if (AmountInactive != null)
			{
				AmountInactive.text = "x" + upgrade.limit.ToString();
			}
		}
		if (level <= _workshop.GetLevel())
		{
			if (InactiveGroup != null)
			{
				InactiveGroup.SetActive(false);
			}
			if (ActiveGroup != null)
			{
				ActiveGroup.SetActive(true);
			}
		}
		else
		{
			if (ActiveGroup != null)
			{
				ActiveGroup.SetActive(false);
			}
			if (InactiveGroup != null)
			{
				InactiveGroup.SetActive(true);
			}
		}
		// At workshop level 2, levels up to 3 get the enabled button and level 4 and above the
		// disabled one.
		bool selected = level > _workshop.GetLevel() + 1;
		if (EnabledButton != null)
		{
			EnabledButton.SetActive(!selected);
		}
		if (DisabledButton != null)
		{
			DisabledButton.SetActive(selected);
		}

		if (CheckBox != null)
		{
			bool isChecked = (_dialog.GetAmount() == amount);
			FadeGroup.SetAlpha(CheckMark, (isChecked) ? 1.0f : 0.0f);
			CheckBox.value = isChecked;
		}
	}

	
	public void OnActivate(bool payload)
	{
		// The first activation event is swallowed; after that, a checked toggle sets the dialog
		// amount only when it differs.
		if (first)
		{
			first = false;
			return;
		}

		FadeGroup.SetAlpha(CheckMark, (payload) ? 1.0f : 0.0f);

		if (payload && _dialog != null && _dialog.GetAmount() != amount)
		{
			_dialog.SetAmount(amount);
		}
	}
}
