using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Merchants, minigames and rewards (jobs 23-30), each from the start as host/ starts the game,
/// with the part's game data (tools/make_protodb.py, block P11).
/// </summary>
public class P11JobTests : GameTest
{
	/// <summary>
	/// As a new process would, the game starts with no daily chest dropped (the chest's statics an
	/// earlier start left).
	/// </summary>
	public P11JobTests()
	{
		foreach (string name in new[] { "_spawned", "_isFTUE", "_timestamp" })
		{
			FieldInfo field = typeof(DailyTreasureChest).GetField(name, BindingFlags.Static | BindingFlags.NonPublic);
			field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : (object)0L);
		}
	}

	/// <summary>
	/// A tap at a point of the screen, as the touch manager hands it to a touch behaviour.
	/// </summary>
	static SVTapEvent Tap(Vector2 position = default(Vector2))
	{
		TapGesture gesture = new TapGesture();
		typeof(Gesture).GetProperty("Position").SetValue(gesture, position);
		return new SVTapEvent(gesture);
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
	/// Job 23: a tap on the visiting merchant on the farm opens its offers; with the goods of an
	/// offer in the barn its sell button shows, and a tap on it takes the goods, pays the offer's
	/// coins and puts a fresh offer in its place.
	/// </summary>
	[Fact]
	public void TheVisitingMerchantBuysAnOffersGoods()
	{
		StartGame();
		GameObject merchant = Entity("p11_merchant");
		Assert.NotNull(merchant);

		TapEntity(merchant);
		MerchantDialog dialog = Dialog<MerchantDialog>("MerchantDialog");
		Assert.Equal(2, dialog.OfferCells.Count);
		MerchantOfferCell cell = dialog.OfferCells[0];
		MerchantOffer offer = cell.data;
		Assert.Contains(offer.itemId, new[] { "p11_jam", "p11_pie", "p11_cheese", "p11_cake" });
		Assert.False(cell.SellButton.gameObject.activeInHierarchy);
		InventoryHelper.Currency.Add(offer.itemId, offer.amount, "test");
		EngineLoop.Step();
		int coins = Count(Coins);

		Tap(cell.SellButton.gameObject);
		EngineLoop.RunSeconds(3);

		Assert.Equal(0, Count(offer.itemId));
		Assert.Equal(coins + offer.coinPrice, Count(Coins));
		Assert.NotSame(offer, MerchantManager.Instance.GetOffers("p11_merchant")[0]);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Job 24: with the journal's map pieces found, a tap on the lighthouse on the farm opens its
	/// merchant's order of six goods; a tap on the sell button of an offer whose goods the player
	/// has ships them, and the offer is kept complete.
	/// </summary>
	[Fact]
	public void TheLighthouseMerchantShipsAnOffersGoods()
	{
		StartGame();
		GameObject lighthouse = Entity("p11_lighthouse");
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
		Assert.Equal(MerchantOffer.STATE_COMPLETE, MerchantManager.Instance.GetLighthouseOffers("p11_lighthouse")[offer.index].state);
		Assert.False(dialog.SkipButton.activeSelf);
		EngineLoop.RunSeconds(3);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Job 25: at a level whose crate holds three, the dragon merchant's order is one quick, one
	/// middling and one slow good, each as many as its work time makes; the order is kept until
	/// filled, and a filled offer is kept complete.
	/// </summary>
	[Fact]
	public void TheDragonMerchantsOrderAsksForWhatItsWorkTimesMake()
	{
		StartGame();
		AtLevel(3);
		Assert.InRange(SVLevelManager.Instance.Level, 3, 5);

		List<MerchantOffer> order = MerchantManager.Instance.GetDragonOffers("p11_dragon");

		Assert.Equal(new[] { "p11_jam", "p11_pie", "p11_cake" }, order.Select(o => o.itemId));
		// Work times 10, 30 and 240 minutes over make times of 1, 15 and 120 minutes, each at most
		// half the storage (the cap's base tuning, 50%).
		int cap = Mathf.Max(1, Mathf.CeilToInt(0.5f * FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.All)));
		int[] amounts = { Mathf.Min(10, cap), Mathf.Min(2, cap), Mathf.Min(2, cap) };
		Assert.Equal(amounts, order.Select(o => o.amount));
		Assert.Equal(new[] { 20 * amounts[0], 40 * amounts[1], 90 * amounts[2] }, order.Select(o => o.coinPrice));
		Assert.Same(order, MerchantManager.Instance.GetDragonOffers("p11_dragon"));
		Assert.Equal((2 + 4 + 9) / 2, MerchantManager.Instance.GetBonusXPAmount("p11_dragon"));

		order[1].state = MerchantOffer.STATE_COMPLETE;
		MerchantManager.Instance.UpdateOfferData("p11_dragon", 1, order[1]);
		Assert.Equal(MerchantOffer.STATE_COMPLETE, MerchantManager.Instance.GetDragonOffers("p11_dragon")[1].state);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Job 26: a tap on the seafarer's boat opens trading (granting the free extra slot at its
	/// level); an item put up for sale is kept as the player's offer, for sale.
	/// </summary>
	[Fact]
	public void TheSeafarerPutsAnItemUpForSale()
	{
		StartGame();
		AtLevel(1);
		GameObject go = new GameObject("Seafarer");
		TapOpenSeafarer boat = go.AddComponent<TapOpenSeafarer>();

		Assert.True(boat.OnTouch(Tap()));
		Assert.Equal(1, InventoryHelper.GetFlag("given_seafarerFreeSlot"));

		InventoryHelper.Currency.Add("wheat", 5, "test");
		SeafarerOffer offer = SeafarerManager.Instance.CreateOffer("wheat", 3, 12, false);
		EngineLoop.RunUntil(() => false, 30);

		Assert.Equal("wheat", offer.itemId);
		Assert.Contains(offer, SeafarerManager.Instance.Offers);
		Assert.True(SeafarerManager.Instance.HasOffersForSale());
		Assert.Equal(1, InventoryHelper.GetFlag("used_seafarerFreeSlot"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Job 27: a tap on the boat enters treasure hunting; a sector searched with the net and
	/// tapped once the search is over pays the net's loot (a map piece) and is searched.
	/// </summary>
	[Fact]
	public void ASearchedSeaSectorPaysTheNetsLoot()
	{
		StartGame();
		TreasureHuntingManager manager = TreasureHuntingManager.Instance;
		// The mode's HUD (the Globals scene names none for it yet).
		TreasureHuntingMode.Instance.HudPrefab = Resources.Load<GameObject>("Prefabs/UI/TreasureHuntingHUD");
		GameObject go = new GameObject("TreasureHuntingBoat");
		TreasureHuntingBoat boat = go.AddComponent<TreasureHuntingBoat>();

		Assert.True(boat.OnTouch(Tap()));
		Assert.True(EngineLoop.RunUntil(() => SVGameStateManager.Instance.CurrentState() is TreasureHuntingMode, kMaxFrames),
			"treasure hunting did not start");

		TreasureHuntingManager.Sector sector = manager.GetSector(1, 0);
		Assert.True(manager.CanSearch(sector));
		manager.StartSearch(sector, manager.GetSearchTool("Net_01"));
		Assert.Equal(TreasureHuntingManager.SearchState.SEARCHING, sector.searchState);
		Assert.False(manager.CanSearch(sector));
		SVGameNotifications.RaiseTreasureHuntingSearch("placed", sector);
		Assert.Equal(60, sector.searchDuration);
		Assert.True(sector.isSearching);

		// The search's minute goes by.
		sector.searchTime -= sector.searchDuration;
		int pieces = Count("Map_Piece_01");
		int coins = Count("coin");
		Vector3 screen = Camera.main.WorldToScreenPoint(sector.position);
		Assert.True(manager.HandleGesture(Tap(new Vector2(screen.x, screen.y))));

		Assert.Equal(TreasureHuntingManager.SearchState.SEARCHED, sector.searchState);
		Assert.Equal(pieces + 1, Count("Map_Piece_01"));
		Assert.Equal(coins + 25, Count("coin"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Job 29: a game of chance deals its cards from its loot tables; the free pick reveals a card
	/// and grants it; a further pick needs paying for.
	/// </summary>
	[Fact]
	public void AGameOfChancesFreePickGrantsItsCard()
	{
		StartGame();
		AtLevel(1);
		ProtoGameOfChance game = GameOfChanceManager.Instance.GetGames().Single(g => g.id == "p11_goc");
		Assert.True(GameOfChanceManager.Instance.HasFreshGames());

		GameOfChanceModel model = new GameOfChanceModel(game);
		Assert.Equal(3, model.RewardsList.Count);
		Assert.True(model.ChangeState());
		Assert.Equal(GameOfChanceModel.GameState.SHUFFLED_GAME_IN_PROGRESS, model.GetState());

		int wheat = Count("wheat");
		int corn = Count("corn");
		bool revealAll;
		Dictionary<string, int> reward = model.PickReward(0, false, out revealAll);
		Assert.NotNull(reward);
		model.GrantRewardsToPlayer(0);

		Dictionary<string, int> gained = new Dictionary<string, int> { { "wheat", Count("wheat") - wheat }, { "corn", Count("corn") - corn } };
		Assert.True(reward.SequenceEqual(new Dictionary<string, int> { { "wheat", 4 } }) || reward.SequenceEqual(new Dictionary<string, int> { { "corn", 2 } }));
		foreach (KeyValuePair<string, int> pair in reward)
		{
			Assert.Equal(pair.Value, gained[pair.Key]);
		}
		Assert.Null(model.PickReward(1, false, out revealAll));
		Assert.Equal(new Dictionary<string, int> { { "cash", 1 } }, model.GetPickCost());
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Job 30: a day after the last daily chest the chest stands on the farm; a tap opens it and
	/// its goods come to the player, among them a prize box, whose dialog opens: a tap on the box
	/// reveals its rewards (granted with the box), and a tap on each collects it.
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
	/// A dismissed offer waits the merchant's offer wait (600 seconds), then opens.
	/// </summary>
	[Fact]
	public void ADismissedOfferOpensOnceTheMerchantsWaitIsOver()
	{
		StartGame();
		AtLevel(1);
		GameObject go = new GameObject("p11_merchant");
		MerchantManagerComponent merchant = go.AddComponent<MerchantManagerComponent>();
		merchant.merchantId = "p11_merchant";
		merchant.GetRefreshedOffers();

		MerchantOffer waiting = merchant.DismissOffer(0);
		Assert.Equal(MerchantOffer.STATE_WAIT, merchant.GetRefreshedOffers()[0].state);
		Assert.False(waiting.shouldUnveil(merchant.GetWaitSeconds()));

		// The wait goes by.
		waiting.dismissTime -= merchant.GetWaitSeconds();
		Assert.True(waiting.shouldUnveil(merchant.GetWaitSeconds()));
		Assert.Equal(string.Empty, merchant.GetRefreshedOffers()[0].state);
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
		ProtoGameOfChance game = GameOfChanceManager.Instance.GetGames().Single(g => g.id == "p11_goc");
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
