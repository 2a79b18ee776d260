using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the rewards of jobs 23-30 rest on, from the start as host/ starts the game: the loot
/// tables that pay prize boxes, chests and orders (game data, block P11).
/// </summary>
public class P11RewardTests : GameTest
{
	/// <summary>
	/// A chest's loot table rolls through LootTableManager: its fixed drops always come,
	/// a peek at the next roll shows what the roll then gives, and each roll is used once.
	/// </summary>
	[Fact]
	public void ALootTablesPeekShowsItsNextRoll()
	{
		StartGame();
		LootTableManager manager = LootTableManager.Instance;

		for (int i = 0; i < 8; i++)
		{
			Dictionary<string, int> peeked = manager.PeekDoobers("p11_peek_loot");
			Dictionary<string, int> rolled = manager.RollDoobers("p11_peek_loot");
			Assert.Equal(peeked, rolled);
			Assert.Equal(20, rolled["coin"]);
		}
		Assert.Equal(8, (int)((BlobSaveDictionary)manager.GetBlobDataToSave()["p11_peek_loot"])["uc"]);
	}

	/// <summary>
	/// Random drops of one xor group never come together, and a drop at rate 1 always comes.
	/// </summary>
	[Fact]
	public void AnXorGroupGivesAtMostOneOfItsDrops()
	{
		StartGame();

		for (int i = 0; i < 5; i++)
		{
			Dictionary<string, int> rolled = LootTableManager.Instance.RollDoobers("p11_xor_loot");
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
		StartGame();

		int wheat = 0;
		for (int i = 0; i < 4; i++)
		{
			Dictionary<string, int> rolled = LootTableManager.Instance.RollDoobers("p11_capped_loot");
			wheat += rolled.TryGetValue("wheat", out int amount) ? amount : 0;
			Assert.Equal(1, rolled["coin"]);
		}
		Assert.Equal(2, wheat);
	}
}
