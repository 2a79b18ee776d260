/*
 * Shows one net offer and handles buying it. Setup copies the costs through
 * TreasureHuntingManager.getNetCost and fills the labels, icons, search duration and the
 * background for the net type. The first cost's currency chooses the purchase path: hard currency
 * after confirmation, item costs deducted directly, or a buyout toaster whose acceptance runs
 * BuyThroughCallback to pay in hard currency. Each successful path ends in GrantNet.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class TreasureHuntingBuyMoreNetsCard : MonoBehaviour
{
	public string[] NetTypes = new string[3] { "Net_Common_01", "Net_Uncommon_01", "Net_Rare_01" };

	public UISprite Icon;

	public UILabel NameLabel;

	public GameObject[] NetBackgrounds;

	public UISprite CostIcon;

	public UILabel CostAmount;

	public UILabel DescriptionLabel;

	public GameObject DiscountGroup;

	public UILabel DiscountLabel;

	public UILabel PackLabel;

	private string _netType;

	private KeyValuePair<string, int>[] _purchaseCosts;

	private int _amt;

	private const string TrackingName = "treasure_hunting_buymorenets";

	public void Setup(string netType, KeyValuePair<string, int>[] purchaseCosts, string packName = null, int amt = 1)
	{
		_netType = netType;
		_amt = amt;
		// The costs are copied into a new array, with each amount passed through getNetCost for
		// this net type and currency. At least one entry is needed, because the first cost is read
		// below.
		_purchaseCosts = new KeyValuePair<string, int>[purchaseCosts.Length];
		for (int i = 0; i < purchaseCosts.Length; i++)
		{
			KeyValuePair<string, int> cost = purchaseCosts[i];
			_purchaseCosts[i] = new KeyValuePair<string, int>(cost.Key, TreasureHuntingManager.getNetCost(_netType, cost.Value, cost.Key));
		}
		ProtoInventoryItem netItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(netType);
		bool isPack = !string.IsNullOrEmpty(packName);
		if (isPack)
		{
			if (PackLabel != null)
			{
				// The pack label shows the fixed amount 5 and the discount label the fixed 10,
				// independent of _amt.
				int netAmount = 5;
				PackLabel.gameObject.SetActive(value: true);
				PackLabel.text = ZLoc.T2("Dialogs", "LighthouseNet_Card_NetAmountLabel", new object[2]
				{
					"amount",
					WellezoConvert.ToStringInvariant(netAmount)
				});
			}
			if (DiscountGroup != null)
			{
				DiscountGroup.SetActive(value: true);
			}
			if (DiscountLabel != null)
			{
				int discount = 10;
				DiscountLabel.gameObject.SetActive(value: true);
				DiscountLabel.text = ZLoc.T2("Dialogs", "LighthouseNet_Card_DiscountLabel", new object[2]
				{
					"amount",
					WellezoConvert.ToStringInvariant(discount)
				});
			}
			// A pack card takes its name from the pack item but keeps the net's icon.
			ProtoInventoryItem packItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(packName);
			NameLabel.text = packItem.GetItemName();
		}
		else
		{
			NameLabel.text = netItem.GetItemName();
			if (PackLabel != null)
			{
				PackLabel.gameObject.SetActive(value: false);
			}
			if (DiscountLabel != null)
			{
				DiscountLabel.gameObject.SetActive(value: false);
			}
			if (DiscountGroup != null)
			{
				DiscountGroup.gameObject.SetActive(value: false);
			}
		}
		UIHelper.SetIcon(netItem.icon, Icon, true);
		// Only the first cost is displayed; later entries still count in the purchase checks and
		// deductions.
		string costType = _purchaseCosts[0].Key;
		int costAmount = _purchaseCosts[0].Value;
		ProtoInventoryItem costItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(costType);
		if (DescriptionLabel != null)
		{
			DescriptionLabel.text = ZLoc.T2("Dialogs", "LighthouseNet_CardTimes", new object[2]
			{
				"time",
				SVTime.SecondsAsFormattedString(TreasureHuntingManager.Instance.GetSearchToolDuration(_netType), 2, "dhms%")
			});
		}
		if (costItem != null)
		{
			UIHelper.SetIcon(costItem.icon, CostIcon, true);
		}
		CostAmount.text = WellezoConvert.ToStringInvariant(costAmount);
		// NetBackgrounds is indexed in step with NetTypes, so only the background whose index
		// matches the net type is shown, and none if it matches no entry.
		for (int j = 0; j < NetTypes.Length; j++)
		{
			bool isCurrentType = netType == NetTypes[j];
			NetBackgrounds[j].SetActive(isCurrentType);
		}
	}

	public void OnClickPurchase()
	{
		string key = _purchaseCosts[0].Key;
		int value = _purchaseCosts[0].Value;
		SVInventory currency = InventoryHelper.Currency;
		string hardCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		// A hard-currency offer checks the balance against the first cost only and deducts after
		// the player confirms.
		if (key == hardCurrency)
		{
			if (currency.GetCount(hardCurrency) < value)
			{
				TormeVexNotifications.RaiseNeedMorePremiumCurrency("treasure_hunting", TrackingName, value);
			}
			else
			{
				InventoryHelper.ConfirmCurrencyDeduction(hardCurrency, value, currency, TrackingName, delegate
				{
					currency.Remove(hardCurrency, value, TrackingName, "Treasure hunting buy more nets purchase");
					StatManager.Instance.TrackEconomy(-value, key, "outflow", "treasure_hunting", "buy_more_nets", _netType);
					GrantNet();
				});
			}
		}
		else if (InventoryHelper.CheckItems(_purchaseCosts, currency))
		{
			// Every cost entry is deducted, but economy tracking records only the first cost's
			// amount and currency.
			int model = 0;
			InventoryHelper.DeductRequirements(_purchaseCosts, currency, ref model, null, TrackingName);
			InventoryHelper.AddProgress(1);
			StatManager.Instance.TrackEconomy(-value, key, "outflow", "treasure_hunting", "buy_more_nets", _netType);
			GrantNet();
		}
		else
		{
			// Missing items lead to a buyout offer; the message wording depends on whether the
			// cost is the soft currency.
			string message;
			if ((string)PelneVexDatabase.GetSetting("SoftCostCurrency") == key)
			{
				ProtoInventoryItem costItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(key);
				message = ZLoc.T2("Dialogs", "TreasureHunting_BuyThroughCoins", new object[2]
				{
					"itemName",
					costItem.GetItemNameToken(1)
				});
			}
			else
			{
				ProtoInventoryItem costItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(key);
				message = ZLoc.T2("Dialogs", "TreasureHunting_BuyThrough", new object[2]
				{
					"itemName",
					costItem.GetItemNameToken(1)
				});
			}
			// Priced in hard currency, since BuyThroughCallback compares it with the hard-currency
			// balance.
			int remainingItemsCost = InventoryHelper.GetRemainingItemsCost(_purchaseCosts, currency);
			ToasterHelper.ShowBuyoutToaster(message, string.Empty, remainingItemsCost, delegate
			{
				BuyThroughCallback();
			}, checkInventory: true);
		}
	}

	private void BuyThroughCallback()
	{
		SVInventory currency = InventoryHelper.Currency;
		SVToaster.DismissAllToasters();
		// Recomputed when the toaster is accepted, so it reflects the inventory at that moment.
		int remainingItemsCost = InventoryHelper.GetRemainingItemsCost(_purchaseCosts, currency);
		string hardCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		if (currency.GetCount(hardCurrency) < remainingItemsCost)
		{
			TormeVexNotifications.RaiseNeedMorePremiumCurrency("treasure_hunting", TrackingName, remainingItemsCost);
		}
		else
		{
			int crownCost = InventoryHelper.GetRemainingItemsCost(_purchaseCosts, currency);
			// Only hard currency is removed in this callback; cost items already held stay in the
			// inventory.
			InventoryHelper.ConfirmCurrencyDeduction(hardCurrency, crownCost, currency, TrackingName, delegate
			{
				currency.Remove(hardCurrency, crownCost, TrackingName, "Treasure hunting more nets buy through");
				StatManager.Instance.TrackEconomy(-crownCost, hardCurrency, "outflow", "treasure_hunting", "buy_more_nets", _netType);
				GrantNet();
			});
		}
	}

	private void GrantNet()
	{
		// Grants _amt of the net type, which is 1 unless a pack amount was passed, animated from
		// the card's icon.
		UIHelper.DooberReward(_netType, _amt, Icon.transform.position);
	}
}
