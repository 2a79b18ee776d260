/*
 * A weekly challenge state that, once entered fresh or restored, polls every three seconds and
 * fires a trigger. The disable check runs first, so an event that should be disabled never
 * unlocks. Otherwise, once the player is eligible, the poll records the unlock stats and triggers
 * activation for this player. The base event-start methods are replaced with no-ops, so only this
 * poll moves the machine on.
 */
using UnityEngine;

public class WeeklyChallengeEventV2ActiveForAllState : EventV2ActiveForAllState<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    protected override void DoEnteringFromStorage()
    {
        SVGameNotifications.PeriodicUpdate3Sec += CheckEligibility;
    }
    
    protected override void DoEntering()
    {
        SVGameNotifications.PeriodicUpdate3Sec += CheckEligibility;
    }
    
    protected override void DoExiting()
    {
        SVGameNotifications.PeriodicUpdate3Sec -= CheckEligibility;
    }

    private void CheckEligibility()
    {
        if (_context != null && _context.ShouldDisable)
        {
            _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.DisableEvent);
        }
        else if (_manager != null && _manager.IsEligibleForMe())
        {
            // The poll is unsubscribed first, so the unlock stats are recorded once even if
            // another tick arrives before the state exits.
            SVGameNotifications.PeriodicUpdate3Sec -= CheckEligibility;
            StatManager.Instance.TrackCount("game_actions", "wpc", "unlock", 1);
            StatManager.Instance.TrackMilestone("WPC_UNLOCKED", "1");
            _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.ActivateForMe);
        }
    }
    
    public override void StartEventIfEligible()
    {
        // Intentionally empty, overriding to prevent base behavior
    }
    
    protected override void OnStartEvent()
    {
        // Intentionally empty, overriding to prevent base behavior
    }
}
