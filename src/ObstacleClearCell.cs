/*
 * Backs one clearing-part cell in the obstacle clear window: it shows the part's cost against farm
 * storage, builds the cell's tooltip text, and hosts a draggable ObstacleClearTool child.
 * Initialize reads the recipe, map objects, target, geode flag and index from models, sets up the
 * tool, and subscribes to resource changes, to its own tool's drag event and to every tool's drag
 * event; OnDestroy removes all three. When the window uses all clearing parts, dragging one tool
 * makes the other cells' tools follow it at their starting offset until any drag ends.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System.Collections.Generic;
using UnityEngine;

public class ObstacleClearCell : ViewModelBase
{
	public GameObject ToolCountObject;

	private ObstacleClearTool _cellModel;

	private ProtoObstacleClearingPart _protoRecipe;

	private HashSet<GameObject> _mapObjects;

	private GameObject _targetObject;

	private bool _isGeode;

	private CropToolBase _dragFollowTarget;

	private Vector3 _dragOffset;

	private bool _shouldDragFollow;

	private Vector3 _followStartPos;

	private bool _startedDragging;

	/// <summary>
	/// This is the recipe's required amount, not the amount held. CropCountLabel shows held over
	/// required, for example 2/5.
	/// </summary>
	public int CropCount
	{
		get
		{
			return _protoRecipe.costAmount;
		}
	}

	public string CropCountLabel
	{
		get
		{
			return FarmStorageManager.Instance.GetItemCount(_protoRecipe.costItem) + "/" + _protoRecipe.costAmount;
		}
	}

	public bool StartedDragging
	{
		get
		{
			return _startedDragging;
		}
	}

	public bool HasEnoughClearingParts
	{
		get
		{
			if (_protoRecipe == null)
			{
				return false;
			}
			int itemCount = FarmStorageManager.Instance.GetItemCount(_protoRecipe.costItem);
			return itemCount >= _protoRecipe.costAmount;
		}
	}

	public string getClearingPartIcon
	{
		get
		{
			if (_protoRecipe == null)
			{
				return string.Empty;
			}
			ProtoInventoryItem dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_protoRecipe.costItem);
			if (dataByTypeAndId != null)
			{
				return dataByTypeAndId.icon;
			}
			return string.Empty;
		}
	}

	public string getClearingPartName
	{
		get
		{
			if (!string.IsNullOrEmpty(_protoRecipe.showRewardInUiItem))
			{
				if (!string.IsNullOrEmpty(_protoRecipe.showRewardTooltipPrefix))
				{
					// Only the first multi-roll loot table is used to find how many of the shown
					// reward item can drop. If that item is missing from the potential rewards,
					// value stays at 0.
					LootArgs lootArgs = new LootArgs(_protoRecipe.multiRollLoottables[0].Key);
					Dictionary<string, int> potentialRewards = LootTableManager.Instance.GetPotentialRewards(lootArgs);
					int value = 0;
					potentialRewards.TryGetValue(_protoRecipe.showRewardInUiItem, out value);
					ProtoInventoryItem item = ItemManager.Instance.GetItem(_protoRecipe.showRewardInUiItem);
					bool isBoosted = BoostManager.GetActiveDropBoostByItemId(_protoRecipe.showRewardInUiItem) != null;
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary["lootname"] = item.GetItemNameToken(value);
					dictionary["lootcount"] = value;
					// An active drop boost for the shown item selects the tooltip key with the
					// _Event suffix.
					if (isBoosted)
					{
						return ZLoc.T("Dialogs", _protoRecipe.showRewardTooltipPrefix + "_Event", dictionary);
					}
					return ZLoc.T("Dialogs", _protoRecipe.showRewardTooltipPrefix, dictionary);
				}
				// Returned when a shown-reward item is set but no tooltip prefix is.
				return "ERRORZ MISSING DATA";
			}
			// Without a shown-reward item, the tooltip names the cost item instead.
			ProtoInventoryItem dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_protoRecipe.costItem);
			if (dataByTypeAndId != null)
			{
				return ZLoc.T2("Dialogs", "Obstacle_Tooltip", new object[2]
				{
					"partname",
					dataByTypeAndId.GetItemNameToken()
				});
			}
			return string.Empty;
		}
	}

	public string getTooltipDescription
	{
		get
		{
			ProtoInventoryItem data = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_protoRecipe.costItem);
			if (data != null)
			{
				if (_isGeode)
				{
					// Geodes use a custom hint key made from the item id followed by
					// _description_obstacle.
					return data.GetHintTextForCustomKey(data.id + "_description_obstacle");
				}
				return data.GetHintText();
			}
			return string.Empty;
		}
	}

	public bool isGeode
	{
		get
		{
			return _isGeode;
		}
	}

	protected override void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= HandleResourceChanged;
		CropToolBase.OnDragAnyEvent -= OnDragAny;
		_cellModel.OnDragEvent -= OnDrag;
	}

	private void Update()
	{
		if (null != _dragFollowTarget && null != _dragFollowTarget.ModelContainer)
		{
			// Keeps this cell's tool at its recorded offset from the tool being dragged, updated
			// every frame.
			_cellModel.transform.position = _dragFollowTarget.ModelContainer.transform.position + _dragOffset;
		}
	}

	private void HandleResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// Only changes to the cost item refresh the count and enough-parts bindings.
		if (itemName == _protoRecipe.costItem)
		{
			NotifyPropertyChanged("CropCount");
			NotifyPropertyChanged("HasEnoughClearingParts");
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// Base initialization runs before validation, so a cell given too few models is still
		// initialized but has no recipe.
		base.Initialize(parent, models);
		if (models.Length < 5 || !(models[0] is ProtoObstacleClearingPart))
		{
			return;
		}
		// Defaults to 1 when the parent is not an ObstacleClearWindow. Any other count makes Setup
		// hide the tool's arrow.
		int partCount = 1;
		ObstacleClearWindow obstacleClearWindow = parent as ObstacleClearWindow;
		if (null != obstacleClearWindow)
		{
			partCount = obstacleClearWindow.getClearingParts.Length;
		}
		_protoRecipe = (models[0] as ProtoObstacleClearingPart);
		_mapObjects = (models[1] as HashSet<GameObject>);
		_targetObject = (models[2] as GameObject);
		_isGeode = (bool)models[3];
		int cellIndex = (int)models[4];
		// Following is enabled only inside a window whose data sets useAllClearingParts.
		_shouldDragFollow = null != obstacleClearWindow && obstacleClearWindow.useAllClearingParts;
		_cellModel = GetComponentInChildren<ObstacleClearTool>();
		if (_cellModel != null)
		{
			_cellModel.Setup(_protoRecipe, this, parent.transform, _mapObjects, _targetObject, partCount != 1);
			_followStartPos = _cellModel.transform.position;
		}
		_cellModel.OnDragEvent += OnDrag;
		TormeVexNotifications.ResourceChanged += HandleResourceChanged;
		CropToolBase.OnDragAnyEvent += OnDragAny;
	}

	private void OnDrag(bool started)
	{
		_startedDragging = started;
		NotifyPropertyChanged("startedDragging");
		// ToolCountObject is hidden while this tool is being dragged and shown again when the drag
		// ends.
		if ((bool)ToolCountObject)
		{
			ToolCountObject.SetActive(!started);
		}
	}

	private void OnDragAny(CropToolBase tool, bool started)
	{
		// When any drag ends, including this cell's own, following stops and the tool snaps back
		// to its local origin.
		if (!started)
		{
			_dragFollowTarget = null;
			_cellModel.transform.localPosition = Vector3.zero;
		}
		else if ((null == _dragFollowTarget) && (_cellModel.gameObject != tool.gameObject) && _shouldDragFollow)
		{
			_dragFollowTarget = tool;
			_dragOffset = _cellModel.transform.position - tool.transform.position;
		}
	}
}
