/*
 * Counts the alerts for quests that are new, complete or expired and puts that number on the
 * attached SVAlertBadge. The count is rebuilt from the whole alert list on Start and on every
 * alert manager update. Only alerts whose quest exists and is shown in the UI are counted.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SVAlertBadge))]
public class QuestHudAlertBadge  : MonoBehaviour 
{
    private SVAlertBadge _alertBadge;

    void Start()
    {
        _alertBadge = (SVAlertBadge)GetComponent("SVAlertBadge");
        TormeVexNotifications.AlertManagerUpdate += OnAlertManagerUpdate;
        AutoUpdate();
    }

    void OnDestroy()
    {
        TormeVexNotifications.AlertManagerUpdate -= OnAlertManagerUpdate;
    }

    private void OnAlertManagerUpdate()
    {
        AutoUpdate();
    }

    private void AutoUpdate()
    {
        if (_alertBadge != null)
        {
            int numMatchingAlerts = 0;
            foreach (KeyValuePair<string, string> alert in SVAlertManager.Instance.Alerts)
            {
                // Without a quest manager, every alert is skipped and the badge is set to 0.
                if (SVQuestManager.Instance == null)
                    continue;

                // Alerts are keyed by quest id with the alert kind as the value. With a visible
                // new-quest alert, a hidden complete alert and an alert of another kind, the count
                // is 1.
                if (alert.Value == "newQuest" || alert.Value == "questComplete" || alert.Value == "questExpired")
                {
                    ProtoQuest quest = SVQuestManager.Instance.GetQuest(alert.Key);
                    if (quest == null || !ProtoExpressionExtensions.EvaluateOrDefault(quest.showInUI, true))
                    {
                        continue;
                    }

                    numMatchingAlerts++;
                }
            }
            _alertBadge.UpdateNumAlerts(numMatchingAlerts);
        }
    }
}
