/// <summary>
/// Terminal state after the mega reward; its only outgoing transition is Reset.
/// </summary>
public class CoopEventV2EndedState : EventV2EndState<CoopEventV2Manager.Trigger, CoopEventV2Manager.EventContext>
{
}
