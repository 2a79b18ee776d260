/*
 * A weekly challenge state for an eligible player. While it is current, a three-second poll fires
 * the disable trigger whenever the context asks for it. Starting the event makes the same check
 * first, then clears both timestamps, runs the base start and triggers the challenge start.
 */
using UnityEngine;

public class WeeklyChallengeEventV2ActiveForMeState : EventV2ActiveForAllState<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    public override bool IsActiveForMeState { get { return true; } }
    
    protected override void OnStartEvent()
    {
        if (CheckDisable())
            return;

        // -1 marks the timestamps as unset, so the active state treats the week as new and stores
        // fresh reward thresholds on entry.
        _context.ChallengeStartTimestamp = -1;
        _context.ChallengeCooldownTimestamp = -1;
        base.OnStartEvent();
        _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.StartChallenge);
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
