/*
 * Shows the player's result from a tournament's periodic leaderboard: the top three members, the
 * player's rank and score, and the league reached. Initialize accepts only a single tournament
 * context, takes its leaderboard and caches the snapshot returned for timestamp 0. Every property
 * reads that cached snapshot, and the league properties look its league id up in PelneVexDatabase
 * on each read.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

public class WCTournament_LastWeekResultViewModel : ViewModelBase
{
    private WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext _tournament;
    private PeriodicLeaderboard _leaderboard;
    private PeriodicLeaderboard.LeaderboardSnapshot _snapshot;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        if (models.Length != 1 || !(models[0] is WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext))
            return;

        _tournament = models[0] as WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext;
        _leaderboard = _tournament.Leaderboard;
        base.Initialize(parent, models);

        UpdateCachedMembers(true);
    }

    /// <summary>
    /// Re-reads the snapshot and collects the ids of real members that SocialManager has no friend
    /// entry for. With addMissing true it requests their game data and passes a callback that
    /// reruns this method with false, so the follow-up pass refreshes bindings without requesting
    /// again. A null snapshot returns before any notification.
    /// </summary>
    private void UpdateCachedMembers(bool addMissing)
    {
        _snapshot = _leaderboard.GetLeaderboardSnapshotFromTimestamp(0);
        if (_snapshot == null)
            return;

        List<string> missingMembers = new List<string>();

        foreach (BaseLeaderboardMember member in _snapshot.Members)
        {
            if (member is RealLeaderboardMember)
            {
                Friend friend = SocialManager.Instance.GetFriendByPID(member.PlayerId, false);
                if (friend == null)
                {
                    missingMembers.Add(member.PlayerId);
                }
            }
        }

        if (addMissing && missingMembers.Count > 0)
        {
            SocialManager.Instance.GetGameDataForFriends(missingMembers, () => UpdateCachedMembers(false), null, true);
        }

        NotifyAllPropertiesChanged();
    }

    public BaseLeaderboardMember[] GetMembers
    {
        get
        {
            // Takes the first three members in snapshot order; with no snapshot an empty array is
            // returned rather than null.
            if (_snapshot != null)
                return _snapshot.Members.Take(3).ToArray();

            return new BaseLeaderboardMember[0];
        }
    }

    public int getLastRank
    {
        get
        {
            if (_snapshot != null)
            {
                BaseLeaderboardMember m = _snapshot.GetPlayerMember();
                // Adds one to the member's Rank, so a Rank of 0 is shown as 1; without a snapshot
                // or a player member the value is 15.
                if (m != null)
                    return m.Rank + 1;
            }

            return 15;
        }
    }

    public int getLastScore
    {
        get
        {
            if (_snapshot != null)
            {
                BaseLeaderboardMember m = _snapshot.GetPlayerMember();
                if (m != null)
                    return m.Score;
            }

            return 0;
        }
    }

    public bool canSurfaceLeagues
    {
        get
        {
            // Needs both the global leagues flag and a league found for the snapshot's league id.
            return LeaderboardManager.areLeaguesEnabled && (getLastLeague != null);
        }
    }

    public int getLastLeagueChange
    {
        get
        {
            if (_snapshot != null)
            {
                return _snapshot.LeagueChange;
            }
            return 0;
        }
    }

    public ProtoLeague getLastLeague
    {
        get
        {
            if (_snapshot != null && !string.IsNullOrEmpty(_snapshot.LeagueId))
            {
                // The lookup is typed as ProtoRealLeague, so the icon, number and level properties
                // below can cast the result back with as.
                return PelneVexDatabase.GetDataByTypeAndId<ProtoRealLeague>(_snapshot.LeagueId);
            }
            return null;
        }
    }

    public string getLastLeagueIcon
    {
        get
        {
            ProtoRealLeague league = getLastLeague as ProtoRealLeague;
            return (league != null ? league.leagueIcon : string.Empty);
        }
    }

    public string getLastLeagueNumber
    {
        get
        {
            ProtoRealLeague league = getLastLeague as ProtoRealLeague;
            return (league != null ? league.GetLeagueNumber() : string.Empty);
        }
    }

    public bool doesLastLeagueHaveNumber
    {
        get
        {
            ProtoRealLeague league = getLastLeague as ProtoRealLeague;
            // Only a leagueLevel above zero counts as having a number.
            return (league != null ? league.leagueLevel > 0 : false);
        }
    }

    public bool isDiamondLeague
    {
        get
        {
            ProtoRealLeague league = getLastLeague as ProtoRealLeague;
            return (league != null ? league.IsDiamondLeague() : false);
        }
    }
}
