/*
 * Shows a quest's remaining time in a label, refreshed every frame. The quest is looked up by
 * QuestId until it is found and then cached. The cache is never refreshed, so a later change to
 * QuestId is not picked up. While time remains, the label uses the quest's timer text with the
 * formatted time. At zero it switches to the expired text.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class QuestExpirationLabel : MonoBehaviour
{
    public string QuestId;
    public string LocSuffix;
    public UILabel Label;

    private ProtoQuest Quest = null;

    // Use this for initialization
    private void Start()
    {
        UpdateLabel();
    }

    // Update is called once per frame
    private void Update()
    {
        UpdateLabel();
    }

    private void UpdateLabel()
    {
        if (Label == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(QuestId))
        {
            return;
        }

        if (Quest == null)
        {
            Quest = PelneVexDatabase.GetDataByTypeAndId<ProtoQuest>(QuestId);
        }
        if (Quest == null)
        {
            return;
        }

        long nowSeconds = SVTime.CurrentUnix();
        // nowSeconds is passed as the default for finishBy, and negative results are clamped to 0,
        // so a past deadline shows the expired text.
        int secondsUntilExpiration = Mathf.Max(0, (int)SVTime.SecondsUntil(Quest.finishBy.EvaluateOrDefault(nowSeconds)));
        string formattedSeconds = SVTime.SecondsAsFormattedString(secondsUntilExpiration, 2);
        if (String.IsNullOrEmpty(formattedSeconds))
        {
            formattedSeconds = "0s";
        }
        formattedSeconds = formattedSeconds.Trim();

        if (secondsUntilExpiration > 0)
        {
            // The key is built from quest id, timer suffix and LocSuffix: for quest "q1" with
            // suffix "_b", it is "q1_TimerLabel_b". A null LocSuffix adds nothing.
            Label.text = ZLoc.T2("Quest", Quest.id + "_TimerLabel" + (LocSuffix ?? String.Empty), "time", formattedSeconds);
        }
        else
        {
            Label.text = ZLoc.T2("Quest", Quest.id + "_TimerLabelExpired" + (LocSuffix ?? String.Empty));
        }
    }
}
