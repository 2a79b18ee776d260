/*
 * Shows a flying item icon when a resource is collected and credits the item when it lands. Create
 * builds the object and picks a target: a HUD resource display for the item if there is one, else
 * the item's doober target, else the start point. Start then calls init, which loads the icon,
 * sizes it, records the amount in InventoryHelper.Doobers and starts a tween sequence. When the
 * sequence ends, OnTransitionComplete moves the amount from Doobers to Currency unless isFake,
 * then destroys the object. Fields must be set before Start runs.
 */
using UnityEngine;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;


public class HarvestDoober : MonoBehaviour
{
	public UnityEngine.Vector3 spawnerPosition;
	public UnityEngine.Vector3 targetPosition;
	public string resourceName;
	public int amount;
	public GameObject dooberContainer;
	public string reason;
	public bool isFake;
	public bool allowMaxOverflow;
	
	private UISprite _sprite;
	private bool _initialized = false;
	
	/// <summary>
	/// Set by Create when the target is a HUD resource display; it adds a final fade of the icon.
	/// </summary>
	protected bool _targetIsHUD = false;

	public UILabel amountLabel; // Not used, here for parity with LevelDoober

	public bool ForceDooberSize = false;
	public bool EnableDooberSize = true;

	public int ForcedDooberWidth = 0;
	public int ForcedDooberHeight = 0;

	public bool OnlyShowSprite = false;
	public bool ScaleDownToNormalDooberSize = false;

	public const int DOOBER_SCALE = 40;

	public float DooberCustomScale = 1.0f; //used for a modify for scale of doober

	/// <summary>
	/// This has effect only before init runs, since sizing is applied there. It replaces the fixed
	/// 40-unit size, hides the other children, and later scales the icon so it ends at DOOBER_SCALE
	/// units.
	/// </summary>
	public void SetDooberSize(int width, int height)
	{
		ForceDooberSize = true;
		EnableDooberSize = false;

		ForcedDooberWidth = width;
		ForcedDooberHeight = height;

		OnlyShowSprite = true;
		ScaleDownToNormalDooberSize = true;
	}
	
	public UISprite getSprite()
	{
		return _sprite;
	}

	public void init()
	{
		// The flag makes repeat calls do nothing, so an explicit init before Start does not add a
		// second sprite.
		if (!_initialized)
		{
			// set container to self if none has been provided
			if (dooberContainer == null)
			{
				dooberContainer = gameObject;
			}

			// get respective icon for resource
			string iconResourceName = string.Empty;
			
			// An item the database does not know destroys the object before any inventory change.
			ProtoInventoryItem itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(resourceName);
			
			if(itemData != null)
				iconResourceName = itemData.Icon;
			else
			{
				Destroy(gameObject);
				return;
			}
			
			UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(iconResourceName, null);

			// create and setup the sprite for the icon
			_sprite = NGUITools.AddSprite(dooberContainer, atlas, iconResourceName, int.MaxValue);
			_sprite.MakePixelPerfect();

			// EnableDooberSize takes precedence over ForceDooberSize, which is why SetDooberSize
			// clears it. With both false, the pixel-perfect size stays.
			if (EnableDooberSize)
			{
				int dooberSize = DOOBER_SCALE;

				_sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
				_sprite.width  = dooberSize;
				_sprite.height = dooberSize;
			}
			else if (ForceDooberSize)
			{
				_sprite.width  = ForcedDooberWidth;
				_sprite.height = ForcedDooberHeight;
			}

			if (OnlyShowSprite)
			{
				// Only direct children are checked. When the container is this object itself,
				// every direct child is hidden.
				foreach (Transform child in transform)
				{
					if (child != dooberContainer.transform)
					{
						child.gameObject.SetActive(false);
					}
				}
			}

			// set doober to initial position
			transform.position = spawnerPosition;

			// The amount sits in Doobers while the icon flies and is removed again on completion.
			// Fake doobers animate without touching inventory.
			if (!isFake)
			{
				// remove from inventory for visuals
				InventoryHelper.Doobers.Add(resourceName, amount, "harvestDooberStart- " + reason);
			}
			
			// move the doober to target position
			BeginTransition();
			
			_initialized = true;
		}
	}

	void Start()
	{
		init();
	}
	
	private void BeginTransition()
	{
		// The first group lifts the icon 100 units in local space over 0.5 seconds.
		Vector3 raisedPosition = transform.localPosition + new Vector3(0, 100, 0);
		
		float firstTransitionTime = 0.5f;
		float secondTransitionTime = 0.75f;

		Vector3 theScale = transform.localScale * DooberCustomScale;
		
		ZTween.Sequence seq = ZTween.CreateSequence();
		
		ZTween.Group group = seq.AddGroup();

		group.LocalMoveTo(gameObject, raisedPosition, firstTransitionTime, ZTween.Ease.EaseInOutCubic);
		group.ScaleTo(gameObject, theScale, firstTransitionTime, ZTween.Ease.EaseInOutCubic);

		group = seq.AddGroup();

		if (ScaleDownToNormalDooberSize)
		{
			// For example, a forced size of 80x40 with custom scale 1 gives a scale of (0.5, 1,
			// 1), so the icon ends at 40x40 units.
			float smallerScale = DOOBER_SCALE * DooberCustomScale;
			group.ScaleTo(gameObject, new Vector3(smallerScale/_sprite.width, smallerScale/_sprite.height, 1 ), secondTransitionTime, ZTween.Ease.EaseInExpo);
		}

		group.MoveToY(gameObject, targetPosition, secondTransitionTime, ZTween.Ease.EaseInExpo);
		group.MoveToX(gameObject, targetPosition, secondTransitionTime, ZTween.Ease.EaseInExpo);
		
		if (_targetIsHUD)
		{
			group = seq.AddGroup();
			group.FadeTo(_sprite.gameObject, 0f, 0.3f, ZTween.Ease.EaseInOutCubic);
		}

		// OnTransitionComplete follows the last group, so crediting happens after the move and any
		// fade.
		seq.WaitFor(0f, OnTransitionComplete);
		
		// The text key depends on the sign of amount, and zero counts as positive.
		string doobText = ZLoc.T2(
			"App",
			amount < 0 ? "doober_negative" : "doober_positive",
			"count", amount,
			"thing", ZLoc.TK("Item", resourceName + "_name", string.Empty, amount));
		
		// The tweens have only just been set up, so the text appears at the spawn position.
		SVFlyOffTextManager.Instance.SpawnText(doobText, transform.position, 1.5f, 0f);
	}
	
	private void OnTransitionComplete(object param)
	{
		if (!isFake)
		{
			// remove the doobed items from our database pool
			InventoryHelper.Doobers.Remove(resourceName, amount, "harvestDooberComplete- " + reason);
			
			// add it to our actual inventory
			InventoryHelper.Currency.Add(resourceName, amount, reason, allowMaxOverflow);
		}
		
		// done.  destroy doober
		Destroy(gameObject);
	}
	
	// factory method to create a doober prefab at a given world position
	public static HarvestDoober CreateForWorldPosition(string resourceName, int amount, UnityEngine.Vector3 position, string reason, bool isFake=false)
	{
		// Converts the world point to UI space, then delegates to Create.
		UnityEngine.Vector3 uiPos = UIHelper.WorldToUIPoint(position);
		return Create(resourceName, amount, uiPos, reason, isFake);
	}
	
	// factory method to create a doober prefab at a given ui position
	public static HarvestDoober Create(string resourceName, int amount, UnityEngine.Vector3 startPosition, string reason, bool isFake=false, GameObject parent=null, bool allowMaxOverflow=false)
	{
		// create doober gameobject doober behaviour
		HarvestDoober doober = null;
		
		// safeguard
		if (SVUIManager.Instance == null)
		{
			// Returns null when there is no UI manager, so callers must handle a null result.
			return null;
		}
		
		if (DooberHelper.Instance != null && DooberHelper.Instance.harvestPrefab != null)
		{
			if (parent != null)
			{
				GameObject tmp = NGUITools.AddChild(parent, DooberHelper.Instance.harvestPrefab.gameObject);
				doober = tmp.GetComponent<HarvestDoober>();
			}
			else
			{
				doober = SVUIManager.Instance.CreateUIElement<HarvestDoober>(DooberHelper.Instance.harvestPrefab.gameObject);
			}
		}
		
		// safeguard
		if (doober == null)
		{
			// Fallback for when no prefab is set or the prefab lacks the component: a bare UI
			// element with HarvestDoober added.
			GameObject uiElement = SVUIManager.Instance.CreateUIElement(null);
			doober = uiElement.AddComponent<HarvestDoober>();
		}

		startPosition.z = 1;
		
		// target position (calculate in proper layer position)
		GameObject targetGo = SVDooberTarget.GetDooberTargetForItem(resourceName);
		
		if (SVUIManager.Instance.CurrentHud != null)
		{
			SVHudResourceDisplay hudDisplay = SVUIManager.Instance.CurrentHud.GetHudDisplayForResourceName(resourceName);
			
			if (hudDisplay != null)
			{
				doober._targetIsHUD = true;
				
				if (hudDisplay.DooberAnchor != null)
				{
					targetGo = hudDisplay.DooberAnchor.gameObject;
				}
				else
				{
					targetGo = hudDisplay.gameObject;
				}
			}
		}
		
		UnityEngine.Vector3 targetVec3 = new UnityEngine.Vector3();
		
		if (targetGo != null)
		{
			targetVec3 = targetGo.transform.position;
			
			// Only a target on a different layer is converted; a target on the doober's layer is
			// used as is.
			if (targetGo.layer != doober.gameObject.layer)
			{
                targetVec3 = UIHelper.WorldToUIPoint(targetVec3);
			}
		}
		else
		{
			// safeguard so always animate to something
            targetVec3 = startPosition; 
            targetVec3 = UIHelper.WorldToUIPoint(targetVec3);
		}
		
	    targetVec3.z = 1;
		
		doober.resourceName = resourceName;
		doober.amount = amount;
		doober.spawnerPosition = startPosition;
		doober.targetPosition = targetVec3;
		doober.reason = reason;
		doober.isFake = isFake;
		doober.allowMaxOverflow = allowMaxOverflow;
		// Start, and so init, runs after this method returns, so all fields are in place before
		// the icon is built.
		doober.transform.parent = SVUIManager.Instance.DooberPanel.cachedTransform;
		
		return doober;
	}
}
