/*
 * View model for one feed slot in the habitat feed window, showing the owned count, name and wait
 * time of a feed. Setup must run after creation: it stores the feed and habitat, sets up the drag
 * tool, colors the count and initializes bindings. Resource changes for this feed refresh the
 * count from Start until OnDestroy, and dragging hides the count.
 */
using UnityEngine;

using Legacy.Wellezo.Dravalin.ZLocalization;

public class CritterHabitatFeedCell : ViewModelBase
{
	public CritterHabitatFeedTool _cellModel;
	public GameObject CountObject;
	private string _feedId;
	private ProtoCritterHabitat _habitatData;
	/// <summary>
	/// Captured from the count label in Awake so the color can be restored after it has turned red.
	/// </summary>
	private Color _defaultLabelColor = Color.black;

	public int Count { get { return InventoryHelper.Currency.GetCount(_feedId); } }

	public string FeedName
	{
		get
		{
			ProtoInventoryItem feedProto = ItemManager.Instance.GetItem(_feedId);
			return ZLoc.T2("Dialogs", "Critter_Habitat_Feed_Tool_Tip_Name", "feedName", feedProto.GetItemName());
		}
	}

	public string GrowTime
	{
		get
		{
			return SVTime.SecondsAsFormattedString(_habitatData.feeds[_feedId].waitTime);
		}
	}

	public ProtoCritterHabitat HabitatData
	{
		get { return _habitatData; }
	}


	void Awake()
	{
		UILabel uiLabel = CountObject.gameObject.GetComponentInChildren<UILabel>();
		if (null != uiLabel)
		{
			_defaultLabelColor = uiLabel.color;
		}
	}
	void Start()
	{
		TormeVexNotifications.ResourceChanged += HandleResourceChanged;
	}

	void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= HandleResourceChanged;
		base.OnDestroy();
	}

	private void HandleResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// Changes to other items are ignored.
		if (itemName == _feedId)
		{
			NotifyPropertyChanged("Count");
			UpdateLabelColor(Count);
		}
	}

	public void SetScrollTarget(GameObject scrollTarget)
	{
		_cellModel.SetScrollTarget(scrollTarget);
	}

	public void Setup(string feedId, ProtoCritterHabitat habitatData, GameObject _targetObject, Transform _parent, bool forceHideArrow)
	{
		_feedId = feedId;
		_habitatData = habitatData;

		if (null != _cellModel)
		{
			_cellModel.Setup(_feedId, this, _parent, _targetObject, forceHideArrow);
		}
		UpdateLabelColor(Count);

		// Each Setup call adds another drag subscription.
		_cellModel.OnDragEvent += OnDrag;

		Initialize(null);
	}

	private void OnDrag(bool started)
	{
		//hide the numbers
		CountObject.SetActive(!started);
	}

	private void UpdateLabelColor(int ownedCount)
	{
		UILabel uiLabel = CountObject.gameObject.GetComponentInChildren<UILabel>();
		if (null != uiLabel)
		{
			// A count of 0 turns the label red, and any count of 1 or more restores the captured
			// color.
			if (ownedCount < 1)
			{
				uiLabel.color = Color.red;
			}
			else
			{
				uiLabel.color = _defaultLabelColor;
			}
		}
	}
}
