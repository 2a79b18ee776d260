/// <summary>
/// Starts a run of the event. On entry, fresh or restored, it resets all boards through the
/// offer-set manager, resets and restarts the current phase's quest line, and listens for solved
/// boards, which run the manager's sub-reward. Only a fresh entry records the event-start
/// milestone. Ending the tutorial fires StartPhase, and exiting removes the listener.
/// </summary>
public class Connect4EventV2TutorialState : EventV2TutorialState<Connect4EventV2Manager.Trigger, Connect4EventV2Manager.EventContext>
{
    protected override void DoEntering()
    {
        base.DoEntering();
        Connect4OfferSet.Connect4Solved += OnConnect4Solved;

        ResetOfferSets();
        ResetPhaseQuestLine();

        if (StatManager.Instance != null)
        {
            StatManager.Instance.TrackMilestone("event_start_" + _context.GetStatsGenus(),"1");
        }
    }

    protected override void DoEnteringFromStorage()
    {
        base.DoEnteringFromStorage();
        Connect4OfferSet.Connect4Solved += OnConnect4Solved;

        ResetOfferSets();
        ResetPhaseQuestLine();
    }

    protected override void DoExiting()
    {
        base.DoExiting();
        Connect4OfferSet.Connect4Solved -= OnConnect4Solved;
    }

    private void ResetPhaseQuestLine()
    {
        if (_context != null && _context.CurrentPhase != null && _context.CurrentPhase.quest != null)
        {
            // The quest line is reset first, so the phase quest starts again from a clean line.
            SVQuestManager.Instance.ResetQuestLine(_context.CurrentPhase.quest);
            SVQuestManager.Instance.StartQuest(_context.CurrentPhase.quest, true);
        }
    }

    private void ResetOfferSets()
    {
        Connect4EventV2Manager.EventContext context = _context;
        if (context != null && context.OfferSetManager != null)
        {
            // The manager reset clears completed sets and the set count, then draws and
            // initializes a new active board.
            context.OfferSetManager.Reset();
        }
    }

    private void OnConnect4Solved(Connect4OfferSet offerSet)
    {
        (_manager as Connect4EventV2Manager).DoSubReward();
    }

    protected override void EndTutorial()
    {
        _machine.Trigger(Connect4EventV2Manager.Trigger.StartPhase);
    }
}
