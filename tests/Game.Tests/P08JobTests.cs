using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Farm production and creatures (jobs 1-11) from the start, as host/ starts the game: planting
/// and harvesting crops, milling, crafting at a workshop, fast finishes, storage upgrades, the
/// back forty, critter habitats, foragers, hero adventures and prized animals.
/// </summary>
public class P08JobTests : GameTest
{
	static SVInventory Currency
	{
		get { return SVPlayer.Instance.GetInventory("currency"); }
	}

	/// <summary>
	/// A crop plot of the farm, with its stage and its tap handler.
	/// </summary>
	static GenericCropStage AddPlot()
	{
		GameObject plot = AddEntity((string)PelneVexDatabase.GetSetting("FarmPlot"), new Vector3(40f, 0f, 40f));
		GenericCropStage stage = plot.AddComponent<GenericCropStage>();
		plot.AddComponent<GenericCrop>();
		EngineLoop.Run(2);
		return stage;
	}

	/// <summary>
	/// Job 1: the seed tool dropped on an empty plot pays the crop's cost and starts it growing.
	/// </summary>
	[Fact]
	public void PlantingACropPaysItsCostAndStartsItGrowing()
	{
		StartGame();
		GenericCropStage plot = AddPlot();
		ProtoCrop wheat = PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>("crop_wheat");
		Currency.Add(wheat.costType, wheat.costAmount, "test");
		int coins = Currency.GetCount(wheat.costType);

		Assert.True(plot.OnInteract(wheat.id));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(coins - wheat.costAmount, Currency.GetCount(wheat.costType));
		Assert.Equal(GenericCropState.Seeded, plot.CurrentState);
		Assert.Equal(wheat.id, plot.GetCropId());
		Assert.True(plot.GetWaitTime() > 0);
	}

	/// <summary>
	/// Job 2: a grown crop harvested pays out its loot table and leaves the plot empty.
	/// </summary>
	[Fact]
	public void HarvestingAGrownCropPaysItsLootAndEmptiesThePlot()
	{
		StartGame();
		GenericCropStage plot = AddPlot();
		plot.SetProtoCrop(PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>("crop_wheat"), true);
		plot.CompleteMill();
		Assert.Equal(GenericCropState.Grown, plot.CurrentState);
		int wheat = Currency.GetCount("wheat");

		Assert.True(plot.OnInteract(MillStage.HARVEST_TOOL));
		EngineLoop.Run(30 * 3);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(wheat + 2, Currency.GetCount("wheat"));
		Assert.Equal(GenericCropState.Idle, plot.CurrentState);
		Assert.Null(plot.GetCropId());
	}

	/// <summary>
	/// Job 2, a full silo: the harvest is refused (a toast offers the upgrade), and the crop
	/// stays grown on its plot with nothing paid out.
	/// </summary>
	[Fact]
	public void AGrownCropIsNotHarvestedIntoAFullSilo()
	{
		StartGame();
		GenericCropStage plot = AddPlot();
		plot.SetProtoCrop(PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>("crop_wheat"), true);
		plot.CompleteMill();
		FarmStorageManager storage = FarmStorageManager.Instance;
		Currency.Add("wheat", storage.CurrentItemLimit(FarmStorageType.Silo) - storage.GetTotalItemsCount(FarmStorageType.Silo), "test");
		int wheat = Currency.GetCount("wheat");

		Assert.False(plot.OnInteract(MillStage.HARVEST_TOOL));
		EngineLoop.Run(30);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(wheat, Currency.GetCount("wheat"));
		Assert.Equal(GenericCropState.Grown, plot.CurrentState);
		Assert.Equal("crop_wheat", plot.GetCropId());
	}

	/// <summary>
	/// Job 3: a recipe fed to an idle mill takes its ingredients and starts the work; once done,
	/// a tap on the mill harvests the recipe's goods.
	/// </summary>
	[Fact]
	public void AMillFedARecipeWorksAndATapHarvestsItsGoods()
	{
		StartGame();
		GameObject go = AddEntity("mill_flour", new Vector3(120f, 0f, 40f));
		MillStage mill = go.AddComponent<MillStage>();
		MillStageTouchController touch = go.AddComponent<MillStageTouchController>();
		EngineLoop.Run(2);
		Currency.Add("wheat", 3, "test");
		int wheat = Currency.GetCount("wheat");
		int flour = Currency.GetCount("flour");

		Assert.True(mill.OnInteract("wheat"));
		Assert.Equal(wheat - 3, Currency.GetCount("wheat"));
		Assert.True(mill.GetWaitTime() > 0);
		mill.CompleteMill();
		touch.OnTouch(new SVTapEvent(new TapGesture()));
		EngineLoop.Run(30 * 3);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(flour + 1, Currency.GetCount("flour"));
		Assert.True(mill.Interact, "the harvested mill is not idle again");
	}

	/// <summary>
	/// Job 3, too few ingredients: the mill stays idle and takes nothing.
	/// </summary>
	[Fact]
	public void AMillWithoutTheRecipesIngredientsStaysIdle()
	{
		StartGame();
		GameObject go = AddEntity("mill_flour", new Vector3(120f, 0f, 40f));
		MillStage mill = go.AddComponent<MillStage>();
		EngineLoop.Run(2);
		int wheat = Currency.GetCount("wheat");
		Currency.Add("wheat", 2 - wheat, "test");

		Assert.False(mill.OnInteract("wheat"));

		Assert.Equal(2, Currency.GetCount("wheat"));
		Assert.Equal(0, mill.GetWaitTime());
		Assert.True(mill.Interact, "the mill is not idle");
	}

	/// <summary>
	/// Job 4, a full queue: a workshop takes as many jobs as its level and free slots; the next
	/// one is refused and costs nothing.
	/// </summary>
	[Fact]
	public void AWorkshopWithAFullQueueRefusesTheNextJob()
	{
		StartGame();
		GameObject go = AddEntity("workshop_kitchen", new Vector3(200f, 0f, 40f));
		WorkshopCollect workshop = go.AddComponent<WorkshopCollect>();
		EngineLoop.Run(2);
		KeyValuePair<string, int>[] recipe = { new KeyValuePair<string, int>("wheat", 1) };
		Currency.Add("wheat", 10, "test");
		int queued = 0;
		while (workshop.GetHasAvailableQueueSlot())
		{
			CraftingManager.Instance.StartWork(workshop.GetId(), recipe, 600, "flour", 1, 0);
			queued++;
			Assert.True(queued <= 10, "the queue never fills");
		}
		int wheat = Currency.GetCount("wheat");

		CraftingManager.Instance.StartWork(workshop.GetId(), recipe, 600, "flour", 1, 0);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(workshop.GetLevel() + workshop.ProtoData.freeSlots, queued);
		Assert.Equal(wheat, Currency.GetCount("wheat"));
		Assert.Equal(queued, workshop.GetCurrentJobs().Count);
	}

	/// <summary>
	/// Job 4: a job queued at a workshop takes its ingredients, works, is finished at once for
	/// premium currency, and a tap on the workshop collects the goods.
	/// </summary>
	[Fact]
	public void ACraftingJobQueuedFinishedAndCollectedGivesItsGoods()
	{
		StartGame();
		GameObject go = AddEntity("workshop_kitchen", new Vector3(200f, 0f, 40f));
		WorkshopCollect workshop = go.AddComponent<WorkshopCollect>();
		EngineLoop.Run(2);
		Currency.Add("wheat", 2, "test");
		int wheat = Currency.GetCount("wheat");
		int flour = Currency.GetCount("flour");

		CraftingManager.Instance.StartWork(workshop.GetId(), new[] { new KeyValuePair<string, int>("wheat", 2) }, 600, "flour", 1, 0);
		EngineLoop.Run(2);
		Assert.Equal(wheat - 2, Currency.GetCount("wheat"));
		Assert.NotNull(CraftingManager.Instance.GetWorkingJobByName(workshop.GetId()));
		Assert.True(CraftingManager.Instance.PerformFastFinish(workshop.GetId(), Vector3.zero, 1, "cash"));
		EngineLoop.Run(2);
		workshop.OnTap();
		EngineLoop.Run(30 * 3);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(flour + 1, Currency.GetCount("flour"));
		List<CraftingJob> jobs = CraftingManager.Instance.GetJobsByName(workshop.GetId());
		Assert.True(jobs == null || jobs.Count == 0, "the collected job is still queued");
	}

	/// <summary>
	/// Job 5: a tap on a working mill opens its fast-finish prompt; its button costs premium
	/// currency by the time left and finishes the work at once.
	/// </summary>
	[Fact]
	public void AFastFinishPaysPremiumCurrencyAndFinishesTheWork()
	{
		StartGame();
		GameObject go = AddEntity("mill_flour", new Vector3(120f, 0f, 40f));
		FastFinish fastFinish = go.AddComponent<FastFinish>();
		// The guitar pick manager of the Globals scene has no pick prefab yet: no floating pick.
		fastFinish.HideGuitarPick = true;
		MillStage mill = go.AddComponent<MillStage>();
		MillStageTouchController touch = go.AddComponent<MillStageTouchController>();
		EngineLoop.Run(2);
		Currency.Add("wheat", 3, "test");
		Assert.True(mill.OnInteract("wheat"));
		string premium = GameProtoDatabase.GetHardCostCurrencyName();

		touch.OnTouch(new SVTapEvent(new TapGesture()));
		GameObject finishButton = GameObject.Find("btn-action");
		Assert.True(finishButton != null, "the tap opened no fast-finish prompt");
		int cost = fastFinish.GetFastFinishCost();
		Currency.Add(premium, cost, "test");
		int cash = Currency.GetCount(premium);
		finishButton.SendMessage("OnClick");

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(cost > 0);
		Assert.Equal(cash - cost, Currency.GetCount(premium));
		Assert.Equal(0, mill.GetWaitTime());
		Assert.True(mill.canCollect(), "the fast-finished mill is not done");
	}

	/// <summary>
	/// Job 6: with what the upgrade takes, the silo can be upgraded: a level up and more room.
	/// </summary>
	[Fact]
	public void UpgradingTheSiloRaisesItsLevelAndCapacity()
	{
		StartGame();
		FarmStorageManager storage = FarmStorageManager.Instance;
		Assert.False(storage.CanPurchaseUpgrade(FarmStorageType.Silo));
		foreach (KeyValuePair<string, int> cost in storage.LevelUpRequirements(FarmStorageType.Silo))
		{
			Currency.Add(cost.Key, cost.Value, "test");
		}
		int level = storage.CurrentLevel(FarmStorageType.Silo);
		int next = storage.GetNextStorageCapacity(FarmStorageType.Silo);
		Assert.True(storage.CanPurchaseUpgrade(FarmStorageType.Silo));

		storage.Upgrade(FarmStorageType.Silo);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(level + 1, storage.CurrentLevel(FarmStorageType.Silo));
		Assert.Equal(next, storage.CurrentItemLimit(FarmStorageType.Silo));
		Assert.True(next > 0);
	}

	/// <summary>
	/// Job 9: a forager hired on trial searches for an item, gathers the quantity bought for its
	/// coins, and a tap collects the goods and starts its cooldown.
	/// </summary>
	[Fact]
	public void AHiredForagerSearchesGathersAndATapCollectsTheGoods()
	{
		StartGame();
		GameObject go = AddEntity("forager_shelly", new Vector3(40f, 0f, 200f));
		HirableForagerViewModel viewModel = go.AddComponent<HirableForagerViewModel>();
		HirableForager forager = go.AddComponent<HirableForager>();
		GameObject pick = Resources.Load<GameObject>("Prefabs/Foragers/ForagerPick");
		forager.HeadPickPrefab = pick;
		forager.ShellPickPrefab = pick;
		forager.HeadPickTarget = go.transform;
		forager.ShellPickTarget = go.transform;
		EngineLoop.Run(2);
		string coinsId = (string)PelneVexDatabase.GetSetting("SoftCostCurrency");
		Currency.Add(coinsId, 100, "test");
		int berries = Currency.GetCount("berries");

		forager.HireTrial();
		Assert.Equal(HirableForagerState.ReadyToSearch, viewModel.State);
		forager.SearchFor("berries");
		Assert.Equal(HirableForagerState.Searching, viewModel.State);
		// The search's time is up.
		forager.SetStateEndTimestamp(SVTime.CurrentUnix());
		Assert.True(EngineLoop.RunUntil(() => viewModel.State == HirableForagerState.SearchComplete, 30 * 3), "the search did not complete");
		HirableForagerGatherOption option = forager.GetGatherOptions()[0];
		int coins = Currency.GetCount(coinsId);
		forager.Gather(0);
		Assert.Equal(HirableForagerState.Gathering, viewModel.State);
		Assert.Equal(coins - option.Cost, Currency.GetCount(coinsId));
		forager.SetStateEndTimestamp(SVTime.CurrentUnix());
		Assert.True(EngineLoop.RunUntil(() => viewModel.State == HirableForagerState.GatherComplete, 30 * 3), "the gathering did not complete");
		viewModel.HandleTap();
		EngineLoop.Run(30 * 3);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(berries + option.Quantity, Currency.GetCount("berries"));
		Assert.Equal(HirableForagerState.Cooldown, viewModel.State);
	}

	/// <summary>
	/// Job 7, receiving: a package the web farm sent waits on the truck; unloading it flies its
	/// goods into the inventory and leaves the truck empty. (Sending needs a Facebook session,
	/// which the sign-in stand-in never gives: goods to send stay with the player.)
	/// </summary>
	[Fact]
	public void AGoodsPackageFromTheBackFortyIsUnloadedIntoTheInventory()
	{
		StartGame();
		BackFortyManager backForty = BackFortyManager.Instance;
		int wheat = Currency.GetCount("wheat");
		Currency.Add("wheat", 2, "test");
		backForty.CreateOutgoingPackage("wheat", 2);
		backForty.SendOutgoingPackages();
		Assert.Equal(wheat + 2, Currency.GetCount("wheat"));
		BackFortyPackage package = backForty.CreateIncomingPackage("corn", 4);
		int corn = Currency.GetCount("corn");

		backForty.UnloadPackage(package, backForty.gameObject);
		EngineLoop.Run(30 * 3);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(corn + 4, Currency.GetCount("corn"));
		Assert.Empty(backForty.GetIncomingPackages());
	}

	/// <summary>
	/// Job 8: a treat fed to an idle habitat brings a critter; once it has come, a tap on the
	/// habitat collects its rewards and counts it rescued, and the habitat is idle again.
	/// </summary>
	[Fact]
	public void AFedCritterHabitatBringsACritterWhoseRewardsATapCollects()
	{
		StartGame();
		GameObject go = AddEntity("habitat_meadow", new Vector3(200f, 0f, 200f));
		CritterHabitat habitat = go.AddComponent<CritterHabitat>();
		CritterHabitatTouchController touch = go.AddComponent<CritterHabitatTouchController>();
		EngineLoop.Run(2);
		Currency.Add("treat_seeds", 1, "test");
		int coins = Currency.GetCount("coins");

		Assert.True(habitat.OnInteract("treat_seeds"));
		Assert.Equal(0, Currency.GetCount("treat_seeds"));
		Assert.Equal(CritterHabitatState.Active, habitat.CurrentState);
		Assert.Equal("critter_bunny", habitat.CurrentCritter.id);
		habitat.CompleteHabitat();
		touch.OnTouch(new SVTapEvent(new TapGesture()));
		EngineLoop.Run(30);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(coins + 5, Currency.GetCount("coins"));
		Assert.Equal(1, habitat.crittersRescued["critter_bunny"]);
		Assert.Equal(CritterHabitatState.Idle, habitat.CurrentState);
	}

	/// <summary>
	/// An adventure site of the farm, with its timer (a site without places for unique heroes).
	/// </summary>
	static RuinBehavior AddRuin(string protoId)
	{
		GameObject go = AddEntity(protoId, new Vector3(240f, 0f, 240f));
		go.AddComponent<RuinViewModel>();
		RuinBehavior ruin = go.AddComponent<RuinBehavior>();
		ruin.Unique_FarmHand_Positions = new GameObject[0];
		EngineLoop.Run(2);
		return ruin;
	}

	/// <summary>
	/// Job 10: a farmhand sent from the explore button goes to the site, which explores for its
	/// time, counted as an adventure.
	/// </summary>
	[Fact]
	public void HeroesSentOnAnAdventureSetTheSiteExploring()
	{
		StartGame();
		RuinBehavior ruin = AddRuin("ruin_old_mill");
		HeroManager.Instance.SpawnAndIntroduceLocalHero("hero_rosie");
		EngineLoop.Run(2);

		ruin.StartExploration(new List<string> { "hero_rosie" });
		EngineLoop.Run(2);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(ruin.IsExploring);
		Assert.Equal(new List<string> { "hero_rosie" }, HeroManager.Instance.GetHeroesAtLocation("ruin_old_mill"));
		Assert.InRange(ruin.SecondsRemainingForExploration, 3590, 3600);
		Assert.Equal(1, InventoryHelper.Flags.GetCount("totalAdventures"));
	}

	/// <summary>
	/// Job 11: a prized animal's time up, a tap on its pen opens the collect dialog with its
	/// rewards; the dialog closed, the rewards are paid and the pen is idle again.
	/// </summary>
	[Fact]
	public void APrizedAnimalsRewardsAreCollectedFromItsDialog()
	{
		StartGame();
		RuinBehavior pen = AddRuin("ruin_prized_cow");
		pen.StartExploration(new List<string>());
		pen.PerformFastFinish();
		EngineLoop.Run(30 * 3);
		int coins = Currency.GetCount("coins");

		Assert.True(pen.OnTouch(new SVTapEvent(new TapGesture())));
		EngineLoop.Run(30 * 3);
		PrizedAnimalCollect dialog = (PrizedAnimalCollect)Object.FindObjectOfType(typeof(PrizedAnimalCollect));
		Assert.NotNull(dialog);
		dialog.GetComponent<SVDialog>().CloseDialog(false, true);
		EngineLoop.Run(30);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(coins + 30, Currency.GetCount("coins"));
		Assert.False(pen.IsExploring);
	}
}
