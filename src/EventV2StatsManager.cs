/*
 * Keeps running counts of attempted and completed events as inventory flags. Each Add call raises
 * its count by 1 under this manager's key, and all members are static.
 */
using UnityEngine;

public class EventV2StatsManager
{
	private const string kSVEvent_EventsCompleted = "SVEvent_EventsCompleted";
	private const string kSVEvent_EventsAttempted = "SVEvent_EventsAttempted";
	private const string EventV2StatsManagerKey = "EventV2StatsManager";
	public EventV2StatsManager () { }

	public static int GetEventsAttempted()
	{
		return InventoryHelper.Flags.GetCount(kSVEvent_EventsAttempted);
	}

	public static int GetEventsCompleted()
	{
		return InventoryHelper.Flags.GetCount(kSVEvent_EventsCompleted);
	}

	public static void AddEventCompletedStat()
	{
		InventoryHelper.Flags.Add(kSVEvent_EventsCompleted, 1, EventV2StatsManagerKey, false, null, true);
	}

	public static void AddEventAttemptedStat()
	{
		InventoryHelper.Flags.Add(kSVEvent_EventsAttempted, 1, EventV2StatsManagerKey, false, null, true);
	}

	/// <summary>
	/// Reads both counts at the moment of the call, so call it after AddEventAttemptedStat or
	/// AddEventCompletedStat to report the new totals.
	/// </summary>
	public static void UpdateEventCompletionStats()
	{
		StatManager.Instance.TrackMilestone("events_started", GetEventsAttempted().ToString());
		StatManager.Instance.TrackMilestone("events_completed", GetEventsCompleted().ToString());
	}

}
