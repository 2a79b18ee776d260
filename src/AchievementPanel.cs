/*
 * Lists achievements for one of three tabs, unlocked, locked or earned, in a streaming scroll
 * panel. On the first Update it applies any id passed to Select, picking that id's tab, then
 * builds the filtered list. PerformFetch serves slices of that list to the panel after a short
 * delay and shows an empty message, and PopulateCell hands each achievement to an AchievementCell.
 * Switching tabs rebuilds the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using StreamingScrollPanelListExtension;
using UnityEngine;

public class AchievementPanel : MonoBehaviour, ISVStreamingScrollPanel
{
	public GameObject AchievementCellPrefab;

	public GameObject DragPanel;

	public GameObject Grid;

	public UIScrollView DraggablePanel;

	public UIToggle earnedToggle;

	public UIToggle unlockedToggle;

	public UIToggle lockedToggle;

	public UILabel emptyLabel;

	public GameObject SpinnerPrefab;

	public GameObject SpinnerAnchor;

	private GameObject _spinner;

	private bool initialized;

	/// <summary>
	/// Set by Select and read on the first Update; cleared once a matching achievement's tab has
	/// been chosen.
	/// </summary>
	private string forcedId;

	private List<object> achievements = new List<object>(0);

	private IEnumerator CallLater(Action callback)
	{
		yield return null;
		if (callback != null)
		{
			callback();
		}
	}

	private void Start()
	{
		if (SpinnerPrefab)
		{
			_spinner = NGUITools.AddChild(SpinnerAnchor, SpinnerPrefab);
			if (_spinner)
			{
				if (_spinner.GetComponent<FadeGroup>() == null)
				{
					_spinner.AddComponent<FadeGroup>();
				}
				_spinner.SetActive(true);
				_spinner.GetComponent<FadeGroup>().Alpha = 0f;
			}
		}
	}

	private void OnDestroy()
	{
		// Asks the achievement manager to recheck once the panel closes.
		SVAchievementManager.RequestAchievementCheck();
	}

	private void Update()
	{
		// Deferred to the first frame so a Select call made right after creation can choose the
		// tab before the list is built.
		if (!initialized)
		{
			HandleForce();
			Populate();
			initialized = true;
		}
	}

	private void HandleForce()
	{
		if (string.IsNullOrEmpty(forcedId))
		{
			// With no forced id, pending new-item alerts open the earned tab.
			if (AchievementAlertBadgeController.TotalNewItemAlerts() > 0)
			{
				earnedToggle.value = true;
			}
			return;
		}
		ProtoAchievement dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoAchievement>(forcedId);
		if (dataByTypeAndId == null)
		{
			// An id that matches no achievement falls back to the unlocked tab.
			unlockedToggle.value = true;
			return;
		}
		if (SVAchievementManager.Instance.IsComplete(forcedId))
		{
			earnedToggle.value = true;
		}
		else if (SVAchievementManager.Instance.IsUnlocked(forcedId))
		{
			unlockedToggle.value = true;
		}
		else
		{
			lockedToggle.value = true;
		}
		forcedId = null;
	}

	private void Populate()
	{
		if (_spinner)
		{
			_spinner.GetComponent<FadeGroup>().Alpha = 1f;
		}
		if (emptyLabel)
		{
			emptyLabel.gameObject.SetActive(false);
		}
		SVTooltip.DismissAllTooltips();
		// Defaults apply when a toggle is missing: unlocked shown, locked and earned hidden.
		bool showUnlocked = true;
		bool showLocked = false;
		bool showEarned = false;
		if (unlockedToggle)
		{
			showUnlocked = unlockedToggle.value;
		}
		if (lockedToggle)
		{
			showLocked = lockedToggle.value;
		}
		if (earnedToggle)
		{
			showEarned = earnedToggle.value;
		}
		SetTab(unlockedToggle, showUnlocked);
		SetTab(lockedToggle, showLocked);
		SetTab(earnedToggle, showEarned);
		string subaction = "unlocked_tab";
		if (showLocked)
		{
			subaction = "locked_tab";
		}
		else if (showEarned)
		{
			subaction = "earned_tab";
		}
		StatManager.Instance.TrackCount("hud_clicks", "farm_house", "achievements", "view", subaction, 1);
		Dictionary<string, ProtoAchievement> achievementsById = PelneVexDatabase.GetDataByType<ProtoAchievement>(true);
		if (achievementsById == null)
		{
			return;
		}
		SVAchievementManager instance = SVAchievementManager.Instance;
		if (instance == null)
		{
			return;
		}
		// Uncollected achievements come first and collected ones after, each group keeping the
		// database order.
		List<ProtoAchievement> ordered = new List<ProtoAchievement>();
		foreach (ProtoAchievement achievement in achievementsById.Values)
		{
			if (!instance.IsCollected(achievement.id))
			{
				ordered.Add(achievement);
			}
		}
		foreach (ProtoAchievement achievement in achievementsById.Values)
		{
			if (instance.IsCollected(achievement.id))
			{
				ordered.Add(achievement);
			}
		}
		achievements.Clear();
		foreach (ProtoAchievement item in ordered)
		{
			bool complete = instance.IsComplete(item.id);
			bool unlocked = instance.IsUnlocked(item.id);
			bool hasPrerequisite = instance.HasPrerequisite(item.id);
			// An achievement with a prerequisite stays out of every tab until it is complete.
			if (hasPrerequisite && !complete)
			{
				continue;
			}
			// Earned tab keeps complete and unlocked; locked tab keeps not unlocked; unlocked tab
			// keeps unlocked but incomplete.
			if (showEarned && (!complete || !unlocked))
			{
				continue;
			}
			if (showLocked && unlocked)
			{
				continue;
			}
			if (showUnlocked && (!unlocked || complete))
			{
				continue;
			}
			if (SVAchievementManager.IsHidden(item.id))
			{
				continue;
			}
			// The active condition is checked only for incomplete achievements, so completed ones
			// always stay listed.
			if (!complete && item.active != null)
			{
				bool isActive = item.active.EvaluateOrDefault(true);
				if (!isActive)
				{
					continue;
				}
			}
			achievements.Add(item);
		}
		if (DraggablePanel.panel)
		{
			StartCoroutine(ResetPosition());
		}
		GetComponent<SVStreamingScrollPanelDataManager>().Reset(true);
	}

	private IEnumerator ResetPosition()
	{
		float target = 11.7f;
		// Moves the panel toward a y offset of 11.7 one frame at a time until it is within 0.01 of
		// it.
		while (Mathf.Abs(DraggablePanel.transform.localPosition.y) > target + 0.01f)
		{
			DraggablePanel.MoveRelative(new Vector3(0f, target - DraggablePanel.transform.localPosition.y, 0f));
			yield return null;
		}
	}

	public void PerformFetch(int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback)
	{
		// The reply waits 0.25 s, after which the spinner is hidden and the empty label is
		// updated.
		StartCoroutine(WaitThenCallback(delegate
		{
			if (callback != null)
			{
				callback(fetchOffset, fetchLimit, achievements.GetRangeSafe(fetchOffset, fetchLimit));
			}
			if (_spinner)
			{
				_spinner.GetComponent<FadeGroup>().Alpha = 0f;
			}
			if (emptyLabel)
			{
				bool showUnlocked = true;
				bool showLocked = false;
				if (unlockedToggle)
				{
					showUnlocked = unlockedToggle.value;
				}
				if (lockedToggle)
				{
					showLocked = lockedToggle.value;
				}
				// Shown only when the current tab has no achievements; its text follows the active
				// tab.
				emptyLabel.gameObject.SetActive(achievements.Count <= 0);
				if (showUnlocked)
				{
					emptyLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "Achievements_Empty_Unlocked");
				}
				else if (showLocked)
				{
					emptyLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "Achievements_Empty_Locked");
				}
				else
				{
					emptyLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "Achievements_Empty_Earned");
				}
			}
		}));
	}

	private IEnumerator WaitThenCallback(Action callback)
	{
		yield return new WaitForSeconds(0.25f);
		callback();
	}

	public void PopulateCell(GameObject cell, object data)
	{
		ProtoAchievement achievement = data as ProtoAchievement;
		AchievementCell achievementCell = cell.GetComponent<AchievementCell>();
		achievementCell.Setup(DragPanel, achievement);
	}

	public void Select(string id)
	{
		forcedId = id;
	}

	private void SetTab(UIToggle toggle, bool value)
	{
		SVTab tab = toggle.gameObject.GetComponent<SVTab>();
		if (tab)
		{
			tab.IsActive = value;
			toggle.activeSprite.alpha = 1f;
		}
	}

	public void OnTabUnlocked()
	{
		// Repopulates only when this tab's toggle is now on, and never before the first build.
		if (initialized && unlockedToggle.value)
		{
			Populate();
			SetTab(unlockedToggle, true);
		}
	}

	public void OnTabLocked()
	{
		if (initialized && lockedToggle.value)
		{
			Populate();
			SetTab(lockedToggle, true);
		}
	}

	public void OnTabEarned()
	{
		if (initialized && earnedToggle.value)
		{
			Populate();
			SetTab(earnedToggle, true);
		}
	}

	/// <summary>
	/// Any press on the panel closes open tooltips.
	/// </summary>
	private void OnPress(bool pressed)
	{
		if (pressed)
		{
			SVTooltip.DismissAllTooltips();
		}
	}
}
