using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the quests: starts those whose requirements hold, advances their tasks, completes them and
/// grants their rewards, and keeps their state in the user blob. Quests come from the game data
/// (ProtoQuest) and from dynamic quests added at run time; the state lives on each ProtoQuest
/// (runtimeState, runtimeStartTime and each task's runtimeProgress).
/// </summary>
public sealed class SVQuestManager : MonoBehaviour, IUserBlobCallbacks2
{
	const string kQuestsKey = "quests";
	const string kDynamicKey = "dynamic";
	const string kStateKey = "state";
	const string kStartKey = "start";
	const string kVisibleKey = "visible";
	const string kProgressKey = "progress";
	const string kLogOpenedKey = "logOpened";

	public delegate void RewardGrantHandler(ProtoQuest quest, ProtoQuestReward[] rewards);
	public delegate int HistoryCallback(string subtype, string param);

	public static SVQuestManager Instance { get; private set; }

	/// <summary>
	/// Raised when a completed quest's rewards are granted.
	/// </summary>
	public static event RewardGrantHandler RewardGrant;

	/// <summary>
	/// Set to run the game without its first-time tutorial quests.
	/// </summary>
	public static bool IsFTUEDisabled { get; set; }

	static readonly List<ProtoQuest> _ftueQuests = new List<ProtoQuest>();

	/// <summary>
	/// The first-time tutorial quests.
	/// </summary>
	public static List<ProtoQuest> FtueQuests
	{
		get { return _ftueQuests; }
	}

	readonly Dictionary<string, ProtoQuest> _quests = new Dictionary<string, ProtoQuest>();
	readonly Dictionary<string, ProtoQuest> _dynamicQuests = new Dictionary<string, ProtoQuest>();
	readonly Dictionary<string, SVQuestEventType> _questEvents = new Dictionary<string, SVQuestEventType>();
	readonly Dictionary<QuestTaskType, HistoryCallback> _historyCallbacks = new Dictionary<QuestTaskType, HistoryCallback>();

	public void Awake()
	{
		Instance = this;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		TormeVexNotifications.GameDidLoad += OnGameDidLoad;
		TormeVexNotifications.QuestEvent += OnQuestEvent;
	}

	void OnDestroy()
	{
		TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
		TormeVexNotifications.QuestEvent -= OnQuestEvent;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void OnGameDidLoad()
	{
		TormeVexNotifications.RaiseQuestHooks();
		// A quest the save restores running runs its start actions again, so its scripted flow (the
		// tutorial, whose forced flow the load enters) goes on.
		foreach (ProtoQuest quest in AllQuests())
		{
			if (quest.runtimeState == ProtoQuestState.Active && quest.onStartActionSequence == null && (!quest.isFTUE || !IsFTUEDisabled)
				&& quest.onStartActions != null && quest.onStartActions.Length > 0)
			{
				quest.onStartActionSequence = SVActionManager.Instance.StartSequence(quest.onStartActions);
			}
		}
		ProcessAllQuests();
	}

	/// <summary>
	/// The completion dialog of a quest whose tasks are done but that does not complete by itself
	/// raises COMPLETE once the player collects: the quest completes then and grants its rewards.
	/// </summary>
	void OnQuestEvent(string questId, SVQuestEventType eventType)
	{
		ProtoQuest quest = eventType == SVQuestEventType.COMPLETE ? GetQuest(questId) : null;
		if (quest != null && quest.runtimeState == ProtoQuestState.Active && quest.AreTasksComplete())
		{
			CompleteQuest(quest, false);
		}
	}

	void LoadQuests()
	{
		if (_quests.Count > 0)
		{
			return;
		}
		Dictionary<string, ProtoQuest> quests = PelneVexDatabase.GetDataByType<ProtoQuest>();
		if (quests == null)
		{
			return;
		}
		_ftueQuests.Clear();
		foreach (KeyValuePair<string, ProtoQuest> pair in quests)
		{
			_quests[pair.Key] = pair.Value;
			if (pair.Value.isFTUE)
			{
				_ftueQuests.Add(pair.Value);
			}
		}
	}

	IEnumerable<ProtoQuest> AllQuests()
	{
		LoadQuests();
		foreach (ProtoQuest quest in _quests.Values)
		{
			yield return quest;
		}
		foreach (ProtoQuest quest in _dynamicQuests.Values)
		{
			yield return quest;
		}
	}

	#region Queries

	public ProtoQuest GetQuest(string questId)
	{
		if (string.IsNullOrEmpty(questId))
		{
			return null;
		}
		LoadQuests();
		ProtoQuest quest;
		if (_dynamicQuests.TryGetValue(questId, out quest) || _quests.TryGetValue(questId, out quest))
		{
			return quest;
		}
		return null;
	}

	public ProtoQuestState GetState(string questId)
	{
		ProtoQuest quest = GetQuest(questId);
		return quest == null ? ProtoQuestState.Idle : quest.runtimeState;
	}

	public static bool isQuestCompleted(string questId)
	{
		return Instance != null && Instance.GetState(questId) == ProtoQuestState.Complete;
	}

	public static bool isQuestActive(string questId)
	{
		return Instance != null && Instance.GetState(questId) == ProtoQuestState.Active;
	}

	/// <summary>
	/// True once the quest has been started, whether it is still running or complete.
	/// </summary>
	public static bool isQuestStarted(string questId)
	{
		return Instance != null && Instance.GetState(questId) != ProtoQuestState.Idle;
	}

	/// <summary>
	/// True while a first-time tutorial quest runs.
	/// </summary>
	public static bool IsFTUEActive()
	{
		if (IsFTUEDisabled || Instance == null)
		{
			return false;
		}
		Instance.LoadQuests();
		foreach (ProtoQuest quest in _ftueQuests)
		{
			if (quest.runtimeState == ProtoQuestState.Active)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The running quests the player can see, the log's own order (logPriority, highest first).
	/// </summary>
	public List<ProtoQuest> GetVisibleQuests()
	{
		List<ProtoQuest> visible = new List<ProtoQuest>();
		foreach (ProtoQuest quest in AllQuests())
		{
			bool tracked = quest.runtimeState == ProtoQuestState.Active || quest.IsCountingDownToExpire();
			if (tracked && quest.visible && quest.showInUI.EvaluateOrDefault(true))
			{
				visible.Add(quest);
			}
		}
		visible.Sort((a, b) => b.logPriority.CompareTo(a.logPriority));
		return visible;
	}

	/// <summary>
	/// The last event of each quest that has had one.
	/// </summary>
	public Dictionary<string, SVQuestEventType> GetQuestEvents()
	{
		return _questEvents;
	}

	/// <summary>
	/// The tasks of the running quests that the given kind of action advances.
	/// </summary>
	public List<ProtoQuestTask> GetTasksByNotificationType(QuestTaskType type)
	{
		List<ProtoQuestTask> tasks = new List<ProtoQuestTask>();
		foreach (ProtoQuest quest in AllQuests())
		{
			if (quest.runtimeState != ProtoQuestState.Active || quest.tasks == null)
			{
				continue;
			}
			foreach (ProtoQuestTask task in quest.tasks)
			{
				if (task.type == type && task.runtimeProgress < task.amount)
				{
					tasks.Add(task);
				}
			}
		}
		return tasks;
	}

	public bool CheckTask(ProtoQuestTask task)
	{
		return task.runtimeProgress >= task.amount;
	}

	/// <summary>
	/// The share of the quest's task amounts done, from 0 to 1.
	/// </summary>
	public float GetProgress(string questId)
	{
		ProtoQuest quest = GetQuest(questId);
		if (quest == null || quest.tasks == null)
		{
			return 0f;
		}
		int total = 0;
		int done = 0;
		foreach (ProtoQuestTask task in quest.tasks)
		{
			total += task.amount;
			done += Mathf.Min(task.runtimeProgress, task.amount);
		}
		return total <= 0 ? 1f : (float)done / total;
	}

	/// <summary>
	/// The progress made on all of the quest's tasks together.
	/// </summary>
	public int GetTotalTaskProgress(string questId)
	{
		ProtoQuest quest = GetQuest(questId);
		int total = 0;
		if (quest != null && quest.tasks != null)
		{
			foreach (ProtoQuestTask task in quest.tasks)
			{
				total += task.runtimeProgress;
			}
		}
		return total;
	}

	/// <summary>
	/// The quest of the quest line with the lowest index.
	/// </summary>
	public ProtoQuest GetFirstQuestInQuestLine(string questLine)
	{
		ProtoQuest first = null;
		foreach (ProtoQuest quest in AllQuests())
		{
			if (quest.questLine == questLine && (first == null || quest.questLineIndex < first.questLineIndex))
			{
				first = quest;
			}
		}
		return first;
	}

	/// <summary>
	/// The quest after this one in its quest line, or null at its end.
	/// </summary>
	public ProtoQuest GetNextInQuestline(ProtoQuest quest)
	{
		if (quest == null || string.IsNullOrEmpty(quest.questLine))
		{
			return null;
		}
		foreach (ProtoQuest other in AllQuests())
		{
			if (other.questLine == quest.questLine && other.questLineIndex == quest.questLineIndex + 1)
			{
				return other;
			}
		}
		return null;
	}

	public void RegisterHistoryCallback(QuestTaskType type, HistoryCallback callback)
	{
		_historyCallbacks[type] = callback;
	}

	#endregion

	#region Running quests

	/// <summary>
	/// Starts every idle quest that starts by itself and whose requirements hold, then checks the
	/// running ones.
	/// </summary>
	public void ProcessAllQuests()
	{
		foreach (ProtoQuest quest in new List<ProtoQuest>(AllQuests()))
		{
			ProcessQuest(quest);
		}
	}

	public void ProcessQuest(string questId)
	{
		ProtoQuest quest = GetQuest(questId);
		if (quest != null)
		{
			ProcessQuest(quest);
		}
	}

	void ProcessQuest(ProtoQuest quest)
	{
		if (quest.runtimeState == ProtoQuestState.Idle)
		{
			// A quest spawned by another (the tutorial's next phase) starts once that one completes.
			if (quest.autoStart && (!quest.isFTUE || !IsFTUEDisabled) && quest.requirements.EvaluateOrDefault(true) && quest.timeValid()
				&& (string.IsNullOrEmpty(quest.spawnsFrom) || GetState(quest.spawnsFrom) == ProtoQuestState.Complete))
			{
				StartQuest(quest, quest.showIntroDialog);
			}
		}
		else if (quest.runtimeState == ProtoQuestState.Active)
		{
			if (quest.expired())
			{
				RaiseQuestEvent(quest, SVQuestEventType.EXPIRED);
				if (quest.markCompleteOnExpire)
				{
					CompleteQuest(quest, false);
				}
			}
			else
			{
				CheckQuest(quest);
			}
		}
		else if (quest.IsCountingDownToExpire() && quest.expired())
		{
			// A completed quest shown until it expires leaves once it has.
			RemoveExpiredQuest(quest);
		}
	}

	/// <summary>
	/// Starts an idle quest: its tasks start from nothing, or from the history the game keeps for
	/// them, and its start actions run (the action manager runs them, from the farm's load on). The
	/// intro dialog opens when asked for.
	/// </summary>
	public void StartQuest(ProtoQuest quest, bool showIntro = true)
	{
		if (quest == null || quest.runtimeState != ProtoQuestState.Idle)
		{
			return;
		}
		quest.runtimeState = ProtoQuestState.Active;
		quest.runtimeStartTime = SVTime.CurrentUnix();
		quest.visibleTime = quest.runtimeStartTime;
		quest.logOpenedSinceActivation = false;
		if (quest.tasks != null)
		{
			foreach (ProtoQuestTask task in quest.tasks)
			{
				task.runtimeProgress = 0;
				HistoryCallback history;
				if (task.history && _historyCallbacks.TryGetValue(task.type, out history))
				{
					task.runtimeProgress = Mathf.Min(task.amount, history(task.subtype, task.param));
				}
			}
		}
		if (quest.onStartActions != null && quest.onStartActions.Length > 0)
		{
			quest.onStartActionSequence = SVActionManager.Instance.StartSequence(quest.onStartActions);
		}
		RaiseQuestEvent(quest, SVQuestEventType.ADDED);
		if (showIntro)
		{
			ShowDialog(quest, null, true);
		}
		SVGameManager.RequestSaveUserBlob();
		CheckQuest(quest);
	}

	/// <summary>
	/// Adds to a task's progress (capped at its amount); the quest completes when all its tasks are
	/// done and it completes by itself.
	/// </summary>
	public void AddProgress(ProtoQuestTask task, int amount = 1, bool save = true, bool showProgress = true)
	{
		if (task == null || amount <= 0)
		{
			return;
		}
		ProtoQuest quest = GetQuest(task.quest);
		if (quest != null && quest.runtimeState != ProtoQuestState.Active)
		{
			return;
		}
		task.runtimeProgress = Mathf.Min(task.amount, task.runtimeProgress + amount);
		if (quest != null)
		{
			RaiseQuestEvent(quest, SVQuestEventType.PROGRESS);
			CheckQuest(quest);
		}
		if (save)
		{
			SVGameManager.RequestSaveUserBlob();
		}
	}

	/// <summary>
	/// Finishes a task at once.
	/// </summary>
	public void FastFinish(ProtoQuestTask task)
	{
		if (task != null && task.runtimeProgress < task.amount)
		{
			AddProgress(task, task.amount - task.runtimeProgress);
		}
	}

	/// <summary>
	/// True when every task of the quest is done; a running quest that completes by itself is
	/// completed here.
	/// </summary>
	public bool CheckQuest(ProtoQuest quest)
	{
		if (quest == null)
		{
			return false;
		}
		bool done = quest.AreTasksComplete() || (quest.autoCompleteExpression != null && quest.autoCompleteExpression.EvaluateOrDefault(false));
		if (done && quest.runtimeState == ProtoQuestState.Active && (quest.autoComplete || quest.invisibleAutoComplete))
		{
			CompleteQuest(quest, !quest.invisibleAutoComplete);
		}
		return done;
	}

	/// <summary>
	/// Completes a quest: grants its rewards, runs its completion actions, tells the quest is
	/// complete (the dynamic quest series log it; a tutorial quest's end is told as well) and starts
	/// the quests it spawns. The completion dialog opens when asked for.
	/// </summary>
	public void CompleteQuest(ProtoQuest quest, bool showDialog)
	{
		if (quest == null || quest.runtimeState == ProtoQuestState.Complete)
		{
			return;
		}
		quest.runtimeState = ProtoQuestState.Complete;
		GrantRewards(quest);
		if (quest.onCompleteActions != null && quest.onCompleteActions.Length > 0)
		{
			quest.onCompleteActionSequence = SVActionManager.Instance.StartSequence(quest.onCompleteActions);
		}
		RaiseQuestEvent(quest, SVQuestEventType.COMPLETE);
		TormeVexNotifications.RaiseQuestCompleteEventHandler(quest.id);
		if (quest.isFTUE)
		{
			TormeVexNotifications.RaiseFTUEComplete(quest.id);
		}
		if (showDialog)
		{
			ShowDialog(quest, null, true);
		}
		foreach (ProtoQuest next in new List<ProtoQuest>(AllQuests()))
		{
			if (next.runtimeState == ProtoQuestState.Idle && next.spawnsFrom == quest.id)
			{
				ProcessQuest(next);
			}
		}
		SVGameManager.RequestSaveUserBlob();
	}

	public void CompleteQuestWithId(string questId, bool showDialog)
	{
		CompleteQuest(GetQuest(questId), showDialog);
	}

	/// <summary>
	/// Finishes the tasks of every running quest of the quest's line.
	/// </summary>
	public void CompleteTasksForQuestline(ProtoQuest quest)
	{
		if (quest == null)
		{
			return;
		}
		foreach (ProtoQuest other in new List<ProtoQuest>(AllQuests()))
		{
			if (other.questLine == quest.questLine && other.runtimeState == ProtoQuestState.Active && other.tasks != null)
			{
				foreach (ProtoQuestTask task in other.tasks)
				{
					FastFinish(task);
				}
			}
		}
	}

	void GrantRewards(ProtoQuest quest)
	{
		RewardGrantHandler handler = RewardGrant;
		if (handler != null)
		{
			handler(quest, quest.rewards ?? new ProtoQuestReward[0]);
		}
	}

	/// <summary>
	/// Puts the quest back to idle, its tasks at nothing.
	/// </summary>
	public void ResetQuest(ProtoQuest quest)
	{
		if (quest == null)
		{
			return;
		}
		quest.runtimeState = ProtoQuestState.Idle;
		quest.runtimeStartTime = 0;
		quest.visibleTime = 0;
		if (quest.tasks != null)
		{
			foreach (ProtoQuestTask task in quest.tasks)
			{
				task.runtimeProgress = 0;
			}
		}
		_questEvents.Remove(quest.id);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Resets every quest of the quest's line.
	/// </summary>
	public void ResetQuestLine(ProtoQuest quest)
	{
		if (quest == null)
		{
			return;
		}
		foreach (ProtoQuest other in new List<ProtoQuest>(AllQuests()))
		{
			if (other == quest || (!string.IsNullOrEmpty(quest.questLine) && other.questLine == quest.questLine))
			{
				ResetQuest(other);
			}
		}
	}

	/// <summary>
	/// Takes an expired quest out of the log: it ends as complete, without rewards.
	/// </summary>
	public void RemoveExpiredQuest(ProtoQuest quest)
	{
		if (quest == null)
		{
			return;
		}
		quest.runtimeState = ProtoQuestState.Complete;
		quest.runtimeStartTime = 0;
		quest.visibleTime = 0;
		RaiseQuestEvent(quest, SVQuestEventType.EXPIRED);
		SVGameManager.RequestSaveUserBlob();
	}

	public void AddDynamicQuest(ProtoQuest quest)
	{
		if (quest == null)
		{
			return;
		}
		quest.isDynamic = true;
		_dynamicQuests[quest.id] = quest;
		ProcessQuest(quest);
		SVGameManager.RequestSaveUserBlob();
	}

	public void RemoveDynamicQuest(ProtoQuest quest)
	{
		if (quest != null && _dynamicQuests.Remove(quest.id))
		{
			_questEvents.Remove(quest.id);
			SVGameManager.RequestSaveUserBlob();
		}
	}

	/// <summary>
	/// Opens the dialog that fits the quest's state (intro, progress, complete or expired; a quest
	/// whose tasks are done gets its completion dialog), now or queued behind the open dialogs.
	/// </summary>
	public void ShowDialog(ProtoQuest quest, Action onClose = null, bool isQueued = true)
	{
		if (quest == null || SVUIManager.Instance == null)
		{
			return;
		}
		SVQuestDialogType type;
		string path;
		if (quest.runtimeState == ProtoQuestState.Complete || (quest.runtimeState == ProtoQuestState.Active && quest.AreTasksComplete()))
		{
			type = quest.expired() ? SVQuestDialogType.EXPIRED : SVQuestDialogType.COMPLETE;
			path = type == SVQuestDialogType.EXPIRED ? quest.expiredDialog : quest.completeDialog;
			path = string.IsNullOrEmpty(path) ? SVQuestExtensions.DEFAULT_COMPLETE_DIALOG : path;
		}
		else if (quest.runtimeStartTime > 0 && quest.logOpenedSinceActivation)
		{
			type = quest.almostExpired() ? SVQuestDialogType.EXPIRING : SVQuestDialogType.ACTIVE;
			path = string.IsNullOrEmpty(quest.progressDialog) ? SVQuestExtensions.DEFAULT_PROGRESS_DIALOG : quest.progressDialog;
		}
		else
		{
			type = SVQuestDialogType.INTRO;
			path = string.IsNullOrEmpty(quest.introDialog) ? SVQuestExtensions.DEFAULT_INTRO_DIALOG : quest.introDialog;
		}
		quest.logOpenedSinceActivation = true;
		GameObject prefab = SVAssetManager.Load<GameObject>(path);
		SVDialog dialog = prefab == null ? null : prefab.GetComponent<SVDialog>();
		if (dialog == null)
		{
			Debug.LogWarning("SVQuestManager: no dialog at " + path + " for quest " + quest.id);
			return;
		}
		SVUIManager.Instance.QueueOrOpenDialog(dialog, isQueued, (opened, data) =>
		{
			SVQuestDialog questDialog = opened == null ? null : opened.GetComponent<SVQuestDialog>();
			if (questDialog != null)
			{
				questDialog.Setup(quest, type, onClose);
			}
		});
	}

	void RaiseQuestEvent(ProtoQuest quest, SVQuestEventType eventType)
	{
		_questEvents[quest.id] = eventType;
		TormeVexNotifications.RaiseQuestEvent(quest.id, eventType);
	}

	#endregion

	#region IUserBlobCallbacks2

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		BlobSaveDictionary quests = new BlobSaveDictionary();
		foreach (ProtoQuest quest in AllQuests())
		{
			if (quest.runtimeState == ProtoQuestState.Idle && quest.runtimeStartTime == 0)
			{
				continue;
			}
			BlobSaveDictionary state = new BlobSaveDictionary();
			state.Add(kStateKey, (int)quest.runtimeState);
			state.Add(kStartKey, quest.runtimeStartTime);
			state.Add(kVisibleKey, quest.visibleTime);
			state.Add(kLogOpenedKey, quest.logOpenedSinceActivation);
			BlobSaveList progress = new BlobSaveList();
			if (quest.tasks != null)
			{
				foreach (ProtoQuestTask task in quest.tasks)
				{
					progress.Add(task.runtimeProgress);
				}
			}
			state.Add(kProgressKey, progress);
			quests.Add(quest.id, state);
		}
		data.Add(kQuestsKey, quests);
		BlobSaveList dynamicQuests = new BlobSaveList();
		foreach (ProtoQuest quest in _dynamicQuests.Values)
		{
			dynamicQuests.Add(quest.GetQuestBlobData());
		}
		data.Add(kDynamicKey, dynamicQuests);
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		LoadQuests();
		List<object> dynamicQuests;
		if (membersAndValues.TryGetValueOfType<List<object>>(kDynamicKey, out dynamicQuests) && dynamicQuests != null)
		{
			foreach (object entry in dynamicQuests)
			{
				Dictionary<string, object> saved = entry as Dictionary<string, object>;
				if (saved != null)
				{
					ProtoQuest quest = new ProtoQuest();
					quest.RestoreQuestFromBlob(saved);
					quest.isDynamic = true;
					_dynamicQuests[quest.id] = quest;
				}
			}
		}
		Dictionary<string, object> quests;
		if (!membersAndValues.TryGetValueOfType<Dictionary<string, object>>(kQuestsKey, out quests) || quests == null)
		{
			return;
		}
		foreach (KeyValuePair<string, object> pair in quests)
		{
			ProtoQuest quest = GetQuest(pair.Key);
			Dictionary<string, object> state = pair.Value as Dictionary<string, object>;
			if (quest == null || state == null)
			{
				continue;
			}
			quest.runtimeState = (ProtoQuestState)state.GetOrDefault(kStateKey, 0);
			quest.runtimeStartTime = state.GetOrDefault(kStartKey, 0L);
			quest.visibleTime = state.GetOrDefault(kVisibleKey, 0L);
			quest.logOpenedSinceActivation = state.GetOrDefault(kLogOpenedKey, false);
			List<object> progress = state.GetOrDefault(kProgressKey, null as List<object>);
			if (progress != null && quest.tasks != null)
			{
				for (int i = 0; i < progress.Count && i < quest.tasks.Length; i++)
				{
					quest.tasks[i].runtimeProgress = Convert.ToInt32(progress[i]);
				}
			}
		}
	}

	#endregion
}
