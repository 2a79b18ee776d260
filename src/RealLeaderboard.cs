/*
 * Runs a periodic league leaderboard. It keeps a local list of members in line with a server board
 * reached through a lazily built DAO, and it stores each period in a history that is saved to and
 * restored from the user blob. SetupLeaderboard starts a period and copies its members into
 * _members. SetPlayerScore and RefreshScores then update that list while the period runs.
 * TurnoverLeaderboardData ends the period, GetFinalScores marks it final from server data, and
 * ProcessLeaguePromotion moves the player between leagues. Along the way it picks a tier for the
 * player, with separate tiers for cheaters, notices players who passed the local player, and
 * offers board members as friend recommendations.
 */
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.LeaderboardsV2Model;
using UnityEngine;


public class RealLeaderboard : PeriodicLeaderboard, System.IDisposable, IRecommendedFriendProvider
{
    /// <summary>
    /// _history.Current is the period in play; while it is not Final, its Members and _members hold
    /// the same member objects.
    /// </summary>
    private LeaderboardHistory _history = new LeaderboardHistory();

    // DAO tracks weekly league data
    private SVLeaderboardDAO _leaderboardObject;

    // Track players that passed us on the leaderboard
    private SODictionary<PassedPlayerInfo> _passedPlayers = new SODictionary<PassedPlayerInfo>();
    /// <summary>
    /// Remembers the board index another player held before passing the local player, when that was
    /// seen, and whether it has been handled.
    /// </summary>
    private class PassedPlayerInfo
    {
        public int oldRank;
        public long timestamp;
        public bool processed;
        public PassedPlayerInfo(int rank)
        {
            this.oldRank = rank;
            // ProcessPassedPlayers drops an entry once two hours have passed since this timestamp.
            this.timestamp = SVTime.CurrentUnix();
            this.processed = false;
        }
    }
    
    private ProtoRealLeaderboard _protoData;
    public ProtoRealLeaderboard RealProtoData
    {
        get { return _protoData; }
    }

    /// <summary>
    /// Keyed by player id, so each member yields the same recommendation object on later calls; its
    /// rank text is set only when the entry is first created.
    /// </summary>
    private Dictionary<string, GraphRecommendedFriend> _cachedRecommendations = new Dictionary<string, GraphRecommendedFriend>();

    public RealLeaderboard(ProtoRealLeaderboard leaderboardData)
        : base(leaderboardData)
    {
        // Kept for the server key, period length, league ids and matchmaking curve used
        // throughout.
        this._protoData = leaderboardData;
    }

    public override void Initialize(long lastSeenTimestamp)
    {
        base.Initialize(lastSeenTimestamp);

        if (GraphManager.Instance != null)
        {
            // Paired with the unregister call in Dispose.
            GraphManager.Instance.Recommended.RegisterRecommendedFriendProvider(this, GraphManager.RecommendationProviderRank.BASIC);
        }

        if (this.CurrentLeague == null)
        {
            this.AssignPlayerToLeague();
        }

        // Handles a period that is already running while the stored league differs from the
        // current one. The period is moved to the new league, and SetCurrentTier resets its
        // members to the player alone before fetching again.
        if (this.IsActive && this.IsInitialized && this.CurrentLeague != null)
        {
            LeaderboardHistory.PeriodData info = this._history.Current;
            if (info != null && info.League != this.CurrentLeague.id)
            {
                // Leveling up while actively playing the leaderboard
                // adjust the current data
                info.League = this.CurrentLeague.id;
                this.SetCurrentTier(this.GetIdealTier());
            }
        }
    }

    public void CheckForCheaters()
    {
        // A player flagged during an active period is moved straight into the cheater tier, which
        // clears the board for that tier.
        if (this.IsActive && this.IsInitialized && this.IsCheater())
        {
            this.SetCurrentTier(this.GetCheaterTier());
        }
    }

    // Called after leaderboard turned on or initialized
    protected override void SetupLeaderboard()
    {
        base.SetupLeaderboard();

        // Called before the null check because it fills CurrentLeague with the first league, or
        // with the no-league entry when leagues are disabled.
        this.AssignPlayerToLeague();
        if (this.CurrentLeague == null)
        {
            return;
        }

        // Proto data should not be null because the initialize call should be tied to a low level API being ready
        if (this._protoData == null)
        {
            return;
        }

        LogDiagnostic("Starting new leaderboard at startTime=" + this.StartTimestamp);

        // The ideal tier is computed once, tracked as a stat and stored on the new period;
        // leaderboardObject later reads it through GetCurrentTier.
        string idealTier = this.GetIdealTier();
        StatManager.Instance.TrackCount("game_stats", "wpc_leaderboard_tier", idealTier, 1);

        // Set new data
        this._history.StartPeriod(this.StartTimestamp, this.CurrentLeague.id, idealTier);

        // The DAO is disposed so the next leaderboardObject access builds one for the new tier.
        // _members is then refilled from the new period's member objects.
        this.DisposeDAO();
        this._members.Clear();
        foreach (BaseLeaderboardMember member in this._history.Current.Members)
        {
            this._members.Add(member);
        }

        // The stored score is pushed into the new board before fetching server scores, so the
        // local player is ranked from the start.
        this.SetPlayerScore(this.GetPlayerScore());
        this.RefreshScores();

        SVGameManager.RequestSaveUserBlob();

        LeaderboardManager.RaiseLeaderboardStarted(this);
    }
    
    public static void LogDiagnostic(string format, params object[] args)
    {
    }

    protected override void TurnoverLeaderboardData(long lastActiveStartTimestamp)
    {
        // Runs only while the current period is unfinished. EndPeriod receives the live members
        // before _members is emptied, and a period already marked Final is left alone.
        LeaderboardHistory.PeriodData info = this._history.Current;
        if (info != null && !info.Final)
        {
            this._history.EndPeriod(this._members);
            this._members.Clear();
            SVGameManager.RequestSaveUserBlob();

            LeaderboardManager.RaiseLeaderboardEnded(this);
        }
    }

    /************************************************ DATA ***************************************************************/

    // Refresh data and pass back sorted list from server
    public override void RefreshScores(System.Action<bool> callback = null, bool forceUpdate = false)
    {
        // Inactive, uninitialized or locked boards (leaderboardObject is null when locked) skip
        // the request and report false through OnRefreshScoresCompleted.
        if (this.IsActive && this.IsInitialized && this.leaderboardObject != null)
        {
            // The tier is captured before the request. A tier switch in the meantime disposes the
            // DAO, and the rebuilt one has a new Tier, so the late response is ignored.
            string snapshotTier = this.leaderboardObject.Tier;
            string playerId = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);

            this.leaderboardObject.GetScoreboardData(playerId,
            (bool success, List<LeaderboardPlayerData> data) =>
            {
                if (success && data != null && this.leaderboardObject != null && snapshotTier == this.leaderboardObject.Tier)
                {
                    this.RefreshScores(this._members, data);
                    this.SortBoard();
                    SVGameManager.RequestSaveUserBlob();

                    // Passed-player notifications are only evaluated on forced refreshes.
                    if (forceUpdate)
                    {
                        this.ProcessPassedPlayers();
                    }
                }

                // The callback always runs; on failure it receives false and the board is neither
                // re-sorted nor announced.
                this.OnRefreshScoresCompleted(callback, success);
            }, forceUpdate);
        }
        else
        {
            this.OnRefreshScoresCompleted(callback, false);
        }
    }

    // Update local members data by the given provied leaderboard player data
    private void RefreshScores(List<BaseLeaderboardMember> members, List<LeaderboardPlayerData> data)
    {
        // Merges server rows into the given list, which is either _members or a stored period's
        // Members in GetFinalScores. Rows without a player id are skipped.
        if (data != null)
        {
            string playerId = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
            foreach (LeaderboardPlayerData pp in data)
            {
                if (string.IsNullOrEmpty(pp.PlayerId))
                {
                    continue;
                }

                // The local player may be stored under the id "me", so a server row carrying the
                // real player id matches that entry.
                BaseLeaderboardMember member = members.Find(m => m.PlayerId == pp.PlayerId || (m.PlayerId == "me" && pp.PlayerId == playerId));

                if (member == null)
                {
                    // Rare to have an item that is in the player's leaderboard yet not in our local copy of data
                    // Probably only when we are restoring data from a UUID and some timing conditions on the server aren't ideal
                    member = new RealLeaderboardMember(pp);
                    // A row missing locally is only added while the list is under the league's
                    // participant count; otherwise the new member is built and its score set, but
                    // it is never stored.
                    if (members.Count < this.CurrentLeague.numParticipants)
                    {
                        members.Add(member);
                    }
                }
                else if (member is RealLeaderboardMember)
                {
                    (member as RealLeaderboardMember).Setup(pp);
                }

                // Scores only go up. For example, a local 500 against a server 450 stays 500,
                // while a server 600 raises it to 600.
                int score = (int)pp.Score;
                if (score > member.Score)
                {
                    // Maximize score to be at least what we got from the server
                    member.Score = score;
                }
            }
        }
    }

    // Raises the refresh scores completed event.
    private void OnRefreshScoresCompleted(System.Action<bool> callback, bool success)
    {
        // Sorting and the update event happen only on success; the callback may be null.
        if (success)
        {
            this.SortBoard();
            LeaderboardManager.RaiseLeaderboardUpdated(this);
        }

        if (callback != null)
        {
            callback(success);
        }
    }

    // Set user's final score
    public override void SetPlayerScore(int score)
    {
        // Nothing changes while inactive, neither the score, the ranking nor the server.
        if (!this.IsActive)
        {
            return;
        }

        // Sort before adjusting so we have a snapshot of before/after
        this.SortBoard();
        // The ranking is taken by id before and after the score change so DetectPassedPlayers can
        // compare board positions.
        List<string> oldRanking = this._members.Select(x => x.PlayerId).ToList();

        // Adjust player's score locally
        base.SetPlayerScore(score);

        // Sort after adjusting
        this.SortBoard();
        List<string> newRanking = this._members.Select(x => x.PlayerId).ToList();

        // Check players that just passed us
        this.DetectPassedPlayers(oldRanking, newRanking);

        // Only positive scores are sent to the server, and the reply is ignored.
        SVGameManager.RequestSaveUserBlob();

        // Send request to server to update gef API
        if (this.leaderboardObject != null && score > 0)
        {
            this.leaderboardObject.SetScore(score, 
            (bool success, LeaderboardPlayerData data) =>
            {
                // No need to sort - local data was already sorted and the server stored what we sent over
            }, false);
        }
    }

    /// <summary>
    /// Indices are board positions with 0 at the top, and the local player is found by the id "me".
    /// The method proceeds only when the player's index grew. For example, it goes on when the
    /// player moves from index 2 to index 4, and it stops when the player moves from 4 to 2 or
    /// keeps the same index.
    /// </summary>
    private void DetectPassedPlayers(List<string> oldRanking, List<string> newRanking)
    {
        // Check for drop
        int oldRank = oldRanking.FindIndex(id => id == "me");
        // If "me" is not in either ranking, either index is -1 and nothing is recorded.
        int newRank = newRanking.FindIndex(id => id == "me");
        if (oldRank < 0 || newRank < 0 || oldRank <= newRank)
        {
            // Did not drop
            return;
        }
        // Both settings are read as numbers and cast to int: the first bounds the old index and
        // the second sets the minimum score.
        int nearbyRank = (int)PelneVexDatabase.GetSetting("Leaderboard_Passed_MaxRank");
        int minScore = (int)PelneVexDatabase.GetSetting("Leaderboard_Passed_MinScore");

        // Player dropped
        for (int i = 0; i < oldRank; i++)
        {
            string otherPlayerID = oldRanking[i];
            // An id already recorded is not recorded again until ProcessPassedPlayers removes it
            // as stale.
            if (_passedPlayers.ContainsKey(otherPlayerID))
            {
                continue;
            }

            BaseLeaderboardMember member = this._members.Where(x => (x.PlayerId == otherPlayerID)).FirstOrDefault();
            int score = (member != null) ? member.Score : 0;

            if (score >= minScore && i < nearbyRank)
            {
                // Check if the player actually moved down on the leaderboard
                // Note that we check for this at the end too, but we do it here to avoid adding players
                // to the passed list if we don't need to
                int otherNewRank = newRanking.FindIndex(id => id == otherPlayerID);
                // The other player is recorded only if its index grew and it now sits below the
                // local player's new index.
                if (otherNewRank > i && otherNewRank > newRank)
                {
                    _passedPlayers.Add(otherPlayerID, new PassedPlayerInfo(i));
                }
            }
        }
    }

    private void ProcessPassedPlayers()
    {
        // Check for passed players
        int currentRank = GetPlayerMember().Rank;
        if (currentRank < 0)
        {
            return;
        }

        long time = SVTime.CurrentUnix();
        List<string> toRemove = new List<string>();

        foreach (var kvp in _passedPlayers)
        {
            string otherPlayerID = kvp.Key;
            PassedPlayerInfo info = kvp.Value as PassedPlayerInfo;
            // An entry is dropped when its value is not a PassedPlayerInfo or when 7200 seconds (2
            // * 60 * 60) have passed since it was recorded.
            if (info == null || time > info.timestamp + 2 * 60 * 60)
            {
                // Very old data
                toRemove.Add(kvp.Key);
                continue;
            }

            if (!info.processed)
            {
                // Give the player a new ranking position
                int oldRank = info.oldRank;
                // The other player's index in the freshly sorted _members is compared with the
                // index it had when recorded and with the local player's rank.
                int newRank = this._members.FindIndex(x => x.PlayerId == otherPlayerID);
                if (newRank > oldRank && newRank > currentRank)
                {
                    // Send an informative push notification announcing that the player that just passed the local player
                    PushNotificationManager.Instance.LeaderboardManager_LeaderboardPassed(otherPlayerID);
                }
                // The entry is marked processed whether or not a notification went out, so each
                // entry notifies at most once. It stays in the dictionary until it goes stale,
                // which blocks re-recording.
                info.processed = true;
            }
        }

        foreach (string id in toRemove)
        {
            // Stale ids are collected first and removed after the loop, rather than while
            // enumerating the dictionary.
            _passedPlayers.Remove(id);
        }
    }

    // Replace local data with data from server based on the same time-frame
    public void GetFinalScores(System.Action<bool> callback)
    {
        // Update to make sure we are accurate
        Update();

        // Call API to get scores of week at startTime
        if (NeedFinalScores())
        {
            // NeedFinalScores guarantees a current, unfinished period here.
            LeaderboardHistory.PeriodData info = this._history.Current;
            long startTime = info.StartTime;
            // Counts how many whole periods separate the running board's start from the stored
            // period's start. For example, with periodSeconds 604800 and a 1209600-second gap, the
            // offset is 2; a partial period rounds down.
            int offset = Mathf.FloorToInt((float)(this.StartTimestamp - startTime) / (float)this._protoData.periodSeconds);
            LogDiagnostic("Get final scores for startTime=" + startTime + ", periodOffset=" + offset);
            Legacy.Wellezo.Dravalin.LeaderboardsV2.GetLeaderboardData(this._protoData.leaderboardServerKey, 0, 0, 32, info.Tier, false, true, offset, true, 
            new Legacy.Wellezo.Dravalin.LeaderboardsV2.Callback<LeaderboardData>(
            delegate(Legacy.Wellezo.Dravalin.LeaderboardsV2.CallbackArgs<LeaderboardData> cba)
            {
                if (cba.Result == Legacy.Wellezo.Dravalin.LeaderboardsV2.Result.Ok && cba.ResponseContainer.Data != null)
                {
                    LeaderboardData data = cba.ResponseContainer.Data;
                    // If the server's period number differs from the local number for the stored
                    // start time, the server data is not merged. The period can still be marked
                    // final below.
                    int periodNumber = this.GetPeriodNumber(startTime);
                    if (data.periodNumber != periodNumber)
                    {
                        // Time is incorrect, do not award final rank
                        LogDiagnostic("time cheating detected - don't adjust final rank");
                    }
                    else
                    {
                        // Server scores are merged into the stored period's members, not into
                        // _members.
                        this.RefreshScores(info.Members, data.PlayerData);
                        info.SortMembers();

                        int friendableCount = 0;
                        BaseLeaderboardMember currentMember = info.GetPlayerMember();
                        foreach (BaseLeaderboardMember member in info.Members)
                        {
                            if (member == currentMember)
                            {
                                continue;
                            }

                            // Members other than the player with a positive score and a rank index
                            // below 6 are reported with their score. All other members are
                            // reported as seen randomly.
                            if (member.Score > 0 && member.Rank < 6)
                            {
                                GraphManager.RaiseFriendableInteraction(member.PlayerId, GraphManager.FriendReason.COMPETED_WITH, member.Score.ToString());
                                ++friendableCount;
                            }
                            else
                            {
                                GraphManager.RaiseFriendableInteraction(member.PlayerId, GraphManager.FriendReason.SEEN_RANDOMLY, null);
                            }
                        }

                        SVGameManager.RequestSaveUserBlob();
                    }
                }
                else
                {
                    LogDiagnostic("No data for that period");
                }
                
                // Any result other than NetworkFail counts as success, so server errors and
                // missing data also finalize the period. Only network failures leave it open for
                // another try.
                bool success = (cba.Result != Legacy.Wellezo.Dravalin.LeaderboardsV2.Result.NetworkFail);
                if (success)
                {
                    // Change incomplete data to final data - but only if:
                    // 1) player reached the leaderboard server
                    // 2) OR server fail event happens (stop trying to get the data)
                    // Offline/NetworkFail results in false
                    info.Final = true;
                    SVGameManager.RequestSaveUserBlob();
                }

                callback(success);
            }));
        }
        else
        {            
            // With no unfinished period, there is nothing to fetch, and the call reports success.
            callback(true);
        }
    }

    public bool NeedFinalScores()
    {
        LeaderboardHistory.PeriodData info = this._history.Current;
        return (info != null && !info.Final);
    }

    // Get data for leaderboard using a timestamp
    public override LeaderboardSnapshot GetLeaderboardSnapshotFromTimestamp(long startTime)
    {
        LeaderboardSnapshot snapshot = null;
        // The snapshot always comes from _history.Current; startTime appears only in the log
        // message.
        this.Update();
        
        LeaderboardHistory.PeriodData info = this._history.Current;
        if (info != null)
        {
            ProtoLeague protoLeague = PelneVexDatabase.GetDataByTypeAndId<ProtoLeague>(info.League);
            BaseLeaderboardMember playerMember = info.GetPlayerMember();
            snapshot = new LeaderboardSnapshot();
            snapshot.StartTimestamp = info.StartTime;
            snapshot.LeagueId = info.League;
            snapshot.LeagueChange = info.LeagueChange;
            snapshot.Members = info.Members.ToArray();
            snapshot.Player = info.GetPlayerMember();
            // Throws if the stored period has no player member, because playerMember.Rank is read
            // directly.
            snapshot.RewardLootTableId = this.GetRewardsForLeagueAndPlacement(protoLeague, playerMember.Rank);
        }
        else
        {
            LogDiagnostic("Cannot find results for startTime=" + startTime);
        }

        return snapshot;
    }

    public ProtoRealLeagueReward GetRewardsForLeagueAndPlacement_Internal(ProtoLeague ll, int rank)
    {
        // rank is a 0-based index, while reward.rank is 1-based, so index 0 matches a reward with
        // rank 1. A negative index yields no reward.
        if (rank < 0)
        {
            return null;
        }

        ProtoRealLeague league = ll as ProtoRealLeague;
        // A league that is not a ProtoRealLeague falls back to CurrentLeague; AssignPlayerToLeague
        // only changes it when it is null or leagues are disabled.
        if (league == null)
        {
            // Fallback - update
            this.AssignPlayerToLeague();
            league = this.CurrentLeague as ProtoRealLeague;
        }

        ProtoRealLeagueReward matching = null;
        ProtoRealLeagueReward
            max = null;
        if (league != null && league.rewards != null)
        {
            // The loop tracks an exact match and the reward with the highest rank. If two rewards
            // share a rank, the later one wins the match.
            foreach (ProtoRealLeagueReward reward in league.rewards)
            {
                if ((rank + 1) == reward.rank)
                {
                    matching = reward;
                }
                if (max == null || reward.rank > max.rank)
                {
                    max = reward;
                }
            }
        }

        if (matching == null)
        {
            // Placements with no exact match get the reward with the highest rank. For example,
            // with rewards for ranks 1 to 3, index 9 gets the rank 3 reward.
            matching = max;
        }

        if (matching == null)
        {
            return null;
        }

        return matching;
    }

    // Get the correct reward table based on rank earned during tournament
    public override string GetRewardsForLeagueAndPlacement(ProtoLeague ll, int rank)
    {
        // Returns the loot table id of the chosen reward, or null when there is none.
        ProtoRealLeagueReward reward = GetRewardsForLeagueAndPlacement_Internal(ll, rank);

        if (reward != null)
        {
            return reward.lootTableId;
        }

        return null;
    }

    /************************************************ BLOB DATA ***************************************************************/

    private const string BLOBDATA_HISTORY = "his";

    public override BlobSaveDictionary GetBlobDataToSave()
    {
        // While the period is unfinished, the live scores in _members are copied into it before
        // the history is serialized under "his".
        LeaderboardHistory.PeriodData info = this._history.Current;
        if (info != null && !info.Final)
        {
            info.SetScores(this._members);
        }

        BlobSaveDictionary saveDictionary = base.GetBlobDataToSave();
        saveDictionary.Add(BLOBDATA_HISTORY, _history.GetBlobDataToSave());
        return saveDictionary;
    }

    public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        base.RestoreFromBlobData(membersAndValues);

        // The base restore may leave no league, so one is assigned before the history is rebuilt.
        if (this.CurrentLeague == null)
        {
            this.AssignPlayerToLeague();
        }

        Dictionary<string, object> historyValues = membersAndValues.GetDictionary(BLOBDATA_HISTORY);
        if (historyValues != null)
        {
            _history.RestoreFromBlobData(historyValues);
        }

        // _members is rebuilt only from an unfinished period; after a finished period it stays
        // empty until SetupLeaderboard starts a new one.
        _members.Clear();
        LeaderboardHistory.PeriodData info = this._history.Current;
        if (info != null && !info.Final)
        {
            foreach (BaseLeaderboardMember member in info.Members)
            {
                _members.Add(member);
            }
        }
    }

    /************************************************ LEADERBOARD ***************************************************************/

    public SVLeaderboardDAO leaderboardObject
    {
        get
        {
            // This getter has side effects. While the board is locked, it disposes any existing
            // DAO and returns null, so callers treat null as locked.
            if (!this.IsUnlocked)
            {
                this.DisposeDAO();
                return null;
            }

            if (_leaderboardObject == null)
            {
                // Prepare score object based on current tier
                // Score at the end becomes local data so it doesn't matter what tier the player is at during that time
                string tier = GetCurrentTier();
                this._leaderboardObject = new SVLeaderboardDAO(_protoData.leaderboardServerKey, tier,
                    () => RealLeaderboardMember.GetExtraDataPredicate(), "Leaderboard_DAOKillSwitchEnabled", "Leaderboard_DAOSyncRate");
            }

            return this._leaderboardObject;
        }
    }

    private void SetCurrentTier(string tier)
    {
        // Acts only on an unfinished period.
        LeaderboardHistory.PeriodData info = this._history.Current;
        if (info != null && !info.Final)
        {
            // Delete old data
            if (this.leaderboardObject != null)
            {
                string playerId = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
                // The old score is deleted from the previous board before DisposeDAO, while
                // leaderboardObject still carries the old tier's board name.
                LeaderboardsV2.DeleteScore(playerId, this.leaderboardObject.LeaderboardName, 0, null);
            }

            // Set new tier
            if (info.Tier != tier)
            {
                LogDiagnostic("Switching player tier from " + info.Tier + " to tier " + tier);
                info.Tier = tier;
            }

            // Setup new data
            this.DisposeDAO();
            // The board is reduced to the player alone and then refilled from the new tier's
            // server data, with the player's score resubmitted to that board.
            BaseLeaderboardMember member = info.GetPlayerMember();
            info.Members.Clear();
            info.Members.Add(member);
            this._members.Clear();
            this._members.Add(member);
            this.RefreshScores();
            this.SetPlayerScore(this.GetPlayerScore());
        }
    }

    // The tier the user is currently at
    public string GetCurrentTier()
    {
        // Returns an empty string when no period exists.
        LeaderboardHistory.PeriodData info = this._history.Current;
        if (info != null)
        {
            return info.Tier;
        }

        return string.Empty;
    }

    // The "proper" tier the user should be at, possibly not the same as the current tier during the tournament until the tournament started
    public string GetIdealTier()
    {
        // Cheaters go to a cheater tier. Other players get the league prefix, "_" and the matched
        // tier id. For example, a prefix "a" and tier id "2" give "a_2", and no match gives "a_".
        if (IsCheater())
        {
            return GetCheaterTier();
        }

        // Assumes CurrentLeague is a ProtoRealLeague here, unlike GetIdealLeagueTierId.
        ProtoRealLeague realLeague = this.CurrentLeague as ProtoRealLeague;
        return realLeague.tierPrefix + "_" + this.GetIdealLeagueTierId();
    }

	// Internal function for our real leaderboard to return the tier id.
	// Useful for when webpanel pushes custom boards 
	private string GetIdealLeagueTierId()
	{
        ProtoRealLeague realLeague = this.CurrentLeague as ProtoRealLeague;
        if (realLeague == null || realLeague.tiers == null || realLeague.tiers.Length <= 0)
        {
            return string.Empty;
        }

        // The first tier whose requirements evaluate true wins, so the order of the tiers array
        // sets their priority.
        foreach (ProtoRealLeagueTier tier in realLeague.tiers)
        {
            if (tier.requirements.EvaluateOrDefault())
            {
                return tier.tierId;
            }
        }

        return string.Empty;
	}

    public bool IsCheater()
    {
        // Key and score cheaters are always treated as cheaters. Other flagged players are treated
        // as cheaters only within the penalty window.
        if (!BehaviorAnalyzer.IsCheater())
        {
            return false;
        }

        if (BehaviorAnalyzer.IsKeyCheater() || BehaviorAnalyzer.IsScoreCheater())
        {
            return true;
        }

        int periodPenalty = (int)PelneVexDatabase.GetSetting("Leaderboard_Cheat_Penalty_InPeriods");
        if (periodPenalty > 0)
        {
            long now = SVTime.CurrentUnix();
            long lastCheatTimestamp = BehaviorAnalyzer.GetTimeOfLastCheat();
            // The window is counted in periods. With a penalty of 2 and a last cheat in period 10,
            // periods 11 and 12 still count, but period 13 does not. A penalty of zero or less
            // never catches these players.
            int periodsSinceLastCheat = this.GetPeriodNumber(now) - this.GetPeriodNumber(lastCheatTimestamp);
            if (periodsSinceLastCheat <= periodPenalty)
            {
                return true;
            }
        }

        return false;
    }

    public string GetCheaterTier()
    {
        ProtoRealLeague realLeague = this.CurrentLeague as ProtoRealLeague;
        // Key and score cheaters get the "_c" suffix, and other penalized players get "_tc".
        if (BehaviorAnalyzer.IsKeyCheater() || BehaviorAnalyzer.IsScoreCheater())
        {
            return realLeague.tierPrefix + "_c";
        }

        return realLeague.tierPrefix + "_tc";
    }

    public int GetLastResultRank()
    {
        // Returns a 1-based place from the stored period, or 0 when there is no period or no
        // player member.
        LeaderboardHistory.PeriodData info = this._history.Current;
        if (info != null)
        {
            BaseLeaderboardMember playerMember = info.GetPlayerMember();
            if (playerMember != null)
            {
                return playerMember.Rank + 1;
            }
        }

        return 0;
    }

    // Get the score for matching up boards
    public int GetMatchmakingScore()
    {
        // The matchmaking curve value is rounded to the nearest whole number.
        return Mathf.RoundToInt(this._protoData.matchmakingScore.EvaluateOrDefault());
    }

    private int GetLeagueIndex(ProtoLeague current = null)
    {
        // The position of the league in leagueProtoIds, or -1 when leagues are disabled, no league
        // is set, or the id is not listed.
        int index = -1;
        if (current == null)
        {
            current = this.CurrentLeague;
        }

        if (current != null && LeaderboardManager.areLeaguesEnabled)
        {
            for (int i = 0; i < this._protoData.leagueProtoIds.Length; i++)
            {
                if (this._protoData.leagueProtoIds[i] == current.id)
                {
                    index = i;
                    break;
                }
            }
        }

        return index;
    }

    // Get adjacent league - used to get the league you might be at based on promotion/demotion
    public ProtoRealLeague GetAdjacentLeague(int offset, ProtoLeague current = null)
    {
        // Moves along leagueProtoIds by offset. For example, index 2 with offset +1 gives the
        // league at index 3. An unknown league or a target outside the array gives null, and
        // callers then keep the current league.
        ProtoRealLeague protoLeague = null;
        int index = GetLeagueIndex(current);
        if (index != -1)
        {
            // Adjust by given offset
            index += offset;

            // Protect out of bounds errors - stay in the same league
            if (index >= 0 && index < this._protoData.leagueProtoIds.Length)
            {
                protoLeague = PelneVexDatabase.GetDataByTypeAndId<ProtoRealLeague>(this._protoData.leagueProtoIds[index]);
            }
        }

        return protoLeague;
    }

    // Reset player's league based on available leagues and/or previously found known league index for the player
    private void AssignPlayerToLeague()
    {
        // With leagues enabled, an existing league is kept and only an empty one gets the first
        // listed league; with leagues disabled, the no-league entry always replaces the current
        // one.
        if (LeaderboardManager.areLeaguesEnabled)
        {
            ProtoRealLeague league = this.CurrentLeague as ProtoRealLeague;
            if (league == null)
            {
                // League is null
                string leagueId = this._protoData.leagueProtoIds.FirstOrDefault();
                this.CurrentLeague = PelneVexDatabase.GetDataByTypeAndId<ProtoRealLeague>(leagueId);
            }
        }
        else
        {
            // Just get the "no league" league for player
            this.CurrentLeague = PelneVexDatabase.GetDataByTypeAndId<ProtoRealLeague>(this._protoData.noLeaguesId);
        }
    }

    public void ProcessLeaguePromotion()
    {
        // The steps run in order: count the week for Diamond, read the offset from the last
        // placement, switch league, update the highest league reached and the promotion flag, then
        // store the offset in the period and track it as a stat.
        ProtoRealLeague league = this.CurrentLeague as ProtoRealLeague;
        if (league == null)
        {
            return;
        }

        if (league.leagueCategory == LeagueCategory.Diamond)
        {
            LeaderboardManager.IncrementWeeksDiamond();
        }

        // CheckLeaguePromotion may itself switch a player out of the no-league placeholder, and it
        // returns 0 in that case.
        int promotionOffset = this.CheckLeaguePromotion(this.GetLastResultRank());
        if (promotionOffset != 0)
        {
            // Get next league and track whether it's new to the player
            ProtoRealLeague nextLeag = this.GetAdjacentLeague(promotionOffset);
            // An edge league returns null or the same league, so no switch happens, but the
            // non-zero offset is still saved below.
            if (nextLeag != null && nextLeag != league)
            {
                LogDiagnostic("Promote/Demote from " + league.id + " to " + nextLeag.id);
                this.CurrentLeague = nextLeag;

                
                ProtoLeague maxLeagueBeenInto = LeaderboardManager.GetMaxLeague();
                // The comparison uses list indices, so a higher index counts as a higher league.
                // The first switch always sets the value when none is stored yet.
                if (maxLeagueBeenInto == null || this.GetLeagueIndex(this.CurrentLeague) > this.GetLeagueIndex(maxLeagueBeenInto))
                {
                    LeaderboardManager.SetMaxLeague(this.CurrentLeague);
                }
                
                if (promotionOffset > 0)
                {
                    // Track promotion for charms
                    InventoryHelper.SetFlag(CurrentLeague.id + "_Promotion", 1);
                }
            }
        }

        // Save offset
        LeaderboardHistory.PeriodData info = this._history.Current;
        if (info != null)
        {
            info.LeagueChange = promotionOffset;
            SVGameManager.RequestSaveUserBlob();
        }

        if (this.CurrentLeague != null)
        {
            string leagueStat;
            if (promotionOffset > 0)
            {
                leagueStat = "league_promotion";
            }
            else if (promotionOffset < 0)
            {
                leagueStat = "league_demotion";
            }
            else
            {
                leagueStat = "league_unchanged";
            }

            StatManager.Instance.TrackCount("game_actions", "wpc_leagues", leagueStat, this.CurrentLeague.id, 1);
        }
    }
    
    public bool StartInLeagues()
    {
        // Placement logic
        if (LeaderboardManager.areLeaguesEnabled && this.CurrentLeague != null && this.CurrentLeague.id == _protoData.noLeaguesId)
        {
            // Switch from the placeholder "no league" to the real starting leaderboard 
            this.CurrentLeague = null;
            // CurrentLeague is cleared first because AssignPlayerToLeague only fills an empty
            // league when leagues are enabled.
            this.AssignPlayerToLeague();
            return true;
        }
        return false;
    }

    public int CheckLeaguePromotion(int rank)
    {
        // A player just placed into leagues from the placeholder is neither promoted nor demoted
        // this time.
        if (StartInLeagues())
        {
            return 0;
        }

        ProtoRealLeague league = this.CurrentLeague as ProtoRealLeague;
        int resultOffset = 0;
        if (league != null && LeaderboardManager.areLeaguesEnabled)
        {
            // rank is 1-based, so 0 (no result) and values above the participant count give no
            // change. For example, with promoteRank 3, demoteRank 8 and 10 participants, rank 2
            // gives +1, rank 9 gives -1 and rank 5 gives 0. A threshold of 0 disables that
            // direction, and promotion is checked first.
            if (rank > 0 && rank <= this.CurrentLeague.numParticipants)
            {
                if (league.promoteRank > 0 && rank <= league.promoteRank)
                {
                    resultOffset = 1;
                }
                else if (league.demoteRank > 0 && rank >= league.demoteRank)
                {
                    resultOffset = -1;
                }
            }
        }

        return resultOffset;
    }

    /************************************************ RECOMMENDED FRIENDS ***************************************************************/
    public bool IsReadyToRecommendFriends()
    {
        // An inactive board counts as ready because it yields nothing; an active one needs
        // initialization and an unlocked DAO.
        return (!this.IsActive || (this.IsInitialized && this.leaderboardObject != null));
    }

    public IEnumerable<GraphRecommendedFriend> GetRecommendedFriends()
    {
        // Members are yielded lazily, so these checks run while the caller enumerates.
        if (this._members != null && this.IsActive)
        {
            foreach (BaseLeaderboardMember member in this._members)
            {
                if (member != null && !string.IsNullOrEmpty(member.PlayerId))
                {
                    // Skip self
                    if (member.PlayerId == SVGameManager.PlayerID.ToString() || member.PlayerId == "me")
                    {
                        continue;
                    }

                    // Skip friends
                    if (GraphManager.Instance.IsAlreadyFriend(member.PlayerId))
                    {
                        continue;
                    }

                    GraphRecommendedFriend recFriend;
                    // A member seen before returns the cached object, whose rank text is from when
                    // it was created.
                    if (!_cachedRecommendations.TryGetValue(member.PlayerId, out recFriend))
                    {
                        recFriend = new GraphRecommendedFriend(member.PlayerId, GraphManager.FriendReason.COMPETING_WITH);
                        recFriend.ExtraData = (member.Rank + 1).ToString();
                        recFriend.SetFriendData(false);
                        _cachedRecommendations.Add(member.PlayerId, recFriend);
                    }
                    yield return recFriend;
                }
            }
        }
    }

    public void DisposeDAO()
    {
        // Clearing the field lets the leaderboardObject getter build a fresh DAO on next access.
        if (this._leaderboardObject != null)
        {
            this._leaderboardObject.Dispose();
            this._leaderboardObject = null;
        }
    }

    public void Dispose()
    {
        // Releases the DAO and removes the registration made in Initialize.
        this.DisposeDAO();

        if (GraphManager.Instance != null)
        {
            GraphManager.Instance.Recommended.UnregisterRecommendedFriendProvider(this);
        }
    }
}
