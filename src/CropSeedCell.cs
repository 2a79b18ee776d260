/*
 * Drives one crop cell in a seed picker. Setup stores the crop and map objects, passes them to the
 * attached tool model, and shows either a lock icon or a count label. The bound properties
 * recompute count, grow times, unlock level and localized name on every read, so Setup must run
 * before any binding reads them. The cell subscribes to resource changes in Start and unsubscribes
 * in OnDestroy. When this crop's loot item changes, it raises the CropCount change and recolors
 * the label.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System.Collections.Generic;
using UnityEngine;

public class CropSeedCell : ViewModelBase
{
	public CropSeedTool _cellModel;

	public GameObject LockIcon;

	public GameObject CropCountObject;

	public ProtoCrop _protoCrop;

	private HashSet<GameObject> _mapObjects;

	private Color _defaultLabelColor = Color.black;

	/// <summary>
	/// Returns the silo stock when it is positive. Otherwise it returns 0 if the crop is planted or
	/// waiting as doobers, and 1 if neither. For example, an empty silo with nothing planted yields
	/// 1, so the label keeps its normal color.
	/// </summary>
	public int CropCount
	{
		get
		{
			int itemCount = FarmStorageManager.Instance.GetItemCount(FarmStorageType.Silo, _protoCrop.lootItem);
			if (itemCount > 0)
			{
				return itemCount;
			}
			if (GenericCrop.HasPlanted(_protoCrop.id) || InventoryHelper.Doobers.GetCount(_protoCrop.lootItem) > 0)
			{
				return 0;
			}
			return 1;
		}
	}

	public string UnboostedGrowTime => SVTime.SecondsAsFormattedString(_protoCrop.waitTime, 2, "dhms%");

	public string GrowTime
	{
		get
		{
			int waitTime = BoostManager.ApplyBoost(_protoCrop.waitTime, BoostModifierType.GrowTime, _protoCrop.lootItem);
			return SVTime.SecondsAsFormattedString(waitTime, 2, "dhms%");
		}
	}

	public string UnlockLevel => _protoCrop.levelUnlock.ToString();

	public string CropName => ZLoc.T2("Dialogs", "Crop_Tool_Tip_Name", "cropName", ((ProtoData)_protoCrop).GetItemName());

	public string CropLocKey
	{
		get
		{
			if (_protoCrop.IsUnlocked())
			{
				return "Crop_Tool_Tip";
			}
			return "Crop_Tool_Tip_Locked";
		}
	}

	public bool IsBoosted
	{
		get
		{
			List<Boost> activeBoosts = BoostManager.Instance.ActiveBoosts;
			foreach (Boost item in activeBoosts)
			{
				BoostConfig configFromId = DynamicBoostManager.Instance.GetConfigFromId(item.id);
				if (configFromId != null && DataHelpers.DoesTarget(configFromId.Data, _protoCrop.id))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Comparing the formatted strings means a boost too small to change the two-unit display
	/// counts as not affecting the crop. A crop above the player's level also never counts.
	/// </summary>
	public bool IsAffectedByTimeBoost => IsBoosted && GrowTime != UnboostedGrowTime && _protoCrop.levelUnlock <= SVLevelManager.Instance.Level;

	private void Awake()
	{
		UILabel countLabel = CropCountObject.gameObject.GetComponentInChildren<UILabel>();
		if (null != countLabel)
		{
			// Keeps the prefab's label color so UpdateCropLabelColor can restore it after showing
			// red.
			_defaultLabelColor = countLabel.color;
		}
	}

	private void Start()
	{
		TormeVexNotifications.ResourceChanged += HandleResourceChanged;
	}

	protected override void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= HandleResourceChanged;
	}

	private void HandleResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (itemName == _protoCrop.lootItem)
		{
			NotifyPropertyChanged("CropCount");
			UpdateCropLabelColor(CropCount);
		}
	}

	public void SetScrollTarget(GameObject scrollTarget)
	{
		_cellModel.SetScrollTarget(scrollTarget);
	}

	public void Setup(ProtoCrop item, HashSet<GameObject> mapObjects, GameObject _targetObject, Transform _parent, bool forceDrawArrow)
	{
		_mapObjects = mapObjects;
		_protoCrop = item;
		if (_cellModel != null)
		{
			_cellModel.Setup(item, this, _parent, _mapObjects, _targetObject, forceDrawArrow);
		}
		if (item.IsUnlocked())
		{
			LockIcon.SetActive(value: false);
			UpdateCropLabelColor(CropCount);
		}
		else
		{
			LockIcon.SetActive(value: true);
			CropCountObject.SetActive(value: false);
			_cellModel.locked = true;
		}
		_cellModel.OnDragEvent += OnDrag;
		Initialize();
	}

	/// <summary>
	/// The count is hidden while the tool is being dragged and shown again when the drag ends.
	/// </summary>
	private void OnDrag(bool started)
	{
		CropCountObject.SetActive(!started);
	}

	private void UpdateCropLabelColor(int count)
	{
		UILabel countLabel = CropCountObject.gameObject.GetComponentInChildren<UILabel>();
		if (null != countLabel)
		{
			// A zero count turns the label red. Any other count restores the color captured in
			// Awake.
			if (count == 0)
			{
				countLabel.color = Color.red;
			}
			else
			{
				countLabel.color = _defaultLabelColor;
			}
		}
	}
}
