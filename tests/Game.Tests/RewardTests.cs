using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the rewards rest on, from the start as host/ starts the game: the loot
/// tables that pay prize boxes, chests and orders, each test's table added to the game data.
/// </summary>
public class RewardTests : GameTest
{
	static void StartWithLootTable(string id, ProtoFixedLootInfo[] fixedDrops, params ProtoRandomLootInfo[] randomDrops)
	{
		StartGame(() => PelneVexDatabase.instance.datas[id] = new ProtoLootTable { id = id, fixedDrops = fixedDrops, randomDrops = randomDrops });
	}

	static ProtoRandomLootInfo Random(string item, int amount, float dropRate, string xorGroup = null)
	{
		return new ProtoRandomLootInfo { item = item, amount = amount, dropRate = dropRate, xorGroup = xorGroup };
	}

	/// <summary>
	/// A chest's loot table rolls through LootTableManager: its fixed drops always come,
	/// a peek at the next roll shows what the roll then gives, and each roll is used once.
	/// </summary>
	[Fact]
	public void ALootTablesPeekShowsItsNextRoll()
	{
		StartWithLootTable("peek_loot", new[] { new ProtoFixedLootInfo { item = "coin", amount = 20 } },
			Random("wheat", 3, 0.5f), Random("corn", 2, 0.5f), Random("eggs", 1, 0.5f));
		LootTableManager manager = LootTableManager.Instance;

		for (int i = 0; i < 8; i++)
		{
			Dictionary<string, int> peeked = manager.PeekDoobers("peek_loot");
			Dictionary<string, int> rolled = manager.RollDoobers("peek_loot");
			Assert.Equal(peeked, rolled);
			Assert.Equal(20, rolled["coin"]);
		}
		Assert.Equal(8, (int)((BlobSaveDictionary)manager.GetBlobDataToSave()["peek_loot"])["uc"]);
	}

	/// <summary>
	/// Random drops of one xor group never come together, and a drop at rate 1 always comes.
	/// </summary>
	[Fact]
	public void AnXorGroupGivesAtMostOneOfItsDrops()
	{
		StartWithLootTable("xor_loot", new ProtoFixedLootInfo[0],
			Random("wheat", 1, 1f, "g"), Random("corn", 1, 1f, "g"), Random("eggs", 1, 1f));

		for (int i = 0; i < 5; i++)
		{
			Dictionary<string, int> rolled = LootTableManager.Instance.RollDoobers("xor_loot");
			Assert.Equal(1, (rolled.ContainsKey("wheat") ? 1 : 0) + (rolled.ContainsKey("corn") ? 1 : 0));
			Assert.Equal(1, rolled["eggs"]);
		}
	}

	/// <summary>
	/// A drop capped by maxDoober stops once it dropped that many times; the count is saved.
	/// </summary>
	[Fact]
	public void ACappedDropStopsAtItsCap()
	{
		StartWithLootTable("capped_loot", new[] { new ProtoFixedLootInfo { item = "wheat", amount = 1, maxDoober = 2 },
			new ProtoFixedLootInfo { item = "coin", amount = 1 } });

		int wheat = 0;
		for (int i = 0; i < 4; i++)
		{
			Dictionary<string, int> rolled = LootTableManager.Instance.RollDoobers("capped_loot");
			wheat += rolled.TryGetValue("wheat", out int amount) ? amount : 0;
			Assert.Equal(1, rolled["coin"]);
		}
		Assert.Equal(2, wheat);
	}
}
