/*
 * Handles taps on the seafarer boat. Start adds this behaviour to the boat's touch delegate list,
 * and OnTouch shows either a locked dialog or the sell dialog, gated by the player's level and
 * whether trading is closed. Update handles a one-shot forced open and a first-time tutorial
 * arrow. Every dialog open goes through PopSeafarerDialog, which passes the request to
 * SeafarerManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TapOpenSeafarer : SVTouchBehavior
{
	public delegate void TapOpenSeafarerHandler(TapOpenSeafarer tapOpenSeafarerComponent);

	public bool forceOpenDialog;

	public static GameObject Instance;

	private bool hasAttachedArrow;

	public static event TapOpenSeafarer.TapOpenSeafarerHandler TapOpenSeafarerTap;

	public static void TapOpenSeafarerTapped(TapOpenSeafarer tapOpenSeafarerpComponent)
	{
		if (TapOpenSeafarer.TapOpenSeafarerTap != null)
		{
			TapOpenSeafarer.TapOpenSeafarerTap(tapOpenSeafarerpComponent);
		}
	}

	private int UnlockLevel
	{
		get
		{
			return SeafarerManager.Instance.UnlockLevel;
		}
	}

	private void Start()
	{
		if (SeafarerBoat.Instance != null)
		{
			// The list is created if it is missing and checked for this behaviour first, so
			// repeated Start calls never add it twice.
			SVTouchDelegate component = SeafarerBoat.Instance.GetComponent<SVTouchDelegate>();
			if (component != null)
			{
				if (component.TouchBehaviors == null)
				{
					component.TouchBehaviors = new List<SVTouchBehavior>();
				}
				if (!component.TouchBehaviors.Contains(this))
				{
					component.TouchBehaviors.Add(this);
				}
			}
		}
	}

	private void Update()
	{
		if (this.forceOpenDialog)
		{
			// The flag is cleared before opening, so a forced open fires once rather than every
			// frame.
			this.forceOpenDialog = false;
			TapOpenSeafarer.PopSeafarerDialog(false);
		}
		TapOpenSeafarer.Instance = base.gameObject;
		// hasAttachedArrow stops the arrow from being attached again after a tap detaches it.
		if (!this.hasAttachedArrow && !BouncyArrow.IsAttached() && SeafarerManager.ExtraSlotFTUE)
		{
			BouncyArrow.AttachArrowToWorld(base.gameObject, base.transform.position, BouncyArrow.ArrowDirection.Down, 75f, 0f, BouncyArrow.ArrowStyle.TapXL);
			this.hasAttachedArrow = true;
		}
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent)
		{
			// The event fires for every tap, even when one of the checks below ends the tap early.
			TapOpenSeafarer.TapOpenSeafarerTapped(this);
			SVLevelManager levelManager = SVLevelManager.Instance;
			if (levelManager == null)
			{
				return false;
			}
			SVPlayer player = SVPlayer.Instance;
			if (player == null)
			{
				return false;
			}
			SVInventory inventory = player.GetInventory("flags");
			if (inventory == null)
			{
				return false;
			}
			string seenMoreInfoFlagName = "seen_seafarerMoreInfo";
			string freeSlotFlagName = "given_seafarerFreeSlot";
			bool directToMoreInfo = levelManager.Level >= 10 && inventory.GetCount(seenMoreInfoFlagName) < 1;
			// A closed trading state picks the message over the level check. At level 5 with
			// unlock level 8 and trading open, the unlock-level text shows; with trading closed,
			// the temp-closed text shows at any level.
			if (levelManager.Level < this.UnlockLevel || SeafarerManager.Instance.IsTradingClosed())
			{
				string languageKey = "seafarer_locked_unlockLevel";
				if (SeafarerManager.Instance.IsTradingClosed())
				{
					languageKey = "seafarer_locked_tempclosed";
				}
				GenericLockedPanel.SpawnGenericLockedDialog(this.UnlockLevel, "seafarer_intro_title", languageKey, "seafarer_locked_message", GenericLockedPanel.IconType.Farmstand, false, false, string.Empty, -1L, false);
				return true;
			}
			TapConstructionStage component = base.GetComponent<TapConstructionStage>();
			if (component != null)
			{
				return false;
			}
			directToMoreInfo = false;
			if (levelManager.Level >= (int)PelneVexDatabase.GetSetting("SeafarerExtraSlotUnlockLevel") && inventory.GetCount(freeSlotFlagName) < 1)
			{
				InventoryHelper.SetFlag(freeSlotFlagName, 1);
			}
			if (directToMoreInfo)
			{
				InventoryHelper.SetFlag(seenMoreInfoFlagName, 1);
			}
			BouncyArrow.DetachArrow(base.gameObject);
			TapOpenSeafarer.PopSeafarerDialog(directToMoreInfo);
			return true;
		}
		return false;
	}

	public static void PopSeafarerDialog(bool directToMoreInfo = false)
	{
		SeafarerManager.Instance.PopSellDialog(directToMoreInfo);
	}
}
