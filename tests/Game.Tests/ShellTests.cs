using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The shell: what every feature stands on. A new game's farm holds the fixed buildings of
/// Resources/NewGame/NewFarm.json; the saved game keeps the player's coins and farm across a
/// restart, and does not get the new farm's buildings again.
/// </summary>
public class ShellTests : GameTest
{
	/// <summary>
	/// The game data ids of the new farm's fixed buildings, one a building.
	/// </summary>
	static List<string> NewFarmIds()
	{
		Dictionary<string, object> blob = (Dictionary<string, object>)Json.Deserialize(Resources.Load<TextAsset>("NewGame/NewFarm").text);
		List<string> ids = new List<string>();
		foreach (object entity in (List<object>)((Dictionary<string, object>)blob["Entities"])["static"])
		{
			ids.Add((string)((Dictionary<string, object>)entity)["id"]);
		}
		return ids;
	}

	static int CountOnFarm(string protoId)
	{
		int count = 0;
		foreach (SVDataScript dataScript in SVEntitiesManager.Instance.GetComponentsInChildren<SVDataScript>(true))
		{
			if (dataScript.ProtoInstanceName == protoId)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The farm holds each building the new farm lists, as many times as listed or more (the game
	/// may place more of a kind, as the land expansion's obstacles); the counts, by id.
	/// </summary>
	static Dictionary<string, int> AssertFarmHoldsTheNewFarm(List<string> ids)
	{
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach (string id in ids)
		{
			Assert.True(CountOnFarm(id) >= ids.FindAll(other => other == id).Count, "the new farm has too few " + id);
			counts[id] = CountOnFarm(id);
		}
		return counts;
	}

	/// <summary>
	/// The shared out-of-resource dialog opens from its caller's call with the missing item, its
	/// premium cost and the buy button wired: a tap on buy closes it and runs the buy.
	/// </summary>
	[Fact]
	public void TheOutOfResourceDialogOffersToBuyWhatIsMissing()
	{
		StartGame();
		bool bought = false;
		OutOfResourceDialog.Open(new Dictionary<string, int> { { "wheat", 2 } }, () => bought = true, null);
		EngineLoop.Run(2);
		GameObject dialog = Shown("OutOfResourceDialog(Clone)");
		Assert.True(dialog != null, "the dialog did not open");
		Assert.Equal("2", dialog.transform.Find("Item/Amount").GetComponent<UILabel>().text);
		Assert.Equal("icon_wheat", dialog.transform.Find("Item/Icon").GetComponent<UISprite>().spriteName);

		Tap(dialog.transform.Find("BuyButton").gameObject);

		Assert.True(bought);
		Assert.True(EngineLoop.RunUntil(() => Shown("OutOfResourceDialog(Clone)") == null, kMaxFrames), "the dialog stayed");
	}

	/// <summary>
	/// A new game's farm holds each building NewFarm.json lists; coins earned are saved when the
	/// game goes to the background, and after a restart the HUD shows them and the farm holds the
	/// same buildings, not a second set.
	/// </summary>
	[Fact]
	public void ARestartKeepsTheCoinsAndTheNewFarmComesOnce()
	{
		StartGame();
		List<string> ids = NewFarmIds();
		EngineLoop.Run(30);
		Dictionary<string, int> counts = AssertFarmHoldsTheNewFarm(ids);
		int coins = InventoryHelper.Currency.GetCount(SVInventory.SoftCurrency) + 1234;
		InventoryHelper.Currency.Add(SVInventory.SoftCurrency, 1234, "test");
		EngineLoop.Pause(true);

		Restart();
		EngineLoop.Run(30);

		Assert.Equal(coins, InventoryHelper.Currency.GetCount(SVInventory.SoftCurrency));
		Assert.Equal(coins.ToString("N0", System.Globalization.CultureInfo.InvariantCulture), Shown("Coins").transform.Find("Amount").GetComponent<UILabel>().text);
		Assert.Equal(counts, AssertFarmHoldsTheNewFarm(ids));
	}
}
