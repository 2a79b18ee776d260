using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The world's jobs (12-16) from the start, as host/ starts the game: editing and placing an
/// entity, expanding land, clearing an obstacle, building in stages, and the gloom on land not
/// yet bought.
/// </summary>
public class P09WorldTests : GameTest
{
	/// <summary>
	/// A plot of land the game data holds that the player can buy now.
	/// </summary>
	static ProtoLandExpansion BuyableExpansion()
	{
		LandExpansionManager manager = LandExpansionManager.Instance;
		ProtoLandExpansion expansion = manager.GetPossibleExpansions()
			.FirstOrDefault(e => !manager.IsHardLocked(e) && e.unlockLevel <= SVLevelManager.Instance.Level);
		Assert.True(expansion != null, "the game data holds no land expansion the player can buy");
		return expansion;
	}

	/// <summary>
	/// An obstacle in the game data: cleared with one costItem, paying out lootTable.
	/// </summary>
	static void AddObstacleData(string id, string costItem, string lootTable, int maxUse)
	{
		ProtoObstacles data = new ProtoObstacles();
		data.id = id;
		data.maxUse = maxUse;
		data.clearingParts = new ProtoObstacleClearingPart[]
		{
			new ProtoObstacleClearingPart
			{
				costItem = costItem,
				costAmount = 1,
				multiRollLoottables = new[] { new KeyValuePair<string, int>(lootTable, 1) },
			},
		};
		PelneVexDatabase.instance.datas[id] = data;
	}

	static RemovableObstacle AddObstacle(string protoId)
	{
		GameObject rock = AddEntity(protoId, new Vector3(90f, 0f, 90f));
		RemovableObstacle obstacle = rock.AddComponent<RemovableObstacle>();
		obstacle.stagePrefab = Resources.Load<GameObject>("Prefabs/Obstacles/ObstacleStage").GetComponent<ObstacleStage>();
		// Its stage is made when it starts.
		EngineLoop.Run(2);
		return obstacle;
	}

	/// <summary>
	/// Job 12: holding an entity for half a second enters edit mode with the entity selected;
	/// confirming the placement deselects it, reports it placed and goes back to play.
	/// </summary>
	[Fact]
	public void HoldingAnEntityEditsItAndConfirmingPlacesIt()
	{
		StartGame();
		GameObject fence = AddEntity("deco_fence", Vector3.zero);
		SVObstruction obstruction = fence.AddComponent<SVObstruction>();
		obstruction.sizeX = 1;
		obstruction.sizeZ = 1;
		HoldToEdit hold = fence.AddComponent<HoldToEdit>();
		GameObject placed = null;
		bool confirmed = false;
		TormeVexNotifications.PlacementDoneHandler done = (item, result) =>
		{
			placed = item;
			confirmed = result;
		};
		TormeVexNotifications.PlacementDone += done;
		try
		{
			Assert.True(hold.OnTouch(new SVHoldEvent(new LongPressGesture())));
			Assert.True(EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() is EditState, 60), "holding did not enter edit mode");
			Assert.True(EntityPlacementController.Instance.IsEntitySelected());

			EntityPlacementController.Instance.PlacementDone(true);

			Assert.Empty(EngineLoop.Exceptions);
			Assert.False(EntityPlacementController.Instance.IsEntitySelected());
			Assert.IsType<PlayState>(SVGameStateManager.Instance.CurrentState());
			Assert.Same(fence, placed);
			Assert.True(confirmed);
		}
		finally
		{
			TormeVexNotifications.PlacementDone -= done;
		}
	}

	/// <summary>
	/// Job 12, selling: a confirmed sale removes the entity and leaves edit mode.
	/// </summary>
	[Fact]
	public void SellingASelectedEntityRemovesIt()
	{
		StartGame();
		GameObject fence = AddEntity("deco_fence", Vector3.zero);
		SVObstruction obstruction = fence.AddComponent<SVObstruction>();
		obstruction.sizeX = 1;
		obstruction.sizeZ = 1;
		SVGameStateManager.Instance.PushGameState(EditState.Instance);
		EntityPlacementController.Instance.SelectEntity(fence);

		EntityPlacementController.Instance.OnSellConfirm();
		EngineLoop.Run(2);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(fence == null, "the sold entity is still on the farm");
		Assert.False(EntityPlacementController.Instance.IsEntitySelected());
		Assert.IsType<PlayState>(SVGameStateManager.Instance.CurrentState());
	}

	/// <summary>
	/// Job 13: buying a plot (with the coins it asks for) pays its expansion parts, owns the plot
	/// and reports the purchase.
	/// </summary>
	[Fact]
	public void ExpandingLandPaysItsPartsAndOwnsThePlot()
	{
		StartGame();
		LandExpansionManager manager = LandExpansionManager.Instance;
		ProtoLandExpansion expansion = BuyableExpansion();
		string coinName = (string)PelneVexDatabase.GetSetting("SoftCostCurrency");
		InventoryHelper.Currency.Add(coinName, expansion.unlockCoins, "test");
		Dictionary<string, int> costs = expansion.GetCostRequirements()
			.GroupBy(cost => cost.Key)
			.ToDictionary(group => group.Key, group => group.Sum(cost => cost.Value));
		Dictionary<string, int> before = new Dictionary<string, int>();
		foreach (KeyValuePair<string, int> cost in costs)
		{
			InventoryHelper.Currency.Add(cost.Key, cost.Value, "test");
			before[cost.Key] = InventoryHelper.Currency.GetCount(cost.Key);
		}
		ProtoLandExpansion purchased = null;
		LandExpansionManager.CoinExpansionPurchasedHandler handler = (e, price) => purchased = e;
		LandExpansionManager.OnExpansionPurchased += handler;
		try
		{
			manager.OnPurchaseExpansion(expansion);

			Assert.Empty(EngineLoop.Exceptions);
			Assert.True(manager.IsPurchased(expansion.id));
			Assert.Same(expansion, purchased);
			foreach (KeyValuePair<string, int> cost in costs)
			{
				Assert.Equal(before[cost.Key] - cost.Value, InventoryHelper.Currency.GetCount(cost.Key));
			}
		}
		finally
		{
			LandExpansionManager.OnExpansionPurchased -= handler;
		}
	}

	/// <summary>
	/// Job 13: a plot dearer than the player's coins is not bought and costs nothing.
	/// </summary>
	[Fact]
	public void ExpandingLandWithoutTheCoinsIsRefused()
	{
		StartGame();
		LandExpansionManager manager = LandExpansionManager.Instance;
		ProtoLandExpansion expansion = BuyableExpansion();
		string coinName = (string)PelneVexDatabase.GetSetting("SoftCostCurrency");
		int coins = InventoryHelper.Currency.GetCount(coinName);
		int unlockCoins = expansion.unlockCoins;
		expansion.unlockCoins = coins + 1;
		try
		{
			manager.OnPurchaseExpansion(expansion);

			Assert.False(manager.IsPurchased(expansion.id));
			Assert.Equal(coins, InventoryHelper.Currency.GetCount(coinName));
		}
		finally
		{
			expansion.unlockCoins = unlockCoins;
		}
	}

	/// <summary>
	/// Job 14: the obstacle's tool dropped on it spends the tool; the stage pays out its loot and
	/// the last use removes the obstacle from the farm.
	/// </summary>
	[Fact]
	public void ClearingAnObstacleSpendsItsToolAndRemovesIt()
	{
		StartGame();
		AddObstacleData("obstacle_rock", "axe", "obstacle_loot", 1);
		RemovableObstacle obstacle = AddObstacle("obstacle_rock");
		SVInventory currency = SVPlayer.Instance.GetInventory("currency");
		currency.Add("axe", 1, "test");
		int axes = currency.GetCount("axe");

		Assert.True(obstacle.OnInteract("axe"));
		Assert.Equal(axes - 1, currency.GetCount("axe"));
		Assert.True(EngineLoop.RunUntil(() => obstacle == null, 30 * 5), "the cleared obstacle is still on the farm");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Job 14: another tool clears nothing and costs nothing.
	/// </summary>
	[Fact]
	public void ClearingAnObstacleWithAnotherToolChangesNothing()
	{
		StartGame();
		AddObstacleData("obstacle_rock", "axe", "obstacle_loot", 1);
		RemovableObstacle obstacle = AddObstacle("obstacle_rock");
		SVInventory currency = SVPlayer.Instance.GetInventory("currency");
		currency.Add("wheat", 1, "test");
		int wheat = currency.GetCount("wheat");

		obstacle.OnInteract("wheat");
		EngineLoop.Run(30 * 2);

		Assert.True(obstacle != null);
		Assert.False(obstacle.Completed);
		Assert.Equal(wheat, currency.GetCount("wheat"));
	}

	/// <summary>
	/// Job 14: an obstacle used more than once stays after a clear, cooling down with one use
	/// fewer left.
	/// </summary>
	[Fact]
	public void AnObstacleWithUsesLeftStaysAfterAClear()
	{
		StartGame();
		AddObstacleData("obstacle_tree", "axe", "obstacle_loot", 2);
		RemovableObstacle obstacle = AddObstacle("obstacle_tree");
		SVInventory currency = SVPlayer.Instance.GetInventory("currency");
		currency.Add("axe", 1, "test");

		obstacle.OnInteract("axe");
		EngineLoop.Run(30 * 2);

		Assert.True(obstacle != null, "an obstacle with a use left was removed");
		Assert.False(obstacle.Completed);
		Assert.Equal(1, obstacle.getNumUsesRemaining);
	}

	/// <summary>
	/// A plot bought comes with the obstacles the game data sets (one rock), placed inside it.
	/// </summary>
	[Fact]
	public void ABoughtPlotComesWithItsRockInsideIt()
	{
		StartGame();
		ProtoLandExpansion expansion = BuyableExpansion();
		int rocks = SVEntitiesManager.GetWorldEntitiesByProtoId("obstacle_rock").Count;

		LandExpansionManager.Instance.PerformExpansion(expansion);

		Assert.Empty(EngineLoop.Exceptions);
		List<GameObject> placed = SVEntitiesManager.GetWorldEntitiesByProtoId("obstacle_rock").ToList();
		Assert.Equal(rocks + 1, placed.Count);
		Assert.Equal(expansion.id, LandExpansionManager.Instance.GetId(placed.Last().transform.position));
	}

	/// <summary>
	/// Job 15: a building started goes through its construction site and finishes: complete,
	/// and reported.
	/// </summary>
	[Fact]
	public void StartingConstructionFinishesTheBuilding()
	{
		StartGame();
		GameObject barnObject = AddEntity("building_barn", new Vector3(-90f, 0f, -90f));
		MultiStageBuilding barn = barnObject.AddComponent<MultiStageBuilding>();
		barn.ConstructionSitePrefab = Resources.Load<GameObject>("Prefabs/Buildings/ConstructionSite");
		string finished = null;
		SVGameNotifications.BuildingConstructionCompleteHandler handler = id => finished = id;
		SVGameNotifications.BuildingConstructionComplete += handler;
		try
		{
			barn.StartConstruction(PelneVexDatabase.GetDataByTypeAndId<IProtoMultiStageBuilding>("building_barn"));
			Assert.False(barn.Complete);

			Assert.True(EngineLoop.RunUntil(() => barn.Complete, 30 * 10), "the building did not finish");
			Assert.Empty(EngineLoop.Exceptions);
			Assert.Equal("building_barn", finished);
		}
		finally
		{
			SVGameNotifications.BuildingConstructionComplete -= handler;
		}
	}

	/// <summary>
	/// Job 16: an entity on land not yet bought is under the gloom (polluted); buying the land
	/// lifts it and tells the entity.
	/// </summary>
	[Fact]
	public void GloomOnLandNotBoughtLiftsWhenTheLandIsBought()
	{
		StartGame();
		ProtoLandExpansion expansion = BuyableExpansion();
		GameObject shed = AddEntity("deco_fence", expansion.position);
		int layer = shed.layer;
		PollutionProbe probe = shed.AddComponent<PollutionProbe>();
		PollutableEntityManager.Instance.EntityDidLoadCallback(shed);
		EngineLoop.Run(2);
		Assert.True(PollutableEntityManager.Instance.IsPolluted(shed));

		LandExpansionManager.Instance.PerformExpansion(expansion);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.False(PollutableEntityManager.Instance.IsPolluted(shed));
		Assert.Equal(layer, shed.layer);
		Assert.Equal(new[] { false }, probe.Changes);
	}

	/// <summary>
	/// Records what the gloom tells an entity.
	/// </summary>
	public class PollutionProbe : MonoBehaviour, IPollutableCallbacks
	{
		public readonly List<bool> Changes = new List<bool>();

		public void OnPolluteChange(bool isPollute)
		{
			Changes.Add(isPollute);
		}
	}
}
