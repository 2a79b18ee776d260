using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 8's critter center and its photo album, and the farmhands' house, from the player's taps in
/// the started game.
/// </summary>
public class P08CritterCenterTests : GameTest
{
	/// <summary>
	/// A saved farm whose idle meadow habitat has rescued the bunny once, beside the critter center:
	/// a tap on the habitat opens its treat window, whose missions button opens the critter center;
	/// its photo album shows the habitat's critters, the bunny found.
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
			{ "id", "p08_critter_center" }, { "x", -18f }, { "y", 0f }, { "z", -46f },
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
					new Dictionary<string, object> { { "id", "p08_hero_house" }, { "x", -40f }, { "y", 0f }, { "z", -1f } },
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

		TapEntity(Entity("p08_hero_house"));

		Assert.Empty(EngineLoop.Exceptions);
		Assert.True(Shown("HeroHouseDialog(Clone)") != null, "the tap opened no house dialog");
		CastleKeepCard card = Shown("Heroes").GetComponentInChildren<CastleKeepCard>();
		Assert.True(card != null, "the house shows no farmhand");
		Assert.Equal("hero_rosie", card.Hero.id);
	}
}
