/*
 * Intro dialog for a weekly challenge: StartEvent starts the event only when the manager's state
 * for this context is the active-for-me state, and closes the dialog either way.
 */
using UnityEngine;

public class WeeklyChallengeEventV2_IntroMOTDViewModel : EventV2_MOTDViewModel<WeeklyChallengeEventV2Manager.EventContext>
{
    public void StartEvent()
    {
        // Create CurrEvent on Server
        if (_eventContext != null && EventV2Manager.Instance != null)
        {
            EventV2StateBase state = EventV2Manager.Instance.GetEventState(_eventContext.ID);
            if (state != null && state as WeeklyChallengeEventV2ActiveForMeState != null)
            {
                (state as WeeklyChallengeEventV2ActiveForMeState).StartEventIfEligible();
            }
        }

        Close();
    }

    public string FarmName
    {
        get { return SocialManager.Instance.FarmName; }
    }
}
