/*
 * Implements the draggable clearing tool for one clearing part. Setup binds the tool to its recipe
 * and owning cell, sets its icon and subscribes to the window-destroyed event. An interaction with
 * a target offers the cost item to the target's delegate and, if accepted, plays a feed animation.
 * The cost label turns red whenever farm storage holds fewer items than the cost amount; this is
 * checked on setup and on each change to the cost item.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstacleClearTool : CropToolBase
{
	private ProtoObstacleClearingPart _protoClearingPart;

	private ObstacleClearCell _parentClearingCell;

	public AnimalFeedAnim _animalFeedAnimPrefab;

	/// <summary>
	/// The colour restored when enough items are held. Awake replaces this black default with the
	/// label's own colour if a label is found.
	/// </summary>
	private Color _defaultLabelColor = Color.black;

	private void Awake()
	{
		UILabel componentInChildren = CropCount.gameObject.GetComponentInChildren<UILabel>();
		if (null != componentInChildren)
		{
			_defaultLabelColor = componentInChildren.color;
		}
	}

	private void Start()
	{
		TormeVexNotifications.ResourceChanged += HandleResourceChanged;
	}

	private void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= HandleResourceChanged;
		ObstacleClearWindow.ObstacleClearWindowDestroyed -= HandleObstacleClearWindowDestroyed;
	}

	public void Setup(ProtoObstacleClearingPart recipe, ObstacleClearCell cropCell, Transform parent, HashSet<GameObject> mapObjects, GameObject targetObject, bool forceHideArrow)
	{
		_protoClearingPart = recipe;
		_parentClearingCell = cropCell;
		_Setup(parent, mapObjects, targetObject, forceHideArrow);
		ProtoInventoryItem dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_protoClearingPart.costItem);
		if (dataByTypeAndId != null)
		{
			UIHelper.SetIcon(dataByTypeAndId.icon, ModelSprite);
		}
		// Subscribes to the obstacle clear window's destroyed event; OnDestroy removes the same handler.
		ObstacleClearWindow.ObstacleClearWindowDestroyed += HandleObstacleClearWindowDestroyed;
		UpdateCropLabelColor(_parentClearingCell.CropCount);
	}

	private void HandleObstacleClearWindowDestroyed()
	{
		if (_modelContainer != null)
		{
			// Destroys the model container together with the window, if one exists.
			Object.Destroy(_modelContainer);
		}
	}

	protected override void OnEntityInteraction(IToolInteractDelegate interactDelegate, GameObject targetObject)
	{
		// CropCount returns the recipe's cost amount, not the held count, so only a zero or
		// negative cost stops here.
		if (_parentClearingCell.CropCount <= 0)
		{
			return;
		}
		ProtoInventoryItem dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_protoClearingPart.costItem);
		// The animation plays only when the item data exists, the delegate accepts the cost item
		// and a prefab is assigned.
		if (dataByTypeAndId != null && interactDelegate.OnInteract(_protoClearingPart.costItem) && (null != _animalFeedAnimPrefab))
		{
			GameObject gameObject = Object.Instantiate<GameObject>(_animalFeedAnimPrefab.gameObject);
			gameObject.transform.SetParent(UICamera.mainCamera.transform);
			AnimalFeedAnim component = gameObject.GetComponent<AnimalFeedAnim>();
			if (null != component)
			{
				component.Setup(ModelSprite.gameObject, targetObject.transform.position);
			}
		}
	}

	private void HandleResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (itemName == _protoClearingPart.costItem)
		{
			UpdateCropLabelColor(_protoClearingPart.costAmount);
		}
	}

	private void UpdateCropLabelColor(int count)
	{
		// The colour depends only on held items against costAmount, not on the count argument. For
		// example, with a cost of 3, holding 2 gives red and holding 3 gives the default colour.
		int itemCount = FarmStorageManager.Instance.GetItemCount(_protoClearingPart.costItem);
		UILabel componentInChildren = CropCount.gameObject.GetComponentInChildren<UILabel>();
		if (null != componentInChildren)
		{
			if (itemCount < _protoClearingPart.costAmount)
			{
				componentInChildren.color = Color.red;
			}
			else
			{
				componentInChildren.color = _defaultLabelColor;
			}
		}
	}
}
