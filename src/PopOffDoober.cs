/*
 * Animates a reward icon from where it was earned to the on-screen spot for its resource, then
 * grants that resource. Create builds an instance from the pop-off prefab under the doober panel
 * and moves the given UI objects under it. It also resolves a target position, preferring the
 * current HUD's display for the resource. Start records the amount as pending in
 * InventoryHelper.Doobers and plays a tween sequence: rise and grow, then shrink and fly to the
 * target, then optionally fade HUD objects. When the sequence ends, the pending amount is removed,
 * the real grant is made and the object destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopOffDoober : MonoBehaviour
{
	public const int DOOBER_SCALE = 40;
	
	/// <summary>
	/// These fields are filled by Create at runtime, not from the inspector.
	/// </summary>
	[System.NonSerialized]
	public string resource;
	
	[System.NonSerialized]
	public int quantity;
	
	[System.NonSerialized]
	public string reason;
	
	[System.NonSerialized]
	public UISprite sprite;
	
	[System.NonSerialized]
	public IEnumerable<GameObject> hudFadeObjects;
	
	[System.NonSerialized]
	public bool rotateObjectsToZero;
	
	[System.NonSerialized]
	public Vector3 targetPosition;
	
	[System.NonSerialized]
	public bool targetIsHUD;
	
	/// <summary>
	/// Final on-screen size. The landing scale per axis is targetSize divided by the sprite size,
	/// so a 120x80 sprite with 60 lands at scale 0.5 by 0.75.
	/// </summary>
	public float targetSize = 60;
	
	/// <summary>
	/// Divides every flight duration. At speed 2 the rise takes 0.25 s and the flight 0.375 s.
	/// </summary>
	public float speed = 1;
	
	/// <summary>
	/// Uses the first object for the start position, the sprite and the only HUD fade object.
	/// Returns null if the sequence is empty or that object has no UISprite.
	/// </summary>
	public static PopOffDoober Create(string resource, int quantity, string reason, IEnumerable<GameObject> popOffObjects, bool rotateObjectsToZero = true)
	{
		GameObject firstPopOffObject = null;

		// The loop takes just the first element, so any IEnumerable works without indexing.
		foreach (GameObject firstObject in popOffObjects)
		{
			firstPopOffObject = firstObject;
			break;
		}

		if(firstPopOffObject == null)
		{
			SVDebugLog.SplunkLog("PopOffDoober.Create (simple) popOffObjects empty");
			return null;
		}

		UISprite popOffObjectSprite = firstPopOffObject.GetComponent<UISprite>();
		if(popOffObjectSprite == null)
		{
			SVDebugLog.SplunkLog("PopOffDoober.Create (simple) firstPopOffObject.name=" + firstPopOffObject.name + " not a sprite");
			return null;
		}
		
		return Create(resource, quantity, reason, firstPopOffObject.transform.position, popOffObjects, popOffObjectSprite, new GameObject[]{firstPopOffObject}, rotateObjectsToZero);
	}
	
	public static PopOffDoober Create(string resource, int quantity, string reason, Vector3 position, IEnumerable<GameObject> popOffObjects, UISprite sprite, IEnumerable<GameObject> hudFadeObjects = null, bool rotateObjectsToZero = true)
	{
		// Without a HUD display or doober target, targetPosition stays at the origin, apart from
		// the z set below.
		GameObject popoffGO = NGUITools.AddChild(SVUIManager.Instance.DooberPanel.gameObject, DooberHelper.Instance.popOffPrefab.gameObject);
		PopOffDoober doober = popoffGO.GetComponent<PopOffDoober>();
		doober.resource = resource;
		doober.quantity = quantity;
		doober.reason = reason;
		doober.sprite = sprite;
		doober.transform.position = position;
		doober.hudFadeObjects = hudFadeObjects;
		doober.rotateObjectsToZero = rotateObjectsToZero;
		
		foreach (GameObject go in popOffObjects)
		{
			// Reparenting makes the popped objects move, scale and rotate with the doober. NGUI
			// widgets are told their parent changed so they attach to the new panel.
			go.transform.parent = doober.transform;
		
			UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
			foreach (UIWidget widget in widgets)
			{
				widget.ParentHasChanged();
			}
		}
		
		GameObject dooberTarget = SVDooberTarget.GetDooberTargetForItem(resource);

		// A HUD display for the resource overrides the generic target and marks the doober as
		// HUD-bound, which turns on the fade step.
		if(SVUIManager.Instance.CurrentHud != null)
		{
			SVHudResourceDisplay display = SVUIManager.Instance.CurrentHud.GetHudDisplayForResourceName(resource);
			if(display != null)
			{
				doober.targetIsHUD = true;
				if(display.DooberAnchor != null)
				{
					dooberTarget = display.DooberAnchor.gameObject;
				}
				else
				{
					dooberTarget = display.gameObject;
				}
			}
		}
		
		if(dooberTarget != null)
		{
			doober.targetPosition = dooberTarget.transform.position;
		
			// A target on another layer lives in a different camera's space, so its position is
			// converted into UI coordinates.
			if(dooberTarget.layer != doober.gameObject.layer)
			{
				doober.targetPosition = UIHelper.WorldToUIPoint(doober.targetPosition);
			}
		}

		doober.targetPosition.z = 1f;
		return doober;
	}
	
	void Start()
	{
        // The amount is counted as pending from launch until OnTransitionComplete removes it and
        // makes the real grant.
        InventoryHelper.Doobers.Add(resource, quantity, "popOffDooberStart- " + reason, updateCurrencyTarget:true);
        BeginTransition();
	}

    private void BeginTransition()
    {
        // First phase: rise 100 local units and grow to 1.5 times the current scale together.
        Vector3 pos = transform.localPosition + new Vector3(0, 100.0f, 0);
        float xSlideDur = 0.5f / speed;
        float ySlideDur = 0.75f / speed;

        Vector3 finalScale = this.transform.localScale * 1.5f;

        ZTween.Sequence sequence = ZTween.CreateSequence();
        ZTween.Group group = sequence.AddGroup();
        group.LocalMoveTo(this.gameObject, pos, xSlideDur, ZTween.Ease.EaseInOutCubic);
        group.ScaleTo(this.gameObject, finalScale, xSlideDur, ZTween.Ease.EaseInOutCubic);

        // Second phase starts after the first: shrink toward targetSize and fly to the target with
        // an accelerating ease.
        group = sequence.AddGroup();
        if (sprite != null)
        {
            group.ScaleTo(this.gameObject, new Vector3(targetSize / sprite.width, targetSize / sprite.height, 1), ySlideDur, ZTween.Ease.EaseInExpo);
        }
        group.MoveToY(this.gameObject, targetPosition, ySlideDur, ZTween.Ease.EaseInExpo);
        group.MoveToX(this.gameObject, targetPosition, ySlideDur, ZTween.Ease.EaseInExpo);

        if (rotateObjectsToZero)
        {
            // Enumerating a Transform visits its direct children, which are the reparented pop-off
            // objects.
            foreach (Transform obj in this.transform)
            {
                group.RotateTo(obj.gameObject, new Vector3(0, 0, 0), ySlideDur, ZTween.Ease.EaseInExpo);
            }
        }

        if (targetIsHUD)
        {
            group = sequence.AddGroup();
            // A null hudFadeObjects is treated as empty, so the fade group adds nothing.
            foreach (GameObject fadeObj in this.hudFadeObjects ?? new GameObject[0])
            {
                group.FadeTo(fadeObj, 0f, 0.3f, ZTween.Ease.EaseInOutCubic);
            }
        }

        sequence.WaitFor(0f, OnTransitionComplete); // hack - there's a problem where this doober can complete transitions in mid-air.
    }
	
	void OnTransitionComplete(object param)
	{
		// The pending count is cleared before the grant so the resource is not counted twice.
		InventoryHelper.Doobers.Remove(resource, quantity, "popOffDooberComplete- " + reason);
		ProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<ProtoMarketItem>(resource);
		if(marketItem != null)
		{
			// A market item with an expiring key stores a timestamp from its end-time expression
			// (0 if it can't be evaluated) and is marked seen, then unlocks are checked. Other
			// market items go to GrantedMarketItems. Any resource that is not a market item is
			// added as currency.
			if(!string.IsNullOrEmpty(marketItem.expiringTimeKey))
			{
				TuningManager.Instance.SetTuningTimestamp(marketItem.expiringTimeKey, marketItem.expiringEndtimeExpression.EvaluateOrDefault(0));
				ItemManager.Instance.RegisterSeenItemId(marketItem.id);
				ItemManager.Instance.CheckForAndNotifyOfMarketUnlocks();
			}
			else
			{
				InventoryHelper.GrantedMarketItems.Add(marketItem.id, quantity, "PopOffDoober.OnTransitionComplete", false);
			}
		}
		else
		{
			InventoryHelper.Currency.Add(resource, quantity, reason, true, updateCurrencyTarget : true);
		}
		Destroy(gameObject);	
	}
}
