using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Farm production and creatures (jobs 1-11) from the start, as host/ starts the game: the player
/// taps the entity of the new farm (or a HUD button), acts in the window or dialog that opens, and
/// the result lands in the game's state.
/// </summary>
public class P08JobTests : GameTest
{
	static SVInventory Currency
	{
		get { return SVPlayer.Instance.GetInventory("currency"); }
	}

	/// <summary>
	/// A player's drag of a tool of a tool window onto an entity of the farm: the finger pressed on
	/// the tool, moved to where the entity shows on the screen, and lifted.
	/// </summary>
	static void DragOnto(GameObject tool, GameObject entity)
	{
		Assert.True(tool != null && tool.activeInHierarchy, "no tool shown to drag");
		UICamera.Notify(tool, "OnPress", true);
		Vector3 screen = Camera.main.WorldToScreenPoint(entity.transform.position);
		UICamera.lastTouchPosition = new Vector2(screen.x, screen.y);
		UICamera.Notify(tool, "OnDrag", new Vector2(1f, 1f));
		UICamera.Notify(tool, "OnPress", false);
		EngineLoop.Run(2);
	}

	/// <summary>
	/// The tool of the tool window's cell at the anchor.
	/// </summary>
	static GameObject ToolAt(string anchor)
	{
		GameObject shown = Shown(anchor);
		Assert.True(shown != null, "no " + anchor + " shown");
		Transform tool = shown.GetComponentInChildren<CropToolBase>().transform;
		return tool.gameObject;
	}

	/// <summary>
	/// Job 1: a tap on an empty plot of the new farm opens the seed picker; the wheat seed dragged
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
}
