using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Merchants, minigames and rewards, each from the start as host/ starts the game,
/// with the part's game data (tools/make_protodb.py).
/// </summary>
public class MerchantAndMinigameTests : GameTest
{
	/// <summary>
	/// As a new process would, the game starts with no daily chest dropped (the chest's statics an
	/// earlier start left).
	/// </summary>
	public MerchantAndMinigameTests()
	{
		foreach (string name in new[] { "_spawned", "_isFTUE", "_timestamp" })
		{
			FieldInfo field = typeof(DailyTreasureChest).GetField(name, BindingFlags.Static | BindingFlags.NonPublic);
			field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : (object)0L);
		}
	}

	/// <summary>
	/// The player is at least at the level (its count in the currency inventory), as a level-up
	/// leaves it.
	/// </summary>
	static void AtLevel(int level)
	{
		int missing = level - SVLevelManager.Instance.Level;
		if (missing > 0)
		{
			InventoryHelper.Currency.Add(SVLevelManager.LevelCurrencyName, missing, "test");
		}
		Assert.True(SVLevelManager.Instance.Level >= level);
	}

	static int Count(string item)
	{
		return InventoryHelper.Currency.GetCount(item);
	}

	/// <summary>
	/// The soft currency the game pays in (its id in the game data).
	/// </summary>
	static string Coins
	{
		get { return (string)PelneVexDatabase.GetSetting("SoftCostCurrency"); }
	}

	/// <summary>
	/// The shown dialog's component of the type, found by the dialog's object name.
	/// </summary>
	static T Dialog<T>(string name) where T : Component
	{
		GameObject shown = null;
		EngineLoop.RunUntil(() => (shown = Shown(name + "(Clone)")) != null, kMaxFrames);
		Assert.True(shown != null, name + " was not shown");
		return shown.GetComponent<T>();
	}

	/// <summary>
	/// A tap on the visiting merchant on the farm opens its offers; with the goods of an
	/// offer in the barn its sell button shows, and a tap on it takes the goods, pays the offer's
	/// coins and puts a fresh offer in its place.
	/// </summary>
	[Fact]
	public void TheVisitingMerchantBuysAnOffersGoods()
	{
		StartGame();
		GameObject merchant = Entity("merchant_visiting");
		Assert.NotNull(merchant);

		TapEntity(merchant);
		MerchantDialog dialog = Dialog<MerchantDialog>("MerchantDialog");
		Assert.Equal(2, dialog.OfferCells.Count);
		MerchantOfferCell cell = dialog.OfferCells[0];
		MerchantOffer offer = cell.data;
		Assert.Contains(offer.itemId, new[] { "jam", "pie", "cheese", "cake" });
		Assert.False(cell.SellButton.gameObject.activeInHierarchy);
		InventoryHelper.Currency.Add(offer.itemId, offer.amount, "test");
		EngineLoop.Step();
		int coins = Count(Coins);

		Tap(cell.SellButton.gameObject);
		EngineLoop.RunSeconds(3);

		Assert.Equal(0, Count(offer.itemId));
		Assert.Equal(coins + offer.coinPrice, Count(Coins));
		Assert.NotSame(offer, MerchantManager.Instance.GetOffers("merchant_visiting")[0]);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// A saved game whose visiting merchant offers a good the game data no longer has: once its
	/// offers are read, a good of the game stands in that offer's place, in its dialog and in the
	/// offers the game saves.
	/// </summary>
	[Fact]
	public void AMerchantsSavedOfferOfAGoneGoodIsReplaced()
	{
		List<object> saved = new List<object>();
		foreach (string item in new[] { "gone_good", "jam" })
		{
			saved.Add(new Dictionary<string, object> { { "id", "offer_" + item }, { "itemId", item }, { "amount", 2 }, { "price", 20 }, { "state", "" }, { "index", saved.Count } });
		}
		WriteSavedGame(new Dictionary<string, object>
		{
			{ "Entities", new Dictionary<string, object> { { "static", new List<object>
				{
					new Dictionary<string, object> { { "id", "merchant_visiting" }, { "x", 15L }, { "y", 0L }, { "z", 15L } },
				} } } },
			{ "MerchantManager", new Dictionary<string, object> { { "merchant_visiting_currentOffers", saved } } },
		});
		StartGame();

		TapEntity(Entity("merchant_visiting"));
		MerchantDialog dialog = Dialog<MerchantDialog>("MerchantDialog");

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Contains(dialog.OfferCells[0].data.itemId, new[] { "pie", "cheese", "cake" });
		Assert.Same(dialog.OfferCells[0].data, MerchantManager.Instance.GetOffers("merchant_visiting")[0]);
	}

	/// <summary>
	/// With the journal's map pieces found, a tap on the lighthouse on the farm opens its
	/// merchant's order of six goods; a tap on the sell button of an offer whose goods the player
	/// has ships them, and the offer is kept complete.
	/// </summary>
	[Fact]
	public void TheLighthouseMerchantShipsAnOffersGoods()
	{
		StartGame();
		GameObject lighthouse = Entity("lighthouse");
		Assert.NotNull(lighthouse);
		InventoryHelper.Currency.Add("Map_Piece_01", 5, "test");

		TapEntity(lighthouse);
		LighthouseMerchantDialog dialog = Dialog<LighthouseMerchantDialog>("LighthouseMerchantDialog");
		Assert.Equal(6, dialog.Offers.Count);
		MerchantOfferCell cell = dialog.ItemGrid.GetComponentsInChildren<MerchantOfferCell>()[0];
		MerchantOffer offer = cell.data;
		InventoryHelper.Currency.Add(offer.itemId, offer.amount, "test");
		EngineLoop.Step();

		Tap(cell.SellButton.gameObject);

		Assert.Equal(0, Count(offer.itemId));
		Assert.Equal(MerchantOffer.STATE_COMPLETE, MerchantManager.Instance.GetLighthouseOffers("lighthouse")[offer.index].state);
		Assert.False(dialog.SkipButton.activeSelf);
		EngineLoop.RunSeconds(3);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// At level 3 a tap on the dragon merchant on the farm opens its visit's order; with
	/// the goods in the barn a tap on each offer's sell button fills it, the order's bonus (half its
	/// offers' xp) is collected on the complete dialog, and the merchant departs: the next tap shows
	/// the wait with its next order, which asks for none of the last's goods.
	/// </summary>
	[Fact]
	public void TheDragonMerchantsOrderIsFilledAndItsBonusCollected()
	{
		StartGame();
		AtLevel(3);
		GameObject dragon = Entity("merchant_dragon");
		Assert.NotNull(dragon);

		TapEntity(dragon);
		DragonMerchantDialog dialog = Dialog<DragonMerchantDialog>("DragonMerchantDialog");
		MerchantOfferCell[] cells = dialog.ItemGrid.GetComponentsInChildren<MerchantOfferCell>();
		Assert.Equal(3, cells.Length);
		string[] filled = cells.Select(c => c.data.itemId).ToArray();
		int bonus = cells.Sum(c => c.data.xp) / 2;
		foreach (MerchantOfferCell cell in cells)
		{
			InventoryHelper.Currency.Add(cell.data.itemId, cell.data.amount, "test");
		}
		EngineLoop.Step();
		foreach (MerchantOfferCell cell in cells)
		{
			Tap(cell.SellButton.gameObject);
		}
		Assert.All(filled, item => Assert.Equal(0, Count(item)));
		GameObject complete = null;
		Assert.True(EngineLoop.RunUntil(() => (complete = Shown("DragonMerchantCompleteDialog(Clone)")) != null, kMaxFrames), "no bonus shown");
		EngineLoop.RunSeconds(3);
		int xp = Count(SVLevelManager.XpCurrencyName);
		Tap(complete.transform.Find("Collect").gameObject);
		EngineLoop.RunSeconds(3);
		Assert.Equal(xp + bonus, Count(SVLevelManager.XpCurrencyName));

		TapEntity(dragon);
		DragonMerchantWaitDialog wait = Dialog<DragonMerchantWaitDialog>("DragonMerchantWaitDialog");
		Assert.Equal(3, wait.ItemGrid.GetComponentsInChildren<MerchantOfferPreviewCell>().Length);
		Assert.Empty(MerchantManager.Instance.GetDragonOffers("merchant_dragon").Select(o => o.itemId).Intersect(filled));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The dragon merchant's other ways out of a visit: a skipped order is dropped and the merchant departs (the
	/// tap shows the wait, with the next order, none of the skipped goods); paying on the wait
	/// brings it back with that order; a restart keeps its departure.
	/// </summary>
	[Fact]
	public void ASkippedDragonOrderIsDroppedAndPayingEndsTheWait()
	{
		StartGame();
		AtLevel(3);
		TapEntity(Entity("merchant_dragon"));
		DragonMerchantDialog dialog = Dialog<DragonMerchantDialog>("DragonMerchantDialog");
		string[] skipped = MerchantManager.Instance.GetDragonOffers("merchant_dragon").Select(o => o.itemId).ToArray();
		Tap(dialog.SkipButton);
		EngineLoop.RunSeconds(1);

		TapEntity(Entity("merchant_dragon"));
		DragonMerchantWaitDialog wait = Dialog<DragonMerchantWaitDialog>("DragonMerchantWaitDialog");
		string[] next = MerchantManager.Instance.GetDragonOffers("merchant_dragon").Select(o => o.itemId).ToArray();
		Assert.Empty(next.Intersect(skipped));
		string keys = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		InventoryHelper.Currency.Add(keys, 100, "test");
		EngineLoop.Step();
		Tap(wait.SkipWaitButton.gameObject);
		Assert.True(Count(keys) < 100);
		EngineLoop.RunSeconds(1);

		TapEntity(Entity("merchant_dragon"));
		dialog = Dialog<DragonMerchantDialog>("DragonMerchantDialog");
		Assert.Equal(next, dialog.ItemGrid.GetComponentsInChildren<MerchantOfferCell>().Select(c => c.data.itemId));
		Tap(dialog.SkipButton);
		EngineLoop.Pause(true);

		Restart();
		TapEntity(Entity("merchant_dragon"));
		Dialog<DragonMerchantWaitDialog>("DragonMerchantWaitDialog");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The dragon merchant's order: at a level whose crate holds three, one quick,
	/// one middling and one slow good, each as many as its work time (10, 30 and 240 minutes) makes
	/// over the good's make time, at most half the storage (the cap's base tuning, 50%).
	/// </summary>
	[Fact]
	public void TheDragonMerchantsOrderAsksForWhatItsWorkTimesMake()
	{
		StartGame();
		AtLevel(3);
		Assert.InRange(SVLevelManager.Instance.Level, 3, 5);

		List<MerchantOffer> order = MerchantManager.Instance.GetDragonOffers("merchant_dragon");

		Assert.Equal(3, order.Count);
		string[][] kinds = { new[] { "jam", "cheese" }, new[] { "pie", "butter" }, new[] { "cake", "honey" } };
		int[] workMinutes = { 10, 30, 240 };
		Dictionary<string, float> makeMinutes = new Dictionary<string, float>
		{
			{ "jam", 1 }, { "cheese", 2 }, { "pie", 15 }, { "butter", 20 }, { "cake", 120 }, { "honey", 60 }
		};
		int cap = Mathf.Max(1, Mathf.CeilToInt(0.5f * FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.All)));
		for (int i = 0; i < 3; i++)
		{
			Assert.Contains(order[i].itemId, kinds[i]);
			Assert.Equal(Mathf.Min(Mathf.CeilToInt(workMinutes[i] / makeMinutes[order[i].itemId]), cap), order[i].amount);
		}
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// A tap on the seafarer's boat opens trading (granting the free extra slot at its
	/// level); a tap on an empty sale slot shows the sale popup, a tap on wheat in the silo's panel
	/// picks it, the arrows set its amount (at most what the silo holds) and its unit price (within
	/// wheat's seafaring prices, 1 to 4 coins; a tap past the top changes nothing), and a tap on the
	/// sell button puts it up for sale: the player's offer, taken from the silo.
	/// </summary>
	[Fact]
	public void TheSeafarerPutsAGoodUpForSale()
	{
		StartGame();
		GameObject boat = Entity("seafarer");
		Assert.NotNull(boat);
		InventoryHelper.Currency.Add("wheat", 4, "test");

		TapEntity(boat);
		TradeSellDialog dialog = Dialog<TradeSellDialog>("TradeSellDialog");
		Assert.Equal(1, InventoryHelper.GetFlag("given_seafarerFreeSlot"));
		Tap(dialog.transform.Find("Slot0").gameObject);
		Assert.True(dialog.PreSalePopup.gameObject.activeSelf);
		EngineLoop.Run(2);
		string wheatName = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>("wheat").GetItemName();
		StorageCard wheat = null;
		foreach (StorageCard card in dialog.PreSalePopup.GetComponentsInChildren<StorageCard>())
		{
			if (card.TitleLabel.text == wheatName)
			{
				wheat = card;
			}
		}
		Assert.NotNull(wheat);
		Tap(wheat.gameObject);
		Assert.Equal(2, dialog.PreSalePopup.PreSaleAmount.Value);
		Assert.Equal(1, dialog.PreSalePopup.PreSalePrice.Value);
		for (int i = 0; i < 4; i++)
		{
			Tap(dialog.PreSalePopup.PreSaleAmount.UpArrow.gameObject);
			Tap(dialog.PreSalePopup.PreSalePrice.UpArrow.gameObject);
		}
		Assert.Equal("16", dialog.PreSalePopup.PreSalePrice.ValueLabel.text);
		Tap(dialog.PreSalePopup.PreSaleButton.gameObject);

		SeafarerOffer offer = Assert.Single(SeafarerManager.Instance.Offers);
		Assert.Equal("wheat", offer.itemId);
		Assert.Equal(4, offer.amount);
		Assert.Equal(4, offer.price);
		Assert.Equal(0, Count("wheat"));
		Assert.Same(offer, dialog.transform.Find("Slot0").GetComponent<TradeSellOfferCell>().Offer);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// A player's tap on the farm (or the sea) at a point of the world: a finger put down at its
	/// point on the screen and lifted.
	/// </summary>
	static void TapAt(Vector3 world)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(world);
		FingerGestures.FeedFinger(0, new Vector2(screen.x, screen.y));
		EngineLoop.Run(2);
		FingerGestures.LiftFinger(0);
		EngineLoop.Run(2);
	}

	/// <summary>
	/// A tap on the boat enters treasure hunting; a tap on a sea sector opens its search,
	/// a tap on the net there sends the boat out to search it; once the search is over a tap on
	/// the sector pays the net's loot (a map piece and coins), the sector is searched, and the
	/// loot's chest opens with a tap. The boat, sent out to the sector, sails back to where it lay.
	/// </summary>
	[Fact]
	public void ASearchedSeaSectorPaysTheNetsLoot()
	{
		StartGame();
		GameObject boat = Entity("treasure_boat");
		Assert.NotNull(boat);
		Vector3 home = boat.transform.position;
		InventoryHelper.Currency.Add("Net_01", 1, "test");

		TapEntity(boat);
		Assert.True(EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() is TreasureHuntingMode, kMaxFrames),
			"treasure hunting did not start");
		TreasureHuntingManager.Sector sector = TreasureHuntingManager.Instance.GetSector(1, 0);
		TapAt(sector.position);
		TreasureHuntingSearch search = Dialog<TreasureHuntingSearch>("TreasureHuntingSearch");
		Assert.Same(sector, search.Sector);
		Tap(search.transform.Find("Net_01").gameObject);

		Assert.Equal(TreasureHuntingManager.SearchState.SEARCHING, sector.searchState);
		Assert.Equal(0, Count("Net_01"));
		Assert.True(EngineLoop.RunUntil(() => Vector3.Distance(boat.transform.position, home) > 10f, kMaxFrames), "the boat did not sail out");
		Assert.True(RunUntilAnswered(() => !sector.waitForBoat && !sector.isSearching), "the search did not end");
		int pieces = Count("Map_Piece_01");
		int coins = Count(Coins);
		TapAt(sector.position);

		Assert.Equal(TreasureHuntingManager.SearchState.SEARCHED, sector.searchState);
		Assert.Equal(pieces + 1, Count("Map_Piece_01"));
		Assert.Equal(coins + 25, Count(Coins));
		TreasureHuntingPrizeBoxDialog chest = Dialog<TreasureHuntingPrizeBoxDialog>("TreasureHunting_PrizeBoxDialog");
		Tap(chest.PrizeBoxAnchor.GetComponentInChildren<PrizeBoxClick>().gameObject);
		Assert.True(EngineLoop.RunUntil(() => chest.LabelCollectRewards.activeSelf, kMaxFrames), "the loot was not shown");
		Assert.Equal(2, chest.RewardContainer.GetComponentsInChildren<FarmSceneCollectReward>().Length);
		EngineLoop.RunSeconds(20);
		Assert.True(Vector3.Distance(boat.transform.position, home) < 1f, "the boat did not come back home");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// The HUD's lighthouse button takes the camera to the lighthouse, where treasure hunting
	/// starts; a tap on the farm off the sea leaves it, the camera still zoomed out, and a tap on
	/// an entity then brings the camera in on it (it opens its dialog and stands at the screen's
	/// centre).
	/// </summary>
	[Fact]
	public void TheLighthouseButtonStartsTreasureHunting()
	{
		StartGame();

		Tap(Shown("ButtonOpenLighthouse"));

		Assert.True(EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() is TreasureHuntingMode, kMaxFrames),
			"treasure hunting did not start");
		GameObject merchant = Entity("merchant_visiting");
		TapAt(merchant.transform.position);
		Assert.True(EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() is PlayState, kMaxFrames), "treasure hunting did not end");
		SVRtsCameraController camera = SVRtsCameraController.Instance;
		Assert.True(camera.GetPerspectiveDistance() > camera.maxInteractibleDistancePhone + 2f);

		TapEntity(merchant);
		Dialog<MerchantDialog>("MerchantDialog");
		EngineLoop.RunSeconds(3);
		Assert.Equal(camera.maxInteractibleDistancePhone, camera.GetPerspectiveDistance());
		Vector3 seen = Camera.main.WorldToScreenPoint(merchant.transform.position);
		Assert.InRange(seen.x, Screen.width / 2f - 2f, Screen.width / 2f + 2f);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// A tap on the game of chance on the farm opens its dialog; the game slot's play
	/// button starts the slot machine, which deals its cards open in chests; once they have dropped
	/// the shuffle button shows, a tap shuffles the closed chests; a tap on a chest opens it with
	/// the free pick and grants its card, and a tap on the card collects it. The next pick costs a
	/// cash: with none the pick-more panel answers that more is needed and no pick is made; with
	/// the cash its buy button takes it and another chest opens.
	/// </summary>
	[Fact]
	public void TheGameOfChancesChestGrantsItsCard()
	{
		StartGame();
		GameObject spot = Entity("game_of_chance");
		Assert.NotNull(spot);

		TapEntity(spot);
		GameOfChanceDialogViewModel dialog = Dialog<GameOfChanceDialogViewModel>("GameOfChanceDialog");
		GameOfChanceGameSlotViewModel slot = null;
		Assert.True(EngineLoop.RunUntil(() => (slot = dialog.GetComponentInChildren<GameOfChanceGameSlotViewModel>()) != null, kMaxFrames), "no game slot");
		Assert.Equal("game_of_chance_games", slot.getProtoGame.id);
		Assert.True(slot.isFree);
		Tap(slot.transform.Find("Play").gameObject);

		GameOfChanceSlotMachineViewModel machine = Dialog<GameOfChanceSlotMachineViewModel>("GameOfChanceSlotMachine");
		Assert.Equal(GameOfChanceModel.GameState.INITIAL_SHOW_ALL, machine.getState);
		GameObject shuffle = null;
		Assert.True(EngineLoop.RunUntil(() => (shuffle = Shown("ShuffleButton")) != null, kMaxFrames), "no shuffle button");
		Tap(shuffle);

		GameOfChanceRewardViewModel[] chests = null;
		Assert.True(EngineLoop.RunUntil(() => (chests = machine.GetComponentsInChildren<GameOfChanceRewardViewModel>()).Length == 3
			&& chests.All(c => c.canOpenReward), kMaxFrames), "the chests did not close for picking");
		Assert.Equal(GameOfChanceModel.GameState.SHUFFLED_GAME_IN_PROGRESS, machine.getState);
		int wheat = Count("wheat");
		int corn = Count("corn");
		Tap(chests[1].transform.Find("Chest").gameObject);

		Dictionary<string, int> card = machine.getCurrentModel.RewardsList[1].GetReward();
		Assert.True(card.SequenceEqual(new Dictionary<string, int> { { "wheat", 4 } }) || card.SequenceEqual(new Dictionary<string, int> { { "corn", 2 } }));
		Assert.Equal(wheat + card.GetValueOrDefault("wheat"), Count("wheat"));
		Assert.Equal(corn + card.GetValueOrDefault("corn"), Count("corn"));
		GameObject shownCard = chests[1].transform.Find("Reward").gameObject;
		Assert.True(EngineLoop.RunUntil(() => shownCard.activeInHierarchy, kMaxFrames), "the card was not shown");
		Tap(shownCard);
		Assert.True(chests[1].isRewardGranted);
		Assert.Equal(1, machine.getCurrentModel.NumberOfRewardsRevealed);

		GameObject pickMore = machine.transform.Find("PickMore").gameObject;
		Assert.True(EngineLoop.RunUntil(() => pickMore.activeInHierarchy, kMaxFrames), "no pick-more panel");
		Assert.Equal(0, Count("cash"));
		Assert.False(pickMore.transform.Find("Buy").gameObject.activeSelf);
		List<int> asked = new List<int>();
		TormeVexNotifications.NeedMorePremiumCurrencyHandler needMore = (statsClass, family, cost, cancel) => asked.Add(cost);
		TormeVexNotifications.NeedMorePremiumCurrency += needMore;
		try
		{
			Tap(pickMore.transform.Find("NeedMore").gameObject);
		}
		finally
		{
			TormeVexNotifications.NeedMorePremiumCurrency -= needMore;
		}
		Assert.Equal(new[] { 1 }, asked);
		Assert.True(pickMore.activeSelf);

		InventoryHelper.Currency.Add("cash", 1, "test");
		EngineLoop.Step();
		Tap(pickMore.transform.Find("Buy").gameObject);
		Assert.Equal(0, Count("cash"));
		Assert.False(pickMore.activeSelf);
		Tap(chests[0].transform.Find("Chest").gameObject);
		Assert.Equal(2, machine.getCurrentModel.NumberOfRewardsRevealed);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// A day after the last daily chest the chest stands on the farm; a tap opens it and
	/// its goods come to the player, among them a prize box, whose dialog opens: the box is opened
	/// into its rewards (granted with it, the box leaves the inventory), a tap on the box reveals
	/// them, and a tap on each collects it.
	/// </summary>
	[Fact]
	public void TheDailyChestGivesAPrizeBoxThatIsOpenedWithTaps()
	{
		StartGame();
		GameObject chest = null;
		Assert.True(EngineLoop.RunUntil(() => (chest = Shown("Hope_Chest_01(Clone)")) != null, 120), "no daily chest");
		int wheat = Count("wheat");
		int eggs = Count("eggs");

		// The chest drops in.
		EngineLoop.RunSeconds(1);
		TapEntity(chest);
		Assert.True(RunUntilAnswered(() => chest == null), "the chest did not open");
		PrizeBoxDialog dialog = Dialog<PrizeBoxDialog>("PrizeBoxDialog");
		EngineLoop.RunSeconds(2);
		Assert.Equal(wheat + 5, Count("wheat"));
		Assert.Equal(eggs + 1, Count("eggs"));
		Assert.Equal(0, Count("prizebox_daily"));

		Tap(dialog.PrizeBoxAnchor.GetComponentInChildren<PrizeBoxClick>().gameObject);
		Assert.True(dialog.isRevealing);
		Assert.True(EngineLoop.RunUntil(() => dialog.LabelCollectRewards.activeSelf, kMaxFrames), "the rewards were not revealed");
		foreach (FarmSceneCollectReward reward in dialog.RewardContainer.GetComponentsInChildren<FarmSceneCollectReward>())
		{
			Tap(reward.Button.gameObject);
		}
		Assert.True(EngineLoop.RunUntil(() => dialog == null, kMaxFrames), "the prize box dialog did not close");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// A card the prize box's deck draws (2 eggs, a deck added to the daily box's data)
	/// stacks with the egg its loot table gives: the box is opened into 3 eggs.
	/// </summary>
	[Fact]
	public void APrizeBoxsDeckCardStacksWithItsLootTablesItem()
	{
		StartGame(() =>
		{
			Dictionary<string, ProtoData> datas = PelneVexDatabase.instance.datas;
			datas["deck_eggs"] = new ProtoDeckOfCards { id = "deck_eggs", deckSize = 1, cards = new[] { new ProtoRandomCard { item = "eggs", chance = 1f, amount = 2 } } };
			ProtoPrizeBox box = (ProtoPrizeBox)datas[((ProtoInventoryItem)datas["prizebox_daily"]).prizeBoxId];
			box.lootOrDeckIds = box.lootOrDeckIds.Concat(new[] { "deck_eggs" }).ToArray();
		});
		GameObject chest = null;
		Assert.True(EngineLoop.RunUntil(() => (chest = Shown("Hope_Chest_01(Clone)")) != null, 120), "no daily chest");
		int eggs = Count("eggs");

		EngineLoop.RunSeconds(1);
		TapEntity(chest);
		Assert.True(RunUntilAnswered(() => chest == null), "the chest did not open");
		EngineLoop.RunSeconds(2);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(eggs + 3, Count("eggs"));
		Assert.Equal(0, Count("prizebox_daily"));
	}

	/// <summary>
	/// Starts the game, plays the week's challenge to its end and opens its main dialog from the
	/// week's cart, where the tournament's reel shows its spin's cost, 10 coins.
	/// </summary>
	static Transform OpenTheWeeksRewardReel()
	{
		StartGame();
		const string week = "WeeklyChallenge_1";
		System.Func<string, bool> inState = state => EngineLoop.RunUntil(() => EventV2Manager.GetEventStateNameStatic(week) == state, kMaxFrames);
		Assert.True(inState("WeeklyChallengeEventV2ActiveForMeState"), "the week did not open");
		Tap(Shown("WeeklyEventButton"));
		Tap(Shown("WeeklyStartButton"));
		InventoryHelper.Currency.Add("wc_points", 50, "test");
		Assert.True(inState("WeeklyChallengeEventV2ActiveState"), "the week did not start");
		WeeklyChallengeEventV2Manager.EventContext context = EventV2Manager.GetEventContextStatic(week) as WeeklyChallengeEventV2Manager.EventContext;
		Assert.True(EngineLoop.RunUntil(() => context.Tournament.IsActive, kMaxFrames), "the week's tournament did not open");
		InventoryHelper.Currency.Add("wc_points", 200, "test");
		GameObject main = null;
		try
		{
			SVTime.SetFeatureOffset(WeeklyChallengeEventV2Manager.FEATURE_TIME, 8 * SVTime.SECONDS_PER_DAY);
			Assert.True(inState("WeeklyChallengeEventV2RewardState"), "the week did not end");
			TapEntity(Entity("wc_cart"));
			Assert.True(EngineLoop.RunUntil(() => (main = Shown("WeeklyChallengeMain(Clone)")) != null, kMaxFrames), "no main dialog");
		}
		finally
		{
			SVTime.SetFeatureOffset(WeeklyChallengeEventV2Manager.FEATURE_TIME, 0);
		}
		Transform reel = main.transform.Find("Tournament/Buffs/Reel");
		Assert.True(EngineLoop.RunUntil(() => reel.Find("Spin/Cost").GetComponent<UILabel>().text == "Spin: 10", kMaxFrames), "no spin cost");
		return reel;
	}

	/// <summary>
	/// The reward reel: the weekly challenge's main dialog (opened from the week's cart
	/// when the next week starts) shows the tournament's reel with its spin's cost, 10 coins. A tap
	/// on spin with too few coins spends nothing and asks for more; with the coins a tap spins it:
	/// the coins go, the teasers run, and once it stops it shows the reward it granted and offers a
	/// respin for a cash.
	/// </summary>
	[Fact]
	public void TheTournamentsRewardReelIsSpunWithATap()
	{
		Transform reel = OpenTheWeeksRewardReel();
		GameObject spin = reel.Find("Spin").gameObject;
		InventoryHelper.Currency.Remove(Coins, Count(Coins), "test");
		Dictionary<string, int> goods = new[] { "wheat", "jam", "cheese" }.ToDictionary(good => good, Count);
		List<int> asked = new List<int>();
		TormeVexNotifications.NeedMoreSoftCurrencyHandler needMore = (statsClass, family, cost, cancel) => asked.Add(cost);
		TormeVexNotifications.NeedMoreSoftCurrency += needMore;
		try
		{
			Tap(spin);
			EngineLoop.Run(3);
		}
		finally
		{
			TormeVexNotifications.NeedMoreSoftCurrency -= needMore;
		}
		Assert.Equal(new[] { 10 }, asked);
		Assert.True(spin.activeSelf);

		InventoryHelper.Currency.Add(Coins, 10, "test");
		Tap(spin);
		Assert.True(EngineLoop.RunUntil(() => reel.Find("Teasers").gameObject.activeSelf && !spin.activeSelf, kMaxFrames), "the reel did not spin");
		Assert.Equal(0, Count(Coins));
		Assert.True(EngineLoop.RunUntil(() => spin.activeSelf, kMaxFrames), "the reel did not stop");

		Assert.False(reel.Find("Teasers").gameObject.activeSelf);
		string won = reel.Find("Reward").GetComponent<WCTournament_ReelSlotViewModel>().GetItemId;
		Assert.Equal(new[] { won }, goods.Keys.Where(good => Count(good) > goods[good]));
		Assert.Equal("Spin: 1", reel.Find("Spin/Cost").GetComponent<UILabel>().text);
		Assert.Empty(EngineLoop.Exceptions);

		// The spun reel is kept with the week.
		SVGameManager.Instance.SaveUserBlob(true);
		Restart();
		WeeklyChallengeEventV2Manager.EventContext context = EventV2Manager.GetEventContextStatic("WeeklyChallenge_1") as WeeklyChallengeEventV2Manager.EventContext;
		Assert.True(context.Tournament.Reels[0].IsActive, "the restart lost the spun reel");
	}

	/// <summary>
	/// The reward reel tapped twice in quick succession (the second tap a frame after the
	/// first, while the spin is still loading): the reel spins once, for its 10 coins, and the
	/// cash respin is not bought with the second tap.
	/// </summary>
	[Fact]
	public void TheRewardReelTappedTwiceQuicklySpinsAndChargesOnce()
	{
		Transform reel = OpenTheWeeksRewardReel();
		GameObject spin = reel.Find("Spin").gameObject;
		InventoryHelper.Currency.Remove(Coins, Count(Coins), "test");
		InventoryHelper.Currency.Add(Coins, 20, "test");
		InventoryHelper.Currency.Add("cash", 1, "test");
		int cash = Count("cash");

		UICamera.Tap(spin);
		EngineLoop.Run(1);
		Tap(spin);
		Assert.True(EngineLoop.RunUntil(() => reel.Find("Teasers").gameObject.activeSelf && !spin.activeSelf, kMaxFrames), "the reel did not spin");
		Assert.True(EngineLoop.RunUntil(() => spin.activeSelf, kMaxFrames), "the reel did not stop");
		EngineLoop.RunSeconds(1);

		Assert.Equal(10, Count(Coins));
		Assert.Equal(cash, Count("cash"));
		Assert.Equal("Spin: 1", reel.Find("Spin/Cost").GetComponent<UILabel>().text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// An offer dismissed with its cell's dismiss button waits the merchant's offer wait (600
	/// seconds) behind the cell's timer; once the wait is over the merchant shows an offer there
	/// again.
	/// </summary>
	[Fact]
	public void ADismissedOfferOpensOnceTheMerchantsWaitIsOver()
	{
		StartGame();
		GameObject merchant = Entity("merchant_visiting");
		TapEntity(merchant);
		MerchantDialog dialog = Dialog<MerchantDialog>("MerchantDialog");
		MerchantOfferCell cell = dialog.OfferCells[0];

		Tap(cell.DismissButton.gameObject);

		MerchantOffer waiting = MerchantManager.Instance.GetOffers("merchant_visiting")[0];
		Assert.Equal(MerchantOffer.STATE_WAIT, waiting.state);
		Assert.True(cell.WaitGroup.activeSelf);
		MerchantManagerComponent offers = merchant.GetComponent<MerchantManagerComponent>();
		Assert.Equal(MerchantOffer.STATE_WAIT, offers.GetRefreshedOffers()[0].state);

		// The wait goes by.
		waiting.dismissTime -= offers.GetWaitSeconds();
		Assert.Equal(string.Empty, offers.GetRefreshedOffers()[0].state);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Once the free pick is used, a further pick is paid for: its cost is taken and the pick
	/// reveals a card.
	/// </summary>
	[Fact]
	public void AGameOfChancesPaidPickTakesItsCost()
	{
		StartGame();
		AtLevel(1);
		ProtoGameOfChance game = GameOfChanceManager.Instance.GetGames().Single(g => g.id == "game_of_chance_games");
		GameOfChanceModel model = new GameOfChanceModel(game);
		model.ChangeState();
		bool revealAll;
		Assert.NotNull(model.PickReward(0, false, out revealAll));
		InventoryHelper.Currency.Add("cash", 1, "test");
		int cash = Count("cash");

		model.PickMoreRewards();

		Assert.Equal(cash - 1, Count("cash"));
		Assert.NotNull(model.PickReward(1, true, out revealAll));
		Assert.Equal(2, model.NumberOfRewardsRevealed);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
