using System;
using System.Collections.Generic;
using Wellezo.Dravalin.Services.Graph;

/// <summary>
/// Adds the typed service record; IsInGraph is true only once GraphData has been set, as the
/// record-based constructors do.
/// </summary>
public abstract class GraphConnection<T> : GraphConnection where T : GraphServiceDataCommon
{
    public GraphConnection(Friend friend) : base(friend)
    {
    }

    protected GraphConnection(Wellezo.Dravalin.Services.Common.Pid pid) : base(pid)
    {
    }

    protected GraphConnection(string playerId) : base(playerId)
    {
    }

    public T GraphData { get; set; }

    public bool IsInGraph
    {
        get
        {
            return GraphData != null;
        }
    }
}

/// <summary>
/// Graph connection represents the relationship between two players
/// </summary>
public abstract class GraphConnection
{
    public readonly string PlayerId;

    /// <summary>
    /// Only this constructor sets FriendData; the id and string constructors leave it null until
    /// SetFriendData runs.
    /// </summary>
    public GraphConnection(Friend friend)
    {
        FriendData = friend;
        PlayerId = friend.PlayerID;
    }

    protected GraphConnection(Wellezo.Dravalin.Services.Common.Pid playerId)
    {
        PlayerId = playerId.ToString();
    }

    protected GraphConnection(string playerId)
    {
        PlayerId = playerId;
    }

    /// <summary>
    /// Triggered when the friend data for this graph connection is refreshed
    /// </summary>
    public event Action OnFriendDataRefreshed;

    /// <summary>
    /// Social datapoints for the graph connection
    /// </summary>
    public Friend FriendData { get; private set; }

    /// <summary>
    /// We failed to get data for this graph connection
    /// </summary>
    public bool IsInvalid { get; private set; }

    /// <summary>
    /// We're loading friend data for this graph connection
    /// </summary>
    public bool IsLoadingFriendData { get; private set; }

    /// <summary>
    /// If this friend has a Facebook ID then they are a Facebook friend
    /// </summary>
    public bool IsFacebookFriend
    {
        get
        {
            // SnId is compared as text against the invariant string of 1.
            return (FriendData != null && FriendData.SnId == WellezoConvert.ToStringInvariant(1));
        }
    }

    /// <summary>
    /// Check if this is the currently logged in player
    /// </summary>
    public bool IsSelf
    {
        get
        {
            return SocialManager.IsMe(PlayerId);
        }
    }

    /// <summary>
    /// Skipped while a load is already pending, so repeat calls send no duplicate requests. The
    /// same handler serves success and failure, and it then reads the result from the SocialManager
    /// cache.
    /// </summary>
    public void ForceRefreshFriendData(bool isAnon = false)
    {
        if (!IsLoadingFriendData)
        {
            NotifyLoadingFriendData();
            SocialManager.Instance.GetGameDataForFriends(new List<string>() { PlayerId }, FriendDataCallback, FriendDataCallback, isAnon);
        }
    }

    private void FriendDataCallback()
    {
        SetFriendData(true);
    }

    /// <summary>
    /// Set this connection to be in a loading state
    /// </summary>
    public void NotifyLoadingFriendData()
    {
        IsLoadingFriendData = true;
    }

    /// <summary>
    /// Update the friend data for this connection
    /// </summary>
    /// <param name="fromLoadResponse">Flags whether this is from a response for friend data load request</param>
    /// <returns>Returns true if friend data was found</returns>
    public bool SetFriendData(bool fromLoadResponse = false)
    {
        if (SocialManager.Instance == null)
        {
            // With no SocialManager, friend data is cleared to null; this is not reported as a
            // load failure unless a load is pending.
            return SetFriendData(null, fromLoadResponse);
        }

        return SetFriendData(SocialManager.Instance.GetFriendByPID(PlayerId, false), fromLoadResponse);
    }

    /// <summary>
    /// Update the friend data for this connection
    /// </summary>
    /// <param name="friend">The friend data being set</param>
    /// <param name="fromLoadResponse">Flags whether this is from a response for friend data load request</param>
    /// <returns>Returns true if friend data was passed in</returns>
    public bool SetFriendData(Friend friend, bool fromLoadResponse = false)
    {
        // Assigned before the checks, so null also clears earlier data.
        FriendData = friend;

        // Only load responses change IsInvalid or end the loading state; plain cache updates leave
        // both alone.
        if (fromLoadResponse)
        {
            if (friend != null)
            {
                IsInvalid = false;
            }
            else if (IsLoadingFriendData)
            {
                IsInvalid = true;

                SVDebugLog.SplunkLogDynamicSampled("Failed to find friend data for GraphConnection pid=" + PlayerId, "GraphConnection", string.Empty, SVDebugLog.SplunkSampleId.GraphConnection_SetFriendData);
            }

            IsLoadingFriendData = false;
        }

        // Raised on every call, including failures and null data, so listeners should check
        // IsInvalid and FriendData.
        if (OnFriendDataRefreshed != null)
        {
            OnFriendDataRefreshed();
        }

        return friend != null;
    }

    /// <summary>
    /// Lives on the base class so any connection type can be blocked; a missing graph manager
    /// reports false with a null result.
    /// </summary>
    public void Block(Action<bool, BlockPlayerResult> callback)
    {
        if (GraphManager.Instance != null)
        {
            GraphManager.Instance.Blocks.BlockPid(PlayerId, callback);
        }
        else if (callback != null)
        {
            callback(false, null);
        }
    }
}
