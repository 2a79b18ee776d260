using UnityEngine;

/// <summary>
/// A terminal state with no listeners; it still reports itself active.
/// </summary>
public class WeeklyChallengeEventV2DisabledState : EventV2State<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext> 
{
    public override bool IsActiveForMeState { get { return true; } }
    public override bool IsActiveForAllState { get { return true; } }

	protected override void DoEnteringFromStorage()
	{
		// Nothing to do here		
	}
	
	protected override void DoEntering()
	{
		// Nothing to do here
	}
	
	protected override void DoExiting()
	{
        // Nothing to do here
	}
}
