/// <summary>
/// Final state of the event, active for all players but not for "me". On entry, whether fresh or
/// restored from storage, it completes the tasks of the side quest line named in the event data. It
/// also listens for solved boards: a solved board fires StartSubReward on the machine. The listener
/// is removed on exit, so later states do not react to solved boards through this one.
/// </summary>
public class Connect4EventV2CompleteState : EventV2State<Connect4EventV2Manager.Trigger, Connect4EventV2Manager.EventContext>
{
    public override bool IsActiveForMeState { get { return false; } }
    public override bool IsActiveForAllState { get { return true; } }
    protected override void DoEnteringFromStorage()
    {
        Connect4OfferSet.Connect4Solved += HandleConnect4Solved;
        CompleteSideQuests();
    }
    protected override void DoEntering()
    {
        Connect4OfferSet.Connect4Solved += HandleConnect4Solved;
        CompleteSideQuests();
    }
    protected override void DoExiting()
    {
        Connect4OfferSet.Connect4Solved -= HandleConnect4Solved;
    }
    private void CompleteSideQuests()
    {
        // Skips quietly when there is no quest manager or no side quest line is configured.
        if (SVQuestManager.Instance == null || string.IsNullOrEmpty(_context.ProtoConnect4Event.sideQuestLine))
        {
            return;
        }

        ProtoQuest firstQuestInLine = SVQuestManager.Instance.GetFirstQuestInQuestLine(_context.ProtoConnect4Event.sideQuestLine);
        SVQuestManager.Instance.CompleteTasksForQuestline(firstQuestInLine);
    }

    private void HandleConnect4Solved(Connect4OfferSet offerSet)
    {
        _machine.Trigger(Connect4EventV2Manager.Trigger.StartSubReward);
    }
}
