using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Buying from the market and from a purchase MOTD pack (jobs 17 and 19) from the start. Both
/// reach the player's granted market items (InventoryHelper.GrantedMarketItems), which casts the
/// "grantedItem" inventory to GrantedMarketItemInventory; the start's scene makes that inventory a
/// plain SVInventory, so these wait in tests/pending/ until the scene's Player object holds a
/// GrantedMarketItemInventory named "grantedItem". With it, both pass.
/// </summary>
public class P10MarketBuyTests : GameTest
{
	const string kFence = "deco_fence";

	/// <summary>
	/// The game data the start reads and the shipped data lacks: the lighthouse feature switch
	/// (off), read when the game has loaded.
	/// </summary>
	static void AddStartData()
	{
		ProtoSetting lighthouse = new ProtoSetting();
		lighthouse.id = "LighthouseIsFeatureEnabled";
		lighthouse.expressionValue = new ProtoExpression { rpnStream = new[] { "0" } };
		PelneVexDatabase.instance.datas[lighthouse.id] = lighthouse;
	}

	static MarketCard Card(string itemId)
	{
		MarketCard card = new GameObject("card_" + itemId).AddComponent<MarketCard>();
		card.SetMarketItem(PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemId));
		return card;
	}

	/// <summary>
	/// Job 17: dragging an unlocked card out of the market starts placing its item; confirming the
	/// placement charges its price and completes the buy, and the item stands in the world.
	/// </summary>
	[Fact]
	public void BuyingAndPlacingAMarketItemChargesItsPrice()
	{
		StartGame(AddStartData);
		Assert.NotNull(MarketController.Instance);
		InventoryHelper.Currency.Add("coins", 25, "test");
		int coins = InventoryHelper.Currency.GetCount("coins");
		string completed = null;
		SVGameNotifications.MarketBuyCompleteHandler onComplete = (itemId, item, category, fromInventory, fromStorage) => completed = itemId;
		SVGameNotifications.MarketBuyComplete += onComplete;
		try
		{
			MarketCard card = Card(kFence);
			Assert.False(card.IsLocked);

			UICamera.Drag(card.gameObject, new Vector2(0f, 40f));
			Assert.Empty(EngineLoop.Exceptions);
			Assert.True(SVGameStateManager.Instance.CurrentState() is MarketPlacementState);
			Assert.Same(card.Item, MarketController.Instance.GetPendingItem());

			GameObject.Find("EntityPlacement").GetComponent<EntityPlacementController>().PlacementDone(true);

			Assert.Empty(EngineLoop.Exceptions);
			Assert.Equal(kFence, completed);
			Assert.Equal(coins - 10, InventoryHelper.Currency.GetCount("coins"));
			Assert.Null(MarketController.Instance.GetPendingItem());
			Assert.False(SVGameStateManager.Instance.CurrentState() is MarketPlacementState);
		}
		finally
		{
			SVGameNotifications.MarketBuyComplete -= onComplete;
		}
	}

	/// <summary>
	/// Job 19: buying a card of a purchase MOTD pack with coins charges its price and grants the
	/// item to place for free; the card then counts as bought, and buying it again charges nothing.
	/// </summary>
	[Fact]
	public void BuyingAPackCardGrantsItsItemOnce()
	{
		StartGame(AddStartData);
		InventoryHelper.Currency.Add("coins", 25, "test");
		int coins = InventoryHelper.Currency.GetCount("coins");
		PurchaseMOTD pack = new GameObject("pack").AddComponent<PurchaseMOTD>();
		pack.rewardCards = new PurchaseMOTDSlot[0];

		pack.Purchase(kFence, null);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(coins - 10, InventoryHelper.Currency.GetCount("coins"));
		Assert.Equal(1, InventoryHelper.GrantedMarketItems.GetCount(kFence));
		Assert.True(pack.IsPurchased(kFence, null));

		pack.Purchase(kFence, null);

		Assert.Equal(coins - 10, InventoryHelper.Currency.GetCount("coins"));
	}
}
