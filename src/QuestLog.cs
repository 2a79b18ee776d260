/*
 * Runs the quest log dialog: it lists visible quests as cells in a snapped scrolling grid and
 * keeps the selection in a static field across openings. Start hides the HUD, spawns a vignette,
 * subscribes to snap and quest-visibility notifications and starts the Populate coroutine.
 * Populate builds the cells, marks quests as opened and raises OnQuestLogOpen. GetQuestsToShow
 * sets the order and the default selection. A visibility change rebuilds the list through
 * Repopulate, and waits if population is still running. Tapping a cell hides the log and opens
 * that quest's dialog with OnRestore as the return callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug=UnityEngine.Debug;
using Legacy.Wellezo.Dravalin.ZLocalization;


public class QuestLog : MonoBehaviour {
	
	public UIScrollView draggablePanel;
	public UIGrid itemGrid;
	public UILabel SelectedQuestNameLabel;
	public GameObject CellPrefab;
	
	public SVSnappedPanel snappedPanel;
	/// <summary>
	/// Static flag read by OnRestore. cell_Click clears it, so the log reappears only if it is true
	/// when the quest dialog returns.
	/// </summary>
	[HideInInspector] public static bool goBack;
	public UILabel calloutLabel;

	public static bool isOpen = false;

	SVQuestManager questManager;
	/// <summary>
	/// Static, so the selection survives closing the log. SetLastSelectedQuest lets other code
	/// preset it before the log opens.
	/// </summary>
	static ProtoQuest lastSelectedQuest;
	QuestLogCell oldSelectedCell;

	public GameObject VignettePrefab;
	GameObject _vignette;
	/// <summary>
	/// True while Populate runs. The QuestVisible handler checks it so that a rebuild never
	/// overlaps the first build.
	/// </summary>
	bool _isPopulating;
	/// <summary>
	/// Filled only by Populate, so only quests listed at the first build get their "newQuest" alert
	/// changed to "newQuestButSeen".
	/// </summary>
	List<string> _firstSeenQuestIds;
	List<QuestLogCell> _questCells = new List<QuestLogCell>();
	/// <summary>
	/// Records the ids of quests snapped to during this opening. It is cleared in OnDialogClosing.
	/// </summary>
	Dictionary<string, bool> _seenQuestsKVP = new Dictionary<string, bool>();
		
	public delegate void QuestLogOpenHandler(string defaultQuestId);
	public static event QuestLogOpenHandler OnQuestLogOpen;
	public static void RaiseQuestLogOpen(string defaultQuestId)
	{
		if (OnQuestLogOpen != null)
		{
			OnQuestLogOpen(defaultQuestId);
		}
	}
	
	public delegate void QuestOpenHandler(string questId);
	public static event QuestOpenHandler OnQuestOpen;
	public static void RaiseQuestOpen(string questId)
	{
		if (OnQuestOpen != null)
		{
			OnQuestOpen(questId);
		}
	}

	public static void SetLastSelectedQuest(ProtoQuest quest)
	{
		lastSelectedQuest = quest;
	}

	void Awake()
	{
		// Set in Awake so that the flags are already in place before Start and before the open
		// animation would begin.
		GetComponent<SVDialog>().AnimateOnOpen = true;
		GetComponent<SVDialog>().AnimateOnClose = true;
		isOpen = true;
	}

	void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);
		HUDTween.MomentarilyPreventOtherTweens = true;
		SelectedQuestNameLabel.text = string.Empty;
		TormeVexNotifications.PanelSnapped += SnapCallback;
		TormeVexNotifications.QuestVisible += TormeVexNotifications_QuestVisible;

		if (VignettePrefab != null)
		{
			_vignette = Instantiate(VignettePrefab, Vector3.zero, Quaternion.identity) as GameObject;
			_vignette.transform.parent = transform;
			_vignette.transform.localPosition = Vector3.zero;
			_vignette.transform.localScale = Vector3.one;
			_vignette.GetComponent<Animation>().Play("Vignette_In");
		}

		GameProtoActions.ToggleHUD(false, null);
		questManager = SVQuestManager.Instance;
		StartCoroutine(Populate());
		// StartCoroutine runs Populate only up to its first yield, which comes before any work, so
		// this flag is true before Populate's body runs.
		_isPopulating = true;
		// Cell names carry a zero-padded index such as "QuestLogCell_07", so alphabetic order
		// matches insertion order while there are at most 100 cells.
		itemGrid.sorting = UIGrid.Sorting.Alphabetic;
	}

	void OnDestroy()
	{
		isOpen = false;
		HUDTween.MomentarilyPreventOtherTweens = false;
		HUDTween.RaiseReset(HUDTweenType.disperse);
		TormeVexNotifications.PanelSnapped -= SnapCallback;
		TormeVexNotifications.QuestVisible -= TormeVexNotifications_QuestVisible;

		if (_vignette != null)
		{
			_vignette.GetComponent<Animation>().Play("Vignette_Out");
		}

		GameProtoActions.ToggleHUD(true, null);
	}

	public IEnumerator Populate()
	{
		// Waits one frame before building.
		yield return null;

		List<ProtoQuest> quests = GetQuestsToShow(true);
		// The callout shows only when no quest is listed. The selected-name label shows otherwise.
		calloutLabel.gameObject.SetActive(quests.Count <= 0);
		SelectedQuestNameLabel.gameObject.SetActive(quests.Count > 0);

		string defaultQuestId = null;
		_firstSeenQuestIds = new List<string>();
		foreach (ProtoQuest quest in quests)
		{
			_firstSeenQuestIds.Add(quest.id);
			AddQuestCell(quest, quest == lastSelectedQuest);
			if (quest == lastSelectedQuest)
			{
				defaultQuestId = quest.id;
			}

			// On the first view after activation of a quest flagged resetTimerOnFirstSight, its
			// start time resets to now. Dynamic quests also report task ids and amounts joined by
			// ";", for example ids a and b with amounts 3 and 5 give "a;b" and "3;5".
			if (!quest.logOpenedSinceActivation && quest.resetTimerOnFirstSight)
			{
				quest.runtimeStartTime = SVTime.CurrentUnix();
				if (StatManager.Instance != null && quest.isDynamic)
				{
					string[] taskIds = new string[quest.tasks.Length];
					string[] taskAmounts = new string[quest.tasks.Length];
					for (int i = 0; i < quest.tasks.Length; i++)
					{
						taskIds[i] = quest.tasks[i].dynamicTaskId;
						taskAmounts[i] = quest.tasks[i].amount.ToString();
					}
					StatManager.Instance.TrackCount("game_actions", "daily_quest", "daily_start", string.Join(";", taskIds), quest.id, string.Join(";", taskAmounts), 1);
				}
			}
			// Set for every listed quest, so the timer reset above happens at most once per
			// activation.
			quest.logOpenedSinceActivation = true;
		}

		itemGrid.Reposition();
		draggablePanel.ResetPosition();
		RaiseQuestLogOpen(defaultQuestId);
		_isPopulating = false;
	}

	void Repopulate()
	{
		// Passing false keeps the user's current pick instead of jumping to the first complete
		// quest.
		List<ProtoQuest> quests = GetQuestsToShow(false);
		calloutLabel.gameObject.SetActive(quests.Count <= 0);
		SelectedQuestNameLabel.gameObject.SetActive(quests.Count > 0);

		// Stays 0 unless the selected quest is found. GetQuestsToShow puts lastSelectedQuest into
		// the result whenever the result is non-empty.
		int selectedIndex = 0;
		while (_questCells.Count > 0)
		{
			// Destroy is deferred to the end of the frame, so cells are detached first to keep
			// them out of the grid's Reposition. Clearing the list also restarts cell names at 00.
			_questCells[0].transform.parent = null;
			Destroy(_questCells[0].gameObject);
			_questCells.RemoveAt(0);
		}

		string defaultQuestId = null;
		for (int i = 0; i < quests.Count; i++)
		{
			ProtoQuest quest = quests[i];
			AddQuestCell(quest, quest == lastSelectedQuest);
			if (quest == lastSelectedQuest)
			{
				defaultQuestId = quest.id;
				SelectedQuestNameLabel.text = quest.GetQuestName();
				selectedIndex = i;
			}
		}

		itemGrid.Reposition();
		draggablePanel.ResetPosition();

		// With an empty list, 0 < 0 fails and no item gets snapped.
		if (_questCells != null && selectedIndex < _questCells.Count)
		{
			Transform selectedTransform = _questCells[selectedIndex].transform;
			if (selectedTransform != snappedPanel.SelectedItem)
			{
				snappedPanel.SelectedItem = selectedTransform;
			}
		}

		RaiseQuestLogOpen(defaultQuestId);
	}

	/// <summary>
	/// Order: priority quests (logPriority &gt; 0) by descending priority come before the others,
	/// and all complete quests come before in-progress ones. For example P5 complete, P2 in
	/// progress, X complete and Y in progress give P5, X, P2, Y.
	/// </summary>
	List<ProtoQuest> GetQuestsToShow(bool selectFirstComplete = false)
	{
		List<ProtoQuest> visibleQuests = questManager.GetVisibleQuests();
		List<ProtoQuest> result = new List<ProtoQuest>();
		ProtoQuest firstComplete = null;
		ProtoQuest firstNew = null;
		bool lastSelectedVisible = false;

		List<KeyValuePair<int, ProtoQuest>> priorityQuests = new List<KeyValuePair<int, ProtoQuest>>();
		List<ProtoQuest> otherQuests = new List<ProtoQuest>();
		for (int i = 0; i < visibleQuests.Count; i++)
		{
			ProtoQuest quest = visibleQuests[i];
			if (quest.logPriority > 0)
				priorityQuests.Add(new KeyValuePair<int, ProtoQuest>(quest.logPriority, quest));
			else
				otherQuests.Add(quest);

			if (quest == lastSelectedQuest)
				lastSelectedVisible = true;
		}

		// Sorts in descending order. List.Sort is not stable, so quests with equal priority may
		// swap places.
		priorityQuests.Sort((a, b) => b.Key.CompareTo(a.Key));

		// completed quests first
		foreach (KeyValuePair<int, ProtoQuest> pair in priorityQuests)
		{
			if (SVQuestManager.Instance.CheckQuest(pair.Value))
			{
				result.Add(pair.Value);
				if (firstComplete == null)
					firstComplete = pair.Value;
			}
		}
		foreach (ProtoQuest quest in otherQuests)
		{
			if (SVQuestManager.Instance.CheckQuest(quest))
			{
				result.Add(quest);
				if (firstComplete == null)
					firstComplete = quest;
			}
		}

		// then the ones still in progress
		foreach (KeyValuePair<int, ProtoQuest> pair in priorityQuests)
		{
			if (!SVQuestManager.Instance.CheckQuest(pair.Value))
			{
				result.Add(pair.Value);
				// Only in-progress quests that still carry a "newQuest" alert can become firstNew.
				if (firstNew == null && SVAlertManager.Instance.AlertExistsForIdAndCategory(pair.Value.id, "newQuest"))
					firstNew = pair.Value;
			}
		}
		foreach (ProtoQuest quest in otherQuests)
		{
			if (!SVQuestManager.Instance.CheckQuest(quest))
			{
				result.Add(quest);
				if (firstNew == null && SVAlertManager.Instance.AlertExistsForIdAndCategory(quest.id, "newQuest"))
					firstNew = quest;
			}
		}

		// Only on the first build, the selection is overridden by the first complete quest, or
		// else by the first new one.
		if (selectFirstComplete)
		{
			if (firstComplete != null)
				lastSelectedQuest = firstComplete;
			else if (firstNew != null)
				lastSelectedQuest = firstNew;
			if (firstComplete != null || firstNew != null)
				lastSelectedVisible = true;
		}

		// Fallback when nothing visible is selected: take the first listed quest that is not
		// counting down to expire. If every quest is counting down, the loop ends on the last one.
		// For example, [A counting down, B] selects B.
		if (lastSelectedQuest == null || !lastSelectedVisible)
		{
			if (result.Count > 0)
			{
				for (int i = 0; i < result.Count; i++)
				{
					lastSelectedQuest = result[i];
					if (!lastSelectedQuest.IsCountingDownToExpire())
						break;
				}
			}
		}

		return result;
	}

	void AddQuestCell(ProtoQuest quest, bool selected = false)
	{
		GameObject prefab = CellPrefab;
		if (!string.IsNullOrEmpty(quest.questLogCellPrefab))
		{
			prefab = SVAssetManager.Load<GameObject>(quest.questLogCellPrefab);
		}

		QuestLogCell cell = NGUITools.AddChild(itemGrid.gameObject, prefab).GetComponent<QuestLogCell>();
		cell.gameObject.name = "QuestLogCell_" + _questCells.Count.ToString("D2");
		cell.SetQuest(quest);
		cell.Click += cell_Click;
		_questCells.Add(cell);
		// Short 0.05s tween for the initial highlight. Snapping uses 0.25s.
		cell.SetSelectedEffects(selected, 0.05f);
		if (selected)
		{
			snappedPanel.SelectedItem = cell.transform;
		}
	}

	void UpdateQuestCell(QuestLogCell cell, ProtoQuest quest, bool selected = false)
	{
		cell.UpdateQuest(quest);
		cell.SetSelectedEffects(selected, 0.05f);
		if (selected)
		{
			snappedPanel.SelectedItem = cell.transform;
		}
	}

	void SnapCallback(GameObject panel, GameObject gameObject)
	{
		if (panel == snappedPanel.Panel)
		{
			QuestLogCell selectedCell = snappedPanel.SelectedItem != null ? snappedPanel.SelectedItem.GetComponent<QuestLogCell>() : null;
			// The snap notification can repeat for the same item. Comparing with the previous cell
			// avoids replaying the tweens.
			if (oldSelectedCell == selectedCell)
				return;

			if (oldSelectedCell)
			{
				oldSelectedCell.SetSelectedEffects(false, 0.25f);
			}

			if (selectedCell)
			{
				selectedCell.SetSelectedEffects(true, 0.25f);
				// Updates the static selection so that Repopulate and later openings keep it.
				lastSelectedQuest = selectedCell.Quest;
				SelectedQuestNameLabel.text = selectedCell.Quest.GetQuestName();
				if (!_seenQuestsKVP.ContainsKey(lastSelectedQuest.id))
				{
					_seenQuestsKVP.Add(lastSelectedQuest.id, true);
				}
			}

			oldSelectedCell = selectedCell;
		}
	}

	void TormeVexNotifications_QuestVisible(string questId, bool visible)
	{
		if (!_isPopulating)
		{
			Repopulate();
		}
		else
		{
			// Each notification during population queues its own Repopulate, and each runs once
			// population ends.
			StartCoroutine(CallAfterPopulate(Repopulate));
		}
	}

	IEnumerator CallAfterPopulate(Action callback)
	{
		if (callback != null)
		{
			while (_isPopulating)
			{
				yield return null;
			}

			if (callback != null)
			{
				callback();
			}
		}
	}

	void SetTapOutside(bool enabled)
	{
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog == null)
			return;

		GameObject scrim = dialog.dialogScrim;
		if (scrim == null)
			return;

		SVDismissDialogOnTap dismiss = scrim.GetComponent<SVDismissDialogOnTap>();
		if (dismiss != null)
		{
			// A null Dialog stops a tap on the scrim from dismissing the log while a quest dialog
			// is open.
			dismiss.Dialog = enabled ? gameObject : null;
		}
	}

	void OnDialogClosing()
	{
		// Click handlers are removed from every cell still under the grid, and the first-seen
		// alerts are converted.
		QuestLogCell[] cells = itemGrid.gameObject.GetComponentsInChildren<QuestLogCell>();
		foreach (QuestLogCell cell in cells)
		{
			cell.Click -= cell_Click;
		}

		updateFirstSeenQuestIds();
		_seenQuestsKVP.Clear();
	}

	void updateFirstSeenQuestIds()
	{
		foreach (string questId in _firstSeenQuestIds)
		{
			// Only quests still flagged "newQuest" are changed, so calling this again is harmless.
			if (SVAlertManager.Instance.AlertExistsForIdAndCategory(questId, "newQuest"))
			{
				SVAlertManager.RemoveAlertById(questId);
				SVAlertManager.AddAlert(questId, "newQuestButSeen");
			}
		}
	}

	void cell_Click(QuestLogCell sender)
	{
		if (snappedPanel != null && gameObject.activeSelf)
		{
			if (snappedPanel.SelectedItem != sender.transform)
			{
				snappedPanel.SelectedItem = sender.transform;
			}

			// Tapping an expired quest removes it instead of opening its dialog.
			if (sender.Quest.expired())
			{
				SVQuestManager.Instance.RemoveExpiredQuest(sender.Quest);
				return;
			}

			SetTapOutside(false);
			// Only deactivated, not destroyed, so OnRestore can show the log again.
			gameObject.SetActive(false);
			goBack = false;

			SVDialog dialog = GetComponent<SVDialog>();
			if (dialog != null)
			{
				dialog.dialogScrim.SetActive(false);
			}

			lastSelectedQuest = sender.Quest;
			RaiseQuestOpen(sender.Quest.id);
			questManager.ShowDialog(sender.Quest, OnRestore, false);
			// The alerts are converted as soon as a quest opens, not only when the log closes.
			updateFirstSeenQuestIds();
		}
	}

	public void OnRestore()
	{
		// Unity's overloaded == makes a destroyed component compare equal to null, so a late
		// callback does nothing.
		if (this == null || gameObject == null)
			return;

		if (goBack)
		{
			gameObject.SetActive(true);
			SetTapOutside(true);

			SVDialog dialog = GetComponent<SVDialog>();
			if (dialog != null)
			{
				dialog.dialogScrim.SetActive(true);
			}

			Repopulate();
		}
		else
		{
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}
}
