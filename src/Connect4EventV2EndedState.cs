/// <summary>
/// Ended state that adds nothing beyond the base end-state entry behaviour.
/// </summary>
public class Connect4EventV2EndedState : EventV2EndState<Connect4EventV2Manager.Trigger, Connect4EventV2Manager.EventContext>
{
    protected override void DoEntering()
    {
        base.DoEntering();
    }
}
