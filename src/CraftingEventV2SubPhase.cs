/// <summary>
/// Wraps one sub-phase quest. The constructor caches the first task's amount and the first reward's
/// item and amount, using 0 and null when they are absent. When the phase ends, the active state
/// either terminates it or grants its reward.
/// </summary>
public class CraftingEventV2SubPhase
{
    private const string DOOBER_MARKER_PREFIX = "Doober_SubPhase_";

    public ProtoQuest quest;
    public int requiredPhaseItemNum;
    
    public string rewardId;
    public int rewardAmount;

    public int subPhaseIndex;

    public CraftingEventV2SubPhase(string _questId, int _subPhaseIndex)
    {
        quest = PelneVexDatabase.GetDataByTypeAndId<ProtoQuest>(_questId);
        requiredPhaseItemNum = quest.tasks.Length > 0 ? quest.tasks[0].amount : 0;

        rewardId = quest.rewards.Length  > 0 ? quest.rewards[0].item : null;
        rewardAmount = quest.rewards.Length > 0 ? quest.rewards[0].amount : 0;

        subPhaseIndex = _subPhaseIndex;
    }

    public bool IsFinished
    {
        get
        {
            // Reports false when there is no quest manager.
            return SVQuestManager.Instance == null ? false : SVQuestManager.Instance.CheckQuest(quest);
        }
    }

    public bool IsRewardGranted
    {
        get
        {
            return quest.runtimeState == ProtoQuestState.Complete;
        }
    }

    public void GrantReward()
    {
        SVQuestManager.Instance.CompleteQuest(quest, false);
        // Completes the quest first, then sprays the cached reward at the marker named by the
        // prefix and this sub-phase's index, so index 2 gives Doober_SubPhase_2.
        SVUIManager.Instance.SprayUIDoobersForResource(rewardId,
                                                       rewardAmount,
                                                       1,
                                                       DOOBER_MARKER_PREFIX + subPhaseIndex.ToString());
    }

    public void Terminate()
    {
        SVQuestManager.Instance.CompleteQuest(quest, false);
    }
}
