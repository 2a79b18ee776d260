/*
 * Queues one-off events and presents at most one per pump, ordered by priority, then rank, then
 * the order they were added. Once the game has loaded, a coroutine pumps the queue after an
 * initial wait and then at a fixed interval. A pump is skipped while play is disabled, the UI is
 * frozen, or a gesture has arrived since the last pump. Per-priority counts are checked against
 * database limits, and a presented id is skipped until ClearSeen or Restart removes it from the
 * seen set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class SVSpecialEventManager : MonoBehaviour, IGestureListener
{
	public delegate void DoubleCheck(out SVSpecialEventDoubleCheckResult result);

	public static SVSpecialEventManager Instance;

	private bool _enabled = true;
	private bool _touched = false;
	private bool _frozen = false;

	// List of pending events
	private List<SVSpecialEvent> _events = new List<SVSpecialEvent>();
	// List of already-seen events
	private HashSet<String> _seen = new HashSet<String>();

	// Unique ID counter
	private static int _uniqueId = 0;

	// Live counts against limits
	private int[] _count;

	public SVSpecialEventManager()
	{
		if (GetType() == typeof(SVSpecialEventManager))
		{
			Instance = this;
		}
	}

	private void Start()
	{
		ResetCounts();
		TormeVexNotifications.UIFrozen += UIFrozenCallback;
		TormeVexNotifications.GameDidLoad += OnGameDidLoad;
	}

	private void OnDestroy()
	{
		TormeVexNotifications.UIFrozen -= UIFrozenCallback;
		TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
		Instance = null;
	}

	private void OnGameDidLoad()
	{
		StartCoroutine("ProcessEventQueue");
	}

	// Initialize counts
	private void ResetCounts()
	{
		// Sized to the number of priority values, so casting a priority to int indexes its count.
		_count = new int[Enum.GetValues(typeof(SVSpecialEventPriority)).Length];
		for (int i = 0; i < _count.Length; i++)
		{
			_count[i] = 0;
		}
	}

	// Add event to queue
	public void Add(String id, SVSpecialEventPriority priority, Action callback)
	{
		Add(id, priority, 0, null, callback);
	}

	// Add event to queue (with rank)
	public void Add(String id, SVSpecialEventPriority priority, int rank, DoubleCheck doublecheck, Action callback)
	{
		// PumpQueue invokes the callback without a null check, so an event without one is never
		// queued.
		if (callback == null)
		{
			return;
		}

		SVSpecialEvent entry = new SVSpecialEvent();
		entry.id = id;
		entry.priority = priority;
		entry.rank = rank;
		// Pre-increment gives each event a unique, rising number, which is the last sort
		// tie-breaker and keeps equal events in the order they were added.
		entry.number = ++_uniqueId;
		entry.callback = callback;
		entry.doublecheck = doublecheck;

		_events.Add(entry);
	}

	// Allow repeat presentation of this event
	public void ClearSeen(String id, SVSpecialEventPriority priority)
	{
		if (_seen.Contains(id))
		{
			_seen.Remove(id);
			// The count is only decremented while positive, so it never goes below zero.
			if (_count[(int)priority] > 0)
			{
				_count[(int)priority]--;
			}
		}
	}

	// Clear the event queue
	public void Clear()
	{
		_events = new List<SVSpecialEvent>(0);
	}

	// Reset stopped sequence
	public void ResetPriority(SVSpecialEventPriority p)
	{
		_count[(int)p] = 0;
	}

	// Start a new simulation run
	public void Restart()
	{
		Clear();
		_seen = new HashSet<String>();
		ResetCounts();
	}

	// Stop all future events of the given priority
	public void StopPriority(SVSpecialEventPriority p)
	{
		// Setting the count to the configured limit makes PumpQueue treat this priority as full,
		// so its events wait in the queue until ResetPriority or Restart. A negative limit is
		// treated as unlimited and is not stopped.
		_count[(int)p] = (int)PelneVexDatabase.GetSetting("SpecialEvent_" + WellezoConvert.ToStringInvariant(p) + "_Limit");
	}

	public void PumpQueueNow()
	{
		PumpQueue();
	}

	// Primary special event loop
	private IEnumerator ProcessEventQueue()
	{
		yield return new WaitForSeconds((float)PelneVexDatabase.GetSetting("SpecialEventInitialWaitSeconds"));

		while (true)
		{
			PumpQueue();
			// Cleared after each pump, so a gesture suppresses only the next pump.
			_touched = false;
			yield return new WaitForSeconds((float)PelneVexDatabase.GetSetting("SpecialEventBetweenWaitSeconds"));
		}
	}

	private IEnumerator ProcessEventQueueOnce()
	{
		yield return null;

		PumpQueue();
	}

	private void PumpQueue()
	{
		if (!_enabled || _frozen || _touched || _events.Count <= 0)
		{
			return;
		}

		// Lower priority values sort first, and within a priority higher ranks come first. For
		// example, ranks 5 and 2 at the same priority run in the order 5, then 2.
		_events.Sort(delegate(SVSpecialEvent x, SVSpecialEvent y)
		{
			if (x.priority != y.priority)
			{
				return (int)x.priority - (int)y.priority;
			}
			else if (x.rank != y.rank)
			{
				return y.rank - x.rank;
			}
			else
			{
				return x.number - y.number;
			}
		});

		// Bounding the loop by the starting count stops entries re-added at the tail from being
		// revisited in the same pump.
		int count = _events.Count;
		while (count > 0)
		{
			SVSpecialEvent entry = _events[0];
			_events.RemoveAt(0);
			--count;

			if (_seen.Contains(entry.id))
			{
				continue;
			}

			int present = _count[(int)entry.priority];
			int limit = (int)PelneVexDatabase.GetSetting("SpecialEvent_" + WellezoConvert.ToStringInvariant(entry.priority) + "_Limit");
			// A negative limit means unlimited; at the limit the entry goes back to the tail of
			// the queue.
			if (limit >= 0 && present >= limit)
			{
				_events.Add(entry);
				continue;
			}

			if (entry.doublecheck != null)
			{
				SVSpecialEventDoubleCheckResult result;
				entry.doublecheck(out result);
				switch(result)
				{
					// Any result other than retry or valid drops the event for good.
					case SVSpecialEventDoubleCheckResult.INVALID_DROP:
					default:
						continue;
					case SVSpecialEventDoubleCheckResult.INVALID_RETRY:
						_events.Add(entry);
						continue;
					case SVSpecialEventDoubleCheckResult.VALID:
						break;
				}
			}

			// The count and seen set are updated before the callback runs, and the break means
			// only one event is presented per pump.
			_count[(int)entry.priority] = present + 1;
			_seen.Add(entry.id);
			entry.callback();
			break;
		}
	}

	private void OnPlayState(bool enabled)
	{
		_enabled = enabled;
	}

	private void UIFrozenCallback(bool frozen)
	{
		_frozen = frozen;
		if (!frozen)
		{
			StartCoroutine("ProcessEventQueueOnce");
		}
	}

	private void Wait()
	{
		_touched = true;
	}

	public bool HandleGesture(SVGestureEvent gesture)
	{
		Wait();
		return false;
	}
}

class SVSpecialEvent
{
	public String id;
	public SVSpecialEventPriority priority;
	public int rank;
	public int number;
	public Action callback;
	public SVSpecialEventManager.DoubleCheck doublecheck;
}
