using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 28, the wholesaler's timed set of orders (game data p11_wholesaler: 2 wheat for 10 coins and
/// 3 xp, 1 corn for 5 coins, a bulk reward of 50 coins). The board's active time and rest are
/// its tunings; a board that opens with none spends its scripted set at once, so they are set
/// before the boards initialize (once SVEntityChunkManager.AllEntitiesLoaded).
/// </summary>
public class P11WholesalerTests : GameTest
{
	const string kWholesalerId = "p11_wholesaler";

	/// <summary>
	/// Starts the game with the board's active time and rest (its tunings) known before the boards
	/// initialize: the board then opens a set that lasts the hour.
	/// </summary>
	static WholesaleOrderboard ActiveWholesaler()
	{
		StartGame(() =>
		{
			TuningManager.Instance.SetTuningValue("p11_wh_" + TimedOrderboard.ACTIVE_DURATION_TUNING, 3600f);
			TuningManager.Instance.SetTuningValue("p11_wh_" + TimedOrderboard.COOLDOWN_DURATION_TUNING, 600f);
		});
		WholesaleOrderboard board = null;
		Assert.True(EngineLoop.RunUntil(() =>
		{
			board = OrderboardManager.Instance.GetOrderboard(kWholesalerId) as WholesaleOrderboard;
			return board != null && board.IsActive && board.ExpirationTimestamp > SVTime.CurrentUnix() + 60
				&& board.GetCurrentOrders().Count == 2;
		}, kMaxFrames), "the wholesaler did not open a set of orders");
		return board;
	}

	/// <summary>
	/// Job 28: filling every order of the wholesaler's set completes it: the orders' rewards and
	/// the bulk reward wait to be collected, and collecting them starts the rest.
	/// </summary>
	[Fact]
	public void FillingTheWholesalersSetPaysTheBulkRewardAndStartsItsRest()
	{
		WholesaleOrderboard board = ActiveWholesaler();
		List<string> completed = new List<string>();
		OrderboardEvent onComplete = id => completed.Add(id);
		TimedOrderboard.BulkOrderComplete += onComplete;
		try
		{
			InventoryHelper.Currency.Add("wheat", 2, "test");
			InventoryHelper.Currency.Add("corn", 1, "test");

			Assert.True(OrderboardManager.Instance.FillOrder(kWholesalerId, 0));
			Assert.Empty(completed);
			Assert.True(board.IsActive);
			Assert.True(OrderboardManager.Instance.FillOrder(kWholesalerId, 1));

			Assert.Empty(EngineLoop.Exceptions);
			Assert.Equal(new[] { kWholesalerId }, completed);
			Assert.False(board.IsActive);
			Assert.Equal(2, board.NumCompletedOrders);
			List<ItemReward> pending = board.GetPendingRewards();
			Assert.Contains(pending, r => r.ItemId == "coin" && r.Quantity == 50);
			Assert.Contains(pending, r => r.IsXp && r.Quantity == 3);

			OrderboardManager.Instance.GrantPendingRewardsSilently(kWholesalerId);
			board.RaiseOrderDismissedOrCollected();
			Assert.True(board.AvailableTimestamp >= SVTime.CurrentUnix() + 590);
			EngineLoop.Step();
			Assert.False(board.IsActive);
		}
		finally
		{
			TimedOrderboard.BulkOrderComplete -= onComplete;
		}
	}

	/// <summary>
	/// A set is not replaced while its rewards wait; an order filled keeps its slot (no new order
	/// comes in its place).
	/// </summary>
	[Fact]
	public void AFilledWholesaleOrderKeepsItsSlot()
	{
		WholesaleOrderboard board = ActiveWholesaler();
		InventoryHelper.Currency.Add("wheat", 2, "test");

		Assert.True(OrderboardManager.Instance.FillOrder(kWholesalerId, 0));
		EngineLoop.Step();

		List<Order> orders = board.GetCurrentOrders();
		Assert.Equal(2, orders.Count);
		Assert.False(orders[0].IsActive);
		Assert.Equal("wheat:2", orders[0].GetTaskItemString());
		Assert.False(board.HasOrderWithItem("wheat"));
		Assert.True(board.HasOrderWithItem("corn"));
		Assert.False(board.HasCompletableOrder());
	}

}
