/*
 * Turns taps on a crop plot into actions chosen by its stage state. An idle plot enters seed
 * dragging, a grown one enters harvest dragging, and any other state, or any tap in visit mode,
 * shows a fast-finish prompt. Static helpers scan the world entities in the crop group.
 */
using UnityEngine;
using System.Collections.Generic;

public class GenericCrop : SVTouchBehavior {

	public GenericCropStage cropMillStage;
	public FastFinish cropFastFinish;

	public override bool OnTouch(SVGestureEvent gesture)
	{
		// Null and non-tap gestures are reported as unhandled.
		if (gesture == null) {
			return false;
		}
		
		if (!(gesture is SVTapEvent)) {
			return false;
		}

		if(SVGameManager.VisitMode)
		{
			ShowFastFinishPrompt();
			// In visit mode the plot only offers the prompt and still reports the tap as
			// unhandled.
			return false;
		}

		switch(cropMillStage.CurrentState)
		{
		case GenericCropState.Idle:
			SeedIdleCrop();
			break;
		case GenericCropState.Grown:
			HarvestCompleteCrop();
			break;
		default:
			ShowFastFinishPrompt();
			break;
		}

		return true;
	}

	private void ShowFastFinishPrompt()
	{
		FastFinishParams fastFinishParams = cropMillStage.GetFastFinishParams;
		string prefabPath = cropMillStage.GetFastFinishPrefabPath;
		// Nothing is shown when the stage supplies no parameters; an empty prefab path falls back
		// to the fixed pick-window prefab path.
		if(fastFinishParams != null)
		{
			cropFastFinish.Setup(fastFinishParams);
			if(!string.IsNullOrEmpty(prefabPath))
			{
				cropFastFinish.ShowFastFinishPrompt(prefabPath);
			}else{
				cropFastFinish.ShowFastFinishPrompt("UIPrefabFolder/PickWindowFastFinish");
			}
		}
	}

	/*
	 * Empty plot.
	 */
	private void SeedIdleCrop()
	{
		SeedDragController.Instance.EnterInteractionMode(this.gameObject,
		                                                  SeedDragController.SeedDragToolTypes.SEED);
	}

	/*
	 * Ripe for harvest
	 */
	private void HarvestCompleteCrop()
    {
		SeedDragController.Instance.EnterInteractionMode(this.gameObject, SeedDragController.SeedDragToolTypes.HARVEST);
    }
	
	/*
	 * Call From FastFinish
	 */
	public static void RaiseFastFinishComplete()
	{
		HashSet<GameObject> companionPlots = SVEntitiesManager.GetWorldEntitiesByGroupName(SeedDragController.CROP_GROUP);
		foreach(GameObject cp in companionPlots)
		{
			GenericCropStage gcs =  cp.GetComponent<GenericCropStage>();
			if(gcs != null && gcs.GetWaitTime() > 0)
			{
				GenericCrop zc = cp.GetComponent<GenericCrop>();
				if(zc != null)
				{
					// A synthetic tap on the first plot with a positive wait time runs OnTouch's
					// stage handling; HashSet order decides which plot, and only one plot is
					// touched.
					zc.OnTouch(new SVTapEvent(new TapGesture()));
					break;
				}
			}
		}
	}

	public static bool HasPlanted(string cropId)
	{
		HashSet<GameObject> companionPlots = SVEntitiesManager.GetWorldEntitiesByGroupName(SeedDragController.CROP_GROUP);
		foreach(GameObject cp in companionPlots)
		{
			GenericCropStage gcs =  cp.GetComponent<GenericCropStage>();
			// The empty check skips plots with no crop, so an empty cropId never matches.
			if(gcs != null && !string.IsNullOrEmpty(gcs.GetCropId()) && gcs.GetCropId() == cropId)
			{
				return true;
			}
		}

		return false;
	}
}
