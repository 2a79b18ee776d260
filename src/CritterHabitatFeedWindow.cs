/*
 * Paged window of feed cells for one habitat, placing one cell prefab under each anchor on the
 * current page. Setup stores the target and habitat data, claims the bottom HUD region lock that
 * OnDestroy releases, and builds the first page; the paging buttons rebuild the cells through
 * UpdateIcons. The camera is pointed at the target once, on the first LateUpdate that finds a
 * CameraMovetoUI, and the window hides while visit mode is on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CritterHabitatFeedWindow : ViewModelBase
{
	public GameObject CellPrefab;
	public List<GameObject> CellAnchors;
	public UISprite LargeBackground;
	public UISprite SmallBackground;
	public GameObject ForwardButton;
	public GameObject BackButton;
	private GameObject _targetObject;
	private ProtoCritterHabitat _data;
	private int _pageIndex;

	private List<GameObject> cells = new List<GameObject>();
	public LockManager.PriorityLock hudRegionLock;

	private bool _cameraMoved = false;

	public void Setup(GameObject targetObject, ProtoCritterHabitat data)
	{
		_targetObject = targetObject;
		_data = data;

		hudRegionLock = LockManager.Instance.Claim("UI_HUD_BOTTOM", int.MinValue);
		
		Initialize(null, null);
		UpdateIcons();
	}

	private void Start()
	{
		SVGameManager.VisitModeChanging += OnVisitModeChanging;
	}

	protected override void OnDestroy()
	{
		SVGameManager.VisitModeChanging -= OnVisitModeChanging;

		LockManager.Instance.Release(hudRegionLock);
	}

	private void OnVisitModeChanging(bool visit)
	{
		// Unity's overloaded comparison treats a destroyed object as null, so a destroyed window
		// is left alone.
		if (this != null)
		{
			//Return to the hud
			gameObject.SetActive(!visit);
		}
	}

	private void LateUpdate()
	{
		//dirty, dirty hack to move the camera after everything has initialized
		if (!_cameraMoved)
		{
			CameraMovetoUI cmu = gameObject.GetComponent<CameraMovetoUI>();
			if (cmu != null)
			{
				cmu.Target = _targetObject.transform;
				_cameraMoved = true;
			}
		}
	}

	public int NumItems
	{
		get { return _data.feeds.Keys.Count; }
	}

	public bool HasNoFeed
	{
		get
		{
			foreach (KeyValuePair<string, ProtoCritterHabitatFeed> kvp in _data.feeds)
			{
				if (InventoryHelper.Currency.GetCount(kvp.Key) > 0)
				{
					return false;
				}
			}
			return true;
		}
	}

	public int NumItemsPerPage
	{
		get { return CellAnchors.Count; }
	}

	public int NumPages
	{
		// Integer division gives a ceiling: 5 feeds with 3 anchors give 4/3+1 = 2 pages, and 0
		// feeds give 1 because -1/3 truncates to 0.
		get { return Mathf.FloorToInt((NumItems - 1)/ NumItemsPerPage) + 1; }
	}
	
	public bool PageForwardEnabled
	{
		get { return _pageIndex < NumPages - 1; }
	}

	public bool PageBackwardEnabled
	{
		get { return _pageIndex > 0; }
	}

	public void BackButtonPressed()
	{
		if (! PageBackwardEnabled)
		{
			return;
		}
		--_pageIndex;
		
		UpdateIcons();
	}

	public void ForwardButtonPressed()
	{
		if (! PageForwardEnabled)
		{
			return;
		}
		++_pageIndex;
		
		UpdateIcons();
	}

	int UpdateIcons()
	{
		NotifyPropertyChanged("PageForwardEnabled");
		NotifyPropertyChanged("PageBackwardEnabled");

		// All cells of the previous page are destroyed before the new page is built.
		while (cells.Count > 0)
		{
			Destroy(cells[0]);
			cells.RemoveAt(0);
		}
		int numItems = _data.feeds.Keys.Count;
		int basePosition = _pageIndex * CellAnchors.Count;
		// The large background shows when there is more than one feed in total, not on the current
		// page.
		LargeBackground.gameObject.SetActive((numItems > 1));
		SmallBackground.gameObject.SetActive((numItems <= 1));

		for (int i = 0; i < CellAnchors.Count; ++i)
		{
			if ((basePosition + i) < numItems)
			{
				string feedId = _data.feeds.Keys.ElementAt(basePosition + i);
				// During the FTUE only the basic feed gets a cell, leaving other anchors empty,
				// and the hide-arrow flag is false; outside the FTUE it is true.
				if (FTUEManager.IsFTUEActive() && feedId != "Critter_Habitat_Feed_Basic")
				{
					continue;
				}
				GameObject cell = NGUITools.AddChild(CellAnchors[i], CellPrefab);
				CritterHabitatFeedCell cellHandler = cell.GetComponent<CritterHabitatFeedCell>();
				cellHandler.Setup(feedId, _data, _targetObject, transform, !FTUEManager.IsFTUEActive());
				cells.Add(cell);
			}
		}
		return cells.Count;
	}

	//Button Handlers
	public void OnBuyClick()
	{
		CritterBuyTreatsDialog dialog = SVUIManager.Instance.OpenCustomDialog<CritterBuyTreatsDialog>();
		dialog.Initialize(this, _data);
	}

	public void OnMissionClick()
	{
		CritterCenterDialog dialog = SVUIManager.Instance.OpenCustomDialog<CritterCenterDialog>();
		// Set right after opening so the critter center skips both its pan in and its pan back.
		dialog.skipPan = true;
	}
}
