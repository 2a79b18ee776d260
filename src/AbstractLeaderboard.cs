using System;
using System.Collections.Generic;

/// <summary>
/// A leaderboard of the game: its members ranked by score, the player among them (as
/// PlayerLeaderboardMember), a window of time in which it is active, and its save data.
/// LeaderboardManager builds one per leaderboard proto and updates it at the times its Update
/// returns.
/// </summary>
public abstract class AbstractLeaderboard : IUserBlobCallbacksSimple
{
	private readonly ProtoAbstractLeaderboard _leaderboardData;

	private bool _initialized;

	/// <summary>
	/// The members, the player among them, in rank order once sorted.
	/// </summary>
	protected List<BaseLeaderboardMember> _members = new List<BaseLeaderboardMember>();

	public AbstractLeaderboard(ProtoAbstractLeaderboard leaderboardData)
	{
		_leaderboardData = leaderboardData;
	}

	public string Id
	{
		get { return _leaderboardData != null ? _leaderboardData.id : null; }
	}

	public ProtoAbstractLeaderboard LeaderboardData
	{
		get { return _leaderboardData; }
	}

	public List<BaseLeaderboardMember> Members
	{
		get { return _members; }
	}

	/// <summary>
	/// The members, in rank order when sorted first.
	/// </summary>
	public List<BaseLeaderboardMember> GetMembers(bool sortFirst = true)
	{
		if (sortFirst)
		{
			SortBoard();
		}
		return _members;
	}

	public virtual long StartTimestamp
	{
		get { return _leaderboardData.startDateTimestamp; }
	}

	public virtual long EndTimestamp
	{
		get { return StartTimestamp + _leaderboardData.durationSeconds; }
	}

	/// <summary>
	/// Now lies between the start and the end of the current window.
	/// </summary>
	public virtual bool IsActive
	{
		get
		{
			long now = SVTime.CurrentUnix();
			return StartTimestamp > 0 && now >= StartTimestamp && now < EndTimestamp;
		}
	}

	public virtual bool IsInitialized
	{
		get { return _initialized; }
	}

	/// <summary>
	/// Leaderboards open for the player once LeaderboardManager has unlocked them.
	/// </summary>
	public virtual bool IsUnlocked
	{
		get { return LeaderboardManager.areLeaderboardsUnlocked; }
	}

	/// <summary>
	/// Runs once the game has loaded (or the board unlocks), before its first Update: the
	/// subclasses turn over a window that ended while the player was away. It leaves the board
	/// uninitialized; SetupLeaderboard initializes it when its window starts, so Update sets up a
	/// new board once.
	/// </summary>
	public virtual void Initialize(long lastSeenTimestamp = 0)
	{
	}

	/// <summary>
	/// Starts the board of a new window: the subclasses add the members.
	/// </summary>
	protected virtual void SetupLeaderboard()
	{
		_initialized = true;
	}

	/// <summary>
	/// Brings the other members' scores up to date; the callback hears whether it did.
	/// </summary>
	public virtual void RefreshScores(Action<bool> callback = null, bool forceUpdate = false)
	{
		if (callback != null)
		{
			callback(false);
		}
	}

	/// <summary>
	/// Runs at the time the last call returned; returns when it should run next.
	/// </summary>
	public abstract long Update();

	public abstract bool WasActiveAtTime(long timestamp);

	public abstract string GetPossibleRewardForRank(int rank);

	public abstract string GetRewardForCurrentRank();

	/// <summary>
	/// The player's entry on the board, null when the board has none.
	/// </summary>
	public BaseLeaderboardMember GetPlayerMember()
	{
		string playerId = SVGameManager.PlayerID.ToStringInvariant();
		return _members.Find(m => m != null && (m.PlayerId == PlayerLeaderboardMember.ID || (!string.IsNullOrEmpty(playerId) && m.PlayerId == playerId)));
	}

	/// <summary>
	/// Sets the player's score on the board (the subclasses send it on).
	/// </summary>
	public virtual void SetPlayerScore(int score)
	{
		BaseLeaderboardMember player = GetPlayerMember();
		if (player == null)
		{
			return;
		}
		player.Score = score;
	}

	public int GetPlayerScore(bool sortFirst = true)
	{
		if (sortFirst)
		{
			SortBoard();
		}
		BaseLeaderboardMember player = GetPlayerMember();
		return player != null ? player.Score : 0;
	}

	/// <summary>
	/// The player's rank, 0 for the first place; -1 when the player is not on the board.
	/// </summary>
	public int GetCurrentRank(bool sortFirst = true)
	{
		if (sortFirst)
		{
			SortBoard();
		}
		BaseLeaderboardMember player = GetPlayerMember();
		return player != null ? _members.IndexOf(player) : -1;
	}

	/// <summary>
	/// Orders the members by score, highest first, and numbers their ranks from 0. Member
	/// scores also move on their own (faux members' curves), so it always sorts; force is kept
	/// for the callers that ask for it.
	/// </summary>
	public void SortBoard(bool force = false)
	{
		_members.Sort();
		for (int i = 0; i < _members.Count; i++)
		{
			_members[i].Rank = i;
		}
	}

	public virtual BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary();
	}

	public virtual void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
	}
}
