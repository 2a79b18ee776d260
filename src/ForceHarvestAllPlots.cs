/*
 * Walks the player through harvesting every crop plot, one at a time. Start subscribes to the
 * end-of-interaction event, collects the crop-group entities sorted by name and runs the first
 * check. Each time an interaction ends, the check puts an arrow, a highlight and a forced tap on
 * the first plot that is not idle. When every plot with a crop stage is idle, the action completes
 * and unsubscribes. OnInteractDelegate, set as the forced quest callback, clears the arrow, the
 * highlight and the forced state after each tap.
 */
using System;
using ProtoBuf;
using System.Collections.Generic;
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class ForceHarvestAllPlots : CropGameActions
{
	private GameObject highlight;
	private Material whiteDiffuseMat = null;	

	public ForceHarvestAllPlots(PelneVexAction data) : base(data)
	{
	}

	public override void Start()
	{
		SeedDragController.OnEndInteractionMode += HandleOnEndInteractionMode;

		var group = SVEntitiesManager.GetWorldEntitiesByGroupName(SeedDragController.CROP_GROUP);
		this.worldEntitiesGroup = new List<GameObject>();
		if (group != null) this.worldEntitiesGroup.AddRange(group);				
		// Sorting by name makes the plots get prompted in name order.
		this.worldEntitiesGroup.Sort((GameObject a, GameObject b) => { return a.name.CompareTo(b.name); });

		// Clears any leftover forced state before the first prompt.
		ForcedQuestZaldeLin.FreeState();		
		HandleOnEndInteractionMode();		
	}

	private void HandleOnEndInteractionMode()
	{
		bool complete = true;
		foreach (var go in worldEntitiesGroup) {
			var cropStage = go.GetComponent<GenericCropStage>();
			if (cropStage != null) {
				GenericCropState cropState = cropStage.CurrentState;
				if (cropState != GenericCropState.Idle) {
					ForceInteraction(go.name);
					complete = false;
					// Only one plot is prompted per pass; the next one comes on the following
					// end-of-interaction event.
					break;
				}
			}
		}

		if (complete) {
			_isComplete = true;
			SeedDragController.OnEndInteractionMode -= HandleOnEndInteractionMode;
		}
	}

	public override void ForceComplete()
	{
		base.ForceComplete();
		SeedDragController.OnEndInteractionMode -= HandleOnEndInteractionMode;
	}

	private void ForceInteraction(string goname)
	{
		GameObject go = GameActionUtils.FindObjectByName(goname);		
		// Overwrites both fields with this plot's highlight and material, which OnInteractDelegate
		// destroys after the tap.
		SeedDragController.CreatePlotHighlight(go, out this.highlight, out this.whiteDiffuseMat);
		ShowWorldArrowAction.showArrow(goname, 0.0f, 0.0f, this.uiOffsetX, this.uiOffsetY, "tapxl");
		var fqfs = (ForcedQuestZaldeLin)null;
		fqfs = ForcedQuestZaldeLin.activateState();
		fqfs.forcePhase("tap",goname, 0);
		ForcedQuestZaldeLin.callback = this.OnInteractDelegate;
	}

	public void OnInteractDelegate()
	{
		ForcedQuestZaldeLin.FreeState();
		BouncyArrow.RemoveArrow();

		if (this.highlight != null) {
			UnityEngine.Object.Destroy(this.highlight);
		}
		
		if (this.whiteDiffuseMat != null) {
			UnityEngine.Object.Destroy(this.whiteDiffuseMat);
		}
	}
}
