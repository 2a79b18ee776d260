/// <summary>
/// When the end sequence's tutorial finishes, fires the trigger that starts the reward state.
/// </summary>
public class Connect4EventV2EndSequenceState : EventV2EndSequenceState<Connect4EventV2Manager.Trigger, Connect4EventV2Manager.EventContext>
{
    protected override void EndTutorial()
    {
        _machine.Trigger(Connect4EventV2Manager.Trigger.StartReward);
    }
}
