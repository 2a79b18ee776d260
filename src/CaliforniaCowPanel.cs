/*
 * MOTD card that counts down to the finishBy time of the first quest and sends the player to the
 * earliest uncompleted of three chained quests. Start looks up QuestID1's quest once and caches
 * it. Update then redraws the label every frame from that cached quest, so the countdown keeps
 * following QuestID1 even after that quest completes.
 */
using System;
using System.Linq;
using UnityEngine;

public class CaliforniaCowPanel : MonoBehaviour, IMotdData
{
    public UILabel TimerTimeLabel;
    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    /// <summary>
    /// Filled only in Start from QuestID1; it stays null if the quest manager is missing, and the
    /// timer then shows 0s.
    /// </summary>
    private ProtoQuest quest;
    public string QuestID1 = "QST_MARIE_CHAPTER1_S5Q1";
    public string QuestID2 = "QST_MARIE_CHAPTER1_S5Q2";
    public string QuestID3 = "QST_MARIE_CHAPTER1_S5Q3";

    void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        SVQuestManager toportQuestManager = SVQuestManager.Instance;
        if (toportQuestManager != null)
        {
            quest = toportQuestManager.GetQuest(QuestID1);
        }

        UpdateTimerLabel();
    }

    void UpdateTimerLabel()
    {
        if (TimerTimeLabel != null)
        {
            int endTimeSeconds = 0;
            if (quest != null)
            {
                // A deadline already passed gives a negative count, for example -30 seconds 30
                // seconds late, which clamps to 0.
                endTimeSeconds = Mathf.Max(0, (int)SVTime.SecondsUntil(quest.finishBy.EvaluateOrDefault(0L)));
            }

            // The 2 and the format string go straight to the formatter; an empty result becomes
            // 0s, and the text is trimmed before display.
            string endTimerString = SVTime.SecondsAsFormattedString(endTimeSeconds, 2, "dhms%");
            if (string.IsNullOrEmpty(endTimerString))
            {
                endTimerString = "0s";
            }

            endTimerString = endTimerString.Trim();
            TimerTimeLabel.text = endTimerString;
        }
    }

    void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        UpdateTimerLabel();
    }

    void OnGoToQuest()
    {
        StatManager.Instance.TrackCount("hud_clicks", "motd", "california_cow", "play", 1);

        if (MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject, false);
        }
        SVQuestManager toportQuestManager = SVQuestManager.Instance;
        if (toportQuestManager == null)
        {
            return;
        }
        ProtoQuest questToOpen;
        // Opens QuestID1 until it completes, then QuestID2 until it completes, then QuestID3; the
        // tap is counted and the host dialog closed before this lookup.
        if (SVQuestManager.isQuestCompleted(QuestID1))
        {
            if (SVQuestManager.isQuestCompleted(QuestID2))
            {
                questToOpen = toportQuestManager.GetQuest(QuestID3);
            }
            else
            {
                questToOpen = toportQuestManager.GetQuest(QuestID2);
            }
        }
        else
        {
            questToOpen = toportQuestManager.GetQuest(QuestID1);
        }
        toportQuestManager.ShowDialog(questToOpen, null, false);
    }

    void OnCloseClick()
    {
        ClosePanel();
    }

    public void ClosePanel()
    {
        SVDialog dialog = GetComponent<SVDialog>();
        if (dialog == null)
        {
            if (MotdMainDialog != null)
            {
                SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject, false);
            }
        }
        else
        {
            SVUIManager.Instance.CloseDialog(this.gameObject, false);
        }
    }
}
