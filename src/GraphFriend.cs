/*
 * Wraps a friend connection, built from a Bond record or a Friend, and lets callers delete that
 * friend.
 */
using System;
using Wellezo.Dravalin.Services.Graph;

public class GraphFriend : GraphConnection<Bond>
{
    /// <summary>
    /// The Bond's With field supplies the other player's id.
    /// </summary>
    public GraphFriend(Bond player) : base(player.With)
    {
        GraphData = player;
    }

    public GraphFriend(Friend friend) : base(friend)
    {

    }

    public void Delete(Action<bool> callback)
    {
        if (GraphManager.Instance != null)
        {
            GraphManager.Instance.Friends.DeleteFriend(PlayerId, callback);
        }
        else if (callback != null)
        {
            callback(false);
        }
    }
}
