using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The world from the start, as host/ starts the game and a player plays it: the
/// new farm's hay bale held into edit mode, its rocks cleared with the tool their window offers, land
/// expanded from a tap on the plot, a building built in stages, the gloom vacuumed off a plot.
/// </summary>
public class WorldTests : GameTest
{
	/// <summary>
	/// A finger held on the entity where it shows on the screen for the seconds given, then lifted.
	/// </summary>
	static void HoldEntity(GameObject entity, float seconds)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(entity.transform.position);
		FingerGestures.FeedFinger(0, new Vector2(screen.x, screen.y));
		EngineLoop.RunSeconds(seconds);
		FingerGestures.LiftFinger(0);
		EngineLoop.Run(2);
	}

	/// <summary>
	/// A player's tap on the farm's ground at the world point, where it shows on the screen.
	/// </summary>
	static void TapGround(Vector3 worldPoint)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(worldPoint);
		Assert.True(screen.x >= 0f && screen.x <= Screen.width && screen.y >= 0f && screen.y <= Screen.height, "the point is off the screen: " + screen);
		FingerGestures.FeedFinger(0, new Vector2(screen.x, screen.y));
		EngineLoop.Run(2);
		FingerGestures.LiftFinger(0);
		EngineLoop.Run(2);
	}

	/// <summary>
	/// A player's finger dragged across the farm, which pans the camera: put down at one screen
	/// point, moved to the other in steps, lifted.
	/// </summary>
	static void DragFarm(Vector2 from, Vector2 to)
	{
		const int kSteps = 10;
		for (int i = 0; i <= kSteps; i++)
		{
			FingerGestures.FeedFinger(0, from + (to - from) * (i / (float)kSteps));
			EngineLoop.Run(1);
		}
		FingerGestures.LiftFinger(0);
		EngineLoop.Run(2);
	}

	static GameObject[] Entities(string protoId)
	{
		return SVEntitiesManager.Instance.GetComponentsInChildren<SVDataScript>()
			.Where(d => d.ProtoInstanceName == protoId)
			.Select(d => d.gameObject)
			.ToArray();
	}

	/// <summary>
	/// Holding the new farm's hay bale enters edit mode with it selected; the placement
	/// HUD's store button sends it to the back porch (its data's market category) and play comes back.
	/// </summary>
	[Fact]
	public void HoldingTheHayBaleEditsItAndStoreSendsItToTheBackPorch()
	{
		StartGame();
		GameObject bale = Entity("deco_haybale");
		Assert.True(bale != null, "the new farm holds no hay bale");

		HoldEntity(bale, 1.5f);
		Assert.IsType<EditState>(SVGameStateManager.Instance.CurrentState());
		Assert.True(EntityPlacementController.Instance.IsEntitySelected());

		Tap(Shown("Store"));
		Assert.True(EngineLoop.RunUntil(() => bale == null, 30 * 5), "the stored hay bale is still on the farm");

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Contains("deco_haybale", BackPorchManager.Instance.GetStoredItems().Select(i => i.Key));
		Assert.IsType<PlayState>(SVGameStateManager.Instance.CurrentState());
	}

	/// <summary>
	/// Moving: in edit mode the held hay bale follows a drag to a free spot, and the
	/// placement HUD's confirm button leaves it there.
	/// </summary>
	[Fact]
	public void MovingTheHayBaleLeavesItWhereItIsPut()
	{
		StartGame();
		GameObject bale = Entity("deco_haybale");
		Vector3 from = bale.transform.position;
		Vector3 to = from + new Vector3(0f, 0f, 10f);

		HoldEntity(bale, 1.5f);
		Vector3 a = Camera.main.WorldToScreenPoint(from);
		Vector3 b = Camera.main.WorldToScreenPoint(to);
		DragFarm(new Vector2(a.x, a.y), new Vector2(b.x, b.y));
		Tap(Shown("Confirm"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.IsType<PlayState>(SVGameStateManager.Instance.CurrentState());
		Assert.True((bale.transform.position - to).magnitude < 5f, "the hay bale stands at " + bale.transform.position + ", not where it was put");
		Assert.Same(bale.transform.parent, SVEntitiesManager.Instance.transform);
	}

	/// <summary>
	/// After a restart: the hay bale dragged onto a rock the saved game loaded is obstructed;
	/// the confirm button is disabled and the bale goes back where it stood.
	/// </summary>
	[Fact]
	public void TheHayBaleCannotBePutOnALoadedRock()
	{
		StartGame();
		EngineLoop.Pause(true);
		Restart();
		GameObject bale = Entity("deco_haybale");
		GameObject rock = Entities("obstacle_rock").First();
		Vector3 from = bale.transform.position;

		HoldEntity(bale, 1.5f);
		Vector3 a = Camera.main.WorldToScreenPoint(from);
		Vector3 b = Camera.main.WorldToScreenPoint(rock.transform.position);
		DragFarm(new Vector2(a.x, a.y), new Vector2(b.x, b.y));
		Assert.False(Shown("Confirm").GetComponent<UIButton>().isEnabled);
		Tap(Shown("Cancel"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(from, bale.transform.position);
	}

	/// <summary>
	/// Selling: the placement HUD's sell button asks first; yes removes the hay bale and pays
	/// its sell price.
	/// </summary>
	[Fact]
	public void SellingTheHayBalePaysItsPrice()
	{
		StartGame();
		GameObject bale = Entity("deco_haybale");
		string coin = (string)PelneVexDatabase.GetSetting("SoftCostCurrency");
		int coins = InventoryHelper.Currency.GetCount(coin);

		HoldEntity(bale, 1.5f);
		Tap(Shown("Sell"));
		Tap(Shown("Button0"));
		EngineLoop.RunSeconds(5f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(bale == null, "the sold hay bale is still on the farm");
		Assert.Equal(coins + 4, InventoryHelper.Currency.GetCount(coin));
		Assert.IsType<PlayState>(SVGameStateManager.Instance.CurrentState());
	}

	/// <summary>
	/// A tap on a rock of the new farm opens its clear window; its axe dragged onto the rock
	/// spends the axe, pays out the rock's loot and removes the rock.
	/// </summary>
	[Fact]
	public void ARockTappedOpensItsWindowAndItsAxeClearsIt()
	{
		StartGame();
		GameObject rock = Entities("obstacle_rock").FirstOrDefault();
		Assert.True(rock != null, "the new farm holds no rock");
		InventoryHelper.Currency.Add("axe", 1, "test");
		int xp = InventoryHelper.Currency.GetCount("xp");

		TapEntity(rock);
		DragOnto(Shown("Tool"), rock);
		Assert.True(EngineLoop.RunUntil(() => rock == null, 30 * 5), "the cleared rock is still on the farm");
		EngineLoop.RunSeconds(5f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(0, InventoryHelper.Currency.GetCount("axe"));
		Assert.Equal(xp + 2, InventoryHelper.Currency.GetCount("xp"));
	}

	/// <summary>
	/// Without an axe the tool clears nothing and the rock stays.
	/// </summary>
	[Fact]
	public void ARockStaysWithoutAnAxe()
	{
		StartGame();
		GameObject rock = Entities("obstacle_rock").FirstOrDefault();

		TapEntity(rock);
		DragOnto(Shown("Tool"), rock);
		EngineLoop.RunSeconds(2f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(rock != null, "a rock was cleared without an axe");
		Assert.False(rock.GetComponent<RemovableObstacle>().Completed);
	}

	/// <summary>
	/// A player at level 2 with the parts the plot beside the home plot asks for (and the coins it
	/// asks to hold) pans the farm to the plot, taps it and taps the expansion dialog's expand
	/// button; the plot is given back.
	/// </summary>
	ProtoLandExpansion ExpandThePlotBeside()
	{
		string coin = (string)PelneVexDatabase.GetSetting("SoftCostCurrency");
		SVInventory currency = InventoryHelper.Currency;
		currency.Add("xp", 100, "test");
		currency.Add(coin, 10, "test");
		currency.Add("deed", 1, "test");
		currency.Add("mallet", 1, "test");
		currency.Add("stake", 2, "test");
		EngineLoop.Run(2);
		Assert.Equal(2, SVLevelManager.Instance.Level);
		ProtoLandExpansion plot = LandExpansionManager.Instance.GetLandExpansion("1,-1");

		DragFarm(new Vector2(1000f, 320f), new Vector2(300f, 320f));
		TapGround(plot.position + new Vector3(-30f, 0f, 20f));
		Tap(Shown("ExpandButton"));
		Assert.True(EngineLoop.RunUntil(() => Shown("ExpandButton") == null, 30 * 3), "the expansion dialog stayed open");
		return plot;
	}

	/// <summary>
	/// A tap on the plot beside the home plot opens its expansion dialog; its expand
	/// button brings the gloom vacuum over the plot, and a drag over the plot's gloom buys it with
	/// its parts; the plot's loot (5 XP) arrives and the rock its data sets stands on it.
	/// </summary>
	[Fact]
	public void ExpandingAPlotAndVacuumingItsGloomBuysIt()
	{
		StartGame();
		int xp = InventoryHelper.Currency.GetCount("xp") + 100;

		ProtoLandExpansion plot = ExpandThePlotBeside();
		Assert.NotNull(GloomVacuumController.Instance.toolUIElement);
		Assert.False(LandExpansionManager.Instance.IsPurchased(plot.id));
		Vector3 a = Camera.main.WorldToScreenPoint(plot.position + new Vector3(-30f, 0f, 20f));
		Vector3 b = Camera.main.WorldToScreenPoint(plot.position + new Vector3(-20f, 0f, 25f));
		DragFarm(new Vector2(a.x, a.y), new Vector2(b.x, b.y));
		EngineLoop.RunSeconds(5f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(LandExpansionManager.Instance.IsPurchased(plot.id), "the plot was not bought");
		SVInventory currency = InventoryHelper.Currency;
		Assert.Equal(0, currency.GetCount("deed") + currency.GetCount("mallet") + currency.GetCount("stake"));
		Assert.Equal(xp + 5, currency.GetCount("xp"));
		Assert.Null(GloomVacuumController.Instance.toolUIElement);
		Assert.Contains(Entities("obstacle_rock"), rock => LandExpansionManager.Instance.GetId(rock.transform.position) == plot.id);
	}

	/// <summary>
	/// A tap elsewhere than the plot's gloom ends the vacuum; the plot stays as it was and
	/// the parts stay with the player.
	/// </summary>
	[Fact]
	public void ATapElsewhereEndsTheVacuumAndBuysNothing()
	{
		StartGame();

		ProtoLandExpansion plot = ExpandThePlotBeside();
		TapGround(Camera.main.ScreenToWorldPoint(new Vector3(100f, 600f, 10f)));
		EngineLoop.RunSeconds(1f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Null(GloomVacuumController.Instance.toolUIElement);
		Assert.False(LandExpansionManager.Instance.IsPurchased(plot.id));
		Assert.Equal(2, InventoryHelper.Currency.GetCount("stake"));
	}

	/// <summary>
	/// A tap on a plot that borders none of the player's land shows the land expansion
	/// toaster's adjacency error, and no dialog.
	/// </summary>
	[Fact]
	public void APlotAwayFromThePlayersLandShowsTheAdjacencyToaster()
	{
		StartGame();
		ProtoLandExpansion plot = LandExpansionManager.Instance.GetLandExpansion("1,-2");
		ProtoLandExpansion warned = null;
		LandExpansionManager.OnViewAdjacentWarn += e => warned = e;

		DragFarm(new Vector2(1000f, 50f), new Vector2(100f, 600f));
		DragFarm(new Vector2(568f, 100f), new Vector2(568f, 400f));
		TapGround(plot.position + new Vector3(-25f, 0f, 30f));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Same(plot, warned);
		Assert.True(EngineLoop.RunUntil(() => Shown("AdjacencyError") != null, 30 * 2), "the adjacency toaster is not shown");
		Assert.Null(Shown("ExpandButton"));
		Assert.False(LandExpansionManager.Instance.IsPurchased(plot.id));
	}

	/// <summary>
	/// The plot beside the home plot, whose data asks only stakes (no deed, no mallet) and
	/// leaves out what the plot holds, opens its expansion dialog on a tap, as a plot asking every
	/// kind of part does.
	/// </summary>
	[Fact]
	public void APlotAskingOnlySomePartsOpensItsExpansionDialog()
	{
		StartGame(() =>
		{
			ProtoLandExpansion data = (ProtoLandExpansion)PelneVexDatabase.instance.datas["1,-1"];
			data.aSymPartRareAmount = 0;
			data.aSymPartUncommonAmount = 0;
			data.dc_plotContains = null;
		});
		string coin = (string)PelneVexDatabase.GetSetting("SoftCostCurrency");
		InventoryHelper.Currency.Add("xp", 100, "test");
		InventoryHelper.Currency.Add(coin, 10, "test");
		InventoryHelper.Currency.Add("stake", 2, "test");
		EngineLoop.Run(2);
		ProtoLandExpansion plot = LandExpansionManager.Instance.GetLandExpansion("1,-1");

		DragFarm(new Vector2(1000f, 320f), new Vector2(300f, 320f));
		TapGround(plot.position + new Vector3(-30f, 0f, 20f));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(Shown("ExpandButton") != null, "the tap opened no expansion dialog");
		Assert.False(LandExpansionManager.Instance.IsPurchased(plot.id));
	}

	/// <summary>
	/// The new farm's shed in ruins, as its construction site shows it (after the site's start),
	/// rebuilt by the player's tap on the site; the shed is given back.
	/// </summary>
	static MultiStageBuilding RebuildTheShed()
	{
		GameObject site = null;
		Assert.True(EngineLoop.RunUntil(() => (site = Shown("Construction_building_shed")) != null, 30 * 5), "the shed's construction site is not shown");
		MultiStageBuilding shed = site.GetComponent<MultiStageConstructionSite>().Building.GetComponent<MultiStageBuilding>();
		Assert.False(shed.Complete);
		EngineLoop.RunSeconds(2f);

		TapEntity(site);
		EngineLoop.RunSeconds(5f);
		Assert.True(site == null, "the construction site is still on the farm");
		return shed;
	}

	/// <summary>
	/// The new farm's shed in ruins stands as its construction site; a tap on the site
	/// rebuilds it: the shed stands complete, is reported built, and its construction loot (3 XP)
	/// arrives.
	/// </summary>
	[Fact]
	public void TheShedInRuinsIsRebuiltByATapOnItsSite()
	{
		StartGame();
		string built = null;
		SVGameNotifications.BuildingConstructionComplete += id => built = id;
		int xp = InventoryHelper.Currency.GetCount("xp");

		MultiStageBuilding shed = RebuildTheShed();

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(shed.Complete);
		Assert.True(shed.gameObject.activeInHierarchy);
		Assert.Equal("building_shed", built);
		Assert.Equal(xp + 3, InventoryHelper.Currency.GetCount("xp"));
	}

	/// <summary>
	/// A shed in ruins is kept through a restart while it waits (its site comes back), and a
	/// rebuilt one stays built.
	/// </summary>
	[Fact]
	public void TheShedKeepsItsConstructionThroughARestart()
	{
		StartGame();
		Assert.True(EngineLoop.RunUntil(() => Shown("Construction_building_shed") != null, 30 * 5), "the shed's construction site is not shown");
		EngineLoop.Pause(true);
		Restart();

		MultiStageBuilding shed = RebuildTheShed();
		EngineLoop.Pause(true);
		Restart();
		EngineLoop.Run(30 * 3);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Null(Shown("Construction_building_shed"));
		GameObject again = Entity("building_shed");
		Assert.True(again != null && again.activeInHierarchy, "the rebuilt shed is not on the farm after the restart");
		Assert.True(again.GetComponent<MultiStageBuilding>().Complete);
	}
}
