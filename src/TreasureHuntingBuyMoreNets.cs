/*
 * Fills the buy-more-nets dialog with offer cards and restores the tool UI when it closes. Start
 * disperses the HUD, adds cards for three net types and refreshes the HUD resource displays from
 * the currency inventory. It then either hides an open MultiToolInteractionWindow or, when there
 * is none but a TreasureHuntingSearch exists, sets a flag. OnDialogClosing undoes whichever of
 * these was chosen.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SVDialog))]
public class TreasureHuntingBuyMoreNets : MonoBehaviour
{
	public GameObject cardPrefab;

	public GameObject grid;

	private MultiToolInteractionWindow MTIWindow;

	private bool MTIFlag;

	private TreasureHuntingSearch THSearch;

	private void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);
		StatManager.Instance.TrackCount("game_actions", "treasure_hunting", "view_buy_nets", null, null, null, 1);
		string hardCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		string[] netTypes = new string[3] { "Net_Rare_01", "Net_Uncommon_01", "Net_Common_01" };
		List<ProtoInventoryItem> packItems = new List<ProtoInventoryItem>(0);
		foreach (string netType in netTypes)
		{
			// Cleared for each net type so that packs for one net are not listed under the next.
			packItems.Clear();
			ProtoInventoryItem netItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(netType);
			TreasureHuntingBuyMoreNetsCard card = UIHelper.AddChild(grid, cardPrefab).GetComponent<TreasureHuntingBuyMoreNetsCard>();
			card.Setup(netType, netItem.purchaseCosts);
			// For each net the grid order is: the net's own cost, single-net items that override
			// to it, the net at its hard-cash price, then multi-net packs. Items with an override
			// amount of 0 or less are skipped.
			foreach (ProtoInventoryItem candidate in PelneVexDatabase.GetDataByType<ProtoInventoryItem>(true).Values)
			{
				if (candidate.craftingRewardOverride == netType && candidate.craftingRewardAmountOverride > 0)
				{
					if (candidate.craftingRewardAmountOverride > 1)
					{
						packItems.Add(candidate);
						continue;
					}
					card = UIHelper.AddChild(grid, cardPrefab).GetComponent<TreasureHuntingBuyMoreNetsCard>();
					card.Setup(netType, candidate.purchaseCosts);
				}
			}
			card = UIHelper.AddChild(grid, cardPrefab).GetComponent<TreasureHuntingBuyMoreNetsCard>();
			card.Setup(netType, new KeyValuePair<string, int>[1]
			{
				new KeyValuePair<string, int>(hardCurrency, netItem.hardCashPrice)
			});
			foreach (ProtoInventoryItem packItem in packItems)
			{
				card = UIHelper.AddChild(grid, cardPrefab).GetComponent<TreasureHuntingBuyMoreNetsCard>();
				card.Setup(netType, packItem.purchaseCosts, packItem.id, packItem.craftingRewardAmountOverride);
			}
		}
		SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
		SVHud hud = base.gameObject.GetComponent<SVHud>();
		foreach (SVHudResourceDisplay resourceDisplay in hud.ResourceDisplays)
		{
			int count = inventory.GetCount(resourceDisplay.ResourceName);
			// Coin and key displays use the default tween; every other resource display is set
			// instantly.
			if (resourceDisplay.ResourceName == "coin" || resourceDisplay.ResourceName == "key")
			{
				resourceDisplay.SetDisplayAmount(resourceDisplay.ResourceName, count, 0);
			}
			else
			{
				resourceDisplay.SetDisplayAmount(resourceDisplay.ResourceName, count, 0, instantTween: true);
			}
		}
		MTIWindow = SVUIManager.Instance.GetComponentInChildren<MultiToolInteractionWindow>();
		THSearch = SVUIManager.Instance.GetComponentInChildren<TreasureHuntingSearch>();
		if (MTIWindow != null)
		{
			MTIWindow.gameObject.SetActive(value: false);
		}
		else if (THSearch != null)
		{
			MTIFlag = true;
		}
	}

	private void OnDialogClosing()
	{
		// Exactly one branch runs: re-show the hidden window, reset the search tool, or undo the
		// HUD disperse started in Start.
		if (MTIWindow != null)
		{
			MTIWindow.gameObject.SetActive(value: true);
			MTIWindow = null;
		}
		else if (MTIFlag)
		{
			if (THSearch != null)
			{
				THSearch.ResetTool();
			}
			MTIFlag = false;
		}
		else
		{
			HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);
		}
	}
}
