/*
 * Drives a crafting dialog into a forced flow for one item and completes either when crafting
 * starts or, in the alternate flow, as soon as the dialog is found. Update polls the open dialogs
 * until a CraftingDialog appears, then stops polling. The normal flow subscribes OnStartCrafting,
 * which later releases the forced flow at once, after a coroutine delay, or not at all. A one-shot
 * HUD-switch handler turns off the UI colliders named in a comma-separated list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Wellezo.Core.Util;

[PreserveAttribute(AllMembers = true)]
public class CraftingForceInteraction : PelneVexActionController
{
	public string itemId;
	public bool altFlow;
	
	private CraftingDialog _craftingDialog;
	private bool _shouldUpdate = false;
	private string[] _disableColliderGameobjectsName;
	/// <summary>
	/// Delay before the forced flow is released once crafting starts: 0 releases at once, -1
	/// schedules no release and disables the ingredient slots instead, and any other value waits
	/// that many seconds.
	/// </summary>
	private float _secondsToEnable;

	public CraftingForceInteraction(PelneVexAction data) : base(data)
	{
		itemId = data.param1;
		altFlow = GetBool(data.param2);
		_secondsToEnable = GetFloat(data.param3);
		_disableColliderGameobjectsName = data.param4.Split(',');
		_shouldUpdate = true;
	}

	public override void Start()
	{
		TormeVexNotifications.HudSwitched += TormeVexNotifications_HudSwitched;
	}

	void TormeVexNotifications_HudSwitched(SVHud oldHud, SVHud newHud)
	{
		if(_disableColliderGameobjectsName != null)
		{
			for(int i=0; i< _disableColliderGameobjectsName.Length; i++)
			{
				EnableUICollider.SetUICollider(_disableColliderGameobjectsName[i], false);
			}
		}
		
		// Unsubscribing after the first switch means the colliders are disabled only once.
		TormeVexNotifications.HudSwitched -= TormeVexNotifications_HudSwitched;
	}
	
	public override void Update()
	{
		base.Update();
		
		if(!_shouldUpdate)
		{
			return;
		}
		
		IEnumerable< SVDialog > dialogs = SVUIManager.Instance.GetOpenDialogs();
		foreach(SVDialog dialog in dialogs)
		{
			CraftingDialog craftingDialog = dialog.GetComponent<CraftingDialog>();
			if(craftingDialog != null)
			{
				_craftingDialog = craftingDialog;
				if(!altFlow)
				{
					craftingDialog.IsForceFlow = true;
					if(craftingDialog.SelectedItem != itemId)
					{
						craftingDialog.SelectItem(itemId, true);
					}
					craftingDialog.OnStartCrafting += OnStartCrafting;
					
					craftingDialog.SetIngredientSlotsEnabled(true);
					craftingDialog.DisableQueueSlots();
				}
				else
				{
					craftingDialog.SetForceFlow(true, false);
					if(craftingDialog.SelectedItem != itemId)
					{
						craftingDialog.GotoItem(itemId);
					}
					
					_isComplete = true;
				}
				// The loop does not break, so every crafting dialog open in this frame is set up,
				// and _craftingDialog ends up holding the last one.
				_shouldUpdate = false;
			}
		}
	}
	
	private void OnStartCrafting()
	{
		_isComplete = true;

		IEnumerable< SVDialog > dialogs = SVUIManager.Instance.GetOpenDialogs();
		foreach(SVDialog dialog in dialogs)
		{
			CraftingDialog cd = dialog.GetComponent<CraftingDialog>();
			if(cd != null)
			{
				// Detaching first keeps a second crafting start from running this handler again.
				cd.OnStartCrafting -= OnStartCrafting;

				Action callback = delegate() {
					if(!altFlow)
					{
						cd.IsForceFlow = false;
					}
					else
					{
						cd.SetForceFlow(false, false);
					}
				};
				
				if(_secondsToEnable != 0)
				{
					if(_secondsToEnable != -1)
					{
						SVGameManager manager = SVGameManager.Instance;
						if(manager != null)
						{
							manager.StartCoroutine(CallLater(callback, _secondsToEnable));
						}
					}
					else
					{
						cd.SetIngredientSlotsEnabled(false);
					}
				}
				else
				{
					callback();
				}
			}	
		}
	}

	public override void ForceComplete()
	{
		base.ForceComplete();
		if(_hasStarted && _craftingDialog != null)
		{
			_craftingDialog.StartCrafting();
		}
	}
	
	private IEnumerator CallLater(Action callback, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		
		if(callback != null)
		{
			callback();
		}
	}
}
