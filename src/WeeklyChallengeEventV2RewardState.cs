/*
 * Grants the week's rating rewards. Entry, fresh or restored, raises the static OnEnterRewardState
 * event and waits for the manager's reward-collected event. That event starts a once-a-second
 * coroutine which, after leaderboards are initialized, grants the ratings rewards and fires the
 * end-reward trigger. Exit saves the user blob, stops the coroutine and drops the collected
 * handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeeklyChallengeEventV2RewardState : EventV2State<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    public static event Action OnEnterRewardState;
    private bool _isWaitingForLeaderboard;
    private Coroutine _update;

    /// <summary>
    /// The event is invoked only when it has subscribers, since invoking a null C# event throws.
    /// </summary>
    public void RaiseEnterRewardState()
    {
        if (OnEnterRewardState != null)
        {
            OnEnterRewardState();
        }
    }

    public override bool IsActiveForMeState { get { return true; } }
    public override bool IsActiveForAllState { get { return true; } }
    
    protected override void DoEnteringFromStorage()
    {
        DoEntering();
    }
    
    protected override void DoEntering()
    {
        RaiseEnterRewardState();
        WeeklyChallengeEventV2Manager.OnRewardCollected += OnRatingRewardCollected;
    }

    private void OnRatingRewardCollected(List<KeyValuePair<string, int>> rewards)
    {
        //Check whether leaderboards are initialized
        if (LeaderboardManager.Instance == null || !LeaderboardManager.Instance.IsInitialized)
        {
            _isWaitingForLeaderboard = true;
            LeaderboardManager.OnLeaderboardsInitialized += OnLeaderboardsInitialized;                        
        }

        // Each collected event starts a coroutine; the handle of the latest one is kept for exit.
        _update = _context.manager.StartCoroutine(PeriodicUpdate());
    }

    private void OnLeaderboardsInitialized()
    {
        LeaderboardManager.OnLeaderboardsInitialized -= OnLeaderboardsInitialized;
        _isWaitingForLeaderboard = false;
    }

    private IEnumerator PeriodicUpdate()
    {
        while (!TryGrantRatingsRewardsFlow())
            yield return new WaitForSeconds(1f);        
    }

    private bool TryGrantRatingsRewardsFlow()
    {
        // While waiting it returns false, so the coroutine tries again a second later.
        if (_isWaitingForLeaderboard)
            return false;

        _context.GrantRatingsRewards();

        _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.EndReward);

        return true;
    }

    protected override void DoExiting()
    {
        SVGameManager.RequestSaveUserBlob();
        if (_update != null && _context.manager != null)
            _context.manager.StopCoroutine(_update);
        WeeklyChallengeEventV2Manager.OnRewardCollected -= OnRatingRewardCollected;
    }
}
