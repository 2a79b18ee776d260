/*
 * Keeps a player's weekly challenge history: running total and best score, and a count of weeks
 * per tier in bronze, silver and gold order. It also holds counts of first to third tournament
 * places, and the last five tournament ranks and league ids. Weeks are added through UpdateHistory
 * and AddTournamentHistory. The whole record round-trips through blob data under short keys.
 */
using System.Collections.Generic;

public class WeeklyChallengeEventV2ScoreHistory
{
    /// <summary>
    /// Both history lists are trimmed from the front to this length, keeping the newest entries.
    /// </summary>
    private const int kMaxWeekHistory = 5;
    
    private int _maxScore;
    private int _totalScore;
    private int _averageScore;
    /// <summary>
    /// Indices 0, 1 and 2 hold the bronze, silver and gold week counts that the tier properties
    /// read.
    /// </summary>
    private int[] _tiers = new int[3];
    private List<int> _tournamentRankHistory = new List<int>();
    private List<string> _tournamentLeagueHistory = new List<string>();
    /// <summary>
    /// A rank of 0 counts as first place, 1 as second and 2 as third.
    /// </summary>
    private int[] _tournamentTopRankCounts = new int[3];
    
    public WeeklyChallengeEventV2ScoreHistory(Dictionary<string,object> restoreFromData)
    {
        RestoreFromBlobData(restoreFromData);
    }
    
    public WeeklyChallengeEventV2ScoreHistory() {}
    
    public int MaxScore { get { return _maxScore; } }
    public int TotalScore { get { return _totalScore; } }
    public int BronzeTier { get { return _tiers[0]; } }
    public int SilverTier { get { return _tiers[1]; } }
    public int GoldTier { get { return _tiers[2]; } }
    /// <summary>
    /// The score total over the weeks counted in a tier (no other count of weeks is kept); 0
    /// before any.
    /// </summary>
    public int AverageScore { get { int weeks = _tiers[0] + _tiers[1] + _tiers[2]; return weeks > 0 ? _totalScore / weeks : 0; } }
    public int FirstPlaceCount { get { return _tournamentTopRankCounts[0]; } }
    public int SecondPlaceCount { get { return _tournamentTopRankCounts[1]; } }
    public int ThirdPlaceCount { get { return _tournamentTopRankCounts[2]; } }
    
    public void UpdateHistory(int score, int tierIdx)
    {
        _totalScore += score;
        _maxScore = _maxScore >= score ? _maxScore : score;
        // Out-of-range indices, such as -1, still add to the score totals but count toward no
        // tier, so neither toward the weeks the average is taken over.
        if (tierIdx >= 0 && tierIdx < _tiers.Length)
            _tiers[tierIdx]++;
    }
    
    public void AddTournamentHistory(int rank, string leagueId)
    {
        // Ranks outside 0 to 2 still enter the history lists but add to no place count.
        if (rank >= 0 && rank < _tournamentTopRankCounts.Length)
            _tournamentTopRankCounts[rank]++;
        _tournamentRankHistory.Add(rank);
        _tournamentLeagueHistory.Add(leagueId);
        // Example: a sixth entry raises the count to 6, so the oldest is removed and five remain.
        if (_tournamentRankHistory.Count > kMaxWeekHistory)
            _tournamentRankHistory.RemoveAt(0);
        if (_tournamentLeagueHistory.Count > kMaxWeekHistory)
            _tournamentLeagueHistory.RemoveAt(0);
    }
    
    /// <summary>
    /// Missing scalar keys fall back to 0. Missing lists leave the current ones in place, so a
    /// fresh object keeps empty histories and three zero place counts.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> data)
    {
        _maxScore = data.GetOrDefault<int>("maxscore", 0);
        _totalScore = data.GetOrDefault<int>("total", 0);
        _tiers[0] = data.GetOrDefault<int>("bronzeTier", 0);
        _tiers[1] = data.GetOrDefault<int>("silverTier", 0);
        _tiers[2] = data.GetOrDefault<int>("goldTier", 0);
        List<string> leaderboards = data.GetList<string>("tlh");
        if (leaderboards != null)
            _tournamentLeagueHistory = leaderboards;
        List<int> ranks = data.GetList<int>("trh");
        if (ranks != null)
            _tournamentRankHistory = ranks;
        List<int> topRankCounts = data.GetList<int>("trc");
        // The restored array takes the saved list's length. The place-count properties read
        // indices 0 to 2, so the saved list needs at least three entries.
        if (topRankCounts != null)
            _tournamentTopRankCounts = topRankCounts.ToArray();
    }
    
    /// <summary>
    /// These keys match those RestoreFromBlobData reads, so a saved dictionary restores the same
    /// totals, tiers and histories.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        return new BlobSaveDictionary()
        {
            { "maxscore", _maxScore },
            { "total", _totalScore },
            { "bronzeTier", _tiers[0] },
            { "silverTier", _tiers[1] },
            { "goldTier", _tiers[2] },
            { "trc", new BlobSaveList(_tournamentTopRankCounts.GetEnumerator(), true) },
            { "trh", new BlobSaveList(_tournamentRankHistory.GetEnumerator(), true) },
            { "tlh", new BlobSaveList(_tournamentLeagueHistory.GetEnumerator(), true) }
        };
    }
    
    /// <summary>
    /// The same place-count list that is saved under trc, returned on its own.
    /// </summary>
    public BlobSaveList GetRanksAsSaveList()
    {
        return new BlobSaveList(_tournamentTopRankCounts.GetEnumerator(), true);
    }
    
    public BlobSaveList GetTiersAsSaveList()
    {
        return new BlobSaveList(_tiers.GetEnumerator(), true);
    }
}
