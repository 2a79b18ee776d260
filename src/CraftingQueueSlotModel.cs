/*
 * Plain data for one slot of a workshop's crafting queue; the last four STATE names alias earlier
 * values, so LOCKED equals EMPTY and WORKING equals FULL_CRAFTING.
 */
using UnityEngine;

public class CraftingQueueSlotModel
{
	public enum STATE
	{
		EMPTY,
		EMPTY_FIRST,
		FULL_WAITING,
		FULL_CRAFTING,
		PURCHASE,
		WORKING = FULL_CRAFTING,
		QUEUED = FULL_WAITING,
		FREE = EMPTY_FIRST,
		LOCKED = EMPTY
	}

	public STATE state;
	public int premiumCost;
	public WorkshopCollect workshop;
	public CraftingJob job;
	public bool wasJustAdded;
	
	public CraftingQueueSlotModel(WorkshopCollect inWorkshop)
	{
		workshop = inWorkshop;
	}

	public void reset()
	{
		state = STATE.EMPTY;
		premiumCost = 0;
		workshop = null;
		job = null;
		wasJustAdded = false;
	}
}
