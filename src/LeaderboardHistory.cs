/*
 * Keeps a short, newest-first history of leaderboard periods for the local player and converts it
 * to and from the user blob. StartPeriod pushes a new PeriodData to the front and trims the list
 * to four entries. EndPeriod writes final member scores into the newest entry, and both methods
 * request a blob save. Each PeriodData holds one period's league, tier and ranked members, plus a
 * rank-to-item map built from league rewards. Members are saved with a type tag so RestoreMember
 * can rebuild the right subclass, and restoring keeps the saved newest-first order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Wellezo.Core.Util;


internal class LeaderboardHistory
{
    public LeaderboardHistory()
    {

    }

    /// <summary>
    /// Returns the newest period, because StartPeriod always inserts at index 0; null when the
    /// history is empty.
    /// </summary>
    public PeriodData Current
    {
        get { return _periodHistory.FirstOrDefault(); }
    }

    /// <summary>
    /// Linear search by exact start time that returns null when nothing matches; StartPeriod relies
    /// on that null to reject duplicates.
    /// </summary>
    public PeriodData GetData(long startTime)
    {
        return _periodHistory.Find(x => x.StartTime == startTime);
    }

    public void StartPeriod(long newStartTime, string league, string tier)
    {
        var data = GetData(newStartTime);
        // A start time of 0 is rejected, and so is one already stored, so calling StartPeriod
        // again for the same period keeps its existing data and scores.
        if (data != null || newStartTime == 0)
        { 
            // data for that period already exists or new start period invalid.
            return;
        }

        data = new PeriodData();
        data.StartTime = newStartTime;
        data.League = league;
        data.Tier = tier;
        // Inserting at the front keeps the list newest-first, which Current and the saved order
        // both depend on.
        _periodHistory.Insert(0, data);

        // Drops entries from the end, the oldest, until at most maxPeriodHistory remain; e.g. with
        // four stored, inserting a fifth removes the one now at index 4.
        while (_periodHistory.Count > maxPeriodHistory)
        {
            _periodHistory.RemoveAt(_periodHistory.Count - 1);
        }

        SVGameManager.RequestSaveUserBlob();    
    }

    public void EndPeriod(List<BaseLeaderboardMember> members)
    {
        // Scores always go to the newest period; if no period was ever started, nothing is written
        // or saved.
        var data = Current;
        if (data == null)
        {
            return;
        }

        data.SetScores(members);
        RealLeaderboard.LogDiagnostic("EndPeriod " + data.ToString());

        SVGameManager.RequestSaveUserBlob();
    }
    
    public void RestoreFromBlobData(Dictionary<string, object> savedData)
    {
        // Clearing first means the restored entries replace whatever was in memory rather than
        // merging with it.
        _periodHistory.Clear();

        // Load history
        var httList = savedData.GetList("history");
        if (httList != null)
        {
            for (int i = 0, len = httList.Count; i < len; i++)
            {
                // Entries are appended in saved order, so index 0 is again the newest period.
                PeriodData data = new PeriodData(httList[i]);
                _periodHistory.Add(data);
                RealLeaderboard.LogDiagnostic("Restored history {0}", data.ToString());
            }
        }
    }

    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary data = new BlobSaveDictionary();

        // Periods are written in list order, newest first, matching what RestoreFromBlobData
        // expects.
        BlobSaveList list = new BlobSaveList();
        for (int i = 0, len = _periodHistory.Count; i < len; i++)
        {
            var periodData = _periodHistory[i];
            list.Add(periodData.GetBlobDataToSave());
        }
        data.Add("history", list);

        return data;
    }


    /// <summary>
    /// Upper bound enforced in StartPeriod; periods beyond it are discarded.
    /// </summary>
    private const int maxPeriodHistory = 4;
    private List<PeriodData> _periodHistory = new List<PeriodData>();

    public class PeriodData
    {
        public long StartTime = 0;
        public string League = string.Empty;
        public int LeagueChange = 0; // no change, promotion, demotion
        public string Tier = string.Empty;
        public List<BaseLeaderboardMember> Members = null;
        public bool Final = false;

        /// <summary>
        /// The player entry added here means GetPlayerMember finds a match in a freshly started
        /// period.
        /// </summary>
        public PeriodData()
        {
            // Create default result; the player by themselves
            // so that we have one tie to the assigned Period.
            Members = new List<BaseLeaderboardMember>();
            Members.Add(new PlayerLeaderboardMember());
        }

        public PeriodData(Dictionary<string, object> data)
        {
            RestoreFromBlobData(data);
        }

        public void RestoreFromBlobData(Dictionary<string, object> data)
        {
            // Each field falls back to its current value when its key is missing, which on a new
            // instance is the field initializer, e.g. StartTime 0.
            StartTime = data.GetOrDefault<string, long>("time", StartTime);
            League = data.GetOrDefault<string, string>("league", League);
            LeagueChange = data.GetOrDefault<string, int>("lc", LeagueChange);
            Tier = data.GetOrDefault<string, string>("tier", Tier);
            Final = data.GetOrDefault<string, bool>("final", Final);
            
            // Members comes only from the blob; entries with a missing or unknown type tag are
            // dropped because RestoreMember returns null for them.
            Members = new List<BaseLeaderboardMember>();

            Members.Clear();
            var list = data.GetList<Dictionary<string,object>>(BLOBDATA_MEMBERLIST);
            if (list != null)
            {
                foreach (var mem in list)
                {
                    if (mem != null)
                    {
                        var member = RestoreMember(mem);
                        if (member != null)
                        {
                            Members.Add(member);
                        }
                    }
                }
            }

            // _animals is replaced only when the saved entry has an animal map; otherwise it stays
            // null.
            var animals = data.GetDictionary<string, string>(BLOBDATA_ANIMALLIST);
            if (animals != null)
            {
                _animals = new Dictionary<string, string>();
                foreach (var kvp in animals)
                {
                    _animals.Add(kvp.Key, kvp.Value);
                }
            }

            // always add the player.
            if (GetPlayerMember() == null)
            {
                // Guarantees a player member after restore even when the saved list had none, so
                // ToString can read its score and rank.
                Members.Add(new PlayerLeaderboardMember());
            }
        }

        public BlobSaveDictionary GetBlobDataToSave()
        {
            BlobSaveDictionary data = new BlobSaveDictionary();
            // These keys must match the ones RestoreFromBlobData reads; renaming one here loses
            // that field on load.
            data.Add("time", StartTime);
            data.Add("league", League);
            data.Add("lc", LeagueChange);
            data.Add("tier", Tier);
            data.Add("final", Final);

            BlobSaveList list = new BlobSaveList();
            foreach (var mem in Members)
            {
                if (mem != null)
                {
                    list.Add(SaveMember(mem));
                }
            }
            data.Add(BLOBDATA_MEMBERLIST, list);

            // If this is the active period, add animals as of right now.
            if (!Final && !string.IsNullOrEmpty(League))
            {
                // For a period that is not final, the map is rebuilt on every save from the
                // league's rewards, keyed by each reward entry's rank as an invariant string, with
                // the item id of rewards whose proto item is a ProtoMill.
                var leagueData = PelneVexDatabase.GetDataByTypeAndId<ProtoRealLeague>(League);
                if (leagueData != null)
                {
                    _animals = new Dictionary<string, string>();
                    foreach (var tierReward in leagueData.rewards)
                    {
                        List<BaseReward> rewards = LootTableManager.Instance.PeekRewards(tierReward.lootTableId, null);
                        foreach (var r in rewards)
                        {
                            if (r.ProtoItem is ProtoMill)
                            {
                                _animals.Add(WellezoConvert.ToStringInvariant(tierReward.rank), r.ItemId);
                            }
                        }
                    }
                }
            }

            // A final period keeps the map it had when last restored or saved while active, so it
            // reflects the rewards as of that time.
            if (_animals != null)
            {
                BlobSaveDictionary animalData = new BlobSaveDictionary();
                foreach (var kvp in _animals)
                {
                    animalData.Add(kvp.Key, kvp.Value);
                }
                data.Add(BLOBDATA_ANIMALLIST, animalData);
            }

            return data;
        }

        override public string ToString()
        {
            // Relies on a player member being present, which both constructors ensure.
            var player = GetPlayerMember();
            return StartTime.ToString() + " - tier=" + Tier + ", score=" + player.Score + ", rank=" + player.Rank + "/" + Members.Count + ", final=" + Final;
        }

        public void SetScores(List<BaseLeaderboardMember> members)
        {
            // An empty input list leaves the existing members and ranks untouched, so it cannot
            // erase a stored result.
            if (members.Count > 0)
            {
                Members.Clear();
                foreach (var mem in members)
                {
                    Members.Add(mem);
                }

                SortMembers();            
            }
        }

        public void SortMembers()
        {
            Members.Sort(); // use overridden CompareTo implementation
            for (int i = 0; i < Members.Count; i++ )
            {
                // Ranks are zero-based positions after sorting: with three members, the first
                // sorted gets Rank 0 and the last Rank 2.
                Members[i].Rank = i;
            }
        }

        public BaseLeaderboardMember GetPlayerMember()
        {            
            // Matches either the literal id "me" or the player's id as an invariant string; the
            // first match wins. When that string is empty only "me" matches, and null is returned
            // if neither is found.
            var playerName = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
            BaseLeaderboardMember player = null;

            foreach (var m in Members)
            {
                if (m.PlayerId == "me" || (!string.IsNullOrEmpty(playerName) && m.PlayerId == playerName))
                {
                    player = m;
                    break;
                }
            }
            return player;
        }


        #region Member serialization Helpers
        private BlobSaveDictionary SaveMember(BaseLeaderboardMember member)
        {
            // Adds a type code to the member's own data; the type tests run in order and the first
            // one that passes decides the code.
            BlobSaveDictionary d = member.GetBlobDataToSave();
            if (member is RealLeaderboardMember)
            {
                d.Add(BLOBDATA_MEMBER_TYPE, BLOBDATA_MEMBER_TYPE_REAL);
            }
            else if (member is FauxLeaderboardMember)
            {
                d.Add(BLOBDATA_MEMBER_TYPE, BLOBDATA_MEMBER_TYPE_FAUX);
            }
            else if (member is PlayerLeaderboardMember)
            {
                d.Add(BLOBDATA_MEMBER_TYPE, BLOBDATA_MEMBER_TYPE_PLAYER);
            }
            else
            {
                // Members of any other type give null; GetBlobDataToSave still adds that null to
                // the list, and restore skips null entries.
                return null;
            }

            return d;
        }

        private BaseLeaderboardMember RestoreMember(Dictionary<string, object> memberData)
        {
            BaseLeaderboardMember member = null;
            // A missing tag reads as an empty string, which matches no code, so the member is
            // skipped.
            string type = memberData.GetOrDefault(BLOBDATA_MEMBER_TYPE, string.Empty);

            if (string.Equals(type, BLOBDATA_MEMBER_TYPE_REAL))
            {
                member = new RealLeaderboardMember();
                member.RestoreFromBlobData(memberData);
            }
            else if (string.Equals(type, BLOBDATA_MEMBER_TYPE_FAUX))
            {
                member = new FauxLeaderboardMember();
                member.RestoreFromBlobData(memberData);
            }
            else if (string.Equals(type, BLOBDATA_MEMBER_TYPE_PLAYER))
            {
                member = new PlayerLeaderboardMember();
                member.RestoreFromBlobData(memberData);
            }
            else
            {
                return null;
            }
            return member;
        }

        private const string BLOBDATA_MEMBERLIST = "ml";
        private const string BLOBDATA_ANIMALLIST = "al";

        private const string BLOBDATA_MEMBER_TYPE = "mt";
        private const string BLOBDATA_MEMBER_TYPE_REAL = "r";
        private const string BLOBDATA_MEMBER_TYPE_FAUX = "f";
        private const string BLOBDATA_MEMBER_TYPE_PLAYER = "p";

        /// <summary>
        /// Rank-to-item map saved under BLOBDATA_ANIMALLIST; null means no map is known for this
        /// period.
        /// </summary>
        private Dictionary<string, string> _animals = null;
        #endregion

    }
}
