using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Events whose rewards fly to the HUD as doobers (jobs 41 and 43) from the start, as host/ starts
/// the game: they wait here until the interface has a doober panel and the "grantedItem" inventory
/// is a GrantedMarketItemInventory.
/// </summary>
public class P05RewardJobTests : GameTest
{
	const string kConnect4Id = "p05_connect4";

	const string kCraftingId = "p05_crafting";

	/// <summary>
	/// Starts the game; the event machines start once the world's entities are loaded.
	/// </summary>
	static void StartWithEvents()
	{
		StartGame();
		// The start loads the saved entities without SVEntityChunkManager, so nothing raises its
		// "entities loaded" notice, on which every event machine starts: each event manager hears
		// it here as it would.
		Assert.NotNull(EventV2Manager.Instance);
		if (!SVEntityChunkManager.AllEntitiesLoaded)
		{
			foreach (EventTypeV2Manager manager in EventV2Manager.Instance.GetComponentsInChildren<EventTypeV2Manager>())
			{
				manager.SendMessage("OnEntitiesLoaded");
			}
		}
	}

	static void RunToState(string eventId, Type state)
	{
		bool reached = EngineLoop.RunUntil(() => EventV2Manager.GetEventStateNameStatic(eventId) == state.Name, kMaxFrames);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(reached, eventId + " did not reach " + state.Name + ": " + EventV2Manager.GetEventStateNameStatic(eventId));
	}

	/// <summary>
	/// Job 41: the intro's start button opens the Connect-4 board with an offer set; selling the
	/// four offers of its top row takes the goods, completes the offers and solves the set, and
	/// the board moves on to the next offer set.
	/// </summary>
	[Fact]
	public void SellingARowOfOffersSolvesTheConnect4Set()
	{
		StartWithEvents();
		RunToState(kConnect4Id, typeof(Connect4EventV2ActiveForAllState));
		Connect4EventV2Manager.EventContext context = EventV2Manager.GetEventContextStatic(kConnect4Id) as Connect4EventV2Manager.EventContext;

		GameObject motd = new GameObject("Connect4Intro");
		Connect4EventV2_IntroMOTDViewModel intro = motd.AddComponent<Connect4EventV2_IntroMOTDViewModel>();
		intro.Initialize(null, context);
		intro.StartEvent();
		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(typeof(Connect4EventV2TutorialState).Name, EventV2Manager.GetEventStateNameStatic(kConnect4Id));
		Connect4OfferSet offerSet = context.OfferSetManager.ActiveOfferSet;
		Assert.NotNull(offerSet);
		Assert.Equal(1, context.OfferSetManager.SetCount);

		InventoryHelper.Currency.Add("wheat", 10, "test");
		InventoryHelper.Currency.Add("corn", 10, "test");
		GameObject board = new GameObject("Connect4Board");
		Connect4EventV2_OrderBoardViewModel boardViewModel = board.AddComponent<Connect4EventV2_OrderBoardViewModel>();
		boardViewModel.Initialize(null, context);
		for (int x = 0; x < Connect4OfferSet.GRID_SIZE; x++)
		{
			Connect4Offer offer = offerSet.GetOfferByCoordinates(x, 0);
			Assert.Equal(Connect4OfferState.Fulfilled, offer.State);
			GameObject cell = new GameObject("Offer" + x);
			cell.transform.parent = board.transform;
			Connect4EventV2_OrderBoardOfferViewModel offerViewModel = cell.AddComponent<Connect4EventV2_OrderBoardOfferViewModel>();
			offerViewModel.Initialize(boardViewModel, offer);
			offerViewModel.OnSellClick();
			Assert.Equal(Connect4OfferState.Complete, offer.State);
		}

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(6, InventoryHelper.Currency.GetCount("wheat"));
		Assert.Equal(6, InventoryHelper.Currency.GetCount("corn"));
		Assert.Equal(1, offerSet.NumConnect4s);
		Assert.True(EngineLoop.RunUntil(() => context.OfferSetManager.SetCount == 2, kMaxFrames), "no next offer set after the solved one");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Job 43: the crafting event's intro starts its tutorial; gaining the wheat it asks for opens
	/// the first phase, and the progress tab's buy-through pays the phase's price in cash,
	/// finishes its quest and moves the event on to the phase's reward.
	/// </summary>
	[Fact]
	public void BuyingThroughACraftingPhaseFinishesItAndMovesToTheReward()
	{
		StartWithEvents();
		RunToState(kCraftingId, typeof(CraftingEventV2ActiveForAllState));
		CraftingEventV2Manager.EventContext context = EventV2Manager.GetEventContextStatic(kCraftingId) as CraftingEventV2Manager.EventContext;

		GameObject motd = new GameObject("CraftingIntro");
		CraftingEventV2_IntroMOTDViewModel intro = motd.AddComponent<CraftingEventV2_IntroMOTDViewModel>();
		// No hero's duration to show: the intro's prefab leaves its item empty.
		intro._itemId = string.Empty;
		intro.Initialize(null, context);
		intro.StartEvent();
		Assert.Equal(typeof(CraftingEventV2TutorialState).Name, EventV2Manager.GetEventStateNameStatic(kCraftingId));
		InventoryHelper.Currency.Add("wheat", 1, "test");
		RunToState(kCraftingId, typeof(CraftingEventV2ActiveState));
		Assert.True(SVQuestManager.isQuestActive("p05_cr_phase1_quest"));

		string cash = GameProtoDatabase.GetHardCostCurrencyName();
		InventoryHelper.Currency.Add(cash, 50, "test");
		int cost = context.CurrentPhase.buyThroughCost;
		Assert.Equal(10, cost);
		GameObject tab = new GameObject("CraftingProgress");
		tab.AddComponent<CraftingEventV2_GEM_ProgressViewModel>().Initialize(null, context);
		tab.SendMessage("OnPhaseBuyThroughClicked");

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(40, InventoryHelper.Currency.GetCount(cash));
		Assert.True(SVQuestManager.Instance.GetQuest("p05_cr_phase1_quest").AreTasksComplete());
		Assert.Equal(typeof(CraftingEventV2RewardState).Name, EventV2Manager.GetEventStateNameStatic(kCraftingId));
	}
}
