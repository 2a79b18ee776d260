/*
 * Sells early access to the lighthouse treasure hunt for premium currency from a
 * message-of-the-day card. Start reads the price from a database setting and fills the cost and
 * value labels. The go button logs a click and runs the purchase. The purchase checks the balance
 * and asks for confirmation. Only in the confirmation callback does it deduct currency, grant the
 * gift item, set the purchased flag, re-pick the MOTD cards and send the player to the treasure
 * hunt before closing.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class LighthouseEarlyAccessMOTD : MonoBehaviour, IMotdData
{
	public UILabel costLabel;
	public UILabel valueLabel;

	public const string PurchasedFlag = "LighthouseEarlyAccess_purchased";
	public string GiftGrantItemID;

	/// <summary>
	/// Default price, overwritten in Start by the database setting; if a purchase runs before
	/// Start, this default is charged.
	/// </summary>
	int BuyKeyCost = 1000;

	public ProtoMotd MotdData { get; set; }
	public MotdMainDialog MotdMainDialog { get; set; }

	#region Unity builtin
	void Start()
	{
		StatManager.Instance.TrackCount("hud_clicks", "motd", name, "view");

		BuyKeyCost = (int)PelneVexDatabase.GetSetting("LighthouseEarlyAccessCost");
		if(costLabel!=null)
		{
			costLabel.text = ZLoc.T2("Dialogs", "MOTD_TreasureHuntingIntroEarly_CTAButton_Purchase",
				"price", WellezoConvert.ToStringInvariant(BuyKeyCost));
		}
		if (valueLabel != null)
		{
			// Fallback used when the stamp item is not found. Otherwise the value is three times
			// that item's hard-cash price, so a price of 200 shows 600.
			int amount = 525;
			ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>( "Stamp_Rare_01");
			if (item != null)
				amount = item.hardCashPrice * 3;

			valueLabel.text = ZLoc.T2("Dialogs", "MOTD_TreasureHuntingIntroEarly_StarburstMessaging",
				"amount", WellezoConvert.ToStringInvariant(amount));
		}
	}
	#endregion // Unity builtin

	#region Events called from UI.
	void OnGoClick()
	{
		StatManager.Instance.TrackCount("hud_clicks", "motd", name, "click");
		OnBuyClick();
	}

	void OnCloseClick()
	{
		ClosePanel();
	}

	void OnBuyClick()
	{
		SVInventory invCurrency = SVPlayer.Instance.GetInventory("currency");
		string hardCostCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		// One token tags the shortfall notice, the confirmation and the deduction. MotdData must
		// be assigned before a click, since its id is read here.
		string statToken = "buy_" + this.MotdData.id;

		// With too little currency, the need-more-currency notice gets the full cost and the
		// purchase stops before any confirmation.
		if (invCurrency.GetCount(hardCostCurrency) < BuyKeyCost)
		{
			TormeVexNotifications.RaiseNeedMorePremiumCurrency(statToken, string.Empty, BuyKeyCost);
			return;
		}

		// Nothing changes until the player confirms. The callback deducts before granting, sets
		// the purchased flag before PickCards, and closes last.
		InventoryHelper.ConfirmCurrencyDeduction(hardCostCurrency, BuyKeyCost, invCurrency, statToken, delegate(){
			invCurrency.Remove(hardCostCurrency, BuyKeyCost, statToken, "lighthouse early access");
			GrantItem(GiftGrantItemID);
			StatManager.Instance.TrackEconomy(BuyKeyCost, hardCostCurrency, "outflow", "buythrough_resources", "early_unlock", "purchase", "lighthouse");
			InventoryHelper.SetFlag(PurchasedFlag, 1);
			MotdManager.Instance.PickCards();
			TreasureHuntingManager.GoThere();
			ClosePanel();
		});
	}
	#endregion // Events called from UI.

	/// <summary>
	/// The same ID is looked up as a market item, a loot table and an inventory item. Each lookup
	/// that matches grants on its own, so an ID found in more than one table is granted more than
	/// once.
	/// </summary>
	void GrantItem( string itemID )
	{
		IProtoMarketItem markItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemID);
		ProtoLootTable lootItem = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(itemID);
		ProtoInventoryItem resourceItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>( itemID );

		if( lootItem != null)
		{
			LootArgs lootArgs = new LootArgs(lootItem.id);
			// Loot-table rewards spawn at the world origin with a zero argument.
			LootTableManager.Instance.SpawnDoobersAt(lootArgs, Vector3.zero, 0);
		}

		if (markItem != null)
		{
			InventoryHelper.GrantedMarketItems.Add( itemID, 1, "LighthouseEarlyAccessMOTD", inventoryItem: false );
		}

		if( resourceItem != null )
		{
			SVUIManager.Instance.SprayDoobersForResource( resourceItem.id, 1 );
		}
	}

	public void ClosePanel()
	{
		// The close is logged on every path, including right after a purchase.
		StatManager.Instance.TrackCount("hud_clicks", "motd", name, "close");
		if (this.MotdMainDialog != null)
			SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
		else
			SVUIManager.Instance.CloseDialog(this.gameObject);
	}
}
