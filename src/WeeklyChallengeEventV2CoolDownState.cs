/*
 * A pass-through state: on entry, fresh or restored, it subscribes a three-second poll and at once
 * fires the start-challenge trigger. It repeats that trigger on each poll until exit unsubscribes.
 */
using UnityEngine;

public class WeeklyChallengeEventV2CoolDownState : EventV2State<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    public override bool IsActiveForMeState { get { return true; } }
    public override bool IsActiveForAllState { get { return true; } }
    
    protected override void DoEnteringFromStorage()
    {
        SVGameNotifications.PeriodicUpdate3Sec += DoUpdate;
        DoUpdate();
    }
    
    protected override void DoEntering()
    {
        SVGameNotifications.PeriodicUpdate3Sec += DoUpdate;
        DoUpdate();
    }
    
    protected override void DoExiting()
    {
        SVGameNotifications.PeriodicUpdate3Sec -= DoUpdate;
    }
    
    private void DoUpdate()
    {
        _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.StartChallenge);
    }
}
