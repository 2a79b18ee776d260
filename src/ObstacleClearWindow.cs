/*
 * Backs the window shown for a selected obstacle, listing its clearing parts and showing a live
 * countdown for obstacles that respawn. Setup stores the target, its interactable group and proto
 * data, initializes the view model, looks for a respawner or an art-schedule respawn group on the
 * target, and claims the bottom HUD region when a timer or uses-left count is shown. OnDestroy
 * raises ObstacleClearWindowDestroyed, then releases that lock.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObstacleClearWindow : ViewModelBase
{
	private GameObject _target;

	private ProtoObstacles _protoData;

	private HashSet<GameObject> _interactableObjects;

	private List<ProtoObstacleClearingPart> _clearingParts = new List<ProtoObstacleClearingPart>(0);

	public GameObject _timerObject;

	public UILabel _timerLabel;

	private GroupRespawner _respawner;

	private ArtScheduleRespawnGroup _artRespawnGroup;

	public LockManager.PriorityLock hudRegionLock;

	/// <summary>
	/// Raised from OnDestroy. ObstacleClearTool subscribes to it so that it can destroy its model
	/// container.
	/// </summary>
	public static event Action ObstacleClearWindowDestroyed;

	private void OnDestroy()
	{
		if (ObstacleClearWindow.ObstacleClearWindowDestroyed != null)
		{
			ObstacleClearWindow.ObstacleClearWindowDestroyed();
		}
		if (hudRegionLock != null)
		{
			LockManager.Instance.Release(hudRegionLock);
		}
		base.OnDestroy();
	}

	public void Setup(GameObject target, HashSet<GameObject> worldEntitiesGroup, ProtoObstacles data)
	{
		_target = target;
		_protoData = data;
		_interactableObjects = worldEntitiesGroup;
		_clearingParts = Enumerable.ToList(_protoData.clearingParts);
		// Runs only after the proto data and the parts list are set, so the bindings read filled
		// values.
		Initialize(null);
		_respawner = _target.GetComponent<GroupRespawner>();
		ArtScheduleProtoDataController component = _target.GetComponent<ArtScheduleProtoDataController>();
		if (component != null && component.artSchedule != null)
		{
			_artRespawnGroup = component.artSchedule.RespawnGroup;
		}
		// The timer shows if either respawn source exists. When both exist, GetTimerText uses the
		// GroupRespawner.
		_timerObject.SetActive(null != _respawner || !(null == _artRespawnGroup));
		if (_timerObject.activeSelf)
		{
			_timerLabel.text = GetTimerText();
		}
		if (showNumUsesLeft || _timerObject.activeSelf)
		{
			// Claimed only when the uses-left count or the timer is visible, and released in
			// OnDestroy.
			hudRegionLock = LockManager.Instance.Claim("UI_HUD_BOTTOM", int.MinValue, null);
		}
	}

	private void Update()
	{
		// Refreshes the countdown every frame while the timer is visible.
		if (_timerObject.activeSelf)
		{
			_timerLabel.text = GetTimerText();
		}
	}

	public ProtoObstacleClearingPart[] getClearingParts
	{
		get
		{
			return _protoData.clearingParts;
		}
	}

	public HashSet<GameObject> getInteractableObjects
	{
		get
		{
			return _interactableObjects;
		}
	}

	public GameObject getTarget
	{
		get
		{
			return _target;
		}
	}

	public bool showLargeBackground
	{
		get
		{
			if (_clearingParts == null)
			{
				return false;
			}
			// More than one clearing part selects the large background.
			return _clearingParts.Count > 1;
		}
	}

	public bool useAllClearingParts
	{
		get
		{
			return _protoData.useAllClearingParts;
		}
	}

	public bool isGeode
	{
		get
		{
			if (_protoData == null)
			{
				return false;
			}
			// Any obstacle not generated on expansion counts as a geode.
			return !_protoData.generateOnExpansion;
		}
	}

	public bool showNumUsesLeft
	{
		get
		{
			if (_protoData == null)
			{
				return false;
			}
			return _protoData.showNumUsesLeft;
		}
	}

	public int GetNumParts
	{
		get
		{
			return Enumerable.Count(_clearingParts);
		}
	}

	public int GetNumUsesLeft
	{
		get
		{
			if (_target == null)
			{
				return 0;
			}
			RemovableObstacle component = _target.GetComponent<RemovableObstacle>();
			if (component == null)
			{
				return 0;
			}
			return component.getNumUsesRemaining;
		}
	}

	private string GetTimerText()
	{
		if ((_respawner != null) || _artRespawnGroup != null)
		{
			long respawnTimestamp = 0L;
			if (_respawner != null)
			{
				respawnTimestamp = GroupRespawnerManager.Instance.GetNextRespawnTimeSeconds(_respawner);
			}
			else if (_artRespawnGroup != null)
			{
				respawnTimestamp = _artRespawnGroup.GetRespawnTimestamp();
			}
			// The seconds remaining until the respawn timestamp, truncated to an int, are
			// formatted and put into the localized timer text together with the obstacle name.
			int secondsLeft = (int)SVTime.SecondsUntil(respawnTimestamp);
			string formattedTime = SVTime.SecondsAsFormattedString(secondsLeft, 2, "dhm%");
			return Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "Toaster_AnimalTimer", new object[4]
			{
				"name",
				ProtoExtensions.GetItemName(_protoData),
				"time",
				formattedTime
			});
		}
		// With no respawn source, the obstacle's name is returned if forceShowNameOnSelect is set,
		// and null otherwise.
		if (_protoData.forceShowNameOnSelect)
		{
			return _protoData.GetItemName();
		}
		return null;
	}
}
