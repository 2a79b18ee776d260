using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using Wellezo.Dravalin;

/// <summary>
/// Premium purchases for the event: finishing the current phase, unlocking the next one early, and
/// the last-chance offer.
/// </summary>
public static class CraftingEventV2PurchaseManager
{
	public delegate void OnTimeGateBuyThroughHandler(int amount, string currency, string phaseName, string eventId);
	public static event OnTimeGateBuyThroughHandler OnTimeGateBuyThrough;
	
	public static void BuyThroughCurrentPhase(CraftingEventV2Manager.EventContext context)
	{
		SVInventory inventory = InventoryHelper.Currency;
		if (inventory == null || context == null)
		{
			return;
		}
		
		CraftingEventV2Phase currentPhase = context.CurrentPhase;
		if (currentPhase == null)
		{
			return;
		}
		
		string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		int buyThroughCost = currentPhase.buyThroughCost;
		// Affordability is checked before the confirm dialog opens. Deduction and progress happen
		// only in the confirm callback.
		if (inventory.GetCount(costCurrency) >= buyThroughCost)
		{
			InventoryHelper.ConfirmCurrencyDeduction(costCurrency,
			                                         buyThroughCost,
			                                         inventory,
			                                         "EventPhaseBuyThrough",
			                                         delegate()
			{
				StatManager.Instance.TrackEconomy(buyThroughCost,
				                                  costCurrency, 
				                                  "outflow",
				                                  "event",
				                                  "buy_complete",
				                                  currentPhase.phaseId,
				                                  context.GetStatsGenus());
				
				// Tweens are suppressed around the dialog close and the bulk progress, so the
				// granted progress does not set off competing HUD animations.
				HUDTween.MomentarilyPreventOtherTweens = true;
				SVUIManager.Instance.CloseAllDialogs();
				inventory.Remove(costCurrency, buyThroughCost, "EventPhaseBuyThrough", " phaseId-" + currentPhase.phaseId);
				
				for(int i = 0; i < currentPhase.quest.tasks.Length; i++)
				{
					ProtoQuestTask task = currentPhase.quest.tasks[i];
					if (task.runtimeProgress < task.amount)
					{
						// Adds exactly the remaining amount, so a task can never go past its
						// requirement.
						int amount = task.amount - task.runtimeProgress;
						SVQuestManager.Instance.AddProgress(task,amount, false, false);
					}
				}
				
				HUDTween.MomentarilyPreventOtherTweens = false;
			});
		}
		else
		{
			TormeVexNotifications.RaiseNeedMorePremiumCurrency("events", "phase_buythrough", buyThroughCost);
		}
	}

	public static void BuyThroughCurrentPhaseLock(CraftingEventV2Manager.EventContext context)
	{
		var currentPhase = context.CurrentPhase;
		// Unlock cost comes from the first locked phase, but the state is changed on the current
		// phase, and both must exist.
		var nextPhase = context.GetFirstLockedPhase();
		if (nextPhase == null || currentPhase == null)
		{
			return;
		}

		SVInventory inventory = InventoryHelper.Currency;
		if (inventory == null)
		{
			return;
		}
		
		string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		int buyThroughCost = nextPhase.unlockPrice;
		if (inventory.GetCount(costCurrency) >= buyThroughCost)
		{
			InventoryHelper.ConfirmCurrencyDeduction(costCurrency,
			                                         buyThroughCost,
			                                         inventory,
			                                         "PhaseUnlockBuyThrough",
			                                         delegate()
			{
				// remove currency
				inventory.Remove(costCurrency, buyThroughCost, "PhaseUnlockBuyThrough", " phaseId-" + nextPhase.phaseId);
				

				if (nextPhase.quest != null)
				{
					SVQuestManager.Instance.StartQuest(nextPhase.quest, false);
				}

				if (OnTimeGateBuyThrough != null)
				{
					OnTimeGateBuyThrough(buyThroughCost, costCurrency, nextPhase.phaseId, context.ID);
				}

				// State is set to Unlocked first because StartPhaseIfUnlocked does nothing in any
				// other state.
				currentPhase.state = PhaseStates.Unlocked;
				currentPhase.StartPhaseIfUnlocked();
			});
		}
		else
		{
			TormeVexNotifications.RaiseNeedMorePremiumCurrency("events", "phaseunlock_buythrough", buyThroughCost);
		}
	}

	public static void BuyLastChanceItems(CraftingEventV2Manager.EventContext context)
	{
		var phase = context.GetFinalPhase();
		if (phase == null || phase.rewards == null)
		{
			return;
		}

		var rewards = phase.rewards;
		if (rewards.Count <= 0)
		{
			return;
		}
		
		// When the final rewards include a market item, the market dialog handles the purchase,
		// and the event ends through the state's MarketBuyComplete listener.
		ProtoData marketItem = GetLastChanceMarketItem(context);
		if (marketItem != null)
		{
			Market.OpenDialog(marketItem.id);
			return;
		}

		SVInventory inventory = InventoryHelper.Currency;
		int currencyAmount = context.GetLastChanceBuyPrice();
		string currencyId = context.GetLastChanceBuyCurrency();
		
		string STAT_TOKEN = context.ID + "LastChance";
		
		string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		// Only a shortfall in premium currency is caught before the dialog opens; any other
		// currency goes straight to the confirm step.
		if (costCurrency == currencyId && currencyAmount > 0 && inventory.GetCount(currencyId) < currencyAmount)
		{
			TormeVexNotifications.RaiseNeedMorePremiumCurrency(STAT_TOKEN, STAT_TOKEN, currencyAmount);
			return;
		}

		InventoryHelper.ConfirmCurrencyDeduction(
			currencyId,
			currencyAmount,
			inventory,
			STAT_TOKEN,
			delegate()
			{
				StatManager.Instance.TrackEconomy(-currencyAmount, 
				                                  currencyId, 
				                                  "outflow", 
				                                  "motd", 
				                                  STAT_TOKEN, 
				                                  string.Empty, 
				                                  null);
				
				foreach(var reward in rewards)
				{
					GrantReward(reward.Key, reward.Value, STAT_TOKEN);
				}
				
				inventory.Remove(currencyId, currencyAmount, STAT_TOKEN, null);
				// Rewards are granted and the currency removed before the event ends, because
				// ending changes state.
				context.CraftingMachine.Trigger(CraftingEventV2Manager.Trigger.EndEvent);
			});
	}

	public static ProtoData GetLastChanceMarketItem(CraftingEventV2Manager.EventContext context)
	{
		var phase = context.GetFinalPhase();
		if (phase == null || phase.rewards == null)
		{
			return null;
		}

		var rewards = phase.rewards;
		if (rewards.Count <= 0)
		{
			return null;
		}
		
		foreach(var reward in rewards)
		{
			var itemProto = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(reward.Key);
			if (itemProto is IProtoMarketItem)
			{
				return itemProto;
			}
		}
		
		return null;
	}
	
	private static void GrantReward(string itemId, int amount, string description = null)
	{
		var itemProto = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(itemId);
		if (itemProto is IProtoMarketItem)
		{
			InventoryHelper.GrantedMarketItems.Add(itemId, amount, "GrantCraftingEventV2Reward", false, "from- " + description, true);
			return;
		}
		
		var itemInv = itemProto as ProtoInventoryItem;
		if (itemInv != null && itemInv.customGrantExpression != null)
		{
			itemInv.customGrantExpression.RPNEvaluate(null);
		}
		else
		{
			// The third argument is amount / 6 in integer division, so amounts under 6 pass zero.
			SVUIManager.Instance.SprayUIDoobersForResource(itemId, amount, amount / 6, Vector3.zero);
		}
	}
}
