/// <summary>
/// Feeds the crafting-event reward state with the event's dialog and the current phase's quest and
/// loot table. It records a redemption milestone before opening the Connect4 reward view, then
/// advances to the next phase or marks the event won.
/// </summary>
public class Connect4EventV2RewardState : BaseCraftingEventV2RewardState<Connect4EventV2Manager.Trigger, Connect4EventV2Manager.EventContext>
{
    protected override string RewardDialog
    {
        get { return _context.ProtoEventV2.RewardDialog; }
    }

    protected override ProtoQuest PhaseQuest
    {
        get { return _context.CurrentPhase.quest; }
    }

    protected override string LootTableId
    {
        get { return _context.CurrentPhase.data.rewardsLootTableId; }
    }

    protected override void OpenRewardDialog()
    {
        if(StatManager.Instance != null)
        {
            int phaseIndex = 0;
            if(_context != null)
            {
                // PhaseIndex is zero-based but the milestone is one-based, so the first phase
                // reports event_reward_1_redeemed_ followed by the stats genus.
                phaseIndex = _context.PhaseIndex + 1;
            }
            StatManager.Instance.TrackMilestone("event_reward_" + phaseIndex + "_redeemed_" + _context.GetStatsGenus(), "1");
        }

        OpenRewardDialog<Connect4EventV2_RewardViewModel>();
    }

    protected override void AdvancePhase()
    {
        // The phase is marked complete before moving on. On the last phase the index stays put and
        // DidWinEvent is set, which the sub-reward state reads to choose CompleteEvent over
        // StartPhase.
        _context.CurrentPhase.state = PhaseStates.Complete;

        if (!_context.IsLastPhase)
        {
            _context.PhaseIndex++;
            _context.CurrentPhase.StartPhaseIfUnlocked();
        }
        else
        {
            _context.DidWinEvent = true;
        }
    }
}
