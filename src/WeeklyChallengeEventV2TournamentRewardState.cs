/*
 * Pays out the week's tournament. Entry subscribes to the collection-complete event and starts a
 * once-a-second coroutine that waits for leaderboards to be initialized and then expires reels. It
 * collects tournament rewards when there is a leaderboard, a payout is due and the player has
 * event points; otherwise it calls the completion handler directly. That handler assigns the next
 * leaderboard, adds the week to history when at least three thresholds are saved, and fires the
 * end-reward trigger.
 */
using System.Collections;
using UnityEngine;

public class WeeklyChallengeEventV2TournamentRewardState : EventV2State<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    private bool _isWaitingForLeaderboard;
    private Coroutine _update;
    
    public override bool IsActiveForMeState { get { return true; } }
    public override bool IsActiveForAllState { get { return true; } }
    
    protected override void DoEnteringFromStorage()
    {
        // Restoring reruns a fresh entry, so the payout resumes after a reload.
        DoEntering();
    }
    
    protected override void DoEntering()
    {
        // Subscribed before the coroutine starts, because Unity runs a coroutine's first pass
        // inside StartCoroutine, so a collection finishing then still reaches the handler.
        WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext.OnTournamentCollectionComplete += OnTournamentRewardCollected;
        
        //Check whether leaderboards are initialized
        if (LeaderboardManager.Instance == null || !LeaderboardManager.Instance.IsInitialized)
        {
            _isWaitingForLeaderboard = true;
            LeaderboardManager.OnLeaderboardsInitialized += OnLeaderboardsInitialized;                        
        }

        _update = _context.manager.StartCoroutine(PeriodicUpdate());
    }

    private void OnLeaderboardsInitialized()
    {
        LeaderboardManager.OnLeaderboardsInitialized -= OnLeaderboardsInitialized;
        _isWaitingForLeaderboard = false;
    }
    
    private IEnumerator PeriodicUpdate()
    {
        while (!TryTournamentRewardFlow())
            yield return new WaitForSeconds(1f);        
    }

    private bool TryTournamentRewardFlow()
    {
        if (_isWaitingForLeaderboard)
            return false;

        if (_context.Tournament != null)
            _context.Tournament.ExpireReels();
        
        // With zero points or no payout due, nothing is collected, but the handler still runs with
        // null arguments so the machine moves on.
        if (_context.Tournament != null && _context.Tournament.Leaderboard != null && _context.Tournament.NeedsPayout && _context.getCurrentEventPoints() > 0)
            _context.Tournament.CollectTournamentRewards();
        else
            OnTournamentRewardCollected(null, null);

        return true;        
    }

    private void OnTournamentRewardCollected(string id, System.Collections.Generic.List<BaseReward> rolledRewards)
    {
        // Runs either after collection completes or directly, so it assigns the next leaderboard
        // in both cases when a tournament exists.
        if (_context.Tournament != null)
            _context.Tournament.AssignLeaderboard();

        if (_context.GetRewardThresholdFromSaveData != null && _context.GetRewardThresholdFromSaveData.Length >= 3)
        {
            // The tier index goes to the score history, where indices outside 0 to 2 add to the
            // totals but count toward no tier.
            _context.AddWeeklyHistory(_context.getCurrentEventPoints(), _context.getTierAttained());
        }

        _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.EndReward);
    }

    protected override void DoExiting()
    {
        SVGameManager.RequestSaveUserBlob();
        // Saves first, then stops the coroutine and drops both handlers, so no late collection or
        // initialization callback acts on this state.
        if (_update != null && _context.manager != null)
            _context.manager.StopCoroutine(_update);
        
        WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext.OnTournamentCollectionComplete -= OnTournamentRewardCollected;
        LeaderboardManager.OnLeaderboardsInitialized -= OnLeaderboardsInitialized;
    }
}
