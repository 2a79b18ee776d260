/*
 * A draggable ingredient icon in a crafting dialog. Setup stores the dialog, requirement cell,
 * workshop location and target item, reads the player's count from the "currency" inventory, and
 * adds the cell to a static set shared by all set-up cells. A press gathers every other registered
 * cell into a chain that trails the dragged one. Dragging moves the cell under the pointer and
 * grows or shrinks the dialog's next slot as it crosses the drop region. Release runs Dropped,
 * which either sends the cells home or flies them to the screen centre and then asks the dialog to
 * start the recipe animation. Update eases each cell toward its target and disables it once it has
 * settled.
 */
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class CraftingIngredientCell : MonoBehaviour
{
	/// <summary>
	/// Setup adds to this set and OnDestroy removes from it, so OnPress can build the chain from
	/// every cell currently set up.
	/// </summary>
	static private HashSet<CraftingIngredientCell> _cells = new HashSet<CraftingIngredientCell>();
	/// <summary>
	/// Set on press and cleared when a drop expires; while it is non-null, Update drives these
	/// cells to follow this one and keeps this one enabled.
	/// </summary>
	List<CraftingIngredientCell> _chain = null;
	string _itemId;

	public UISprite Icon;
	
	/// <summary>
	/// Rest position captured in Setup; an expired drop points _target back here so Update slides
	/// the cell home.
	/// </summary>
	Vector3 _oldPosition;
	/// <summary>
	/// True while a drag or a chain leader sets the position; Update can only disable the cell once
	/// this is false.
	/// </summary>
	bool _driven;
	Vector3 _target;
	string _location;
	ProtoInventoryItem _targetItem;
	CraftingRequirementCell _requirement;
	ICraftingDialog _dialog;
	public GameObject TooltipPrefab;
	SVTooltip _tooltip;
	public float ToolTipOffset = 0.3f;
	/// <summary>
	/// Drop-region thresholds in viewport units measured from the screen centre; FlyIn also reuses
	/// MIN_DROP_DIST_Y as its path-bend fraction.
	/// </summary>
	public const float MIN_DROP_DIST_X = -0.1125f;
	public const float MIN_DROP_DIST_Y = 0.3f;

	int _amount;
	public int Amount
	{
		get { return _amount; }
		set 
		{
			_amount = value; 
		}
	}
	
	bool _isFlying;
	public bool IsFlying { get { return _isFlying; } }
	
	/// <summary>
	/// Accepts a null inventory name as well as "currency", and updates Amount only for the item
	/// this cell shows.
	/// </summary>
	private void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (inventoryName != null && inventoryName != "currency")
		{
			return;
		}

		if (this._itemId != itemName)
		{
			return;
		}
		
		this.Amount = amount;
	}


	/// <summary>
	/// amountNeeded is not read here. If ItemManager.Instance is null, the method returns after
	/// storing the references but before subscribing, setting the icon or joining _cells.
	/// </summary>
	public void Setup(ProtoInventoryItem item, int amountNeeded, string location, CraftingRequirementCell requirement, ICraftingDialog dialog, ProtoInventoryItem targetItem)
	{
		_location = location;
		_requirement = requirement;
		_dialog = dialog;
		_targetItem = targetItem;
		_isFlying = false;

		ItemManager im = ItemManager.Instance;
		if (im == null)
		{
			return;
		}
	
		// Paired with the unsubscribe in OnDestroy.
		TormeVexNotifications.ResourceChanged += ResourceChangedCallback;
		
		this._itemId = item.id;

		UIHelper.SetIcon(item.Icon, Icon);

		double playerAmount = 0;
		SVPlayer player = SVPlayer.Instance;
		if (player != null)
		{
			SVInventory currencyInventory = player.GetInventory("currency");
			if (currencyInventory != null)
			{
				playerAmount = currencyInventory.GetCount(item.id);
			}
		}

		this.Amount = (int)playerAmount;
		// Rest position and target both start at the current spot, so the first Update has nothing
		// to move.
		_oldPosition = transform.localPosition;
		_target = transform.localPosition;
		_driven = false;

		_cells.Add(this);
	}

	/// <summary>
	/// Anchors the tooltip to the requirement cell when one exists, otherwise to this cell, and
	/// keeps it so drag, drop and destroy can hide it.
	/// </summary>
	void ShowTooltip()
	{
		if (TooltipPrefab != null)
		{
			ProtoData itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(_itemId);
			string description = ProtoExtensions.GetHintText(itemData);

			if (_requirement != null)
			{
				_tooltip = TitledTooltip.AddTooltip(_requirement.gameObject, TooltipPrefab, ProtoExtensions.GetItemName(itemData), description);
			}
			else
			{
				_tooltip = TitledTooltip.AddTooltip(gameObject, TooltipPrefab, ProtoExtensions.GetItemName(itemData), description);
			}
			
			_tooltip.offset.y = ToolTipOffset;
		}
	}


	void OnDestroy()
	{
		if (_tooltip != null)
		{
			_tooltip.Hide();
			_tooltip = null;
		}
		TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
		_cells.Remove(this);
	}

	/// <summary>
	/// Does nothing when no workshop matches _location or it has no EventComponent;
	/// UnhighlightWorkshop mirrors this with the end event.
	/// </summary>
	void HighlightWorkshop()
	{
		WorkshopCollect instance = WorkshopCollect.GetInstanceById(_location);
		
		if (instance != null)
		{
			EventComponent eventComponent = instance.gameObject.GetComponent<EventComponent>();
			if (eventComponent != null)
			{
				TouchEvent e = TouchEvent.CreateEvent("TouchEvent_HighlightBegin", EventGroup.PURPLE);
				eventComponent.FireEvent(e);
			}
		}
	}


	void UnhighlightWorkshop()
	{
		WorkshopCollect instance = WorkshopCollect.GetInstanceById(_location);
		
		if (instance != null)
		{
			EventComponent eventComponent = instance.gameObject.GetComponent<EventComponent>();
			if (eventComponent != null)
			{
				TouchEvent e = TouchEvent.CreateEvent("TouchEvent_HighlightEnd", EventGroup.NONE);
				eventComponent.FireEvent(e);
			}
		}
	}

	/// <summary>
	/// Runs from the FlyIn sequence callback, which can fire after destruction; Unity's overloaded
	/// == makes this == null true then, so the guard logs and stops.
	/// </summary>
	void OnCollectAnimationComplete()
	{
		if (this == null || this.gameObject == null)
		{
			SVDebugLog.SplunkLog("CraftingIngredientCell.OnCollectAnimationComplete null: this=" + this + " or this.gameObject=null");
			return;
		}

		UnhighlightWorkshop();
		if (_dialog != null && _targetItem != null)
		{
			_dialog.StartRecipeAnimation(_targetItem.id);
		}
	}
	
	/// <summary>
	/// Only the dragged cell passes notify true, so only it is marked flying and only one
	/// completion reaches the dialog; chained cells fly silently.
	/// </summary>
	void FlyIn(bool notify)
	{
		if (notify)
		{
			_isFlying = true;
		}

		Vector3 sourcePos = this.transform.position;
		Camera camera = UICamera.currentCamera;
		Vector3 dialogPos = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0.0f));
		dialogPos.z = sourcePos.z;
		// p1 and p2 are the opposite corners of the box spanned by source and centre, and 30%
		// along p1→p2 bends the path; e.g. source (0,0) and centre (10,10) give p1 (10,0), p2
		// (0,10) and a midpoint of (7,3).
		Vector3 p1 = new Vector3(dialogPos.x, sourcePos.y, sourcePos.z);
		Vector3 p2 = new Vector3(sourcePos.x, dialogPos.y, sourcePos.z);

		float arrivePct = MIN_DROP_DIST_Y;
		Vector3[] path = new Vector3[] { this.transform.position, Vector3.Lerp(p1, p2, arrivePct), dialogPos };
		
		Vector3 endScale = new Vector3(0.5f, 0.5f, 0.5f);

		float flightTime = 0.5f; // total time (2x 10% plus 80% equals 1.0)
		ZTween.Sequence seq = ZTween.CreateSequence();
		ZTween.Group group;
	
		group = seq.AddGroup();
		// With flightTime 0.5, the path runs 0–0.5 s, the scale 0.05–0.5 s and the fade 0.4–0.45
		// s, and the move to x -50000 at 0.45–0.5 s pushes the icon off screen.
		group.PathTo(gameObject, path, flightTime, ZTween.Ease.Linear, 0.0f);

		// scale down (last 90%)
		group.ScaleTo(gameObject, endScale, flightTime*0.9f, ZTween.Ease.EaseInQuad, flightTime*0.1f);

		// fade out
		group.FadeTo(Icon.gameObject, 0.0f, flightTime*0.1f, ZTween.Ease.Linear, flightTime*0.8f);
		
		// translate away
		group.MoveTo(gameObject, new Vector3(-50000, 0, 0), flightTime*0.1f, ZTween.Ease.EaseInQuad, flightTime*0.9f);

		if (notify)
		{
			// Clears the flying flag before telling the dialog.
			seq.WaitFor(0.0f, (data) => 
			{
				_isFlying = false;	
				OnCollectAnimationComplete();
			});
		}
	}

	bool Check()
	{
		return _dialog.CheckAllIngredients();
	}

	/// <summary>
	/// Whether the previous drag frame was inside the drop region; OnDrag acts on changes of this
	/// value, and Dropped shrinks the slot back if it was grown.
	/// </summary>
	bool oldActive = false;
	
	/// <summary>
	/// Takes the last UI hit point, flattens z, converts it to viewport coordinates and centres
	/// them on 0. A hit at viewport (0.3,0.5) gives (-0.2,0), which is outside; a hit at (0.45,0.1)
	/// gives (-0.05,-0.4), which is inside because x alone passes.
	/// </summary>
	public bool isInActiveRegion()
	{
		Vector3 p = UICamera.lastHit.point;
		p.z = 0.0f;

		Camera camera = UICamera.currentCamera;
		Vector3 vp = camera.WorldToViewportPoint(p);
		vp -= new Vector3(0.5f, 0.5f);
		return vp.x > MIN_DROP_DIST_X || vp.y > MIN_DROP_DIST_Y;
	}

	/// <summary>
	/// Tests run in order: locked target item, the dialog's ingredient check, drop region, free
	/// queue slot. The first failure marks the drop expired; only if all pass do the cell and its
	/// chain fly in.
	/// </summary>
	void Dropped()
	{
		if (_tooltip != null)
		{
			_tooltip.Hide();
			_tooltip = null;
		}

		bool goodDrop = Check();
		bool inActiveRegion = isInActiveRegion();
		bool expired = false;

		if (oldActive)
		{
			_dialog.ShrinkNextSlot();
		}

		WorkshopCollect instance = WorkshopCollect.GetInstanceById(_location);
		// The workshop for _location must exist here, because its methods are called without a
		// null check.
		bool hasAvailableQueueSlot = instance.GetHasAvailableQueueSlot();

		// Lock outranks the other checks; the unlock toast appears only when the cell was released
		// inside the region.
		bool lockedItem = (_targetItem.locked() || _targetItem.expressionLocked());
		if (lockedItem)
		{
			expired = true;
			if (inActiveRegion)
			{
				string toastText = string.Empty;
				if ( _targetItem.expressionLocked() && !string.IsNullOrEmpty(_targetItem.customUnlockText) )
				{
					toastText = ZLoc.T("Dialogs", _targetItem.customUnlockText);
				}
				else
				{
					// An override above 0 replaces levelUnlock as the level shown.
					int unlockLevel = (_targetItem.craftingLevelUnlockOverride > 0) ? _targetItem.craftingLevelUnlockOverride : _targetItem.levelUnlock;
					toastText = ZLoc.T2("Dialogs", "Crafting_UnlockLevel", new object[] { "level", unlockLevel });
				}
				ToasterHelper.ShowInfoToaster(toastText, 5f, _targetItem.Icon, false, null, null);
			}
		}
		else if (!goodDrop)
		{
			expired = true;
			CraftingManager.RaiseCraftingIngredient(false);
		}
		else if (!inActiveRegion)
		{
			expired = true;
			UnhighlightWorkshop();
		}
		else if (!hasAvailableQueueSlot)
		{
			expired = true;
			// With no free doober slot the dialog shows its "full" text, otherwise its slots-full
			// text.
			if (!instance.GetHasAvailableDooberSlot())
			{
				_dialog.SpawnFullFlyOffText();
			}
			else
			{
				_dialog.SpawnSlotsFullFlyOffText();
			}
		}
		else
		{
			CraftingManager.RaiseCraftingIngredient(true);
			FlyIn(true);

			if (_chain != null)
			{
				foreach (CraftingIngredientCell cell in _chain)
				{
					cell.FlyIn(false);
				}
			}
		}

		// Keeps Update running so the cell can ease home or follow its target after the drop.
		enabled = true;
	
		if (expired)
		{
			// On expiry the leader and its chain retarget their rest positions and clear _driven
			// so Update can settle and disable each one; nulling _chain stops the leader from
			// driving them.
			_target = _oldPosition;
			_driven = false;

			if (_chain != null)
			{
				foreach (CraftingIngredientCell cell in _chain)
				{
					cell._target = cell._oldPosition;
					cell._driven = false;
				}
				_chain = null;
			}
			UnhighlightWorkshop();
		}
	}
	
	/// <summary>
	/// Release notifies the dialog and then runs Dropped; a press shows the tooltip, places the
	/// dialog's arrow at the requirement's height, builds the chain and highlights the workshop.
	/// </summary>
	void OnPress(bool pressed)
	{
		if (!pressed)
		{
			_dialog.OnIngredientPress(pressed);
			Dropped();
		}
		else
		{
			ShowTooltip();
			// _requirement must be set here, since its transform is read directly.
			_dialog.PlaceArrow(_requirement.transform.position.y);
			_dialog.OnIngredientPress(pressed);

			_chain = new List<CraftingIngredientCell>();

			
			foreach (CraftingIngredientCell cell in _cells)
			{
				if (cell == this)
				{
					continue;
				}
			
				_chain.Add(cell);
			}

			HighlightWorkshop();
				
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (_tooltip != null)
		{
			_tooltip.Hide();
			_tooltip = null;
		}
		
		Vector3 p = UICamera.lastHit.point;
		// Setting the world position and then zeroing local z keeps the cell in the UI plane
		// whatever depth the hit point had.
		this.transform.position = p; 
		_target = this.transform.localPosition; 
		_target.z = 0; 
		this.transform.localPosition = _target;
		_driven = true;
		enabled = true;
		
		bool inActiveRegion = isInActiveRegion();

		// Slot growth changes only when the region state flips, so each crossing triggers a single
		// grow or shrink.
		if (inActiveRegion != oldActive)
		{
			if (inActiveRegion)
			{
				_dialog.GrowNextSlot();
			}
			else
			{
				_dialog.ShrinkNextSlot();
			}
		}

		oldActive = inActiveRegion;
	}

	void Update()
	{
		if (this == null || this.gameObject == null)
		{
			SVDebugLog.SplunkLog("CraftingIngredientCell.Update null: this=" + this + " or this.gameObject=null");
			return;
		}

		if (_requirement == null)
		{
			SVDebugLog.SplunkLog("CraftingIngredientCell.Update null: _requirement=null");
			return;
		}

		// Each chained cell targets the previous cell's current position plus 0.01 in z, so the
		// chain trails as a stack with each cell at a slightly different depth.
		if (_chain != null)
		{
			Vector3 pos = this.transform.localPosition;
			foreach (CraftingIngredientCell cell in _chain)
			{
				const float Z_FIGHT_KILLER = 0.01f;
				pos = pos + new Vector3(0, 0, Z_FIGHT_KILLER);
				cell._target = pos;
				cell._driven = true;
				cell.enabled = true;
				
				pos = cell.transform.localPosition;
			}
		}

		_requirement.Show(true);

		// move towards requested slot
		float slewPercent = 0.2f;
		// Each frame covers 20% of the remaining distance, e.g. 10 units away becomes 8, then 6.4;
		// the speed therefore depends on frame rate.
		this.transform.localPosition = this.transform.localPosition * (1.0f - slewPercent) + _target * slewPercent;
		
		Vector3 deltaPos = _target - this.transform.localPosition;
		// A squared distance under 0.001 (about 0.032 units) counts as arrived, but only when the
		// cell has no chain and is not driven.
		if (Vector3.Dot(deltaPos, deltaPos) < 0.001f 
		    && (_chain == null)
		    && !_driven)
		{
			_requirement.Show(false);
			enabled = false;
		}
	}
}
