/*
 * Walks the player through planting: each pass prompts the first plot, in name order, whose crop
 * stage is idle, and the action completes once no plot is idle. Start subscribes to the
 * end-of-interaction event, gathers and sorts the crop-group plots, and runs the first pass. The
 * static flag behind IsActive is true from Start until CompleteAction runs. The natural finish and
 * ForceComplete both go through CompleteAction, which marks completion, clears the flag and
 * unsubscribes.
 */
using System;
using ProtoBuf;
using System.Collections.Generic;
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class ForcePlantAllPlots : CropGameActions
{
	/// <summary>
	/// Static, so every instance shares one flag.
	/// </summary>
	private static bool _isActive = false;
	
	private GameObject highlight;
	private Material whiteDiffuseMat = null;	

	public ForcePlantAllPlots(PelneVexAction data) : base(data)
	{
	}

	public static bool IsActive
	{
		get { return _isActive; } 
	}

	public override void Start()
	{
		SeedDragController.OnEndInteractionMode += HandleOnEndInteractionMode;

		var group = SVEntitiesManager.GetWorldEntitiesByGroupName(SeedDragController.CROP_GROUP);
		this.worldEntitiesGroup = new List<GameObject>();
		if (group != null) this.worldEntitiesGroup.AddRange(group);				
		this.worldEntitiesGroup.Sort((GameObject a, GameObject b) => { return a.name.CompareTo(b.name); });

		ForcedQuestZaldeLin.FreeState();		
		// Set before the first pass, so if that pass completes at once, CompleteAction still
		// resets the flag afterwards.
		_isActive = true;
		HandleOnEndInteractionMode();		
	}

	private void HandleOnEndInteractionMode()
	{
		bool complete = true;
		foreach (var go in worldEntitiesGroup) {
			var cropStage = go.GetComponent<GenericCropStage>();
			if (cropStage != null) {
				GenericCropState cropState = cropStage.CurrentState;
				if (cropState == GenericCropState.Idle) {
					ForceInteraction(go.name);
					complete = false;
					break;
				}
			}
		}

		if (complete) CompleteAction();
	}

	private void CompleteAction()
	{
		_isComplete = true;
		_isActive = false;
		SeedDragController.OnEndInteractionMode -= HandleOnEndInteractionMode;
	}

	/// <summary>
	/// Goes through CompleteAction rather than the base ForceComplete, so the flag is cleared and
	/// the handler removed here as well.
	/// </summary>
	public override void ForceComplete()
	{
		CompleteAction();
	}

	private void ForceInteraction(string goname)
	{
		GameObject go = GameActionUtils.FindObjectByName(goname);		
		SeedDragController.CreatePlotHighlight(go, out this.highlight, out this.whiteDiffuseMat);
		ShowWorldArrowAction.showArrow(goname, 0.0f, 0.0f, this.uiOffsetX, this.uiOffsetY, "tapxl");
		var fqfs = (ForcedQuestZaldeLin)null;
		fqfs = ForcedQuestZaldeLin.activateState();
		fqfs.forcePhase("tap",goname, 0);
		// Each tap runs OnInteractDelegate, which removes this prompt's arrow, highlight and
		// material.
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
