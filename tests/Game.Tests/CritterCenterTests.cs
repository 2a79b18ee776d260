using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The critter center and its photo album, and the farmhands' house (its farmhand), from
/// the player's taps in the started game.
/// </summary>
public class CritterCenterTests : GameTest
{
	/// <summary>
	/// A saved farm whose idle meadow habitat has rescued the bunny once, beside the critter center:
	/// a tap on the habitat opens its treat window, whose missions button opens the critter center;
	/// its photo album shows the habitat's critters, the bunny found, and counts it found.
	/// </summary>
	[Fact]
	public void TheCritterCentersPhotoAlbumShowsTheHabitatsCritters()
	{
		Dictionary<string, object> habitat = new Dictionary<string, object>
		{
			{ "id", "habitat_meadow" }, { "prefab", "Habitats/habitat_meadow" }, { "x", -40f }, { "y", 0f }, { "z", -15f },
			{ "data", new Dictionary<string, object> { { "CritterHabitat", new Dictionary<string, object>
				{
					{ "state", (long)CritterHabitatState.Idle }, { "rescued", new Dictionary<string, object> { { "critter_bunny", 1L } } },
				} } } },
		};
		Dictionary<string, object> center = new Dictionary<string, object>
		{
			{ "id", "critter_center" }, { "x", -18f }, { "y", 0f }, { "z", -46f },
		};
		WriteSavedGame(new Dictionary<string, object>
		{
			{ "Entities", new Dictionary<string, object> { { "static", new List<object> { habitat, center } } } },
		});
		StartGame();

		TapEntity(Entity("habitat_meadow"));
		Tap(Shown("btn-missions"));
		Assert.True(Shown("CritterCenterDialog(Clone)") != null, "the missions button opened no critter center");
		Tap(Shown("btn-photo-album"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(Shown("CritterCollectionDialog(Clone)") != null, "the photo album did not open");
		CritterCollectionCell cell = Shown("Critter0").GetComponent<CritterCollectionCell>();
		Assert.Equal("critter_bunny", cell.model.critter.id);
		Assert.False(cell.IsLocked, "the rescued bunny shows locked");
		Assert.Equal("critter_bunny", Shown("Card").GetComponent<CritterCollectionCard>().critter.id);
		Assert.Equal("Critters found: 1/1", Shown("lbl-Found").GetComponent<UILabel>().text);
	}

	/// <summary>
	/// The critter center's tap on a new farm: its doors open by themselves two weeks after its offer
	/// is first seen, which the tap shows with the time left and the early unlock's price. Closed,
	/// nothing opens; bought, the price is paid, the unlock's feed comes with its reward dialog, and
	/// a tap on the center then opens the center's dialog.
	/// </summary>
	[Fact]
	public void TheCritterCenterTappedIsUnlockedEarlyThenOpensItsDialog()
	{
		StartGame();
		SVInventory currency = SVPlayer.Instance.GetInventory("currency");
		string premium = GameProtoDatabase.GetHardCostCurrencyName();
		currency.Add(premium, 12, "test");
		GameObject center = Entity("critter_center");

		TapEntity(center);
		EngineLoop.RunSeconds(1f);
		GameObject offer = Shown("CrittersEUMOTD(Clone)");
		Assert.True(offer != null, "the tap opened no offer");
		Assert.StartsWith("Opens by itself in 1209", offer.transform.Find("Timer/Label").GetComponent<UILabel>().text);
		Tap(offer.transform.Find("btn-close").gameObject);
		EngineLoop.RunSeconds(1f);
		TapEntity(center);
		EngineLoop.RunSeconds(1f);
		Assert.Null(Shown("CritterCenterDialog(Clone)"));
		Tap(Shown("CrittersEUMOTD(Clone)").transform.Find("btn-buy").gameObject);
		EngineLoop.RunSeconds(1f);
		Assert.True(Shown("CritterEURewardDialog(Clone)") != null, "the unlock showed no reward");
		Tap(Shown("CritterEURewardDialog(Clone)").transform.Find("btn-close").gameObject);
		EngineLoop.RunSeconds(2f);
		TapEntity(center);
		EngineLoop.RunSeconds(1f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(2, currency.GetCount(premium));
		Assert.Equal(2, currency.GetCount("Critter_Habitat_Feed_Silver"));
		Assert.Equal(1, currency.GetCount("Critter_Habitat_Feed_Gold"));
		Assert.True(Shown("CritterCenterDialog(Clone)") != null, "the unlocked center's tap opened no dialog");
	}

	/// <summary>
	/// A farmhand got by play: on a new farm a tap on the farmhands' house, which has none,
	/// opens the market on its special items, where Rosie's card shows her price. Its buy button asks
	/// to confirm; closed, nothing is bought; confirmed, her price is paid and she is the player's.
	/// </summary>
	[Fact]
	public void AFarmhandIsBoughtFromTheMarketTheHouseOpens()
	{
		StartGame();
		SVInventory currency = SVPlayer.Instance.GetInventory("currency");
		string premium = GameProtoDatabase.GetHardCostCurrencyName();
		currency.Add(premium, 8, "test");

		TapEntity(Entity("hero_house"));
		MarketCardHero[] cards = Object.FindObjectsOfType<MarketCardHero>();
		Assert.True(cards.Length == 1 && cards[0].ItemId == "hero_rosie", "the market shows no farmhand");
		GameObject card = cards[0].gameObject;
		Tap(card.transform.Find("Unlocked/Buy").gameObject);
		Tap(Shown("PremiumPurchaseConfirm(Clone)").transform.Find("btn-close").gameObject);
		EngineLoop.RunSeconds(1f);
		Assert.Null(HeroManager.Instance.GetHero("hero_rosie"));
		Tap(card.transform.Find("Unlocked/Buy").gameObject);
		Tap(Shown("PremiumPurchaseConfirm(Clone)").transform.Find("btn-buy").gameObject);
		EngineLoop.RunSeconds(1f);

		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal(3, currency.GetCount(premium));
		HeroBehavior rosie = HeroManager.Instance.GetHero("hero_rosie");
		Assert.True(rosie != null && rosie.IsPlayers, "Rosie is not the player's");
	}

	/// <summary>
	/// A player who owns a farmhand (a saved game: Rosie in the hero manager's part, her house on the
	/// farm) taps the house: its dialog shows her card.
	/// </summary>
	[Fact]
	public void TheHeroHouseTappedShowsItsFarmhand()
	{
		WriteSavedGame(new Dictionary<string, object>
		{
			{ "Entities", new Dictionary<string, object> { { "static", new List<object>
				{
					new Dictionary<string, object> { { "id", "hero_house" }, { "x", -40f }, { "y", 0f }, { "z", -1f } },
				} } } },
			{ "HeroManager", new Dictionary<string, object>
				{
					{ "heroes", new Dictionary<string, object> { { "hero_rosie", new Dictionary<string, object>
						{
							{ "st", new Dictionary<string, object> { { "uid", "hero_rosie" }, { "isp", true }, { "pid", "hero_rosie" } } },
						} } } },
				} },
		});
		StartGame();

		TapEntity(Entity("hero_house"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(Shown("HeroHouseDialog(Clone)") != null, "the tap opened no house dialog");
		CastleKeepCard card = Shown("Heroes").GetComponentInChildren<CastleKeepCard>();
		Assert.True(card != null, "the house shows no farmhand");
		Assert.Equal("hero_rosie", card.Hero.id);
	}
}
