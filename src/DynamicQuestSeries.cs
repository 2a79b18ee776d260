/*
 * Manages one dynamic quest series. When built, it splits the series' quest definitions into
 * filtered and generic groups and gathers a task pool, and CreateQuest later passes the currently
 * eligible tasks to a DynamicQuestBuilder. Callers register created quests with ConfirmQuest and
 * remove them with RetireQuest. RetireQuest logs every retired quest into a persisted history and
 * puts some of them into a cooldown map keyed by quest id. IsNewQuestPending counts both current
 * and cooling-down quests against the series limit, while Update drops expired cooldowns and keeps
 * the two local notifications in step. History, cooldowns and the next notification time are saved
 * through GetBlobDataToSave and read back through RestoreFromBlobData.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using UnityEngine;

public class DynamicQuestSeries
{
	public DynamicQuestSeries(ProtoDynamicQuestSeries seriesData, int historyToKeepSeconds)
	{
		_seriesData = seriesData;
		InitializeQuestFictions();
		_generalTaskPool = GetGeneralTaskPool(seriesData);

		// These two settings set how many recent history entries the quest filter and the task
		// filter look back over.
		_numRecentQuests = (int)PelneVexDatabase.GetSetting(seriesData.questHistoryFilterSettingId);
		_numRecentTasks = (int)PelneVexDatabase.GetSetting(seriesData.questTaskHistoryFilterSettingId);

		_dynamicQuestHistory = new PersistedObjectHistory<ProtoQuest>(GetBlobDataForQuest, GetQuestFromBlobData, historyToKeepSeconds);
		// The log keeps the larger lookback, and at least 1, so both GetRecentHistory calls can be
		// served. For example, quests 3 and tasks 5 gives a log of 5 entries.
		_dynamicQuestHistory.MaxLogLength = Mathf.Max(_numRecentQuests, _numRecentTasks, 1);
	}

	public string Id { get { return _seriesData.id; } }
	public ProtoDynamicQuestSeries Data { get { return _seriesData; } }

	/// <summary>
	/// The split arrays are written back onto the shared _seriesData, so every series built from
	/// the same data overwrites them.
	/// </summary>
	private void InitializeQuestFictions()
	{
		List<ProtoDynamicQuest> countFilteredQuests = new List<ProtoDynamicQuest>();
		List<ProtoDynamicQuest> matchAllQuests = new List<ProtoDynamicQuest>();
		List<ProtoDynamicQuest> generalQuests = new List<ProtoDynamicQuest>();

		for (int i = 0; i < _seriesData.questDefinitions.Length; i++)
		{
			ProtoDynamicQuest quest = _seriesData.questDefinitions[i];

			if (DynamicQuestHelpers.QuestHasFictionFilter(quest))
			{
				// A fiction-filtered quest goes to matchAllFilteredQuestDefinitions if it must
				// match all or has count filters; otherwise it goes to filteredQuestDefinitions.
				if (quest.mustMatchAll || DynamicQuestHelpers.HasCountFilters(quest))
				{
					matchAllQuests.Add(quest);
				}
				else
				{
					countFilteredQuests.Add(quest);
				}
			}
			else
			{
				generalQuests.Add(quest);
			}
		}

		_seriesData.matchAllFilteredQuestDefinitions = matchAllQuests.ToArray();
		_seriesData.filteredQuestDefinitions = countFilteredQuests.ToArray();
		_seriesData.genericQuestDefinitions = generalQuests.ToArray();
	}

	/// <summary>
	/// The pool starts from the series' specific sources. With useAllTasks it also adds a
	/// default-weight source for each database task outside the excluded categories. Duplicates
	/// collapse only as far as the source type's equality allows.
	/// </summary>
	public static List<ProtoDynamicQuestTaskSource> GetGeneralTaskPool(ProtoDynamicQuestSeries seriesData)
	{
		HashSet<ProtoDynamicQuestTaskSource> defaultTaskPool = new HashSet<ProtoDynamicQuestTaskSource>(seriesData.specificTaskSources);
		if (seriesData.useAllTasks)
		{
			Dictionary<string, ProtoDynamicQuestTask> tasks = PelneVexDatabase.GetDataByType<ProtoDynamicQuestTask>(true);
			HashSet<string> excludedCategories = new HashSet<string>(seriesData.excludeCategories);
			foreach (ProtoDynamicQuestTask task in tasks.Values)
			{
				if (!DynamicQuestHelpers.TaskBelongsToCategorySet(excludedCategories, task))
				{
					ProtoDynamicQuestTaskSource source = GetSourceForTask(seriesData, task);
					defaultTaskPool.Add(source);
				}
			}
		}

		return new List<ProtoDynamicQuestTaskSource>(defaultTaskPool);
	}

	public void Update()
	{
		if (_completedQuestsInCooldown.Count > 0)
		{
			List<string> expiredKeys = new List<string>(_completedQuestsInCooldown.Count);
			long currentTime = SVTime.CurrentUnix();
			foreach (KeyValuePair<string, object> kvp in _completedQuestsInCooldown)
			{
				long expiresTime = (long)kvp.Value;

				// The comparison is strict, so a cooldown ending exactly at the current time
				// survives until a later Update.
				if (expiresTime < currentTime)
				{
					expiredKeys.Add(kvp.Key);
				}
			}

			for (int i = 0; i < expiredKeys.Count; i++)
			{
				_completedQuestsInCooldown.Remove(expiredKeys[i]);
				// Unscheduling clears _hasScheduledAlmostNotif, so the check below can then
				// reschedule both notifications if a quest still needs the almost-done reminder.
				TryUnscheduleNotif();
			}
		}

		if (NeedsToUpdateAlmostNotif())
		{
			TryScheduleNotif();
		}
	}

	public bool IsNewQuestPending()
	{
		// A series with no requirement expression counts as met.
		bool requirementExpressionWasMetOrDoesntExist = _seriesData.requirementExpression.EvaluateOrDefault(true);
		if (requirementExpressionWasMetOrDoesntExist)
		{
			// Cooling-down quests still take a slot. With a maximum of 1 and one quest in
			// cooldown, 1 < 1 is false, so no new quest is pending.
			int numberOfQuestsInExistence = _currentQuestList.Count + _completedQuestsInCooldown.Count;
			int maxNumQuestsExpression = _seriesData.maxNumQuestsExpression.EvaluateOrDefault(1);
			requirementExpressionWasMetOrDoesntExist = numberOfQuestsInExistence < maxNumQuestsExpression;
		}
		return requirementExpressionWasMetOrDoesntExist;
	}

	/// <summary>
	/// Builds a DQ based on the series creation criteria.
	/// Returns null if the builder produced no quest with an id.
	/// </summary>
	public ProtoQuest CreateQuest() 
	{
		DynamicQuestBuilder buildInstructions = GetQuestBuilder();
		ProtoQuest newQuest = buildInstructions.BuildQuest();

		// A builder result without an id is turned into null, so callers must handle a null quest.
		if (newQuest != null && !String.IsNullOrEmpty(newQuest.id))
		{
			newQuest.durationSeconds = _seriesData.activeSeconds;
			newQuest.questLine = Id;
		}
		else
		{
			newQuest = null;
		}

		return newQuest;
	}

	public DynamicQuestBuilder GetQuestBuilder()
	{
		return new DynamicQuestBuilder(GetTaskPool(), this);
	}

	/// <summary>
	/// The first pass excludes recently seen tasks. If fewer than 3 tasks survive, the list is
	/// rebuilt ignoring history, so 2 eligible tasks trigger the second pass. The result can still
	/// hold fewer than 3.
	/// </summary>
	private List<ProtoDynamicQuestTaskSource> GetTaskPool()
	{
		List<ProtoDynamicQuestTaskSource> currentUnlockedList = new List<ProtoDynamicQuestTaskSource>();
		foreach (ProtoDynamicQuestTaskSource taskSource in _generalTaskPool)
		{
			ProtoDynamicQuestTask taskData = PelneVexDatabase.GetDataByTypeAndId<ProtoDynamicQuestTask>(taskSource.taskId);
			if (IsTaskEligible(taskData))
			{
				currentUnlockedList.Add(taskSource);
			}
		}

		if (currentUnlockedList.Count < 3)
		{
			currentUnlockedList.Clear();
			foreach (ProtoDynamicQuestTaskSource taskSource in _generalTaskPool)
			{
				ProtoDynamicQuestTask taskData = PelneVexDatabase.GetDataByTypeAndId<ProtoDynamicQuestTask>(taskSource.taskId);
				if (IsTaskEligible(taskData, false))
				{
					currentUnlockedList.Add(taskSource);
				}
			}
		}

		return currentUnlockedList;
	}

	private static ProtoDynamicQuestTaskSource GetSourceForTask(ProtoDynamicQuestSeries seriesData, ProtoDynamicQuestTask taskData)
	{
		return new ProtoDynamicQuestTaskSource()
		{
			taskId = taskData.id,
			weight = seriesData.defaultTaskWeight
		};
	}

	private bool IsTaskEligible(ProtoDynamicQuestTask taskData, bool checkHistory = true)
	{
		bool canCreateItem = DynamicQuestHelpers.IsTaskUnlocked(taskData);
		// Item tasks also require the item to be recursively creatable. If the item is not in the
		// database, only the unlock check applies.
		if (taskData.paramLocClass == ParamLocClass.ProtoInventoryItem)
		{
			ProtoInventoryItem itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(taskData.param);
			if (itemData != null)
			{
				canCreateItem = canCreateItem && itemData.CanCreateRecursive();
			}
		}

		// When checkHistory is false, the history lookup is skipped entirely.
		bool recentlySeen = checkHistory && HasTaskBeenSeenRecently(taskData);
		bool passesFilter = taskData.filterExpression.EvaluateOrDefault(true);

		return canCreateItem && !recentlySeen && passesFilter;
	}

	/// <summary>
	/// Scans the tasks of the last _numRecentTasks logged quests and matches on dynamicTaskId.
	/// </summary>
	private bool HasTaskBeenSeenRecently(ProtoDynamicQuestTask taskData)
	{
		List<KeyValuePair<long, ProtoQuest>> questHistory = _dynamicQuestHistory.GetRecentHistory(_numRecentTasks);
		for (int i = 0; i < questHistory.Count; i++)
		{
			ProtoQuest quest = questHistory[i].Value;
			foreach (ProtoQuestTask task in quest.tasks)
			{
				if (task.dynamicTaskId == taskData.id)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Matches the quest id against the last _numRecentQuests logged quests.
	/// </summary>
	public bool HasQuestBeenSeenRecently(string id)
	{
		List<KeyValuePair<long, ProtoQuest>> questHistory = _dynamicQuestHistory.GetRecentHistory(_numRecentQuests);
		for (int i = 0; i < questHistory.Count; i++)
		{
			ProtoQuest quest = questHistory[i].Value;
			if (quest.id == id)
			{
				return true;
			}
		}

		return false;
	}

	public void ConfirmQuest(ProtoQuest quest, bool updateNotif)
	{
		_currentQuestList.Add(quest);

		if (updateNotif)
		{
			// The next "new quest" notification is timed to this quest's expiry.
			_nextNotifTimestamp = quest.expires();
			TryScheduleNotif();
		}
	}

	public void RetireQuest(ProtoQuest quest, bool isLose = false, bool shouldLog = true)
	{
		// Every retired quest is logged to history, whether won, lost or expired, so it affects
		// the recent-quest and recent-task filters.
		_currentQuestList.Remove(quest);
		_dynamicQuestHistory.LogObjectForNow(quest);

		if (isLose)
		{
			if (shouldLog)
			{
				LogLose(quest);
			}
		}
		else if (!quest.expired() && !quest.ShouldTrackAfterComplete())
		{
			// The stored value is the quest's expiry, so the slot stays taken until the quest's
			// own end time passes, even though the quest was finished early.
			_completedQuestsInCooldown.Add(quest.id, quest.expires());
		}
	}

	public void LogQuestComplete(ProtoQuest quest)
	{
		_nextNotifTimestamp = quest.expires();
		TryScheduleNotif();

		LogWin(quest);
	}

	/// <summary>
	/// A win raises the win streak by one (4 becomes 5), lifts the longest-streak flag to at least
	/// that count, and resets the lose streak. The longest-streak flag is only touched when a
	/// win-streak flag is configured.
	/// </summary>
	private void LogWin(ProtoQuest quest)
	{
		if (!string.IsNullOrEmpty(_seriesData.winStreakFlagName))
		{
			int winStreakCount = InventoryHelper.GetFlag(_seriesData.winStreakFlagName);
			InventoryHelper.SetFlag(_seriesData.winStreakFlagName, winStreakCount + 1);

			if (!string.IsNullOrEmpty(_seriesData.longestWinStreakFlagName))
			{
				InventoryHelper.HighWaterFlag(_seriesData.longestWinStreakFlagName, winStreakCount + 1);
			}
		}
		if (!string.IsNullOrEmpty(_seriesData.loseStreakFlagName))
		{
			InventoryHelper.SetFlag(_seriesData.loseStreakFlagName, 0);
		}

		if (StatManager.Instance != null)
		{
			foreach (KeyValuePair<string, int> reward in quest.lastGrantedRewards)
			{
				// One stat event is sent per granted reward, carrying the seconds left until the
				// quest expires.
				StatManager.Instance.TrackCount("game_actions", "daily_quest", "daily_complete_reward", reward.Key, reward.Value.ToString(), (quest.expires() - SVTime.CurrentUnix()).ToString(), 1);
			}
		}
	}

	/// <summary>
	/// A loss raises the lose streak and resets the win streak. The stat event is sent only for
	/// dynamic quests.
	/// </summary>
	private void LogLose(ProtoQuest quest)
	{
		if (!string.IsNullOrEmpty(_seriesData.loseStreakFlagName))
		{
			int loseStreakCount = InventoryHelper.GetFlag(_seriesData.loseStreakFlagName);
			InventoryHelper.SetFlag(_seriesData.loseStreakFlagName, loseStreakCount + 1);
		}
		if (!string.IsNullOrEmpty(_seriesData.winStreakFlagName))
		{
			InventoryHelper.SetFlag(_seriesData.winStreakFlagName, 0);
		}

		if (StatManager.Instance != null && quest.isDynamic)
		{
			string[] tasks = new string[quest.tasks.Length];
			string[] progressions = new string[quest.tasks.Length];

			for (int i = 0; i < quest.tasks.Length; i++)
			{
				tasks[i] = quest.tasks[i].dynamicTaskId;
				// For example, a runtimeProgress of 3 with an amount of 4 is recorded as 75.
				progressions[i] = ((float)quest.tasks[i].runtimeProgress / (float)quest.tasks[i].amount * 100).ToString(); // number completed (in percentage)
			}

			// Task ids and their percentages are joined in the same order, so the two lists line
			// up entry by entry.
			StatManager.Instance.TrackCount("game_actions", "daily_quest", "daily_incomplete", string.Join(";", tasks), quest.id, string.Join(";", progressions), 1);
		}
	}

	public bool NeedsToUpdateAlmostNotif()
	{
		// XOR is true whenever the scheduled state differs from the wanted state. For example, a
		// reminder that is scheduled while the first quest is already Complete triggers a
		// reschedule, which removes it.
		return _hasScheduledAlmostNotif ^ ShouldScheduleAlmostDoneNotif();
	}
	private bool ShouldScheduleAlmostDoneNotif()
	{
		// Only the first current quest is checked, and its reminder time must still lie in the
		// future.
		return _currentQuestList != null && _currentQuestList.Count > 0 && _currentQuestList[0].runtimeState != ProtoQuestState.Complete && !string.IsNullOrEmpty(_seriesData.almostDoneNotifLocKey) && _nextNotifTimestamp - _seriesData.almostDoneNotifSeconds > SVTime.CurrentUnix();
	}
	public void TryScheduleNotif()
	{
		// Both notifications are removed first, so each call rebuilds them from the current state.
		TryUnscheduleNotif();

		// The "new quest" notification fires at _nextNotifTimestamp and is only set while that
		// time is still ahead.
		if (!string.IsNullOrEmpty(_seriesData.notifLocKey) && _nextNotifTimestamp > SVTime.CurrentUnix())
		{
			string notifText = ZLoc.T2("App", _seriesData.notifLocKey, "farmName", ZLoc.TN(SocialManager.Instance.FarmName, Legacy.Wellezo.Dravalin.WellezoMiSocial.Gender));
			LocalNotif notif = new LocalNotif(Id + "_new", 4, notifText, _nextNotifTimestamp, "reminder_feature", "daily_quest");
			LocalNotificationManager.Instance.SetLocalNotification(notif);
		}

		if (ShouldScheduleAlmostDoneNotif())
		{
			string notifText = ZLoc.T2("App", _seriesData.almostDoneNotifLocKey, "farmName", ZLoc.TN(SocialManager.Instance.FarmName, Legacy.Wellezo.Dravalin.WellezoMiSocial.Gender));
			// The reminder fires almostDoneNotifSeconds before _nextNotifTimestamp. For example,
			// 10000 minus 3600 gives 6400.
			LocalNotif notif = new LocalNotif(Id + "_expiring", 4, notifText, _nextNotifTimestamp - _seriesData.almostDoneNotifSeconds, "timer_expiring", "daily_quest");
			LocalNotificationManager.Instance.SetLocalNotification(notif);

			_hasScheduledAlmostNotif = true;
		}
	}

	private void TryUnscheduleNotif()
	{
		LocalNotificationManager.Instance.RemoveLocalNotification(Id + "_new");
		LocalNotificationManager.Instance.RemoveLocalNotification(Id + "_expiring");
		// This flag is cleared together with removing the notifications, so
		// NeedsToUpdateAlmostNotif compares against what is actually scheduled.
		_hasScheduledAlmostNotif = false;
	}

	// Returns an Active quest if there is one, otherwise an Idle (non-active) quest. Returns null if no quests.
	public ProtoQuest GetActiveOrIdleQuestFromSeries()
	{
		if (_currentQuestList != null && _currentQuestList.Count > 0)
		{
			foreach (ProtoQuest activeQuest in _currentQuestList)
			{
				if ((activeQuest.runtimeState == ProtoQuestState.Active) || (activeQuest.runtimeState == ProtoQuestState.Idle))
				{
					return activeQuest;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// This delegate and the next one are handed to the history, which uses them to convert quests
	/// to and from blob form.
	/// </summary>
	private BlobSaveDictionary GetBlobDataForQuest(ProtoQuest quest)
	{
		return quest.GetQuestBlobData();
	}

	private ProtoQuest GetQuestFromBlobData(Dictionary<string, object> blobData)
	{
		ProtoQuest quest = new ProtoQuest();
		quest.RestoreQuestFromBlob(blobData);
		return quest;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary seriesSaveData = new BlobSaveDictionary();

		// The history and cooldown keys are left out when empty, but the notification time is
		// always written.
		if (_dynamicQuestHistory.Count > 0)
		{
			seriesSaveData.Add(QUEST_HISTORY_BLOB_KEY, _dynamicQuestHistory.GetBlobSaveList());
		}
		if (_completedQuestsInCooldown.Count > 0)
		{
			seriesSaveData.Add(COOLDOWNS_BLOB_KEY, new BlobSaveDictionary(_completedQuestsInCooldown.GetEnumerator(), false));
		}
		seriesSaveData.Add(NOTIF_BLOB_KEY, _nextNotifTimestamp);

		return seriesSaveData;
	}

	public void RestoreFromBlobData(Dictionary<string, object> blobData)
	{
		List<Dictionary<string, object>> questHistory = blobData.GetList<Dictionary<string, object>>(QUEST_HISTORY_BLOB_KEY);
		if (questHistory != null && questHistory.Count > 0)
		{
			_dynamicQuestHistory.RestoreFromData(questHistory);
		}

		// Restored cooldowns are added into the existing map, so restoring should happen on a
		// fresh series.
		Dictionary<string, object> cooldowns = blobData.GetDictionary<string, object>(COOLDOWNS_BLOB_KEY);
		if (cooldowns != null)
		{
			foreach (KeyValuePair<string, object> kvp in cooldowns)
			{
				_completedQuestsInCooldown.Add(kvp.Key, (long)kvp.Value);
			}
		}

		// If the key is missing, the time defaults to 0, so no "new quest" notification is
		// scheduled until a quest sets a time.
		_nextNotifTimestamp = blobData.GetOrDefault(NOTIF_BLOB_KEY, (long)0);
	}


	/// <summary>
	/// This list holds the quests added by ConfirmQuest and not yet retired. Notification logic
	/// looks only at its first entry.
	/// </summary>
	private List<ProtoQuest> _currentQuestList = new List<ProtoQuest>();

	// Data
	private ProtoDynamicQuestSeries					_seriesData;
	private List<ProtoDynamicQuestTaskSource>		_generalTaskPool = new List<ProtoDynamicQuestTaskSource>();

	// Persistence/History
	private PersistedObjectHistory<ProtoQuest>		_dynamicQuestHistory;
	/// <summary>
	/// Maps a quest id to the expiry time stored from quest.expires(), kept as objects and cast
	/// back to long when read.
	/// </summary>
	private SODictionary<long>						_completedQuestsInCooldown = new SODictionary<long>();
	
	private long	_nextNotifTimestamp;
	private int		_numRecentQuests;
	private int		_numRecentTasks;
	/// <summary>
	/// Records whether the expiring reminder is currently scheduled, for comparison in
	/// NeedsToUpdateAlmostNotif.
	/// </summary>
	private bool	_hasScheduledAlmostNotif;

	// Data/Logging keys
	private const string QUEST_HISTORY_BLOB_KEY = "qh";
	private const string COOLDOWNS_BLOB_KEY = "cd";
	private const string NOTIF_BLOB_KEY = "t";
}
