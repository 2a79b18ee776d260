/*
 * Shows the crop choices for a target object. Setup builds the crop list: every unlocked crop plus
 * only the first locked one, in levelUnlock order. In seed mode it shows one page of up to five
 * CropSeedCell objects; in any other mode it shows a single CropHarvestCell. The paging buttons
 * move a static page index between 0 and 1 and rebuild the cells. The window hides while visit
 * mode is on, passes its target to CameraMovetoUI once, and raises CropWindowDestroyed when
 * destroyed.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CropSeedWindow : ViewModelBase
{
	public GameObject CropCellPrefab = null;
	public GameObject HarvestCellPrefab = null;
	/// <summary>
	/// UpdateCropIcons indexes this list by cell slot 0–4, so a full page needs
	/// NUMBER_OF_CROP_CELLS anchors.
	/// </summary>
	public List<GameObject> CropCellAnchors = null;
	public GameObject SoloAnchor = null;

	public UISprite LargeBackground = null;
	public UISprite SmallBackground = null;
	
	public GameObject ForwardButton = null;
	public GameObject BackButton = null;
	
	public static event System.Action CropWindowDestroyed;
	
	/// <summary>
	/// Filled in order by GetCropList; pages are read from it by position.
	/// </summary>
	private List<ProtoCrop> crops = new List<ProtoCrop>(0);
	/// <summary>
	/// Cell objects of the page now shown; UpdateCropIcons destroys and rebuilds them on every page
	/// change.
	/// </summary>
	private List<GameObject> cells = new List<GameObject>();

	private HashSet<GameObject> _interactableObjects = null;
	private GameObject _targetObject = null;
	private const int NUMBER_OF_CROP_CELLS = 5;

	public void Setup(GameObject targetObject, HashSet<GameObject> worldEntitiesGroup, SeedDragController.SeedDragToolTypes toolType)
	{
		GetCropList();
		
		_interactableObjects = worldEntitiesGroup;
		_targetObject = targetObject;
		
		if(toolType == SeedDragController.SeedDragToolTypes.SEED)
		{
			UpdateCropIcons();
			
			// With five or fewer crops, page 0 holds them all. For example, 4 crops fill anchors
			// 0–3, so both paging buttons are hidden.
			if(crops.Count <= NUMBER_OF_CROP_CELLS)
			{
				ForwardButton.SetActive(false);
				BackButton.SetActive(false);
			}
		}
		else
		{
			ForwardButton.SetActive(false);
			BackButton.SetActive(false);
			
			// Harvest mode uses one cell under SoloAnchor, and the crop list is not shown.
			GameObject backDrop = NGUITools.AddChild(SoloAnchor, HarvestCellPrefab);
			CropHarvestCell cell = backDrop.GetComponent<CropHarvestCell>();
			cell.Setup(_interactableObjects, _targetObject, this.gameObject.transform);
		}
		
		// Exactly one background is active: the large one for seeding, the small one otherwise.
		SmallBackground.gameObject.SetActive(!(toolType == SeedDragController.SeedDragToolTypes.SEED));
		LargeBackground.gameObject.SetActive(toolType == SeedDragController.SeedDragToolTypes.SEED);
	}
	
	void Start()
	{
		// Paired with the removal in OnDestroy so the manager's static event stops calling a
		// destroyed window.
		SVGameManager.VisitModeChanging += OnVisitModeChanging;
	}

	void OnDestroy()
	{
		SVGameManager.VisitModeChanging -= OnVisitModeChanging;
		
		// The delegate is null when nothing has subscribed, so it is checked before the call.
		if(CropSeedWindow.CropWindowDestroyed != null)
			CropSeedWindow.CropWindowDestroyed();
		base.OnDestroy();
	}

	void OnVisitModeChanging (bool visit)
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a late
		// callback does nothing.
		if( this != null )
		{
			this.gameObject.SetActive(!visit);
		}
	}
	
	private bool _cameraMoved = false;
	/// <summary>
	/// Polls every frame until a CameraMovetoUI component exists, then sets its Target once;
	/// _cameraMoved stops later assignments.
	/// </summary>
	void LateUpdate()
	{
		if( !_cameraMoved )
		{
			CameraMovetoUI pan = this.gameObject.GetComponent<CameraMovetoUI>();
			if( pan != null)
			{
				pan.Target = _targetObject.transform;
				_cameraMoved = true;
			}
		}
	}
	
	/// <summary>
	/// Static, so it is shared by all windows and kept after one closes. Setup does not reset it,
	/// so a new window opens on the last page shown.
	/// </summary>
	private static int currentIndex = 0;

	/// <summary>
	/// True only on page 0. UpdateCropIcons announces it through NotifyPropertyChanged.
	/// </summary>
	public bool PageForwardEnabled
	{
		get
		{
			return currentIndex < 1;
		}
	}
	
	public void BackButtonPressed()
	{
		// Back acts only from page 1: it returns to page 0 and rebuilds the cells.
		if (PageForwardEnabled)
		{
			return;
		}
		currentIndex = 0;
		UpdateCropIcons();
	}
	
	
	public void ForwardButtonPressed()
	{
		// Forward acts only from page 0. There are just two pages, covering crop indices 0–4 and
		// 5–9.
		if (PageForwardEnabled == false)
		{
			return;
		}
		currentIndex = 1;
		UpdateCropIcons();
	}
	
	private void GetCropList()
	{
		List<ProtoCrop> _crops = PelneVexDatabase.GetDataByType<ProtoCrop>(true).Values.ToList<ProtoCrop>();
		// OrderBy is stable, so crops with equal levelUnlock keep the order in which the database
		// returned them.
		_crops = _crops.OrderBy(x => x.levelUnlock).ToList<ProtoCrop>();
		
		// The loop keeps going after the first locked crop, so unlocked crops further on are still
		// added. For example, levels 1 (unlocked), 3 (locked), 5 (locked), 7 (unlocked) give [1,
		// 3, 7].
		bool lockedCropAdded = false;
		
		foreach (ProtoCrop crop in _crops)
		{
			if(crop.IsUnlocked())
				crops.Add(crop);
			else if(!lockedCropAdded)
			{
				crops.Add(crop);
				lockedCropAdded = true;
			}
		}
	}
	
	private int UpdateCropIcons()
	{
		// Raised first, so listeners read PageForwardEnabled after currentIndex has already
		// changed.
		NotifyPropertyChanged("PageForwardEnabled");
		
		// Removes the cells from the front until none remain, so old and new pages never overlap.
		while(cells.Count >0)
		{
			GameObject.Destroy(cells[0]);
			cells.RemoveAt(0);
		}
		
		const int cellsPerPage = NUMBER_OF_CROP_CELLS;
		// Gives the first crop index of the page. For example, page 1 with 7 crops builds crops 5
		// and 6 into anchors 0 and 1, and slots 2–4 stay empty.
		int index = (currentIndex * cellsPerPage);
		int cropCount = crops.Count;
		
		for (int i = 0; i < cellsPerPage; ++i)
		{
			int cropIndex = i+index;
			if (cropIndex < cropCount)
			{
				ProtoCrop crop = crops[cropIndex];
				
				GameObject backDrop = NGUITools.AddChild(CropCellAnchors[i], CropCellPrefab);
				CropSeedCell cell = backDrop.GetComponent<CropSeedCell>();
				// The last argument is false only when exactly one crop is in the list.
				cell.Setup(crop, _interactableObjects, _targetObject, this.gameObject.transform, (cropCount == 1) ? false : true);
				cells.Add(backDrop);
			}
		}
		// Returns the number of cells built. The callers in this class ignore it.
		return cells.Count;
	}
}
