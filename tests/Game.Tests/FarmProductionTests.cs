using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// Farm production and creatures from the start, as host/ starts the game: the player
/// taps the entity of the new farm (or a HUD button), acts in the window or dialog that opens, and
/// the result lands in the game's state.
/// </summary>
public class FarmProductionTests : GameTest
{
	static SVInventory Currency
	{
		get { return SVPlayer.Instance.GetInventory("currency"); }
	}

	/// <summary>
	/// A player's tap on the bare ground of the farm (the screen's lower left), away from every
	/// entity: it closes a tool window.
	/// </summary>
	internal static void TapGround()
	{
		FingerGestures.FeedFinger(0, new Vector2(60f, 60f));
		EngineLoop.Run(2);
		FingerGestures.LiftFinger(0);
		EngineLoop.Run(2);
	}

	/// <summary>
	/// The tool of the tool window's cell at the anchor.
	/// </summary>
	internal static GameObject ToolAt(string anchor)
	{
		GameObject shown = Shown(anchor);
		Assert.True(shown != null, "no " + anchor + " shown");
		Transform tool = shown.GetComponentInChildren<CropToolBase>().transform;
		return tool.gameObject;
	}

	/// <summary>
	/// A tap on an empty plot of the new farm opens the seed picker; the wheat seed dragged
	/// onto the plot pays the crop's cost and starts it growing.
	/// </summary>
	[Fact]
	public void APlotTappedAndSeededWithWheatGrowsIt()
	{
		StartGame();
		GameObject plot = Entity("plot");
		ProtoCrop wheat = PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>("crop_wheat");
		// The player's savings (a new game starts with none).
		Currency.Add(wheat.costType, 20, "test");
		int coins = Currency.GetCount(wheat.costType);

		TapEntity(plot);
		DragOnto(ToolAt("Anchor0"), plot);

		Assert.Empty(EngineLoop.Exceptions);
		GenericCropStage stage = plot.GetComponent<GenericCropStage>();
		Assert.Equal("crop_wheat", stage.GetCropId());
		Assert.Equal(GenericCropState.Seeded, stage.CurrentState);
		Assert.Equal(coins - wheat.costAmount, Currency.GetCount(wheat.costType));
	}

	/// <summary>
	/// A saved game whose farm holds the entity with its scripts' saved parts, as the game saves
	/// them (and the prefab its new-farm entry names, if any); the start loads it instead of the
	/// new farm.
	/// </summary>
	static void SaveGameWith(string protoId, Vector3 position, string script, Dictionary<string, object> part, string prefab = null)
	{
		Dictionary<string, object> entity = new Dictionary<string, object>
		{
			{ "id", protoId }, { "x", position.x }, { "y", position.y }, { "z", position.z },
			{ "data", new Dictionary<string, object> { { script, part } } },
		};
		if (prefab != null)
		{
			entity["prefab"] = prefab;
		}
		Dictionary<string, object> blob = new Dictionary<string, object>
		{
			{ "Entities", new Dictionary<string, object> { { "static", new List<object> { entity } } } },
		};
		WriteSavedGame(blob);
	}

	/// <summary>
	/// A tap on a plot whose wheat has grown (a saved game) opens the harvest picker; the
	/// sickle dragged over the plot pays the crop's loot into the inventory and empties the plot.
	/// </summary>
	[Fact]
	public void AGrownPlotTappedAndHarvestedPaysItsWheat()
	{
		SaveGameWith("plot", new Vector3(-30f, 0f, 0f), "GenericCropStage", new Dictionary<string, object>
		{
			{ "state", (long)MillStageState.Done }, { "recipe", 0L }, { "startTime", SVTime.CurrentUnix() - 600 }, { "crop", "crop_wheat" },
		});
		StartGame();
		GameObject plot = Entity("plot");
		GenericCropStage stage = plot.GetComponent<GenericCropStage>();
		Assert.Equal(GenericCropState.Grown, stage.CurrentState);
		int wheat = Currency.GetCount("wheat");

		TapEntity(plot);
		DragOnto(ToolAt("SoloAnchor"), plot);
		EngineLoop.RunSeconds(3f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(wheat + 2, Currency.GetCount("wheat"));
		Assert.Equal(GenericCropState.Idle, stage.CurrentState);
		Assert.Null(stage.GetCropId());
	}

	/// <summary>
	/// Wheat planted, a tap on its plot opens the fast-finish prompt; its button pays the
	/// premium currency the time left costs (the speed-up curve) and the crop is grown at once.
	/// </summary>
	[Fact]
	public void AGrowingCropIsFinishedFromItsPromptForPremiumCurrency()
	{
		StartGame();
		GameObject plot = Entity("plot");
		ProtoCrop wheat = PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>("crop_wheat");
		Currency.Add(wheat.costType, 20, "test");
		string premium = GameProtoDatabase.GetHardCostCurrencyName();
		Currency.Add(premium, 10, "test");
		TapEntity(plot);
		DragOnto(ToolAt("Anchor0"), plot);
		int cash = Currency.GetCount(premium);

		TapGround();

		TapEntity(plot);
		Tap(Shown("btn-action"));

		Assert.Empty(EngineLoop.Exceptions);
		// Two minutes left: 2^0.6 rounds to 2.
		Assert.Equal(cash - 2, Currency.GetCount(premium));
		Assert.Equal(GenericCropState.Grown, plot.GetComponent<GenericCropStage>().CurrentState);
	}

	/// <summary>
	/// A fast finish on an adventure: the old mill's adventure has some 30 minutes left (a saved game); a tap on
	/// the site opens its dialog on the timer, whose button pays the adventures' speed-up curve
	/// (10 * 0.5^0.6 hours rounds to 7) and ends the adventure.
	/// </summary>
	[Fact]
	public void AnAdventureIsFinishedFromItsDialogForPremiumCurrency()
	{
		SaveGameWith("ruin_old_mill", new Vector3(-30f, 0f, -46f), "RuinBehavior", new Dictionary<string, object>
		{
			{ "state", 1L }, { "endTime", SVTime.CurrentUnix() + 1790 },
		});
		StartGame();
		string premium = GameProtoDatabase.GetHardCostCurrencyName();
		Currency.Add(premium, 10, "test");
		RuinBehavior ruin = Entity("ruin_old_mill").GetComponent<RuinBehavior>();

		TapEntity(ruin.gameObject);
		EngineLoop.RunSeconds(1f);
		Assert.StartsWith("Done in 29m", Shown("ModeTimer").transform.Find("Time").GetComponent<UILabel>().text);
		Tap(Shown("BuyButton"));
		EngineLoop.RunSeconds(1f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(3, Currency.GetCount(premium));
		Assert.True(ruin.SecondsRemainingForExploration <= 0, "the adventure still runs");
	}

	/// <summary>
	/// A tap on the new farm's idle mill opens its recipe picker, whose recipe tells what it
	/// makes and in what time; the wheat recipe dragged onto the mill takes the wheat and starts the
	/// work; a tap on the working mill and its prompt's button finish it, and a tap on the done mill
	/// harvests the flour.
	/// </summary>
	[Fact]
	public void AMillFedWheatFromItsPickerMakesFlour()
	{
		StartGame();
		GameObject mill = Entity("mill_flour");
		// The wheat the player harvested, and premium currency to hurry.
		Currency.Add("wheat", 3, "test");
		Currency.Add(GameProtoDatabase.GetHardCostCurrencyName(), 20, "test");
		int flour = Currency.GetCount("flour");

		TapEntity(mill);
		Assert.Equal("Makes 1 flour. (5m)", ToolAt("Anchor0").transform.parent.Find("Info").GetComponent<UILabel>().text);
		DragOnto(ToolAt("Anchor0"), mill);
		Assert.Equal(0, Currency.GetCount("wheat"));
		Assert.True(mill.GetComponent<MillStage>().GetWaitTime() > 0, "the mill is not working");
		TapGround();
		TapEntity(mill);
		Tap(Shown("btn-action"));
		TapEntity(mill);
		EngineLoop.RunSeconds(3f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(flour + 1, Currency.GetCount("flour"));
		Assert.True(mill.GetComponent<MillStage>().Interact, "the harvested mill is not idle again");
	}

	/// <summary>
	/// A tap on the new farm's silo opens its storage dialog; with what the upgrade takes
	/// in hand, its upgrade button pays it and raises the silo's level and room.
	/// </summary>
	[Fact]
	public void TheSiloUpgradedFromItsDialogPaysTheCostAndGrows()
	{
		StartGame();
		FarmStorageManager storage = FarmStorageManager.Instance;
		int level = storage.CurrentLevel(FarmStorageType.Silo);
		int room = storage.CurrentItemLimit(FarmStorageType.Silo);
		KeyValuePair<string, int>[] costs = storage.LevelUpRequirements(FarmStorageType.Silo);
		Assert.NotEmpty(costs);
		foreach (KeyValuePair<string, int> cost in costs)
		{
			Currency.Add(cost.Key, cost.Value, "test");
		}

		TapEntity(Entity("building_silo"));
		Tap(Shown("btn-upgrade"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(level + 1, storage.CurrentLevel(FarmStorageType.Silo));
		Assert.True(storage.CurrentItemLimit(FarmStorageType.Silo) > room, "the silo has no more room");
		foreach (KeyValuePair<string, int> cost in costs)
		{
			Assert.Equal(0, Currency.GetCount(cost.Key));
		}
	}

	/// <summary>
	/// A tap on the new farm's idle habitat opens its treat window; the treat dragged onto
	/// the habitat is used and brings its critter.
	/// </summary>
	[Fact]
	public void AHabitatFedATreatFromItsWindowBringsACritter()
	{
		StartGame();
		GameObject habitatObject = Entity("habitat_meadow");
		Currency.Add("treat_seeds", 1, "test");

		TapEntity(habitatObject);
		DragOnto(ToolAt("Anchor0"), habitatObject);

		Assert.Empty(EngineLoop.Exceptions);
		CritterHabitat habitat = habitatObject.GetComponent<CritterHabitat>();
		Assert.Equal(0, Currency.GetCount("treat_seeds"));
		Assert.Equal(CritterHabitatState.Active, habitat.CurrentState);
		Assert.Equal("critter_bunny", habitat.CurrentCritter.id);
	}

	/// <summary>
	/// The collect: the bunny brought by a treat has come (a saved game, its ten minutes
	/// up); a tap on the habitat collects it and shows its loot in the collect dialog, whose
	/// rewards a tap each sends home; the loot lands and the habitat is idle again.
	/// </summary>
	[Fact]
	public void ACritterThatHasComeIsCollectedByATapOnItsHabitat()
	{
		SaveGameWith("habitat_meadow", new Vector3(-40f, 0f, -15f), "CritterHabitat", new Dictionary<string, object>
		{
			{ "state", (long)CritterHabitatState.Active }, { "feed", "treat_seeds" }, { "critter", "critter_bunny" },
			{ "startTime", SVTime.CurrentUnix() - 700 },
		}, "Habitats/habitat_meadow");
		StartGame();
		GameObject habitatObject = Entity("habitat_meadow");
		CritterHabitat habitat = habitatObject.GetComponent<CritterHabitat>();
		Assert.Equal(CritterHabitatState.Done, habitat.CurrentState);
		int coins = Currency.GetCount("coin");

		TapEntity(habitatObject);
		Assert.True(Shown("CritterHabitatCollectDialog(Clone)") != null, "the tap opened no collect dialog");
		EngineLoop.RunSeconds(2f);
		foreach (CritterHabitatCollectReward reward in Object.FindObjectsOfType<CritterHabitatCollectReward>())
		{
			if (reward.gameObject.activeInHierarchy)
			{
				Tap(reward.Button.gameObject);
			}
		}
		EngineLoop.RunSeconds(2f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Null(Shown("CritterHabitatCollectDialog(Clone)"));
		Assert.Equal(coins + 5, Currency.GetCount("coin"));
		Assert.Equal(CritterHabitatState.Idle, habitat.CurrentState);
		Assert.Null(habitat.CurrentCritter);
	}

	/// <summary>
	/// A tap on the new farm's forager opens its dialog, whose free trial hires it; tapped
	/// again, the dialog offers the goods to search for, and the search button sends it searching.
	/// </summary>
	[Fact]
	public void AForagerHiredOnTrialFromItsDialogIsSentSearching()
	{
		StartGame();
		GameObject forager = Entity("forager_shelly");
		HirableForagerViewModel viewModel = forager.GetComponent<HirableForagerViewModel>();

		TapEntity(forager);
		Tap(Shown("HirableForagerHireSlot(Clone)"));
		Assert.Equal(HirableForagerState.ReadyToSearch, viewModel.State);
		Tap(Shown("btn-close"));
		EngineLoop.RunSeconds(1f);
		TapEntity(forager);
		Tap(Shown("HirableForagerSearchSlot(Clone)"));
		Tap(Shown("btn-search"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(HirableForagerState.Searching, viewModel.State);
	}

	/// <summary>
	/// The collect: the hired forager was gathering the berries it found and its time is up
	/// (a saved game); its gathering ends, a tap on the forager collects them into the inventory
	/// and it rests.
	/// </summary>
	[Fact]
	public void AForagersGatheredGoodsAreCollectedByATap()
	{
		SaveGameWith("forager_shelly", new Vector3(-12f, 0f, -15f), "HirableForager", new Dictionary<string, object>
		{
			{ "State", (long)HirableForagerState.Gathering }, { "StateEndTimestamp", SVTime.CurrentUnix() - 1 }, { "SearchItem", "berries" }, { "CollectItemQuantity", 2L },
			{ "UsedTrial", true }, { "HireEndTimestamp", SVTime.CurrentUnix() + 3000 },
			{ "CooldownEndTimestamp", SVTime.CurrentUnix() + 3000 },
		}, "Foragers/forager_shelly");
		StartGame();
		GameObject forager = Entity("forager_shelly");
		HirableForagerViewModel viewModel = forager.GetComponent<HirableForagerViewModel>();
		Assert.Equal(HirableForagerState.GatherComplete, viewModel.State);
		int berries = Currency.GetCount("berries");

		TapEntity(forager);
		EngineLoop.RunSeconds(3f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(berries + 2, Currency.GetCount("berries"));
		Assert.Equal(HirableForagerState.Cooldown, viewModel.State);
	}

	/// <summary>
	/// A prized animal from the idle pen: a player who owns Rosie (a saved game, the cow's mastery at level 1
	/// with 100 points) taps the pen; its dialog's help shows the cow's mastery; the locked tend
	/// button does nothing with no farmhand placed; Rosie's card dragged onto the first place opens
	/// it and its tap starts the tend (the push prompt that follows declined). A tap on the tending pen
	/// shows its timer, whose button pays the rest of the hour; a tap on the pen then collects its coins and mastery points.
	/// </summary>
	[Fact]
	public void APrizedAnimalTendedFromItsDialogGivesItsRewards()
	{
		WriteSavedGame(new Dictionary<string, object>
		{
			{ "Entities", new Dictionary<string, object> { { "static", new List<object>
				{
					new Dictionary<string, object> { { "id", "ruin_prized_cow" }, { "x", -40f }, { "y", 0f }, { "z", 10f },
						{ "data", new Dictionary<string, object> { { "RuinBehavior", new Dictionary<string, object> { { "mlevel", 1L }, { "mpoints", 100L } } } } } },
				} } } },
			{ "HeroManager", RosieOwned() },
		});
		StartGame();
		RuinBehavior pen = Entity("ruin_prized_cow").GetComponent<RuinBehavior>();
		string premium = GameProtoDatabase.GetHardCostCurrencyName();
		Currency.Add(premium, 20, "test");

		TapEntity(pen.gameObject);
		EngineLoop.RunSeconds(1f);
		Assert.True(Shown("PrizedAnimalDialog(Clone)") != null, "the tap opened no prized animal dialog");
		Tap(Shown("btn-help"));
		Assert.Equal("0/200 mastery points", Shown("PrizedAnimalHelp(Clone)").transform.Find("Earned").GetComponent<UILabel>().text);
		Tap(Shown("PrizedAnimalHelp(Clone)").transform.Find("btn-close").gameObject);
		EngineLoop.RunSeconds(1f);
		Tap(Shown("ExploreLocked"));
		Assert.False(pen.IsExploring, "the tend started with no farmhand placed");
		UICamera.Drag(Shown("FarmSceneFarmHandCell(Clone)").transform.Find("Model").gameObject, new Vector2(40f, 0f), Shown("pedastal1").transform.position);
		EngineLoop.RunSeconds(1f);
		Tap(Shown("Explore"));
		EngineLoop.RunSeconds(2f);
		Assert.True(pen.IsExploring, "the tend did not start");
		Assert.InRange(pen.SecondsRemainingForExploration, 3500, 3600);
		// The game asks once whether to tell when the farmhands are back: not now.
		Tap(Shown("DeclineButton"));
		EngineLoop.RunSeconds(1f);

		TapEntity(pen.gameObject);
		EngineLoop.RunSeconds(1f);
		Tap(Shown("BuyButton"));
		EngineLoop.RunSeconds(2f);
		int coins = Currency.GetCount("coin");
		TapEntity(pen.gameObject);
		EngineLoop.RunSeconds(3f);
		foreach (FarmSceneCollectReward reward in Object.FindObjectsOfType<FarmSceneCollectReward>())
		{
			if (reward.gameObject.activeInHierarchy)
			{
				Tap(reward.Button.gameObject);
			}
		}
		EngineLoop.RunSeconds(3f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(10, Currency.GetCount(premium));
		Assert.Equal(coins + 30, Currency.GetCount("coin"));
		Assert.Equal(200, pen.MasteryPoints);
		Assert.False(pen.IsExploring, "the pen is not idle again");
	}

	/// <summary>
	/// The hero manager's part of a saved game in which the player owns Rosie, as the game saves its
	/// own farmhand (under "st": its id and that it is the player's).
	/// </summary>
	static Dictionary<string, object> RosieOwned()
	{
		return new Dictionary<string, object>
		{
			{ "heroes", new Dictionary<string, object> { { "hero_rosie", new Dictionary<string, object>
				{
					{ "st", new Dictionary<string, object> { { "uid", "hero_rosie" }, { "isp", true }, { "pid", "hero_rosie" } } },
				} } } },
		};
	}

	/// <summary>
	/// The collect: the old mill's adventure is over (a saved game); a tap on the site opens
	/// the adventure's collect dialog, whose rewards a tap each collects into the inventory.
	/// </summary>
	[Fact]
	public void AnAdventuresRewardsAreCollectedFromTheOldMill()
	{
		Assert.Equal(20, CollectEndedRuin("ruin_old_mill", new Vector3(-30f, 0f, -46f), "FarmScene-CollectPrizes(Clone)"));
		Assert.Null(Shown("FarmScene-CollectPrizes(Clone)"));
	}

	/// <summary>
	/// A saved game where the site's time is up; the player taps the site (once its bar filled up),
	/// then each reward of the collect dialog it opens. The coins gained; the site is idle again.
	/// </summary>
	static int CollectEndedRuin(string ruinId, Vector3 position, string dialogName)
	{
		SaveGameWith(ruinId, position, "RuinBehavior", new Dictionary<string, object>
		{
			{ "state", 1L }, { "endTime", SVTime.CurrentUnix() - 10 },
		});
		StartGame();
		string coinsId = (string)PelneVexDatabase.GetSetting("SoftCostCurrency");
		int coins = Currency.GetCount(coinsId);

		// The site's bar fills up.
		EngineLoop.RunSeconds(2f);

		TapEntity(Entity(ruinId));
		Assert.True(Shown(dialogName) != null, "the tap opened no collect dialog");
		EngineLoop.RunSeconds(3f);
		foreach (FarmSceneCollectReward reward in Object.FindObjectsOfType<FarmSceneCollectReward>())
		{
			if (reward.gameObject.activeInHierarchy)
			{
				Tap(reward.Button.gameObject);
			}
		}
		EngineLoop.RunSeconds(3f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.False(Entity(ruinId).GetComponent<RuinBehavior>().IsExploring, "the site is not idle again");
		return Currency.GetCount(coinsId) - coins;
	}

	/// <summary>
	/// The treat shop: from a habitat's treat window the buy button opens the shop, whose
	/// treat is bought for its coins and lands in the inventory, the shop showing it held.
	/// </summary>
	[Fact]
	public void ATreatBoughtInTheShopLandsInTheInventory()
	{
		StartGame();
		string coinsId = (string)PelneVexDatabase.GetSetting("SoftCostCurrency");
		Currency.Add(coinsId, 10, "test");

		TapEntity(Entity("habitat_meadow"));
		Tap(Shown("btn-buy"));
		Tap(Shown("btn-buy-treat"));
		EngineLoop.RunSeconds(3f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(7, Currency.GetCount(coinsId));
		Assert.Equal(1, Currency.GetCount("treat_seeds"));
		Assert.Equal("x1", Shown("CritterBuyTreatsDialog(Clone)").transform.Find("Treat0/lbl-Quantity").GetComponent<UILabel>().text);
	}

	/// <summary>
	/// The silo's room: with the silo full, the sickle dragged over a grown plot harvests nothing
	/// and the crop stays grown.
	/// </summary>
	[Fact]
	public void AGrownCropIsNotHarvestedIntoAFullSilo()
	{
		SaveGameWith("plot", new Vector3(-30f, 0f, 0f), "GenericCropStage", new Dictionary<string, object>
		{
			{ "state", (long)MillStageState.Done }, { "recipe", 0L }, { "startTime", SVTime.CurrentUnix() - 600 }, { "crop", "crop_wheat" },
		});
		StartGame();
		FarmStorageManager storage = FarmStorageManager.Instance;
		Currency.Add("wheat", storage.CurrentItemLimit(FarmStorageType.Silo) - storage.GetTotalItemsCount(FarmStorageType.Silo), "test");
		int wheat = Currency.GetCount("wheat");
		GameObject plot = Entity("plot");

		TapEntity(plot);
		DragOnto(ToolAt("SoloAnchor"), plot);
		EngineLoop.RunSeconds(1f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(wheat, Currency.GetCount("wheat"));
		Assert.Equal(GenericCropState.Grown, plot.GetComponent<GenericCropStage>().CurrentState);
	}

	/// <summary>
	/// The storage upgrade's cost: without what it takes, the silo's upgrade button changes nothing.
	/// </summary>
	[Fact]
	public void TheSiloIsNotUpgradedWithoutWhatItTakes()
	{
		StartGame();
		FarmStorageManager storage = FarmStorageManager.Instance;
		int level = storage.CurrentLevel(FarmStorageType.Silo);

		TapEntity(Entity("building_silo"));
		Tap(Shown("btn-upgrade"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(level, storage.CurrentLevel(FarmStorageType.Silo));
	}

	/// <summary>
	/// A saved game whose silo was upgraded to level 3 but whose saved room is still the first
	/// level's (50, siloLevel01's): the start keeps the level and gives the silo that level's room.
	/// </summary>
	[Fact]
	public void ARestoredSiloKeepsItsSavedLevel()
	{
		WriteSavedGame(new Dictionary<string, object>
		{
			{ "SiloManager", new Dictionary<string, object> { { "level", 3L }, { "cap", 50L } } },
		});
		StartGame();
		FarmStorageManager storage = FarmStorageManager.Instance;

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(3, storage.CurrentLevel(FarmStorageType.Silo));
		Assert.Equal(SiloManager.Instance.BaseStorage + 2 * SiloManager.Instance.StorageIncrementLow, storage.CurrentItemLimit(FarmStorageType.Silo));
	}

	/// <summary>
	/// A tap on the new farm's kitchen opens its crafting dialog with its good selected; its
	/// ingredient dragged onto the workshop takes the ingredients and queues the good, whose recipe
	/// flies into the first queue slot, which then shows it working and its time left.
	/// </summary>
	[Fact]
	public void AGoodCraftedFromTheKitchensDialogIsQueued()
	{
		StartGame();
		Currency.Add("wheat", 2, "test");

		TapEntity(Entity("workshop_kitchen"));
		EngineLoop.RunSeconds(2f);
		GameObject ingredient = Shown("CraftingIngredientCell(Clone)");
		Assert.True(ingredient != null, "no ingredient shown");
		UICamera.Drag(ingredient, new Vector2(200f, 0f));
		EngineLoop.RunSeconds(2f);
		CraftingQueueSlotViewModel slot = Shown("CraftingDialog(Clone)").transform.Find("Slots/Slot0").GetComponent<CraftingQueueSlotViewModel>();
		Assert.Equal(CraftingQueueSlotModel.STATE.WORKING, slot.state);
		Assert.Matches(@"^[1-9][0-9]* s$", slot.transform.Find("Time").GetComponent<UILabel>().text);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(0, Currency.GetCount("wheat"));
		List<CraftingJob> jobs = CraftingManager.Instance.GetJobsByName("workshop_kitchen");
		Assert.True(jobs != null && jobs.Count == 1 && jobs[0].RewardName == "bread", "no bread queued");
	}

	/// <summary>
	/// The collect: bread queued from the kitchen's dialog, the working queue slot's rush
	/// button pays the premium currency and finishes it; the dialog collects the bread into the
	/// inventory and the kitchen is idle again.
	/// </summary>
	[Fact]
	public void ACraftedGoodRushedFromItsQueueSlotIsCollected()
	{
		StartGame();
		Currency.Add("wheat", 2, "test");
		string premium = GameProtoDatabase.GetHardCostCurrencyName();
		Currency.Add(premium, 20, "test");
		int bread = Currency.GetCount("bread");

		TapEntity(Entity("workshop_kitchen"));
		EngineLoop.RunSeconds(2f);
		UICamera.Drag(Shown("CraftingIngredientCell(Clone)"), new Vector2(200f, 0f));
		EngineLoop.RunSeconds(1f);
		Tap(Shown("CraftingDialog(Clone)").transform.Find("Slots/Slot0/btn-rush").gameObject);
		EngineLoop.RunSeconds(3f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(Currency.GetCount(premium) < 20, "the rush cost nothing");
		Assert.Equal(bread + 1, Currency.GetCount("bread"));
		Assert.Equal(WorkshopCollectState.Idle, CraftingManager.Instance.GetState("workshop_kitchen"));
	}

	/// <summary>
	/// The workshop's upgrade: with the nail the next level takes, a tap on the kitchen's
	/// last queue slot (the purchase of the next level) pays it and raises the kitchen's level.
	/// </summary>
	[Fact]
	public void TheKitchenUpgradedFromItsPurchaseSlotPaysTheNail()
	{
		StartGame();
		Currency.Add("nails", 1, "test");
		int level = WorkshopManager.Instance.GetUpgradeLevel("workshop_kitchen");

		TapEntity(Entity("workshop_kitchen"));
		EngineLoop.RunSeconds(2f);
		Tap(Shown("CraftingDialog(Clone)").transform.Find("Slots/Slot3/btn-purchase").gameObject);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(level + 1, WorkshopManager.Instance.GetUpgradeLevel("workshop_kitchen"));
		Assert.Equal(0, Currency.GetCount("nails"));
	}

	/// <summary>
	/// A saved game of a player at the level: the new farm as the game gives it, with the level and
	/// its XP in the player's inventory.
	/// </summary>
	internal static void SaveNewFarmAtLevel(int level)
	{
		Dictionary<string, object> blob = (Dictionary<string, object>)Json.Deserialize(Resources.Load<TextAsset>("NewGame/NewFarm").text);
		blob["SVInventory.currency"] = new Dictionary<string, object>
		{
			{ SVLevelManager.LevelCurrencyName, (long)level }, { SVLevelManager.XpCurrencyName, 1000L },
		};
		WriteSavedGame(blob);
	}

	/// <summary>
	/// At level 5 (the server turns the back forty on), a tap on the new farm's truck shows
	/// the back forty's intro, then the locked panel, whose button connects the Facebook session the
	/// web farm needs; the truck comes. Its tap opens the send dialog: with two wheat, a tap on the
	/// wheat loads one, three load two (the third is refused), one on the corn loads it, and send:
	/// the goods leave once the web farm has them and the truck drives off. The web farm takes them
	/// and sends flour and corn; the truck comes back with them, and a tap on each package unloads it
	/// into storage.
	/// </summary>
	[Fact]
	public void GoodsAreSentToAndReceivedFromTheBackForty()
	{
		SaveNewFarmAtLevel(5);
		System.Environment.SetEnvironmentVariable("GAME_SERVER_RUNTIME", "BackFortyUpdateSeconds=1");
		try
		{
			StartGame();
		}
		finally
		{
			System.Environment.SetEnvironmentVariable("GAME_SERVER_RUNTIME", null);
		}
		Currency.Add("wheat", 2, "test");
		Currency.Add("corn", 1, "test");
		int flour = Currency.GetCount("flour");
		GameObject truck = Entity("back_forty_truck");
		TapOpenBackForty drive = truck.GetComponent<TapOpenBackForty>();

		TapEntity(truck);
		Tap(Shown("ContinueButton"));
		EngineLoop.RunSeconds(1f);
		Tap(Shown("GenericLockedPanel(Clone)").transform.Find("Social/Facebook").gameObject);
		Assert.True(RunUntilAnswered(() => drive.IsArrived() && Shown("GenericLockedPanel(Clone)") == null), "the truck did not come");
		// The web farm's first news: its welcome basket, a cash a level of the web farm (level 5).
		int cash = Currency.GetCount("cash");
		Tap(Shown("WelcomeWagonDialog(Clone)").transform.Find("Button").gameObject);
		Assert.True(EngineLoop.RunUntil(() => Currency.GetCount("cash") == cash + 5, kMaxFrames), "the welcome basket paid no cash");
		TapEntity(truck);
		EngineLoop.RunSeconds(3f);
		GameObject wheatCell = Shown("item_wheat");
		Assert.True(wheatCell != null, "the send dialog shows no wheat");
		UILabel loaded = wheatCell.transform.Find("Amount").GetComponent<UILabel>();
		Tap(wheatCell);
		Assert.Equal("1", loaded.text);
		Tap(wheatCell);
		Tap(wheatCell);
		Assert.Equal("2", loaded.text);
		Tap(Shown("item_corn"));
		Tap(Shown("btn-send"));
		Assert.True(RunUntilAnswered(() => Currency.GetCount("wheat") == 0 && Currency.GetCount("corn") == 0), "the goods did not leave");
		Assert.True(RunUntilAnswered(() => Shown("BackFortyGoodsWaitingDialog(Clone)") != null), "the truck did not drive off");
		EngineLoop.RunSeconds(1f);
		Tap(Shown("BackFortyGoodsWaitingDialog(Clone)").transform.Find("btn-ok").gameObject);

		string zid = Legacy.Wellezo.Dravalin.WellezoUsersessionManager.Singleton.GetSession(Legacy.Wellezo.Dravalin.ZDKSNID.Facebook, false).Zid.ToString(System.Globalization.CultureInfo.InvariantCulture);
		Assert.Equal(new Dictionary<string, int> { { "wheat", 2 }, { "corn", 1 } }, Server.GameServer.TakeBackFortyGoods(zid));
		Server.GameServer.PutBackFortyPackage(zid, new Dictionary<string, int> { { "flour", 1 }, { "corn", 2 } });
		Assert.True(RunUntilAnswered(() => BackFortyManager.Instance.GetIncomingPackages().Count == 2 && drive.IsArrived()), "the truck did not bring the package");
		// The send's camera went far past the truck (the back forty's focus offset): the player drags
		// the farm back until the truck shows.
		for (int drag = 0; drag < 40 && Camera.main.WorldToScreenPoint(truck.transform.position).z < 10f; drag++)
		{
			for (int step = 0; step <= 10; step++)
			{
				FingerGestures.FeedFinger(0, new Vector2(568f, 100f + 50f * step));
				EngineLoop.Run(1);
			}
			FingerGestures.LiftFinger(0);
			EngineLoop.Run(2);
		}
		TapEntity(truck);
		EngineLoop.RunSeconds(3f);
		Tap(Shown("package_0"));
		Tap(Shown("package_0"));
		EngineLoop.RunSeconds(3f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Null(Shown("BackFortyCongratsDialog(Clone)"));
		Assert.Equal(flour + 1, Currency.GetCount("flour"));
		Assert.Equal(2, Currency.GetCount("corn"));
	}

	/// <summary>
	/// Goods the web farm sends come in once, also when the game comes back from the
	/// background before it has told the web farm it got them.
	/// </summary>
	[Fact]
	public void BackFortyGoodsComeInOnceWhenTheGameResumesBeforeAcknowledgingThem()
	{
		SaveNewFarmAtLevel(5);
		StartGame();
		GameObject truck = Entity("back_forty_truck");
		TapEntity(truck);
		Tap(Shown("ContinueButton"));
		EngineLoop.RunSeconds(1f);
		Tap(Shown("GenericLockedPanel(Clone)").transform.Find("Social/Facebook").gameObject);
		Assert.True(RunUntilAnswered(() => truck.GetComponent<TapOpenBackForty>().IsArrived() && Shown("GenericLockedPanel(Clone)") == null), "the truck did not come");
		string zid = Legacy.Wellezo.Dravalin.WellezoUsersessionManager.Singleton.GetSession(Legacy.Wellezo.Dravalin.ZDKSNID.Facebook, false).Zid.ToString(System.Globalization.CultureInfo.InvariantCulture);
		Server.GameServer.PutBackFortyPackage(zid, new Dictionary<string, int> { { "flour", 1 }, { "corn", 2 } });
		Assert.True(RunUntilAnswered(() => BackFortyManager.Instance.GetIncomingPackages().Count == 2), "the package did not come in");

		EngineLoop.Pause(true);
		EngineLoop.Pause(false);
		EngineLoop.RunSeconds(25f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(2, BackFortyManager.Instance.GetIncomingPackages().Count);
	}

	/// <summary>
	/// A player who owns a farmhand (a saved game: the old mill on the farm, Rosie in the
	/// hero manager's part) taps the idle old mill; its adventure dialog shows the site's two places
	/// with the explore button locked. Rosie's card dragged onto the first place opens the explore
	/// button; its tap sends her away and the site's adventure runs on its timer.
	/// </summary>
	[Fact]
	public void AFarmhandDraggedOntoTheOldMillsPlaceIsSentOnItsAdventure()
	{
		Dictionary<string, object> blob = new Dictionary<string, object>
		{
			{ "Entities", new Dictionary<string, object> { { "static", new List<object>
				{
					new Dictionary<string, object> { { "id", "ruin_old_mill" }, { "x", -30f }, { "y", 0f }, { "z", -46f } },
				} } } },
			{ "HeroManager", RosieOwned() },
		};
		WriteSavedGame(blob);
		StartGame();
		GameObject site = Entity("ruin_old_mill");

		TapEntity(site);
		EngineLoop.RunSeconds(1f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(Shown("FarmSceneDialog(Clone)") != null, "the tap opened no adventure dialog");
		GameObject place = Shown("pedastal1");
		Assert.True(place != null && Shown("pedastal2") != null, "the site's two places are not shown");
		Assert.True(Shown("ExploreLocked") != null && Shown("Explore") == null, "the explore button is open with no farmhand placed");
		GameObject card = Shown("FarmSceneFarmHandCell(Clone)");
		Assert.True(card != null, "no farmhand's card is shown");

		// The finger presses Rosie's card, moves right and is lifted over the first place.
		UICamera.Drag(card.transform.Find("Model").gameObject, new Vector2(40f, 0f), place.transform.position);
		EngineLoop.RunSeconds(1f);
		GameObject explore = Shown("Explore");
		Assert.True(explore != null, "the explore button stayed locked with a farmhand placed");
		Tap(explore);
		EngineLoop.RunSeconds(2f);

		Assert.Empty(EngineLoop.Exceptions);
		HeroBehavior rosie = HeroManager.Instance.GetHero("hero_rosie");
		Assert.True(rosie.IsExploring, "the farmhand was not sent");
		Assert.Equal("ruin_old_mill", rosie.LocationId);
		RuinBehavior ruin = site.GetComponent<RuinBehavior>();
		Assert.True(ruin.IsExploring, "the old mill's adventure does not run");
		Assert.InRange(ruin.SecondsRemainingForExploration, 3500, 3600);
	}

	/// <summary>
	/// The adventure dialog's next button: after Rosie's card is dragged at the old mill and the
	/// dialog steps to the next site, pressing her card there shows the hint arrow again (the arrow
	/// is not destroyed with the first site's cards).
	/// </summary>
	[Fact]
	public void TheHintArrowShowsAgainAfterTheDialogStepsToTheNextSite()
	{
		WriteSavedGame(new Dictionary<string, object>
		{
			{ "Entities", new Dictionary<string, object> { { "static", new List<object>
				{
					new Dictionary<string, object> { { "id", "ruin_old_mill" }, { "x", -30f }, { "y", 0f }, { "z", -46f } },
					new Dictionary<string, object> { { "id", "ruin_prized_cow" }, { "x", -40f }, { "y", 0f }, { "z", 10f } },
				} } } },
			{ "HeroManager", RosieOwned() },
		});
		StartGame();
		TapEntity(Entity("ruin_old_mill"));
		EngineLoop.RunSeconds(1f);
		UICamera.Drag(Shown("FarmSceneFarmHandCell(Clone)").transform.Find("Model").gameObject, new Vector2(40f, 0f), Shown("pedastal1").transform.position);
		EngineLoop.RunSeconds(2f);

		Tap(Shown("Next"));
		EngineLoop.RunSeconds(1f);
		UICamera.Notify(Shown("FarmSceneFarmHandCell(Clone)").transform.Find("Model").gameObject, "OnPress", true);
		EngineLoop.Run(2);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(Shown("HintArrow") != null, "the pressed card shows no hint arrow on the next site");
	}
}
