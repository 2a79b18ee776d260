using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The wholesaler's timed set of orders (game data wholesaler: 2 wheat for 10 coins and
/// 3 xp, 1 corn for 5 coins, a bulk reward of 50 coins). The board's active time and rest are
/// its tunings; a board that opens with none spends its scripted set at once, so they are set
/// before the boards initialize (once SVEntityChunkManager.AllEntitiesLoaded).
/// </summary>
public class WholesalerTests : GameTest
{
	const string kWholesalerId = "wholesaler";

	/// <summary>
	/// Starts the game; the board's active time and rest (its tunings, which the Globals scene's
	/// tuning manager holds) are known before the boards initialize: the board opens a set that
	/// lasts the hour.
	/// </summary>
	static WholesaleOrderboard ActiveWholesaler()
	{
		StartGame();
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
	/// A tap on the wholesaler's dock on the farm shows its introduction; once it is
	/// closed the wholesaler's orders show, and a tap on an order's sell button with its goods in
	/// the barn fills it: the goods go, the order is done and its cell shows it filled, with no
	/// sell button to take the goods again.
	/// </summary>
	[Fact]
	public void TheWholesalersOrderIsFilledFromItsDialog()
	{
		WholesaleOrderboard board = ActiveWholesaler();
		GameObject dock = Entity("wholesaler_dock");
		Assert.NotNull(dock);
		InventoryHelper.Currency.Add("wheat", 4, "test");

		TapEntity(dock);
		GameObject info = null;
		Assert.True(EngineLoop.RunUntil(() => (info = Shown("WholesalerInfoDialog(Clone)")) != null, kMaxFrames), "no introduction");
		Tap(info.transform.Find("Close").gameObject);
		GameObject dialog = null;
		Assert.True(EngineLoop.RunUntil(() => (dialog = Shown("WholesalerDialog(Clone)")) != null, kMaxFrames), "no orders");
		EngineLoop.Run(2);
		SingleTaskCellViewModel cell = null;
		foreach (SingleTaskCellViewModel shown in dialog.GetComponentsInChildren<SingleTaskCellViewModel>())
		{
			if (shown.HasEnoughItems)
			{
				cell = shown;
			}
		}
		Assert.NotNull(cell);

		Assert.False(cell.transform.Find("Filled").gameObject.activeSelf);

		Tap(cell.transform.Find("Sell").gameObject);

		Assert.Equal(2, InventoryHelper.Currency.GetCount("wheat"));
		Assert.False(board.GetCurrentOrders()[0].IsActive);
		Assert.False(cell.transform.Find("Sell").gameObject.activeSelf);
		Assert.True(cell.transform.Find("Filled").gameObject.activeSelf);
		Assert.True(board.IsActive);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Filling every order of the wholesaler's set completes it: the orders' rewards and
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

			int coins = InventoryHelper.Currency.GetCount("coin");
			GameObject complete = null;
			Assert.True(EngineLoop.RunUntil(() => (complete = Shown("DragonMerchantCompleteDialog(Clone)")) != null, kMaxFrames), "no rewards shown");
			Tap(complete.transform.Find("Collect").gameObject);
			EngineLoop.RunSeconds(3);
			Assert.True(InventoryHelper.Currency.GetCount("coin") >= coins + 50);
			Assert.Empty(EngineLoop.Exceptions);
			Assert.Empty(board.GetPendingRewards());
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
	/// comes in its place), also after its items are reported in reverse.
	/// </summary>
	[Fact]
	public void AFilledWholesaleOrderKeepsItsSlot()
	{
		WholesaleOrderboard board = ActiveWholesaler();
		InventoryHelper.Currency.Add("wheat", 2, "test");

		Assert.True(OrderboardManager.Instance.FillOrder(kWholesalerId, 0));
		EngineLoop.Step();
		Assert.Equal("corn;wheat;", OrderboardManager.Instance.GetReversedOrderItemsStatString(kWholesalerId));

		List<Order> orders = board.GetCurrentOrders();
		Assert.Equal(2, orders.Count);
		Assert.False(orders[0].IsActive);
		Assert.Equal("wheat:2", orders[0].GetTaskItemString());
		Assert.False(board.HasOrderWithItem("wheat"));
		Assert.True(board.HasOrderWithItem("corn"));
		Assert.False(board.HasCompletableOrder());
	}

}
