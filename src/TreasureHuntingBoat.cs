/*
 * Sails the boat from its home at sea level to a selected sector and back, one search at a time,
 * along a cubic spline. Search notifications queue sectors, and PollQueue starts the next trip
 * only when _searching is false. A tween moves _progress from 0 to 0.5, which raises "placed", and
 * then from 0.5 to 1. Update feeds that value to the spline walker. Game load finds the
 * lighthouse, sets the flag and registers the boat as an attach point. A tap starts treasure
 * hunting mode if it is unlocked.
 */
using Wellezo.Core.Util;
using System.Collections.Generic;
using UnityEngine;

public class TreasureHuntingBoat : SVTouchBehavior
{
	public GameObject Flag;
	public float MoveTimeMultiplier = 1.0f;

	private GameObject _lighthouse;
	private TreasureHuntingManager.Sector _lastSelected;
	private CubicSplineWalker _splinePath;
	private float _progress;
	/// <summary>
	/// One sequence reused for every trip and reset before each new path.
	/// </summary>
	private ZTween.Sequence _tweener = ZTween.CreateSequence();
	private Vector3 _home;
	private Queue<TreasureHuntingManager.Sector> _searchQueue = new Queue<TreasureHuntingManager.Sector>();
	private bool _searching = false;

	private void Start()
	{
		_home = transform.position;
		_home.y = TreasureHuntingManager.Instance.seaLevel;
		transform.position = _home;

		SVGameNotifications.TreasureHuntingSearch += SearchCallback;
		SVGameNotifications.TreasureHuntingChestReady += ChestReadyCallback;
		TormeVexNotifications.GameDidLoad += OnGameDidLoad;
		// A boat loaded with the farm starts after the game told it loaded.
		if (SVGameManager.Instance != null && SVGameManager.Instance.GameDidLoad)
		{
			OnGameDidLoad();
		}
	}

	void OnDestroy()
    {
		SVGameNotifications.TreasureHuntingSearch -= SearchCallback;
	    SVGameNotifications.TreasureHuntingChestReady -= ChestReadyCallback;
		TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
	}

	private void OnGameDidLoad()
	{
		_lighthouse = GameActionUtils.FindObjectByName("Lighthouse_01");
		ChestReadyCallback(TreasureHuntingManager.Instance.ReadyToCollect);
		TreasureHuntingManager.Instance.AddAttachPoints("Boat", gameObject);
	}

	private void SearchCallback(string eventId, TreasureHuntingManager.Sector sector)
	{
		if (eventId == "started")
		{
			// A sector equal to the last one searched is ignored, and nothing is queued before the
			// lighthouse is found.
			if (sector != null && sector != _lastSelected && _lighthouse != null)
			{
				_searchQueue.Enqueue(sector);
				PollQueue();
			}
		}
	}

	private void PollQueue()
	{
		if (_searchQueue.Count > 0 && !_searching)
		{
			TreasureHuntingManager.Sector sector = _searchQueue.Dequeue();
			DoSearch(sector);
		}
	}

	private void DoSearch(TreasureHuntingManager.Sector sector)
	{
		if (sector != null && sector != _lastSelected && _lighthouse != null)
		{
			_searching = true;
			_lastSelected = sector;
			
			Vector3 pos = _lighthouse.transform.position;
			pos.y = TreasureHuntingManager.Instance.seaLevel;
			Vector3 posCur = transform.position;
			Vector3 posTar = sector.position;

			// The first dot product equals the boat's distance from the lighthouse and is never
			// negative. So a detour is taken only when the target lies behind the lighthouse as
			// seen from the boat.
			Vector3 lineInitial = (posCur - pos).normalized;
			Vector3[] points = null;
			if ((Vector3.Dot(lineInitial, posCur - pos) < 0) != (Vector3.Dot(lineInitial, posTar - pos) < 0))
			{
				// Example: with the boat at lighthouse+(100,0,0) and the target at
				// lighthouse+(-100,0,50), the cross product is (0,0,1). That points toward the
				// target side, so the waypoint is lighthouse+(0,0,300). The return trip passes the
				// same waypoint.
				Vector3 pointSide = Vector3.Cross(lineInitial, Vector3.up);
				if (Vector3.Dot(pointSide, posTar - pos) < 0)
				{
					pointSide = -pointSide;
				}
				Vector3 pointOutside = (pos + pointSide * 300f);
				points = new Vector3[] { posCur, pointOutside, posTar, pointOutside, _home };
			}
			else
			{
				points = new Vector3[] { posCur, posTar, _home };
			}

			Vector3 pointNow = (points[1] - points[0]).normalized;
			transform.rotation = Quaternion.LookRotation(pointNow, Vector3.up);

			_splinePath = new CubicSplineWalker();
			float length = _splinePath.Setup(gameObject, points, 0);
			// Example: a spline length of 1500 gives 4.5 s, and a length of 500 gives 1.5 s,
			// raised to 3 s. Each half of the trip takes this duration.
			float duration = Mathf.Clamp(length * 0.003f, 3.0f, 7.0f) * MoveTimeMultiplier;

			_progress = 0;
			_tweener.Reset();
			_tweener.Custom(gameObject, 0.5f, duration, (go, to) => { return _progress; }, ProgressUpdate, ZTween.Ease.EaseInOutQuad, 0, (data) => {
				SVGameNotifications.RaiseTreasureHuntingSearch("placed", sector);
			});
			// Finishing the return trip drops the path, frees the boat and starts the next queued
			// sector, if any.
			_tweener.Custom(gameObject, 1.0f, duration, (go, to) => { return _progress; }, ProgressUpdate, ZTween.Ease.EaseInOutQuad, 0, (data) => {
				_splinePath = null;
				_searching = false;
				PollQueue();
			});
		}
	}

	private void ChestReadyCallback(bool showFlag)
	{
		if (Flag)
		{
			Flag.SetActive(showFlag);
		}
	}

	public void ProgressUpdate(GameObject go, object from, object to, ZTween.EaseFunction ease, float ratio)
	{
		// Unity's null check makes a destroyed boat ignore late tween callbacks.
		if (this != null)
		{
			float floatFrom = (float)from;
			float floatTo = (float)to;
			_progress = ease(floatFrom, floatTo, ratio);
		}
	}

	/// <summary>
	/// Consumes every gesture, but only a tap acts.
	/// </summary>
	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent)
		{
			if (TreasureHuntingManager.isUnlocked())
			{
				TreasureHuntingManager manager = TreasureHuntingManager.Instance;
				if (manager != null)
				{
					manager.StartTreasureHuntingMode();
				}
			}
			return true;
		}
		return true;
	}
	
	public void Update()
	{
		if (_splinePath != null)
		{
			// Moves the boat along the spline to match _progress on each frame of a trip.
			_splinePath.UpdateTarget(gameObject, _progress);
		}
	}
}
