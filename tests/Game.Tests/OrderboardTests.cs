using System;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using Xunit;

/// <summary>
/// The orderboard's rules, once the entities are loaded
/// (SVEntityChunkManager.LoadAddedEntitiesComplete): filling and skipping orders, and the board's
/// orders in the save.
/// </summary>
public class OrderboardTests : GameTest
{
	/// <summary>
	/// The game data's board of two slots whose first orders are scripted: 2 wheat for 10 coins
	/// and 3 xp, then 1 corn for 5 coins, then 1 wheat. Skipped slots wait a minute.
	/// </summary>
	const string kBoardId = "farm_orders";
	static List<Order> BoardOrders()
	{
		Assert.True(EngineLoop.RunUntil(() =>
		{
			List<Order> current = OrderboardManager.Instance.GetOrders(kBoardId);
			return current != null && current.Count == 2;
		}, kMaxFrames), "the board did not get its orders");
		return OrderboardManager.Instance.GetOrders(kBoardId);
	}

	/// <summary>
	/// Skipping: the order leaves play until the skip wait ends, and can't be filled.
	/// </summary>
	[Fact]
	public void SkippingAnOrderEmptiesItsSlotForTheSkipWait()
	{
		StartGame();
		BoardOrders();

		OrderboardManager.Instance.SkipOrder(kBoardId, 1);

		Order skipped = OrderboardManager.Instance.GetSpecificOrder(kBoardId, 1);
		Assert.True(skipped.IsInSkipCooldown);
		Assert.False(skipped.IsActive);
		Assert.False(OrderboardManager.Instance.FillOrder(kBoardId, 1));
		Assert.Empty(OrderboardManager.Instance.GetPendingRewards(kBoardId));
	}

	/// <summary>
	/// The orders are saved with the board and come back with their tasks, rewards and skip wait.
	/// </summary>
	[Fact]
	public void TheBoardsOrdersComeBackFromTheSave()
	{
		StartGame();
		BoardOrders();
		OrderboardManager.Instance.SkipOrder(kBoardId, 1);
		AbstractOrderboard board = OrderboardManager.Instance.GetOrderboard(kBoardId);
		Dictionary<string, object> saved = Json.Deserialize(Json.Serialize(board.GetBlobDataToSave())) as Dictionary<string, object>;

		AbstractOrderboard restored = AbstractOrderboard.CreateOrderboardFromData(board.Data);
		restored.RestoreFromBlobData(saved);

		List<Order> orders = restored.GetCurrentOrders();
		Assert.Equal(2, orders.Count);
		Assert.Equal("wheat:2", orders[0].GetTaskItemString());
		Assert.Equal(10, orders[0].UnboostedCoinAmt);
		Assert.Equal(3, orders[0].UnboostedXpAmt);
		Assert.True(orders[1].IsInSkipCooldown);
	}

	/// <summary>
	/// Generated orders: once the board's scripted orders are used up (the first slot gets
	/// the third), the slot filled gets an order of the board's schema: one wheat task (corn is
	/// locked at level 1) of 1 to 3, for the order loot's 2 xp besides its coins.
	/// </summary>
	[Fact]
	public void WhenTheScriptedOrdersAreUsedUpTheBoardGeneratesOrdersOfItsSchema()
	{
		StartGame();
		BoardOrders();
		InventoryHelper.Currency.Add("wheat", 10, "test");
		InventoryHelper.Currency.Add("corn", 1, "test");

		Assert.True(OrderboardManager.Instance.FillOrder(kBoardId, 0));
		Assert.True(OrderboardManager.Instance.FillOrder(kBoardId, 1));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal("wheat:1", OrderboardManager.Instance.GetSpecificOrder(kBoardId, 0).GetTaskItemString());
		Order generated = OrderboardManager.Instance.GetSpecificOrder(kBoardId, 1);
		Assert.Equal("order_schema", generated.SchemaId);
		OrderTask task = Assert.Single(generated.Tasks);
		Assert.Equal("wheat", task.ItemId);
		Assert.InRange(task.Quantity, 1, 3);
		Assert.Contains(generated.Rewards, reward => reward.ItemId == "xp" && reward.Quantity == 2);
	}
}
