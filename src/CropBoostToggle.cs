/*
 * Connects a boost toggle to the crop stage found on its own object or in a parent. Growing a crop
 * re-initializes boosts. Harvesting clears the active boost list and, after a scheduled delay,
 * finds controllers again, fires expiry, and refreshes the mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class CropBoostToggle : BoostToggle
{
	private GenericCropStage _cropStage;

	protected override void Start()
	{
		this._cropStage = base.GetComponent<GenericCropStage>();
		if (this._cropStage == null)
		{
			this._cropStage = NGUITools.FindInParents<GenericCropStage>(base.transform);
		}
		if (this._cropStage != null)
		{
			// The handlers are attached before base.Start runs, and OnDestroy removes them so the
			// stage holds no reference to a destroyed toggle.
			this._cropStage.MyCollect += new GenericCropStage.CollectHandler(this.OnCropHarvested);
			this._cropStage.MyObjectWaitStarted += new GenericCropStage.ObjectWaitStartedHandler(this.OnCropStarted);
		}
		base.Start();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (this._cropStage != null)
		{
			this._cropStage.MyCollect -= new GenericCropStage.CollectHandler(this.OnCropHarvested);
			this._cropStage.MyObjectWaitStarted -= new GenericCropStage.ObjectWaitStartedHandler(this.OnCropStarted);
		}
	}

	public override string GetTargetId()
	{
		// Returns null when no crop stage was found.
		return (this._cropStage != null) ? this._cropStage.GetCropId() : null;
	}

	private void OnCropStarted(GenericCropStage stage, string itemId)
	{
		this.InitializeBoosts();
	}

	private void OnCropHarvested(string itemId, Dictionary<string, int> lootItems)
	{
		this._activeBoosts.Clear();
		// The follow-up runs as a one-time scheduled callback 100 units after the harvest instead
		// of inside this handler.
		SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative(100L, new Scheduler.ScheduledCallback(this.FindAndTriggerExpire));
	}

	private void FindAndTriggerExpire()
	{
		this.FindControllers();
		this.TriggerJustExpired();
		this.UpdateMode();
	}
}
