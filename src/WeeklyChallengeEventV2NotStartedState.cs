/// <summary>
/// The first weekly challenge state. While it is current, a three-second poll fires the disable
/// trigger whenever the context asks for it. Activating for everyone makes the same check first.
/// Only if the event is not disabled does it clear the start and cooldown timestamps to -1 and
/// trigger activation for all, so the next week starts with fresh reward thresholds.
/// </summary>
public class WeeklyChallengeEventV2NotStartedState : EventV2NotStartedState<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    protected override void ActivateForAll()
    {
        if (CheckDisable())
            return;

        _context.ChallengeStartTimestamp = -1;
        _context.ChallengeCooldownTimestamp = -1;
        _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.ActivateForAll);
    }

    protected override void DoEnteringFromStorage()
    {
        SVGameNotifications.PeriodicUpdate3Sec += CheckUpdate;
        base.DoEnteringFromStorage();
    }
    
    protected override void DoEntering()
    {
        SVGameNotifications.PeriodicUpdate3Sec += CheckUpdate;
        base.DoEntering();
    }
    
    private void CheckUpdate()
    {
        CheckDisable();
    }
    
    private bool CheckDisable()
    {
        if (_context != null && _context.ShouldDisable)
        {
            _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.DisableEvent);
            return true;
        }
        return false;
    }
    
    protected override void DoExiting()
    {
        SVGameNotifications.PeriodicUpdate3Sec -= CheckUpdate;
        base.DoExiting();
    }
}
