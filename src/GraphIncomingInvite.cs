/*
 * Wraps an invite received from another player, keyed by the invite's From id, and lets callers
 * reject or accept it.
 */
using System;
using Wellezo.Dravalin.Services.Graph;

public class GraphIncomingInvite : GraphConnection<IncomingInvite>
{
    public GraphIncomingInvite(IncomingInvite invite)
        : base(invite.From)
    {
        GraphData = invite;
    }

    public GraphIncomingInvite(Friend friend) : base(friend)
    {
    }

    public void Reject(Action<bool> callback)
    {
        if (GraphManager.Instance != null)
        {
            GraphManager.Instance.Invites.RejectIncomingInvite(PlayerId, callback);
        }
        else if (callback != null)
        {
            callback(false);
        }
    }

    /// <summary>
    /// Accepting sends a friend invite back to the inviter's id; without a graph manager the
    /// callback gets false and no result.
    /// </summary>
    public void Accept(Action<bool, SendInviteResult> callback)
    {
        if (GraphManager.Instance != null)
        {
            GraphManager.Instance.Invites.SendFriendInvite(PlayerId, callback);
        }
        else if (callback != null)
        {
            callback(false, null);
        }
    }
}
