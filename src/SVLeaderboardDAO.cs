using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.LeaderboardsV2Model;

/// <summary>
/// Access to one server leaderboard (its name and tier) through the leaderboard service. Reads
/// are limited to one per sync period (a setting) unless forced, and a kill switch setting
/// turns every call into a failure. The player's extra data comes from a predicate.
/// </summary>
public class SVLeaderboardDAO : IDisposable
{
	private readonly Func<string> _extraDataPredicate;
	private readonly string _killSwitchSetting;
	private readonly string _syncRateSetting;
	private long _lastScoreboardRequest;
	private List<LeaderboardPlayerData> _lastScoreboard;
	private bool _disposed;

	public string LeaderboardName { get; private set; }

	public string Tier { get; private set; }

	/// <summary>
	/// The score last handed to SetScore.
	/// </summary>
	public long LocalScore { get; private set; }

	public SVLeaderboardDAO(string leaderboardName, string tier, Func<string> extraDataPredicate, string killSwitchSetting, string syncRateSetting)
	{
		LeaderboardName = leaderboardName;
		Tier = tier;
		_extraDataPredicate = extraDataPredicate;
		_killSwitchSetting = killSwitchSetting;
		_syncRateSetting = syncRateSetting;
	}

	private bool IsKilled
	{
		get { return _disposed || (!string.IsNullOrEmpty(_killSwitchSetting) && PelneVexDatabase.GetSettingOrDefault(_killSwitchSetting, 0) != 0); }
	}

	private long SyncRateSeconds
	{
		get { return string.IsNullOrEmpty(_syncRateSetting) ? 0 : PelneVexDatabase.GetSettingOrDefault(_syncRateSetting, 0); }
	}

	/// <summary>
	/// The page of the board around the player. Within the sync period the last page is given
	/// again, unless forced.
	/// </summary>
	public void GetScoreboardData(string playerId, Action<bool, List<LeaderboardPlayerData>> callback, bool force)
	{
		if (IsKilled)
		{
			callback(false, null);
			return;
		}
		long now = SVTime.CurrentUnix();
		if (!force && _lastScoreboard != null && now - _lastScoreboardRequest < SyncRateSeconds)
		{
			callback(true, _lastScoreboard);
			return;
		}
		_lastScoreboardRequest = now;
		LeaderboardsV2.GetLeaderboardData(LeaderboardName, 0, null, null, Tier, true, true, null, false, args =>
		{
			bool success = args.Result == LeaderboardsV2.Result.Ok && args.ResponseContainer != null && args.ResponseContainer.Data != null;
			if (success)
			{
				_lastScoreboard = args.ResponseContainer.Data.PlayerData;
			}
			callback(success, success ? args.ResponseContainer.Data.PlayerData : null);
		});
	}

	/// <summary>
	/// A page of the board in bucket, ranks start to count.
	/// </summary>
	public void GetLeaderboardData(int bucket, int start, int count, Action<bool, LeaderboardData> callback)
	{
		if (IsKilled)
		{
			callback(false, null);
			return;
		}
		LeaderboardsV2.GetLeaderboardData(LeaderboardName, bucket, start, count, Tier, false, true, null, false, args =>
		{
			bool success = args.Result == LeaderboardsV2.Result.Ok && args.ResponseContainer != null && args.ResponseContainer.Data != null;
			callback(success, success ? args.ResponseContainer.Data : null);
		});
	}

	/// <summary>
	/// The scores of the given players, taken from the board's page.
	/// </summary>
	public void GetScoresForPlayers(List<string> playerIds, Action<bool, List<LeaderboardPlayerData>> callback)
	{
		GetLeaderboardData(0, 0, Math.Max(playerIds != null ? playerIds.Count : 0, 1) * 10, (success, data) =>
		{
			if (!success || data == null || data.PlayerData == null)
			{
				callback(false, null);
				return;
			}
			callback(true, data.PlayerData.FindAll(p => playerIds != null && playerIds.Contains(p.PlayerId)));
		});
	}

	/// <summary>
	/// Posts the player's score (with the extra data) to the board; the callback hears whether the
	/// server kept it, with the entry it stored.
	/// </summary>
	public void SetScore(long score, Action<bool, LeaderboardPlayerData> callback, bool force = false)
	{
		LocalScore = score;
		if (IsKilled)
		{
			if (callback != null)
			{
				callback(false, null);
			}
			return;
		}
		LeaderboardsV2.PostScore(SVGameManager.PlayerID.ToStringInvariant(), LeaderboardName, score, _extraDataPredicate != null ? _extraDataPredicate() : null, 0, Tier, args =>
		{
			bool success = args.Result == LeaderboardsV2.Result.Ok && args.ResponseContainer != null && args.ResponseContainer.Data != null;
			if (callback != null)
			{
				callback(success, success ? args.ResponseContainer.Data : null);
			}
		});
	}

	public void Dispose()
	{
		_disposed = true;
		_lastScoreboard = null;
	}
}
