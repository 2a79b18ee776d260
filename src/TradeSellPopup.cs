/*
 * Lets the player pick an inventory item from either of two storage panels and turn it into a sell
 * offer for a given trade cell. Awake makes both panels list only sellable items and ignore
 * clicks. PopulatePreSale resets the form and installs one selection handler that both panels
 * share. Picking an item fills in a default amount and price and clamps later edits to the item's
 * limits. It also wires the sell button to create the offer, finalize the cell, close the pre-sale
 * view and remove the sold amount from inventory.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

using Legacy.Wellezo.Dravalin.ZLocalization;

public class TradeSellPopup : MonoBehaviour
{
	public TradeSellDialog tradeSellDialog;
	public StorageDialog BoathouseVaultPanel;
	public StorageDialog SiloVaultPanel;
	public Transform DialPanel;
	public Transform DialPanelIn;
	public Transform DialPanelOut;

	public UISprite PreSaleIcon;
	public SeafarerScrollCell PreSaleAmount;
	public SeafarerScrollCell PreSalePrice;
	public CheckBoxController PreSaleAllianceOnlyCheckBox;
	public SVButtonCallDelegate PreSaleButton;
	public UILabel PreSaleButtonLabel;

	public UILabel SellItemLabel;
	public UISprite ItemPlusIcon;

	public ToggleTab[] tabs;
	/// <summary>
	/// Static, so the tab that was active when an item was last picked carries over to the next
	/// popup instance, and Start selects it again.
	/// </summary>
	public static int mostRecentTab = 0;

	void Awake()
	{
		// The no-op handler stays in place until PopulatePreSale installs the real one.
		BoathouseVaultPanel.OverrideAction = (string selectedItem) => { }; // Make clicking items do nothing
		BoathouseVaultPanel.Filter = VaultFilter;
		BoathouseVaultPanel.AllowItemRemoval = false; // Make small x's not visible

		SiloVaultPanel.OverrideAction = (string selectedItem) => { }; // Make clicking items do nothing
		SiloVaultPanel.Filter = VaultFilter;
		SiloVaultPanel.AllowItemRemoval = false; // Make small x's not visible
	}

	void Start()
	{
		tabs[mostRecentTab].Select();
	}

	/// <summary>
	/// Hides blacklisted items and items the player holds fewer of than the minimum sale amount;
	/// with a minimum of 5 and 4 owned, the item is not listed.
	/// </summary>
	private bool VaultFilter(ProtoInventoryItem item)
	{
		if (item.seafaringBlackList)
		{
			return false;
		}

		int count = InventoryHelper.Currency.GetCount(item.id);
		if (count < item.minSeafaringAmount)
		{
			return false;
		}

		return true;
	}

	// ----- State transitions ---- //
	public void OnClose()
	{
		PreSaleButton.GetComponent<UIButton>().isEnabled = false;
		PreSaleButtonLabel.gameObject.SetActive(false);
		PreSaleAmount.EnableUIButtons(false);
		PreSalePrice.EnableUIButtons(false);
	}

	public void PopulatePreSale(TradeSellOfferCell cell)
	{
		StatManager.Instance.TrackCount("game_actions", "social_trading", "view_sell", 1);

		// The form starts locked, with no selling or editing, until an item is picked.
		PreSaleButton.GetComponent<UIButton>().isEnabled = false;
		PreSaleButtonLabel.gameObject.SetActive(false);
		PreSaleAmount.EnableUIButtons(false);
		PreSalePrice.EnableUIButtons(false);

		ItemPlusIcon.gameObject.SetActive(true);
		TradeSellDialog.SetItemIcon(PreSaleIcon, null);

		if (tradeSellDialog._ftueActive)
		{
			BouncyArrow.RemoveArrow();
			UIHelper.DisableTapOutside(gameObject);
		}

		// Drops the previous item's limits before both values are reset to zero.
		PreSalePrice.CheckValue = null;
		PreSaleAmount.CheckValue = null;

		PreSalePrice.Value = 0;
		PreSaleAmount.Value = 0;


		SellItemLabel.text = ZLoc.T("Dialogs", "FarmersMarket_SellTitleHint");
		tradeSellDialog.PlayEmptySellItemSlotAnimation(true);

		BoathouseVaultPanel.Populate();
		SiloVaultPanel.Populate();

		// Reassigned on every call so the closure captures the current cell; the silo panel gets
		// the same delegate below.
		BoathouseVaultPanel.OverrideAction = (selectedItem) =>
		{
			// Save the tab for sticky defaults
			for (int i = 0; i < tabs.Length; ++i)
			{
				if (tabs[i].IsActive)
				{
					mostRecentTab = i;
					break;
				}
			}

			PreSaleButton.GetComponent<UIButton>().isEnabled = true;
			PreSaleButtonLabel.gameObject.SetActive(true);
			PreSaleAmount.EnableUIButtons(true);
			PreSalePrice.EnableUIButtons(true);
			ItemPlusIcon.gameObject.SetActive(false);

			if (tradeSellDialog._ftueActive)
			{
				BouncyArrow.AttachArrow(PreSaleButton.gameObject, BouncyArrow.ArrowDirection.Left, 0.3f, -0.15f, BouncyArrow.ArrowStyle.TapXL);
				tradeSellDialog.SpeechForFTUE("seafarer_ftue_sell");
			}

			// An empty or unknown selection finalizes the cell with no offer and closes the
			// pre-sale view.
			if (selectedItem == null || selectedItem == string.Empty)
			{
				cell.FinalizeOffer(null);
				tradeSellDialog.ClosePreSale();
				return;
			}


			Dictionary<string, ProtoInventoryItem> itemDictionary = PelneVexDatabase.GetDataByType<ProtoInventoryItem>();
			ProtoInventoryItem item;
			if (!itemDictionary.TryGetValue(selectedItem, out item))
			{
				cell.FinalizeOffer(null);
				tradeSellDialog.ClosePreSale();
				return;
			}

			TradeSellDialog.SetItemIcon(PreSaleIcon, item.Icon);
			tradeSellDialog.PlayEmptySellItemSlotAnimation(false);

			string toastString = ZLoc.T2("Dialogs", "seafarer_sell_item", "itemName", item.GetItemNameToken());
			SellItemLabel.text = toastString;

			// Reads amount and price when tapped, so edits made after the item was picked are what
			// get offered.
			PreSaleButton.OnActivateMethod = (dispatchingCompnent) =>
			{
				bool alliancesOnly = PreSaleAllianceOnlyCheckBox != null ? PreSaleAllianceOnlyCheckBox.IsActive : false;
				SeafarerOffer offer = tradeSellDialog._seafarer.CreateOffer(selectedItem, PreSaleAmount.Value, PreSalePrice.Value, alliancesOnly);
				cell.FinalizeOffer(offer);
				tradeSellDialog.ClosePreSale();

				if (tradeSellDialog._ftueActive)
				{
					BouncyArrow.RemoveArrow();
					tradeSellDialog.SpeechForFTUE("seafarer_ftue_wait", false);
					StatManager.Instance.TrackCount("game_actions", "social_trading", "ftue", "sell", 1);
				}

				// Clears the alliance-only checkbox so the next offer starts unchecked.
				if (PreSaleAllianceOnlyCheckBox != null && PreSaleAllianceOnlyCheckBox.IsActive)
				{
					PreSaleAllianceOnlyCheckBox.ToggleActive();
				}

				SVGameNotifications.RaiseTradingSellItem(item.id, PreSaleAmount.Value, alliancesOnly);
				InventoryHelper.Currency.Remove(item.id, PreSaleAmount.Value, "TradeSellDialog");
			};

			// The default unit price is the item value scaled by a percentage setting and rounded
			// up below; a value of 41 at 75 gives 30.75, shown as 31.
			double unitValue = item.value() * PelneVexDatabase.GetSetting("SeafaringDefaultTradePct") / 100.0;


			int minPrice = item.minSeafaringPrice;
			int maxPrice = BoostManager.ApplyBoost(item.maxSeafaringPrice, BoostModifierType.BonusSellCoins, item.id);
			// Price edits are clamped between the item's minimum and its boosted maximum.
			PreSalePrice.CheckValue = (int oldValue, out int newValue) =>
			{
				newValue = Mathf.Clamp(oldValue, minPrice, maxPrice);
			};


			int minAmount = item.minSeafaringAmount;
			int maxAmount = item.maxSeafaringAmount;
			// Item limits apply first and the owned count second, so ownership wins: a minimum of
			// 5, a maximum of 20 and 3 owned give 5, then 3. The count is read again on every
			// check.
			PreSaleAmount.CheckValue = (int oldValue, out int newValue) =>
			{
				int count = InventoryHelper.Currency.GetCount(item.id);
				newValue = Mathf.Clamp(oldValue, minAmount, maxAmount);
				newValue = Mathf.Clamp(newValue, 1, count);
			};

			// The limit toast shows only when the requested amount exceeded the maximum and no
			// other toast is up. The label then names the new quantity, and the quantity becomes
			// the price cell's scale.
			PreSaleAmount.CommitValue = (int oldValue, int newValue) =>
			{
				if (SVToaster.ActiveToaster == null && oldValue > maxAmount)
				{
					ToasterHelper.ShowInfoToaster(
						ZLoc.T2("Dialogs", "Toaster_MaxSeafarerSellLimit",
							"amount", newValue,
							"item", item.GetItemNameToken(maxAmount)),
						2f, item.Icon, false);
				}

				string toastString2 = ZLoc.T2("Dialogs", "seafarer_sell_item", "itemName", item.GetItemNameToken(newValue));
				SellItemLabel.text = toastString2;

				PreSalePrice.Scale = newValue;
			};

			int playerOwnedCount = InventoryHelper.Currency.GetCount(item.id);
			// The default amount is half the owned count rounded down, capped by the item maximum;
			// 7 owned with a maximum of 10 gives 3.
			int assumedFinalPlayerCount = (int)Math.Floor(playerOwnedCount / 2.0);
			PreSaleAmount.Value = (maxAmount > assumedFinalPlayerCount) ? assumedFinalPlayerCount : maxAmount;

			PreSalePrice.Value = (int)Math.Ceiling(unitValue);
		};
		SiloVaultPanel.OverrideAction = BoathouseVaultPanel.OverrideAction;

		// In the tutorial, a true result from StartFTUE grants one item and plays the empty-vault
		// line; otherwise it prompts the player to pick an item.
		if (tradeSellDialog._ftueActive)
		{
			if (BoathouseVaultPanel.StartFTUE())
			{
				InventoryHelper.Currency.Add("Apple_01", 1, "TradeSellDialog");
				tradeSellDialog.SpeechForFTUE("seafarer_ftue_empty");
			}
			else
			{
				tradeSellDialog.SpeechForFTUE("seafarer_ftue_select");
			}
		}
	}
}
