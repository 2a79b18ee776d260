/// <summary>
/// Maps the base class's activate-for-all step onto the machine's ActivateForAll trigger.
/// </summary>
public class Connect4EventV2NotStartedState : EventV2NotStartedState<Connect4EventV2Manager.Trigger, Connect4EventV2Manager.EventContext>
{
    protected override void ActivateForAll()
    {
        _machine.Trigger(Connect4EventV2Manager.Trigger.ActivateForAll);
    }
}
