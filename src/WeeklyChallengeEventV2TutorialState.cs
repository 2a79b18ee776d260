/*
 * Runs the weekly challenge's intro FTUE. Starting it records the FTUE start stats, and ending it
 * completes the intro quest and triggers the challenge start. Each entry, fresh or restored, also
 * stores the week's reward thresholds when none are set up or the saved week has ended.
 */
using UnityEngine;
using QuestEventType = SVQuestEventType;

public class WeeklyChallengeEventV2TutorialState : EventV2TutorialState<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    public void PlayTutorial()
    {
        StartFTUE();
    }

    protected override void StartFTUE(string questId)
    {
        base.StartFTUE(questId);
        StatManager.Instance.TrackCount("game_stats", "questline_start_ftue_intro_weeklychallenge_1", 1);
        StatManager.Instance.TrackMilestone("WPC_FTUE", "1");
    }

    protected override void EndTutorial()
    {
        StatManager.Instance.TrackCount("game_stats", "questline_complete_ftue_intro_weeklychallenge_1", 1);
        SVQuestManager.Instance.CompleteQuestWithId(_context.ProtoEventV2.introFTUEQuestId, true);
        _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.StartChallenge);
    }
    
    protected override void DoEnteringFromStorage()
    {
        base.DoEnteringFromStorage();
        InitWeeklyChallengeProgress();
    }

    protected override void DoEntering()
    {
        base.DoEntering();
        InitWeeklyChallengeProgress();
    }

    protected void InitWeeklyChallengeProgress()
    {
        if (_context.ChallengeStartTimestamp == -1)
            _context.SetRewardThresholdSaveData();
        else
        {
            // Uses plain current time, without the feature time offset the active state applies.
            // The saved last timestamp still keeps it from moving backwards, so thresholds reset
            // only once that clock passes the end timestamp.
            long currUnix = SVTime.CurrentUnix();
            if (currUnix > _context.ChallengeLastTimestamp)
                _context.ChallengeLastTimestamp = currUnix;
            else
                currUnix = _context.ChallengeLastTimestamp;

            if (currUnix > _context.ChallengeEndTimestamp)
                _context.SetRewardThresholdSaveData();
        }
    }
}
