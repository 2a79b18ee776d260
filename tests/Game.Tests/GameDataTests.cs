using UnityEngine;
using Xunit;

/// <summary>
/// The game data: loading the game data at start, then looking entries up by type and
/// id, and the settings snapshot taken at load that the settings' conversions rest on.
/// </summary>
[Collection("Engine")]
public class GameDataTests
{
	/// <summary>
	/// Starts the data the way the Globals scene does: an object with GameProtoDatabase, whose
	/// Awake loads Resources/ProtoDB/ProtoDB, then the frame loop runs.
	/// </summary>
	static void StartGameData()
	{
		EngineLoop.Reset();
		new GameObject("GameProtoDatabase").AddComponent<GameProtoDatabase>();
		EngineLoop.Step();
	}

	[Fact]
	public void LoadsTheGameDataAtStartAndLooksEntriesUpByTypeAndId()
	{
		StartGameData();

		Assert.Equal("coin", GameProtoDatabase.GetSoftCostCurrencyName());
		Assert.True(GameProtoDatabase.IsCurrency("CASH"));

		ProtoCrop wheat = PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>("crop_wheat");
		Assert.Equal("wheat", wheat.lootItem);
		Assert.Equal(120, wheat.waitTime);
		Assert.Null(PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>("wheat"));

		ProtoLootTable harvest = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(wheat.lootTableId);
		Assert.Equal("wheat", harvest.fixedDrops[0].item);
		Assert.Equal(0.5f, harvest.randomDrops[0].dropRate);

		ProtoMerchant pike = PelneVexDatabase.GetDataByTypeAndId<ProtoMerchant>("merchant_pike");
		Assert.Equal(2, pike.sources.Length);
		Assert.Equal("coin", pike.purchaseCosts[0].Key);

		ProtoMill mill = PelneVexDatabase.GetDataByTypeAndId<ProtoMill>("mill_flour");
		Assert.Equal("wheat", mill.recipeList[0].costs[0].Key);

		Assert.Equal(9, PelneVexDatabase.GetDataByType<ProtoLevel>().Count);
		Assert.Equal(3, PelneVexDatabase.GetProtoLevelForXp(300).level);
		Assert.Equal("quest_first_harvest", PelneVexDatabase.GetDataByTypeAndId<ProtoQuest>("quest_first_harvest").tasks[0].quest);
		Assert.Equal(2000000000, PelneVexDatabase.GetDataByTypeAndId<ProtoEventV2>("event_spring").endTimestamp.EvaluateOrDefault(0));
	}

	[Fact]
	public void LoadingSnapshotsEachSettingSoAnOverrideThatDoesNotParseFallsBack()
	{
		StartGameData();

		ProtoSetting setting = PelneVexDatabase.GetSetting("testInt");
		setting.stringValue = "not a number";
		setting.isOverridden = true;

		Assert.Equal(127, (int)setting);
	}

	[Fact]
	public void AGrowTimeBoostFromTheDataShortensOnlyItsOwnItemsTimes()
	{
		StartGameData();

		ProtoBoostModifier growTime = PelneVexDatabase.GetDataByTypeAndId<ProtoBoost>("boost_fast_wheat").mods[0];

		Assert.Equal(96, growTime.ApplyModifier(120, "wheat"));
		Assert.Equal(120, growTime.ApplyModifier(120, "corn"));
	}
}
