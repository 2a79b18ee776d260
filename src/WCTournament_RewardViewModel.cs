/*
 * Drives a leaderboard results dialog. Initialize takes an event context and a leaderboard
 * snapshot, keeps the first three snapshot members plus the player when not among them, and
 * reveals them one at a time by raising the count GetMembers returns. Rank text, top boost and
 * league details are read on demand from the tournament's live leaderboard, while placedText uses
 * the snapshot's player rank. GetRewardDelay adds the start delay, one member delay per kept
 * member, and rewardDelay.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class WCTournament_RewardViewModel : ViewModelBase
{
    // External
    public float startDelay = 1.0f;
    public float memberDelay = 0.2f;
    /// <summary>
    /// Only GetRewardDelay uses this; the reveal coroutine never waits for it.
    /// </summary>
    public float rewardDelay = 0.2f;

    // Internal
    private WeeklyChallengeEventV2Manager.EventContext _eventContext;
    private PeriodicLeaderboard _leaderboard;
    private PeriodicLeaderboard.LeaderboardSnapshot _leaderboardSnapshot;
    private List<BaseLeaderboardMember> _cachedMembers;
    [HideInInspector] public Action onComplete;
    /// <summary>
    /// How many kept members GetMembers exposes; it grows by one each memberDelay.
    /// </summary>
    private int _numResults = 0;

    public float GetRewardDelay()
    {
        // Example with four members and the default delays: 1.0 + 4 × 0.2 + 0.2 = 2.0 seconds.
        return startDelay + (_cachedMembers.Count * memberDelay) + rewardDelay;
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // A rejected model returns before any field is set or the reveal starts.
        if (models.Length != 2)
        {
            return;
        }

        if (!(models[0] is WeeklyChallengeEventV2Manager.EventContext))
        {
            return;
        }

        if (!(models[1] is PeriodicLeaderboard.LeaderboardSnapshot))
        {
            return;
        }

        _eventContext = models[0] as WeeklyChallengeEventV2Manager.EventContext;
        _leaderboard = _eventContext.Tournament.Leaderboard;
        _leaderboardSnapshot = models[1] as PeriodicLeaderboard.LeaderboardSnapshot;
        
        // Get List of Members to show on MOTD
        List<BaseLeaderboardMember> sorted_leaderboard_members = _leaderboardSnapshot.Members.ToList();
        // Members are kept in the order the snapshot gives, with no sorting here; fewer than three
        // members keeps them all.
        _cachedMembers = sorted_leaderboard_members.Take(3).ToList();
        // If the player is already among the first three, the list holds three entries; otherwise
        // the player is added as a fourth.
        if (!_cachedMembers.Contains(_leaderboardSnapshot.Player))
        {
            _cachedMembers.Add(_leaderboardSnapshot.Player);
        }
        _numResults = 0;
        // The coroutine's first wait means no member appears until startDelay has passed.
        StartCoroutine(RevealResults());

        base.Initialize(parent, models);
        NotifyAllPropertiesChanged();
    }

    private System.Collections.IEnumerator RevealResults()
    {
        yield return new WaitForSeconds(startDelay);
        // After the last member is revealed, the loop still waits one memberDelay before it ends.
        while (_numResults < _cachedMembers.Count)
        {
            _numResults++;
            NotifyPropertyChanged("GetMembers");
            yield return new WaitForSeconds(memberDelay);
        }
    }

    public BaseLeaderboardMember[] GetMembers
    {
        get { return _cachedMembers.Take(_numResults).ToArray(); }
    }

    public int GetPlayerIndex
    {
        // Falls back to 0 without a leaderboard, and 0 counts as first place in the getters below.
        get { return _leaderboard != null ? _leaderboard.GetCurrentRank() : 0; }
    }

    public bool placedTop123
    {
        // Ranks are zero-based, so 0, 1 and 2 are the top three.
        get { return (GetPlayerIndex < 3); }
    }

    public string GetPlayerPlaced
    {
        get
        {
            // Adding 1 turns the zero-based rank into a place number; rank 0 looks up "Place_1".
            string rank_index = ZLoc.T2("Dialogs", "Place_" + WellezoConvert.ToStringInvariant(GetPlayerIndex + 1));
            return ZLoc.T2("Dialogs", "WeeklyChallenge_CollectDialog_Subtitle", new object[] { "place", rank_index });
        }
    }

    public PeriodicLeaderboard GetLeaderboard()
    {
        return _leaderboard;
    }

    public int GetPlayerTopBoost()
    {
        string id = _eventContext.Tournament.GetPlayerTopBoostId();
        return BoostReward.GetBoostMultiplier(id);
    }

    // Leagues
    public bool canSurfaceLeagues
    { 
        get { return LeaderboardManager.areLeaguesEnabled; } 
    }
    public ProtoLeague getCurrentLeague 
    { 
        get 
        { 
            // Null when the tournament or its leaderboard is missing; the league getters below
            // then fall to their empty or false results, because an is-check on null fails.
            return _eventContext.Tournament != null && _eventContext.Tournament.Leaderboard != null ? _eventContext.Tournament.Leaderboard.CurrentLeague : null;
        } 
    }
    public string getLeagueIcon 
    { 
        get 
        { 
            if (getCurrentLeague is ProtoRealLeague)
            {
                return ((ProtoRealLeague)getCurrentLeague).leagueIcon;
            }
            return string.Empty;
        } 
    }
    public string getLeagueNumber 
    {  
        get 
        {
            if (getCurrentLeague is ProtoRealLeague)
            {
                return ((ProtoRealLeague)getCurrentLeague).GetLeagueNumber();
            }
            return string.Empty;
        }
    }
    public bool doesCurrentLeagueHaveNumber
    {
        get
        {
            if (getCurrentLeague is ProtoRealLeague)
            {
                // A level of 0 or below counts as having no number.
                return ((ProtoRealLeague)getCurrentLeague).leagueLevel > 0;
            }
            return false;
        }
    }
    public string getCurrentLeagueCategory
    {
        get
        {
            if (getCurrentLeague is ProtoRealLeague)
            {
                return ((ProtoRealLeague)getCurrentLeague).GetLeagueCategory();
            }
            return string.Empty;
        }
    }
    public string getCurrentLeagueName
    {
        get
        {
            if (getCurrentLeague is ProtoRealLeague)
            {
                return ((ProtoRealLeague)getCurrentLeague).GetLeagueName();
            }
            return string.Empty;
        }
    }

    public string placedText
    {
        get
        {
            // Reads the snapshot player's rank, which can differ from the live rank
            // GetPlayerPlaced uses.
            string rank_index = ZLoc.T2("Dialogs", "Place_" + WellezoConvert.ToStringInvariant(_leaderboardSnapshot.Player.Rank + 1));
            return ZLoc.T2("Dialogs", "WeeklyChallenge_CollectDialog_Subtitle", new object[] { "place", rank_index });
        }
    }
}
