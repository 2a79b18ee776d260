/*
 * New-challenge dialog: didWinRewards checks whether the event context reached a tier, and the
 * call-to-action closes the dialog before asking the context to collect rewards.
 */
using UnityEngine;

public class WeeklyChallengeEventV2_NewChallengeMOTDViewModel : EventV2_MOTDViewModel<WeeklyChallengeEventV2Manager.EventContext>
{
    // Internal
    private WeeklyChallengeEventV2Manager.EventContext _weeklyEventContext;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        _weeklyEventContext = _eventContext;
    }

    #region Binding
    public bool didWinRewards
    {
        // A tier index of 0 or above counts as a win; a negative index or a missing context counts
        // as none.
        get { return _weeklyEventContext != null ? ((_weeklyEventContext.getTierAttained() >= 0) ? true : false) : (false); }
    }


    public void OnClickCTA()
    {
        Close();
        OpenGEM();
    }

    void OpenGEM()
    {
        if (_eventContext == null)
        {
            return;
        }
        _eventContext.CollectRewards();
    }
    
    #endregion
}
