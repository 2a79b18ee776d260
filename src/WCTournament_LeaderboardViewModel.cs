/*
 * Supplies the member list for one tournament leaderboard and keeps it current. Initialize takes
 * the event context, subscribes to leaderboard score updates and to reel spin start and complete,
 * then fills the cached members. Score updates that arrive while the reels spin are only flagged,
 * then applied when the spin completes. Child row view models call back into GetLeaderboard,
 * GetPlayerBoostIds and GetPlayerTopBoostId.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ViewModel the list of members for the leaderboard
/// </summary>
public class WCTournament_LeaderboardViewModel : ViewModelBase
{
    // Tournament Manager to get the current leaderboards/members
    private WeeklyChallengeEventV2Manager.EventContext _eventContext = null;
    /// <summary>
    /// Taken from the event context once in Initialize; score updates carrying another id are
    /// ignored.
    /// </summary>
    private PeriodicLeaderboard _leaderboard = null;
    /// <summary>
    /// Snapshot of the members, replaced on each refresh.
    /// </summary>
    private List<BaseLeaderboardMember> _cachedMembers = null;
    /// <summary>
    /// True between spin start and spin complete. While it is set, a matching score update only
    /// sets _pendingUpdate instead of refreshing.
    /// </summary>
    private bool _reelsSpinning = false;
    private bool _pendingUpdate = false;

    private GameObject _scrollableHitzone;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // Check the concrete type and validate the model count.
        if (models.Length != 1 || !(models[0] is WeeklyChallengeEventV2Manager.EventContext))
            return;

        _eventContext = (models[0] as WeeklyChallengeEventV2Manager.EventContext);

        _leaderboard = _eventContext.Tournament.Leaderboard;

        // All three events are static and are removed again in OnDestroy.
        LeaderboardManager.OnLeaderboardScoresUpdated += HandleLeaderboardScoresUpdated;
        WCTournament_ReelViewModel.OnSpinStart += WCTournament_ReelViewModel_OnSpinStart;
        WCTournament_ReelViewModel.OnSpinComplete += WCTournament_ReelViewModel_OnSpinComplete;

        base.Initialize(parent, models);

        // Passing true lets this first refresh fetch data for friends SocialManager does not know
        // yet.
        UpdateCachedMembers(true);
    }

    private void UpdateCachedMembers(bool addMissing)
    {
        _cachedMembers = _leaderboard.GetMembers(true);

        // Player ids of friend members that have no SocialManager record.
        List<string> UnknownGameFriends = new List<string>();
        foreach (var m in _cachedMembers)
        {
            if (m is RealLeaderboardMember)
            {
                var fri = SocialManager.Instance.GetFriendByPID(m.PlayerId);
                if (fri == null)
                {
                    UnknownGameFriends.Add(m.PlayerId);
                }
            }
        }

        if (addMissing && UnknownGameFriends.Count > 0)
        {
            // The callback refreshes with addMissing false, so ids still unknown after the fetch
            // don't trigger another request.
            SocialManager.Instance.GetGameDataForFriends(UnknownGameFriends, () =>
            {
                UpdateCachedMembers(false);
            });
        }



        // Notifies without waiting for the fetch, so the list shows at once and again after the
        // callback runs.
        NotifyAllPropertiesChanged();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        LeaderboardManager.OnLeaderboardScoresUpdated -= HandleLeaderboardScoresUpdated;
        WCTournament_ReelViewModel.OnSpinStart -= WCTournament_ReelViewModel_OnSpinStart;
        WCTournament_ReelViewModel.OnSpinComplete -= WCTournament_ReelViewModel_OnSpinComplete;
    }

    private void WCTournament_ReelViewModel_OnSpinStart()
    {
        _reelsSpinning = true;
    }

    private void WCTournament_ReelViewModel_OnSpinComplete()
    {
        // A complete event with no matching start is ignored.
        if (_reelsSpinning)
        {
            _reelsSpinning = false;
            if (_pendingUpdate)
            {
                UpdateCachedMembers(true);
                _pendingUpdate = false;
            }
        }
    }

    private void HandleLeaderboardScoresUpdated(string leaderboardId, AbstractLeaderboard leaderboard)
    {
        if (leaderboardId == _leaderboard.Id)
        {
            if (_reelsSpinning)
            {
                _pendingUpdate = true;
            }
            else
            {
                UpdateCachedMembers(true);
            }
        }
    }

    public BaseLeaderboardMember[] GetMembers
    {
        get
        {
            // Returns a new array on each call, so callers can't alter the cached list.
            return _cachedMembers.ToArray();
        }
    }

    public int GetPlayerIndex
    {
        get
        {
            // Rank as reported by the leaderboard, or 0 when there is none.
            return _leaderboard != null ? _leaderboard.GetCurrentRank() : 0;
        }
    }

    public PeriodicLeaderboard GetLeaderboard()
    {
        return _leaderboard;
    }

    public List<string> GetPlayerBoostIds()
    {
        return _eventContext.Tournament.GetPlayerBoostIds();
    }

    public string GetPlayerTopBoostId()
    {
        return _eventContext.Tournament.GetPlayerTopBoostId();
    }

    public GameObject GetScrollableHitzone
    {
        get
        {
            // The cached hit zone is searched for again when it is missing or inactive in the
            // hierarchy. If no UIDragScrollView child is found, the previous value is returned.
            if (_scrollableHitzone == null || !_scrollableHitzone.activeInHierarchy)
            {
                UIDragScrollView dragScrollView = base.gameObject.GetComponentInChildren<UIDragScrollView>();
                if (dragScrollView != null)
                {
                    _scrollableHitzone = dragScrollView.gameObject;
                }
            }

            return _scrollableHitzone;
        }
    }

    public bool canSurfaceLeagues
    {
        get
        {
                return LeaderboardManager.areLeaguesEnabled;
        }
    }

    public ProtoLeague getCurrentLeague
    {
        get
        {
            if (_eventContext.Tournament != null &&
                _eventContext.Tournament.Leaderboard != null)
            {
                return _eventContext.Tournament.Leaderboard.CurrentLeague;
            }
            return null;
        }
    }
}
