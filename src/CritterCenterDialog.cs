/*
 * Critter center dialog showing mission stats and a new-critter badge, with an entry to the photo
 * album. Start initializes if needed, pans the camera to the critter center unless skipPan is set,
 * and subscribes to anywhere-clicks and to every habitat's new-critter event; OnDestroy removes
 * those subscriptions, and closing pans back to the saved distance. Stats appear on demand and
 * hide again on a click anywhere except the ignored object.
 */
using UnityEngine;
using System;

public class CritterCenterDialog : ViewModelBase
{
	public Transform flyoffTextParent;
	public GameObject ignoreAnywhereClickObject;

	private bool _showStats;
	[NonSerialized] public bool skipPan;
	/// <summary>
	/// Camera distance saved when panning in and restored on close.
	/// </summary>
	public float _oldCameraDistance;

	public void Start()
	{
		StatManager.Instance.TrackCount("hud_clicks", "dialog", "critters_center", "view", 1);

		if (! IsInitialized)
		{
			Initialize(null, null);
		}

		// skipPan has to be set before Start runs, so that both the pan in and the pan back are
		// skipped.
		if (! skipPan)
		{
			PanCamera(true);
		}

		NotifyAllPropertiesChanged();

		var dialog = GetComponent<SVDialog>();
		if (dialog != null)
		{
			dialog.CloseDelegate = OnClose;
		}

		GenericTouchListener.Instance.OnClick += OnClickAnywhere;

		var habitats = CritterHabitat.GetAll();

		if (habitats == null)
		{
			return;
		}

		foreach (var habitat in habitats)
		{
			habitat.NewCrittersChanged += OnNewCrittersChanged;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		GenericTouchListener.Instance.OnClick -= OnClickAnywhere;

		var habitats = CritterHabitat.GetAll();

		if (habitats == null)
		{
			return;
		}


		foreach (var habitat in habitats)
		{
			habitat.NewCrittersChanged -= OnNewCrittersChanged;
		}
	}

	private void OnClickAnywhere(GameObject go)
	{
		// Only hides stats that are showing, and never for a click on the ignored object.
		if (_showStats && go != ignoreAnywhereClickObject)
		{
			ToggleStats();
		}
	}

	private void PanCamera(bool into)
	{
		if (Camera.main != null)
		{
			var ctrl = Camera.main.GetComponent<SVRtsCameraController>();

			if (ctrl != null)
			{
				if (into)
				{
					_oldCameraDistance = ctrl.GetPerspectiveDistance();
					Vector3 target = CritterCenter.Instance.panTarget != null ? CritterCenter.Instance.panTarget.position : CritterCenter.Instance.transform.position;
					ctrl.FocusAtLocation(target, CritterCenter.Instance.cameraDistance, 1.0f);
				}
				else
				{
					// Keeps the current focus point and restores only the distance.
					ctrl.FocusAtClampedLocation(ctrl.GetCameraFocus(), _oldCameraDistance);
				}
			}
		}
	}

	public int GetTotalMissionsCompleted
	{
		get { return InventoryHelper.GetFlag("CrOrdersFilled"); }
	}

	public int GetCurrentStreak
	{
		get { return InventoryHelper.GetFlag("CrConsecutiveWins"); }
	}

	public int GetBestStreak
	{
		get { return InventoryHelper.GetFlag("CrBestConsecutiveWins"); }
	}

	public int GetTotalAnimalsSeen
	{
		get
		{
			var habitats = CritterHabitat.GetAll();
			int total = 0;
			if (habitats == null)
			{
				return total;
			}
			foreach (CritterHabitat habitat in habitats)
			{
				// Sums photo counts across all habitats; 3 in one and 2 in another give 5.
				foreach (int numPhotos in habitat.crittersRescued.Values)
				{
					total += numPhotos;
				}
			}

			return total;
		}
	}

	public bool ShouldShowStats
	{
		get { return _showStats; }
	}

	public int CountNewCritters
	{
		get
		{
			var habitats = CritterHabitat.GetAll();

			if (habitats == null)
			{
				return 0;
			}

			int count = 0;

			foreach (var habitat in habitats)
			{
				count += habitat.newCritters != null ? habitat.newCritters.Count : 0;
			}

			return count;
		}
	}

	public bool ShowNewCrittersBadge
	{
		get { return CountNewCritters > 0; }
	}

	public void OnClose()
	{
		if (! skipPan)
		{
			PanCamera(false);
		}
	}

	public void OnClickPhotoAlbum()
	{
		var habitats = CritterHabitat.GetAll();

		if (habitats != null && habitats.Count > 0)
		{
			// The album always opens on the first habitat.
			var habitat = habitats[0];
			var dialog = SVUIManager.Instance.OpenCustomDialog<CritterCollectionDialog>();
			dialog.Initialize(this, habitat);
		}
	}

	public void ToggleStats()
	{
		_showStats = !_showStats;
		if (_showStats)
		{
			StatManager.Instance.TrackCount("hud_clicks", "dialog", "critter_stats", "view", 1);
		}
		NotifyPropertyChanged("ShouldShowStats");
	}

	/// <summary>
	/// Refreshes both badge properties whichever habitat changed.
	/// </summary>
	private void OnNewCrittersChanged(CritterHabitat habitat, bool added)
	{
		NotifyPropertyChanged("ShowNewCrittersBadge");
		NotifyPropertyChanged("CountNewCritters");
	}
}
