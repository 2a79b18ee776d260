/*
 * Runs a leaderboard on a repeating schedule in which PeriodicData's start timestamp, period
 * length and active duration divide time into periods, and GetPeriodNumber underlies every start,
 * end and activity calculation. Initialize and Update compare a remembered timestamp with the
 * current period, call the TurnoverLeaderboardData hook when an active window has been left, then
 * call SetupLeaderboard if a new one is active. CurrentLeague, restored from blob data, gates
 * IsInitialized and feeds both reward lookups, which subclasses implement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;

/**
 * Notes:
 * This class represents a leaderboard that is turned over periodically and restarts from
 * players places. Leaderboards should work independantly and derive differences needed for
 * serialization and behavior
 * To setup a leaderboard you must call first time leaderboard data in from another source, this
 * can be done using RestoreFromBlobData, it is required to call Setup again once league information
 * is retrieved.
 */
public abstract class PeriodicLeaderboard : AbstractLeaderboard
{
   private ProtoPeriodicLeaderboard _periodicData;

    /// <summary>
    /// Time of the previous Update call, kept so that Update can detect that the window it last saw
    /// has since closed.
    /// </summary>
    protected long _lastUpdate;

	/// <summary>
	/// Holds the members, league outcome and reward table of a single period, built by subclasses
	/// from a timestamp.
	/// </summary>
	public class LeaderboardSnapshot
	{
		public BaseLeaderboardMember Player;
		public BaseLeaderboardMember[] Members;
		public string RewardLootTableId;
		public string LeagueId;
		public int LeagueChange;	
		public long StartTimestamp;
		public LeaderboardSnapshot() 
		{
		}		
		
		/// <summary>
		/// Returns the first member that is the local player, or null if none matches.
		/// </summary>
		public BaseLeaderboardMember GetPlayerMember()
		{
			string strId = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
			BaseLeaderboardMember playerMember = null;
			foreach(BaseLeaderboardMember member in Members)
			{
				// Matches either the fixed local-member ID or the player's real ID, and the real
				// ID is only compared when it is not empty.
				if((member.PlayerId == PlayerLeaderboardMember.ID || (!String.IsNullOrEmpty(strId) && member.PlayerId == strId)))
				{
					playerMember = member;
					break;
				}
			}
			return playerMember;
		}
	}

    public abstract string GetRewardsForLeagueAndPlacement(ProtoLeague league, int rank);

	public abstract LeaderboardSnapshot GetLeaderboardSnapshotFromTimestamp(long snapshotTime);

    public PeriodicLeaderboard(ProtoPeriodicLeaderboard leaderboardData) : base(leaderboardData)
    {
        _periodicData = leaderboardData;
    }

    public ProtoPeriodicLeaderboard PeriodicData
    {
        get
        {
            return _periodicData;
        }
    }

    public ProtoLeague CurrentLeague { get; protected set; }

    public override long StartTimestamp
    {
        get
        {
            long now = SVTime.CurrentUnix();
            // Before the first period has begun, the configured start is reported instead of -1
            // from the period lookup.
            if (now < PeriodicData.startDateTimestamp)
            {
                return PeriodicData.startDateTimestamp;
            }
            return GetPeriodicStartTimeForTimestamp(now);
        }
    }

    public long NextStartTimestamp
    {
        get
        {
            if (SVTime.CurrentUnix() < PeriodicData.startDateTimestamp)
            {
                return PeriodicData.startDateTimestamp;
            }
            // StartTimestamp is already a period start, so this adds one period, e.g. start 1000
            // and period 600 at time 2500 give 2200 + 600 = 2800.
            return GetPeriodicStartTimeForTimestamp(StartTimestamp) + PeriodicData.periodSeconds;
        }
    }

    public long NextEndTimestamp
    {
        get
        {
            return GetPeriodicStartTimeForTimestamp(StartTimestamp) + PeriodicData.periodSeconds + PeriodicData.durationSeconds;
        }
    }

    public override bool IsInitialized
    {
        get
        {
            // CurrentLeague is only set by RestoreFromBlobData, so the board stays uninitialized
            // until league data has been restored.
            return base.IsInitialized && CurrentLeague != null; 
        }
    }

    /**
     * All starting up leaderboards must call this first to turn over data if needed
     */
    public override void Initialize(long lastSeenTimestamp = 0)
    {
        base.Initialize(lastSeenTimestamp);
        long lastActiveStartTime = GetPeriodicStartTimeForTimestamp(lastSeenTimestamp);
        // Turnover happens only if the last-seen time fell inside an active window and either the
        // period has changed or the current window has ended on an initialized board. With the
        // default 0, the period number is negative whenever the configured start is positive, so
        // nothing turns over.
        if (this.WasActiveAtTime(lastSeenTimestamp) && (lastActiveStartTime != StartTimestamp ||
            (SVTime.CurrentUnix() > EndTimestamp && IsInitialized)))
        {
            TurnoverLeaderboardData(lastActiveStartTime);

            // Setup is only run if the new period is already in its active window.
            if (IsActive)
            {
                SetupLeaderboard();
            }
        }
    }


    /**
      * args: timestamp of last time the leaderboard was valid
      */
    protected virtual void TurnoverLeaderboardData(long lastActiveStartTimestamp)
    {
    }

    public override long Update()
    {
        long nextUpdateTime = 0;
        if (!IsActive)
        {
            //if no leaderboard, update and push to next start
            if (_lastUpdate > 0 && WasActiveAtTime(_lastUpdate)) //the last time we checked, it was active
            {
                //Turnover based on the last update
                TurnoverLeaderboardData(GetPeriodicStartTimeForTimestamp(_lastUpdate));
            }

            // While inactive, the next check is scheduled for the next period's start.
            nextUpdateTime = NextStartTimestamp;
        }
        else
        {
            if (!IsInitialized)
            {
                //Setup could have not been called because data wasn't downloaded or previously exhausted
                SetupLeaderboard();
            }

            RefreshScores();

            // Polls at the configured frequency but no more often than every 10 seconds, e.g. a
            // frequency of 5 gives now + 10, clamped below to the window end.
            nextUpdateTime = SVTime.CurrentUnix() + Mathf.Max(LeaderboardData.updateFrequencySeconds, 10);
            if (EndTimestamp < nextUpdateTime)
            {
                nextUpdateTime = EndTimestamp;
            }
        }
        // Recording the time after a turnover makes WasActiveAtTime(_lastUpdate) false on the next
        // inactive call, so each closed window turns over only once.
        _lastUpdate = SVTime.CurrentUnix();

        return nextUpdateTime;
    }

    public int GetPeriodNumber(long timestamp)
    {
        long elapsedFromStart = timestamp - PeriodicData.startDateTimestamp;
        // Floors the elapsed fraction, e.g. start 1000, period 600, time 2500 gives 1500 / 600 =
        // 2.5, period 2, and time 900 floors to -1.
        int periodNumber = Mathf.FloorToInt((float)elapsedFromStart / (float)PeriodicData.periodSeconds);
        if (periodNumber < 0)
        {
            return -1;
        }
        return periodNumber;
    }

    public long GetPeriodicStartTimeForTimestamp(long timestamp)
    {
        int periodNumber = GetPeriodNumber(timestamp);
        if (periodNumber < 0)
        {
            return -1;
        }
        // Period 2 from the example gives 1000 + 2 * 600 = 2200.
        return PeriodicData.startDateTimestamp + (periodNumber * PeriodicData.periodSeconds);
    }

    public long GetPeriodicNextStartTimeForTimestamp(long timestamp)
    {
        int periodNumber = GetPeriodNumber(timestamp);
        if (periodNumber < 0)
        {
            return -1;
        }
        return PeriodicData.startDateTimestamp + ((periodNumber + 1) * PeriodicData.periodSeconds);
    }

    //Gets the timestamp that the timestamp belongs to's end date
    public long GetEndTimestampForStartTimestamp(long timestamp)
    {
        // A period start maps to itself, so this also works when given a start time.
        return GetPeriodicStartTimeForTimestamp(timestamp) + PeriodicData.durationSeconds;
    }

    public override bool WasActiveAtTime(long timestamp)
    {
        long periodicStart = GetPeriodicStartTimeForTimestamp(timestamp);
        // Times before the first period yield -1 and are treated as inactive.
        if (periodicStart > 0)
        {
            long periodicEnd = GetEndTimestampForStartTimestamp(periodicStart);
            // The window end is exclusive, e.g. start 2200 and duration 300 make 2499 active and
            // 2500 inactive.
            return timestamp < periodicEnd;
        }
        return false;
    }

    public override string GetPossibleRewardForRank(int rank)
    {
        return GetRewardsForLeagueAndPlacement(CurrentLeague, rank);
    }

    public override string GetRewardForCurrentRank()
    {
        return GetRewardsForLeagueAndPlacement(CurrentLeague, GetCurrentRank());
    }

    #region Serialization

    private const string BLOBDATA_LEAGUE = "l";

    public override BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary data = new BlobSaveDictionary();
        // The league key is only written when a league is set, and restoring leaves CurrentLeague
        // unchanged if the key is absent.
        if (CurrentLeague != null)
        {
            data.Add(BLOBDATA_LEAGUE, CurrentLeague.id);
        }
        return data;
    }

    public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        if (membersAndValues.ContainsKey(BLOBDATA_LEAGUE))
        {
            // A non-string value yields a null id for the database lookup.
            string id = membersAndValues[BLOBDATA_LEAGUE] as string;
            CurrentLeague = PelneVexDatabase.GetDataByTypeAndId<ProtoLeague>(id);
        }
    }
    #endregion
}
