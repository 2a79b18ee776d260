/*
 * Decides which local notifications the game hands to the OS and keeps statistics on them across
 * sessions. Single notifications come in through SetLocalNotification, and grouped ones through
 * AddBatchedNotification; the batched ones are expanded into one notification per time window.
 * ScheduleNotifications sorts everything, filters it by tier switch, tier floor, per-tier limit, a
 * per-day cap over seven days and a total cap, then clears the OS queue and re-queues what is
 * left. The state saved in PlayerPrefs lets each session start detect notifications that fired,
 * and lets StatNotifChanges report ones that were scheduled or canceled. Update runs every 10
 * seconds once game data is loaded, and reschedules when something is dirty or every 180 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services;

public sealed class LocalNotificationManager : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Set by the constructor only for this exact type, and cleared in OnDestroy.
	/// </summary>
	public static LocalNotificationManager Instance;

	private const int kSecondsPerDay = 86400;
	/// <summary>
	/// The daily cap covers today plus the next six days; notifications later than that are not
	/// counted against any day.
	/// </summary>
	private const int kDaysToThrottle = 7;
	private const string kMaxNotifsPerDaySetting = "MaxLocalNotifsPerDay";
	private const string kMaxScheduledNotifsSetting = "MaxScheduledLocalNotifs";
	private const string kLocalNotifStatePreferences = "localNotifState";
	private const string kLocalNotifStatusQueuePreferences = "localNotifStatusQueued";
	/// <summary>
	/// Holds the number of notifications triggered today, paired with the Unix time of the sync
	/// stored under the next key.
	/// </summary>
	private const string kLocalNotifLastThrottleCount = "LNRunningCount";
	private const string kLocalNotifLastThrottleSync = "LNRunningCountStartDay";
	/// <summary>
	/// Formatted with the tier index, so tier 3 reads its flag from "LN3Disabled"; a nonzero flag
	/// means the tier is off.
	/// </summary>
	private const string kTierDisabledFlagFormat = "LN{0}Disabled";
	public const string kLogSection = "LocalNotif";
	
	/// <summary>
	/// Rebuilt on every ScheduleNotifications pass; StatNotifChanges compares it with the saved
	/// state to find additions and removals.
	/// </summary>
	public static List<LocalNotif> CurrentlyScheduledNotifs = new List<LocalNotif>();
	/// <summary>
	/// Hashes of notifications the user opened; StatNotifChanges drops them from the previous state
	/// so they are not reported as canceled, then empties the list.
	/// </summary>
	public static List<string> ClickedNotifHashes = new List<string>();
	
	/// <summary>
	/// Maps a status name to summary objects not yet sent to StatManager; it is persisted so the
	/// statuses survive the app being paused or closed.
	/// </summary>
	protected Dictionary<string, List<Dictionary<string, object>>> localNotifStatusQueue = new Dictionary<string, List<Dictionary<string, object>>>();
	/// <summary>
	/// Set when ProcessTriggeredNotifs runs; SyncDailyBuckets compares it with the stored sync time
	/// to tell whether triggered notifications still need counting.
	/// </summary>
	long lastTriggerCheck = 0;
	int notifsTriggeredToday = 0;
	long lastThrottleSync = 0;
	/// <summary>
	/// Indexed by tier; a negative value means the tier has no limit per pass, so with these
	/// defaults tier 3 may schedule 1 and tiers 4 to 7 may schedule 3. UpdateTierValues overwrites
	/// the values from settings.
	/// </summary>
	int[] tierLimits = new int[] { -1, -1, -1, 1, 3, 3, 3, 3, 1, -1 };
	/// <summary>
	/// The minimum number of seconds between now and a notification's trigger time for each tier,
	/// from 180 for tier 0 to 64800 (18 hours) for tier 9.
	/// </summary>
	int[] tierFloors = new int[] { 180, 300, 300, 300, 300, 300, 300, 300, 300, 64800 };
	/// <summary>
	/// For each tier, the ends of its batching windows in seconds from now, in the order they are
	/// checked.
	/// </summary>
	int[][] batchedTimeBuckets = new int[10][];
	List<LocalNotif> notificationItems = new List<LocalNotif>(0);
	List<LocalNotif> lastScheduledNotifs = new List<LocalNotif>(0);
	List<LocalNotif> lastTriggeredNotifs = new List<LocalNotif>(0);
	bool notificationsDirty = false;
	long sessionStartTime = 0;
	private long _nextUpdateTime;
	private const int UPDATE_FREQUENCY_SECONDS = 10;
	private long _nextForceRefreshTime;
	private const int FORCE_REFRESH_FREQUENCY_SECONDS = 180;
	bool statNotifsOnNextUpdate = false;
	private SODictionary<LocalNotifBatch> _notifBatches = new SODictionary<LocalNotifBatch>();
	
	// Reactivation data
	private long lastSessionStartTime;
	/// <summary>
	/// These hold the values seen by the last reactivation check; any difference causes the
	/// reactivation notifications to be rebuilt.
	/// </summary>
	private bool lastHasExpandableLand;
	private string lastCheckedOffer;
	private string lastItemUnlockedAtNextLevel;

	/// <summary>
	/// Subclasses do not replace Instance. Each tier gets its own default array of 30, 90 and 180
	/// minutes, so a later replacement for one tier leaves the others as they are.
	/// </summary>
	public LocalNotificationManager()
	{
		if (GetType() == typeof(LocalNotificationManager))
		{
			Instance = this;
		}

		for (int i = 0; i < batchedTimeBuckets.Length; i++)
		{
			batchedTimeBuckets[i] = new int[] { 1800, 5400, 10800 };
		}
	}

	public void Awake()
	{
		// Records the hashes of notifications that are opened; OnDestroy removes this handler.
		WellezoUnityCallbacks.OnLocalNotificationReceived += HandleLocalNotificationReceived;
	}

	/// <summary>
	/// A change in experiments can change the tier settings, so they are reloaded, which also marks
	/// the notifications dirty.
	/// </summary>
	void EosManager_OnNewExperimentOverrides()
	{
		UpdateTierValues();
	}

	/// <summary>
	/// Starts a session and empties the OS queue, so nothing from a previous run stays pending
	/// until the first scheduling pass.
	/// </summary>
	void Start()
	{
		HandleSessionStart();
		ClearNotificationsFromOS();

		// set up the first update
		_nextUpdateTime = SVTime.CurrentUnix() + UPDATE_FREQUENCY_SECONDS;

		UpdateTierValues();

		SVExperimentManagerBase.OnNewExperimentOverrides += EosManager_OnNewExperimentOverrides;
		EosManager.Instance.ExperimentsInitialized += EosManager_OnNewExperimentOverrides;
	}

	/// <summary>
	/// Schedules a final time and queues the stat changes to storage instead of sending them, so
	/// they are reported when the next session calls StatNotifChanges(false).
	/// </summary>
	void OnDestroy()
	{
		ScheduleNotifications();
		StatNotifChanges(true);
		WellezoUnityCallbacks.OnLocalNotificationReceived -= HandleLocalNotificationReceived;

		SVExperimentManagerBase.OnNewExperimentOverrides -= EosManager_OnNewExperimentOverrides;

		if (EosManager.Instance != null)
		{
			EosManager.Instance.ExperimentsInitialized -= EosManager_OnNewExperimentOverrides;
		}

		Instance = null;
	}

	/// <summary>
	/// Works at most once every UPDATE_FREQUENCY_SECONDS. Example: if the last refresh happened at
	/// t=1000 and nothing is dirty, scheduling runs again on the first tick at or after t=1180.
	/// </summary>
	void Update()
	{
		long now = SVTime.CurrentUnix();

		// don't do anything until entities are loaded and it is time to check stuff
		if (!SVEntityChunkManager.AllEntitiesLoaded ||
			!ExperimentManager.Instance.ExperimentsLoaded ||
			!EosManager.Instance.ExperimentsLoaded ||
			now < _nextUpdateTime)
		{
			return;
		}

		// Check if notifications need updating for reactivation purposes
		// Do this before dirty check to force ScheduleNotifications before StatNotifChanges
		UpdateReactivationNotificationsIfNecessary();

		// The forced refresh re-applies the tier floors as time passes, because a notification
		// that was too close to now on an earlier pass can still be within its floor now.
		if (notificationsDirty || now >= _nextForceRefreshTime)
		{
			ScheduleNotifications();
			notificationsDirty = false;

			// Track any changes to the locally scheduled notifs stack
			if (statNotifsOnNextUpdate) // Do it on the next update after session start so that the stat manager can be fully initialized.
			{
				StatNotifChanges(false);
				statNotifsOnNextUpdate = false;
			}

			_nextForceRefreshTime = now + FORCE_REFRESH_FREQUENCY_SECONDS;
		}

		_nextUpdateTime = now + UPDATE_FREQUENCY_SECONDS;
	}


	/// <summary>
	/// Removes both delivered and pending notifications, so after a scheduling pass the OS holds
	/// only the current set.
	/// </summary>
	void ClearNotificationsFromOS()
	{
		WellezoLocalNotifications.ClearNotifications();
		WellezoLocalNotifications.CancelAllLocalNotifications();
	}

	/// <summary>
	/// Lower tiers sort first, so they get the first claim on per-day slots and on
	/// MaxScheduledNotifs; within a tier, earlier notifications come first.
	/// </summary>
	int CompareNotifsForSchedule(LocalNotif a, LocalNotif b)
	{
		int tierResult = a.Tier.CompareTo(b.Tier);
		if (tierResult == 0)
		{
			// if tier is the same, sort by trigger time
			return a.TriggerTimeSeconds.CompareTo(b.TriggerTimeSeconds);
		}
		else
		{
			// sort by tier
			return tierResult;
		}
	}

	/// <summary>
	/// Merges the batched notifications with the single ones and filters them in priority order.
	/// The survivors are queued with the OS in trigger-time order.
	/// </summary>
	void ScheduleNotifications()
	{
		WellezoLocalNotifications.EnableBadging(true);
		SyncDailyBuckets();

		lastScheduledNotifs = GetLocalNotifsForBatches();
		// Single notifications whose trigger time has passed are removed from notificationItems
		// for good, while the batched ones are rebuilt on every pass.
		RemovePassedNotifications(notificationItems);
		lastScheduledNotifs.AddRange(notificationItems);

		lastScheduledNotifs.Sort(CompareNotifsForSchedule);

		// The limits are copied so that each pass starts again from the full per-tier allowance.
		int[] remainingNotifsAllowedPerTier = new int[this.tierLimits.Length];
		this.tierLimits.CopyTo(remainingNotifsAllowedPerTier, 0);

		ClearNotificationsFromOS();
		CurrentlyScheduledNotifs.Clear();
		long now = SVTime.CurrentUnix();

		// determined the max number of local notifications per day, and how many notifications we can schedule.
		int MaxNotifsPerDay = (int)PelneVexDatabase.GetSetting(kMaxNotifsPerDaySetting);
		int MaxScheduledNotifs = (int)PelneVexDatabase.GetSetting(kMaxScheduledNotifsSetting);

		int[] DailyNotifBuckets = new int[kDaysToThrottle];
		// Today's bucket starts at the number already triggered today, so the cap counts
		// notifications that have already fired.
		DailyNotifBuckets[0] = this.notifsTriggeredToday;

		foreach (LocalNotif notif in lastScheduledNotifs)
		{
			if (string.IsNullOrEmpty(notif.Message))
			{
				continue;
			}

			if (!TierEnabledCheck(notif))
			{
				continue;
			}

			if (!TierFloorCheck(now, notif))
			{
				continue;
			}

			if (!TierLimitCheck(remainingNotifsAllowedPerTier, notif))
			{
				continue;
			}

			long today = SVTime.DayStartSeconds();
			if (MaxNotifsPerDay > 0)
			{
				// Example: a notification on the day two days after today gets index 2; one seven
				// or more days out gets -1 and uses no daily slot.
				int index = GetDailyBucketIndexForNotif(notif, today);
				if (index >= 0)
				{
					if (DailyNotifBuckets[index] < MaxNotifsPerDay)
					{
						DailyNotifBuckets[index]++;
					}
					else
					{
						continue;
					}
				}
			}

			// Tiers without a limit go negative here, which has no effect because TierLimitCheck
			// ignores the remaining count when the limit is negative.
			remainingNotifsAllowedPerTier[notif.Tier]--;
			CurrentlyScheduledNotifs.Add(notif);

			// The check runs after each add, so a setting of 1 or less still keeps the first
			// notification that passes the filters.
			if (CurrentlyScheduledNotifs.Count >= MaxScheduledNotifs)
			{
				break;
			}
		}

		// we need to re-sort, because we added batched notifications to the lastScheduledNotifs list
		CurrentlyScheduledNotifs.Sort(delegate(LocalNotif a, LocalNotif b)
		{
			return a.TriggerTimeSeconds.CompareTo(b.TriggerTimeSeconds);
		});

		// Positions start at 1 and follow trigger-time order, not priority.
		int queueIndex = 0;
		foreach (LocalNotif notif in CurrentlyScheduledNotifs)
		{
			queueIndex++;
			notif.Queue(queueIndex);
		}

		return;
	}

	public void HandleLocalNotificationReceived(Dictionary<string, object> userInfo)
	{
		// A payload without a non-empty "Hash" is ignored.
		string hash = userInfo.GetOrDefault("Hash", (string)null);
		if (!string.IsNullOrEmpty(hash))
		{
			ClickedNotifHashes.Add(hash);
		}
	}

	/// <summary>
	/// The order matters here. The stored status queue is loaded before anything new is added to
	/// it, and the notifications that fired are extracted and reported. SyncDailyBuckets runs after
	/// that, because it needs both lastTriggeredNotifs and lastTriggerCheck. The reduced state is
	/// saved last.
	/// </summary>
	void HandleSessionStart()
	{
		// we schedule when we come back to the foreground so we can have an accurate number of notifs to schedule.
		notificationsDirty = true;
		statNotifsOnNextUpdate = true;
		sessionStartTime = SVTime.CurrentUnix();
		// Replaces the in-memory queue with the copy saved when the app was last paused or closed.
		ReadLocalNotifStatusQueueFromLocalStorage();

		Dictionary<string, object> previousNotifSave = (Dictionary<string, object>)Json.Deserialize(PlayerPrefs.GetString(kLocalNotifStatePreferences, "{}"));
		previousNotifSave = ProcessTriggeredNotifs(previousNotifSave);
		StatTriggeredNotifs();

		// Sync the daily buckets after we already have the triggered notifs.
		SyncDailyBuckets();

		PlayerPrefs.SetString(kLocalNotifStatePreferences, Json.Serialize(previousNotifSave));
	}

	/// <summary>
	/// Any saved notification whose trigger time is before now is taken to have fired. It is added
	/// to lastTriggeredNotifs and removed from the same dictionary, which is returned.
	/// </summary>
	Dictionary<string, object> ProcessTriggeredNotifs(Dictionary<string, object> previousNotifSave)
	{
		lastTriggeredNotifs.Clear();
		long now = SVTime.CurrentUnix();
		foreach (KeyValuePair<string, object> kv in previousNotifSave)
		{
			Dictionary<string, object> summary = (Dictionary<string, object>)kv.Value;
			LocalNotif notif = LocalNotif.GetLocalNotifFromSummaryObject(summary);
			if (notif.TriggerTimeSeconds < now)
			{
				lastTriggeredNotifs.Add(notif);
			}
		}

		// Removal happens in a second loop because changing the dictionary while enumerating it
		// would throw.
		foreach (LocalNotif notif in lastTriggeredNotifs)
		{
			previousNotifSave.Remove(notif.Hash);
		}

		this.lastTriggerCheck = now;
		return previousNotifSave;
	}

	/// <summary>
	/// The day difference is computed with integer division before rounding. Example: a trigger on
	/// the day starting startDay + 172800 gives index 2.
	/// </summary>
	int GetDailyBucketIndexForNotif(LocalNotif notif, long startDay)
	{
		int index = Mathf.RoundToInt((SVTime.DayStartSeconds(notif.TriggerTimeSeconds) - startDay) / kSecondsPerDay);
		if (index >= kDaysToThrottle)
		{
			index = -1;
		}
		return index;
	}

	/// <summary>
	/// Recomputes notifsTriggeredToday and persists it when another writer has stored a newer sync,
	/// when the day has changed, or when notifications fired since the last sync.
	/// </summary>
	void SyncDailyBuckets()
	{
		long persistedLastSyncTime = PlayerPrefs.GetInt(kLocalNotifLastThrottleSync, 0);
		long startOfToday = SVTime.DayStartSeconds();
		long persistedStartOfDay = SVTime.DayStartSeconds(persistedLastSyncTime);

		// On the first call in a process, lastThrottleSync is 0, so any stored time counts as a
		// change, and the stored count is adopted if it is from today.
		bool syncedSinceLastScheduled = this.lastThrottleSync != persistedLastSyncTime;
		bool sameDay = startOfToday == persistedStartOfDay;
		bool sessionReset = persistedLastSyncTime < this.lastTriggerCheck; // Notifications were only triggered because of a previous session.

		if (syncedSinceLastScheduled || !sameDay || sessionReset)
		{
			if (syncedSinceLastScheduled)
			{
				// If the persisted last sync time was on the same day as the day we're doing the sync, take the persisted value.
				int numDaysAgoLastThrottleSync = (int)((startOfToday - persistedStartOfDay) / kSecondsPerDay);
				if (numDaysAgoLastThrottleSync == 0)
				{
					this.notifsTriggeredToday = PlayerPrefs.GetInt(kLocalNotifLastThrottleCount, 0);
				}
			}
			else if (!sameDay)
			{
				this.notifsTriggeredToday = 0;
			}

			// Only notifications that fired on today's date are added. For example, two that fired
			// yesterday and one this morning add 1.
			if (sessionReset)
			{
				foreach (LocalNotif notif in lastTriggeredNotifs)
				{
					long notifDay = SVTime.DayStartSeconds(notif.TriggerTimeSeconds);
					if (notifDay == startOfToday)
					{
						this.notifsTriggeredToday++;
					}
				}
			}

			this.lastThrottleSync = SVTime.CurrentUnix();
			PlayerPrefs.SetInt(kLocalNotifLastThrottleCount, this.notifsTriggeredToday);
			// The Unix time is cast to int for PlayerPrefs.SetInt, and the next sync reads it back
			// through GetInt.
			PlayerPrefs.SetInt(kLocalNotifLastThrottleSync, (int)this.lastThrottleSync);
		}
	}

	/// <summary>
	/// Reports "triggered" directly, never through the queue; nothing is reported when StatManager
	/// is not available.
	/// </summary>
	void StatTriggeredNotifs()
	{
		if (StatManager.Instance != null)
		{
			foreach (LocalNotif notif in lastTriggeredNotifs)
			{
				StatManager.Instance.TrackLocalNotifStatus(notif, "triggered");
			}
		}
	}

	/// <summary>
	/// Compares the saved state with CurrentlyScheduledNotifs. A new hash is reported as
	/// "scheduled", and a saved hash that was neither opened nor kept is reported as "canceled".
	/// With queueToLocalStorage the statuses are stored for later; without it the stored ones are
	/// sent first. When StatManager is missing nothing runs, and even the saved state is left
	/// unchanged.
	/// </summary>
	public void StatNotifChanges(bool queueToLocalStorage)
	{
		if (StatManager.Instance != null)
		{
			if (!queueToLocalStorage)
			{
				FlushLocalNotifStatusQueue();
			}

			Dictionary<string, object> previousNotifSave = (Dictionary<string, object>)Json.Deserialize(PlayerPrefs.GetString(kLocalNotifStatePreferences, "{}"));
			Dictionary<string, Dictionary<string, object>> currentNotifSave = new Dictionary<string, Dictionary<string, object>>();

			foreach (LocalNotif notif in CurrentlyScheduledNotifs)
			{
				currentNotifSave[notif.Hash] = notif.GetSummaryObject();
				if (!previousNotifSave.ContainsKey(notif.Hash))
				{
					TrackLocalNotifStatus(notif, "scheduled", queueToLocalStorage);
				}
			}

			foreach (string hash in ClickedNotifHashes)
			{
				previousNotifSave.Remove(hash);
			}
			ClickedNotifHashes.Clear();

			foreach (KeyValuePair<string, object> kv in previousNotifSave)
			{
				// Only entries whose value is a dictionary can be turned back into a notification
				// for reporting.
				if (!currentNotifSave.ContainsKey(kv.Key) && kv.Value != null && kv.Value.GetType() == typeof(Dictionary<string, object>))
				{
					TrackLocalNotifStatus((Dictionary<string, object>)kv.Value, "canceled", queueToLocalStorage);
				}
			}

			// The saved state becomes exactly the current schedule, so on the next call everything
			// is compared against this pass.
			PlayerPrefs.SetString(kLocalNotifStatePreferences, Json.Serialize(currentNotifSave));
			SaveLocalNotifStatusQueueToLocalStorage();
		}
	}

	void AddLocalNotifStatusToQueue(Dictionary<string, object> obj, string status)
	{
		if (!this.localNotifStatusQueue.ContainsKey(status))
		{
			this.localNotifStatusQueue[status] = new List<Dictionary<string, object>>();
		}

		this.localNotifStatusQueue[status].Add(obj);
	}

	void SaveLocalNotifStatusQueueToLocalStorage()
	{
		PlayerPrefs.SetString(kLocalNotifStatusQueuePreferences, Json.Serialize(this.localNotifStatusQueue));
	}

	/// <summary>
	/// Entries that are not collections, and items that are not dictionaries, are skipped when the
	/// saved JSON is loaded.
	/// </summary>
	void ReadLocalNotifStatusQueueFromLocalStorage()
	{
		this.localNotifStatusQueue.Clear();

		Dictionary<string, object> savedQueue = (Dictionary<string, object>)Json.Deserialize(PlayerPrefs.GetString(kLocalNotifStatusQueuePreferences, "{}"));

		foreach (KeyValuePair<string, object> kv in savedQueue)
		{
			string status = kv.Key;
			if (kv.Value is ICollection)
			{
				foreach (object obj in (ICollection)kv.Value)
				{
					if (obj is Dictionary<string, object>)
					{
						AddLocalNotifStatusToQueue((Dictionary<string, object>)obj, status);
					}
				}
			}
		}
	}

	/// <summary>
	/// Sends every queued status to StatManager, then empties the queue and persists it. Callers
	/// must make sure StatManager.Instance exists.
	/// </summary>
	void FlushLocalNotifStatusQueue()
	{
		if (this.localNotifStatusQueue != null && this.localNotifStatusQueue.Count > 0)
		{
			foreach (KeyValuePair<string, List<Dictionary<string, object>>> kv in this.localNotifStatusQueue)
			{
				string status = kv.Key;
				foreach (Dictionary<string, object> notifQueueItem in kv.Value)
				{
					TrackLocalNotifStatus(LocalNotif.GetLocalNotifFromSummaryObject(notifQueueItem), status, false);
				}
			}
		}

		this.localNotifStatusQueue.Clear();
		SaveLocalNotifStatusQueueToLocalStorage();
	}

	/// <summary>
	/// The queued form stores the notification's summary object, which FlushLocalNotifStatusQueue
	/// turns back into a LocalNotif.
	/// </summary>
	void TrackLocalNotifStatus(LocalNotif notif, string status, bool queueToLocalStorage = false)
	{
		if (queueToLocalStorage)
		{
			AddLocalNotifStatusToQueue(notif.GetSummaryObject(), status);
		}
		else
		{
			StatManager.Instance.TrackLocalNotifStatus(notif, status);
		}
	}

	void TrackLocalNotifStatus(Dictionary<string, object> obj, string status, bool queueToLocalStorage = false)
	{
		if (queueToLocalStorage)
		{
			AddLocalNotifStatusToQueue(obj, status);
		}
		else
		{
			StatManager.Instance.TrackLocalNotifStatus(LocalNotif.GetLocalNotifFromSummaryObject(obj), status);
		}
	}

	/// <summary>
	/// For a tier outside the array it logs and returns -1 instead of throwing.
	/// </summary>
	public int GetTierFloor(int tier)
	{
		if (tier < 0 || tier >= this.tierFloors.Length)
		{
			SVDebugLog.SplunkLog("LocalNotificationManager.GetTierFlor tier=" + tier + " outside [0," + this.tierFloors.Length + ")", string.Empty, string.Empty);
			return -1;
		}
		return this.tierFloors[tier];
	}

	/// <summary>
	/// The trigger must be strictly more than the floor ahead. Example: tier 0, now=1000, so a
	/// trigger at 1181 passes and one at 1180 fails.
	/// </summary>
	private bool TierFloorCheck(long now, LocalNotif notif)
	{
		return now + tierFloors[notif.Tier] < notif.TriggerTimeSeconds;
	}

	/// <summary>
	/// A tier passes if it has no limit (a negative value) or still has slots left in this pass.
	/// </summary>
	private bool TierLimitCheck(int[] remainingNotifsAllowedPerTier, LocalNotif notif)
	{
		return this.tierLimits[notif.Tier] < 0 || remainingNotifsAllowedPerTier[notif.Tier] > 0;
	}

	private bool TierEnabledCheck(LocalNotif notif)
	{
		return IsTierEnabled(notif.Tier);
	}

	/// <summary>
	/// Bucket settings use ';' between tiers and ',' between seconds, as in "1800,3600;-;...". A
	/// "-" gives the tier DefaultBatchTimeBuckets, and an entry that fails to parse leaves that
	/// tier's previous array in place.
	/// </summary>
	void UpdateTierValues()
	{
		UpdateSettingsArray(this.tierLimits, "LocalNotifTierLimits");
		UpdateSettingsArray(this.tierFloors, "LocalNotifTierFloors");

		string[] defaults = PelneVexDatabase.GetSettingAndSplit("DefaultBatchTimeBuckets", ',');
		// Every tier that gets the defaults shares this one array instance.
		int[] localDefaults = new int[defaults != null ? defaults.Length : 0];
		bool bValidDefaults = defaults != null && UpdateSettingsArray(localDefaults, defaults, true);

		string[] tiers = this.GetAndValidateSettingArray(batchedTimeBuckets.Length, "LocalNotifBatchTimeBuckets", ';');
		if (tiers != null)
		{
			for (int i = 0; i < batchedTimeBuckets.Length && i < tiers.Length; i++)
			{
				if (tiers[i] != "-")
				{
					string[] split = tiers[i].Split(',');

					int[] setting = new int[split.Length];
					if (UpdateSettingsArray(setting, split, true))
					{
						this.batchedTimeBuckets[i] = setting;
					}
				}
				else if (bValidDefaults)
				{
					this.batchedTimeBuckets[i] = localDefaults;
				}
			}
		}

		notificationsDirty = true;
	}

	private string[] GetAndValidateSettingArray(int localLength, string settingKey, char separator)
	{
		string[] newArray = PelneVexDatabase.GetSettingAndSplit(settingKey, separator);
		if (newArray == null)
		{
			SVDebugLog.SplunkLog("Invalid Local Notif Setting: " + settingKey, "LocalNotificationManager", string.Empty);
			return null;
		}

		// A length mismatch is only logged; callers then apply as many entries as both arrays
		// have.
		if (newArray.Length != localLength)
		{
			SVDebugLog.SplunkLog("Invalid Local Notif Setting: " + settingKey + " - not equal to expected length " + localLength, "LocalNotificationManager", string.Empty);
		}

		return newArray;
	}

	/// <summary>
	/// Entries that cannot be parsed are logged and skipped while the others are still applied, so
	/// a bad setting can update an array in part.
	/// </summary>
	private void UpdateSettingsArray(int[] localArray, string settingKey)
	{
		string[] newArr = this.GetAndValidateSettingArray(localArray.Length, settingKey, ',');
		if (newArr != null)
		{
			this.UpdateSettingsArray(localArray, newArr, false);
		}
	}

	/// <summary>
	/// With returnOnFailure, the entries before the bad one are already written; callers pass
	/// freshly made arrays, so a false result leaves the live settings as they were.
	/// </summary>
	private bool UpdateSettingsArray(int[] localArray, string[] newArr, bool returnOnFailure = false)
	{
		for (int i = 0; i < localArray.Length && i < newArr.Length; i++)
		{
			int res;
			if (Int32.TryParse(newArr[i], out res))
			{
				localArray[i] = res;
			}
			else
			{
				SVDebugLog.SplunkLog(String.Format("Array contains entry \"{0}\" which cannot be parsed as an int.", newArr[i]), string.Empty, string.Empty);
				if (returnOnFailure)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Pausing schedules and queues the stat changes, because StatManager may not report before the
	/// app stops; resuming runs a new session start.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			ScheduleNotifications();
			StatNotifChanges(true);
		}
		else
		{
			HandleSessionStart();
		}
	}

	/// <summary>
	/// The loop runs backwards so that RemoveAt does not shift entries not yet checked.
	/// </summary>
	private static bool RemovePassedNotifications(List<LocalNotif> list)
	{
		double now = SVTime.CurrentUnix();
		bool didRemove = false;
		for (int i = (list.Count - 1); i >= 0; --i)
		{
			if (list[i].TriggerTimeSeconds <= now)
			{
				list.RemoveAt(i);
				didRemove = true;
			}
		}
		return didRemove;
	}

	private static string GetDisabledKeyForTier(int tier)
	{
		return string.Format(kTierDisabledFlagFormat, tier);
	}

	public static bool IsTierEnabled(int tier)
	{
		// A tier counts as enabled while its disabled flag is 0, so tiers that were never set are
		// enabled.
		return InventoryHelper.GetFlag(LocalNotificationManager.GetDisabledKeyForTier(tier)) == 0;
	}

	public static void SetTierEnabled(int tier, bool toggle)
	{
		string key = GetDisabledKeyForTier(tier);
		InventoryHelper.SetFlag(key, toggle ? 0 : 1);
	}

	private void UpdateReactivationNotificationsIfNecessary()
	{
		// If any of the reactivation data we're interested in has changed,
		// then recompute the reactivation local notifications
		
		bool hasReactivationDataChanged = false;
		// The non-short-circuiting |= lets every stored value update even after an earlier check
		// finds a change. AddReactivationNotifications reads lastHasExpandableLand, so that value
		// has to be current.
		hasReactivationDataChanged |= CheckForChangeInReactivationData(ref lastSessionStartTime, sessionStartTime);
		hasReactivationDataChanged |= CheckForChangeInReactivationData(ref lastHasExpandableLand, HasExpandableLand());
		hasReactivationDataChanged |= CheckForChangeInReactivationData(ref lastItemUnlockedAtNextLevel, GetItemUnlockedAtNextLevel());
		
		if (hasReactivationDataChanged)
		{
			AddReactivationNotifications();
		}
	}

	
	/// <summary>
	/// Stores newState into lastState whether or not it changed, and returns whether it differed.
	/// </summary>
	bool CheckForChangeInReactivationData<T>(ref T lastState, T newState)
	{
		bool hasChanged   = ! EqualityComparer<T>.Default.Equals(lastState, newState);
		        lastState = newState;
		
		return hasChanged;
	}

	/// <summary>
	/// Returns null when the event manager, an active event or its context is missing.
	/// </summary>
	private string GetFirstEventID()
	{	
		if(EventV2Manager.Instance == null) {
			return null;
		}
		
		EventTypeV2Manager activeEvent = EventV2Manager.Instance.GetFirstActiveForMeEventManager(true);
		if (activeEvent  != null && activeEvent.Context != null)
		{
			return activeEvent.Context.ID;
		}
		
		return null;
	}
	
	/// <summary>
	/// Creates one notification for each listed day offset, with ids "reactivation_N", so
	/// SetLocalNotification replaces them in place. Example: day 21 triggers at sessionStartTime +
	/// 1814400. Both generators are seeded with the session start time, so recomputing within a
	/// session repeats the same random choices.
	/// </summary>
	private void AddReactivationNotifications()
	{
		int[] daysToNotify = new int[] {1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 21, 30, 45};
		var random = new System.Random((int)sessionStartTime);
		var fullCycle = new FullCycle((int)sessionStartTime, 7, 0, true);
		// The first and third values from the cycle become the positions within the week
		// (daysFromNow % 7) of the expansion and next-level messages; the second value is drawn
		// and thrown away.
		int daysToExpand = fullCycle.NextInt(1);
		fullCycle.NextInt(1);
		int daysForNextLevel = fullCycle.NextInt(1);
		string itemUnlockedAtNextLevel = GetItemUnlockedAtNextLevel();

		// Override some locs for experiment
		bool moveBogoToNewSlot = EosManager.Instance.GetExperimentVariantAsInt("tt_notif_reacts") == 2;

		int exp_notifText = EosManager.Instance.GetExperimentVariantAsInt("tt_notif_copy");
		string exp_notifSuffix = string.Empty;
		// Example: variant 3 gives the suffix "_V3"; variant 1 or lower keeps the plain keys.
		if( exp_notifText > 1 )
		{
			exp_notifSuffix = "_V" + WellezoConvert.ToStringInvariant(exp_notifText);
		}
		for (int index = 0; index < daysToNotify.Length; index++)
		{
			int daysFromNow = daysToNotify[index];
			long triggerTime = sessionStartTime + (daysFromNow * kSecondsPerDay);
			string notifType = string.Empty;
			string message = string.Empty;
			string statId = string.Empty;

			// Within the remaining RUX days, the RUX messages replace every other kind; if neither
			// RUX condition holds, the day falls through to the usual choices.
			if (RUXManager.IsInRUXFlow && daysFromNow <= RUXManager.Instance.NumRUXDaysRemaining)
			{
				if (RUXManager.Instance.ShouldShowDailyDrip() || RUXManager.Instance.ShouldReadyGameboard())
				{
					notifType = "Rux_";
					if (RUXManager.Instance.ShouldShowDailyDrip())
					{
						notifType += random.Next(0, 3);
					}
					else
					{
						// capping notifications
						notifType += "Cap_";
						notifType += random.Next(0, 2);
					}
					// Once the suffix is cleared, it stays empty for the rest of the loop, so all
					// later days use the unsuffixed keys.
					if (!ZLoc.Exists("App", "Reactivation_" + notifType + exp_notifSuffix))
					{
						exp_notifSuffix = string.Empty;
					}
					message = ZLoc.T("App", "Reactivation_" + notifType + exp_notifSuffix);
					statId = "RUX_Collect";
					
					SetLocalNotification (new LocalNotif (
						"reactivation_" + daysFromNow, 							// string uniqueId,
						(int)LocalNotif.MessageTier.ReEngagement, 	    // int tier,
						message,      									// string message,
						triggerTime,    									// long triggerTimeSeconds,
						"reactivation_" + daysFromNow,						// string hash,
						statId,   		// string stat_id,
						notifType,	 										// string stat_type,
						null,												// Dictionary<string, object> campaignData,
						null));												// Dictionary<string, object> notifData
					
					continue;
				}
			}
			// In experiment variant 2, days 1 and 7 show the wallet message, which comes before
			// the expansion and next-level choices.
			if (moveBogoToNewSlot) {
				if (daysFromNow == 1 || daysFromNow == 7)
				{
					notifType = "WalletSize";
					if (!ZLoc.Exists("App", "Reactivation_Wallet" + exp_notifSuffix))
					{
						exp_notifSuffix = string.Empty;
					}
					message = ZLoc.T2("App", "Reactivation_Wallet" + exp_notifSuffix, "gemCount", InventoryHelper.Currency.GetCount((string)PelneVexDatabase.GetSetting("HardCostCurrency")));
					statId = "wallet_size";
					
					SetLocalNotification (new LocalNotif (
						"reactivation_" + daysFromNow, 							// string uniqueId,
						(int)LocalNotif.MessageTier.ReEngagement, 	    // int tier,
						message,      									// string message,
						triggerTime,    									// long triggerTimeSeconds,
						"reactivation_" + daysFromNow,						// string hash,
						statId,   		// string stat_id,
						notifType,	 										// string stat_type,
						null,												// Dictionary<string, object> campaignData,
						null));												// Dictionary<string, object> notifData
					
					continue;
				}
			}
			
			// Expansion comes before next-level, which comes before a gameplay tip. Example: day 9
			// gives 9 % 7 = 2, so it shows the expansion message if daysToExpand is 2 and land can
			// be expanded.
			if ((daysFromNow % 7) == daysToExpand && lastHasExpandableLand)
			{
				notifType = "Expand";
				if (!ZLoc.Exists("App", "Reactivation_Expand" + exp_notifSuffix))
				{
					exp_notifSuffix = string.Empty;
				}
				message = ZLoc.T("App", "Reactivation_Expand" + exp_notifSuffix);
				statId = "expansion_ready";
			}
			else if ((daysFromNow % 7) == daysForNextLevel && !string.IsNullOrEmpty(itemUnlockedAtNextLevel))
			{
				notifType = "NextLevel";
				if (!ZLoc.Exists("App", "Reactivation_NextLevel" + exp_notifSuffix))
				{
					exp_notifSuffix = string.Empty;
				}
				message = ZLoc.T2("App", "Reactivation_NextLevel" + exp_notifSuffix, "unlockeditem", itemUnlockedAtNextLevel);
				statId = "next_level";
			}
			else
			{
				// random.Next(0, 18) gives 0 to 17, so the keys run from GamePlay_0 to
				// GamePlay_17.
				notifType = "GamePlay_" + random.Next(0, 18);
				if (!ZLoc.Exists("App", "Reactivation_" + notifType + exp_notifSuffix))
				{
					exp_notifSuffix = string.Empty;
				}
				message = ZLoc.T("App", "Reactivation_" + notifType + exp_notifSuffix);
				statId = "gameplay_tips";
			}
			
			SetLocalNotification (new LocalNotif (
				"reactivation_" + daysFromNow, 							// string uniqueId,
				(int)LocalNotif.MessageTier.ReEngagement, 	    // int tier,
				message,      									// string message,
				triggerTime,    									// long triggerTimeSeconds,
				"reactivation_" + daysFromNow,						// string hash,
				statId,   		// string stat_id,
				notifType,	 										// string stat_type,
				null,												// Dictionary<string, object> campaignData,
				null));												// Dictionary<string, object> notifData
		}
	}

	private static bool HasExpandableLand()
	{
		var expansionManager = LandExpansionManager.Instance;
		return expansionManager != null && expansionManager.GetPossibleExpansions().Count > 0;
	}

	/// <summary>
	/// Gives the name of the first item listed for the next level, or null if there are none or the
	/// first is not ProtoData.
	/// </summary>
	private static string GetItemUnlockedAtNextLevel()
	{
		var itemsUnlockedAtNextLevel = PlayerManager.GetUnlockedMarketItemsToShowOnLevelUp(SVLevelManager.Instance.Level + 1);
		if (itemsUnlockedAtNextLevel.Count > 0)
		{
			ProtoData protoData = itemsUnlockedAtNextLevel[0] as ProtoData;
			if (protoData != null)
			{
				return protoData.GetItemName();
			}
		}

		return null;
	}

	/// <summary>
	/// Ignored in visit mode. A notification with the same id, tier, message and trigger time as
	/// one already held is left alone, which keeps repeated calls from setting the dirty flag;
	/// otherwise the old entry is replaced.
	/// </summary>
	public void SetLocalNotification (LocalNotif notif)
	{
		if (SVGameManager.VisitMode) return;

		foreach (LocalNotif alreadyInList in notificationItems) {
			if (alreadyInList.UniqueId == notif.UniqueId)
			{
				if (alreadyInList.Tier != notif.Tier)					break;
				if (alreadyInList.Message != notif.Message)				break;
				if (alreadyInList.TriggerTimeSeconds != notif.TriggerTimeSeconds)	break;
				return;
			}
		}
		
		RemoveLocalNotification (notif.UniqueId);
		InsertNotification (notif);
	}

	/// <summary>
	/// The notification is always kept, but a reschedule is forced only if it already clears its
	/// tier floor.
	/// </summary>
	private void InsertNotification (LocalNotif notif)
	{
		notificationItems.Add (notif);

		long now = SVTime.CurrentUnix();
		if (!TierFloorCheck(now, notif))
		{
			return;
		}

		notificationsDirty = true;
	}

	public void RemoveLocalNotification (string uniqueID)
	{
		if (SVGameManager.VisitMode) return;

		// Removes every entry with that id, and marks the schedule dirty only if something was
		// removed.
		if (notificationItems.RemoveAll(x => x.UniqueId == uniqueID) > 0)
		{
			notificationsDirty = true;
		}
	}

	/// <summary>
	/// Creates the batch for this group and tier on first use. Entries at or below the floor are
	/// pruned before the new item is added.
	/// </summary>
	public void AddBatchedNotification(LocalNotifBatch.NotifBatchId groupId, int tier, string uniqueId, string itemId, long triggerTime)
	{
		LocalNotifBatch batchedList;

		string batchKey = GetBatchKey(groupId, tier);
		if (!System.Collections.Generic.WellezoUtil.TryGetValueOfType<LocalNotifBatch>(_notifBatches, batchKey, out batchedList))
		{
			batchedList = new LocalNotifBatch(groupId, tier);
			_notifBatches[batchKey] = batchedList;
		}

		if (batchedList != null)
		{
			long now = SVTime.CurrentUnix();
			long floor = now + this.tierFloors[batchedList.Tier];

			batchedList.PruneOutdatedNotifs(floor);
			batchedList.AddToBatch(uniqueId, itemId, triggerTime);
			notificationsDirty = true;
		}
	}

	public void RemoveBatchedNotification(LocalNotifBatch.NotifBatchId groupId, int tier, string uniqueId)
	{
		LocalNotifBatch batchedList;

		string batchKey = GetBatchKey(groupId, tier);
		// The dirty flag is set only when a batch exists for that key.
		if (System.Collections.Generic.WellezoUtil.TryGetValueOfType<LocalNotifBatch>(_notifBatches, batchKey, out batchedList))
		{
			if (batchedList != null)
			{
				batchedList.RemoveFromBatch(uniqueId);
			}

			notificationsDirty = true;
		}
	}

	private string GetBatchKey(LocalNotifBatch.NotifBatchId groupId, int tier)
	{
		// Example: groupId X with tier 4 gives the key "X_4".
		return groupId.ToString() + "_" + tier;
	}

	/// <summary>
	/// Splits each batch into consecutive windows made from its tier's buckets. Example: floor 300
	/// and buckets 1800, 5400 and 10800 give windows from now+300 to now+1800, then to now+5400,
	/// then to now+10800. A last open window follows, labeled "unlimited". Each window produces at
	/// most one notification, labeled with its bucket seconds.
	/// </summary>
	private List<LocalNotif> GetLocalNotifsForBatches()
	{
		List<LocalNotif> list = new List<LocalNotif>();
		long now = SVTime.CurrentUnix();

		foreach (KeyValuePair<string, object> kv in this._notifBatches)
		{
			LocalNotifBatch batch = kv.Value as LocalNotifBatch;
			if (batch != null)
			{
				long floor = now + tierFloors[batch.Tier];
				int[] buckets = batchedTimeBuckets[batch.Tier];
				batch.PruneOutdatedNotifs(floor);

				for (int i = 0; i < buckets.Length; ++i)
				{
					// Bucket values of zero or less are skipped without moving the window start.
					if (buckets[i] > 0)
					{
						long windowEnd = now + buckets[i];
						LocalNotif notif = batch.GetBatchedLocalNotif(floor, windowEnd, WellezoConvert.ToStringInvariant(buckets[i]));
						if (notif != null)
						{
							list.Add(notif);
						}
						floor = windowEnd;
					}
				}

				LocalNotif finalNotif = batch.GetBatchedLocalNotif(floor, -1L, "unlimited");
				if (finalNotif != null)
				{
					list.Add(finalNotif);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Returns the first bucket whose end lies after the timestamp, or -1 if it lies beyond every
	/// bucket. Example: now=1000 and buckets 1800, 5400 and 10800 with timestamp 4000 give 5400,
	/// since 2800 is not after 4000.
	/// </summary>
	public long GetExpectedBatchBucket(int tier, long timestamp)
	{
		int[] buckets = batchedTimeBuckets[tier];
		long now = SVTime.CurrentUnix();
		long bucket = -1;
		for (int i = 0; i < buckets.Length; ++i)
		{
			if (now + buckets[i] > timestamp)
			{
				bucket = buckets[i];
				break;
			}
		}
		return bucket;
	}

}
