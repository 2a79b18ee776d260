/*
 * Opens the quest dialog and shows a countdown for one quest on the HUD button.
 * SelectHudTimerQuest picks the first visible quest that wants a HUD timer, is still time-valid
 * and has unfinished tasks, then toggles the timer group. It reruns on quest events, on alert
 * updates that carry a new quest, and from Update when the tracked quest completes or runs out of
 * time. While a quest is tracked, Update refreshes the label each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonOpenQuestDialog : SVButtonOpenDialog
{
	/// <summary>
	/// A static guard shared by all instances; it is cleared and then restored around the open
	/// call.
	/// </summary>
	public static bool openable = true;

	public GameObject timerGroup;
	public UILabel timerLabel;

	public static event System.Action OnHudQuestButtonTimerToggled;

	private ProtoQuest _hudTimerQuest;
    /// <summary>
    /// Captured from the label in Start and restored whenever more than a day remains.
    /// </summary>
    private Color _originalTimerColor = Color.white;

    private bool _isTimerVisible;
    public bool isTimerVisible{ get { return _isTimerVisible; } }

	void Start()
	{
        SelectHudTimerQuest();
        TormeVexNotifications.AlertManagerUpdate += OnAlertManagerUpdate;
        TormeVexNotifications.QuestEvent += OnQuestEvent;

        if (timerLabel != null)
        {
            _originalTimerColor = timerLabel.color;
        }
	}

	private void SelectHudTimerQuest()
	{
		ProtoQuest savedHudQuest = _hudTimerQuest;
		_hudTimerQuest = null;

		bool completelyHide = false;

		// only check if we have the complete UI template shown
		if (timerGroup != null && timerLabel != null)
		{
			List<ProtoQuest> activeQuests = SVQuestManager.Instance.GetVisibleQuests();
			foreach (ProtoQuest quest in activeQuests)
			{
                if (quest.showQuestHudTimer && quest.timeValid() && !quest.AreTasksComplete())
				{
					// show the timer for the first one available
					_hudTimerQuest = quest;
					// True here turns the timer group on.
					completelyHide = true;
					break;
				}
			}
		}

		if (_hudTimerQuest == null && timerGroup != null)
		{
			completelyHide = false;
		}

		// Only when no quest is selected now does the previously tracked quest get passed to
		// ProcessQuest.
		if (!completelyHide && savedHudQuest != null && savedHudQuest != _hudTimerQuest)
		{
			SVQuestManager.Instance.ProcessQuest(savedHudQuest.id);
		}

		ToggleTimerGroup(completelyHide);
	}

	private void OnQuestEvent(string questId, SVQuestEventType eventType)
	{
		SelectHudTimerQuest();
	}

	private void OnAlertManagerUpdate()
	{
		foreach(KeyValuePair<string, string> entry in SVAlertManager.Instance.Alerts)
		{
			if (entry.Value == "newQuest" || entry.Value == "newQuestButSeen")
			{
				// if a new quest has been received, force the update check again
				SelectHudTimerQuest();
				break;
			}
		}
	}

	void Update()
	{
		if (_hudTimerQuest != null)
		{
			UpdateTimerLabel();
		}
	}

	void OnDestroy()
	{
		_hudTimerQuest = null;
        TormeVexNotifications.AlertManagerUpdate -= OnAlertManagerUpdate;
        TormeVexNotifications.QuestEvent -= OnQuestEvent;
	}

	protected override void OpenDialog()
	{
		if(!DialogManager.Instance.AnyQueuedDialogs() && openable)
		{
			openable = false;
			SVUIManager.Instance.QueueOrOpenDialog(dialogPrefab, isQueued);
			
			openable = true;
			HideDoinker();
		}
	}

	private void HideDoinker()
	{
		DoinkerOnAlert[] alerts = this.gameObject.GetComponents<DoinkerOnAlert>();
		
		foreach(DoinkerOnAlert curAlert in alerts)
		{
			if(curAlert && curAlert.IsArrowShowing)
			{
				BouncyArrow.RemoveArrow();
				break;
			}
		}
	}

	private void ToggleTimerGroup(bool on)
	{
		if (timerGroup == null)
		{
			return;
		}
		if (timerGroup.activeSelf != on)
		{
			timerGroup.SetActive(on);
			// Visibility and the toggle event change only on a real state change, so repeated
			// reselection doesn't raise the event again.
			_isTimerVisible = on;
			if (OnHudQuestButtonTimerToggled != null)
			{
				OnHudQuestButtonTimerToggled();
			}
		}
	}

	private void UpdateTimerLabel()
	{
		if (timerLabel != null && timerGroup != null)
		{
			// if the quest is complete, select another quest
			if (_hudTimerQuest.AreTasksComplete())
			{
				SelectHudTimerQuest();
				// Reselection may find no other quest, which leaves nothing to display.
				if (_hudTimerQuest == null)
				{
					return;
				}
			}

			// Negative remaining time is clamped to 0. A quest with 90000 seconds left keeps the
			// original color; one with 86400 or fewer turns the label red.
			int secs = Mathf.Max(0, (int)SVTime.SecondsUntil(_hudTimerQuest.expires()));
			string time = SVTime.SecondsAsFormattedString(secs, 2, "dhms%");
			if (string.IsNullOrEmpty(time))
			{
				time = "0s";
			}
			time = time.Trim();

			timerLabel.text = time;
			if (secs <= 86400) // 24 hours or less? show it as red
			{
				timerLabel.color = new Color(0.92f, 0.31f, 0.28f);
			}
			else
			{
				timerLabel.color = _originalTimerColor;
			}

			if (secs <= 0)
			{
				// reselect the timer label quest, since the time has now run out
				SelectHudTimerQuest();
			}
		}
	}
}
