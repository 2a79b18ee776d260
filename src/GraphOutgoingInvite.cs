/*
 * Wraps an invite this player sent, keyed by the invite's To id, and lets callers cancel it
 * through the graph manager's invite service.
 */
using System;
using Wellezo.Dravalin.Services.Graph;

public class GraphOutgoingInvite : GraphConnection<OutgoingInvite>
{
    public GraphOutgoingInvite(OutgoingInvite invite) : base(invite.To)
    {
        GraphData = invite;
    }

    public GraphOutgoingInvite(Friend friend) : base(friend)
    {
    }

    public void Cancel(Action<bool> callback)
    {
        if (GraphManager.Instance != null)
        {
            GraphManager.Instance.Invites.CancelOutgoingInvite(PlayerId, callback);
        }
        else if (callback != null)
        {
            callback(false);
        }
    }
}
