/*
 * Handles the league result between weeks. Entry starts a coroutine on the context's manager that
 * retries once a second until leaderboards are initialized. It then moves the leaderboard into
 * leagues and either starts the next challenge at once, when leagues are off or the league FTUE is
 * active, or queues a promotion, demotion or status dialog. Closing that dialog processes the
 * promotion, grants any peeked promotion rewards and starts the next challenge. Exit saves the
 * user blob and stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeeklyChallengeEventV2LeaguePromoteState : EventV2State<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    private bool _isWaitingForLeaderboard;
    /// <summary>
    /// Handle of the coroutine running on the manager, kept so exit can stop it.
    /// </summary>
    private Coroutine _update;
    
    public override bool IsActiveForMeState { get { return true; } }
    public override bool IsActiveForAllState { get { return true; } }
    
    protected override void DoEnteringFromStorage()
    {
        // Restoring repeats a fresh entry, so a saved promote state resumes the whole flow.
        DoEntering();
    }
    
    protected override void DoEntering()
    {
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
        // Each pass returns false while leaderboards are not ready, or true after handing off to a
        // dialog or the next challenge, which ends the loop.
        while (!TryLeaguePromoteFlow())
            yield return new WaitForSeconds(1f);        
    }

    private bool TryLeaguePromoteFlow()
    {
        if (_isWaitingForLeaderboard)
            return false;

        RealLeaderboard rldLeaderboard = _context.Tournament.Leaderboard as RealLeaderboard;
        if (rldLeaderboard != null)
        {            
            // This runs before the leagues-enabled check, so it applies even when leagues are off.
            rldLeaderboard.StartInLeagues();
        }

        // If leagues are not enabled or FTUE is active, just start the next challenge and return early.
        if (!LeaderboardManager.areLeaguesEnabled || LeaderboardManager.IsLeagueFTUEActive)
        {
            StartNextChallenge();
            return true;
        }

        // Positive selects the promotion dialog, negative the demotion dialog, and zero the status
        // dialog. It stays 0 when the leaderboard is not a RealLeaderboard.
        int adjacentLeagueDirection = 0;
        if (rldLeaderboard != null)
            adjacentLeagueDirection = rldLeaderboard.CheckLeaguePromotion(rldLeaderboard.GetLastResultRank());

        // Get relevant rewards for this promotion or demotion.
        List<BaseReward> promoteRewards = new List<BaseReward>();
        // Rewards are only peeked here and the list stays empty for demotion or status. They are
        // granted and the loot table rolled only after the dialog closes.
        if (adjacentLeagueDirection > 0)
        {
            ProtoRealLeague nextLeague = rldLeaderboard.GetAdjacentLeague(adjacentLeagueDirection);
            if (nextLeague != null)
                promoteRewards = LootTableManager.Instance.PeekRewards(nextLeague.promoteLootTableId);
        }

        string promotionStateDialog;
        if (adjacentLeagueDirection != 0)
        {
            if (adjacentLeagueDirection > 0)
                promotionStateDialog = "TopResort_League_Promotion";
            else
                promotionStateDialog = "TopResort_League_Demotion";            
        }
        else
            promotionStateDialog = "TopResort_League_Status";

        // The reward list is passed as the dialog's data and comes back to InitializePromoteDialog
        // and then OnDialogClosed.
        SVDialog dialogToQueue = SVUIManager.Instance.GetCustomDialogPrefab(promotionStateDialog);
        SVUIManager.Instance.QueueDialog(dialogToQueue, InitializePromoteDialog, promoteRewards);

        return true;
    }

    private void InitializePromoteDialog(GameObject dialog, object data)
    {
        WCTournament_LeaguePromoteViewModel viewModel = dialog.GetComponent<WCTournament_LeaguePromoteViewModel>();
        if (viewModel != null)
        {
            // The view model receives the context and the reward list as its arguments.
            viewModel.Initialize(null, new object[]{_context, data});
            viewModel.SetCloseCallback(() => OnDialogClosed(data));
        }
        else
            StartNextChallenge();
    }

    private void OnDialogClosed(object data)
    {
        RealLeaderboard rldLeaderboard = _context.Tournament.Leaderboard as RealLeaderboard;
        if (rldLeaderboard != null)
            rldLeaderboard.ProcessLeaguePromotion();

        // A null or empty list, as for demotion, status or a missing next league, grants nothing.
        GrantRewards(data as List<BaseReward>);
        StartNextChallenge();
    }

    private void GrantRewards(List<BaseReward> rewards)
    {
        if (rewards != null && rewards.Count > 0)
        {
            string leagueId = _context.Tournament.Leaderboard.CurrentLeague.id;
            foreach (BaseReward br in rewards)
            {
                // Each peeked reward is granted as a new item reward, silently and marked as won
                // free.
                ItemReward rewardToGrant = new ItemReward(br.ItemId, br.Quantity);
                rewardToGrant.GrantSilently(sku: false, wonFree: true);
                StatManager.Instance.TrackCount("game_actions", "wpc_leagues", "collect_reward", br.ItemId, br.Quantity);
                StatManager.Instance.TrackCount("hud_clicks", "dialog", "wrr_league_collect", leagueId, br.ItemId, br.Quantity);
            }

            // Roll last rewards to prepare the loot table for the next reward tier.
            RealLeaderboard rldLeaderboard = _context.Tournament.Leaderboard as RealLeaderboard;
            if (rldLeaderboard != null)
            {
                ProtoRealLeague league = rldLeaderboard.CurrentLeague as ProtoRealLeague;
                if (league != null)
                    LootTableManager.Instance.RollRewards(league.promoteLootTableId);
            }
        }
    }

    private void StartNextChallenge()
    {
        // Saved week data is reset before the context decides between disabling and a fresh start.
        _context.ResetBlobData(true);
        AllianceManager.UpdatePlayerWcpPrevPts();
        if (_context.ShouldDisable)
            _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.DisableEvent);
        else
            _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.StartChallenge);

        (_context.manager as WeeklyChallengeEventV2Manager).RaiseResetState(_context);

        // The star-effect flag is cleared and a save requested after the state change.
        InventoryHelper.SetFlag("wpc_star_effect", 0);
        SVGameManager.RequestSaveUserBlob();

        // Show Gold/League intro if appropriate.
        WeeklyChallengeEventV2_GEM_MainViewModel.startNewChallenge = true;
        // The league FTUE or gem dialog starts only if the cart object and its view model are
        // found. Otherwise only the static flag set above remains.
        GameObject cart = GameActionUtils.FindObjectByName("Weekly_Challenge_Cart_01");
        if (cart != null)
        {
            WeeklyChallengeEventV2BuildingViewModel bvm = cart.GetComponent<WeeklyChallengeEventV2BuildingViewModel>();
            if (bvm != null)
            {
                if (bvm.IsLeagueFTUEActive)
                    bvm.StartLeagueFTUE();
                else
                    bvm.QueueGemDialog();
            }
        }
    }

    /// <summary>
    /// Saves first, then stops the coroutine so no retries run after leaving, and drops a pending
    /// initialization handler.
    /// </summary>
    protected override void DoExiting()
    {
        SVGameManager.RequestSaveUserBlob();
        if (_update != null && _context.manager != null)
            _context.manager.StopCoroutine(_update);
        LeaderboardManager.OnLeaderboardsInitialized -= OnLeaderboardsInitialized;
    }
}
